/*
 * Loads its markup and sets the shared MainViewModel.Instance as its DataContext, with no other
 * code.
 */
using SelfUI.ViewModel;
using System.Windows.Controls;

namespace SelfUI.View
{
    public partial class BiometricCameraPage : Page
    {
        public BiometricCameraPage()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
