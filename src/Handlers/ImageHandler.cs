using SelfUI.Models;
using System;
using System.Drawing;

namespace SelfUI.Handlers
{
    public static class ImageHandler
    {
        public static ImageProcessResponse Photoroll(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Polacard(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Momo(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Minecraft(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Cinedate(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Retrofilm(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Lovecard(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Postcard(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Bookmark(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Magazine(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Oscar(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse MagicMother(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse CaribouStyle(ImageProcessRequest request) => throw new NotImplementedException();
        public static ImageProcessResponse Photodate(ImageProcessRequest request) => throw new NotImplementedException();
        public static string ConvertToBase64(string path) => throw new NotImplementedException();
        public static Image Base64ToImage(string base64) => throw new NotImplementedException();
    }
}
