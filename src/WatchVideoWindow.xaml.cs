/*
 * Full-window player for a single local video file. The caller invokes PlayVideo with an absolute
 * path after construction. Escape closes the window, and closing stops playback and releases the
 * media source.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TestConnectAI
{
    /// <summary>
    /// Логика взаимодействия для WatchVideoWindow.xaml
    /// </summary>
    public partial class WatchVideoWindow : Window
    {
        public WatchVideoWindow()
        {
            InitializeComponent();
            this.Closed += WatchVideoWindow_Closed;
        }
        /// <summary>
        /// Stop, Close and clearing Source release the file the MediaElement was playing. A full
        /// garbage collection is then forced.
        /// </summary>
        private void WatchVideoWindow_Closed(object sender, EventArgs e)
        {
            if (mediaElement != null)
            {
                mediaElement.Stop();  // Остановка воспроизведения видео
                mediaElement.Close(); // Закрытие видео
                mediaElement.Source = null; // Снятие ссылки на видеофайл

            }
            GC.Collect();
        }

        public void PlayVideo(string videoPath)
        {
            // An empty path or a missing file shows an error and leaves the player empty. new Uri
            // accepts absolute paths such as the stored video sources; a relative path would throw
            // here.
            if (!string.IsNullOrEmpty(videoPath) && System.IO.File.Exists(videoPath))
            {
                mediaElement.Source = new Uri(videoPath);  // Установка источника видео
                mediaElement.Play();  // Включение видео
            }
            else
            {
                MessageBox.Show("Не удалось загрузить видео. Проверьте путь к файлу.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
