using SelfUI.Base;

namespace SelfUI.Models
{
    public class BarcodeModel : ViewModelBase
    {
        public int Id { get; set; }

        private string _barcode = "";
        public string Barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                _barcode = value;
                OnPropertyChanged("Barcode");
            }
        }

        // Percent of the paper's price; 100 covers it.
        public int Discount { get; set; }
        // 1: a single-use code, 2: a code that may be used again, 0: used up.
        public int IsActive { get; set; }
    }
}
