using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class AcceptPaymentPopup : Window
    {
        public AcceptPaymentPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
