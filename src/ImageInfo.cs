/*
 * Describes one processing job and its output name. Each resize, crop, scale and rotate setting is
 * nullable, and the Do flags report which ones are set, so ImageBase.Process runs only those, in
 * the order scale, resize, crop, rotate. The Set methods assign a group of settings and return the
 * same object for chaining.
 */
using System.Drawing;
using LeftImage.Enums;

namespace LeftImage
{
    public class ImageInfo
    {
        public string Path { get; set; }
        public string FileName { get; set; }

        public int? MaxResizeHeight { get; set; }
        public int? MaxResizeWidth { get; set; }

        public CropAnchorPosition? CropAnchor { get; set; }

        public int? CropHeight { get; set; }

        public int? CropWidth { get; set; }

        public int? ScalePercent { get; set; }

        public float? RotateAngle { get; set; }

        public Color? RotateBackgrondColor { get; set; }

        public bool DoResize
        {
            get
            {
                // Either bound alone is enough; the other stays null and is passed to the resizer
                // as null.
                return MaxResizeHeight != null || MaxResizeWidth != null;
            }
        }

        public bool DoCrop
        {
            get
            {
                // One side alone triggers a crop; Cropper then uses the original size for the
                // missing side.
                return CropWidth != null || CropHeight != null;
            }
        }

        public bool DoScale
        {
            get
            {
                return ScalePercent != null;
            }
        }

        public bool DoRotate
        {
            get
            {
                return RotateAngle != null;
            }
        }

        public ImageInfo SetResize(int? maxWidth, int? maxHeight)
        {
            MaxResizeWidth = maxWidth;
            MaxResizeHeight = maxHeight;

            return this;
        }

        /// <summary>
        /// Height comes before width here, unlike SetResize, which takes width first.
        /// </summary>
        public ImageInfo SetCrop(CropAnchorPosition? anchorPosition, int? cropHeight, int? cropWidth)
        {
            CropAnchor = anchorPosition;
            CropWidth = cropWidth;
            CropHeight = cropHeight;
            return this;
        }

        public ImageInfo SetScale(int? scalePercent)
        {
            ScalePercent = scalePercent;
            return this;
        }

        public ImageInfo SetRotate(float? rotateAngle, Color? backgroundColor)
        {
            RotateAngle = rotateAngle;
            RotateBackgrondColor = backgroundColor;
            return this;
        }
    }
}
