using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class ZennozaSuccessPopup : Window
    {
        public ZennozaSuccessPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
