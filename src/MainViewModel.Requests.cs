/*
 * Handles the steps that reach outside the view model. A QR payment is registered, and the
 * database is then polled every ten seconds until it is paid or cancelled. A watchdog cancels a
 * shared token source and shows an error popup if HuginHandler does not report a connection within
 * about five seconds. A biometric photo request goes to a local service, and the returned image
 * becomes a frozen preview. The print image is uploaded as Base64 JSON. Each modal popup sets the
 * blur on and the timer off before it opens, and restores both after it closes.
 */
using Manager;
using Manager.HuginHandlers;
using Manager.PaparaQRHandlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using QRCoder;
using SelfUI.Base;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.View;
using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Drawing = System.Drawing;
using Imaging = System.Drawing.Imaging;
using Threading = System.Threading;

namespace SelfUI.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {

        /// <summary>
        /// A fresh id is made on each call, so the log, the offer and the polling all refer to this
        /// attempt only. The price is truncated, for example 5000 - (int)12.7 = 4988. If the
        /// payment call fails, the method returns without logging or polling.
        /// </summary>
        private async Task RunQRPaymentAsync(CancellationToken cancellationToken)
        {
            PaparaPaymentId = Guid.NewGuid().ToString();
            int discountedPrice = Paper.Price - (int)Discount;
            PaparaQRResult response = await PaparaQRHandler.Payment(discountedPrice, PaparaPaymentId, Menu.Name, (int)Device.Group);
            if (response.Success)
            {
                DatabaseHandler.AddQRLog(PaparaPaymentId, Device.Id, Menu, discountedPrice);
                // The break means at most one offer record is added, however many papers in the
                // menu carry a nonzero campaign discount.
                foreach (PaperModel item in Menu.Papers)
                {
                    if (item.CampainDiscount != 0)
                    {
                        DatabaseHandler.AddOffer(Device.Id, Menu, discountedPrice);
                        break;
                    }
                }
                // Shows the QR returned by the payment service.
                Payment.ImagePath = response.QR;
                // The token is checked only once per iteration, and Task.Delay does not receive
                // it, so a cancellation can take up to ten seconds to stop the loop.
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {

                        bool isPaymentComplete = DatabaseHandler.CheckQR(PaparaPaymentId);
                        if (isPaymentComplete)
                        {
                            // Invoke blocks this loop until the dialog closes and NextQRPage has
                            // run, so the break happens only after the page change.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                BlurRadius = 10;
                                IsRemainTimeEnable = false;
                                AcceptPaymentPopup popup = new AcceptPaymentPopup();
                                popup.ShowDialog();
                                BlurRadius = 0;
                                IsRemainTimeEnable = true;
                                NextQRPage();
                            });
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed status check is logged and polling continues with the next
                        // delay.
                        LogHandler.Log("Error checking QR status: " + ex.Message, false);
                    }

                    await Task.Delay(10000);
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool and checks the connection once per second. It returns as soon as
        /// it sees a connection. With retryCount from 0 to 5 there are six checks, and only the
        /// last one, when still disconnected, cancels the token and raises the popup; the loop then
        /// ends after one more wait.
        /// </summary>
        private void StartMonitoringAPIStatus(CancellationTokenSource cancellationTokenSource)
        {
            Task.Run(() =>
            {
                var retryCount = 0;
                while (retryCount <= 5)
                {
                    if (HuginHandler.IsConnected) return;

                    if (!HuginHandler.IsConnected && retryCount == 5)
                    {
                        cancellationTokenSource.Cancel();
                        // BeginInvoke queues the popup without making this background task wait
                        // for the modal dialog.
                        Application.Current.Dispatcher.BeginInvoke(new Action(ShowErrorCameraPopup));
                    }

                    retryCount++;
                    Task.Delay(1000).Wait();
                }
            });
        }

        /// <summary>
        /// Creates and shows a window, so it must run on the UI thread; the watchdog reaches it
        /// through the dispatcher.
        /// </summary>
        private void ShowErrorCameraPopup()
        {
            BlurRadius = 10;
            IsRemainTimeEnable = false;
            ErrorPopup popup = new ErrorPopup("Kamera bağlantısı kurulamadı.", 5);
            popup.ShowDialog();
            BlurRadius = 0;
            IsRemainTimeEnable = true;
        }

         public async Task MakeBiometricRequest(string json)
         {
             // Any exception is logged, and a new photo can be taken; preview and print stay
             // hidden.
             try
             {

                 // Before the request, capture is disabled, preview and print are hidden and the
                 // waiting indicator is shown.
                 CaptureButtonEnable = false;
                 BiometricPreviewVisiable = Visibility.Hidden;
                 PrintVisiable = Visibility.Hidden;
                 BiometricWaiting = Visibility.Visible;
                 using (var client = new HttpClient())
                 {
                     var content = new StringContent(json, Encoding.UTF8, "application/json");
                     // The body is deserialized whatever the HTTP status; only the Status field of
                     // the payload decides success.
                     var response = await client.PostAsync("http://127.0.0.1:7000/cinefoto_biometric", content);

                     using (var stream = await response.Content.ReadAsStreamAsync())
                     using (var reader = new StreamReader(stream))
                     using (var jsonTextReader = new JsonTextReader(reader))
                     {
                         var serializer = new JsonSerializer();
                         var decupeResponse = serializer.Deserialize<ServerResponseModel>(jsonTextReader);

                         if (decupeResponse.Status)
                         {
                             DecupeResponse = decupeResponse;
                             // Decodes the Base64 capture and re-encodes it as PNG in memory so
                             // that a WPF BitmapImage can read it.
                             using (var decoded = ImageHandler.Base64ToImage(DecupeResponse.Base64Captured))
                             using (var bitmap = new System.Drawing.Bitmap(decoded))
                             using (var streamPreview = new MemoryStream())
                             {
                                 bitmap.Save(streamPreview, System.Drawing.Imaging.ImageFormat.Png);
                                 // Rewinds the stream after Save; otherwise BitmapImage would
                                 // start reading at the end.
                                 streamPreview.Position = 0;

                                 var bitmapImage = new BitmapImage();
                                 bitmapImage.BeginInit();
                                 bitmapImage.StreamSource = streamPreview;
                                 // OnLoad decodes everything during EndInit, so the MemoryStream
                                 // can be disposed right after. Freeze lets the image be used from
                                 // any thread.
                                 bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                 bitmapImage.EndInit();
                                 bitmapImage.Freeze();
                                 PreviewBiometric = bitmapImage;
                             }
                             CaptureButtonEnable = true;
                             BiometricPreviewVisiable = Visibility.Visible;
                             PrintVisiable = Visibility.Visible;
                             BiometricWaiting = Visibility.Hidden;
                         }
                         else
                         {
                             // On a failed status the popup is shown first; the preview is cleared
                             // and everything hidden only after it is dismissed.
                             Application.Current.Dispatcher.Invoke(() =>
                             {
                                 BlurRadius = 10;
                                 IsRemainTimeEnable = false;
                                 BiometricErrorPopup popup = new BiometricErrorPopup();
                                 popup.ShowDialog();
                                 BlurRadius = 0;
                                 IsRemainTimeEnable = true;
                             });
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
                 LogHandler.Log($"An error occurred in MakeBiometricRequest: {ex.Message}", false);
                 CaptureButtonEnable = true;
                 BiometricWaiting = Visibility.Hidden;
             }
         }

         /// <summary>
         /// Reads the print image and posts it as JSON. If the file read fails, it logs and returns
         /// without making any request.
         /// </summary>
         private async Task UploadImageAndGenerateQrCode()
         {
             string imageBase64;
             try
             {
                 byte[] imageBytes = File.ReadAllBytes(OrginalPrintImagePath);
                 imageBase64 = Convert.ToBase64String(imageBytes);
                 // Drops the reference to the raw bytes so only the Base64 string is held during
                 // the upload.
                 imageBytes = null;
             }
             catch (Exception ex)
             {
                 LogHandler.Log("Error: Failed to read the image file. Details: " + ex.Message, false);
                 return;
             }

             try
             {
                 using (var client = new HttpClient())
                 {
                     // The setting is joined to "uploadImage" with no separator, so the configured
                     // address must already end with a slash.
                     var url = ConfigurationManager.AppSettings["UploadAddress"] + "uploadImage";
                     // FileName is the name without folder or extension, for example photo_12.png
                     // gives photo_12.
                     var requestBody = new QRRequestModel
                     {
                         Base64Image = imageBase64,
                         FileName = System.IO.Path.GetFileNameWithoutExtension(OrginalPrintImagePath)
                     };
                     var jsonBody = JsonConvert.SerializeObject(requestBody);
                     var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                     var response = await client.PostAsync(url, content);

                     // A non-success status is only logged; on success nothing further is done
                     // here.
                     if (!response.IsSuccessStatusCode)
                     {
                         var statusCode = response.StatusCode;
                         var responseContent = await response.Content.ReadAsStringAsync();
                         LogHandler.Log($"Error: API request failed. Code: {statusCode}, Content: {responseContent}", false);
                     }
                 }
             }
             catch (Exception ex)
             {
                 LogHandler.Log("Error: An error occurred during the API request. Details: " + ex.Message, false);
             }
         }
    }
}
