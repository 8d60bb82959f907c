/*
 * Holds Preview and Print strings and a LiveView list of strings that starts empty, not null;
 * every IsSelected assignment calls OnPropertyChanged, even when the value is unchanged.
 */
using SelfUI.Base;
using System.Collections.Generic;

namespace SelfUI.Models
{
    public class ThemeModel : ViewModelBase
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

        public string Preview { get; set; }
        public string Print { get; set; }
        // MOMO's live-view overlays, one for each shot.
        public List<string> LiveView { get; set; } = new List<string>();
    }
}
