/*
 * Binds to MainViewModel.Instance; Item_Click casts the clicked element's DataContext to
 * CountryModel, stores it as Destination and closes, throwing InvalidCastException for any other
 * item type.
 */
using SelfUI.Models;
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

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.Destination = (CountryModel)((FrameworkElement)sender).DataContext;
            Close();
        }
    }
}
