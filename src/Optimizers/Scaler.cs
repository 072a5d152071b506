using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace LeftImage.Optimizers
{
    public class Scaler
    {
        /// <summary>
        /// Scales a System.Drawing.Bitmap to a given percent
        /// </summary>
        /// <param name="originalBitmap">Image</param>
        /// <param name="percent">Scaled percentage</param>
        /// <returns></returns>
        public static System.Drawing.Bitmap Scale(System.Drawing.Bitmap originalBitmap, int? percent)
        {
            //Convert percentage coming in as an integer to a decimal
            var iPercent = percent.HasValue ? percent.Value : 0;
            // Example: 50 gives 0.5; a null percent gives 0, which yields a zero-sized bitmap and
            // makes the constructor throw.
            float decPercent = iPercent / 100f;

            int sourceWidth = originalBitmap.Width;
            int sourceHeight = originalBitmap.Height;
            int sourceX = 0;
            int sourceY = 0;

            //destination x and y and new zoomed pciture size
            int destX = 0;
            int destY = 0;
            // Truncates, so a 101 pixel width at 50% becomes 50.
            int destWidth = (int)(sourceWidth * decPercent);
            int destHeight = (int)(sourceHeight * decPercent);

            //Create bitmap to work with
            System.Drawing.Bitmap resizedbitmap = new System.Drawing.Bitmap(destWidth, destHeight, PixelFormat.Format24bppRgb);
            // Keeps the source DPI so the physical print size scales with the pixel size. Only when
            // the source has one: libgdiplus reports 0 for bitmaps made in memory, which SetResolution rejects.
            if (originalBitmap.HorizontalResolution > 0 && originalBitmap.VerticalResolution > 0)
                resizedbitmap.SetResolution(originalBitmap.HorizontalResolution, originalBitmap.VerticalResolution);

            //Now add the graphics
            System.Drawing.Graphics grPhoto = System.Drawing.Graphics.FromImage(resizedbitmap);
            grPhoto.InterpolationMode = InterpolationMode.HighQualityBicubic;

            //Draw the image
            grPhoto.DrawImage(originalBitmap,
                new Rectangle(destX, destY, destWidth, destHeight),
                new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();

            return resizedbitmap;
        }
    }
}
