using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class BiometricSourcePopup : Window
    {
        public BiometricSourcePopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
