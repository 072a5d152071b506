using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;


namespace LeftImage
{
	/// <summary>
	/// Holds every image decoded from one zip archive and records where each one was saved.
	/// </summary>
	public class ZipImage
	{
		/// <summary>
		/// Only the stream constructor sets this, so images from a file path always become
		/// GenericImage.
		/// </summary>
		private bool isWebImage;

		public List<ImageBase> Images { get; set; }
		public List<ImageInfo> SavedImages { get; set; }

		/// <summary>
		/// Initializes a new instance of the ZipImage class from an unzipped file (usually an uploaded zip file).
		/// </summary>
		/// <param name="zipFilePath">Path to the ZIP file.</param>
		public ZipImage(string zipFilePath)
		{
			if (!File.Exists(zipFilePath))
			{
				throw new FileNotFoundException("Could not find the zip file.");
			}

			// The file is closed once its images are loaded.
			using (FileStream zipFile = File.OpenRead(zipFilePath))
			{
				LoadZipFile(zipFile);
			}
		}

		/// <summary>
		/// Initializes a new instance of the ZipImage class from a stream of a zip file (usually an uploaded zip file).
		/// </summary>
		/// <param name="zipStream">A stream of the zip file.</param>
		/// <param name="isWebImage">Whether the contained images are web images or local images.</param>
		public ZipImage(Stream zipStream, bool isWebImage)
		{
			this.isWebImage = isWebImage;
			LoadZipFile(zipStream);
		}

		/// <summary>
		/// Loads all images in the ZIP and converts them to web or generic images.
		/// </summary>
		/// <param name="zipStream">A stream of the unzipped file, usually a file upload.</param>
		private void LoadZipFile(Stream zipStream)
		{
			Images = new List<ImageBase>();
			SavedImages = new List<ImageInfo>();

			// Reads the whole archive into memory first, so it needs a seekable stream with a
			// known Length. Archives of 2 GB or more overflow the int cast.
			int size = (int)zipStream.Length;
			byte[] data = new byte[size];
			// A single Read may return fewer bytes than requested, so reading goes on until the
			// buffer is full or the stream ends.
			int i = 0;
			int read;
			while (i < size && (read = zipStream.Read(data, i, size - i)) > 0)
			{
				i += read;
			}

			using (ZipInputStream inStream = new ZipInputStream(new MemoryStream(data)))
			{
				ZipEntry entry;
				while ((entry = inStream.GetNextEntry()) != null)
				{
					// Rooted names and names with a ".." segment are skipped so they cannot create
					// folders outside the working directory.
					if (!IsRelativeEntryName(entry.Name))
					{
						continue;
					}

					string directory = Path.GetDirectoryName(entry.Name);
					string fileName = Path.GetFileName(entry.Name);

					if (directory.Length > 0)
					{
						// Creates the entry's folder relative to the process's current directory,
						// even though the image itself is kept only in memory.
						Directory.CreateDirectory(directory);
					}

					// Directory entries have an empty file name and carry no data to decode.
					if (fileName != String.Empty)
					{
						using (Stream outStream = new MemoryStream())
						{
							int bufferSize = 2048;
							byte[] imageData = new byte[2048];

							// Copies the current entry in 2048-byte chunks until Read returns 0,
							// which marks the end of this entry, not of the archive.
							while (true)
							{
								bufferSize = inStream.Read(imageData, 0, imageData.Length);

								if (bufferSize <= 0)
								{
									break;
								}

								outStream.Write(imageData, 0, bufferSize);
							}

							// Decoding starts from the stream's position, so it is rewound first.
							outStream.Position = 0;

							try
							{
								// The Bitmap keeps using outStream, which is disposed when the
								// using block ends. ImageBase copies it into a new Bitmap before
								// that happens.
								Bitmap bitmap = new Bitmap(outStream);
								ImageBase image = null;

								if (isWebImage) { image = new WebImage(bitmap, "", entry.Name); }
								else { image = new GenericImage(bitmap, "", entry.Name); }

								Images.Add(image);
							}
							catch (Exception)
							{ }   // File was not an image.
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true only for non-empty relative names with no ".." segment, using either '/' or
		/// '\' as the separator.
		/// </summary>
		private static bool IsRelativeEntryName(string name)
		{
			if (string.IsNullOrEmpty(name) || Path.IsPathRooted(name))
			{
				return false;
			}

			foreach (string part in name.Split('/', '\\'))
			{
				if (part == "..")
				{
					return false;
				}
			}

			return true;
		}

		public ZipImage SaveAll(ImageInfo defaultInfo)
		{
			return SaveAll(defaultInfo, defaultInfo.Path);
		}

		/// <summary>
		/// Processes and saves every loaded image with the same settings. A null or empty path
		/// leaves each image's own Path unchanged.
		/// </summary>
		public ZipImage SaveAll(ImageInfo defaultInfo, string path)
		{
			foreach (IImageBase image in Images)
			{
				if (!string.IsNullOrEmpty(path)) { image.Path = path; }
				// Save(path) keeps each image's entry name, so entries in different zip folders
				// that share a file name overwrite each other.
				image.FinalPathInfo = image.Process(defaultInfo).Save(path);
				SavedImages.Add(new ImageInfo() { Path = image.FinalPathInfo.Path, FileName = image.FinalPathInfo.FileName });
			}

			return this;
		}

		/// <summary>
		/// Runs one full save pass per info. Each pass starts again from the original bitmaps,
		/// because Save clears OptimizedBitmap.
		/// </summary>
		public ZipImage SaveAllMultiple(IEnumerable<ImageInfo> infoForMultiplePaths)
		{
			foreach (ImageInfo info in infoForMultiplePaths)
			{
				SaveAll(info);
			}

			return this;
		}

		/// <summary>
		/// Only the MIME type reported by the browser is checked; the contents are not inspected.
		/// </summary>
		internal static bool IsSupportedFormat(FileUpload file)
		{
			string contentType = file.PostedFile.ContentType;
			bool isSupported = contentType.Equals("application/zip") || contentType.Equals("application/x-zip-compressed");
			return isSupported;
		}
	}
}
