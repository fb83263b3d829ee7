/*
 * Lets the user edit a Video in a dialog. Binding changes the passed object as the user types,
 * while the type combo box is applied only on Save. Any close without Save restores name,
 * description and image from a snapshot taken at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TestConnectAI
{
    public partial class EditVideoWindow : Window
    {
        /// <summary>
        /// Same object the caller passed; Name, Description and ImageSource edits reach it directly
        /// through binding, and closing without Save puts them back.
        /// </summary>
        public Video Video { get; private set; }
        /// <summary>
        /// Values of the three bound properties before any edit, which OnClosed uses to roll edits
        /// back.
        /// </summary>
        private readonly string _name, _description, _imageSource;

        public EditVideoWindow(Video video)
        {
            InitializeComponent();
            Video = video;
            _name = video.Name;
            _description = video.Description;
            _imageSource = video.ImageSource;
            DataContext = Video;

            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Мобилизация" });
            VideoTypeComboBox.Items.Add(new ComboBoxItem { Content = "Релаксация" });
            // Set after the items are added so the stored type can select its matching entry.
            VideoTypeComboBox.Text = Video.Type;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Type is not bound, so it changes only here and never needs reverting.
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

            if (openFileDialog.ShowDialog() == true)
            {
                Video.ImageSource = openFileDialog.FileName;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Anything but an explicit true rolls the bound edits back: Cancel's false, or a close
            // that never set the result.
            if (DialogResult != true)
            {
                Video.Name = _name;
                Video.Description = _description;
                Video.ImageSource = _imageSource;
            }
            base.OnClosed(e);
        }
    }
}
