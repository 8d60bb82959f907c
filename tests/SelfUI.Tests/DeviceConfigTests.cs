using Newtonsoft.Json;
using SelfUI.Enums;
using SelfUI.Models;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SelfUI.Tests
{
    public class DeviceConfigTests
    {
        // App reads device.json beside the exe this way; the camera page then takes the first
        // theme of every product and the first pallet of the pallet products, MOMO shows one
        // live-view overlay for each of its three shots, and every image is read from disk.
        [Fact]
        public void DeviceJsonLoadsWithWhatTheCameraPageAndTheImagesNeed()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            DeviceModel device = JsonConvert.DeserializeObject<DeviceModel>(File.ReadAllText(Path.Combine(folder, "device.json")));

            Assert.Equal(1, device.Id);
            MENU_TYPES[] palletTypes = { MENU_TYPES.POLACARD, MENU_TYPES.PHOTOROLL, MENU_TYPES.CINEDATE, MENU_TYPES.RETROFILM, MENU_TYPES.LOVECARD, MENU_TYPES.POSTCARD, MENU_TYPES.BOOKMARK, MENU_TYPES.PHOTODATE };
            foreach (MenuModel menu in device.Menus.Where(m => m.Type != MENU_TYPES.PASSPHOTO))
            {
                Assert.NotEmpty(menu.Themes);
                Assert.NotEmpty(menu.Papers);
                if (palletTypes.Contains(menu.Type))
                    Assert.NotEmpty(menu.Pallets);
                if (menu.Type == MENU_TYPES.MOMO)
                    Assert.All(menu.Themes, t => Assert.Equal(3, t.LiveView.Count));

                var images = menu.Pallets.SelectMany(p => new[] { p.Background, p.Foreground })
                    .Concat(menu.Themes.SelectMany(t => t.LiveView.Concat(new[] { t.Preview, t.Print })))
                    .Concat(menu.Stickers.Select(s => s.Sticker));
                Assert.All(images, path => Assert.True(File.Exists(Path.Combine(folder, path)), path));
            }
        }
    }
}
