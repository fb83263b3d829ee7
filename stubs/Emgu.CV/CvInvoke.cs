// Stand-in for Emgu.CV's CvInvoke (colour conversion, resizing, drawing): real pixel work in
// managed code on the 8-bit Mats of Mat.cs. Source and destination may be the same Mat.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        /// <summary>Bgr2Gray: Y = 0.299 R + 0.587 G + 0.114 B.</summary>
        public static void CvtColor(Mat src, Mat dst, ColorConversion code)
        {
            byte[] gray = Mat.NewPixels(src.Rows * src.Cols);
            for (int i = 0; i < gray.Length; i++)
            {
                int b = src.Pixels[i * 3], g = src.Pixels[i * 3 + 1], r = src.Pixels[i * 3 + 2];
                gray[i] = (byte)Math.Round(0.114 * b + 0.587 * g + 0.299 * r);
            }
            dst.SetPixels(src.Rows, src.Cols, 1, gray);
        }

        /// <summary>Bilinear resizing, pixel centres mapped as OpenCV's INTER_LINEAR does.</summary>
        public static void Resize(Mat src, Mat dst, Size dsize)
        {
            int channels = src.Channels;
            byte[] pixels = Mat.NewPixels(dsize.Width * dsize.Height * channels);
            double scaleX = (double)src.Cols / dsize.Width, scaleY = (double)src.Rows / dsize.Height;
            for (int y = 0; y < dsize.Height; y++)
            {
                double sy = Math.Clamp((y + 0.5) * scaleY - 0.5, 0, src.Rows - 1);
                int y0 = (int)sy, y1 = Math.Min(y0 + 1, src.Rows - 1);
                double fy = sy - y0;
                for (int x = 0; x < dsize.Width; x++)
                {
                    double sx = Math.Clamp((x + 0.5) * scaleX - 0.5, 0, src.Cols - 1);
                    int x0 = (int)sx, x1 = Math.Min(x0 + 1, src.Cols - 1);
                    double fx = sx - x0;
                    for (int c = 0; c < channels; c++)
                    {
                        double top = src.Pixels[(y0 * src.Cols + x0) * channels + c] * (1 - fx) + src.Pixels[(y0 * src.Cols + x1) * channels + c] * fx;
                        double bottom = src.Pixels[(y1 * src.Cols + x0) * channels + c] * (1 - fx) + src.Pixels[(y1 * src.Cols + x1) * channels + c] * fx;
                        pixels[(y * dsize.Width + x) * channels + c] = (byte)Math.Round(top * (1 - fy) + bottom * fy);
                    }
                }
            }
            dst.SetPixels(dsize.Height, dsize.Width, channels, pixels);
        }

        /// <summary>
        /// Draws the rectangle's outline, thickness pixels wide inside its edges; a negative
        /// thickness fills it. Colour components are taken in channel order (B, G, R).
        /// </summary>
        public static void Rectangle(Mat img, Rectangle rect, MCvScalar color, int thickness = 1)
        {
            double[] components = { color.V0, color.V1, color.V2 };
            Rectangle area = System.Drawing.Rectangle.Intersect(rect, new Rectangle(0, 0, img.Cols, img.Rows));
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    bool onEdge = x - rect.Left < thickness || rect.Right - 1 - x < thickness
                        || y - rect.Top < thickness || rect.Bottom - 1 - y < thickness;
                    if (thickness < 0 || onEdge)
                    {
                        for (int c = 0; c < img.Channels; c++)
                        {
                            img.Pixels[(y * img.Cols + x) * img.Channels + c] = (byte)Math.Clamp(Math.Round(components[c]), 0, 255);
                        }
                    }
                }
            }
        }
    }
}

namespace Emgu.CV.CvEnum
{
    public enum ColorConversion
    {
        Bgr2Gray = 6
    }
}

namespace Emgu.CV.Structure
{
    /// <summary>A colour as (blue, green, red).</summary>
    public struct MCvScalar
    {
        public double V0;
        public double V1;
        public double V2;

        public MCvScalar(double v0, double v1, double v2)
        {
            V0 = v0;
            V1 = v1;
            V2 = v2;
        }
    }
}
