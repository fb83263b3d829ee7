/*
 * Draws detected frontal faces onto an Emgu CV frame and converts it to a WPF BitmapSource. One
 * static cascade classifier finds faces on a grayscale copy, boxes are drawn on the caller's Mat
 * (which is changed in place), and the frame then passes through a GDI bitmap handle into WPF.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using MessageBox = System.Windows.MessageBox;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace TestConnectAI
{
    public static class BitmapSourceConvert
    {
        private static CascadeClassifier faceCascade = new CascadeClassifier("haarcascade_frontalface_default.xml");

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource ToBitmapSource(Mat mat)
        {
            try
            {
                using (Mat bgrMat = new Mat())
                {
                    CvInvoke.CvtColor(mat, bgrMat, ColorConversion.Bgr2Gray);
                    // Scale step 1.1 grows the search window 10% per pass, and at least 10
                    // overlapping hits are needed per face.
                    var faces = faceCascade.DetectMultiScale(bgrMat, 1.1, 10, System.Drawing.Size.Empty);
                    foreach (var face in faces)
                    {
                        // Boxes go on the original colour mat; 255,0,0 in BGR order is blue.
                        CvInvoke.Rectangle(mat, face, new MCvScalar(255, 0, 0), 2);
                    }
                }
                using (Bitmap bitmap = mat.ToBitmap())
                {
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                    // The GDI handle is freed here once WPF has built its own image from it.
                    DeleteObject(hBitmap);
                    return source;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка конвертации изображения: {ex.Message}\n{ex.StackTrace}", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                // Rethrowing keeps the stack, so callers still see the failure.
                throw;
            }
        }

    }
}
