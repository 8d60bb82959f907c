/*
 * Shows the passed message in Message and binds to MainViewModel.Instance; it sets no PopupTimer,
 * so nothing here closes it but Ok_Click.
 */
using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class BarcodeErrorPopup : Window
    {
        public BarcodeErrorPopup(string message)
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
            Message.Text = message;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
