using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class BiometricDocumentPopup : Window
    {
        public BiometricDocumentPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
