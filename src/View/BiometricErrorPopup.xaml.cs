using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class BiometricErrorPopup : Window
    {
        public BiometricErrorPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
