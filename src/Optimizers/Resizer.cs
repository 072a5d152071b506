using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LeftImage.Optimizers
{
    /// <summary>
    /// Proportional shrink that never enlarges and keeps the aspect ratio.
    /// </summary>
    public class Resizer
    {
        /// <summary>
        /// Resizes a System.Drawing.Bitmap to the width and/or height specified.
        /// This will also resize proportionally in such a manner that neither the
        /// maxWidth or maxHeight passed are exceeded.
        /// </summary>
        /// <param name="originalBitmap">Image</param>
        /// <param name="maxWidth">The resized maximum width</param>
        /// <param name="maxHeight">The resized maximum height</param>
        /// <returns></returns>
        public static System.Drawing.Bitmap Resize(System.Drawing.Bitmap originalBitmap, int? maxWidth, int? maxHeight)
        {
            // A missing limit becomes 0, which disables resizing along that side.
            var maxH = (maxHeight.HasValue) ? maxHeight.Value : 0;
            var maxW = (maxWidth.HasValue) ? maxWidth.Value : 0;

            int width = (!originalBitmap.Size.IsEmpty) ? originalBitmap.Size.Width : maxW;
            int height = (!originalBitmap.Size.IsEmpty) ? originalBitmap.Size.Height : maxH;

            // Each overshoot is weighed by the other side's limit, so comparing them compares
            // width / maxW with height / maxH.
            long differenceWidth = (long)(width - maxW) * maxH;
            long differenceHeight = (long)(height - maxH) * maxW;

            // Breaks the tie when both sides exceed their limits in the same proportion, so the width
            // branch is taken.
            if (differenceWidth.Equals(differenceHeight))
            {
                differenceWidth += 1;
            }

            // Shrinks along the side that exceeds its limit in the larger proportion, so neither limit
            // is exceeded; with one limit null only the other side is considered.
            bool resizeForWidth = maxW > 0 && width > maxW && differenceWidth > -1 && (differenceWidth > differenceHeight || maxHeight == null);
            bool resizeForHeight = maxH > 0 && height > maxH && differenceHeight > -1 && (differenceHeight > differenceWidth || maxWidth == null);

            if (resizeForWidth || resizeForHeight)
            {
                if (resizeForWidth)
                {
                    // Example: 1000x500 with max width 400 gives ratio 2.5, so the result is
                    // 400x200.
                    decimal ratio = Math.Abs(width / (decimal)maxWidth.Value);
                    width = maxW;
                    height = (int)Math.Round((decimal)height / ratio);
                }
                else
                {
                    decimal ratio = Math.Abs(height / (decimal)maxHeight.Value);
                    height = maxH;
                    width = (int)Math.Round((decimal)width / ratio);
                }

            }

            // This constructor already scales the image; the draw below repaints it with bicubic
            // quality.
            var resizedImg = new System.Drawing.Bitmap(originalBitmap, width, height);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(resizedImg);

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            graphics.DrawImage(originalBitmap, 0, 0, width, height);
            graphics.Dispose();

            return resizedImg;
        }
    }
}
