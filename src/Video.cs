/*
 * Represents one video entry for data binding. Name, ImageSource, Description, Type and IsSelected
 * are backed by fields and raise PropertyChanged only when the new value differs. Bound controls
 * therefore refresh on real edits, while repeated identical assignments raise no event.
 * VideoService.UpdateVideo writes the four text properties back to the video table and uses
 * FilePath to locate the row.
 */
using System;
using System.Windows;
using System.Data.SQLite;
using System.ComponentModel;

namespace TestConnectAI
{
    public class Video : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isSelected;
        private string _name; // Специально объявляем как поле, не автоматическое свойство, так как нам нужно обновление поля на форме (Bindings(Биндинг))
        private string _imageSource;
        private string _description;
        private string _type;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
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
                // Strings are compared by value, so assigning equal text in a new string instance
                // raises no event.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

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

        /// <summary>
        /// FilePath raises no notification. It is the key matched against video_source, so changing
        /// it redirects later updates to a different row or to none.
        /// </summary>
        public string FilePath { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
