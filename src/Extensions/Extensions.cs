using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using LeftImage.Enums;

namespace LeftImage.Extensions
{
    /// <summary>
    /// Static class for Extension Methods
    /// </summary>
    public static class Helpers
    {
        #region FileUpload Extensions
        /// <summary>
        /// Returns an IImagePath of an asp:FileUpload updated with information from the passed object
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="info">Single Image Path Information</param>
        /// <returns>Updated IMagePath</returns>
        public static IImageBase Process(this FileUpload file, ImageInfo info)
        {
            // Construction throws NotSupportedException before any processing when the posted
            // content type is not jpeg, gif, png or bmp, so every FileUpload extension below
            // shares that precondition.
            var img = new WebImage(file);
            return img.Process(info);
        }

        /// <summary>
        /// Returns and IImageBase of an asp:FileUpload with multiple, optimized bitmaps
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="infoForMultiplePaths">Multiple Image Path Information</param>
        /// <returns>WebMultiImage</returns>
        public static IImageBase ProcessMultiple(this FileUpload file, IEnumerable<ImageInfo> infoForMultiplePaths)
        {
            // Reads the posted stream once into a bitmap; all ImageInfo entries are then processed
            // from that single decoded image.
            var img = new WebImage(file);
            return img.ProcessMultiple(infoForMultiplePaths);
        }

        /// <summary>
        /// Saves an optimized System.Drawing.Image file as a binary stream to a specified path and filename
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="info">Single Image Path Information</param>
        public static void ProcessAndSave(this FileUpload file, ImageInfo info)
        {
            var img = new WebImage(file);
            img.ProcessAndSave(info);
        }

        /// <summary>
        /// Processes multiple optimized System.Drawing.Image files as a binary stream to specified paths and filenames
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="infoForMultiplePaths">Multiple Image Path Information</param>
        public static void ProcessAndSaveMultiple(this FileUpload file, IEnumerable<ImageInfo> infoForMultiplePaths)
        {
            var img = new WebImage(file);
            img.ProcessAndSaveMultiple(infoForMultiplePaths);
        }

        /// <summary>
        /// Resizes an asp:FileUpload to the specified height or width
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="maxWidth">Maximum allowed width of a resized image</param>
        /// <param name="maxHeight">Maximum allowed height of a resized image</param>
        /// <returns>IImageFile with Resized bitmap and ImagePathInformation</returns>
        public static IImageBase Resize(this FileUpload file, int? maxWidth, int? maxHeight)
        {
            var img = new WebImage(file);
            return img.Resize(maxWidth, maxHeight);
        }

        /// <summary>
        /// Crops an asp:FileUpload to a desired height and width by using the crop position given
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="cropWidth">Desired crop width</param>
        /// <param name="cropHeight">Desired crop height</param>
        /// <param name="cropAnchorPosition">Anchor position of the crop. Valid values are Top, Center, Bottom, Left, Right</param>
        /// <returns>IImageFile with optimized(cropped) bitmap</returns>
        public static IImageBase Crop(this FileUpload file, int? cropWidth, int? cropHeight, CropAnchorPosition? cropAnchorPosition)
        {
            var img = new WebImage(file);
            return img.Crop(cropWidth, cropHeight, cropAnchorPosition);
        }

        /// <summary>
        /// Rotates an asp:FileUpload an angle specified
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="rotateAngle">The angle to rotate the image</param>
        /// <param name="backgroundColor">The color of the background created by the rotate</param>
        /// <returns>IImage File with Rotated bitmap and PathInformation</returns>
        public static IImageBase Rotate(this FileUpload file, int? rotateAngle, Color? backgroundColor)
        {
            var img = new WebImage(file);
            // The int angle is widened to float only when present, so a null angle stays null
            // rather than becoming zero.
            return img.Rotate(rotateAngle == null ? null : (float?)rotateAngle, backgroundColor);
        }

        /// <summary>
        /// Scales an asp:FileUpload by a percent
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <param name="percent">Scale percentage</param>
        /// <returns>IImageFile with scaled bitmap and PathInformation</returns>
        public static IImageBase Scale(this FileUpload file, int? percent)
        {
            var img = new WebImage(file);
            return img.Scale(percent);
        }

        /// <summary>
        /// Determines whether or not an image file is of a supported format.
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <returns></returns>
        public static bool IsSupportedFormat(this FileUpload file)
        {
            // This checks only the content type the browser reported, not the file bytes.
            return WebImage.IsSupportedFormat(file);
        }

        /// <summary>
        /// Determines whether or not the file is a supported zip file
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <returns>bool</returns>
        public static bool IsZipFile(this FileUpload file)
        {
            // Zip detection is delegated to ZipImage and is independent of the AllowZip setting on
            // ImageFileUpload.
            return ZipImage.IsSupportedFormat(file);
        }

        /// <summary>
        /// Loads the file as a zip file
        /// </summary>
        /// <param name="file">asp:FileUpload</param>
        /// <returns>ZipImage</returns>
        public static ZipImage LoadZipFile(this FileUpload file)
        {
            // Reads the posted input stream directly and skips the image content type check done
            // by WebImage.
            return new ZipImage(file.PostedFile.InputStream, true);
        }
        #endregion FileUpload Extensions

        #region Bitmap Extensions
        /// <summary>
        /// Returns an IImagePath of a System.Drawing.Image updated with information from the passed object
        /// </summary>
        /// <param name="image">System.Drawing.Image</param>
        /// <param name="info">Single Image Path Information</param>
        /// <returns>Updated IMagePath</returns>
        public static IImageBase Process(this System.Drawing.Image image, ImageInfo info)
        {
            // Path and FileName are copied from the ImageInfo so the processed image carries the
            // destination it will be saved to.
            var img = new GenericImage(image, info.Path, info.FileName);
            return img.Process(info);
        }

        /// <summary>
        /// Saves an optimized System.Drawing.Image object to a specified path and filename
        /// </summary>
        /// <param name="image">System.Drawing.Image</param>
        /// <param name="info">Single Image Path Information</param>
        public static void ProcessAndSave(this System.Drawing.Image image, ImageInfo info)
        {
            var img = new GenericImage(image, info.Path, info.FileName);
            img.ProcessAndSave(info);
        }

        /// <summary>
        /// Resizes an System.Drawing.Image to the desired height and width
        /// </summary>
        /// <param name="image">System.Drawing.Image</param>
        /// <param name="info">Single Image Path Information</param>
        /// <returns>System.Drawing.Image</returns>
        public static IImageBase Resize(this System.Drawing.Image image, ImageInfo info)
        {
            // No path or file name is set here, so the result cannot be saved without supplying
            // one.
            var img = new GenericImage(image);
            return img.Resize(info);
        }

        /// <summary>
        /// Resizes a System.Drawing.Image to the height and/or width specified.
        /// </summary>
        /// <param name="image">System.Drawing.Image</param>
        /// <param name="maxWidth">The maximum allowable width</param>
        /// <param name="maxHeight">The maximum allowable height</param>
        /// <returns>System.Drawing.Image</returns>
        public static IImageBase Resize(this System.Drawing.Image image, int? maxWidth, int? maxHeight)
        {
            var img = new GenericImage(image);
            return img.Resize(maxWidth, maxHeight);
        }

        /// <summary>
        /// Determines whether or not an image file is of a supported format.
        /// </summary>
        /// <param name="image">System.Drawing.Image</param>
        /// <param name="format">FormatSupport</param>
        /// <returns></returns>
        public static bool IsSupportedFormat(this System.Drawing.Image image, FormatSupport format)
        {
            // The format argument selects between the web subset (jpeg, gif, png, bmp) and any
            // type System.Drawing can read.
            return ImageBase.IsSupportedFormat(image, format);
        }
        #endregion Bitmap Extensions

        #region Interface Extensions
        /// <summary>
        /// Returns the concatenation of an IImageBase's Path and FileName
        /// </summary>
        /// <param name="image">IImageBase</param>
        /// <returns>string</returns>
        public static string GetPath(this IImageBase image)
        {
            // Concatenates directory and file name; the path is expected to end with its own
            // separator.
            return ImageBase.GetPath(image.Path, image.FileName);
        }

        /// <summary>
        /// Deletes all IImageBase's in a collection
        /// </summary>
        /// <param name="collectionOfImages"> IEnumerable<ImageInfo></param>
        public static void Delete(this IEnumerable<ImageInfo> collectionOfImages)
        {
            // Deletes every file described by the collection; an empty collection does nothing.
            ImageBase.Delete(collectionOfImages);
        }

        /// <summary>
        /// Returns the concatenation of an ImageInfo's Path and FileName
        /// </summary>
        /// <param name="info">ImageInfo</param>
        /// <returns>string</returns>
        public static string GetPath(this ImageInfo info)
        {
            return ImageBase.GetPath(info.Path, info.FileName);
        }
        #endregion Interface Extensions
    }
}
