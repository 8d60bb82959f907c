/*
 * Holds a Sticker string and an IsSelected flag whose setter calls OnPropertyChanged on every
 * assignment, even one that leaves the value unchanged.
 */
using SelfUI.Base;

namespace SelfUI.Models
{
    public class StickerModel : ViewModelBase
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string Sticker { get; set; }
    }
}
