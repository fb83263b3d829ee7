/*
 * A window that displays frames given to UpdateFrame, converting each OpenCV Mat through
 * BitmapSourceConvert. Pressing Escape or F8 resets ChartConnectAI.showCapture and closes the
 * window.
 */
using Emgu.CV;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace TestConnectAI
{
    /// <summary>
    /// Логика взаимодействия для CameraCapture.xaml
    /// </summary>
    public partial class CameraCapture : Window
    {
        public CameraCapture()
        {
            InitializeComponent();
        }

        // Свойство для установки текущего кадра
        public ImageSource CameraFrame
        {
            // The property reads and writes the image control directly, so it must be used on the
            // UI thread.
            get => CameraImage.Source;
            set => CameraImage.Source = value;
        }

        public void UpdateFrame(Mat frame)
        {
            // Конвертация Mat (OpenCV) в ImageSource
            CameraFrame = BitmapSourceConvert.ToBitmapSource(frame);
        }

        private void StartCapture()
        {
            // The loop runs on a thread-pool thread and passes each frame to the UI thread.
            // Dispatcher.Invoke blocks until that update finishes.
            Task.Run(async () =>
            {
                while (true)
                {
                    // Захват кадра с камеры
                    Mat frame = GetFrameFromCamera();

                    // Обновление кадра в UI
                    Dispatcher.Invoke(() => UpdateFrame(frame));
                }
            });
        }

        private Mat GetFrameFromCamera()
        {
            return new Mat();
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.F8)
            {
                // The flag is cleared before Close so that it is already false when the window
                // shuts.
                ChartConnectAI.showCapture = false;
                Close();
            }
        }
    }
}
