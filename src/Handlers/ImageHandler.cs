/*
 * Renders the photo products at 300 dpi. Each menu type maps to a Layout, and Compose turns that
 * layout into slot rectangles, paints the pallet, captures, theme and stickers and, for a print,
 * the footer text with an upload QR before saving a JPEG. The per-product methods only pick the
 * menu type. Pictures pass through Load and Decode into fresh Bitmaps, so no file stays locked and
 * whoever gets an image owns it. Failures are logged and give an empty response with Success
 * false.
 */
using QRCoder;
using SelfUI.Enums;
using SelfUI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace SelfUI.Handlers
{
    public static class ImageHandler
    {
        #region Layouts
        // Where UploadImageAndGenerateQrCode puts the prints (App.config); the file name follows.
        private static readonly string QRAddress = ConfigurationManager.AppSettings["UploadAddress"];

        /// <summary>
        /// A card of Width x Height pixels at 300 dpi with Cols x Rows slots inside Margin, Gap
        /// between slots and Foot left free at the bottom for the text (and the QR). Panels cards
        /// side by side each get the text. Double: the strip is printed twice side by side.
        /// </summary>
        private class Layout
        {
            /// <summary>
            /// Panels defaults to 1, so DrawFoot always divides by at least one. Margin applies to
            /// the top, left and right, while Foot takes the place of a bottom margin.
            /// </summary>
            public int Width, Height, Cols, Rows, Margin, Gap, Foot, Panels = 1;
            /// <summary>
            /// QR only decides whether DrawFoot places the code; every print still generates one
            /// for the response.
            /// </summary>
            public bool Double, QR;
        }

        /// <summary>
        /// Slot width is (600 - 80) / 1 = 520 and slot height is (1800 - 40 - 300 - 80) / 3 = 460,
        /// so the three slots start at y 40, 540 and 1040, and the foot starts at 1500.
        /// </summary>
        private static readonly Layout Strip3 = new Layout { Width = 600, Height = 1800, Cols = 1, Rows = 3, Margin = 40, Gap = 40, Foot = 300, Double = true, QR = true };
        /// <summary>
        /// Slot width is 1640 / 3 = 546, because integer division drops the remainder, and slot
        /// height is 1020; the slots sit at x 40, 626 and 1212.
        /// </summary>
        private static readonly Layout Row3 = new Layout { Width = 1800, Height = 1200, Cols = 3, Rows = 1, Margin = 40, Gap = 40, Foot = 140 };

        /// <summary>
        /// A type without an entry makes Layouts[type] throw inside Compose's try, so the caller
        /// gets Success false. For POLACARD, slots are (1800 - 120 - 120) / 2 = 780 wide and (1200
        /// - 60 - 360) = 780 high, at x 60 and 960; each slot ends at y 840, where the 360 foot
        /// band begins.
        /// </summary>
        private static readonly Dictionary<MENU_TYPES, Layout> Layouts = new Dictionary<MENU_TYPES, Layout>
        {
            { MENU_TYPES.PHOTOROLL, Strip3 },
            { MENU_TYPES.RETROFILM, Strip3 },
            { MENU_TYPES.LOVECARD, Strip3 },
            { MENU_TYPES.BOOKMARK, new Layout { Width = 600, Height = 1800, Cols = 1, Rows = 2, Margin = 40, Gap = 40, Foot = 300, Double = true, QR = true } },
            { MENU_TYPES.POSTCARD, new Layout { Width = 1800, Height = 1200, Cols = 2, Rows = 2, Margin = 40, Gap = 40, Foot = 140 } },
            // Two 900x1200 instant-photo cards, a square photo at the top of each.
            { MENU_TYPES.POLACARD, new Layout { Width = 1800, Height = 1200, Cols = 2, Rows = 1, Margin = 60, Gap = 120, Foot = 360, Panels = 2 } },
            { MENU_TYPES.CARIBOU_STYLE, new Layout { Width = 1800, Height = 1200, Cols = 2, Rows = 1, Margin = 40, Gap = 40, Foot = 140 } },
            { MENU_TYPES.CINEDATE, Row3 },
            { MENU_TYPES.PHOTODATE, Row3 },
            { MENU_TYPES.MOMO, Row3 },
            { MENU_TYPES.MINECRAFT, Row3 },
            { MENU_TYPES.OSCAR, Row3 },
            { MENU_TYPES.MAGIC_MOTHER, Row3 },
            // The cover: the shot fills the card under the theme; the text goes over its foot.
            { MENU_TYPES.MAGAZINE, new Layout { Width = 1200, Height = 1800, Cols = 1, Rows = 1 } },
        };
        #endregion

        #region Products
        /// <summary>
        /// Each product entry only fixes the menu type, and all of them share Compose, so a change
        /// to a layout or to the drawing order affects every product.
        /// </summary>
        [LogAspect] public static ImageProcessResponse Photoroll(ImageProcessRequest request) => Compose(request, MENU_TYPES.PHOTOROLL);
        [LogAspect] public static ImageProcessResponse Polacard(ImageProcessRequest request) => Compose(request, MENU_TYPES.POLACARD);
        [LogAspect] public static ImageProcessResponse Momo(ImageProcessRequest request) => Compose(request, MENU_TYPES.MOMO);
        [LogAspect] public static ImageProcessResponse Minecraft(ImageProcessRequest request) => Compose(request, MENU_TYPES.MINECRAFT);
        [LogAspect] public static ImageProcessResponse Cinedate(ImageProcessRequest request) => Compose(request, MENU_TYPES.CINEDATE);
        [LogAspect] public static ImageProcessResponse Retrofilm(ImageProcessRequest request) => Compose(request, MENU_TYPES.RETROFILM);
        [LogAspect] public static ImageProcessResponse Lovecard(ImageProcessRequest request) => Compose(request, MENU_TYPES.LOVECARD);
        [LogAspect] public static ImageProcessResponse Postcard(ImageProcessRequest request) => Compose(request, MENU_TYPES.POSTCARD);
        [LogAspect] public static ImageProcessResponse Bookmark(ImageProcessRequest request) => Compose(request, MENU_TYPES.BOOKMARK);
        [LogAspect] public static ImageProcessResponse Magazine(ImageProcessRequest request) => Compose(request, MENU_TYPES.MAGAZINE);
        [LogAspect] public static ImageProcessResponse Oscar(ImageProcessRequest request) => Compose(request, MENU_TYPES.OSCAR);
        [LogAspect] public static ImageProcessResponse MagicMother(ImageProcessRequest request) => Compose(request, MENU_TYPES.MAGIC_MOTHER);
        [LogAspect] public static ImageProcessResponse CaribouStyle(ImageProcessRequest request) => Compose(request, MENU_TYPES.CARIBOU_STYLE);
        [LogAspect] public static ImageProcessResponse Photodate(ImageProcessRequest request) => Compose(request, MENU_TYPES.PHOTODATE);
        #endregion

        #region Base64
        [LogAspect]
        public static string ConvertToBase64(string path)
        {
            // Reads the whole file into memory; a bad path throws to the caller, since nothing
            // here catches it.
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        [LogAspect]
        public static Image Base64ToImage(string base64)
        {
            // Invalid base64 throws FormatException before decoding; the result is a new Bitmap
            // that the caller disposes.
            return Decode(Convert.FromBase64String(base64));
        }
        #endregion

        #region Composition
        /// <summary>
        /// Composes the product's card: pallet background, captures, pallet foreground, theme,
        /// stickers and, for a print, the text and the QR. The preview of a strip is the strip
        /// itself; the print carries it twice side by side.
        /// </summary>
        private static ImageProcessResponse Compose(ImageProcessRequest request, MENU_TYPES type)
        {
            // Stays empty (Success false, no image) until every step finishes; the catch replaces
            // it again, so a partly filled response, such as one with a QR but no image, is never
            // returned.
            var response = new ImageProcessResponse();
            try
            {
                var layout = Layouts[type];
                var menu = request.SelectedMenu;
                // The first selected pallet and theme are used; with none selected the value is
                // null, and DrawStretched skips that layer.
                var pallet = menu.Pallets.FirstOrDefault(f => f.IsSelected);
                var theme = menu.Themes.FirstOrDefault(f => f.IsSelected);
                var card = new Rectangle(0, 0, layout.Width, layout.Height);

                // Width holds two margins and Cols - 1 gaps; height holds one top margin, the foot
                // and Rows - 1 gaps. Integer division can leave a few pixels unused at the right
                // or bottom.
                int slotWidth = (layout.Width - 2 * layout.Margin - (layout.Cols - 1) * layout.Gap) / layout.Cols;
                int slotHeight = (layout.Height - layout.Margin - layout.Foot - (layout.Rows - 1) * layout.Gap) / layout.Rows;
                // Slots are numbered row by row: index i sits in column i % Cols and row i / Cols,
                // so capture i and sticker i land in reading order.
                var slots = Enumerable.Range(0, layout.Cols * layout.Rows)
                    .Select(i => new Rectangle(layout.Margin + i % layout.Cols * (slotWidth + layout.Gap), layout.Margin + i / layout.Cols * (slotHeight + layout.Gap), slotWidth, slotHeight))
                    .ToList();

                // The 300 dpi tag matches the layout sizes, so a 600 x 1800 card is 2 x 6 inches.
                var image = new Bitmap(layout.Width, layout.Height);
                image.SetResolution(300, 300);
                using (var g = Graphics.FromImage(image))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    // White shows wherever the pallet background is missing or transparent.
                    g.Clear(Color.White);

                    // Each later layer covers the earlier ones, so the pallet foreground and the
                    // theme must be transparent over the slots for the photos to show.
                    DrawStretched(g, pallet?.Background, card);
                    // Captures beyond the slot count are ignored, and slots without a capture show
                    // the background.
                    for (int i = 0; i < Math.Min(request.Captureds.Count, slots.Count); i++)
                    {
                        using (var capture = Load(request.Captureds[i]))
                            DrawCropped(g, capture, slots[i]);
                    }
                    DrawStretched(g, pallet?.Foreground, card);
                    // Preview and print use separate theme files; a theme with no file for the
                    // current mode draws nothing.
                    DrawStretched(g, request.IsPreview ? theme?.Preview : theme?.Print, card);

                    // Stickers are drawn in list order, so later ones can cover earlier ones.
                    var stickers = menu.Stickers.Where(f => f.IsSelected).ToList();
                    for (int i = 0; i < stickers.Count; i++)
                    {
                        // Sticker i goes to slot i; the next round takes the next corner.
                        var slot = slots[i % slots.Count];
                        // With 3 slots, sticker i = 4 goes to slot 4 % 3 = 1 in corner 4 / 3 % 4 =
                        // 1; the corners repeat after 4 * slots stickers.
                        int corner = i / slots.Count % 4;
                        using (var sticker = Load(stickers[i].Sticker))
                        {
                            // A sticker is a quarter of the slot's shorter side wide, with its
                            // height keeping the sticker's aspect ratio; a 520 x 460 Strip3 slot
                            // gives 115-pixel-wide stickers.
                            int size = Math.Min(slot.Width, slot.Height) / 4;
                            int height = size * sticker.Height / sticker.Width;
                            // Corner 0 is bottom-right, 1 top-right, 2 top-left and 3 bottom-left,
                            // each inset 10 pixels from the slot edges.
                            int x = corner >= 2 ? slot.Left + 10 : slot.Right - size - 10;
                            int y = corner == 1 || corner == 2 ? slot.Top + 10 : slot.Bottom - height - 10;
                            g.DrawImage(sticker, new Rectangle(x, y, size, height));
                        }
                    }

                    // Previews skip the QR and the footer, so they need no OutputPath and write no
                    // file.
                    if (!request.IsPreview)
                    {
                        // The QR holds the upload address followed by the output file name without
                        // its extension; for example, a path ending in abc.jpg encodes QRAddress +
                        // abc.
                        string name = Path.GetFileNameWithoutExtension(request.OutputPath);
                        using (var data = new QRCodeGenerator().CreateQrCode(QRAddress + name, QRCodeGenerator.ECCLevel.Q))
                            response.QR = new QRCode(data).GetGraphic(10);
                        DrawFoot(g, layout, request.Text, response.QR);
                    }
                }

                // The strip is doubled after the foot is drawn, so both halves carry the text and
                // QR; a 600 x 1800 Strip3 card becomes a 1200 x 1800 sheet.
                if (!request.IsPreview && layout.Double)
                {
                    var sheet = new Bitmap(layout.Width * 2, layout.Height);
                    sheet.SetResolution(300, 300);
                    using (var g = Graphics.FromImage(sheet))
                    {
                        g.DrawImageUnscaled(image, 0, 0);
                        g.DrawImageUnscaled(image, layout.Width, 0);
                    }
                    // The single strip is disposed once it is copied, and only the sheet is kept.
                    image.Dispose();
                    image = sheet;
                }

                // Only prints are saved, after doubling, so the file matches what is printed; a
                // save failure is caught below and gives Success false.
                if (!request.IsPreview)
                    image.Save(request.OutputPath, ImageFormat.Jpeg);

                // The caller owns the returned image and QR.
                response.Image = image;
                response.Success = true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, as an error; the stack trace is not
                // written.
                LogHandler.Log($"Error while composing {type}: {ex.Message}", true);
                response = new ImageProcessResponse();
            }
            return response;
        }

        /// <summary>
        /// Writes the text in the foot of each panel; with a QR, the QR sits at the foot's right.
        /// </summary>
        private static void DrawFoot(Graphics g, Layout layout, string text, Image qr)
        {
            // The band is at least 150 pixels even when Foot is smaller or zero. On a Row3 card
            // (Foot 140) it starts at y 1050, and on the magazine cover it lies over the bottom of
            // the photo.
            int band = Math.Max(layout.Foot, 150);
            // Each panel gets its own band and its own copy of the text; the 1800-wide POLACARD
            // with 2 panels gives bands 900 wide.
            int panelWidth = layout.Width / layout.Panels;
            using (var font = new Font(FontFamily.GenericSansSerif, 40, GraphicsUnit.Pixel))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                for (int p = 0; p < layout.Panels; p++)
                {
                    var foot = new Rectangle(p * panelWidth, layout.Height - band, panelWidth, band);
                    if (layout.QR)
                    {
                        // The QR side is the band minus its top and bottom margin; for Strip3 that
                        // is 300 - 80 = 220 pixels, placed 40 pixels from the band's right and
                        // top.
                        int size = band - 2 * layout.Margin;
                        var interpolation = g.InterpolationMode;
                        // Nearest-neighbour scaling keeps the QR modules sharp, and the previous
                        // mode is restored for the text that follows.
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                        g.DrawImage(qr, new Rectangle(foot.Right - layout.Margin - size, foot.Top + layout.Margin, size, size));
                        g.InterpolationMode = interpolation;
                        // The text area shrinks by the QR and its margin, so the centred text
                        // stays to the left of the code.
                        foot.Width -= size + layout.Margin;
                    }
                    // Null text is drawn as an empty string; the text is centred both horizontally
                    // and vertically in the band.
                    g.DrawString(text ?? "", font, Brushes.Black, foot, format);
                }
            }
        }

        private static void DrawStretched(Graphics g, string path, Rectangle area)
        {
            // No pallet or theme selected: nothing to draw.
            if (string.IsNullOrEmpty(path))
                return;
            // The art is stretched over the whole rectangle regardless of its own aspect ratio,
            // and it is disposed right after drawing.
            using (var art = Load(path))
                g.DrawImage(art, area);
        }

        /// <summary>
        /// Draws the picture's centre, cut to the slot's proportions, over the whole slot.
        /// </summary>
        private static void DrawCropped(Graphics g, Image picture, Rectangle slot)
        {
            // The larger of the two scales makes the picture cover the slot. For a 1920 x 1080
            // capture in a 520 x 460 slot, the scales are 0.271 and 0.426, so 0.426 is used and a
            // centred 1221 x 1080 source area is drawn.
            double scale = Math.Max((double)slot.Width / picture.Width, (double)slot.Height / picture.Height);
            double width = slot.Width / scale, height = slot.Height / scale;
            g.DrawImage(picture, slot, (float)((picture.Width - width) / 2), (float)((picture.Height - height) / 2), (float)width, (float)height, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Reads a picture without keeping its file open; relative paths are beside the exe.
        /// </summary>
        private static Image Load(string path)
        {
            // Path.Combine returns the second path unchanged when it is absolute, so absolute
            // paths work too.
            return Decode(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)));
        }

        private static Image Decode(byte[] bytes)
        {
            // GDI+ needs the source stream kept open for the life of an image read from it;
            // copying into a new Bitmap lets the stream and the decoded image be disposed at once.
            using (var stream = new MemoryStream(bytes))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image);
        }
        #endregion
    }
}
