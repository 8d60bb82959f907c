// Stand-ins for the printer part of the device library (Manager.DnpHandlers, Manager.KodakHandlers).
// They are stand-ins: nothing is printed; a counter of remaining prints falls by the copies.
using System.IO;

namespace Manager.DnpHandlers
{
    public class DnpResult
    {
        public bool Success { get; set; }
        public int Count { get; set; }
        public string Message { get; set; }
    }

    public static class DnpHandler
    {
        private static int remaining = 700;

        public static DnpResult Check() => new DnpResult { Success = true, Count = remaining, Message = "DNP yazıcı hazır (stand-in)." };

        public static DnpResult Print(string path, int count, bool isQR)
        {
            if (!File.Exists(path))
                return new DnpResult { Success = false, Count = remaining, Message = "Baskı dosyası bulunamadı: " + path };
            remaining = System.Math.Max(0, remaining - count);
            return new DnpResult { Success = true, Count = remaining, Message = $"{count} kopya basıldı (stand-in)." };
        }
    }
}

namespace Manager.KodakHandlers
{
    public class KodakResult
    {
        public bool Success { get; set; }
        public int Count { get; set; }
        public string Message { get; set; }
    }

    public static class KodakHandler
    {
        private static int remaining = 700;

        public static KodakResult Check() => new KodakResult { Success = true, Count = remaining, Message = "Kodak yazıcı hazır (stand-in)." };

        public static KodakResult Print(string path, int count, bool isQR)
        {
            if (!File.Exists(path))
                return new KodakResult { Success = false, Count = remaining, Message = "Baskı dosyası bulunamadı: " + path };
            remaining = System.Math.Max(0, remaining - count);
            return new KodakResult { Success = true, Count = remaining, Message = $"{count} kopya basıldı (stand-in)." };
        }
    }
}
