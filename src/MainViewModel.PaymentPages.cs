/*
 * Drives the kiosk's step-by-step flow from choosing a menu, paper and payment method, through
 * POS, QR, barcode or cash payment, to the camera page, and handles the payment devices'
 * callbacks. Every method reads and writes shared view-model state: Menu, Paper, Payment, Paid,
 * Remain, Discount and CurrentPage, along with BlurRadius and IsRemainTimeEnable while a modal
 * popup is open. SelectMenu must set Menu and Paper first; SelectPaper and SelectPayment then set
 * Payment and call NextPaymentPage. The Next*Page methods consume the barcode, open the matching
 * camera page, build a preview, open a session and record usage. Each method except
 * ExceptionHandler wraps its body in a try/catch that logs the error and does not rethrow.
 */
using Manager.HuginHandlers;
using Newtonsoft.Json;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.Utilities;
using SelfUI.View;
using System;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SelfUI.ViewModel
{
    public partial class MainViewModel:Base.ViewModelBase
    {
        /// <summary>
        /// Moves from the POS step to photo capture. It consumes an active barcode, picks the
        /// biometric camera page for passport-photo menus and the normal camera page otherwise,
        /// builds the matching preview, opens a session and records usage.
        /// </summary>
        [LogAspect]
        private void NextPosPage()
        {
            try
            {
                // IsActive is compared with 1, so only a barcode flagged active is consumed; with
                // no barcode this step is skipped.
                if (Barcode!=null && Barcode.IsActive == 1)
                    DatabaseHandler.UseBarcode(Barcode.Id);

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    CurrentPage = new BiometricCameraPage();

                else
                    CurrentPage = new CameraPage();

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    GeneratePreviewBiometric();

                else
                    GeneratePreview();
                OpenSession();
                DatabaseHandler.AddMenuUsage(Device.Id, Menu.Name);

                // Destination is read only on the passport-photo path, so only that path needs it
                // set.
                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    DatabaseHandler.AddCountryUsage(Device.Id, Destination.CountryCode);
            }
            catch (Exception ex)
            {
                // Only the message is logged, and every step after the one that threw is skipped;
                // for example, if OpenSession throws, no usage is recorded.
                LogHandler.Log($"An error occurred in NextPosPage: {ex.Message}");
            }
        }

        /// <summary>
        /// Asks the customer to confirm cancelling. The countdown is paused and the background
        /// blurred while the modal popup is open, and both are restored whether or not the customer
        /// confirms.
        /// </summary>
        [LogAspect]
        private void PreviousPosPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                IsRemainTimeEnable = false;
                BlurRadius = 10;
                var popup = new CancelPaymentPopup();

                if (popup.ShowDialog() == true)
                {
                    // On confirmation the terminal is stopped and the payment state is reset, so
                    // Remain returns to the full paper price with no discount.
                    StopPos();
                    Payment = null;
                    Paid = 0;
                    Remain = Paper.Price;
                    Discount = 0;
                    // With a single payment method there is no payment page to return to, so the
                    // flow goes back to the menu; SelectPaper skips PaymentPage in the same case.
                    if (Menu.Payments.Count == 1)
                        CurrentPage = new MenuPage();

                    else
                        CurrentPage = new PaymentPage();
                }

                IsRemainTimeEnable = true;
                BlurRadius = 0;
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in PreviousPosPage: {ex.Message}");
            }
        }

        /// <summary>
        /// Follows the same sequence as NextPosPage, but stops the QR payment before leaving the
        /// page.
        /// </summary>
        [LogAspect]
        private void NextQRPage()
        {
            try
            {
                if (Barcode != null && Barcode.IsActive == 1)
                    DatabaseHandler.UseBarcode(Barcode.Id);
                StopQR();

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    CurrentPage = new BiometricCameraPage();

                else
                    CurrentPage = new CameraPage();

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    GeneratePreviewBiometric();

                else
                    GeneratePreview();
                OpenSession();
                DatabaseHandler.AddMenuUsage(Device.Id, Menu.Name);

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    DatabaseHandler.AddCountryUsage(Device.Id, Destination.CountryCode);
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in NextQRPage: {ex.Message}");
            }
        }

        /// <summary>
        /// Mirrors PreviousPosPage, with StopQR in place of StopPos, and logs the page it returns
        /// to.
        /// </summary>
        [LogAspect]
        private void PreviousQRPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                IsRemainTimeEnable = false;
                BlurRadius = 10;
                var popup = new CancelPaymentPopup();

                if (popup.ShowDialog() == true)
                {
                    StopQR();
                    Payment = null;
                    Paid = 0;
                    Remain = Paper.Price;
                    Discount = 0;

                    if (Menu.Payments.Count == 1)
                        CurrentPage = new MenuPage();

                    else
                        CurrentPage = new PaymentPage();

                    LogHandler.Log($"CurrentPage set to: {CurrentPage.GetType().Name}");
                }

                IsRemainTimeEnable = true;
                BlurRadius = 0;
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in PreviousQRPage: {ex.Message}");
            }
        }

        /// <summary>
        /// Follows the same sequence as NextPosPage with no payment device to stop; SelectMenu
        /// calls it directly when the default paper costs nothing.
        /// </summary>
        [LogAspect]
        private void NextBarcodePage()
        {
            try
            {
                if (Barcode != null && Barcode.IsActive == 1)
                    DatabaseHandler.UseBarcode(Barcode.Id);

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    CurrentPage = new BiometricCameraPage();

                else
                    CurrentPage = new CameraPage();

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    GeneratePreviewBiometric();

                else
                    GeneratePreview();
                OpenSession();
                DatabaseHandler.AddMenuUsage(Device.Id, Menu.Name);

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                    DatabaseHandler.AddCountryUsage(Device.Id, Destination.CountryCode);
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in NextBarcodePage: {ex.Message}");
            }
        }

        /// <summary>
        /// Resets the payment state and returns at once, with no confirmation popup and no device
        /// to stop.
        /// </summary>
        [LogAspect]
        private void PreviousBarcodePage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                Payment = null;
                Paid = 0;
                Remain = Paper.Price;
                Discount = 0;

                if (Menu.Payments.Count == 1)
                    CurrentPage = new MenuPage();

                else
                    CurrentPage = new PaymentPage();

                LogHandler.Log($"CurrentPage set to: {CurrentPage.GetType().Name}");
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in PreviousBarcodePage: {ex.Message}");
            }
        }

        /// <summary>
        /// Leaves the camera step for the menu page and turns the light off.
        /// </summary>
        [LogAspect]
        public void NextCameraPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                CurrentPage = new MenuPage();
                CloseLight();
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in NextCameraPage: {ex.Message}");
            }
        }

        /// <summary>
        /// Acts only when the item passed in is non-null and equal, by MenuModel's == operator, to
        /// the current Carousel item. It then uses the device's own menu of the same type rather
        /// than the instance passed in.
        /// </summary>
        [LogAspect]
        public void SelectMenu(MenuModel selectedMenu)
        {
            try
            {
                if (Carousel == selectedMenu && selectedMenu!=null)
                {
                    Menu = Device.Menus.FirstOrDefault(f => f.Type == selectedMenu.Type);
                    // The menu's first paper is the default, and its price picks the route: a
                    // price of 0 goes straight to NextBarcodePage and photo capture, while any
                    // positive price goes to NextMenuPage.
                    Paper = Menu.Papers.FirstOrDefault();
                    // The discount button is shown only for menus that allow discounts; otherwise
                    // it is hidden but keeps its layout space.
                    DiscountVisiable = Menu.Discount ? Visibility.Visible : Visibility.Hidden;

                    if (Paper.Price>0)
                        NextMenuPage();

                    else
                        NextBarcodePage();
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectMenu: {ex.Message}");

            }
        }

        /// <summary>
        /// Finds the paper in the current menu by matching Count, so Paper holds the menu's own
        /// instance rather than the one passed in.
        /// </summary>
        [LogAspect]
        private void SelectPaper(PaperModel selectedPaper)
        {
            try
            {
                if (selectedPaper != null)
                {
                    Paper = Menu.Papers.FirstOrDefault(f => f.Count == selectedPaper.Count);

                    // When there is only one payment method, it is chosen automatically and the
                    // payment page is skipped.
                    if (Menu.Payments.Count == 1)
                    {
                        Payment = Menu.Payments.First();
                        NextPaymentPage();
                    }

                    else
                    {
                        CurrentPage = new PaymentPage();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectPaper: {ex.Message}");
            }
        }

        /// <summary>
        /// Matches the payment by Type against the current menu's payments before advancing.
        /// </summary>
        [LogAspect]
        private void SelectPayment(PaymentModel selectedPayment)
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                if (selectedPayment != null)
                {
                    Payment = Menu.Payments.FirstOrDefault(f => f.Type == selectedPayment.Type);
                    NextPaymentPage();
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectPayment: {ex.Message}");
            }
        }

        /// <summary>
        /// Sets the device language and closes the language popup; a null selection only plays the
        /// click.
        /// </summary>
        [LogAspect]
        private void SelectLanguage(LanguageModel selectLanguage)
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                if (selectLanguage != null)
                {
                    Device.Language = selectLanguage;
                    LanguageVisiable = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in SelectLanguage: {ex.Message}");
            }
        }

        /// <summary>
        /// Clears any earlier discount and stops whichever payment device matches the current
        /// Payment type, then shows the discount page. The CARIBOU group gets no sound here.
        /// </summary>
        [LogAspect]
        private void OpenDiscountPage()
        {
            try
            {
                if (Device.Group != GROUP_TYPES.CARIBOU)
                    Player.Play(SOUND_TYPE.BARCODE, "TR");

                Discount = 0;

                // Payment must already be set; the three type checks are independent, and at most
                // one of them matches.
                if (Payment.Type == PAYMENT_TYPES.POS)
                    StopPos();

                if (Payment.Type == PAYMENT_TYPES.CASH)
                    StopValidator();

                if (Payment.Type == PAYMENT_TYPES.QR)
                    StopQR();

                CurrentPage = new DiscountPage();
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in OpenDiscountPage: {ex.Message}");
            }
        }

        [LogAspect]
        private void OpenLanguagePopup()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                LanguageVisiable = Visibility.Visible;
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in OpenLanguagePopup: {ex.Message}");
            }
        }

        /// <summary>
        /// The source, destination and document popups share one pattern: pause the countdown and
        /// blur while the modal dialog is open, then restore both after it closes.
        /// </summary>
        [LogAspect]
        private void OpenSourcePopup()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                BlurRadius = 10;
                IsRemainTimeEnable = false;
                BiometricSourcePopup source= new BiometricSourcePopup();
                source.ShowDialog();
                BlurRadius = 0;
                IsRemainTimeEnable = true;
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in OpenSourcePopup: {ex.Message}");
            }
        }

        [LogAspect]
        private void OpenDestinationPopup()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                BlurRadius = 10;
                IsRemainTimeEnable = false;
                BiometricDestinationPopup destination = new BiometricDestinationPopup();
                destination.ShowDialog();
                BlurRadius = 0;
                IsRemainTimeEnable = true;
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in OpenDestinationPopup: {ex.Message}");
            }
        }

        [LogAspect]
        private void OpenDocumentPopup()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                BlurRadius = 10;
                IsRemainTimeEnable = false;
                BiometricDocumentPopup document = new BiometricDocumentPopup();
                document.ShowDialog();
                BlurRadius = 0;
                IsRemainTimeEnable = true;
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in OpenDocumentPopup: {ex.Message}");
            }
        }

        /// <summary>
        /// Handles a cash stacking event with the accepted amount. It records the cash, records an
        /// offer if any paper of the menu has a campaign discount, adds the amount to Paid and
        /// recomputes Remain.
        /// </summary>
        [LogAspect]
        public void OnStacked(object sender, double value)
        {
            try
            {
                DatabaseHandler.AddCash(Device.Id, Menu, Convert.ToInt32(value));

                // The loop stops at the first paper with a nonzero CampainDiscount, so AddOffer
                // runs at most once per event and records the same amount as AddCash.
                foreach (var item in Menu.Papers)
                {
                    if (item.CampainDiscount != 0)
                    {
                        DatabaseHandler.AddOffer(Device.Id, Menu, Convert.ToInt32(value));
                        break;
                    }
                }

                Paid += value;
                Remain = Paper.Price - Paid - Discount;
                // Each accepted amount resets the countdown to 60.
                RemainTime = 60;

                // Remain is clamped at 0 so overpayment never shows as negative; for example,
                // price 50 and paid 60 gives -10, which is shown as 0.
                if (Remain < 0)
                    Remain = 0;

                // Completion compares Paid with the discounted price, as Remain does. For example,
                // price 50, discount 10 and paid 40 gives Remain 0 and advances.
                if (Paid >= Paper.Price - Discount) //odeme bitti
                {
                    // NextCashPage is queued on the UI dispatcher so the page change runs on the
                    // UI thread; BeginInvoke returns without waiting for it.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NextCashPage();
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log(ex.ToString());
            }
        }

        /// <summary>
        /// Runs when the terminal connects. If end-of-day has not been done (PosEndOfDay false), it
        /// runs end-of-day; otherwise it charges the discounted price, so price 50 with discount 10
        /// charges 40. Both branches first block the calling thread for 250 ms.
        /// </summary>
        [LogAspect]
        public void Connected(object sender, EventArgs e)
        {
            try
            {
                if (!PosEndOfDay)
                {
                    System.Threading.Tasks.Task.Delay(250).Wait();
                    HuginHandler.EndOfDay();
                }

                else
                {
                    System.Threading.Tasks.Task.Delay(250).Wait();
                    HuginHandler.Payment(Paper.Price - Discount);
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log(ex.ToString());
            }
        }

        /// <summary>
        /// Marks end-of-day as done and disconnects after a 250 ms blocking pause, so the next
        /// Connected call takes the payment branch.
        /// </summary>
        [LogAspect]
        public void EndOfDayCompleted(object sender, EventArgs e)
        {
            try
            {
                PosEndOfDay = true;
                System.Threading.Thread.Sleep(250);
                HuginHandler.Disconnect();
            }
            catch (Exception ex)
            {
                LogHandler.Log(ex.ToString());
            }
        }

        /// <summary>
        /// Logs the exception the terminal reports without changing any page or payment state.
        /// </summary>
        [LogAspect]
        public void ExceptionHandler(object sender, ExceptionModel e)
        {
            LogHandler.Log($"Pos Exception occurred: {e.Exception}");
        }
    }
}
