using SelfUI.ViewModel;
using System.Windows;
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

        // A Button swallows the mouse-down that would select its ListBoxItem, so the tap runs the
        // command first (acting only on the carousel's menu) and then brings the menu to the carousel.
        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            object menu = ((FrameworkElement)sender).DataContext;
            MainViewModel.Instance.SelectMenuCommand.Execute(menu);
            Menus.SelectedItem = menu;
        }
    }
}
