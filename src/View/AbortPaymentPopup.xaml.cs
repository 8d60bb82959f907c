using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class AbortPaymentPopup : Window
    {
        public AbortPaymentPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
