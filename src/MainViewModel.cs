/*
 * Holds four ten-point rating scales for binding. Each scale is a collection of items valued 1 to
 * 10 with one item selected at a time. Selection goes through each item's command, which clears
 * the other items through the collection reference each item carries.
 */
using System.Collections.ObjectModel;
using System.Windows;
using InTheHand.Bluetooth;

namespace TestConnectAI
{
    public class MainViewModel
    {
        public ObservableCollection<ScaleItem> HealthSatisfactionScale { get; set; }
        public ObservableCollection<ScaleItem> MoodScale { get; set; }
        public ObservableCollection<ScaleItem> WellbeingScale { get; set; }
        public ObservableCollection<ScaleItem> ProductivityScale { get; set; }

        public MainViewModel()
        {
            HealthSatisfactionScale = CreateScale();
            MoodScale = CreateScale();
            WellbeingScale = CreateScale();
            ProductivityScale = CreateScale();
        }

        private ObservableCollection<ScaleItem> CreateScale()
        {
            var scaleCollection = new ObservableCollection<ScaleItem>();
            for (int i = 1; i <= 10; i++)
            {
                // Each item gets its own command instance, and all of them call SelectScaleItem.
                var scaleItem = new ScaleItem
                {
                    Value = i,
                    IsSelected = i == 1, // Set initial selection for 1
                    SelectCommand = new RelayCommand(SelectScaleItem)
                };
                // This back-reference lets SelectScaleItem reach the other items from the clicked
                // item alone.
                scaleItem.ScaleCollection = scaleCollection;
                scaleCollection.Add(scaleItem);
            }
            return scaleCollection;
        }

        private void SelectScaleItem(object parameter)
        {
            // Acts only on a ScaleItem parameter whose collection is set; any other parameter is
            // ignored.
            if (parameter is ScaleItem scaleItem && scaleItem.ScaleCollection != null)
            {
                foreach (var item in scaleItem.ScaleCollection)
                {
                    // Reference comparison leaves only the clicked item selected. For example,
                    // picking 7 deselects 1 to 6 and 8 to 10.
                    item.IsSelected = (item == scaleItem);
                }
            }
        }

        /// <summary>
        /// Resets all four scales so that value 1 is selected.
        /// </summary>
        public void LoadData(int userId)
        {
            SetSelectedScaleValue(HealthSatisfactionScale, 1);
            SetSelectedScaleValue(MoodScale, 1);
            SetSelectedScaleValue(WellbeingScale, 1);
            SetSelectedScaleValue(ProductivityScale, 1);
        }

        private void SetSelectedScaleValue(ObservableCollection<ScaleItem> scaleCollection, int value)
        {
            foreach (var item in scaleCollection)
            {
                // A value outside 1 to 10 would leave every item unselected.
                item.IsSelected = (item.Value == value);
            }
        }
    }
}
