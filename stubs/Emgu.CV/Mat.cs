// Stand-in for Emgu.CV (the OpenCV wrapper), which no registry here serves: the members the
// program calls, doing their pixel work in managed code. Mat holds 8-bit pixels (BGR or gray)
// or, for network blobs and outputs, floats. ToBitmap stands for the Emgu.CV.Bitmap extension.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Emgu.CV
{
    public class Mat : IDisposable
    {
        internal int Rows { get; private set; }
        internal int Cols { get; private set; }
        internal int Channels { get; private set; }
        /// <summary>Allocated pinned (NewPixels), so DataPointer stays valid until Dispose.</summary>
        internal byte[] Pixels { get; private set; }
        internal float[] Floats { get; private set; }
        internal int[] Shape { get; private set; }

        public bool IsEmpty => Pixels == null && Floats == null;
        public int Width => Cols;
        public int Height => Rows;

        /// <summary>Bytes per row.</summary>
        public int Step => Cols * Channels;

        public IntPtr DataPointer => Pixels == null ? IntPtr.Zero : Marshal.UnsafeAddrOfPinnedArrayElement(Pixels, 0);

        internal static byte[] NewPixels(int length) => GC.AllocateArray<byte>(length, pinned: true);

        internal void SetPixels(int rows, int cols, int channels, byte[] pixels)
        {
            Rows = rows;
            Cols = cols;
            Channels = channels;
            Pixels = pixels;
            Floats = null;
            Shape = null;
        }

        internal void SetFloats(float[] values, int[] shape)
        {
            Pixels = null;
            Floats = values;
            Shape = shape;
        }

        public void CopyTo(float[] data)
        {
            Array.Copy(Floats, data, Math.Min(Floats.Length, data.Length));
        }

        public void Dispose()
        {
            Pixels = null;
            Floats = null;
        }
    }

    public static class BitmapExtension
    {
        /// <summary>A 24-bit bitmap of the pixels; a gray Mat gives equal B, G and R.</summary>
        public static Bitmap ToBitmap(this Mat mat)
        {
            var bitmap = new Bitmap(mat.Width, mat.Height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, mat.Width, mat.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[mat.Width * 3];
            for (int y = 0; y < mat.Height; y++)
            {
                for (int x = 0; x < mat.Width; x++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        row[x * 3 + c] = mat.Pixels[(y * mat.Width + x) * mat.Channels + (mat.Channels == 1 ? 0 : c)];
                    }
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
