/*
 * Shows the passed message and closes after the caller-given seconds via PopupTimer; it defines no
 * button handler.
 */
using SelfUI.ViewModel;
using System.Windows;

namespace SelfUI.View
{
    public partial class ErrorPopup : Window
    {
        public ErrorPopup(string message, int seconds)
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance;
            Message.Text = message;
            PopupTimer.CloseAfter(this, seconds);
        }
    }
}
