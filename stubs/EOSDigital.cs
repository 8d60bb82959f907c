// Stand-in for the camera SDK wrapper (EOSDigital.API, EOSDigital.SDK): a camera whose session,
// live view and photos are generated. It is a stand-in: no camera is reached.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Manager.CameraHandlers;

namespace EOSDigital.SDK
{
    public enum StateEventID
    {
        Shutdown
    }
}

namespace EOSDigital.API
{
    public class DownloadInfo
    {
        public string FileName { get; set; }

        internal byte[] Data { get; set; }
    }

    public class Camera
    {
        public delegate void DownloadHandler(Camera sender, DownloadInfo Info);
        public delegate void LiveViewHandler(Camera sender, Stream img);
        public delegate void StateHandler(Camera sender, SDK.StateEventID eventID, int parameter);

        public event DownloadHandler DownloadReady;
        public event LiveViewHandler LiveViewUpdated;
        public event StateHandler StateChanged;

        private static int photoNumber;
        private CancellationTokenSource liveView;

        internal Camera()
        {
        }

        public bool SessionOpen { get; private set; }

        #region Methods
        public void DownloadFile(DownloadInfo info, string directory)
        {
            File.WriteAllBytes(Path.Combine(directory, info.FileName), info.Data);
        }

        internal void OpenSession() => SessionOpen = true;

        internal void CloseSession()
        {
            StopLiveView();
            SessionOpen = false;
            StateChanged?.Invoke(this, SDK.StateEventID.Shutdown, 0);
        }

        internal void StartLiveView()
        {
            liveView?.Cancel();
            liveView = new CancellationTokenSource();
            CancellationToken token = liveView.Token;
            Task.Run(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    using (MemoryStream frame = new MemoryStream(FrameMaker.Jpeg(960, 640, "Canon canlı görüntü (stand-in)")))
                        LiveViewUpdated?.Invoke(this, frame);
                    Thread.Sleep(100);
                }
            });
        }

        internal void StopLiveView() => liveView?.Cancel();

        internal void TakePhoto()
        {
            photoNumber = photoNumber % 9999 + 1;
            DownloadInfo info = new DownloadInfo
            {
                FileName = $"IMG_{photoNumber:0000}.jpg",
                Data = FrameMaker.Jpeg(1800, 1200, "Canon fotoğraf (stand-in)")
            };
            Task.Run(() => DownloadReady?.Invoke(this, info));
        }
        #endregion
    }
}
