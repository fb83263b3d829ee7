/*
 * Modal picker for a video category. The caller chooses between a short list of two types and a
 * full list of four. After the dialog returns true, the caller reads SelectedVideoType, which
 * holds the chosen item's text.
 */
using System.Windows;
using System.Windows.Controls;

namespace TestConnectAI
{
    public partial class VideoTypeSelectionWindow : Window
    {
        public string SelectedVideoType { get; private set; }
        public VideoTypeSelectionWindow(bool limitedOptions)
        {
            InitializeComponent();
            InitializeVideoTypeComboBox(limitedOptions);
        }

        private void InitializeVideoTypeComboBox(bool limitedOptions)
        {
            // Items are added in code, so SelectedVideoType is always one of these exact strings,
            // and stored types must use the same wording to match.
            if (limitedOptions)
            {
                VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Мобилизация" });
                VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация" });
            }
            else
            {
                VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Бинауральные сеансы" });
                VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация – классическая музыка" });
                VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Мобилизация" });
                VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация" });
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the dialog stays open and shows a warning. Setting
            // DialogResult closes a window shown with ShowDialog and returns true to its caller.
            if (VideoTypeComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                SelectedVideoType = selectedItem.Content.ToString();
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("Пожалуйста, выберите тип видео.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
