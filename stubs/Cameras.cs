// Stand-ins for the camera part of the device library (Manager.CameraHandlers): the Canon camera
// and the webcam. They are stand-ins: no camera is reached; frames and photos are generated
// pictures, raised from worker threads as a camera's would be.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EOSDigital.API;

namespace Manager.CameraHandlers
{
    public class CameraHandlerResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class CanonCameraHandler
    {
        public static CanonCameraHandler Instance { get; } = new CanonCameraHandler();

        // The camera is there from the start; Connect opens its session.
        public Camera MainCamera { get; } = new Camera();

        #region Methods
        public CameraHandlerResult Connect() => Run(() => MainCamera.OpenSession());

        public CameraHandlerResult Disconnect() => Run(() => MainCamera.CloseSession());

        public CameraHandlerResult StartLiveView() => Run(() => OpenCamera().StartLiveView());

        public CameraHandlerResult StopLiveView() => Run(() => MainCamera.StopLiveView());

        public CameraHandlerResult TakePhoto() => Run(() => OpenCamera().TakePhoto());

        /// <summary>Turns a JPEG upright by its EXIF orientation (0x0112) and saves it back without the tag.</summary>
        public static void RotateImageIfNeeded(string path)
        {
            const int orientationId = 0x0112;
            // Loaded from a temporary copy, so the file is not locked when it is written back
            // (a file copy rather than a stream: Mono's GDI+ reads no EXIF from a stream).
            string copy = Path.GetTempFileName();
            File.Copy(path, copy, true);
            try
            {
                using (Image image = Image.FromFile(copy))
                {
                    if (!image.PropertyIdList.Contains(orientationId))
                        return;

                    RotateFlipType rotation;
                    switch (BitConverter.ToUInt16(image.GetPropertyItem(orientationId).Value, 0))
                    {
                        case 3: rotation = RotateFlipType.Rotate180FlipNone; break;
                        case 6: rotation = RotateFlipType.Rotate90FlipNone; break;
                        case 8: rotation = RotateFlipType.Rotate270FlipNone; break;
                        default: return;
                    }
                    image.RotateFlip(rotation);
                    image.RemovePropertyItem(orientationId);
                    image.Save(path, ImageFormat.Jpeg);
                }
            }
            finally
            {
                File.Delete(copy);
            }
        }

        private Camera OpenCamera()
        {
            if (!MainCamera.SessionOpen)
                throw new InvalidOperationException("Kamera oturumu açık değil.");
            return MainCamera;
        }

        internal static CameraHandlerResult Run(Action action)
        {
            try
            {
                action();
                return new CameraHandlerResult { Success = true };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = ex.Message };
            }
        }
        #endregion
    }

    public class LogitechCameraHandler
    {
        public static LogitechCameraHandler Instance { get; } = new LogitechCameraHandler();

        public event Action<Bitmap> OnFrameReceived;
        public event Action<Bitmap> OnSnapshot;
        public event Action<double> OnFpsUpdated;

        private bool connected;
        private CancellationTokenSource liveView;

        #region Methods
        public CameraHandlerResult Connect() => CanonCameraHandler.Run(() => connected = true);

        public CameraHandlerResult Disconnect() => CanonCameraHandler.Run(() =>
        {
            liveView?.Cancel();
            connected = false;
        });

        public CameraHandlerResult StartLiveView() => CanonCameraHandler.Run(() =>
        {
            CheckConnected();
            liveView?.Cancel();
            liveView = new CancellationTokenSource();
            CancellationToken token = liveView.Token;
            Task.Run(() =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                int frames = 0;
                while (!token.IsCancellationRequested)
                {
                    using (Bitmap frame = FrameMaker.Draw(1280, 720, "Webcam (stand-in)"))
                        OnFrameReceived?.Invoke(frame);
                    frames++;
                    if (watch.ElapsedMilliseconds >= 1000)
                    {
                        OnFpsUpdated?.Invoke(frames * 1000.0 / watch.ElapsedMilliseconds);
                        frames = 0;
                        watch.Restart();
                    }
                    Thread.Sleep(66);
                }
            });
        });

        public CameraHandlerResult TakePhoto() => CanonCameraHandler.Run(() =>
        {
            CheckConnected();
            Bitmap shot = FrameMaker.Draw(1920, 1080, "Webcam fotoğraf (stand-in)");
            Task.Run(() =>
            {
                using (shot)
                    OnSnapshot?.Invoke(shot);
            });
        });

        private void CheckConnected()
        {
            if (!connected)
                throw new InvalidOperationException("Kamera bağlı değil.");
        }
        #endregion
    }

    /// <summary>Draws the generated pictures: a moving bar, a label and the time.</summary>
    internal static class FrameMaker
    {
        internal static Bitmap Draw(int width, int height, string label)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, height / 16f, GraphicsUnit.Pixel))
            {
                graphics.Clear(Color.FromArgb(40, 60, 90));
                int x = (int)(DateTime.Now.TimeOfDay.TotalMilliseconds / 4 % width);
                graphics.FillRectangle(Brushes.Orange, x, 0, width / 12, height);
                graphics.DrawString(label + "\n" + DateTime.Now.ToString("HH:mm:ss.fff"), font, Brushes.White, height / 20f, height / 20f);
            }
            return bitmap;
        }

        internal static byte[] Jpeg(int width, int height, string label)
        {
            using (Bitmap bitmap = Draw(width, height, label))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
