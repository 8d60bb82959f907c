using SelfUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SelfUI.View
{
    public partial class ZennozaSuccessPopup : Window
    {
        public ZennozaSuccessPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (s, e) => Close();
            Closed += (s, e) => timer.Stop();
            timer.Start();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
