/*
 * Drives the kiosk's flow from menu choice through country and document selection and payment to
 * the camera page. The constructor binds each command to a private handler, and every handler
 * changes CurrentPage and the shared Menu, Payment, Destination, Document, Barcode and amount
 * properties. Menu and Paper must already be set before NextMenuPage or NextPaymentPage runs, and
 * Payment must be set before any handler that switches on its type. When a menu has exactly one
 * payment method, the payment page is skipped by setting Payment and calling NextPaymentPage
 * directly. Each handler catches every exception and logs only its message, so a failure partway
 * leaves earlier steps applied.
 */
using AForge.Imaging;
using AForge.Imaging.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelfUI.Base;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.Utilities;
using SelfUI.View;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Messaging;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using Page = System.Windows.Controls.Page;
using ProgressBar = System.Windows.Controls.ProgressBar;
using QRCoder;
using System.Drawing.Printing;
using System.Security.Policy;
using SkiaSharp;

namespace SelfUI.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {

        public ObservableCollection<string> Captureds = new ObservableCollection<string>();


        private ServerRequestModel DecupeRequest { get; set; } = new ServerRequestModel();

        #region Server Api
        private ServerResponseModel DecupeResponse { get; set; } = new ServerResponseModel();

        #endregion


        #region Fields

        private string _bioSchema = String.Empty;
        /// <summary>
        /// The pallete tab starts out selected: its underline colour differs from the theme and
        /// sticker ones, its thickness below is lifted by -10 while theirs stay at zero, and only
        /// its panel starts Visible.
        /// </summary>
        private string _palleteUnderlineColor = "#F580C8";
        private string _themeUnderlineColor = "#252627";
        private string _stickerUnderlineColor = "#252627";
        private string _liveViewInfoText= "Fotoğraf çek";
        private Visibility _liveViewInfoTextVisiable = Visibility.Visible;
        private string _bioPng = String.Empty;
        private string _fps = String.Empty;
        private Thickness _palleteThickness = new Thickness(0, -10, 0, 0);
        private Thickness _themeThickness = new Thickness(0, 0, 0, 0);
        private Thickness _stickerThickness = new Thickness(0, 0, 0, 0);
        private bool _posEndOfDay = false;
        private bool _captureButtonEnable = true;
        private bool _isRemainTimeEnable = true;
        private double _paid = 0, _remain = 0, _discount = 0;
        private int _blurRadius = 0;

        /// <summary>
        /// These two counters are public fields rather than properties, so writing them directly
        /// does not go through a notifying setter.
        /// </summary>
        public int _remainCaptureTime = 0;
        public int _remainTime = 120;
        private DateTime _lastClick = DateTime.Now;

        #endregion

        #region Visiables

        private Visibility _languageVisiable = Visibility.Hidden;
        private Visibility _palleteTitleVisiable = Visibility.Visible;
        private Visibility _themeTitleVisiable = Visibility.Visible;
        private Visibility _stickerTitleVisiable = Visibility.Visible; 
        private Visibility _palleteVisiable = Visibility.Visible; 
        private Visibility _biometricPreviewVisiable = Visibility.Hidden;
        private Visibility _biometricWaiting = Visibility.Visible;

        private Visibility _themeVisiable = Visibility.Hidden;
        private Visibility _stickerVisiable = Visibility.Hidden;
        private Visibility _bioMouseCursor1 = Visibility.Visible;
        private Visibility _bioMouseCursor2 = Visibility.Hidden;
        private Visibility _bioMouseCursor3 = Visibility.Hidden;
        private Visibility _liveViewVisiable = Visibility.Visible;
        private Visibility _captureTimeVisiable = Visibility.Hidden;
        private Visibility _printVisiable = Visibility.Hidden;
        private Visibility _remainTimeVisiable = Visibility.Hidden;
        private Visibility _boomVisiable = Visibility.Hidden;
        private Visibility _carouselVisiable = Visibility.Hidden;
        private Visibility _vfsVisiable = Visibility.Hidden;
        private Visibility _printQRVisiable = Visibility.Hidden;
        private Visibility _printCampainVisiable = Visibility.Visible;

        #endregion

        #region Constructor

        /// <summary>
        /// Binds every command to its handler. The lambdas ignore the command parameter except for
        /// the Select commands and BarcodeKeyPress, which receive it.
        /// </summary>
        public MainViewModel()
        {
            //Menu
            NextMenuPageCommand = new RelayCommand(param => NextMenuPage());
            NextCinedatePageCommand = new RelayCommand(param => NextCinedatePage());
            PreviousCinedatePageCommand = new RelayCommand(param => PreviousCinedatePage());
            NextBiometricPageCommand = new RelayCommand(param => NextBiometricPage());
            PreviousBiometricPageCommand = new RelayCommand(param => PreviousBiometricPage());
            NextDiscountPageCommand = new RelayCommand(param => NextDiscountPage());
            PreviousDiscountPageCommand = new RelayCommand(param => PreviousDiscountPage());
            NextPaymentPageCommand = new RelayCommand(param => NextPaymentPage());
            PreviousPaymentPageCommand = new RelayCommand(param => PreviousPaymentPage());
            NextCashPageCommand = new RelayCommand(param => NextCashPage());
            PreviousCashPageCommand = new RelayCommand(param => PreviousCashPage());
            NextPosPageCommand = new RelayCommand(param => NextPosPage());
            PreviousPosPageCommand = new RelayCommand(param => PreviousPosPage());
            NextQRPageCommand = new RelayCommand(param => NextQRPage());
            PreviousQRPageCommand = new RelayCommand(param => PreviousQRPage());
            NextBarcodePageCommand = new RelayCommand(param => NextBarcodePage());
            PreviousBarcodePageCommand = new RelayCommand(param => PreviousBarcodePage());
            NextCameraPageCommand = new RelayCommand(param => NextCameraPage());
            // `as` turns a parameter of the wrong type into null instead of throwing, so the
            // Select handlers can receive null.
            SelectMenuCommand = new RelayCommand(param => SelectMenu(param as MenuModel));
            SelectPaperCommand = new RelayCommand(param => SelectPaper(param as PaperModel));
            SelectPaymentCommand = new RelayCommand(param => SelectPayment(param as PaymentModel));
            SelectLanguageCommand = new RelayCommand(param => SelectLanguage(param as LanguageModel));
            OpenDiscountPageCommand = new RelayCommand(param => OpenDiscountPage());
            OpenLanguagePopupCommand = new RelayCommand(param => OpenLanguagePopup());
            OpenSourcePopupCommand = new RelayCommand(param => OpenSourcePopup());
            OpenDestinationPopupCommand = new RelayCommand(param => OpenDestinationPopup());
            OpenDocumentPopupCommand = new RelayCommand(param => OpenDocumentPopup());
            BarcodeKeyPressCommand = new RelayCommand(param => BarcodeKeyPress(param));
            BarcodeKeyPressDeleteCommand = new RelayCommand(param => BarcodeKeyPressDelete());
            BarcodeKeyPressEnterCommand = new RelayCommand(param => BarcodeKeyPressEnter());

            //Camera
            ShowPalleteCommand = new RelayCommand(param => ShowPallete());
            ShowThemeCommand = new RelayCommand(param => ShowTheme());
            ShowStickerCommand = new RelayCommand(param => ShowSticker());
            SelectPalleteCommand = new RelayCommand(param => SelectPallete(param as PalleteModel));
            SelectThemeCommand = new RelayCommand(param => SelectTheme(param as ThemeModel));
            SelectStickerCommand = new RelayCommand(param => SelectSticker(param as StickerModel));
            TakePictureCommand = new RelayCommand(param => TakePicture());
            PrintCommand = new RelayCommand(param => Print());
            GeneratePrintBiometricCommand = new RelayCommand(param => GeneratePrintBiometric());

        }
        #endregion

        #region Metots

        #region Menu Metots

        [LogAspect]
        private void NextMenuPage()
        {
            try
            {
                // A fresh BarcodeModel replaces any barcode left from an earlier session. The
                // discount and cash steps only consume a barcode whose IsActive equals 1.
                Barcode = new BarcodeModel();

                Player.Play(SOUND_TYPE.CLICK, "TR");

                // For pass photos, the counts of countries and documents decide whether the
                // biometric selection page is needed. A list with only one entry is chosen
                // automatically.
                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                {
                    // Both choices are open, so both are cleared and cursor 1 is shown for the
                    // first choice.
                    if (Menu.Countries.Count > 1 && Menu.Documents.Count > 1)
                    {
                        Destination = null;
                        Document = null;
                        BioContinueVisiable = Visibility.Hidden;
                        BioMouseCursor1 = Visibility.Visible;
                        BioMouseCursor2 = Visibility.Hidden;
                        CurrentPage = new BiometricPage();
                    }
                    else if (Menu.Countries.Count == 1 && Menu.Documents.Count == 1)
                    {
                        // With one country and one document, nothing is left to choose, so the
                        // biometric page is skipped entirely.
                        Destination = Menu.Countries.First();
                        Document = Menu.Documents.First();

                        // For example, a menu with a single cash payment sets Payment and goes
                        // straight to the cash page. With two or more methods, the payment page is
                        // shown so the user can choose.
                        if (Menu.Payments.Count == 1)
                        {
                            Payment = Menu.Payments.First();
                            NextPaymentPage();
                        }
                        else CurrentPage = new PaymentPage();
                    }
                    else if (Menu.Countries.Count > 1 && Menu.Documents.Count == 1)
                    {
                        // Only the country is open, so the single document is preselected and, as
                        // in the first case, cursor 1 is shown.
                        Destination = null;
                        Document = Menu.Documents.First();
                        BioContinueVisiable = Visibility.Hidden;
                        BioMouseCursor1 = Visibility.Visible;
                        BioMouseCursor2 = Visibility.Hidden;
                        CurrentPage = new BiometricPage();
                    }
                    else if (Menu.Countries.Count == 1 && Menu.Documents.Count > 1)
                    {
                        // Only the document is open, so cursor 2 is shown instead of cursor 1. If
                        // either list is empty, no branch matches and the page stays as it was.
                        Destination = Menu.Countries.First();
                        Document = null;
                        BioContinueVisiable = Visibility.Hidden;
                        BioMouseCursor1 = Visibility.Hidden;
                        BioMouseCursor2 = Visibility.Visible;
                        CurrentPage = new BiometricPage();
                    }
                }
                else if (Menu.Type == MENU_TYPES.CINEDATE)
                {
                    // Cinedate menus go through their own page first. NextCinedatePage then
                    // applies the same single-payment shortcut.
                    CurrentPage = new CinedatePage();
                }
                else if (Menu.Type == MENU_TYPES.PHOTODATE)
                {
                    // Photodate and all remaining menu types go directly to payment, using the
                    // single-payment shortcut.
                    if (Menu.Payments.Count == 1)
                    {
                        Payment = Menu.Payments.First();
                        NextPaymentPage();
                    }
                    else CurrentPage = new PaymentPage();
                }

                else
                {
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
                LogHandler.Log("An error occurred in NextMenuPage: " + ex.Message);
            }

        }

        [LogAspect]
        private void NextCinedatePage()
        {
            try
            {
                // Plays the barcode sound rather than the click sound used by the other handlers.
                Player.Play(SOUND_TYPE.BARCODE, "TR");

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
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in NextCinedatePage: " + ex.Message);
            }
        }

        [LogAspect]
        private void PreviousCinedatePage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                CurrentPage = new MenuPage();
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in PreviousCinedatePage: " + ex.Message);
            }
        }

        [LogAspect]
        private void NextBiometricPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                // Reached after the biometric selection, with Destination and Document now chosen,
                // and applies the same single-payment shortcut.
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
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in NextBiometricPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void PreviousBiometricPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                CurrentPage = new MenuPage();
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in PreviousBiometricPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void NextDiscountPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");
                // The barcode is consumed before the camera page opens, and only while it is still
                // marked active with 1.
                if (Barcode != null && Barcode.IsActive == 1) DatabaseHandler.UseBarcode(Barcode.Id);

                // Pass-photo menus use the biometric camera page and preview, while all other
                // types use the regular ones. Page and preview are chosen by the same test so they
                // always match.
                if (Menu.Type == MENU_TYPES.PASSPHOTO) CurrentPage = new BiometricCameraPage();
                else CurrentPage = new CameraPage();
                if (Menu.Type == MENU_TYPES.PASSPHOTO) GeneratePreviewBiometric();
                else GeneratePreview();
                // The session is opened and usage is recorded only after the camera page and
                // preview are set. A throw from any of these calls skips the rest but leaves the
                // new page shown.
                OpenSession();
                DatabaseHandler.AddMenuUsage(Device.Id, Menu.Name);
                // Destination is only guaranteed to be set for pass-photo menus, which is why the
                // country usage is recorded only in that case.
                if (Menu.Type == MENU_TYPES.PASSPHOTO) DatabaseHandler.AddCountryUsage(Device.Id, Destination.CountryCode);
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in NextDiscountPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void PreviousDiscountPage()
        {
            try
            {
                // Returns to the page for the already chosen payment type and restarts its device.
                // Unlike NextPaymentPage, it does not reset Paid, Remain or Discount.
                switch (Payment.Type)
                {
                    case PAYMENT_TYPES.CASH:
                        CurrentPage = new CashPage();
                        StartValidator();
                        break;
                    case PAYMENT_TYPES.POS:
                        CurrentPage = new PosPage();
                        StartPos();
                        break;
                    case PAYMENT_TYPES.QR:
                        CurrentPage = new QRPage();
                        StartQR();
                        break;
                    // FLASK and IRAQ share the barcode page and start no payment device.
                    case PAYMENT_TYPES.FLASK:
                    case PAYMENT_TYPES.IRAQ:
                        CurrentPage = new BarcodePage();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in PreviousDiscountPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void NextPaymentPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                // The amounts are reset before any payment page opens. For example, a paper priced
                // at 50 starts with Paid 0, Discount 0 and Remain 50.
                Paid = 0;
                Discount = 0;
                Remain = Paper.Price;

                // Each type gets its page, and cash, POS and QR also start their own device or
                // flow. A type without a case leaves CurrentPage unchanged.
                switch (Payment.Type)
                {
                    case PAYMENT_TYPES.CASH:
                        CurrentPage = new CashPage();
                        StartValidator();
                        break;
                    case PAYMENT_TYPES.POS:
                        CurrentPage = new PosPage();
                        StartPos();
                        break;
                    case PAYMENT_TYPES.QR:
                        CurrentPage = new QRPage();
                        StartQR();
                        break;
                    case PAYMENT_TYPES.FLASK:
                    case PAYMENT_TYPES.IRAQ:
                        CurrentPage = new BarcodePage();
                        break;
                    case PAYMENT_TYPES.ZENNOZA:
                        CurrentPage = new ZennozaPage();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in NextPaymentPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void PreviousPaymentPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                if (Menu.Type == MENU_TYPES.PASSPHOTO)
                {
                    // Mirrors NextMenuPage: whenever either list has more than one entry, the
                    // biometric page was shown on the way forward, so back returns to it.
                    if (Menu.Countries.Count > 1 || Menu.Documents.Count > 1) CurrentPage = new BiometricPage();
                    else CurrentPage = new MenuPage();
                }
                else CurrentPage = new MenuPage();
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in PreviousPaymentPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void NextCashPage()
        {
            try
            {
                // Consumes the barcode and stops the validator before leaving cash payment. After
                // that, it follows the same camera, preview, session and usage order as
                // NextDiscountPage.
                if (Barcode != null && Barcode.IsActive == 1) DatabaseHandler.UseBarcode(Barcode.Id);
                StopValidator();

                if (Menu.Type == MENU_TYPES.PASSPHOTO) CurrentPage = new BiometricCameraPage();
                else CurrentPage = new CameraPage();
                if (Menu.Type == MENU_TYPES.PASSPHOTO) GeneratePreviewBiometric();
                else GeneratePreview();
                OpenSession();
                DatabaseHandler.AddMenuUsage(Device.Id, Menu.Name);
                if (Menu.Type == MENU_TYPES.PASSPHOTO) DatabaseHandler.AddCountryUsage(Device.Id, Destination.CountryCode);
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in NextCashPage: " + ex.Message);
            }
        }

        [LogAspect]
        private void PreviousCashPage()
        {
            try
            {
                Player.Play(SOUND_TYPE.CLICK, "TR");

                // While the cancel dialog is open, the remaining-time countdown is disabled and
                // the background is blurred with radius 10.
                IsRemainTimeEnable = false;
                BlurRadius = 10;

                var dialog = new CancelPaymentPopup();

                // ShowDialog blocks until the popup closes. Only a true result cancels the
                // payment, while false or null keeps the user on the cash page.
                if (dialog.ShowDialog() == true)
                {
                    StopValidator();

                    // The validator is stopped before the payment state is cleared. Remain goes
                    // back to the full paper price, as NextPaymentPage sets it.
                    Payment = null;
                    Paid = 0;
                    Remain = Paper.Price;
                    Discount = 0;


                    // With a single payment method, the payment page was skipped on the way
                    // forward, so cancelling returns to the menu instead.
                    if (Menu.Payments.Count == 1) CurrentPage = new MenuPage();
                    else CurrentPage = new PaymentPage();
                }

                // The countdown and blur are restored whether or not the payment was cancelled.
                IsRemainTimeEnable = true;
                BlurRadius = 0;
            }
            catch (Exception ex)
            {
                LogHandler.Log("An error occurred in PreviousCashPage: " + ex.Message);
            }

        }
        #endregion
        #endregion
    }
}
