// Stand-in for the vendor device host: the pictures its cameras take. A frame shows the camera's name and the
// time; recordings are raw MJPEG files (the frames' JPEGs one after the other, one frame per second), which the
// video engine plays back and takes thumbnails from.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace CameraHost
{
    internal static class Frames
    {
        public static readonly TimeSpan FrameLength = TimeSpan.FromSeconds(1);

        public static Bitmap Draw(string name, DateTime time, Size size)
        {
            Bitmap frame = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppRgb);
            using (Graphics g = Graphics.FromImage(frame))
            using (Font large = new Font(FontFamily.GenericSansSerif, Math.Max(8, size.Height / 10), GraphicsUnit.Pixel))
            using (Font small = new Font(FontFamily.GenericSansSerif, Math.Max(6, size.Height / 16), GraphicsUnit.Pixel))
            {
                g.Clear(Color.FromArgb(40, 52, 64));
                // A bar that crosses the picture once a minute, so that frames taken one after the other differ.
                float x = size.Width * (time.Second + time.Millisecond / 1000f) / 60f;
                g.FillRectangle(Brushes.SteelBlue, x, size.Height * 0.8f, size.Width / 20f, size.Height / 20f);
                g.DrawString(name, large, Brushes.White, size.Width / 16f, size.Height / 3f);
                g.DrawString(time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), small, Brushes.LightGray, size.Width / 16f, size.Height / 2f);
            }
            return frame;
        }

        public static byte[] Jpeg(Image image, int quality)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (EncoderParameters parameters = new EncoderParameters(1))
            using (MemoryStream stream = new MemoryStream())
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                image.Save(stream, codec, parameters);
                return stream.ToArray();
            }
        }

        public static byte[] Jpeg(string name, DateTime time, Size size, int quality)
        {
            using (Bitmap frame = Draw(name, time, size))
            {
                return Jpeg(frame, quality);
            }
        }

        public static Bitmap Decode(byte[] jpeg)
        {
            using (MemoryStream stream = new MemoryStream(jpeg))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// The JPEGs of a raw MJPEG file: each starts with the start-of-image marker FF D8 FF, which cannot occur
        /// inside a JPEG's coded data.
        /// </summary>
        public static List<byte[]> Split(byte[] mjpeg)
        {
            List<int> starts = new List<int>();
            for (int i = 0; i + 2 < mjpeg.Length; i++)
            {
                if (mjpeg[i] == 0xFF && mjpeg[i + 1] == 0xD8 && mjpeg[i + 2] == 0xFF)
                {
                    starts.Add(i);
                }
            }
            starts.Add(mjpeg.Length);
            List<byte[]> frames = new List<byte[]>();
            for (int i = 1; i < starts.Count; i++)
            {
                byte[] frame = new byte[starts[i] - starts[i - 1]];
                Array.Copy(mjpeg, starts[i - 1], frame, 0, frame.Length);
                frames.Add(frame);
            }
            return frames;
        }

        /// <summary>
        /// A packed DIB (BITMAPINFOHEADER, then 32-bit pixels from the top row down) in CoTaskMem memory, which the
        /// caller frees.
        /// </summary>
        public static IntPtr Dib(Bitmap image)
        {
            const int headerSize = 40;
            int stride = image.Width * 4;
            IntPtr dib = Marshal.AllocCoTaskMem(headerSize + stride * image.Height);
            Marshal.Copy(new byte[headerSize], 0, dib, headerSize);
            Marshal.WriteInt32(dib, 0, headerSize);
            Marshal.WriteInt32(dib, 4, image.Width);
            Marshal.WriteInt32(dib, 8, -image.Height);
            Marshal.WriteInt16(dib, 12, 1);
            Marshal.WriteInt16(dib, 14, 32);
            Marshal.WriteInt32(dib, 20, stride * image.Height);
            BitmapData bits = image.LockBits(new Rectangle(Point.Empty, image.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
            try
            {
                byte[] row = new byte[stride];
                for (int y = 0; y < image.Height; y++)
                {
                    Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), row, 0, stride);
                    Marshal.Copy(row, 0, new IntPtr(dib.ToInt64() + headerSize + (long)y * stride), stride);
                }
            }
            finally
            {
                image.UnlockBits(bits);
            }
            return dib;
        }
    }
}
