/*
 * Loads its markup and sets MainViewModel.Instance as its DataContext, with no other code.
 */
using SelfUI.ViewModel;
using System.Windows.Controls;

namespace SelfUI.View
{
    public partial class CameraPage : Page
    {
        public CameraPage()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
