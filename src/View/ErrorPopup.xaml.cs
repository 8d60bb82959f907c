using SelfUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SelfUI.View
{
    public partial class ErrorPopup : Window
    {
        public ErrorPopup(string message, int seconds)
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
            Message.Text = message;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            timer.Tick += (s, e) => Close();
            Closed += (s, e) => timer.Stop();
            timer.Start();
        }
    }
}
