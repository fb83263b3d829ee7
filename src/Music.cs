/*
 * Observable model of one audio entry for WPF binding. Each notifying setter raises
 * PropertyChanged only when the value actually changes, so bound views refresh while redundant
 * sets stay silent. FilePath is a plain property without notification, and MusicService uses it to
 * find the database row.
 */
using System.ComponentModel;

namespace TestConnectAI
{
    public class Music : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _name;
        private string _imageSource;
        private string _description;
        private string _type;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // An equal value returns early, so no event fires.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // String != compares content, so assigning an equal string held in a different
                // instance fires nothing.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Raises no change notification, so a view bound to it does not refresh when it is set.
        /// </summary>
        public string FilePath { get; set; }

        public string ImageSource
        {
            get => _imageSource;
            set
            {
                if (_imageSource != value)
                {
                    _imageSource = value;
                    OnPropertyChanged(nameof(ImageSource));
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means raising with no subscribers does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
