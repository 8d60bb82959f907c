/*
 * One paper option of a menu: a count, a price and CampainDiscount.
 */
namespace SelfUI.Models
{
    public class PaperModel
    {
        public int Count { get; set; }
        public int Price { get; set; }
        public int CampainDiscount { get; set; }
    }
}
