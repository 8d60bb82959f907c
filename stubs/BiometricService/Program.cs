// Stand-in for the local biometric service that the kiosk posts passport photos to. It is a
// stand-in: it centre-crops the photo to the asked size (no face detection, no background
// removal) and lays copies on a 1800x1200 sheet with the logo and the description.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace BiometricService
{
    public class SheetRequest
    {
        public string Base64Captured { get; set; }
        public string DecupeCode { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Description { get; set; }
        public string Base64Logo { get; set; }
    }

    public class SheetResponse
    {
        public bool Status { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Base64Captured { get; set; }
    }

    public static class Program
    {
        private const string Address = "http://127.0.0.1:7000/";
        private static readonly string[] Routes = { "/velvalin_biometric", "/cinefoto_biometric" };
        private const int SheetWidth = 1800, SheetHeight = 1200, FooterHeight = 150;

        public static void Main()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Start();
            Console.WriteLine($"Biometric service stand-in on {Address}: POST {string.Join(", ", Routes)} (ServerRequestModel JSON). Stop with Ctrl+C.");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string route = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (context.Request.HttpMethod != "POST" || !Routes.Contains(route))
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }

                SheetResponse response;
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    response = new SheetResponse { Status = true, Base64Captured = MakeSheet(JsonConvert.DeserializeObject<SheetRequest>(body)) };
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {route}: {ex.Message}");
                    response = new SheetResponse { Status = false };
                }

                byte[] answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {route} -> Status {response.Status}");
            }
        }

        private static string MakeSheet(SheetRequest request)
        {
            int width = int.Parse(request.Param1), height = int.Parse(request.Param2);
            using (Image photo = Decode(request.Base64Captured))
            using (Bitmap cut = CropCentre(photo, width, height))
            using (Bitmap sheet = new Bitmap(SheetWidth, SheetHeight))
            using (Graphics graphics = Graphics.FromImage(sheet))
            {
                graphics.Clear(Color.White);

                // As many copies as fit above the footer, spaced evenly.
                int columns = Math.Max(1, SheetWidth / width), rows = Math.Max(1, (SheetHeight - FooterHeight) / height);
                int gapX = Math.Max(0, (SheetWidth - columns * width) / (columns + 1));
                int gapY = Math.Max(0, (SheetHeight - FooterHeight - rows * height) / (rows + 1));
                for (int row = 0; row < rows; row++)
                    for (int column = 0; column < columns; column++)
                        graphics.DrawImage(cut, gapX + column * (width + gapX), gapY + row * (height + gapY), width, height);

                int textLeft = 40, footerTop = SheetHeight - FooterHeight + 20;
                try
                {
                    using (Image logo = Decode(request.Base64Logo))
                    {
                        int logoHeight = FooterHeight - 40, logoWidth = logo.Width * logoHeight / logo.Height;
                        graphics.DrawImage(logo, 40, footerTop, logoWidth, logoHeight);
                        textLeft += logoWidth + 30;
                    }
                }
                catch (Exception)
                {
                    // An unreadable logo is left out.
                }
                using (Font font = new Font(FontFamily.GenericSansSerif, 32, GraphicsUnit.Pixel))
                    graphics.DrawString(request.Description ?? "", font, Brushes.Black, textLeft, footerTop + 30);

                using (MemoryStream stream = new MemoryStream())
                {
                    sheet.Save(stream, ImageFormat.Png);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        // Scales the photo to cover width x height and cuts out the centre.
        private static Bitmap CropCentre(Image photo, int width, int height)
        {
            float scale = Math.Max((float)width / photo.Width, (float)height / photo.Height);
            float sourceWidth = width / scale, sourceHeight = height / scale;
            RectangleF source = new RectangleF((photo.Width - sourceWidth) / 2, (photo.Height - sourceHeight) / 2, sourceWidth, sourceHeight);

            Bitmap cut = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(cut))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(photo, new RectangleF(0, 0, width, height), source, GraphicsUnit.Pixel);
            }
            return cut;
        }

        // The stream stays open for the image's lifetime, as GDI+ needs.
        private static Image Decode(string base64) => Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));
    }
}
