using System.Drawing;
using System.Drawing.Drawing2D;
using LeftImage.Enums;

namespace LeftImage.Optimizers
{

	/// <summary>
	/// Scales an image to cover a fixed box and positions the overflow according to an anchor.
	/// </summary>
	public class Cropper
	{

		/// <summary>
		/// Crops an image to a set of cropbox height and widths, and
		/// anchors the fill to a set point.
		/// </summary>
		/// <param name="originalBitmap">The original bitmap to resize.</param>
		/// <param name="cropWidth">The width, in pixels, to resize the image to.</param>
		/// <param name="cropHeight">The height, in pixels, to resize the image to. If none is provided, 
		/// the original height is used.</param>
		/// <param name="cropAnchor">An anchor, either Top, Bottom, Left or Right, used to sway the 
		/// bias of the resize to a certain direction.</param>
		/// <returns>A new resized bitmap.</returns>
		public static Bitmap Crop(Bitmap originalBitmap, int? cropWidth, int? cropHeight, CropAnchorPosition? cropAnchor)
		{
			int originalWidth = originalBitmap.Width;
			int originalHeight = originalBitmap.Height;

			// A missing dimension keeps the original size along that axis.
			int newWidth = cropWidth.HasValue ? cropWidth.Value : originalWidth;
			int newHeight = cropHeight.HasValue ? cropHeight.Value : originalHeight;
			var anchor = cropAnchor.HasValue ? cropAnchor.Value : CropAnchorPosition.Center;

			int scaledWidth = 0;
			int scaledHeight = 0;

			int cropX = 0;
			int cropY = 0;

			float bitmapRatio = 0;
			float factorW = 0;
			float factorH = 0;

			factorW = (float)newWidth / (float)originalWidth;
			factorH = (float)newHeight / (float)originalHeight;

			// Uses the larger factor so the scaled image covers the whole box. The overflow then
			// sits on the axis with the smaller factor.
			if (factorH < factorW)
			{
				bitmapRatio = factorW;

				switch (anchor)
				{
					case CropAnchorPosition.Top:
						cropY = 0;
						break;
					case CropAnchorPosition.Bottom:
						// A negative offset pushes the top edge above the box, so the bottom of
						// the image stays visible. For example, 100x200 into 100x100: the ratio is
						// 1 and cropY=-100.
						cropY = (int)(newHeight - (originalHeight * bitmapRatio));
						break;
					default:
						// Center is the default for any anchor that does not apply to this axis,
						// including Left or Right here.
						cropY = (int)((newHeight - (originalHeight * bitmapRatio)) / 2);
						break;
				}
			}
			else
			{
				bitmapRatio = factorH;

				switch (anchor)
				{
					case CropAnchorPosition.Left:
						cropX = 0;
						break;
					case CropAnchorPosition.Right:
						cropX = (int)(newWidth - (originalWidth * bitmapRatio));
						break;
					default:
						cropX = (int)((newWidth - (originalWidth * bitmapRatio))/2);
						break;
				}
			}

			// New size.
			scaledWidth = (int)(originalWidth * bitmapRatio);
			// The scaled size of the source, which is at least the box size on both axes apart
			// from truncation.
			scaledHeight = (int)(originalHeight * bitmapRatio);

			Bitmap newBitmap;
			try
			{
				// New scaled bitmap.
				newBitmap = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				// Copies the source DPI so the output keeps the same physical size metadata. Only when
				// the source has one: libgdiplus reports 0 for bitmaps made in memory, which SetResolution rejects.
				if (originalBitmap.HorizontalResolution > 0 && originalBitmap.VerticalResolution > 0)
					newBitmap.SetResolution(originalBitmap.HorizontalResolution, originalBitmap.VerticalResolution);
				using (Graphics graphicsHandle = Graphics.FromImage(newBitmap))
				{
					graphicsHandle.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graphicsHandle.DrawImage(originalBitmap, new Rectangle(cropX, cropY, scaledWidth, scaledHeight),
						new Rectangle(0, 0, originalWidth, originalHeight), GraphicsUnit.Pixel);
				}
			}
			catch
			{
				throw;
			}
			// Return the new scaled image.
			return newBitmap;
		}
	}
}
