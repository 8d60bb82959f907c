using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class BiometricDestinationPopup : Window
    {
        public BiometricDestinationPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
