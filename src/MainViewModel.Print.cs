/*
 * Drives the kiosk's payment-result, capture, preview and printing steps for a MainViewModel that
 * is shared as one lazily created instance. Payment handlers show modal popups and then move
 * CurrentPage forward or back. The capture loops count down and fire the Canon or Logitech camera
 * a number of times set by Menu.Type. Passport-photo sessions send the last capture to a local
 * biometric service, and the image it returns becomes both the preview and the sheet that
 * GeneratePrintBiometric passes to Print. Print pads and saves the composed image, checks the DNP
 * or Kodak printer, prints, starts the upload and moves on, while ClearCache and StopDevices reset
 * state and hardware between customers.
 */
using AForge.Imaging.Filters;
using Manager.CameraHandlers;
using Manager.DnpHandlers;
using Manager.HuginHandlers;
using Manager.KodakHandlers;
using SelfUI.Base;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.Utilities;
using SelfUI.View;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace SelfUI.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        #region Singleton From Lazy
        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory uses its thread-safe mode, so the view model is
        /// created once, on first access, even if several threads ask for it at the same time.
        /// </summary>
        private static readonly Lazy<MainViewModel> _instance = new Lazy<MainViewModel>(() => new MainViewModel());
        #endregion
        #region Command Tanımları (Tasarım)
        /// <summary>
        /// Cash needs no confirmation popup here; the flow goes straight to the next cash step.
        /// </summary>
        private void Payment_Cash()
        {
            NextCashPage();
        }

        private void Payment_Pos_Accept()
        {
            // While a modal popup is open, the page behind it is blurred and IsRemainTimeEnable is
            // turned off. Both are restored after ShowDialog returns, so this pair must stay
            // around every popup or the screen stays blurred.
            BlurRadius = 10;
            IsRemainTimeEnable = false;
            AcceptPaymentPopup popup = new AcceptPaymentPopup();
            popup.ShowDialog();
            BlurRadius = 0;
            IsRemainTimeEnable = true;
            // ShowDialog blocks until the popup closes, so the next POS step runs only after the
            // customer has seen the acceptance message.
            NextPosPage();
        }

        private void Payment_Pos_Abort()
        {
            BlurRadius = 10;
            IsRemainTimeEnable = false;
            AbortPaymentPopup popup = new AbortPaymentPopup();
            popup.ShowDialog();
            BlurRadius = 0;
            IsRemainTimeEnable = true;
            // With only one payment method there is no choice page to return to, so the customer
            // goes back to the menu; otherwise they can pick another method.
            if (Menu.Payments.Count == 1)
            {
                CurrentPage = new MenuPage();
            }
            else
            {
                CurrentPage = new PaymentPage();
            }
        }

        /// <summary>
        /// A remaining amount of zero or less means the discount covered the price and the flow
        /// advances; any amount still due sends the customer back. For example, Remain 0 goes to
        /// NextDiscountPage and Remain 15 goes to PreviousDiscountPage.
        /// </summary>
        private void Payment_Discount()
        {
            if (Remain <= 0)
                NextDiscountPage();
            else
                PreviousDiscountPage();
        }

        private void Payment_Pos_Error()
        {
            BlurRadius = 10;
            IsRemainTimeEnable = false;
            ErrorPopup popup = new ErrorPopup("Pos cihazına bağlanılamadı.", 5);
            popup.ShowDialog();
            BlurRadius = 0;
            IsRemainTimeEnable = true;
            // A failed POS connection discards the partial payment: Payment is cleared, Paid and
            // Discount go to zero, and Remain returns to the full Paper.Price.
            Payment = null;
            Paid = 0;
            Remain = Paper.Price;
            Discount = 0;
            // With a single payment method, that method is selected again automatically and its
            // page opened, skipping the selection page.
            if (Menu.Payments.Count == 1)
            {
                Payment = Menu.Payments.First();
                NextPaymentPage();
            }
            else
                CurrentPage = new PaymentPage();
        }

        private void Payment_Qr_Accept()
        {
            BlurRadius = 10;
            IsRemainTimeEnable = false;
            AcceptPaymentPopup popup = new AcceptPaymentPopup();
            popup.ShowDialog();
            BlurRadius = 0;
            IsRemainTimeEnable = true;
            // Same popup-and-advance sequence as the POS acceptance, ending on the next QR page.
            NextQRPage();
        }

        private void Camera_Start()
        {
            // The number of shots per session depends on the menu type. A type missing from the
            // switch leaves count at 0, so the loop below is skipped and no photo is taken.
            int count = 0;
            switch (Menu.Type)
            {
                case MENU_TYPES.PHOTOROLL:
                    count = 3;
                    break;
                case MENU_TYPES.POLACARD:
                    count = 2;
                    break;
                case MENU_TYPES.MOMO:
                    count = 3;
                    break;
                case MENU_TYPES.MINECRAFT:
                    count = 3;
                    break;
                case MENU_TYPES.CINEDATE:
                    count = 3;
                    break;
                case MENU_TYPES.RETROFILM:
                    count = 3;
                    break;
                case MENU_TYPES.LOVECARD:
                    count = 3;
                    break;
                case MENU_TYPES.POSTCARD:
                    count = 4;
                    break;
                case MENU_TYPES.BOOKMARK:
                    count = 2;
                    break;
                case MENU_TYPES.MAGAZINE:
                    count = 1;
                    break;
                case MENU_TYPES.PASSPHOTO:
                    count = 1;
                    break;
                case MENU_TYPES.OSCAR:
                    count = 3;
                    break;
                case MENU_TYPES.MAGIC_MOTHER:
                    count = 3;
                    break;
                case MENU_TYPES.CARIBOU_STYLE:
                    count = 2;
                    break;
                case MENU_TYPES.PHOTODATE:
                    count = 3;
                    break;
            }

            // Each pass counts down from 6, one second at a time, and then captures.
            // Task.Delay(...).Wait() blocks the calling thread, so one POSTCARD session of 4 shots
            // holds it for about 4 × (6 + 1) = 28 seconds plus capture time.
            while (count > 0)
            {
                RemainCaptureTime = 6;

                // The values 6 down to 1 each wait one second, six waits in all, and the loop ends
                // when RemainCaptureTime reaches 0.
                while (RemainCaptureTime >= 1)
                {
                    Task.Delay(1000).Wait();
                    RemainCaptureTime--;
                }

                CaptureTimeVisiable = Visibility.Hidden;

                // BoomVisiable shows the capture overlay during the shot; it is hidden again one
                // second after a successful capture.
                BoomVisiable = Visibility.Visible;

                // The Canon session is reopened when there is no camera object or its session has
                // closed, so a session closed by Print or StopDevices does not block the next
                // capture.
                if (CanonCameraHandler.Instance.MainCamera == null || !CanonCameraHandler.Instance.MainCamera.SessionOpen)
                    OpenSession();

                CameraHandlerResult result = CanonCameraHandler.Instance.TakePhoto();

                // A failed capture is logged and ends the whole session at once: the remaining
                // shots are not taken and the end-of-session visibility reset below does not run.
                if (!result.Success)
                {
                    LogHandler.Log(result.Message ?? "");
                    return;
                }
                Task.Delay(1000).Wait();
                BoomVisiable = Visibility.Hidden;

                CaptureTimeVisiable = Visibility.Visible;
                --count;
            }
            // After the last shot the counter is reset for the next session, live view is shown
            // and the countdown is hidden.
            RemainCaptureTime = 6;
            LiveViewVisiable = Visibility.Visible;
            CaptureTimeVisiable = Visibility.Hidden;
        }

        private void Camera_Logitech_Start()
        {
            int count = 0;
            switch (Menu.Type)
            {
                case MENU_TYPES.PHOTOROLL:
                    count = 3;
                    break;
                case MENU_TYPES.POLACARD:
                    count = 2;
                    break;
                case MENU_TYPES.MOMO:
                    count = 3;
                    break;
                case MENU_TYPES.MINECRAFT:
                    count = 3;
                    break;
                case MENU_TYPES.CINEDATE:
                    count = 3;
                    break;
                case MENU_TYPES.RETROFILM:
                    count = 3;
                    break;
                case MENU_TYPES.LOVECARD:
                    count = 3;
                    break;
                case MENU_TYPES.POSTCARD:
                    count = 4;
                    break;
                case MENU_TYPES.BOOKMARK:
                    count = 2;
                    break;
                case MENU_TYPES.MAGAZINE:
                    count = 1;
                    break;
                case MENU_TYPES.PASSPHOTO:
                    count = 1;
                    break;
                case MENU_TYPES.OSCAR:
                    count = 3;
                    break;
                case MENU_TYPES.MAGIC_MOTHER:
                    count = 3;
                    break;
                case MENU_TYPES.CARIBOU_STYLE:
                    count = 2;
                    break;
                case MENU_TYPES.PHOTODATE:
                    count = 3;
                    break;
            }

            while (count > 0)
            {
                // The live-view theme is refreshed before every shot. Here the countdown runs
                // first, then the capture, then the overlay, which differs from the Canon loop
                // where the overlay appears before the capture.
                ShowLiveViewTheme();

                RemainCaptureTime = 6;

                while (RemainCaptureTime > 0)
                {
                    Task.Delay(1000).Wait();
                    RemainCaptureTime--;
                }

                CameraHandlerResult result = LogitechCameraHandler.Instance.TakePhoto();

                // The shutter sound plays after TakePhoto returns, whether or not the capture
                // succeeded.
                Player.Play(SOUND_TYPE.SHUTTER);

                // As in Camera_Start, a failed capture is logged and the method returns without
                // taking the remaining shots.
                if (!result.Success)
                {
                    LogHandler.Log(result.Message ?? "");
                    return;
                }
                CaptureTimeVisiable = Visibility.Hidden;
                BoomVisiable = Visibility.Visible;
                Task.Delay(1000).Wait();
                BoomVisiable = Visibility.Hidden;
                CaptureTimeVisiable= Visibility.Visible;
                --count;
            }
            RemainCaptureTime = 6;
            LiveViewVisiable = Visibility.Visible;
            CaptureTimeVisiable = Visibility.Hidden;
        }

        private void Payment_Skip()
        {
            // Passport photos need the biometric service's result before they can print, so the
            // capture and print buttons stay off until the background task in
            // GeneratePreviewBiometric turns them on. Other menus get a local preview and can
            // print at once.
            if (Menu.Type == MENU_TYPES.PASSPHOTO)
            {
                GeneratePreviewBiometric();
                CaptureButtonEnable = false;
                PrintVisiable = Visibility.Hidden;
            }
            else
            {
                GeneratePreview();
                CaptureButtonEnable = true;
                PrintVisiable = Visibility.Visible;
                LiveViewInfoText = "Seçimlerinizi yapın";
            }
        }

        /// <summary>
        /// Takes the same two branches as Payment_Skip, so a paid session and a skipped payment
        /// reach the same preview state.
        /// </summary>
        private void Payment_Next()
        {
            if (Menu.Type == MENU_TYPES.PASSPHOTO)
            {
                GeneratePreviewBiometric();
                CaptureButtonEnable = false;
                PrintVisiable = Visibility.Hidden;
            }
            else
            {
                GeneratePreview();
                CaptureButtonEnable = true;
                PrintVisiable = Visibility.Visible;
                LiveViewInfoText = "Seçimlerinizi yapın";
            }
        }

        /// <summary>
        /// Shows the biometric error popup with the usual blur and timer pause and leaves the
        /// current page unchanged.
        /// </summary>
        private void Biometric_NoPlug()
        {
            BlurRadius = 10;
            IsRemainTimeEnable = false;
            BiometricErrorPopup popup = new BiometricErrorPopup();
            popup.ShowDialog();
            BlurRadius = 0;
            IsRemainTimeEnable = true;
        }
        #endregion
        #region Functions
        /// <summary>
        /// Plays the print sound first, then composes the image with GeneratePrint; if
        /// OrginalPrintImage is still null afterwards, nothing is saved or printed. Any exception
        /// from saving, the printer handlers or the popups is caught below and only logged, and the
        /// page stays as it is.
        /// </summary>
        [LogAspect]
        public void Print()
        {
            Player.Play(SOUND_TYPE.PRINT);
            try
            {
                GeneratePrint();
                if (OrginalPrintImage != null)
                {
                    // The unpadded composition is saved as a JPEG at OrginalPrintImagePath; the
                    // printers get the padded copy saved at ShiftedPrintImagePath.
                    OrginalPrintImage.Save(OrginalPrintImagePath, System.Drawing.Imaging.ImageFormat.Jpeg);

                    int extraX = Device.Printer.MarginX;
                    int extraY = Device.Printer.MarginY;
                    // The padded canvas is MarginX wider and MarginY taller than the image, on a
                    // white background. For example, an 1800×1200 image with margins 20 and 10
                    // gives 1820×1210. DNP draws the image at (20, 10), leaving white strips at
                    // the left and top. Kodak draws it at (20, 0), so the 10 spare rows end up at
                    // the bottom.
                    using (Bitmap resizedImage = new Bitmap(OrginalPrintImage.Width + extraX, OrginalPrintImage.Height + extraY))
                    {
                        // SetResolution only sets the stored DPI metadata to 300; the pixel size
                        // does not change.
                        resizedImage.SetResolution(300, 300);
                        using (Graphics canvas = Graphics.FromImage(resizedImage))
                        {
                            canvas.Clear(System.Drawing.Color.White); // Arka planı beyaz yap

                            switch (Device.Printer.Type)
                            {
                                case PRINTER_TYPES.DNP:
                                    canvas.DrawImage(OrginalPrintImage, new Rectangle(extraX, extraY, OrginalPrintImage.Width, OrginalPrintImage.Height));
                                    break;

                                case PRINTER_TYPES.KODAK:
                                    canvas.DrawImage(OrginalPrintImage, new Rectangle(extraX, 0, OrginalPrintImage.Width, OrginalPrintImage.Height));
                                    break;
                            }
                        }

                        ImageCodecInfo jpegCodec = null;
                        // Looks up the codec whose format GUID is JPEG; the loop does not break,
                        // so the last match wins. If none is found, the plain Save overload with
                        // ImageFormat.Jpeg is used without the quality setting.
                        ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

                        foreach (ImageCodecInfo codec in codecs)
                        {
                            if (codec.FormatID == ImageFormat.Jpeg.Guid)
                                jpegCodec = codec;
                        }

                        if (jpegCodec != null)
                        {
                            EncoderParameters encoderParams = new EncoderParameters(1);
                            // Quality 100 is the highest JPEG quality value the encoder accepts,
                            // keeping compression loss on the printed image as low as the encoder
                            // allows.
                            encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);

                            // Kodak gets the sheet rotated 90 degrees clockwise before saving, so
                            // the 1820×1210 example is written as 1210×1820; DNP files keep their
                            // orientation.
                            if (Device.Printer.Type == PRINTER_TYPES.KODAK)
                                resizedImage.RotateFlip(RotateFlipType.Rotate90FlipNone);

                            resizedImage.Save(ShiftedPrintImagePath, jpegCodec, encoderParams);
                        }
                        else
                        {
                            if (Device.Printer.Type == PRINTER_TYPES.KODAK)
                                resizedImage.RotateFlip(RotateFlipType.Rotate90FlipNone);

                            resizedImage.Save(ShiftedPrintImagePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                    }

                    bool isQR;

                    // isQR is passed to the printer handler. Only PHOTOROLL, RETROFILM, LOVECARD
                    // and BOOKMARK set it to true; every other type, listed or not, gives false.
                    switch (Menu.Type)
                    {
                        case MENU_TYPES.PHOTOROLL:
                        case MENU_TYPES.RETROFILM:
                        case MENU_TYPES.LOVECARD:
                        case MENU_TYPES.BOOKMARK:
                            isQR = true;
                            break;
                        case MENU_TYPES.POLACARD:
                        case MENU_TYPES.CINEDATE:
                        case MENU_TYPES.POSTCARD:
                        case MENU_TYPES.PASSPHOTO:
                        case MENU_TYPES.MAGAZINE:
                        case MENU_TYPES.OSCAR:
                        case MENU_TYPES.PHOTODATE:
                        case MENU_TYPES.MOMO:
                        case MENU_TYPES.MINECRAFT:
                        case MENU_TYPES.CARIBOU_STYLE:
                        case MENU_TYPES.MAGIC_MOTHER:
                            isQR = false;
                            break;
                        default:
                            isQR = false;
                            break;
                    }

                    switch (Device.Printer.Type)
                    {
                        case PRINTER_TYPES.DNP:

                            // A successful status check that reports 0 sheets is repeated up to
                            // three more times, stopping early if a recheck fails. For example,
                            // counts 0, 0, 5 take two rechecks and give remaincount 5. A count
                            // still at 0 is not written, so the stored paper count is replaced
                            // only by a positive reading.
                            DnpResult statusResult = DnpHandler.Check();
                            if (statusResult.Success)
                            {
                                int remaincount = statusResult.Count;
                                int retryCount = 0;

                                while (remaincount == 0 && retryCount < 3)
                                {
                                    retryCount++;
                                    DnpResult recheckResult = DnpHandler.Check();
                                    if (recheckResult.Success)
                                    {
                                        remaincount = recheckResult.Count;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                if (remaincount > 0)
                                {
                                    // The device model and the database are both updated with the
                                    // count the printer reported.
                                    Device.RemainPaper = remaincount;
                                    SelfUI.Handlers.DatabaseHandler.UpdatePaper(Device, remaincount);
                                }

                                // Live view is hidden and the camera session closed before
                                // printing; Camera_Start reopens the session when the next capture
                                // begins.
                                LiveViewVisiable = Visibility.Hidden;
                                CloseSession();
                                // The number of copies defaults to Paper.Count. For a CARIBOU
                                // device whose barcode equals one of the two fixed values, it is
                                // doubled, so 1 becomes 2.
                                int count = Paper.Count;

                                if (Barcode != null && (Barcode.Barcode == "0000" || Barcode.Barcode == "*****") && Device.Group == GROUP_TYPES.CARIBOU)
                                    count = count * 2;

                                DnpResult printResult = DnpHandler.Print(ShiftedPrintImagePath, count, isQR);
                                if (printResult.Success)
                                {
                                    BlurRadius = 10;
                                    IsRemainTimeEnable = false;
                                    // The upload starts without being awaited, so it runs while
                                    // the printer popup is open; NextCameraPage follows once the
                                    // popup closes.
                                    UploadImageAsync();
                                    PrinterPopup popup = new PrinterPopup();
                                    popup.ShowDialog();
                                    BlurRadius = 0;
                                    IsRemainTimeEnable = true;
                                    NextCameraPage();
                                }
                            }
                            else
                            {
                                BlurRadius = 10;
                                IsRemainTimeEnable = false;
                                // A failed status check is logged with its message and shown in an
                                // error popup. No print is attempted and the page does not change.
                                LogHandler.Log("Dnp Printer Hata: " + statusResult.Message, true);
                                ErrorPopup popup = new ErrorPopup(statusResult.Message, 60);
                                popup.ShowDialog();
                                BlurRadius = 0;
                                IsRemainTimeEnable = true;
                            }
                            break;
                        case PRINTER_TYPES.KODAK:
                            // The Kodak branch follows the DNP one step for step: status check
                            // with up to three rechecks on zero, paper count update, session
                            // close, copy count, print, then upload, popup and NextCameraPage.
                            KodakResult resultStatus = KodakHandler.Check();
                            if (resultStatus.Success)
                            {
                                int remaincount = resultStatus.Count;
                                int retryCount = 0;

                                while (remaincount == 0 && retryCount < 3)
                                {
                                    retryCount++;
                                    KodakResult recheckResult = KodakHandler.Check();
                                    if (recheckResult.Success)
                                    {
                                        remaincount = recheckResult.Count;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                if (remaincount > 0)
                                {
                                    Device.RemainPaper = remaincount;
                                    SelfUI.Handlers.DatabaseHandler.UpdatePaper(Device, remaincount);
                                }

                                LiveViewVisiable = Visibility.Hidden;
                                CloseSession();
                                int count = Paper.Count;

                                if (Barcode != null && (Barcode.Barcode == "0000" || Barcode.Barcode == "*****") && Device.Group == GROUP_TYPES.CARIBOU)
                                    count = count * 2;

                                KodakResult printResult = KodakHandler.Print(ShiftedPrintImagePath, count, isQR);
                                if (printResult.Success)
                                {
                                    BlurRadius = 10;
                                    IsRemainTimeEnable = false;
                                    UploadImageAsync();
                                    PrinterPopup popup = new PrinterPopup();
                                    popup.ShowDialog();
                                    BlurRadius = 0;
                                    IsRemainTimeEnable = true;
                                    NextCameraPage();
                                }
                            }
                            else
                            {
                                BlurRadius = 10;
                                IsRemainTimeEnable = false;
                                LogHandler.Log("Kodak Printer Hata: " + resultStatus.Message, true);
                                ErrorPopup popup = new ErrorPopup(resultStatus.Message, 60);
                                popup.ShowDialog();
                                BlurRadius = 0;
                                IsRemainTimeEnable = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace.
                LogHandler.Log($"An error occurred during the print process: {ex.Message}");
            }
        }
        #endregion

        #region Preview & Print Biometric
        /// <summary>
        /// Nothing happens unless there is at least one capture and Destination.DecupeCode is a key
        /// of the table. Each code maps to four integers, which are sent as the strings Param1 to
        /// Param4.
        /// </summary>
        [LogAspect]
        public void GeneratePreviewBiometric()
        {
            if (Captureds.Count > 0)
            {
                Dictionary<string, int[]> decupeMapping = new Dictionary<string, int[]>
                {
                    { "BIO", new int[] { 590, 708, 386, 70 } },
                    { "VES", new int[] { 532, 708, 342, 70 } },
                    { "NIST", new int[] { 590, 590, 386, 70 } },
                    { "SCH28", new int[] { 414, 532, 386, 70 } },
                    { "SCH", new int[] { 414, 532, 406, 56 } },
                    { "CA", new int[] { 590, 826, 390, 118 } },   //CA görseli 59x83mm 
                    { "IR", new int[] { 590, 590, 386, 70 } },
                    { "SCH4", new int[] { 414, 532, 386, 70 } },
                };

                // The length check means an entry with a number of values other than four sends no
                // request; every entry in this table has four.
                if (decupeMapping.TryGetValue(Destination.DecupeCode, out int[] param) && param.Length == 4)
                {
                    // The request carries only the latest capture, as Base64. It adds a
                    // description built from the country code, decupe code, local time and device
                    // name, and a logo read from Resources/Images/General next to the executable.
                    // The request is also kept in DecupeRequest.
                    DecupeRequest = new ServerRequestModel()
                    {
                        Base64Captured = ImageHandler.ConvertToBase64(Captureds.Last()),
                        DecupeCode = Destination.DecupeCode,
                        Param1 = param[0].ToString(),
                        Param2 = param[1].ToString(),
                        Param3 = param[2].ToString(),
                        Param4 = param[3].ToString(),
                        Description = $"{Destination.CountryCode} - {Destination.DecupeCode} | {DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")} | {Device.DeviceName}",
                        Base64Logo = ImageHandler.ConvertToBase64(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "Images", "General", "velvalin.png"))
                    };

                    // The request is serialized before the task starts, so the background work
                    // posts this snapshot.
                    string jsonString = JsonConvert.SerializeObject(DecupeRequest);
                    // The request runs on a thread-pool task and this method returns at once. The
                    // waiting indicator stays up until the local service answers or fails.
                    Task.Run(async () =>
                    {
                        // While the request is in flight, the capture button is off, preview and
                        // print are hidden and the waiting indicator is shown.
                        CaptureButtonEnable = false;
                        BiometricPreviewVisiable = Visibility.Hidden;       //ÖNİZLEMEDE BİR GİZLESİN, SONUCA GÖRE YÖNLNDİRSİN
                        PrintVisiable = Visibility.Hidden;
                        BiometricWaiting = Visibility.Visible;

                        try
                        {
                            using (HttpClient client = new HttpClient())
                            {
                                StringContent jsonContent = new StringContent(jsonString, Encoding.UTF8, "application/json");
                                string url = "http://127.0.0.1:7000/velvalin_biometric";
                                // The body is read and deserialized whatever the HTTP status is; a
                                // body that cannot be parsed ends in the catch below.
                                HttpResponseMessage response = await client.PostAsync(url, jsonContent);

                                Stream contentStream = await response.Content.ReadAsStreamAsync();
                                using (StreamReader streamReader = new StreamReader(contentStream))
                                using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                                {
                                    JsonSerializer serializer = new JsonSerializer();
                                    ServerResponseModel result = serializer.Deserialize<ServerResponseModel>(jsonReader);

                                    // On Status true, the response is kept in DecupeResponse for
                                    // GeneratePrintBiometric. Its Base64 image is decoded and
                                    // re-encoded as PNG into a WPF BitmapImage for the preview.
                                    if (result.Status)
                                    {
                                        DecupeResponse = result;
                                        using (Image decoded = ImageHandler.Base64ToImage(DecupeResponse.Base64Captured))
                                        using (Bitmap img = new Bitmap(decoded))
                                        {
                                            using (MemoryStream ms = new MemoryStream())
                                            {
                                                img.Save(ms, ImageFormat.Png);
                                                ms.Position = 0;

                                                BitmapImage bitmapImage = new BitmapImage();
                                                bitmapImage.BeginInit();
                                                bitmapImage.StreamSource = ms;
                                                // OnLoad makes EndInit read the whole stream, so the
                                                // MemoryStream can be disposed when its using block
                                                // ends. Freeze makes the image read-only, so it can
                                                // be used from the UI even though it was created on
                                                // a thread-pool thread.
                                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                                bitmapImage.EndInit();
                                                bitmapImage.Freeze();

                                                PreviewBiometric = bitmapImage;
                                            }
                                        }

                                        // Only this branch shows the print button, so a passport
                                        // photo can be printed only after a successful service
                                        // answer.
                                        CaptureButtonEnable = true;
                                        BiometricPreviewVisiable = Visibility.Visible;
                                        PrintVisiable = Visibility.Visible;
                                        BiometricWaiting = Visibility.Hidden;
                                    }
                                    else
                                    {
                                        // The popup is a window, so it is created and shown on the
                                        // UI thread through the dispatcher. Invoke waits until the
                                        // popup closes before the state below is reset.
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            BlurRadius = 10;
                                            IsRemainTimeEnable = false;
                                            BiometricErrorPopup popup = new BiometricErrorPopup();
                                            popup.ShowDialog();
                                            BlurRadius = 0;
                                            IsRemainTimeEnable = true;
                                        });

                                        // After a rejection the preview is dropped and print stays
                                        // hidden, while the capture button is turned back on so
                                        // the photo can be retaken.
                                        PreviewBiometric = null;
                                        CaptureButtonEnable = true;
                                        BiometricPreviewVisiable = Visibility.Hidden;
                                        PrintVisiable = Visibility.Hidden;
                                        BiometricWaiting = Visibility.Hidden;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An unreachable service or an unreadable answer is logged, and a new
                            // photo can be taken; preview and print stay hidden.
                            LogHandler.Log($"An error occurred in GeneratePreviewBiometric: {ex.Message}", false);
                            CaptureButtonEnable = true;
                            BiometricWaiting = Visibility.Hidden;
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Expects DecupeResponse from a successful GeneratePreviewBiometric. The decoded image is
        /// copied into a new Bitmap so the decoded Image can be disposed. A decoding failure is
        /// logged and Print is not called.
        /// </summary>
        [LogAspect]
        public void GeneratePrintBiometric()
        {
            try
            {
                // The service's answer is the finished sheet; Print saves, shifts and prints it.
                using (Image decoded = ImageHandler.Base64ToImage(DecupeResponse.Base64Captured))
                    OrginalPrintImage = new Bitmap(decoded);
                Print();
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in GeneratePrintBiometric: {ex.Message}", false);
            }
        }
        #endregion

        #region Clear Cache
        /// <summary>
        /// Resets per-customer state to start-of-session values. Menu, paper, payment, destination
        /// and document are cleared, and the barcode, biometric request and biometric response get
        /// fresh empty objects instead of null. Remain is set to 1000, Captureds is emptied in
        /// place, and the editor tabs return to the palette tab.
        /// </summary>
        [LogAspect]
        public void ClearCache()
        {
            Menu = null;
            Barcode = new BarcodeModel();
            DecupeResponse = new ServerResponseModel();
            DecupeRequest = new ServerRequestModel();
            Paper = null;
            Payment = null;
            Destination = null;
            Document = null;
            CaptureButtonEnable = true;
            Paid = 0;
            Remain = 1000;
            Discount = 0;
            Preview = null;
            PrintQR = null;
            PreviewBiometric = null;
            PreviewPrintImage = null;
            LiveViewTheme = null;
            LiveViewInfoText = "Fotoğraf çek";
            Captureds.Clear();
            // The palette tab is the selected one: it is visible, raised by the negative top
            // margin and underlined in pink, while the theme and sticker tabs are collapsed with
            // the dark underline.
            PalleteVisiable = Visibility.Visible;
            ThemeVisiable = Visibility.Collapsed;
            StickerVisiable = Visibility.Collapsed;
            PalleteThickness = new Thickness(0, -10, 0, 0);
            ThemeThickness = new Thickness(0, 0, 0, 0);
            StickerThickness = new Thickness(0, 0, 0, 0);
            PalleteUnderlineColor = "#F580C8";
            ThemeUnderlineColor = "#252627";
            StickerUnderlineColor = "#252627";
            BioContinueVisiable = Visibility.Hidden;
            BioMouseCursor1 = Visibility.Hidden;
            BioMouseCursor2 = Visibility.Hidden;
            // The live-view image is cleared but its area stays visible, and print is hidden,
            // ready for the next capture.
            LiveView = null;
            LiveViewVisiable = Visibility.Visible;
            PrintVisiable = Visibility.Hidden;
        }
        #endregion

        #region Stop Devices
        /// <summary>
        /// CloseSession, StopValidator, StopQR and StopPos run in that order. There is no try block
        /// here, so an exception in one of them skips the ones after it.
        /// </summary>
        [LogAspect]
        public void StopDevices()
        {
            CloseSession();
            StopValidator();
            StopQR();
            StopPos();
        }
        #endregion

        #region Upload Image
        /// <summary>
        /// Only awaits UploadImageAndGenerateQrCode. Print calls this without awaiting it, so the
        /// returned Task is not observed there.
        /// </summary>
        [LogAspect]
        public async Task UploadImageAsync()
        {
            await UploadImageAndGenerateQrCode();
        }
        #endregion
    }
}
