// Stand-in for Emgu.CV's VideoCapture and CascadeClassifier. The camera is a device: this one
// opens at any index and draws its own 640x480 BGR frames, a gray picture with a light band that
// moves down a little every frame. A Haar face detector would outgrow its one caller: this
// CascadeClassifier reads no cascade file and finds no face.
using System;
using System.Drawing;
using System.Threading;

namespace Emgu.CV
{
    public class VideoCapture : IDisposable
    {
        private const int FrameWidth = 640, FrameHeight = 480, BandHeight = 60;
        private int _frameNumber;
        private volatile bool _grabbing;

        public VideoCapture(int camIndex)
        {
            Ptr = new IntPtr(camIndex + 1);
        }

        /// <summary>Non-zero until Dispose.</summary>
        public IntPtr Ptr { get; private set; }

        public bool IsOpened => Ptr != IntPtr.Zero;

        /// <summary>Raised from a background thread about 30 times a second between Start and Stop.</summary>
        public event EventHandler ImageGrabbed;

        public void Start()
        {
            _grabbing = true;
            new Thread(() =>
            {
                while (_grabbing)
                {
                    Interlocked.Increment(ref _frameNumber);
                    ImageGrabbed?.Invoke(this, EventArgs.Empty);
                    Thread.Sleep(33);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _grabbing = false;
        }

        /// <summary>Fills image with the current frame.</summary>
        public bool Retrieve(Mat image)
        {
            DrawFrame(image, _frameNumber);
            return true;
        }

        public Mat QueryFrame()
        {
            var frame = new Mat();
            DrawFrame(frame, Interlocked.Increment(ref _frameNumber));
            return frame;
        }

        public void Dispose()
        {
            Stop();
            Ptr = IntPtr.Zero;
        }

        private static void DrawFrame(Mat image, int frameNumber)
        {
            byte[] pixels = Mat.NewPixels(FrameWidth * FrameHeight * 3);
            int bandTop = frameNumber * 4 % FrameHeight;
            for (int y = 0; y < FrameHeight; y++)
            {
                byte shade = (byte)((y - bandTop + FrameHeight) % FrameHeight < BandHeight ? 220 : 90);
                Array.Fill(pixels, shade, y * FrameWidth * 3, FrameWidth * 3);
            }
            image.SetPixels(FrameHeight, FrameWidth, 3, pixels);
        }
    }

    public class CascadeClassifier
    {
        public CascadeClassifier(string fileName)
        {
        }

        public Rectangle[] DetectMultiScale(Mat image, double scaleFactor, int minNeighbors, Size minSize)
        {
            return Array.Empty<Rectangle>();
        }
    }
}
