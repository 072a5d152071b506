using System;
using System.Drawing;
using System.IO;

namespace LeftImage.Tests
{
    /// <summary>
    /// Makes the images the tests work on, and a folder of their own for what they save.
    /// </summary>
    static class Pictures
    {
        /// <summary>
        /// A bitmap in two colours: the first half (top, or left when wide) red, the rest blue.
        /// </summary>
        public static Bitmap Halves(int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Blue);
                var half = width > height ? new Rectangle(0, 0, width / 2, height) : new Rectangle(0, 0, width, height / 2);
                graphics.FillRectangle(Brushes.Red, half);
            }
            return bitmap;
        }

        public static byte[] Png(int width, int height)
        {
            using (var bitmap = Halves(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public static bool IsRed(Color color)
        {
            return color.R > 200 && color.B < 50;
        }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "leftimage-" + Guid.NewGuid().ToString("N"));
        }
    }
}
