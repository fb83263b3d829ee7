/*
 * Defines the data shapes for the four health scales. HealthRecord is a flat record with an id, a
 * user id, a date held as text and four integer scale scores. ScaleItem is one selectable scale
 * value for data binding. Only IsSelected raises PropertyChanged, and only when its value actually
 * changes. Value, SelectCommand and ScaleCollection are plain properties, so assigning them does
 * not refresh bound controls.
 */
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace TestConnectAI
{
    public class HealthRecord
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string DateAt { get; set; }
        public int ScaleSatisfaction { get; set; }
        public int ScaleMood { get; set; }
        public int ScaleWellbeing { get; set; }
        public int ScaleProductivity { get; set; }
    }

    public class ScaleItem : INotifyPropertyChanged
    {
        public int Value { get; set; }

        private bool _isSelected;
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

        public ICommand SelectCommand { get; set; }
        public ObservableCollection<ScaleItem> ScaleCollection { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
