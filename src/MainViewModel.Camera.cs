/*
 * Runs the camera side of the main view model. It handles theme and sticker selection that
 * rebuilds the preview, opens and closes a Canon or Logitech session, starts and stops live view,
 * and runs a timed multi-shot capture. OpenSession connects the handler picked by
 * Device.Camera.Type, subscribes this class's event handlers, then starts live view and the light;
 * CloseSession stops live view and unsubscribes before it disconnects. Camera events turn each
 * live view frame into a frozen WPF bitmap published through LiveView. TakePicture runs its
 * countdowns and shots on a background task, setting the visibility and countdown properties the
 * view binds to.
 */
using AForge.Imaging.Filters;
using EOSDigital.SDK;
using Manager.CameraHandlers;
using NLog;
using QRCoder;
using SelfUI.Base;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Helpers;
using SelfUI.Models;
using SelfUI.Utilities;
using SelfUI.View;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telegram.Bot.Types.ReplyMarkups;
using static System.Net.WebRequestMethods;
using Bitmap = System.Drawing.Bitmap;
using Camera = EOSDigital.API.Camera;
using Rectangle = System.Drawing.Rectangle;
using RotateTransform = System.Windows.Media.RotateTransform;
using ScaleTransform = System.Windows.Media.ScaleTransform;

namespace SelfUI.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        #region Methods
        /// <summary>
        /// Themes are matched by Preview value, not by reference. A click on the selected theme
        /// deselects it, except for the six menu types listed below. A click on any other theme
        /// clears every selection and selects the first theme with that Preview. In both cases the
        /// preview is rebuilt afterwards.
        /// </summary>
        [LogAspect]
        private void SelectTheme(ThemeModel selectedTheme)
        {

            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                // Finds an entry that is both equal in Preview and already selected; a null result
                // means the click is a new selection.
                var themeToDelete = Menu.Themes.FirstOrDefault(f => f.Preview == selectedTheme.Preview && f.IsSelected);

                if (themeToDelete != null)
                {
                    // For MAGAZINE, OSCAR, MOMO, MINECRAFT, CARIBOU_STYLE and MAGIC_MOTHER a
                    // second click on the selected theme leaves it selected, so these types keep
                    // one theme once it is chosen.
                    if (Menu.Type != MENU_TYPES.MAGAZINE && Menu.Type != MENU_TYPES.OSCAR && Menu.Type != MENU_TYPES.MOMO && Menu.Type != MENU_TYPES.MINECRAFT && Menu.Type != MENU_TYPES.CARIBOU_STYLE && Menu.Type != MENU_TYPES.MAGIC_MOTHER)
                        themeToDelete.IsSelected = false;
                }
                else
                {
                    // Yeni bir öğe seçiliyor, eski seçimlerin tamamı kaldırılıyor
                    foreach (var item in Menu.Themes)
                    {
                        // Clearing everything first keeps this path to at most one selected theme.
                        item.IsSelected = false;
                    }

                    // Yeni öğe seçiliyor
                    var themeToAdd = Menu.Themes.FirstOrDefault(f => f.Preview == selectedTheme.Preview);
                    if (themeToAdd != null)
                    {
                        themeToAdd.IsSelected = true;
                        

                        // In MOMO a theme change throws away the shots already taken and hides the
                        // print button, so the set must be shot again under the new theme.
                        if (Menu.Type == MENU_TYPES.MOMO && Captureds.Count > 0)
                        {
                            PrintVisiable = Visibility.Hidden;
                            Captureds.Clear();
                        }

                        ShowLiveViewTheme();
                    }
                }

                // Runs unawaited on a thread-pool thread, so an exception thrown inside
                // GeneratePreview is not caught by the surrounding try/catch. PASSPHOTO uses the
                // biometric preview and every other type the normal one.
                Task.Run(() =>
                {
                    if (Menu.Type == MENU_TYPES.PASSPHOTO)
                        GeneratePreviewBiometric();
                    else
                        GeneratePreview();
                });
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectTheme: {ex.Message}", false);
            }
        }

        /// <summary>
        /// Stickers toggle like themes, but several may be selected at once up to a per-menu-type
        /// limit. A click that would pass the limit returns early and the preview is not rebuilt.
        /// </summary>
        [LogAspect]
        private void SelectSticker(StickerModel selectedSticker)
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                var deleteSticker = Menu.Stickers.FirstOrDefault(f => f.Sticker == selectedSticker.Sticker && f.IsSelected);
                if (deleteSticker != null)
                    deleteSticker.IsSelected = false;
                else
                {
                    // Counts the selections before the new one is added, so a limit of 3 allows
                    // exactly three stickers.
                    var count = Menu.Stickers.Count(s => s.IsSelected);
                    // Since && binds tighter than ||, each pair reads as one type's limit.
                    // POSTCARD allows 4; POLACARD, BOOKMARK, MAGAZINE and CARIBOU_STYLE allow 2;
                    // the other listed types allow 3. Types not listed, such as PASSPHOTO, have no
                    // limit. Example: POLACARD with 2 selected, a third click returns here with
                    // nothing changed.
                    if (count >= 3 && Menu.Type == MENU_TYPES.PHOTOROLL || count >= 2 && Menu.Type == MENU_TYPES.POLACARD || count >= 3 && Menu.Type == MENU_TYPES.MOMO || count >= 3 && Menu.Type == MENU_TYPES.MINECRAFT || count >= 3 && Menu.Type == MENU_TYPES. CINEDATE || count >= 3 && Menu.Type == MENU_TYPES.RETROFILM || count >= 3 && Menu.Type == MENU_TYPES.LOVECARD || count >= 4 && Menu.Type == MENU_TYPES.POSTCARD || count >= 2 && Menu.Type == MENU_TYPES.BOOKMARK || count >= 2 && Menu.Type == MENU_TYPES.MAGAZINE || count >= 3 && Menu.Type == MENU_TYPES.OSCAR || count >= 3 && Menu.Type == MENU_TYPES.MAGIC_MOTHER || count >= 2 && Menu.Type == MENU_TYPES.CARIBOU_STYLE || count >= 3 && Menu.Type == MENU_TYPES.PHOTODATE)
                        return;

                    var addSticker = Menu.Stickers.FirstOrDefault(f => f.Sticker == selectedSticker.Sticker);
                    if (addSticker != null)
                        addSticker.IsSelected = true;
                }

                Task.Run(() =>
                {
                    if (Menu.Type == MENU_TYPES.PASSPHOTO)
                        GeneratePreviewBiometric();
                    else
                        GeneratePreview();
                });
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectSticker: {ex.Message}", false);
            }
        }

        /// <summary>
        /// Returns false, without subscribing any handler, when the configured camera fails to
        /// connect. Each successful call adds the handlers again, so every OpenSession should be
        /// paired with a CloseSession or frames are handled twice. A camera type that is neither
        /// Canon nor Logitech goes straight to live view and the light and returns true.
        /// </summary>
        [LogAspect]
        public bool OpenSession()
        {
            if (Device.Camera.Type == CAMERA_TYPES.CANON)
            {
                var connectResult = CanonCameraHandler.Instance.Connect();
                if (!connectResult.Success)
                {
                    LogHandler.Log(connectResult.Message ?? "", true);
                    return false;
                }

                // DownloadReady, LiveViewUpdated and StateChanged feed photos, live frames and the
                // shutdown signal back into this view model.
                CanonCameraHandler.Instance.MainCamera.DownloadReady += MainCamera_DownloadReady;
                CanonCameraHandler.Instance.MainCamera.LiveViewUpdated += MainCamera_LiveViewUpdated;
                CanonCameraHandler.Instance.MainCamera.StateChanged += MainCamera_StateChanged;

                // Blocks the calling thread for 250 ms after subscribing and before live view
                // starts.
                Task.Delay(250).Wait();
            }
            

            if (Device.Camera.Type == CAMERA_TYPES.LOGITECH)
            {
                var connectResult = LogitechCameraHandler.Instance.Connect();
                if (!connectResult.Success)
                {
                    LogHandler.Log(connectResult.Message ?? "", true);
                    return false;
                }
                // Frames, snapshots and FPS updates from the Logitech handler are routed to this
                // class's handlers.
                LogitechCameraHandler.Instance.OnFrameReceived += Instance_OnFrameReceived;
                LogitechCameraHandler.Instance.OnSnapshot += Instance_OnSnapshot;
                LogitechCameraHandler.Instance.OnFpsUpdated += Instance_OnFpsUpdated;

                Task.Delay(250).Wait();
            }

            // Reached only after a successful connect, or when the type matches neither branch.
            StartLiveView();
            OpenLight();
            return true;
        }

        [LogAspect]
        public void Settings()
        {
        }

        /// <summary>
        /// Stops live view, waits, then unsubscribes the handlers before disconnecting, so no frame
        /// handler runs against a disconnected camera. A failed disconnect is only logged. The
        /// Canon Shutdown state event also calls this method.
        /// </summary>
        [LogAspect]
        public void CloseSession()
        {
            Task.Delay(250).Wait();
            // StopLiveView acts only for Canon; for Logitech nothing is stopped here and the
            // disconnect alone ends the stream.
            StopLiveView();
            // Blocks for a further second between stopping live view and removing the handlers.
            Task.Delay(1000).Wait();

            if (Device.Camera.Type == CAMERA_TYPES.CANON)
            {
                CanonCameraHandler.Instance.MainCamera.DownloadReady -= MainCamera_DownloadReady;
                CanonCameraHandler.Instance.MainCamera.LiveViewUpdated -= MainCamera_LiveViewUpdated;
                CanonCameraHandler.Instance.MainCamera.StateChanged -= MainCamera_StateChanged;
                var disconnectResult = CanonCameraHandler.Instance.Disconnect();
                if (!disconnectResult.Success)
                {
                    LogHandler.Log(disconnectResult.Message ?? "", false);
                    return;
                }
            }

            if (Device.Camera.Type == CAMERA_TYPES.LOGITECH)
            {
                LogitechCameraHandler.Instance.OnFrameReceived -= Instance_OnFrameReceived;
                LogitechCameraHandler.Instance.OnSnapshot -= Instance_OnSnapshot;
                LogitechCameraHandler.Instance.OnFpsUpdated -= Instance_OnFpsUpdated;
                var disconnectResult = LogitechCameraHandler.Instance.Disconnect();

                if (!disconnectResult.Success)
                {
                    LogHandler.Log(disconnectResult.Message ?? "", false);
                    return;
                }
            }
        }

        /// <summary>
        /// On any start failure it logs and returns with CaptureButtonEnable unchanged. It enables
        /// capture only after the start succeeds, or when the type matches neither branch.
        /// </summary>
        [LogAspect]
        public void StartLiveView()
        {
            if (Device.Camera.Type == CAMERA_TYPES.CANON)
            {
                // Reopens the Canon session when there is no camera object or its session is
                // closed. OpenSession's bool result is not checked; the start below runs either
                // way.
                if (CanonCameraHandler.Instance.MainCamera == null || !CanonCameraHandler.Instance.MainCamera.SessionOpen)
                    OpenSession();

                var startLiveViewResult = CanonCameraHandler.Instance.StartLiveView();
                if (!startLiveViewResult.Success)
                {
                    LogHandler.Log(startLiveViewResult.Message ?? "", false);
                    return;
                }
            }

            if (Device.Camera.Type == CAMERA_TYPES.LOGITECH)
            {
                var startLiveViewResult = LogitechCameraHandler.Instance.StartLiveView();
                if (!startLiveViewResult.Success)
                {
                    LogHandler.Log(startLiveViewResult.Message ?? "", false);
                    return;
                }
            }

            CaptureButtonEnable = true;
        }

        /// <summary>
        /// Only the Canon branch exists: LiveView is cleared and capture disabled only when the
        /// stop succeeds. For any other type this method does nothing.
        /// </summary>
        [LogAspect]
        public void StopLiveView()
        {
            if (Device.Camera.Type == CAMERA_TYPES.CANON)
            {
                var stopLiveViewResult = CanonCameraHandler.Instance.StopLiveView();
                if (!stopLiveViewResult.Success)
                {
                    LogHandler.Log(stopLiveViewResult.Message ?? "", false);
                    return;
                }
                LiveView = null;
                CaptureButtonEnable = false;
            }
        }

        /// <summary>
        /// Resets the UI on the calling thread, clearing earlier captures and disabling the capture
        /// button, then shoots on a background task. Each shot has a 6 second countdown and a 1
        /// second flash. Example: POSTCARD takes 4 shots, about 4 × (6 + 1) = 28 seconds plus
        /// camera time. Capture is re-enabled here only when a shot fails.
        /// </summary>
        [LogAspect]
        public void TakePicture()
        {
            if (Device.Camera.Type == CAMERA_TYPES.CANON)
            {


                Player.Play(SOUND_TYPE.CAMERA, "TR");

                LiveViewInfoText = "Kameraya bakın";
                RemainTime = 60;
                LiveViewVisiable = Visibility.Visible;
                CaptureTimeVisiable = Visibility.Visible;
                PrintVisiable = Visibility.Hidden;
                Captureds.Clear();
                LiveView = null;
                CaptureButtonEnable = false;

                // The sequence runs off the calling thread; the property setters inside it are the
                // only link back to the view.
                Task.Run(() =>
                {
                    int captureTimes = 0;
                    // The number of shots comes from the menu type. A type with no case keeps 0,
                    // skips the loop and goes straight to the final reset.
                    switch (Menu.Type)
                    {
                        case MENU_TYPES.PHOTOROLL:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.POLACARD:
                            captureTimes = 2;
                            break;
                        case MENU_TYPES.MOMO:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.MINECRAFT:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.CINEDATE:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.RETROFILM:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.LOVECARD:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.POSTCARD:
                            captureTimes = 4;
                            break;
                        case MENU_TYPES.BOOKMARK:
                            captureTimes = 2;
                            break;
                        case MENU_TYPES.MAGAZINE:
                            captureTimes = 1;
                            break;
                        case MENU_TYPES.PASSPHOTO:
                            captureTimes = 1;
                            break;
                        case MENU_TYPES.OSCAR:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.MAGIC_MOTHER:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.CARIBOU_STYLE:
                            captureTimes = 2;
                            break;
                        case MENU_TYPES.PHOTODATE:
                            captureTimes = 3;
                            break;
                    }

                    while (captureTimes > 0)
                    {
                        RemainCaptureTime = 6;
                        // !(RemainCaptureTime < 1) is the same as RemainCaptureTime >= 1, so the
                        // count shows 6 down to 1 with six one-second waits and ends at 0.
                        while (!(RemainCaptureTime < 1))
                        {
                            Task.Delay(1000).Wait();
                            RemainCaptureTime--;
                        }

                        // The countdown is swapped for the flash overlay just before the shutter
                        // fires.
                        CaptureTimeVisiable = Visibility.Hidden;
                        BoomVisiable = Visibility.Visible;

                        // Checked before every shot, so a session lost between shots is reopened
                        // before TakePhoto.
                        if (CanonCameraHandler.Instance.MainCamera == null || !CanonCameraHandler.Instance.MainCamera.SessionOpen)
                            OpenSession();

                        var takePhotoResult = CanonCameraHandler.Instance.TakePhoto();
                        if (!takePhotoResult.Success)
                        {
                            LogHandler.Log(takePhotoResult.Message ?? "", false);

                            // A failed shot ends the whole loop here and skips the remaining shots.
                            // The flash is hidden and capture enabled again for a new set.
                            BoomVisiable = Visibility.Hidden;
                            CaptureButtonEnable = true;
                            break;
                        }

                        // Keeps the flash on screen for one second after a successful shot, then
                        // brings the countdown back for the next one.
                        Task.Delay(1000).Wait();

                        BoomVisiable = Visibility.Hidden;
                        CaptureTimeVisiable = Visibility.Visible;



                        captureTimes--;
                    }

                    // Runs after the last shot and also after a failed shot's break, restoring the
                    // countdown value and hiding the counter.
                    RemainCaptureTime = 6;
                    LiveViewVisiable = Visibility.Visible;
                    CaptureTimeVisiable = Visibility.Hidden;
                });
            }

            // The Logitech sequence differs from Canon. LiveView is not cleared, so frames keep
            // showing. The live view theme is reapplied before each countdown. The flash shows
            // only after a successful shot, and there is no per-shot session check.
            if (Device.Camera.Type == CAMERA_TYPES.LOGITECH)
            {
                Player.Play(SOUND_TYPE.CAMERA, "TR");

                LiveViewInfoText = "Kameraya bakın";
                RemainTime = 60;
                LiveViewVisiable = Visibility.Visible;
                CaptureTimeVisiable = Visibility.Visible;
                PrintVisiable = Visibility.Hidden;
                Captureds.Clear();

                CaptureButtonEnable = false;

                Task.Run(() =>
                {
                    int captureTimes = 0;
                    switch (Menu.Type)
                    {
                        case MENU_TYPES.PHOTOROLL:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.POLACARD:
                            captureTimes = 2;
                            break;
                        case MENU_TYPES.MOMO:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.MINECRAFT:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.CINEDATE:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.RETROFILM:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.LOVECARD:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.POSTCARD:
                            captureTimes = 4;
                            break;
                        case MENU_TYPES.BOOKMARK:
                            captureTimes = 2;
                            break;
                        case MENU_TYPES.MAGAZINE:
                            captureTimes = 1;
                            break;
                        case MENU_TYPES.PASSPHOTO:
                            captureTimes = 1;
                            break;
                        case MENU_TYPES.OSCAR:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.MAGIC_MOTHER:
                            captureTimes = 3;
                            break;
                        case MENU_TYPES.CARIBOU_STYLE:
                            captureTimes = 2;
                            break;
                        case MENU_TYPES.PHOTODATE:
                            captureTimes = 3;
                            break;
                    }

                    while (captureTimes > 0)
                    {
                        // Reapplied on every pass, so each shot is framed with the current live
                        // view theme.
                        ShowLiveViewTheme();
                        RemainCaptureTime = 6;
                        // Same six-step countdown as the Canon branch, written as > 0.
                        while (RemainCaptureTime>0)
                        {
                            Task.Delay(1000).Wait();
                            RemainCaptureTime--;
                        }
                        
                        var takePhotoResult = LogitechCameraHandler.Instance.TakePhoto();
                        // Placed before the result check, so the shutter sound plays even when
                        // TakePhoto fails.
                        Player.Play(SOUND_TYPE.SHUTTER, "TR");
                        if (!takePhotoResult.Success)
                        {
                            LogHandler.Log(takePhotoResult.Message ?? "", false);
                            CaptureButtonEnable = true;
                            // The flash is not shown on this path, so only the button needs
                            // restoring before the final reset below.
                            break;
                        }

                        CaptureTimeVisiable = Visibility.Hidden;
                        BoomVisiable = Visibility.Visible;

                        Task.Delay(1000).Wait();

                        BoomVisiable = Visibility.Hidden;
                        CaptureTimeVisiable = Visibility.Visible;

                        captureTimes--;
                    }

                    RemainCaptureTime = 6;
                    LiveViewVisiable = Visibility.Visible;
                    CaptureTimeVisiable = Visibility.Hidden;
                });
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only the Shutdown event is handled; it tears the session down through CloseSession. All
        /// other state events are ignored.
        /// </summary>
        private void MainCamera_StateChanged(Camera sender, StateEventID eventID, int parameter)
        {
            if (eventID == StateEventID.Shutdown)
                CloseSession();
        }

        /// <summary>
        /// Decodes each Canon live view frame, turns it 90 degrees and mirrors it horizontally,
        /// then publishes it as a frozen bitmap. Errors are logged and the previous frame stays in
        /// LiveView.
        /// </summary>
        private void MainCamera_LiveViewUpdated(Camera sender, Stream img)
        {
            try
            {
                // Rewinds the stream so the decoder reads the frame from its first byte.
                img.Position = 0;

                using (var wrap = new WrapStream(img))
                {
                    // OnLoad decodes all pixels now, so the bitmap does not depend on the stream
                    // after the using block disposes the wrapper.
                    var bitmap = BitmapFrame.Create(wrap,
                                        BitmapCreateOptions.None,
                                        BitmapCacheOption.OnLoad);


                    var transforms = new TransformGroup();
                    transforms.Children.Add(new RotateTransform(90));
                    // A TransformGroup applies its children in order: the rotation first, then a
                    // horizontal mirror (x scaled by -1).
                    transforms.Children.Add(new ScaleTransform(-1, 1));

                    var transformedBitmap = new System.Windows.Media.Imaging.TransformedBitmap(bitmap, transforms);

                    // Copies the transformed pixels into a separate bitmap, so the published image
                    // does not keep a chain back to the decoded frame.
                    var wb = new WriteableBitmap(transformedBitmap);
                    // A frozen bitmap can be read from any thread, so a frame built on the event's
                    // thread can be bound by the UI.
                    wb.Freeze();

                    LiveView = wb;
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred while MainCamera_LiveViewUpdated: " + ex.Message, false);
            }
            finally
            {
                // Forces a full collection and waits for finalizers after every frame, even when
                // decoding failed. This runs at live view frame rate.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Logitech frames arrive as GDI bitmaps. Each is JPEG-encoded into memory, decoded as a
        /// WPF frame, mirrored only (no rotation), frozen and published. Null frames are ignored,
        /// and unlike the Canon handler this one forces no garbage collection.
        /// </summary>
        private void Instance_OnFrameReceived(Bitmap frame)
        {
            try
            {
                if (frame == null)
                    return;

                using (var ms = new MemoryStream())
                {
                    frame.Save(ms, ImageFormat.Jpeg);
                    // Save leaves the position at the end of the stream; rewinding lets
                    // BitmapFrame read the JPEG from the start.
                    ms.Seek(0, SeekOrigin.Begin);

                    // OnLoad reads the whole image before the MemoryStream is disposed at the end
                    // of the using block.
                    var bitmap = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    var transformedBitmap = new System.Windows.Media.Imaging.TransformedBitmap(bitmap, new ScaleTransform(-1, 1));

                    var wb = new WriteableBitmap(transformedBitmap);
                    wb.Freeze();
                    LiveView = wb;
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in Instance_OnFrameReceived: " + ex.Message, false);
            }

        }

        #endregion
    }
}
