using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class PrinterPopup : Window
    {
        public PrinterPopup()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
        }
    }
}
