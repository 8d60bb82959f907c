using SelfUI.ViewModel;
using System.Windows.Controls;

namespace SelfUI.View
{
    public partial class MenuPage : Page
    {
        public MenuPage()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
