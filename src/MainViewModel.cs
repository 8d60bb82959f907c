/*
 * Holds the state that the kiosk's WPF views bind to: the current page, the chosen device, menu,
 * paper, payment and biometric selections, the live-view and print images, the countdowns, and
 * many visibility flags. Nearly every property stores its value and then raises a change
 * notification under its own name, so bound controls refresh. A few setters do more. CurrentPage
 * configures the countdown and, on the camera page, reshuffles and preselects the menu's options.
 * Destination and Document together pick the biometric guide image and move the on-screen pointer
 * cursors, while IsRemainTimeEnable and BioContinueVisiable drive other visibilities. Commands are
 * settable ICommand properties that the views bind to.
 */
using NLog;
using SelfUI.Base;
using SelfUI.Enums;
using SelfUI.Models;
using SelfUI.View;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;

namespace SelfUI.ViewModel {
    public partial class MainViewModel : ViewModelBase {

        /// <summary>
        /// Token source for the Papara QR flow. It is created when the object is constructed, so it
        /// exists before any flow first reads it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourcePaparaQR = new CancellationTokenSource();
        /// <summary>
        /// The latest StartPos's source; StopPos cancels it so that its watcher stays quiet.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourcePos = new CancellationTokenSource();
        /// <summary>
        /// Static accessor that returns _instance.Value, so code holding no reference to the view
        /// model still reaches the object kept by _instance.
        /// </summary>
        public static MainViewModel Instance {
            get {
                return _instance.Value;
            }
        }

        /// <summary>
        /// Backing field for the page being shown. The setter below also reconfigures the countdown
        /// and the camera-page options, so assign the property, not this field.
        /// </summary>
        private Page _currentPage;
        public Page CurrentPage {
            get { return _currentPage; }
            set {
                _currentPage = value;
                // Every page change restarts the countdown at 60, even when the new page is the
                // page already shown. The menu-page branch may lower it to 30 right after.
                RemainTime = 60;

                if (_currentPage is MenuPage) {
                    // The flag becomes true if any paper in any menu of the device has a nonzero
                    // CampainDiscount, negative values included. This needs Device, its Menus and
                    // each menu's Papers to be non-null.
                    bool hasDiscount = false;
                    foreach (MenuModel menu in Device.Menus) {
                        foreach (PaperModel paper in menu.Papers) if (paper.CampainDiscount != 0) hasDiscount = true;
                    }
                    // With a discount the menu page runs a 30-second countdown. Without one, the
                    // countdown is switched off but RemainTime keeps the 60 set above. For
                    // example, a single paper with CampainDiscount 10 gives IsRemainTimeEnable
                    // true and RemainTime 30.
                    if (hasDiscount) {
                        IsRemainTimeEnable = true;
                        RemainTime = 30;
                    } else {
                        IsRemainTimeEnable = false;
                    }
                    // ClearCache runs only when entering the menu page, after the countdown has
                    // been configured.
                    ClearCache();
                } else
                    IsRemainTimeEnable = true;


                // The camera-page setup reads the Menu property, which must be set, and whose
                // lists must be non-null, before CurrentPage becomes a CameraPage.
                if (_currentPage is CameraPage) {
                    foreach (MenuModel menu in Device.Menus) {
                        // Clears the selection flags on every option of every menu, so an item
                        // chosen on an earlier visit is not still marked when the page opens.
                        foreach (PalleteModel pallete in menu.Pallets) pallete.IsSelected = false;
                        foreach (ThemeModel theme in menu.Themes) theme.IsSelected = false;
                        foreach (StickerModel sticker in menu.Stickers) sticker.IsSelected = false;
                    }

                    // Ordering by a fresh random key shuffles the list, and the result is assigned
                    // back to Menu as a new list. MOMO and MINECRAFT menus keep their configured
                    // pallet order.
                    if (Menu.Type != MENU_TYPES.MOMO && Menu.Type != MENU_TYPES.MINECRAFT) {
                        Random random_pallets = new Random();
                        Menu.Pallets = Menu.Pallets.OrderBy(x => random_pallets.Next()).ToList();
                    }
                    // Themes are shuffled under the same rule, so for MOMO and MINECRAFT the theme
                    // preselected below is always the first one configured.
                    if (Menu.Type != MENU_TYPES.MOMO && Menu.Type != MENU_TYPES.MINECRAFT) {
                        Random random_themes = new Random();
                        Menu.Themes = Menu.Themes.OrderBy(x => random_themes.Next()).ToList();
                    }

                    // Stickers are shuffled for every menu type, with no exception.
                    Random random_stickers = new Random();
                    Menu.Stickers = Menu.Stickers.OrderBy(x => random_stickers.Next()).ToList();

                    // Menu types not listed here change none of the visibilities and preselect
                    // nothing. The shuffled lists and cleared selections above still apply to
                    // them.
                    switch (Menu.Type) {
                        case MENU_TYPES.POLACARD:
                        case MENU_TYPES.PHOTOROLL:
                        case MENU_TYPES.CINEDATE:
                        case MENU_TYPES.RETROFILM:
                        case MENU_TYPES.LOVECARD:
                        case MENU_TYPES.POSTCARD:
                        case MENU_TYPES.BOOKMARK:
                        case MENU_TYPES.PHOTODATE:
                            PalleteTitleVisiable = Visibility.Visible;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Visible;

                            // These run after the shuffle, so the preselected pallet and theme are
                            // random picks. First() throws InvalidOperationException if either
                            // list is empty.
                            SelectPallete(Menu.Pallets.First());
                            SelectTheme(Menu.Themes.First());
                            ShowPallete();
                            break;
                        // MAGAZINE hides the pallet title and the live-view info text. It is the
                        // only type besides MOMO that also calls ShowLiveViewTheme after showing
                        // the themes.
                        case MENU_TYPES.MAGAZINE:
                            PalleteTitleVisiable = Visibility.Collapsed;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Collapsed;
                            SelectTheme(Menu.Themes.First());
                            ShowTheme();
                            ShowLiveViewTheme();
                            break;
                        // MOMO matches MAGAZINE except that the live-view info text stays visible.
                        // Because its themes were not shuffled, the preselected theme is the first
                        // one configured.
                        case MENU_TYPES.MOMO:
                            PalleteTitleVisiable = Visibility.Collapsed;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Visible;
                            SelectTheme(Menu.Themes.First());
                            ShowTheme();
                            ShowLiveViewTheme();
                            break;
                        // MINECRAFT shows the theme panel but skips ShowLiveViewTheme, and its
                        // themes keep their configured order.
                        case MENU_TYPES.MINECRAFT:
                            PalleteTitleVisiable = Visibility.Collapsed;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Visible;
                            SelectTheme(Menu.Themes.First());
                            ShowTheme();
                            break;
                        // OSCAR, MAGIC_MOTHER and CARIBOU_STYLE all run the same steps as
                        // MINECRAFT, except that their theme list was shuffled first.
                        case MENU_TYPES.OSCAR:
                            PalleteTitleVisiable = Visibility.Collapsed;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Visible;
                            SelectTheme(Menu.Themes.First());
                            ShowTheme();
                            break;
                        case MENU_TYPES.MAGIC_MOTHER:
                            PalleteTitleVisiable = Visibility.Collapsed;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Visible;
                            SelectTheme(Menu.Themes.First());
                            ShowTheme();
                            break;
                        case MENU_TYPES.CARIBOU_STYLE:
                            PalleteTitleVisiable = Visibility.Collapsed;
                            ThemeTitleVisiable = Visibility.Visible;
                            StickerTitleVisiable = Visibility.Visible;
                            LiveViewInfoTextVisiable = Visibility.Visible;
                            SelectTheme(Menu.Themes.First());
                            ShowTheme();
                            break;
                    }
                }

                // The CurrentPage notification is raised last, so by the time bindings react, the
                // countdown, selections and visibilities already reflect the new page.
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// The CurrentPage setter walks Device.Menus on both the menu page and the camera page, so
        /// Device must be set before navigating to either.
        /// </summary>
        private DeviceModel _device;
        public DeviceModel Device {
            get {
                return _device;
            }
            set {
                _device = value;
                OnPropertyChanged("Device");
            }
        }

        private BarcodeModel _barcode;
        public BarcodeModel Barcode {
            get {
                return _barcode;
            }
            set {
                _barcode = value;
                OnPropertyChanged("Barcode");
            }
        }

        private MenuModel _carousel;
        public MenuModel Carousel {
            get {
                return _carousel;
            }
            set {
                _carousel = value;
                OnPropertyChanged("Carousel");
            }
        }

        /// <summary>
        /// Menu is the menu the camera-page setup shuffles and preselects from. It needs at least
        /// one theme, and the card-style types listed first in that switch also need at least one
        /// pallet.
        /// </summary>
        private MenuModel _menu;
        public MenuModel Menu {
            get {
                return _menu;
            }
            set {
                _menu = value;
                OnPropertyChanged("Menu");
            }
        }

        private PaperModel _paper;
        public PaperModel Paper {
            get {
                return _paper;
            }
            set {
                _paper = value;
                OnPropertyChanged("Paper");
            }
        }

        private PaymentModel _payment;
        public PaymentModel Payment {
            get {
                return _payment;
            }
            set {
                _payment = value;
                OnPropertyChanged("Payment");
            }
        }

        /// <summary>
        /// Setting Source runs none of the biometric logic. It only matters when Destination or
        /// Document is assigned afterwards, so Source must be set before those two for their
        /// branches to fire.
        /// </summary>
        private CountryModel _source;
        public CountryModel Source {
            get {
                return _source;
            }
            set {
                _source = value;
                OnPropertyChanged("Source");
            }
        }

        /// <summary>
        /// Destination is one of the three biometric choices. Its setter reads the new value
        /// through the Destination property, which is valid because _destination is assigned first.
        /// </summary>
        private CountryModel _destination;
        public CountryModel Destination {
            get {
                return _destination;
            }
            set {
                _destination = value;

                // This branch runs only when Source, Destination and Document are all set. The
                // chosen guide image depends only on Destination.DecupeCode.
                if (Source != null && Destination != null && Document != null) {
                    // "BIO" and "CA" map to the tr image, "SCH" and "SCH28" to the sch image, and
                    // "IR" and "NIST" to the nist image. Any other code leaves BioPng at its
                    // previous value while the continue control is still shown.
                    switch (Destination.DecupeCode) {
                        case "BIO":
                            BioPng = "/Resources/Images/General/bio-tr.png";
                            break;
                        case "SCH":
                        case "SCH28":
                            BioPng = "/Resources/Images/General/bio-sch.png";
                            break;
                        case "IR":
                        case "NIST":
                            BioPng = "/Resources/Images/General/bio-nist.png";
                            break;
                        case "CA":
                            BioPng = "/Resources/Images/General/bio-tr.png";
                            break;
                    }
                    // Making the continue control visible also makes BioMouseCursor3 visible,
                    // through the BioContinueVisiable setter.
                    BioContinueVisiable = Visibility.Visible;
                }

                // With source and destination chosen but no document yet, only the second pointer
                // is shown, guiding the user to the document choice.
                if (Source != null && Destination != null && Document == null) {
                    BioMouseCursor1 = Visibility.Hidden;
                    BioMouseCursor2 = Visibility.Visible;
                }

                // Once all three are set, both step pointers are hidden and continuing is offered.
                // Setting Destination to null matches no branch, so the visibilities stay as they
                // were.
                if (Source != null && Destination != null && Document != null) {
                    BioMouseCursor1 = Visibility.Hidden;
                    BioMouseCursor2 = Visibility.Hidden;
                    BioContinueVisiable = Visibility.Visible;
                }

                OnPropertyChanged("Destination");
            }
        }

        /// <summary>
        /// Document is the third biometric choice. Its setter handles the all-set case and the
        /// source-only case; the source-and-destination case without a document is handled by the
        /// Destination setter.
        /// </summary>
        private DocumentModel _document;
        public DocumentModel Document {
            get {
                return _document;
            }
            set {
                _document = value;

                // Same image mapping as in the Destination setter. For example,
                // Destination.DecupeCode "NIST" with all three set gives the nist image, hides
                // pointers 1 and 2, and shows continue plus pointer 3.
                if (Source != null && Destination != null && Document != null) {
                    switch (Destination.DecupeCode) {
                        case "BIO":
                            BioPng = "/Resources/Images/General/bio-tr.png";
                            break;
                        case "SCH":
                        case "SCH28":
                            BioPng = "/Resources/Images/General/bio-sch.png";
                            break;
                        case "IR":
                        case "NIST":
                            BioPng = "/Resources/Images/General/bio-nist.png";
                            break;
                        case "CA":
                            BioPng = "/Resources/Images/General/bio-tr.png";
                            break;
                    }
                    BioMouseCursor1 = Visibility.Hidden;
                    BioMouseCursor2 = Visibility.Hidden;
                    BioContinueVisiable = Visibility.Visible;
                }

                // With only a source chosen, the first pointer is shown and the second hidden.
                // Clearing Document while Source and Destination are set matches no branch and
                // changes no visibility.
                if (Source != null && Destination == null && Document == null) {
                    BioMouseCursor1 = Visibility.Visible;
                    BioMouseCursor2 = Visibility.Hidden;
                }

                OnPropertyChanged("Document");
            }
        }

        private string _paparaPaymentId;
        public string PaparaPaymentId {
            get {
                return _paparaPaymentId;
            }
            set {
                _paparaPaymentId = value;
                OnPropertyChanged("PaparaPaymentId");
            }
        }

        /// <summary>
        /// The remaining simple properties store the value and then notify under their own name.
        /// The backing fields without a declaration just above them are declared elsewhere in the
        /// partial class.
        /// </summary>
        public string BioSchema {
            get {
                return _bioSchema;
            }
            set {
                _bioSchema = value;
                OnPropertyChanged("BioSchema");
            }
        }

        public string PalleteUnderlineColor {
            get {
                return _palleteUnderlineColor;
            }
            set {
                _palleteUnderlineColor = value;
                OnPropertyChanged("PalleteUnderlineColor");
            }
        }

        public string ThemeUnderlineColor {
            get {
                return _themeUnderlineColor;
            }
            set {
                _themeUnderlineColor = value;
                OnPropertyChanged("ThemeUnderlineColor");
            }
        }

        public string StickerUnderlineColor {
            get {
                return _stickerUnderlineColor;
            }
            set {
                _stickerUnderlineColor = value;
                OnPropertyChanged("StickerUnderlineColor");
            }
        }

        private string _carouselTitle;
        public string CarouselTitle {
            get {
                return _carouselTitle;
            }
            set {
                _carouselTitle = value;
                OnPropertyChanged("CarouselTitle");
            }
        }

        public string LiveViewInfoText {
            get {
                return _liveViewInfoText;
            }
            set {
                _liveViewInfoText = value;
                OnPropertyChanged("LiveViewInfoText");
            }
        }

        /// <summary>
        /// The CurrentPage setter sets this per menu type when entering the camera page; only
        /// MAGAZINE collapses it.
        /// </summary>
        public Visibility LiveViewInfoTextVisiable {
            get {
                return _liveViewInfoTextVisiable;
            }
            set {
                _liveViewInfoTextVisiable = value;
                OnPropertyChanged("LiveViewInfoTextVisiable");
            }
        }

        /// <summary>
        /// Image path picked from Destination.DecupeCode by the Destination and Document setters.
        /// It keeps its last value when the code matches none of their cases.
        /// </summary>
        public string BioPng {
            get {
                return _bioPng;
            }
            set {
                _bioPng = value;
                OnPropertyChanged("BioPng");
            }
        }

        public string Fps {
            get {
                return _fps;
            }
            set {
                _fps = value;
                OnPropertyChanged("Fps");
            }
        }

        public Thickness PalleteThickness {
            get {
                return _palleteThickness;
            }
            set {
                _palleteThickness = value;
                OnPropertyChanged("PalleteThickness");
            }
        }

        public Thickness ThemeThickness {
            get {
                return _themeThickness;
            }
            set {
                _themeThickness = value;
                OnPropertyChanged("ThemeThickness");
            }
        }

        public Thickness StickerThickness {
            get {
                return _stickerThickness;
            }
            set {
                _stickerThickness = value;
                OnPropertyChanged("StickerThickness");
            }
        }

        public bool PosEndOfDay {
            get {
                return _posEndOfDay;
            }
            set {
                _posEndOfDay = value;
                OnPropertyChanged("PosEndOfDay");
            }
        }

        public bool CaptureButtonEnable {
            get {
                return _captureButtonEnable;
            }
            set {
                _captureButtonEnable = value;
                OnPropertyChanged("CaptureButtonEnable");
            }
        }

        /// <summary>
        /// Switching the countdown flag also updates RemainTimeVisiable: true shows it, false makes
        /// it Hidden. Hidden keeps the control's layout space instead of collapsing it.
        /// </summary>
        public bool IsRemainTimeEnable {
            get {
                return _isRemainTimeEnable;
            }
            set {
                _isRemainTimeEnable = value;

                if (_isRemainTimeEnable)
                    RemainTimeVisiable = Visibility.Visible;
                else
                    RemainTimeVisiable = Visibility.Hidden;

                OnPropertyChanged("IsRemainTimeEnable");
            }
        }

        /// <summary>
        /// Paid, Remain and Discount are plain stored amounts. Nothing here derives one from the
        /// others, so whoever changes one must keep the rest consistent.
        /// </summary>
        public double Paid {
            get {
                return _paid;
            }
            set {
                _paid = value;
                OnPropertyChanged("Paid");
            }
        }

        public double Remain {
            get {
                return _remain;
            }
            set {
                _remain = value;
                OnPropertyChanged("Remain");
            }
        }

        public double Discount {
            get {
                return _discount;
            }
            set {
                _discount = value;
                OnPropertyChanged("Discount");
            }
        }

        public int BlurRadius {
            get {
                return _blurRadius;
            }
            set {
                _blurRadius = value;
                OnPropertyChanged("BlurRadius");
            }
        }

        public int RemainCaptureTime {
            get {
                return _remainCaptureTime;
            }
            set {
                _remainCaptureTime = value;
                OnPropertyChanged("RemainCaptureTime");
            }
        }

        /// <summary>
        /// The CurrentPage setter sets this to 60 on each page change and to 30 on a menu page that
        /// has any discounted paper.
        /// </summary>
        public int RemainTime {
            get {
                return _remainTime;
            }
            set {
                _remainTime = value;
                OnPropertyChanged("RemainTime");
            }
        }

        private WriteableBitmap _liveView;
        public WriteableBitmap LiveView {
            get {
                return _liveView;
            }
            set {
                _liveView = value;
                OnPropertyChanged("LiveView");
            }
        }

        private BitmapImage _preview;
        public BitmapImage Preview {
            get {
                return _preview;
            }
            set {
                _preview = value;
                OnPropertyChanged("Preview");
            }
        }

        private BitmapImage _previewBiometric;
        public BitmapImage PreviewBiometric {
            get {
                return _previewBiometric;
            }
            set {
                _previewBiometric = value;
                OnPropertyChanged("PreviewBiometric");
            }
        }

        private BitmapImage _printQR;
        public BitmapImage PrintQR {
            get {
                return _printQR;
            }
            set {
                _printQR = value;
                OnPropertyChanged("PrintQR");
            }
        }

        private WriteableBitmap _liveViewTheme;
        public WriteableBitmap LiveViewTheme {
            get {
                return _liveViewTheme;
            }
            set {
                _liveViewTheme = value;
                OnPropertyChanged("LiveViewTheme");
            }
        }

        /// <summary>
        /// PreviewPrintImage and OrginalPrintImage are System.Drawing bitmaps, unlike the WPF
        /// BitmapImage properties above, so a WPF Image control cannot use them as its Source
        /// without conversion.
        /// </summary>
        private Bitmap _previewPrintImage;
        public Bitmap PreviewPrintImage {
            get {
                return _previewPrintImage;
            }
            set {
                _previewPrintImage = value;
                OnPropertyChanged("PreviewPrintImage");
            }
        }

        private Bitmap _orginalPrintImage;
        public Bitmap OrginalPrintImage {
            get {
                return _orginalPrintImage;
            }
            set {
                _orginalPrintImage = value;
                OnPropertyChanged("OrginalPrintImage");
            }
        }

        /// <summary>
        /// These paths are stored as given. The setters neither check that a file exists nor load
        /// anything.
        /// </summary>
        private string _orginalPrintImagePath;
        public string OrginalPrintImagePath {
            get {
                return _orginalPrintImagePath;
            }
            set {
                _orginalPrintImagePath = value;
                OnPropertyChanged("OrginalPrintImagePath");
            }
        }

        private string _shiftedPrintImagePath;
        public string ShiftedPrintImagePath {
            get {
                return _shiftedPrintImagePath;
            }
            set {
                _shiftedPrintImagePath = value;
                OnPropertyChanged("ShiftedPrintImagePath");
            }
        }

        public DateTime LastClick {
            get {
                return _lastClick;
            }
            set {
                _lastClick = value;
                OnPropertyChanged("LastClick");
            }
        }

        private Visibility _helloVisiable;
        public Visibility HelloVisiable {
            get {
                return _helloVisiable;
            }
            set {
                _helloVisiable = value;
                OnPropertyChanged("HelloVisiable");
            }
        }

        private Visibility _discountVisiable;
        public Visibility DiscountVisiable {
            get {
                return _discountVisiable;
            }
            set {
                _discountVisiable = value;
                OnPropertyChanged("DiscountVisiable");
            }
        }

        public Visibility LanguageVisiable {
            get {
                return _languageVisiable;
            }
            set {
                _languageVisiable = value;
                OnPropertyChanged("LanguageVisiable");
            }
        }

        /// <summary>
        /// The camera-page setup sets the three title visibilities. Only the card-style menu types
        /// show the pallet title, and every handled type shows the theme and sticker titles.
        /// </summary>
        public Visibility PalleteTitleVisiable {
            get {
                return _palleteTitleVisiable;
            }
            set {
                _palleteTitleVisiable = value;
                OnPropertyChanged("PalleteTitleVisiable");
            }
        }

        public Visibility ThemeTitleVisiable {
            get {
                return _themeTitleVisiable;
            }
            set {
                _themeTitleVisiable = value;
                OnPropertyChanged("ThemeTitleVisiable");
            }
        }

        public Visibility StickerTitleVisiable {
            get {
                return _stickerTitleVisiable;
            }
            set {
                _stickerTitleVisiable = value;
                OnPropertyChanged("StickerTitleVisiable");
            }
        }

        public Visibility PalleteVisiable {
            get {
                return _palleteVisiable;
            }
            set {
                _palleteVisiable = value;
                OnPropertyChanged("PalleteVisiable");
            }
        }

        public Visibility BiometricPreviewVisiable {
            get {
                return _biometricPreviewVisiable;
            }
            set {
                _biometricPreviewVisiable = value;
                OnPropertyChanged("BiometricPreviewVisiable");
            }
        }

        public Visibility BiometricWaiting {
            get {
                return _biometricWaiting;
            }
            set {
                _biometricWaiting = value;
                OnPropertyChanged("BiometricWaiting");
            }
        }

        public Visibility ThemeVisiable {
            get {
                return _themeVisiable;
            }
            set {
                _themeVisiable = value;
                OnPropertyChanged("ThemeVisiable");
            }
        }

        public Visibility StickerVisiable {
            get {
                return _stickerVisiable;
            }
            set {
                _stickerVisiable = value;
                OnPropertyChanged("StickerVisiable");
            }
        }

        /// <summary>
        /// BioContinueVisiable drives BioMouseCursor3: Visible shows the third pointer, while both
        /// Hidden and Collapsed make it Hidden.
        /// </summary>
        private Visibility _bioContinueVisiable;
        public Visibility BioContinueVisiable {
            get {
                return _bioContinueVisiable;
            }
            set {
                _bioContinueVisiable = value;

                if (_bioContinueVisiable == Visibility.Visible)
                    BioMouseCursor3 = Visibility.Visible;
                else
                    BioMouseCursor3 = Visibility.Hidden;

                OnPropertyChanged("BioContinueVisiable");
            }
        }

        /// <summary>
        /// Pointer 1 appears when only Source is chosen, pointer 2 when Source and Destination are
        /// chosen without a Document, and pointer 3 follows the continue control. The Destination
        /// and Document setters manage pointers 1 and 2.
        /// </summary>
        public Visibility BioMouseCursor1 {
            get {
                return _bioMouseCursor1;
            }
            set {
                _bioMouseCursor1 = value;
                OnPropertyChanged("BioMouseCursor1");
            }
        }

        public Visibility BioMouseCursor2 {
            get {
                return _bioMouseCursor2;
            }
            set {
                _bioMouseCursor2 = value;
                OnPropertyChanged("BioMouseCursor2");
            }
        }

        public Visibility BioMouseCursor3 {
            get {
                return _bioMouseCursor3;
            }
            set {
                _bioMouseCursor3 = value;
                OnPropertyChanged("BioMouseCursor3");
            }
        }

        public Visibility LiveViewVisiable {
            get {
                return _liveViewVisiable;
            }
            set {
                _liveViewVisiable = value;
                OnPropertyChanged("LiveViewVisiable");
            }
        }

        public Visibility CaptureTimeVisiable {
            get {
                return _captureTimeVisiable;
            }
            set {
                _captureTimeVisiable = value;
                OnPropertyChanged("CaptureTimeVisiable");
            }
        }

        public Visibility PrintVisiable {
            get {
                return _printVisiable;
            }
            set {
                _printVisiable = value;
                OnPropertyChanged("PrintVisiable");
            }
        }

        /// <summary>
        /// This is normally driven by IsRemainTimeEnable. Setting it directly changes the display
        /// without changing that flag.
        /// </summary>
        public Visibility RemainTimeVisiable {
            get {
                return _remainTimeVisiable;
            }
            set {
                _remainTimeVisiable = value;
                OnPropertyChanged("RemainTimeVisiable");
            }
        }

        public Visibility BoomVisiable {
            get {
                return _boomVisiable;
            }
            set {
                _boomVisiable = value;
                OnPropertyChanged("BoomVisiable");
            }
        }

        public Visibility CarouselVisiable {
            get {
                return _carouselVisiable;
            }
            set {
                _carouselVisiable = value;
                OnPropertyChanged("CarouselVisiable");
            }
        }

        public Visibility VfsVisiable {
            get {
                return _vfsVisiable;
            }
            set {
                _vfsVisiable = value;
                OnPropertyChanged("VfsVisiable");
            }
        }

        public Visibility PrintQRVisiable {
            get {
                return _printQRVisiable;
            }
            set {
                _printQRVisiable = value;
                OnPropertyChanged("PrintQRVisiable");
            }
        }

        public Visibility PrintCampainVisiable {
            get {
                return _printCampainVisiable;
            }
            set {
                _printCampainVisiable = value;
                OnPropertyChanged("PrintCampainVisiable");
            }
        }

        /// <summary>
        /// Each page has a pair of next and previous commands. These are plain settable properties,
        /// so a bound control has no command until one is assigned.
        /// </summary>
        public System.Windows.Input.ICommand NextMenuPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousMenuPageCommand { get; set; }

        public System.Windows.Input.ICommand NextCinedatePageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousCinedatePageCommand { get; set; }

        public System.Windows.Input.ICommand NextBiometricPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousBiometricPageCommand { get; set; }

        public System.Windows.Input.ICommand NextDiscountPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousDiscountPageCommand { get; set; }

        public System.Windows.Input.ICommand NextPaymentPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousPaymentPageCommand { get; set; }

        public System.Windows.Input.ICommand NextCashPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousCashPageCommand { get; set; }

        public System.Windows.Input.ICommand NextPosPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousPosPageCommand { get; set; }

        public System.Windows.Input.ICommand NextQRPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousQRPageCommand { get; set; }

        public System.Windows.Input.ICommand NextBarcodePageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousBarcodePageCommand { get; set; }

        public System.Windows.Input.ICommand NextCameraPageCommand { get; set; }
        public System.Windows.Input.ICommand PreviousCameraPageCommand { get; set; }

        /// <summary>
        /// The selection commands for language, menu, paper and payment follow, as settable
        /// properties like the page commands.
        /// </summary>
        public System.Windows.Input.ICommand SelectLanguageCommand { get; set; }

        public System.Windows.Input.ICommand SelectMenuCommand { get; set; }

        public System.Windows.Input.ICommand SelectPaperCommand { get; set; }

        public System.Windows.Input.ICommand SelectPaymentCommand { get; set; }

        /// <summary>
        /// These commands open popups and the discount page. The source, destination and document
        /// choices they lead to feed the biometric setters above.
        /// </summary>
        public System.Windows.Input.ICommand OpenLanguagePopupCommand { get; set; }
        public System.Windows.Input.ICommand OpenSourcePopupCommand { get; set; }
        public System.Windows.Input.ICommand OpenDestinationPopupCommand { get; set; }
        public System.Windows.Input.ICommand OpenDocumentPopupCommand { get; set; }
        public System.Windows.Input.ICommand OpenDiscountPageCommand { get; set; }

        /// <summary>
        /// Key-press, delete and enter commands for the barcode entry screen.
        /// </summary>
        public System.Windows.Input.ICommand BarcodeKeyPressCommand { get; set; }
        public System.Windows.Input.ICommand BarcodeKeyPressDeleteCommand { get; set; }
        public System.Windows.Input.ICommand BarcodeKeyPressEnterCommand { get; set; }

        /// <summary>
        /// The show commands switch which option panel is visible on the camera page; the select
        /// commands pick a single pallet, theme or sticker.
        /// </summary>
        public System.Windows.Input.ICommand ShowPalleteCommand { get; set; }
        public System.Windows.Input.ICommand ShowThemeCommand { get; set; }
        public System.Windows.Input.ICommand ShowStickerCommand { get; set; }

        public System.Windows.Input.ICommand SelectPalleteCommand { get; set; }
        public System.Windows.Input.ICommand SelectThemeCommand { get; set; }
        public System.Windows.Input.ICommand SelectStickerCommand { get; set; }

        /// <summary>
        /// Commands for taking the picture and printing it.
        /// </summary>
        public System.Windows.Input.ICommand TakePictureCommand { get; set; }
        public System.Windows.Input.ICommand PrintCommand { get; set; }

        /// <summary>
        /// Command for producing the biometric print.
        /// </summary>
        public System.Windows.Input.ICommand GeneratePrintBiometricCommand { get; set; }
    }
}
