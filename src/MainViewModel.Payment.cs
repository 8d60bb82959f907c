/*
 * Runs the payment steps of the view model: card terminal, cash validator, QR payment and discount
 * barcode entry, plus the palette, theme and sticker tabs of the camera screen. StartPos, StartQR
 * and StartValidator each open a payment channel. The terminal's result arrives in PaymentHandler,
 * while QR confirmation is found by polling the database; a success in either ends in an accept
 * popup and the next page. Paid, Remain, Discount and Payment are shared by these paths, and
 * failures reset them to the full Paper.Price before returning to MenuPage or PaymentPage,
 * depending on how many payment options the menu has. StopPos cancels the token source that
 * StartPos created, and StopQR cancels the one from StartQR. Modal popups are bracketed by
 * BlurRadius and IsRemainTimeEnable changes, and work from background tasks reaches the UI through
 * the dispatcher.
 */
namespace SelfUI.ViewModel
{
    #region Commands

    #endregion

    #region

    using Manager.HuginHandlers;
    using Manager.PaparaQRHandlers;
    using Manager.ValidatorHandlers;
    using SelfUI.Base;
    using SelfUI.Enums;
    using SelfUI.Handlers;
    using SelfUI.Models;
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;
    using SelfUI.Utilities;
    using Color = System.Windows.Media.Color;
    using Path = System.IO.Path;
    using SelfUI.View;
    using System.Runtime.Versioning;
    using System.Drawing.Imaging;
    using System.Drawing;

    #endregion

    public partial class MainViewModel : ViewModelBase
    {
        #region Command Events

        #region About Payment

        [LogAspect]
        public void PaymentHandler(object sender, HuginPaymentResult e)
        {
            try
            {
                string bilgiMesaji = $"PayResult: {e.PayResult}\r\n" +
                                     $"Card: {e.Card}\r\n" +
                                     $"TerminalId: {e.TerminalId}\r\n" +
                                     $"BatchNo: {e.BatchNo}\r\n" +
                                     $"StanNo: {e.StanNo}\r\n" +
                                     $"AuthorizationCode: {e.AuthorizationCode}\r\n" +
                                     $"Date: {e.Date}\r\n" +
                                     $"Time: {e.Time}\r\n" +
                                     $"ReferenceNo: {e.ReferanceNo}\r\n" +
                                     $"MerchantId: {e.MerchantId}\r\n" +
                                     $"AcquirerId: {e.AcquirerId}\r\n" +
                                     $"PaymentType: {e.PaymentType}";

                // On success the stored amount is (int)(Paper.Price - Discount), so with Price 200
                // and Discount 50 the card record holds 150.
                if (e.IsSuccess)
                {
                    DatabaseHandler.AddCreditCard(Device.Id, Menu, (int)(Paper.Price - Discount), e.Card, e.TerminalId, e.BatchNo, e.AuthorizationCode, e.Date, e.Time, e.ReferanceNo, e.MerchantId, e.AcquirerId, e.PaymentType);
                    // The break means at most one offer row is recorded per payment, however many
                    // papers carry a campaign discount.
                    foreach (PaperModel paper in Menu.Papers)
                    {
                        if (paper.CampainDiscount != 0)
                        {
                            DatabaseHandler.AddOffer(Device.Id, Menu, (int)(Paper.Price - Discount));
                            break;
                        }
                    }
                    // StopPos blocks the calling thread for about three seconds before
                    // disconnecting, so the popup below is queued only after the terminal is
                    // released.
                    StopPos();

                    // BeginInvoke queues this on the UI thread, and ShowDialog is modal. The blur
                    // and the paused remaining-time counter therefore last exactly as long as the
                    // popup is open, and NextPosPage runs only after it closes.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BlurRadius = 10;
                        IsRemainTimeEnable = false;
                        AcceptPaymentPopup acceptPaymentPopup = new AcceptPaymentPopup();
                        acceptPaymentPopup.ShowDialog();
                        BlurRadius = 0;
                        IsRemainTimeEnable = true;
                        NextPosPage();
                    }));
                }
                else
                {
                    // On failure Paid, Discount and Remain go back to a full-price state, so any
                    // barcode discount applied earlier is dropped.
                    Paid = 0;
                    Remain = Paper.Price;
                    Discount = 0;
                    StopPos();
                    // The page is checked here, before dispatching. If the POS page is no longer
                    // showing, no popup or navigation happens.
                    if (CurrentPage is PosPage)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            BlurRadius = 10;
                            IsRemainTimeEnable = false;
                            AbortPaymentPopup popup = new AbortPaymentPopup();
                            popup.ShowDialog();
                            BlurRadius = 0;
                            IsRemainTimeEnable = true;
                            // A menu with one payment option returns to MenuPage, while several
                            // options lead to PaymentPage so another one can be picked.
                            if (Menu.Payments.Count == 1)
                            {
                                CurrentPage = new MenuPage();
                            }
                            else
                            {
                                CurrentPage = new PaymentPage();
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, with no popup and no state reset.
                LogHandler.Log(ex.ToString(), false);
            }
        }

        #endregion

        #region About Barcode
        /// <summary>
        /// Appends the pressed key's text to the entered barcode after the click sound; non-string
        /// parameters and a null Barcode model are ignored.
        /// </summary>
        [LogAspect]
        public void BarcodeKeyPress(Object param)
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                if (param is String str && Barcode is not null) Barcode.Barcode += str;
            }
            catch (Exception ex)
            {
                LogHandler.Log(ex.ToString(), false);
            }
        }
        [LogAspect]
        public void BarcodeKeyPressDelete()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                // Removes the last character; an empty barcode stays unchanged.
                if (Barcode is not null && Barcode.Barcode.Length > 0) Barcode.Barcode = Barcode.Barcode.Substring(0, Barcode.Barcode.Length - 1);
            }
            catch (Exception ex)
            {
                LogHandler.Log(ex.ToString(), false);
            }
        }
        /// <summary>
        /// Confirms the entered barcode. On ZennozaPage the input is compared case-insensitively,
        /// through ToLower, against two fixed literals and leads either to NextBarcodePage or to a
        /// cleared input. On other pages the code is looked up for the current menu type and turned
        /// into a percentage discount.
        /// </summary>
        [LogAspect]
        public void BarcodeKeyPressEnter()
        {
            try
            {
                if (CurrentPage is ZennozaPage)
                {
                    Player.Play(SOUND_TYPE.CLICK, "TR");
                    if (Barcode is not null && (Barcode.Barcode.ToLower() == "zennoza" || Barcode.Barcode.ToLower() == "quaviza"))
                    {
                        BlurRadius = 10;
                        IsRemainTimeEnable = false;
                        ZennozaSuccessPopup popup = new ZennozaSuccessPopup();
                        popup.ShowDialog();
                        IsRemainTimeEnable = true;
                        BlurRadius = 0;
                        NextBarcodePage();
                    }
                    else
                    {
                        Barcode.Barcode = "";
                        BlurRadius = 10;
                        IsRemainTimeEnable = false;
                        ZennozaErrorPopup popup = new ZennozaErrorPopup();
                        popup.ShowDialog();
                        IsRemainTimeEnable = true;
                        BlurRadius = 0;
                    }
                }
                else
                {
                    Player.Play(SOUND_TYPE.CLICK, "TR");
                    // The lookup result replaces the Barcode model, and a null result means the
                    // code was not accepted.
                    Barcode = DatabaseHandler.CheckBarcode((int)Menu.Type, Barcode.Barcode);
                    if (Barcode is not null)
                    {
                        decimal discount = Barcode.Discount;
                        // Discount is a percentage of the full price, truncated by the int cast.
                        // For example, Price 199 with 15 percent gives 29.85, so Discount is 29,
                        // and with Paid 0, Remain is 170.
                        decimal value = Paper.Price * discount / 100;
                        Discount = (int)value;
                        Remain = Paper.Price - Paid - Discount;
                    }
                    else
                    {
                        BlurRadius = 10;
                        IsRemainTimeEnable = false;
                        BarcodeErrorPopup popup = new BarcodeErrorPopup("Geçersiz barkod\nBarkod numarasını kontrol edip tekrar deneyin");
                        popup.ShowDialog();
                        IsRemainTimeEnable = true;
                        BlurRadius = 0;
                        // On a rejected code the discount is cleared and Remain is recomputed from
                        // Paid alone. A fresh BarcodeModel gives later key presses a model to
                        // append to.
                        Remain = Paper.Price - Paid;
                        Discount = 0;
                        Barcode = new BarcodeModel();
                    }
                    // Navigation runs for both outcomes. Remain of 0 or less, as with a 100
                    // percent discount, moves ahead with NextDiscountPage, and any amount still
                    // due goes back with PreviousDiscountPage.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (Remain <= 0)
                        {
                            NextDiscountPage();
                        }
                        else
                        {
                            PreviousDiscountPage();
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the database lookup, is shown to the user with
                // its message before being logged.
                BlurRadius = 10;
                IsRemainTimeEnable = false;
                BarcodeErrorPopup popup = new BarcodeErrorPopup(ex.Message);
                popup.ShowDialog();
                IsRemainTimeEnable = true;
                BlurRadius = 0;
                LogHandler.Log(ex.ToString(), false);
            }
        }
        #endregion

        #region About Validator
        /// <summary>
        /// Connects the cash validator and handles only a failed connection. The failure is logged
        /// and shown in an error popup, then the payment state is reset to full price before
        /// returning to MenuPage or PaymentPage by the same single-option rule as PaymentHandler.
        /// </summary>
        [LogAspect]
        public void StartValidator()
        {
            try
            {
                Player.Play(SOUND_TYPE.CASH, "TR");
                ValidatorResult validatorResult = ValidatorHandler.Connect();
                if (!validatorResult.Success)
                {
                    LogHandler.Log(validatorResult.Message ?? "", true);
                    BlurRadius = 10;
                    IsRemainTimeEnable = false;
                    ErrorPopup popup = new ErrorPopup(validatorResult.Message, 5);
                    popup.ShowDialog();
                    BlurRadius = 0;
                    IsRemainTimeEnable = true;
                    // Clearing Payment drops the selected method, so a method has to be picked
                    // again.
                    Payment = null;
                    Paid = 0;
                    Remain = Paper.Price;
                    Discount = 0;
                    if (Menu.Payments.Count == 1)
                        CurrentPage = new MenuPage();
                    else
                        CurrentPage = new PaymentPage();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the stack trace.
                LogHandler.Log($"An error occurred in StartValidator: {ex.Message}", false);
            }
        }

        /// <summary>
        /// Disconnects the validator; errors are logged and swallowed.
        /// </summary>
        [LogAspect]
        public void StopValidator()
        {
            try
            {
                ValidatorHandler.Disconnect();
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in StopValidator: {ex.Message}", false);
            }
        }
        #endregion

        #region About Pos
        /// <summary>
        /// Starts a connect attempt to the card terminal and a watcher task that allows it about
        /// five seconds. Both tasks share the token source stored in _cancellationTokenSourcePos.
        /// </summary>
        [LogAspect]
        public void StartPos()
        {
            try
            {
                // The token is only passed to Task.Run, so cancelling stops the connect task only
                // if it has not started yet. A running HuginHandler.Connect is not interrupted.
                // StopPos cancels it too, which also ends the watcher below.
                var cancellationTokenSource = _cancellationTokenSourcePos = new CancellationTokenSource();

                Task.Run(() =>
                {
                    try
                    {
                        Player.Play(SOUND_TYPE.POS, "TR");
                        HuginHandler.Connect();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }, cancellationTokenSource.Token);

                Task.Run(() =>
                {
                    // i counts one-second checks from 0 to 5. The failure branch is reached after
                    // five delays, about five seconds after start, if neither a connection nor a
                    // cancellation came first.
                    int i = 0;

                    while (i <= 5)
                    {
                        // The watcher stops as soon as the terminal reports a connection or StopPos
                        // runs, and no popup is shown.
                        if (HuginHandler.IsConnected is true || cancellationTokenSource.IsCancellationRequested) return;

                        if (HuginHandler.IsConnected is false && i == 5)
                        {
                            // Cancelling here also keeps the connect task from running if it has
                            // not started yet.
                            cancellationTokenSource.Cancel();

                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                BlurRadius = 10;
                                IsRemainTimeEnable = false;
                                ErrorPopup popup = new ErrorPopup("Pos cihazına bağlanılamadı.", 5);
                                popup.ShowDialog();
                                BlurRadius = 0;
                                IsRemainTimeEnable = true;
                                Payment = null;
                                Paid = 0;
                                Remain = Paper.Price;
                                Discount = 0;
                                // After a failed connection, a menu with a single payment option
                                // keeps that option selected and moves on through NextPaymentPage
                                // instead of returning to MenuPage. With several options
                                // PaymentPage is shown.
                                if (Menu.Payments.Count == 1)
                                {
                                    Payment = Menu.Payments.First();
                                    NextPaymentPage();
                                }
                                else CurrentPage = new PaymentPage();
                            }));
                        }

                        i++;

                        // Blocks this pool thread for one second per check, not the UI thread.
                        Task.Delay(1000).Wait();
                    }
                });
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in StartPos: {ex.Message}", false);
            }
        }


        /// <summary>
        /// Shuts the terminal down in a fixed order. It cancels the StartPos token, which ends the
        /// watcher, then cancels the terminal's pending operation, waits three seconds and finally
        /// disconnects. The wait blocks the calling thread, so every caller is held for that time.
        /// </summary>
        [LogAspect]
        public void StopPos()
        {
            try
            {
                _cancellationTokenSourcePos.Cancel();
                HuginHandler.Cancel();
                Task.Delay(3000).Wait();
                HuginHandler.Disconnect();
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in StopPos: {ex.Message}", false);
            }
        }
        #endregion

        #region About QR

        /// <summary>
        /// Requests a QR payment for the discounted price under a new GUID payment id and records
        /// the request. It then shows the returned QR image on the current payment and polls the
        /// database every ten seconds until the payment is confirmed or StopQR cancels.
        /// </summary>
        [LogAspect]
        public void StartQR()
        {
            try
            {
                Player.Play(SOUND_TYPE.QR, "TR");
                _cancellationTokenSourcePaparaQR = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSourcePaparaQR.Token;
                Task.Run(async () =>
                {
                    // The id is kept in a shared property so the log entry and each status check
                    // refer to the same payment.
                    PaparaPaymentId = Guid.NewGuid().ToString();
                    // Discount is cast to int first, so Price 200 with Discount 50 requests 150.
                    int price = Paper.Price - (int)Discount;
                    PaparaQRResult paparaPaymentResult = await PaparaQRHandler.Payment(price, PaparaPaymentId, Menu.Name, (int)Device.Group);
                    // If the request fails, the task ends with no popup or log, and the payment
                    // image stays unchanged.
                    if (paparaPaymentResult.Success)
                    {
                        DatabaseHandler.AddQRLog(PaparaPaymentId, Device.Id, Menu, price);
                        Payment.ImagePath = paparaPaymentResult.QR;
                        // The token is checked once per pass, and the ten-second delay does not
                        // take it. After StopQR the loop can therefore run until the current delay
                        // ends.
                        while (!cancellationToken.IsCancellationRequested)
                        {
                            try
                            {
                                // Check the QR status
                                bool isActive = DatabaseHandler.CheckQR(PaparaPaymentId);
                                if (isActive)
                                {
                                    // As with a card, the offer is recorded only once the payment
                                    // is confirmed.
                                    foreach (PaperModel paper in Menu.Papers)
                                    {
                                        if (paper.CampainDiscount != 0)
                                        {
                                            DatabaseHandler.AddOffer(Device.Id, Menu, price);
                                            break;
                                        }
                                    }
                                    // Invoke, unlike the BeginInvoke calls elsewhere, waits for
                                    // the popup to close and NextQRPage to run before the loop
                                    // breaks.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        BlurRadius = 10;
                                        IsRemainTimeEnable = false;
                                        AcceptPaymentPopup acceptPaymentPopup = new AcceptPaymentPopup();
                                        acceptPaymentPopup.ShowDialog();
                                        BlurRadius = 0;
                                        IsRemainTimeEnable = true;
                                        NextQRPage();
                                    }));
                                    break; 
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed check is logged, and polling continues after the delay.
                                LogHandler.Log($"Error checking QR status: {ex.Message}", false);
                            }
                            await Task.Delay(10000);
                        }
                    }
                }, cancellationToken);
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in StartQR: {ex.Message}", false);
            }
        }



        /// <summary>
        /// Cancels the QR polling started by StartQR and, for a QR payment, restores the fixed
        /// mobile image in place of the QR code. The ?. lets it run before any StartQR has created
        /// a source.
        /// </summary>
        [LogAspect]
        public void StopQR()
        {
            try
            {
                _cancellationTokenSourcePaparaQR?.Cancel();
                if (Payment is not null && Payment.Type == PAYMENT_TYPES.QR) Payment.ImagePath = "/Resources/Images/Payment/mobile.png";
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in StopQR: {ex.Message}", false);
            }
        }

        #endregion

        #region About Camera Selections
        /// <summary>
        /// Selects the palette tab. The active tab gets the highlight underline color and a -10 top
        /// margin that raises it, and only its panel is visible. ShowTheme and ShowSticker set the
        /// same nine properties with the roles swapped.
        /// </summary>
        [LogAspect]
        private void ShowPallete()
        {
            Player.Play(SOUND_TYPE.CLICK, "TR");
            PalleteUnderlineColor = "#F580C8";
            ThemeUnderlineColor = "#252627";
            StickerUnderlineColor = "#252627";

            PalleteVisiable = Visibility.Visible;
            ThemeVisiable = Visibility.Collapsed;
            StickerVisiable = Visibility.Collapsed;

            PalleteThickness = new Thickness(0, -10, 0, 0);
            ThemeThickness = new Thickness(0, 0, 0, 0);
            StickerThickness = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Builds the overlay image for the live camera view from the selected theme. When no theme
        /// is selected the overlay is cleared, and menu types other than MOMO and MAGAZINE leave it
        /// as it was.
        /// </summary>
        [LogAspect]
        private void ShowLiveViewTheme()
        {
            try
            {
                ThemeModel themeModel = Menu.Themes.FirstOrDefault(f => f.IsSelected);
                if (themeModel is not null)
                {
                    if (Menu.Type == MENU_TYPES.MOMO)
                    {
                        // MOMO themes hold one live-view frame per shot, indexed by the number of
                        // captures so far, so after two captures the frame at index 2 is used.
                        using var memory = new MemoryStream();
                        using Bitmap bmp = new Bitmap(themeModel.LiveView[Captureds.Count]);
                        bmp.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        memory.Seek(0, SeekOrigin.Begin);
                        // The bitmap is round-tripped through PNG in memory. OnLoad reads all
                        // pixels before the using declarations dispose the stream, and Freeze lets
                        // the bitmap be used from other threads.
                        var bitmapFrame = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        var writeableBitmap = new WriteableBitmap(bitmapFrame);
                        writeableBitmap.Freeze();
                        LiveViewTheme = writeableBitmap;
                    }
                    else if (Menu.Type == MENU_TYPES.MAGAZINE)
                    {
                        // MAGAZINE uses the theme's single print image for every shot.
                        using var memory = new MemoryStream();
                        using Bitmap bmp = new Bitmap(themeModel.Print);
                        bmp.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        memory.Seek(0, SeekOrigin.Begin);
                        var bitmapFrame = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        var writeableBitmap = new WriteableBitmap(bitmapFrame);
                        writeableBitmap.Freeze();
                        LiveViewTheme = writeableBitmap;
                    }
                }
                else
                {
                    LiveViewTheme = null;
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in ShowLiveViewTheme: {ex.Message}", false);
            }
        }

        [LogAspect]
        private void ShowTheme()
        {
            Player.Play(SOUND_TYPE.CLICK, "TR");
            PalleteUnderlineColor = "#252627";
            ThemeUnderlineColor = "#F580C8";
            StickerUnderlineColor = "#252627";

            PalleteVisiable = Visibility.Collapsed;
            ThemeVisiable = Visibility.Visible;
            StickerVisiable = Visibility.Collapsed;

            PalleteThickness = new Thickness(0, 0, 0, 0);
            ThemeThickness = new Thickness(0, -10, 0, 0);
            StickerThickness = new Thickness(0, 0, 0, 0);
        }

        [LogAspect]
        private void ShowSticker()
        {
            Player.Play(SOUND_TYPE.CLICK, "TR");
            PalleteUnderlineColor = "#252627";
            ThemeUnderlineColor = "#252627";
            StickerUnderlineColor = "#F580C8";

            PalleteVisiable = Visibility.Collapsed;
            ThemeVisiable = Visibility.Collapsed;
            StickerVisiable = Visibility.Visible;

            PalleteThickness = new Thickness(0, 0, 0, 0);
            ThemeThickness = new Thickness(0, 0, 0, 0);
            StickerThickness = new Thickness(0, -10, 0, 0);
        }

        /// <summary>
        /// Marks the one palette whose Background equals the selected one, so with duplicate
        /// backgrounds the first match wins. The preview is then regenerated on a pool thread,
        /// using the biometric variant for PASSPHOTO menus. With no match, all palettes stay
        /// unselected and no preview is built.
        /// </summary>
        [LogAspect]
        private void SelectPallete(PalleteModel selectedPalette)
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                foreach (PalleteModel pallete in Menu.Pallets) pallete.IsSelected = false;

                PalleteModel palette = Menu.Pallets.FirstOrDefault(f => f.Background == selectedPalette.Background);
                if (palette is not null)
                {
                    palette.IsSelected = true;
                    Task.Run(() =>
                    {
                        if (Menu.Type == MENU_TYPES.PASSPHOTO)
                            GeneratePreviewBiometric();
                        else
                            GeneratePreview();
                    });
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectPallete: {ex.Message}", false);
            }
        }
    }
}
        #endregion
        #endregion
