/*
 * A payment method a menu accepts. App checks for a POS Type to decide whether to connect the
 * terminal, and ImagePath notifies bindings when it changes.
 */
using SelfUI.Base;
using SelfUI.Enums;

namespace SelfUI.Models
{
    public class PaymentModel : ViewModelBase
    {
        public PAYMENT_TYPES Type { get; set; }

        private string _imagePath;
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
    }
}
