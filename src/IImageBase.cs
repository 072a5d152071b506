using System.Collections.Generic;
using System.Drawing;
using LeftImage.Enums;

namespace LeftImage
{
    /// <summary>
    /// Common contract for an image holding an untouched original and a working optimized bitmap
    /// plus where it is saved.
    /// </summary>
    public interface IImageBase
    {
        /// <summary>
        /// Gets and sets the original Bitmap for an image.
        /// Original Bitmaps are always in RGB color format.
        /// </summary>
        System.Drawing.Bitmap OriginalBitmap { get; set; }

        /// <summary>
        /// Gets and sets an optimized Bitmap for an image.
        /// </summary>
        System.Drawing.Bitmap OptimizedBitmap { get; set; }

        /// <summary>
        /// Gets and sets the directory path of a file
        /// </summary>
        string Path { get; set; }

        /// <summary>
        /// Gets and sets the file name of a file
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Gets and sets the final path information of the most recently process file that was saved to the server.
        /// </summary>
        PathInfo FinalPathInfo { get; set; }

        /// <summary>
        /// Saves an optimized Bitmap to the server with PNG or JPEG(high quality) format.
        /// Uses System.Drawing.Bitmap.Save(path, System.Drawing.Imaging.ImageFormat).
        /// </summary>
        /// <returns>PathInfo</returns>
        PathInfo Save();

        /// <summary>
        /// Saves an optimized Bitmap to the server in the specified directory.  Will name the file
        /// using the current file name.
        /// If this is the first save for the image, it will save in PNG format.
        /// If the file already exist and ovewrite is false, it will give the file
        /// an appended name of the current time to ensure uniqueness.
        /// </summary>
        /// <param name="path">Directory path (including '/)</param>
        /// <returns>PathInfo</returns>
        PathInfo Save(string path);

        /// <summary>
        /// Saves an optimized Bitmap to the server in the specified directory.
        /// If this is the first save for the image, it will save in PNG format.
        /// If the file already exist and ovewrite is false, it will give the file
        /// an appended name of the current time to ensure uniqueness.
        /// </summary>
        /// <param name="path">Directory path (including '/)</param>
        /// <param name="filename">Filename (no extension)</param>
        /// <returns>PathInfo</returns>
        PathInfo Save(string path, string filename);

        /// <summary>
        /// Deletes a saved image file from the server.
        /// If you want to delete a thumbnail, set filename to the thumbnail filename.
        /// </summary>
        void Delete();

        /// <summary>
        /// Takes in ImageInfo object, resizes/crops/scales
        /// image, saves it to specified path (and all thumbnail paths),
        /// and returns PathInfo.
        /// </summary>
        /// <param name="info">Image Path Information</param>
        /// <returns>PathInfo</returns>
        PathInfo ProcessAndSave(ImageInfo info);

        /// <summary>
        /// Takes in ImageInfo object, resizes/crops/scales image and returns IImageFile.
        /// </summary>
        /// <param name="info">Image Path Information</param>
        /// <returns>IImageBase</returns>
        IImageBase Process(ImageInfo info);

        /// <summary>
        /// Processes multiple bitmaps for image
        /// </summary>
        /// <param name="infoForMultiplePaths"></param>
        /// <returns>IImageBase</returns>
        IImageBase ProcessMultiple(IEnumerable<ImageInfo> infoForMultiplePaths);

        /// <summary>
        /// Processes multiple bitmaps for image and saves them
        /// </summary>
        /// <param name="infoForMultiplePaths">Multiple Image Path Information</param>
        void ProcessAndSaveMultiple(IEnumerable<ImageInfo> infoForMultiplePaths);

        /// <summary>
        /// Takes in ImageInfo object, resizes image, and returns
        /// IImageBase.
        /// </summary>
        /// <param name="info">Image Path Information: Takes MaxHeight and MaxWidth</param>
        /// <returns>IImageBase</returns>
        IImageBase Resize(ImageInfo info);

        /// <summary>
        /// Takes in max height and maxwidth of an image,
        /// resizes image, and returns IImageBase.
        /// </summary>
        /// <param name="maxWidth">Maximum width</param>
        /// <param name="maxHeight">Maximum height</param>
        /// <returns>IImageBase</returns>
        IImageBase Resize(int? maxWidth, int? maxHeight);

        /// <summary>
        /// Resizes multiple bitmaps for an image to the given width/height
        /// </summary>
        /// <param name="info">Width/Height</param>
        /// <returns>IImageBase</returns>
        IImageBase ResizeMultiple(IEnumerable<ImageInfo> info);

        /// <summary>
        /// Takes in ImageInfo object, scales image by percentage, and
        /// returns IImageBase.
        /// </summary>
        /// <param name="info">Image Path Information: Takes percentage to scale</param>
        /// <returns>IImageBase</returns>
        IImageBase Scale(ImageInfo info);

        /// <summary>
        /// Takes in scale percentage, resizes image, and returns
        /// IImageBase.
        /// </summary>
        /// <param name="percent">Scale percentage</param>
        /// <returns>IImageBase</returns>
        IImageBase Scale(int? percent);

        /// <summary>
        /// Scales multiple bitmaps for image by percentage
        /// </summary>
        /// <param name="info">Percentage</param>
        /// <returns>IImageBase</returns>
        IImageBase ScaleMultiple(IEnumerable<ImageInfo> info);

        /// <summary>
        /// Takes in ImageInfo object, crops image, and returns IImageBase.
        /// </summary>
        /// <param name="info">Image Path Information: Takes Crop Width, Crop Height, Crop Anchor</param>
        /// <returns>IImageBase</returns>
        IImageBase Crop(ImageInfo info);

        /// <summary>
        /// Takes in crop width, height, and anchor, crops image, and returns
        /// IImageBase.
        /// </summary>
        /// <param name="cropWidth">Crop width</param>
        /// <param name="cropHeight">Crop height</param>
        /// <param name="cropAnchor">Crop anchor: accepts Top, Center, Bottom, Left, Right</param>
        /// <returns>IImageBase</returns>
        IImageBase Crop(int? cropWidth, int? cropHeight, CropAnchorPosition? cropAnchor);

        /// <summary>
        /// Crops multiple bitmaps for image given a width/height and anchor.
        /// </summary>
        /// <param name="info">Width, Height, Anchor</param>
        /// <returns>IImageBase</returns>
        IImageBase CropMultiple(IEnumerable<ImageInfo> info);

        /// <summary>
        /// Rotates a bitmap an given amount of degrees
        /// </summary>
        /// <param name="info">Image Path Information: Takes Degrees and BackgroundColor</param>
        /// <param name="backgroundColor">color the background is filled when rotating image</param>
        /// <returns>IImageBase</returns>
        IImageBase Rotate(ImageInfo info, Color? backgroundColor);

        /// <summary>
        /// Rotates a bitmap an given amount of degrees
        /// </summary>
        /// <param name="angleValue">angle to rotate the image</param>
        /// <param name="backgroundColor">color the background is filled when rotating image</param>
        /// <returns>IImageBase</returns>
        IImageBase Rotate(float? angleValue, Color? backgroundColor);

        /// <summary>
        /// Rotates multiple bitmaps for an image
        /// </summary>
        /// <param name="info">Image Path Information: Takes Degrees and BackgroundColor</param>
        /// <param name="backgroundColor">color the background is filled when rotating image</param>
        /// <returns>IImageBase</returns>
        IImageBase RotateMultiple(IEnumerable<ImageInfo> info, Color? backgroundColor);
    }
}
