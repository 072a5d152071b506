using System;
using System.Drawing;
using System.Web.UI.WebControls;
using LeftImage.Extensions;

namespace LeftImage
{
    /// <summary>
    /// Optimizer class that converts Image objects to Bitmaps
    /// </summary>
    public class WebImage : ImageBase
    {
        /// <summary>
        /// Gets and sets the type of web file being uploaded
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Initializes class as a FileUpload object
        /// </summary>
        /// <param name="file">asp:FileUpload object to read from</param>
        public WebImage(FileUpload file)
        {
            // The content type check runs before the stream is read, so unsupported uploads are
            // never decoded.
            if (!file.IsSupportedFormat())
            {
                throw new NotSupportedException("The uploaded file type is not supported");
            }

            ContentType = file.PostedFile.ContentType;

            var stream = file.FileContent;

            // Image class is able to read any stream while a Bitmap is not.
            System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
            // Copying into a new Bitmap detaches it from the source stream, which is then disposed
            // and closed.
            OriginalBitmap = new Bitmap(image);
            image.Dispose();
            stream.Close();

            // Don't set path info here.
            FileName = file.FileName;
        }

        /// <summary>
        /// Initializes class as a System.Drawing.Image object
        /// </summary>
        /// <param name="image">System.Drawing.Image object to optimize from</param>
        /// <param name="path">Path to optimized bitmap</param>
        /// <param name="filename">Name of image file</param>
        public WebImage(System.Drawing.Image image, string path, string filename)
            : base(image)
        {
            Path = path;
            FileName = filename;
        }

        /// <summary>
        /// Saves an asp:FileUpload object to the server as an image.
        /// Uses PNG if the original image is of PNG format.
        /// Otherwise uses .JPEG format.
        /// </summary>
        /// <param name="path">Directory path (including '/')</param>
        /// <param name="filename">Filename (no extension)</param>
        /// <returns>PathInfo</returns>
        public override PathInfo Save(string path, string filename)
        {
            // Passes false for the third argument of the base overload.
            return Save(path, filename, false);
        }

        #region Static Methods
        /// <summary>
        /// Validates if a file is of a supported type
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <returns>bool</returns>
        internal static bool IsSupportedFormat(FileUpload file)
        {
            var contentType = file.PostedFile.ContentType;
            // Exact, case-sensitive match on the browser-reported content type.
            return contentType.Equals("image/jpeg")
                || contentType.Equals("image/gif")
                || contentType.Equals("image/png")
                || contentType.Equals("image/bmp");
        }
        #endregion Static Methods
    }
}
