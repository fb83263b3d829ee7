using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TestConnectAI
{
    public partial class EditMusicWindow : Window
    {
        /// <summary>
        /// The same instance the caller passed in; the XAML binds Name and Description to it
        /// two-way, so those edits land on the caller's object as they are typed, before Save or
        /// Cancel. Closing without Save puts them and the icon back.
        /// </summary>
        public Music Music { get; private set; }
        private readonly string _name, _description, _imageSource;

        public EditMusicWindow(Music music)
        {
            InitializeComponent();
            Music = music;
            _name = music.Name;
            _description = music.Description;
            _imageSource = music.ImageSource;
            DataContext = Music;

            // Entries are plain ComboBoxItems with text content, so the selection is read and
            // written as text through ComboBox.Text.
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Бинауральные сеансы" });
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация – классическая музыка" });
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Мобилизация" });
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация" });
            
            // Selects the entry whose text equals the stored type; this has to come after the
            // items are added.
            VideoTypeComboBox.Text = Music.Type;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Type is not bound, so it is copied back here and only on Save; Cancel leaves Type
            // unchanged.
            Music.Type = VideoTypeComboBox.Text;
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

            // ShowDialog returns a nullable bool, so only an explicit confirmation counts; a
            // closed dialog keeps the old icon.
            if (openFileDialog.ShowDialog() == true)
            {
                // Stores the chosen file path; the bound Image shows it at once, and Cancel
                // reverts it.
                Music.ImageSource = openFileDialog.FileName;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (DialogResult != true)
            {
                Music.Name = _name;
                Music.Description = _description;
                Music.ImageSource = _imageSource;
            }
            base.OnClosed(e);
        }
    }
}
