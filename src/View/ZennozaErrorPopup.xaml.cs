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
        }
    }
}
