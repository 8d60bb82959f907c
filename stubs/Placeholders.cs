// Temporary compile placeholders; replaced by the stand-ins of issue 6.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace Manager.CameraHandlers
{
    public class CameraHandlerResult { public bool Success { get; set; } public string Message { get; set; } }
    public class CanonCameraHandler
    {
        public static CanonCameraHandler Instance { get; } = new CanonCameraHandler();
        public EOSDigital.API.Camera MainCamera { get; set; }
        public CameraHandlerResult Connect() => throw new NotImplementedException();
        public CameraHandlerResult Disconnect() => throw new NotImplementedException();
        public CameraHandlerResult StartLiveView() => throw new NotImplementedException();
        public CameraHandlerResult StopLiveView() => throw new NotImplementedException();
        public CameraHandlerResult TakePhoto() => throw new NotImplementedException();
        public static void RotateImageIfNeeded(string path) => throw new NotImplementedException();
    }
    public class LogitechCameraHandler
    {
        public static LogitechCameraHandler Instance { get; } = new LogitechCameraHandler();
        public event Action<Bitmap> OnFrameReceived;
        public event Action<Bitmap> OnSnapshot;
        public event Action<double> OnFpsUpdated;
        public CameraHandlerResult Connect() => throw new NotImplementedException();
        public CameraHandlerResult Disconnect() => throw new NotImplementedException();
        public CameraHandlerResult StartLiveView() => throw new NotImplementedException();
        public CameraHandlerResult TakePhoto() => throw new NotImplementedException();
    }
}
namespace Manager.HuginHandlers
{
    public class HuginPaymentResult : EventArgs
    {
        public string PayResult, Card, TerminalId, BatchNo, StanNo, AuthorizationCode, Date, Time, ReferanceNo, MerchantId, AcquirerId, PaymentType;
        public bool IsSuccess;
    }
    public class ExceptionModel : EventArgs { public Exception Exception { get; set; } }
    public static class HuginHandler
    {
        public static bool IsConnected { get; set; }
        public static event EventHandler Connected;
        public static event EventHandler EndOfDayCompleted;
        public static event EventHandler<HuginPaymentResult> PaymentCompleted;
        public static event EventHandler<ExceptionModel> ExceptionOccurred;
        public static void Connect() => throw new NotImplementedException();
        public static void Disconnect() => throw new NotImplementedException();
        public static void Cancel() => throw new NotImplementedException();
        public static void EndOfDay() => throw new NotImplementedException();
        public static void Payment(double amount) => throw new NotImplementedException();
    }
}
namespace Manager.ValidatorHandlers
{
    public class ValidatorResult { public bool Success { get; set; } public string Message { get; set; } }
    public static class ValidatorHandler
    {
        public static event EventHandler<double> Stacked;
        public static ValidatorResult Connect() => throw new NotImplementedException();
        public static void Disconnect() => throw new NotImplementedException();
    }
}
namespace Manager.PaparaQRHandlers
{
    public class PaparaQRResult { public bool Success { get; set; } public string QR { get; set; } }
    public static class PaparaQRHandler
    {
        public static Task<PaparaQRResult> Payment(decimal amount, string paymentId, string description, int group) => throw new NotImplementedException();
    }
}
namespace Manager.DnpHandlers
{
    public class DnpResult { public bool Success { get; set; } public int Count { get; set; } public string Message { get; set; } }
    public static class DnpHandler
    {
        public static DnpResult Check() => throw new NotImplementedException();
        public static DnpResult Print(string path, int count, bool isQR) => throw new NotImplementedException();
    }
}
namespace Manager.KodakHandlers
{
    public class KodakResult { public bool Success { get; set; } public int Count { get; set; } public string Message { get; set; } }
    public static class KodakHandler
    {
        public static KodakResult Check() => throw new NotImplementedException();
        public static KodakResult Print(string path, int count, bool isQR) => throw new NotImplementedException();
    }
}
namespace Manager.RaspberryHandlers
{
    public class RaspberryResult { public bool Success { get; set; } public string Message { get; set; } }
    public static class RaspberryHandler
    {
        public static RaspberryResult Send(List<Tuple<int, int>> pins) => throw new NotImplementedException();
    }
}
namespace Manager.ArduinoHandlers
{
    public class ArduinoResult { public bool Success { get; set; } public string Message { get; set; } }
    public static class ArduinoHandler
    {
        public static ArduinoResult Send(List<Tuple<int, int>> pins) => throw new NotImplementedException();
    }
}
namespace EOSDigital.SDK
{
    public enum StateEventID { Shutdown }
}
namespace EOSDigital.API
{
    public class DownloadInfo { public string FileName { get; set; } }
    public class Camera
    {
        public delegate void DownloadHandler(Camera sender, DownloadInfo Info);
        public delegate void LiveViewUpdate(Camera sender, Stream img);
        public delegate void StateEventHandler(Camera sender, EOSDigital.SDK.StateEventID eventID, int parameter);
        public event DownloadHandler DownloadReady;
        public event LiveViewUpdate LiveViewUpdated;
        public event StateEventHandler StateChanged;
        public bool SessionOpen { get; set; }
        public void DownloadFile(DownloadInfo info, string directory) => throw new NotImplementedException();
    }
}
namespace AForge.Imaging.Filters
{
    public class GaussianSharpen
    {
        public void ApplyInPlace(Bitmap image) => throw new NotImplementedException();
    }
}
