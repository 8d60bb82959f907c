/*
 * Binds to MainViewModel.Instance; Item_Click casts the clicked element's DataContext to
 * DocumentModel, sets it as Document and closes, throwing InvalidCastException for other types.
 */
using SelfUI.Models;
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

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.Document = (DocumentModel)((FrameworkElement)sender).DataContext;
            Close();
        }
    }
}
