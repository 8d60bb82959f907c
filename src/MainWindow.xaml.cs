using SelfUI.View;
using SelfUI.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace SelfUI
{
    public partial class MainWindow : Window
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public MainWindow()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        // The view model resets RemainTime on every page change and switches it off around
        // popups; this counts it down and sends an idle kiosk back to the menu.
        private void Timer_Tick(object sender, EventArgs e)
        {
            MainViewModel viewModel = MainViewModel.Instance;
            if (!viewModel.IsRemainTimeEnable)
                return;

            viewModel.RemainTime--;
            if (viewModel.RemainTime > 0)
                return;

            if (viewModel.CurrentPage is MenuPage)
            {
                viewModel.CurrentPage = new MenuPage();
                return;
            }

            // The menu page clears the session, so the devices (the QR icon with them) and the
            // lights are stopped first; the countdown waits meanwhile.
            viewModel.IsRemainTimeEnable = false;
            Task.Run(() =>
            {
                try
                {
                    viewModel.StopDevices();
                    viewModel.CloseLight();
                }
                finally
                {
                    Dispatcher.BeginInvoke(new Action(() => viewModel.CurrentPage = new MenuPage()));
                }
            });
        }

        // Pages are navigated as objects; the journal would keep each one alive.
        private void PageFrame_Navigated(object sender, NavigationEventArgs e)
        {
            while (PageFrame.CanGoBack)
                PageFrame.RemoveBackEntry();
        }
    }
}
