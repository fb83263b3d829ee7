/*
 * Shows live video from the first camera that opens, trying indices 0 through 5. A DispatcherTimer
 * on the UI thread polls the capture every 30 ms and turns each frame into a BitmapSource for the
 * image control. Closing the window stops the timer and disposes the capture.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;

namespace TestConnectAI
{
    public partial class CamTest : Window
    {
        private VideoCapture _capture;
        private DispatcherTimer _timer;

        public CamTest()
        {
            InitializeComponent();
            OpenFirstCamera();
            // Closing the window stops the ticks and lets the camera go.
            Closed += (s, e) => { _timer?.Stop(); _capture?.Dispose(); };
        }
        private void OpenFirstCamera()
        {
            int cameraIndex = 0;
            // With every camera failing, the trace goes StartCamera(0) fails and 0<5, ...
            // StartCamera(5) fails and 5<5 stops the loop. That is six attempts, each showing its
            // own message box.
            while (!StartCamera(cameraIndex) && cameraIndex < 5)
            {
                cameraIndex++;
            }
        }


        private bool StartCamera(int cameraIndex)
        {
            // Each attempt replaces _capture; the object from a failed index is released first.
            _capture = new VideoCapture(cameraIndex);
            try
            {
                if (_capture.IsOpened)
                {
                    MessageBox.Show("Камера успешно инициализирована. Num:" + cameraIndex);
                    _timer = new DispatcherTimer();
                    // 30 ms gives about 33 ticks per second, each handled on the UI thread.
                    _timer.Interval = TimeSpan.FromMilliseconds(30);
                    _timer.Tick += ProcessFrame;
                    _timer.Start();
                }
                else
                {
                    MessageBox.Show("Не удалось открыть камеру. Num:" + cameraIndex);
                    _capture.Dispose();
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при инициализации камеры: " + ex.Message + " \n Num:" + cameraIndex);
                return false;
            }
            return true;
            
        }

        private void ProcessFrame(object sender, EventArgs e)
        {

            // A capture whose native handle is zero is skipped instead of queried.
            if (_capture != null && _capture.Ptr != IntPtr.Zero)
            {
                // BitmapSource.Create copies the pixels, so disposing the frame right after the
                // assignment leaves the displayed image intact.
                using (var frame = _capture.QueryFrame())
                {
                    if (frame != null)
                    {
                        cameraImage.Source = ToBitmapSource(frame);
                    }
                }
            }
        }

        private BitmapSource ToBitmapSource(Mat image)
        {
            // Assumes 8-bit, three-channel BGR data. The buffer size is Step times Height. For
            // example, 640x480 with a step of 1920 gives 921600 bytes.
            return BitmapSource.Create(
                image.Width, image.Height,
                96, 96,
                System.Windows.Media.PixelFormats.Bgr24,
                null,
                image.DataPointer,
                image.Step * image.Height,
                image.Step);
        }
    }
}
