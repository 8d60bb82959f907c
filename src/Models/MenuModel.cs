/*
 * One product menu from device.json. Type picks the ImageHandler layout and is stored as an int in
 * payment rows, and Name labels those rows. The lists hold paper options, accepted payments,
 * countries, documents, and the pallets, themes and stickers the user picks from; an omitted array
 * leaves an empty list.
 */
using SelfUI.Enums;
using System.Collections.Generic;

namespace SelfUI.Models
{
    public class MenuModel
    {
        public MENU_TYPES Type { get; set; }
        public string Name { get; set; }
        public bool Discount { get; set; }
        public List<PaperModel> Papers { get; set; } = new List<PaperModel>();
        public List<PaymentModel> Payments { get; set; } = new List<PaymentModel>();
        public List<CountryModel> Countries { get; set; } = new List<CountryModel>();
        public List<DocumentModel> Documents { get; set; } = new List<DocumentModel>();
        public List<PalleteModel> Pallets { get; set; } = new List<PalleteModel>();
        public List<ThemeModel> Themes { get; set; } = new List<ThemeModel>();
        public List<StickerModel> Stickers { get; set; } = new List<StickerModel>();
    }
}
