using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using LeftImage.Enums;
using LeftImage.Optimizers;
using LeftImage.Extensions;

namespace LeftImage
{
	/// <summary>
	/// Holds an original bitmap and an optimized working copy. Effects either chain on the copy or
	/// start again from the original.
	/// </summary>
	public abstract class ImageBase : IImageBase
	{
		/// <summary>
		/// While this is true, each effect reads the previous effect's result. Every effect method
		/// sets it, so the effects chain until Save clears it.
		/// </summary>
		private bool chainEffects;

		#region Properties

		public Bitmap OriginalBitmap { get; set; }
		public Bitmap OptimizedBitmap { get; set; }
		public string Path { get; set; }
		public string FileName { get; set; }
		public PathInfo FinalPathInfo { get; set; }
		public int Width { get { return OriginalBitmap.Width; } }
		public int Height { get { return OriginalBitmap.Height; } }
		public List<ImageInfo> SavedImages { get; set; }
		#endregion

		#region Constructors / Destructors
		/// <summary>
		/// Base constructor of Image object.
		/// </summary>
		public ImageBase()
		{
			Path = "";
			SavedImages = new List<ImageInfo>();
		}

		public ImageBase(Image image)
			: this()
		{
			// Check file type before continue
			if (!Helpers.IsSupportedFormat(image, FormatSupport.AnyImage))
			{
				throw new NotSupportedException("The image type is not supported by this library.");
			}

			// Copies the image, so the caller's Image (and any stream behind it) can be disposed
			// afterwards.
			this.OriginalBitmap = new Bitmap(image);
		}

		#endregion

		#region Methods

		#region Dynamic

		public IImageBase Process(ImageInfo info)
		{
			chainEffects = true;

			// Effects always run in the order Scale, Resize, Crop, Rotate, whatever order the info
			// values were set in.
			if (info.DoScale) { this.Scale(info.ScalePercent); }
			if (info.DoResize) { this.Resize(info.MaxResizeWidth, info.MaxResizeHeight); }
			if (info.DoCrop) { this.Crop(info.CropWidth, info.CropHeight, info.CropAnchor); }
			if (info.DoRotate) { this.Rotate(info.RotateAngle, info.RotateBackgrondColor); }

			chainEffects = false;

			return this;
		}

		public PathInfo ProcessAndSave(ImageInfo info)
		{
			string path = (info.Path == null) ? Path : info.Path;
			string filename = (info.FileName == null) ? FileName : info.FileName;
			var finalPath = this.Process(info).Save(path, filename);

			// Reset bitmap
			this.OptimizedBitmap = null;
			
			return finalPath;
		}

		/// <summary>
		/// Without a save between them, each info's effects stack on the previous results.
		/// </summary>
		public IImageBase ProcessMultiple(IEnumerable<ImageInfo> infoForMultiplePaths)
		{
			foreach (var info in infoForMultiplePaths)
			{
				this.Process(info);
			}

			return this;
		}

		public void ProcessAndSaveMultiple(IEnumerable<ImageInfo> infoForMultiplePaths)
		{
			foreach (var info in infoForMultiplePaths)
			{
				this.ProcessAndSave(info);
			}
		}

		#endregion

		#region Save

		public abstract PathInfo Save(string path, string filename);

		/// <summary>
		/// Saves the Image to the current path (Path) and name (FileName) 
		/// defined at the time of the object construction.
		/// </summary>
		public PathInfo Save()
		{
			return Save(Path, FileName);
		}

		/// <summary>
		/// Saves the Image to the current name (FileName) defined at the time
		/// of the object construction. This overload allows you to specify a new path.
		/// </summary>
		/// <param name="path">Path to save image in.</param>
		public PathInfo Save(string path)
		{
			return Save(path, FileName);
		}

		/// <summary>
		/// The working bitmap is disposed after saving, so the next effect or save starts from
		/// OriginalBitmap.
		/// </summary>
		public PathInfo Save(string path, string filename, bool isLocalFile)
		{

			if (string.IsNullOrEmpty(filename))
			{
				filename = FileName;
			}

			PathInfo pathInfo = new PathInfo(path, filename, isLocalFile);
			FinalPathInfo = pathInfo;

			// If no optimization was performed, clone the original bitmap.
			if (OptimizedBitmap == null)
			{
				// Saving with no effects writes a copy, so disposing it later leaves
				// OriginalBitmap intact.
				OptimizedBitmap = (Bitmap)OriginalBitmap.Clone();
			}

			// The format comes only from the file extension. Anything that is not .gif, .png or
			// .bmp is written as JPEG.
			ImageFormat format = ImageFormat.Jpeg;
			if (System.IO.Path.GetExtension(pathInfo.AbsolutePath).ToLower().Equals(".gif")) { format = ImageFormat.Gif; }
			if (System.IO.Path.GetExtension(pathInfo.AbsolutePath).ToLower().Equals(".png")) { format = ImageFormat.Png; }
			if (System.IO.Path.GetExtension(pathInfo.AbsolutePath).ToLower().Equals(".bmp")) { format = ImageFormat.Bmp; }

			string directory = System.IO.Path.GetDirectoryName(pathInfo.AbsolutePath);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory)) { Directory.CreateDirectory(directory); }
			this.OptimizedBitmap.Save(pathInfo.AbsolutePath, format);
			this.FinalPathInfo = pathInfo;
			this.SavedImages.Add(new ImageInfo() { Path = this.FinalPathInfo.Path, FileName = this.FinalPathInfo.FileName });
			this.OptimizedBitmap.Dispose();
			this.OptimizedBitmap = null;
			this.chainEffects = false;

			return pathInfo;
		}

		#endregion

		#region Delete

		/// <summary>
		/// Deletes the current image (defined by the Path and FileName
		/// properties of this object) from the filesystem.
		/// </summary>
		public void Delete()
		{
			ImageBase.Delete(Path, FileName);
		}

		/// <summary>
		/// Deletes the specified image from the filesystem.
		/// </summary>
		/// <param name="info">The path and filename of the file to delete.</param>
		public static void Delete(ImageInfo info)
		{
			ImageBase.Delete(info.Path, info.FileName);
		}

		/// <summary>
		/// Deletes the specified images from the filesystem.
		/// </summary>
		/// <param name="info">The paths and filenames of the files to delete.</param>
		public static void Delete(IEnumerable<ImageInfo> info)
		{
			foreach (var file in info)
			{
				ImageBase.Delete(file);
			}
		}

		/// <summary>
		/// Deletes the specified image from the filesystem.
		/// </summary>
		/// <param name="path">The path of the file to delete.</param>
		/// <param name="filename">The filename of the file to delete.</param>
		public static void Delete(string path, string filename)
		{
			// A null path is allowed and resolves the filename relative to the current request.
			if (filename == null)
				throw new ArgumentNullException("filename");

			ImageBase.Delete(ImageBase.GetPath(path, filename));
		}

		/// <summary>
		/// Deletes the specified image from the file system. This overload requires a full path
		/// including the file name to the image to be specified.
		/// </summary>
		/// <param name="fullPathAndFilename">The path and filename to the file to delete.</param>
		public static void Delete(string fullPathAndFilename)
		{
			if (fullPathAndFilename == null)
				throw new ArgumentNullException("fullPathAndFilename");

			FileInfo file = new FileInfo(fullPathAndFilename);

			if (file.Exists)
			{
				File.Delete(file.FullName);
			}
			else
			{
				// A missing file raises an error rather than being ignored, so a batch Delete
				// stops at the first missing file.
				throw new FileNotFoundException("The image file was not found.");
			}
		}

		#endregion

		#region Resize / Scale / Crop / Rotate

		/// <summary>
		/// Resizes the image to a desired width and height (in pixels), preserving the
		/// aspect ratio of the original image. Typically used to downsample the size of the image.
		/// </summary>
		/// <param name="info">An ImageInfo object containing the information for the resize to be optimized.</param>
		public IImageBase Resize(ImageInfo info)
		{
			// Overwrites Path and FileName, and with null values when the info leaves them unset.
			this.Path = info.Path;
			this.FileName = info.FileName;
			this.Resize(info.MaxResizeWidth, info.MaxResizeHeight);
			return this;
		}

		/// <summary>
		/// Resizes the image to a desired width and height (in pixels), preserving the
		/// aspect ratio of the original image. Typically used to downsample the size of the image.
		/// </summary>
		/// <param name="maxWidth">The max width, in pixels, to resize the image to.</param>
		/// <param name="maxHeight">The max height, in pixels, to resize the image to.</param>
		/// <returns>Instance of itself to allow method chaining.</returns>
		public IImageBase Resize(int? maxWidth, int? maxHeight)
		{
			this.chainEffects = true;
			this.OptimizedBitmap = Resizer.Resize(GetWorkingBitmap(), maxWidth, maxHeight);
			return this;
		}

		/// <summary>
		/// Resizes the image according to the image infos provided.
		/// </summary>
		/// <param name="infoForMultiplePaths">The image infos containing the options for optimizing the image.</param>
		public IImageBase ResizeMultiple(IEnumerable<ImageInfo> infoForMultiplePaths)
		{
			foreach (var info in infoForMultiplePaths)
			{
				this.Resize(info);
			}

			return this;
		}

		/// <summary>
		/// Scales the image to the specified Scale % of the original width and height. 
		/// For example, a 400x400 image with 
		/// a scale factor of 25 will generate a 100x100 image. 
		/// </summary>
		/// <param name="info">An ImageInfo object containing the information for the scale to be optimized.</param>
		public IImageBase Scale(ImageInfo info)
		{
			this.Path = info.Path;
			this.FileName = info.FileName;
			this.Scale(info.ScalePercent);
			return this;
		}

		/// <summary>
		/// Scales the image to the specified Scale % of the original width and height. 
		/// For example, a 400x400 image with 
		/// a scale factor of 25 will generate a 100x100 image. 
		/// </summary>
		/// <returns>Instance of itself to allow method chaining.</returns>
		public IImageBase Scale(int? percent)
		{
			this.chainEffects = true;
			this.OptimizedBitmap = Scaler.Scale(GetWorkingBitmap(), percent);
			return this;
		}

		/// <summary>
		/// Scales the image according to the image infos provided.
		/// </summary>
		/// <param name="infoForMultiplePaths">The image infos containing the options for optimizing the image.</param>
		public IImageBase ScaleMultiple(IEnumerable<ImageInfo> infoForMultiplePaths)
		{
			foreach (var info in infoForMultiplePaths)
			{
				this.Scale(info);
			}

			return this;
		}

		/// <summary>
		/// Resizes/Crops the image to a desired width and height (in pixels), applying
		/// the specified anchor bias in the event the aspect ratio is not maintained.
		/// </summary>
		/// <param name="info">An ImageInfo object containing the information for the crop to be optimized.</param>
		public IImageBase Crop(ImageInfo info)
		{
			this.Path = info.Path;
			this.FileName = info.FileName;
			this.Crop(info.CropWidth, info.CropHeight, info.CropAnchor);
			return this;
		}

		/// <summary>
		/// Resizes/Crops the image to a desired width and height (in pixels), applying
		/// the specified anchor bias in the event the aspect ratio is not maintained.
		/// </summary>
		/// <returns>Instance of itself to allow method chaining.</returns>
		public IImageBase Crop(int? cropWidth, int? cropHeight, CropAnchorPosition? cropAnchor)
		{
			this.chainEffects = true;
			this.OptimizedBitmap = Cropper.Crop(GetWorkingBitmap(), cropWidth, cropHeight, cropAnchor);
			return this;
		}

		/// <summary>
		/// Crops the image according to the image infos provided. Aspect ratios that do not match the specified settings
		/// are cropped to maintain the proportion.
		/// </summary>
		/// <param name="infoForMultiplePaths">The image infos containing the options for optimizing the image.</param>
		public IImageBase CropMultiple(IEnumerable<ImageInfo> infoForMultiplePaths)
		{
			foreach (var info in infoForMultiplePaths)
			{
				this.Crop(info);
			}

			return this;
		}

		/// <summary>
		/// Rotates the image by the specified angle in degrees.
		/// </summary>
		/// <param name="info">An ImageInfo object containing the information for the rotate to be optimized.</param>
		public IImageBase Rotate(ImageInfo info, Color? backgroundColor)
		{
			this.Path = info.Path;
			this.FileName = info.FileName;
			this.Rotate(info.RotateAngle, backgroundColor);
			return this;
		}

		/// <summary>
		/// Rotates the image by the specified angle in degrees.
		/// </summary>
		public IImageBase Rotate(float? angleValue, Color? backgroundColor)
		{
			this.chainEffects = true;
			this.OptimizedBitmap = Rotater.Rotate(GetWorkingBitmap(), angleValue, backgroundColor);
			return this;
		}

		/// <summary>
		/// Rotates the image according to the image infos provided.
		/// </summary>
		/// <param name="infoForMultiplePaths">The image infos containing the options for optimizing the image.</param>
		public IImageBase RotateMultiple(IEnumerable<ImageInfo> infoForMultiplePaths, Color? backgroundColor)
		{
			foreach (var info in infoForMultiplePaths)
			{
				this.Rotate(info, backgroundColor);
			}

			return this;
		}

		#endregion

		#region Helpers

		public static string GetPath(string path, string filename)
		{
			// Builds the same relative form that PathInfo uses, then requires HttpContext.Current
			// to map it.
			string slash = path != null ? string.Format("{0}/", path) : "";
			return HttpContext.Current.Server.MapPath(string.Format("{0}{1}", slash, filename));
		}

		private Bitmap GetWorkingBitmap()
		{
			// The copy is made lazily, so the first chained effect never alters OriginalBitmap.
			if (this.chainEffects && OptimizedBitmap == null)
			{
				this.OptimizedBitmap = (Bitmap)OriginalBitmap.Clone();
			}

			return this.chainEffects ? this.OptimizedBitmap : this.OriginalBitmap;
		}

		private void SaveCompressed(int quality)
		{

			System.Drawing.Imaging.EncoderParameters encodeParms = new System.Drawing.Imaging.EncoderParameters();
			long[] qualityArray = new long[1];
			qualityArray[0] = quality;
			System.Drawing.Imaging.EncoderParameter encodeParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qualityArray);
			encodeParms.Param[0] = encodeParam;

			// Get List of Image Encoders.
			System.Drawing.Imaging.ImageCodecInfo[] encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();

			// Find Jpeg Encoder.
			for (int i = 0; i < encoders.Length; i++)
			{
				if (encoders[i].FormatDescription.Equals("JPEG"))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Basic covers GIF, JPEG and PNG only. AnyImage also accepts the remaining GDI+ formats.
		/// </summary>
		internal static bool IsSupportedFormat(Image image, FormatSupport format)
		{
			ImageFormat imageFormat = image.RawFormat;
			bool isSupported = false;

			isSupported = imageFormat.Equals(ImageFormat.Gif) ||
				imageFormat.Equals(ImageFormat.Jpeg) ||
				imageFormat.Equals(ImageFormat.Png);

			// If any image, then add the following.
			if (format.Equals(FormatSupport.AnyImage) && isSupported == false)
			{
				isSupported = imageFormat.Equals(ImageFormat.Bmp) ||
					imageFormat.Equals(ImageFormat.Emf) ||
					imageFormat.Equals(ImageFormat.Exif) ||
					imageFormat.Equals(ImageFormat.Icon) ||
					imageFormat.Equals(ImageFormat.MemoryBmp) ||
					imageFormat.Equals(ImageFormat.Tiff) ||
					imageFormat.Equals(ImageFormat.Wmf);
			}

			return isSupported;
		}

		#endregion
		#endregion
	}
}
