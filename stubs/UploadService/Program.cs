// Stand-in for the upload service that the kiosk posts each print to (UploadAddress in the
// kiosk's App.config). It is a stand-in: it keeps the pictures in uploads/ beside its exe and
// serves each one back at the address that the print's QR carries.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace UploadService
{
    public class UploadRequest
    {
        public string Base64Image { get; set; }
        public string FileName { get; set; }
    }

    public static class Program
    {
        private const string Address = "http://127.0.0.1:7001/";
        private const string UploadRoute = "/uploadImage";
        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads");

        public static void Main()
        {
            Directory.CreateDirectory(Folder);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Start();
            Console.WriteLine($"Upload service stand-in on {Address}: POST {UploadRoute} (QRRequestModel JSON), GET /<FileName>. Files in {Folder}. Stop with Ctrl+C.");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string route = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST" && route == UploadRoute)
                    Upload(context);
                else if (context.Request.HttpMethod == "GET")
                    Serve(context, route.TrimStart('/'));
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.HttpMethod} {route} -> {context.Response.StatusCode}");
            }
        }

        // Saves the picture as uploads/<FileName>.jpg; a picture that can't be read answers 400.
        private static void Upload(HttpListenerContext context)
        {
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                UploadRequest request = JsonConvert.DeserializeObject<UploadRequest>(body);
                using (Image picture = Image.FromStream(new MemoryStream(Convert.FromBase64String(request.Base64Image))))
                    picture.Save(PathOf(request.FileName), ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {UploadRoute}: {ex.Message}");
                context.Response.StatusCode = 400;
            }
        }

        private static void Serve(HttpListenerContext context, string fileName)
        {
            string path = PathOf(fileName);
            if (fileName.Length == 0 || !File.Exists(path))
            {
                context.Response.StatusCode = 404;
                return;
            }

            byte[] picture = File.ReadAllBytes(path);
            context.Response.ContentType = "image/jpeg";
            context.Response.ContentLength64 = picture.Length;
            context.Response.OutputStream.Write(picture, 0, picture.Length);
        }

        // Only the name's last part counts, so every file stays in uploads/.
        private static string PathOf(string fileName) => Path.Combine(Folder, Path.GetFileName(fileName) + ".jpg");
    }
}
