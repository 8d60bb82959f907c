/*
 * Asks yes or no over MainViewModel.Instance; each handler sets DialogResult, which in WPF closes
 * a ShowDialog window returning true for Yes_Click, false for No_Click.
 */
using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class CancelPaymentPopup : Window
    {
        public CancelPaymentPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
