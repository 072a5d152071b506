using System;
using System.Collections.Generic;
using System.Drawing;

namespace LeftImage.Optimizers
{
    /// <summary>
    /// Rotates a bitmap onto a canvas just large enough to hold the rotated bounds.
    /// </summary>
    public class Rotater
    {
        /// <summary>
        /// Rotates the image to the specified angle, but does not resize to retain transparency
        /// that may exist in the original image.
        /// </summary>
        /// <param name="originalBitmap">The original bitmap to rotate.</param>
        /// <param name="angleValue">The angle, in degrees, to rotate the image.</param>
        /// <param name="backgroundColor">The color of the background in the transparent areas of the produced image.</param>
        /// <returns>A new bitmap of the rotated image.</returns>
        public static Bitmap Rotate(Bitmap originalBitmap, float? angleValue, Color? backgroundColor)
        {
            System.Drawing.Bitmap image = originalBitmap;

            // A null angle gives a 0° rotation, which still returns a new copy of the bitmap.
            float angle = angleValue.HasValue ? angleValue.Value : 0;
            System.Drawing.Color backgroundcolor = backgroundColor.HasValue ? backgroundColor.Value : Color.Transparent;

            if (image == null)
            throw new ArgumentNullException("image");

            var originalWidth = (double)image.Width;
            var originalHeight = (double)image.Height;

            var radians = angle * Math.PI / 180;

            // Moves any angle into [0, 2π).
            var radiansAbs = radians;
            while (radiansAbs < 0) radiansAbs += 2 * Math.PI;
            while (radiansAbs >= 2 * Math.PI) radiansAbs -= 2 * Math.PI;

            // spanA–spanD are the projections of the edges onto the axes. For example, 100x50 at
            // 30°: spanA=86.6, spanB=50, spanC=43.3, spanD=25, giving a 112x94 canvas.
            double spanA, spanB, spanC, spanD;
            // In the first and third quadrants, width pairs with cos and height with sin; in the
            // other two, the roles swap.
            if (radiansAbs >= 0 && radiansAbs < Math.PI / 2 ||
            radiansAbs >= Math.PI && radiansAbs < Math.PI * 3 / 2)
            {
                spanA = Math.Abs(Math.Cos(radiansAbs)) * originalWidth;
                spanB = Math.Abs(Math.Sin(radiansAbs)) * originalWidth;
                spanC = Math.Abs(Math.Cos(radiansAbs)) * originalHeight;
                spanD = Math.Abs(Math.Sin(radiansAbs)) * originalHeight;
            }
            else
            {
                spanA = Math.Abs(Math.Sin(radiansAbs)) * originalHeight;
                spanB = Math.Abs(Math.Cos(radiansAbs)) * originalHeight;
                spanC = Math.Abs(Math.Sin(radiansAbs)) * originalWidth;
                spanD = Math.Abs(Math.Cos(radiansAbs)) * originalWidth;
            }

            // Rounding the sums to a few decimals drops the floating-point residue of right angles
            // (cos 90° is about 6e-17, not 0), which would otherwise add a pixel when rounded up.
            double resultWidth = Math.Round(spanA + spanD, 6);
            double resultHeight = Math.Round(spanC + spanB, 6);

            // Rounding up keeps the whole rotated image inside the canvas; the extra fraction is
            // filled with the background.
            int resultBitmapWidth = (int)Math.Ceiling(resultWidth);
            int resultBitmapHeight = (int)Math.Ceiling(resultHeight);

            var result = new System.Drawing.Bitmap(resultBitmapWidth, resultBitmapHeight);
            using (var graphics = System.Drawing.Graphics.FromImage(result))
            {
                graphics.Clear(backgroundcolor);

                // DrawImage with three points maps the source's top-left, top-right and
                // bottom-left corners. The order chosen for each quadrant sets the direction of
                // rotation.
                if (radiansAbs >= 0 && radiansAbs < Math.PI / 2)
                {
                    graphics.DrawImage(image, new Point[] { new Point((int)spanD, 0),
                            new Point(resultBitmapWidth, (int)spanB),
                            new Point(0, (int)spanC)});
                }
                else if (radiansAbs >= Math.PI / 2 && radiansAbs < Math.PI)
                {
                    graphics.DrawImage(image, new Point[] { new Point(resultBitmapWidth, (int)spanB),
                            new Point((int)spanA, resultBitmapHeight),
                            new Point((int)spanD, 0)});
                }
                else if (radiansAbs >= Math.PI && radiansAbs < 3 * Math.PI / 2)
                {
                    graphics.DrawImage(image, new Point[] { new Point((int)spanA, resultBitmapHeight),
                            new Point(0, (int)spanC),
                            new Point(resultBitmapWidth, (int)spanB)});
                }
                else
                {
                    graphics.DrawImage(image, new Point[] { new Point(0, (int)spanC),
                            new Point((int)spanD, 0),
                            new Point((int)spanA, resultBitmapHeight)});
                }
            }
            return result;
        }
    }
}
