/*
 * Loads its markup and sets MainViewModel.Instance as its DataContext, with no other code.
 */
using SelfUI.ViewModel;
using System.Windows.Controls;

namespace SelfUI.View
{
    public partial class CinedatePage : Page
    {
        public CinedatePage()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
