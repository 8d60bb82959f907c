/*
 * Device configuration read from device.json at startup. It holds the id written into database
 * rows, the group, the paper count, the menus, the languages and the hardware settings.
 * Collections and hardware objects start non-null, so a file that omits them still gives empty
 * defaults.
 */
using SelfUI.Enums;
using System.Collections.Generic;

namespace SelfUI.Models
{
    public class DeviceModel
    {
        public int Id { get; set; }
        public string DeviceName { get; set; }
        public GROUP_TYPES Group { get; set; }
        public int RemainPaper { get; set; }
        public List<MenuModel> Menus { get; set; } = new List<MenuModel>();
        public LanguageModel Language { get; set; }
        // The languages the language panel offers.
        public List<LanguageModel> Languages { get; set; } = new List<LanguageModel>();
        public CameraModel Camera { get; set; } = new CameraModel();
        public LightModel Light { get; set; } = new LightModel();
        public PrinterModel Printer { get; set; } = new PrinterModel();
    }
}
