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
    }
}
