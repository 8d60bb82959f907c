/*
 * Binds to MainViewModel.Instance; Item_Click casts the clicked element's DataContext to
 * CountryModel, sets it as Source and closes, throwing InvalidCastException for other types.
 */
using SelfUI.Models;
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

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.Source = (CountryModel)((FrameworkElement)sender).DataContext;
            Close();
        }
    }
}
