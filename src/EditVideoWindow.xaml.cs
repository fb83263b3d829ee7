using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TestConnectAI
{
    public partial class EditVideoWindow : Window
    {
        /// <summary>
        /// Same object the caller passed; Name, Description and ImageSource edits reach it directly
        /// through binding.
        /// </summary>
        public Video Video { get; private set; }

        public EditVideoWindow(Video video)
        {
            InitializeComponent();
            Video = video;
            DataContext = Video;

            // This dialog offers only two types, fewer than the audio editor, so a stored type
            // outside them has no entry to select.
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Мобилизация" });
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация" });
            VideoTypeComboBox.Text = Video.Type;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Type is the only field written back on Save; the rest already changed through
            // binding.
            Video.Type = VideoTypeComboBox.Text;
            this.DialogResult = true;
            this.Close();
        }
        
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ChangeIconButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg|All files (*.*)|*.*"
            };

            // Only an explicit OK (true, not null) replaces the icon path.
            if (openFileDialog.ShowDialog() == true)
            {
                Video.ImageSource = openFileDialog.FileName;
            }
        }
    }
}
