/*
 * Binds to MainViewModel.Instance and closes itself five seconds after construction through
 * PopupTimer, or earlier when Ok_Click runs.
 */
using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class ZennozaErrorPopup : Window
    {
        public ZennozaErrorPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
            PopupTimer.CloseAfter(this, 5);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
