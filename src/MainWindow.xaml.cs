using SelfUI.View;
using SelfUI.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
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

            if (!(viewModel.CurrentPage is MenuPage))
                Task.Run(() => viewModel.StopDevices());
            viewModel.CurrentPage = new MenuPage();
        }
    }
}
