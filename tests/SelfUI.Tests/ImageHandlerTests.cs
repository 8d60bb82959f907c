/*
 * Runs every ImageHandler product on solid-colour PNG shots and samples the returned picture at
 * each slot's centre, so finding Colors[i] there shows that shot i landed in slot i. xUnit builds
 * a new instance for each test, so each test gets its own temporary folder, which the constructor
 * creates and Dispose deletes along with everything written into it. Other tests cover the file
 * and QR that print mode produces, the selected pallet and sticker, a missing capture, and the
 * Base64 helpers.
 */
using QRCoder;
using SelfUI.Handlers;
using SelfUI.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace SelfUI.Tests
{
    public class ImageHandlerTests : IDisposable
    {
        /// <summary>
        /// Maps the names used in the InlineData rows to the handler methods, because attributes
        /// can only carry constants such as strings.
        /// </summary>
        private static readonly Dictionary<string, Func<ImageProcessRequest, ImageProcessResponse>> Products = new Dictionary<string, Func<ImageProcessRequest, ImageProcessResponse>>
        {
            { "Photoroll", ImageHandler.Photoroll }, { "Retrofilm", ImageHandler.Retrofilm }, { "Lovecard", ImageHandler.Lovecard },
            { "Bookmark", ImageHandler.Bookmark }, { "Postcard", ImageHandler.Postcard }, { "Polacard", ImageHandler.Polacard },
            { "CaribouStyle", ImageHandler.CaribouStyle }, { "Cinedate", ImageHandler.Cinedate }, { "Photodate", ImageHandler.Photodate },
            { "Momo", ImageHandler.Momo }, { "Minecraft", ImageHandler.Minecraft }, { "Oscar", ImageHandler.Oscar },
            { "MagicMother", ImageHandler.MagicMother }, { "Magazine", ImageHandler.Magazine },
        };

        /// <summary>
        /// Shot i is filled with Colors[i], so a request can have at most four shots; a fifth would
        /// index past the array.
        /// </summary>
        private static readonly Color[] Colors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "imagehandler-" + Guid.NewGuid());

        public ImageHandlerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Solid(string name, Color color, int width = 64, int height = 48)
        {
            string path = Path.Combine(_dir, name + ".png");
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Encodes an image as PNG bytes so that two pictures can be compared byte for byte with
        /// Assert.Equal.
        /// </summary>
        private static byte[] Png(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Without a menu, an empty MenuModel is used. Preview defaults to true, and every request
        /// in a test writes to the same print.jpg in that test's folder.
        /// </summary>
        private ImageProcessRequest Request(int shots, MenuModel menu = null, bool preview = true)
        {
            return new ImageProcessRequest
            {
                SelectedMenu = menu ?? new MenuModel(),
                Captureds = Enumerable.Range(0, shots).Select(i => Solid("shot" + i, Colors[i])).ToList(),
                IsPreview = preview,
                OutputPath = Path.Combine(_dir, "print.jpg"),
                Text = "01.02.2025"
            };
        }

        // The preview of a strip product is the strip itself.
        [Theory]
        [InlineData("Photoroll", 600, 1800, "300,270 300,770 300,1270")]
        [InlineData("Retrofilm", 600, 1800, "300,270 300,770 300,1270")]
        [InlineData("Lovecard", 600, 1800, "300,270 300,770 300,1270")]
        [InlineData("Bookmark", 600, 1800, "300,395 300,1145")]
        [InlineData("Postcard", 1800, 1200, "460,285 1340,285 460,815 1340,815")]
        [InlineData("Polacard", 1800, 1200, "450,450 1350,450")]
        [InlineData("CaribouStyle", 1800, 1200, "460,550 1340,550")]
        [InlineData("Cinedate", 1800, 1200, "313,550 899,550 1485,550")]
        [InlineData("Photodate", 1800, 1200, "313,550 899,550 1485,550")]
        [InlineData("Momo", 1800, 1200, "313,550 899,550 1485,550")]
        [InlineData("Minecraft", 1800, 1200, "313,550 899,550 1485,550")]
        [InlineData("Oscar", 1800, 1200, "313,550 899,550 1485,550")]
        [InlineData("MagicMother", 1800, 1200, "313,550 899,550 1485,550")]
        [InlineData("Magazine", 1200, 1800, "600,900")]
        public void Product_PutsEachCaptureInItsSlot(string product, int width, int height, string centres)
        {
            // "300,270 300,770" becomes [[300,270],[300,770]], and its count of two sets both how
            // many shots to make and how many pixels to check.
            var points = centres.Split(' ').Select(p => p.Split(',').Select(int.Parse).ToArray()).ToList();
            var response = Products[product](Request(points.Count));

            Assert.True(response.Success);
            var image = (Bitmap)response.Image;
            Assert.Equal(new Size(width, height), image.Size);
            // Every product is expected at 300 dpi.
            Assert.Equal(300, (int)image.HorizontalResolution);
            for (int i = 0; i < points.Count; i++)
                Assert.Equal(Colors[i].ToArgb(), image.GetPixel(points[i][0], points[i][1]).ToArgb());
        }

        [Fact]
        public void Print_WritesOutputAndQR_PreviewWritesNothing()
        {
            var preview = ImageHandler.Photoroll(Request(3));
            Assert.True(preview.Success);
            Assert.False(File.Exists(Path.Combine(_dir, "print.jpg")));

            var print = ImageHandler.Photoroll(Request(3, preview: false));
            Assert.True(print.Success);
            // The QR leads to the upload service (UploadAddress in App.config) + the print's name.
            using (var data = new QRCodeGenerator().CreateQrCode("http://127.0.0.1:7001/print", QRCodeGenerator.ECCLevel.Q))
                Assert.Equal(Png(new QRCode(data).GetGraphic(10)), Png(print.QR));
            using (var saved = Image.FromFile(Path.Combine(_dir, "print.jpg")))
                Assert.Equal(new Size(1200, 1800), saved.Size);
            // The strip twice, side by side.
            var sheet = (Bitmap)print.Image;
            // The second strip starts at x 600, so its middle slot's centre is at 600 + 300 = 900,
            // 770, and it must show shot 1, which is Lime.
            Assert.Equal(Color.Lime.ToArgb(), sheet.GetPixel(900, 770).ToArgb());
            Assert.NotNull(ImageHandler.Postcard(Request(4, preview: false)).QR);
        }

        [Fact]
        public void SelectedPallet_ShowsWhereNoCaptureIs()
        {
            // Only the second pallet is selected, so purple rather than orange is expected
            // wherever no shot is drawn; its Foreground is left empty.
            var menu = new MenuModel();
            menu.Pallets.Add(new PalleteModel { Background = Solid("other", Color.Orange) });
            menu.Pallets.Add(new PalleteModel { IsSelected = true, Background = Solid("background", Color.Purple), Foreground = "" });

            // One shot of four: the other slots stay as they are.
            var image = (Bitmap)ImageHandler.Postcard(Request(1, menu)).Image;

            Assert.Equal(Color.Red.ToArgb(), image.GetPixel(460, 285).ToArgb());
            // Slot 4's centre and the point 10,10 both lie outside the single drawn shot, so both
            // show the selected background.
            Assert.Equal(Color.Purple.ToArgb(), image.GetPixel(1340, 815).ToArgb());
            Assert.Equal(Color.Purple.ToArgb(), image.GetPixel(10, 10).ToArgb());
        }

        [Fact]
        public void SelectedSticker_IsDrawn()
        {
            var menu = new MenuModel();
            menu.Stickers.Add(new StickerModel { IsSelected = true, Sticker = Solid("sticker", Color.Magenta, 8, 8) });
            var image = (Bitmap)ImageHandler.Magazine(Request(1, menu)).Image;

            bool found = false;
            // Scans every tenth pixel in each direction and stops at the first magenta one; where
            // the sticker sits on the page is not checked.
            for (int x = 0; x < image.Width && !found; x += 10)
                for (int y = 0; y < image.Height && !found; y += 10)
                    found = image.GetPixel(x, y).ToArgb() == Color.Magenta.ToArgb();
            Assert.True(found);
        }

        [Fact]
        public void MissingCapture_AnswersFailure()
        {
            var request = Request(1);
            // One real shot is followed by a path that doesn't exist; the handler has to answer
            // Success false, because a thrown exception would fail the test.
            request.Captureds.Add(Path.Combine(_dir, "missing.jpg"));

            Assert.False(ImageHandler.Postcard(request).Success);
        }

        [Fact]
        public void Base64_RoundTrip_GivesTheSamePicture()
        {
            // The picture is 5 by 3, so 4,2 is its bottom-right pixel; the round trip has to keep
            // both the size and the colour.
            string path = Solid("round", Color.Teal, 5, 3);

            var image = (Bitmap)ImageHandler.Base64ToImage(ImageHandler.ConvertToBase64(path));

            Assert.Equal(new Size(5, 3), image.Size);
            Assert.Equal(Color.Teal.ToArgb(), image.GetPixel(4, 2).ToArgb());
        }
    }
}
