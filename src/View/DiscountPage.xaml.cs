/*
 * A page whose only code loads its markup and binds it to MainViewModel.Instance.
 */
using SelfUI.ViewModel;
using System.Windows.Controls;

namespace SelfUI.View
{
    public partial class DiscountPage : Page
    {
        public DiscountPage()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
