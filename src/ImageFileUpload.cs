/*
 * A file-upload web control that keeps its image settings in view state and, when Go is called,
 * turns the posted file into one image (or each image of an allowed zip), checks it against the
 * width and height rules, applies the enabled effects and saves each result. Go drives
 * ProcessEffectsAndSave once per image and raises BeforeSave before the first save, ItemSave after
 * each save and AfterSave once at the end. On the client side, OnLoad adds a validator naming the
 * function isImageExtensionCheck, and OnPreRender registers a script that defines it; the two
 * names must stay equal.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using LeftImage.Enums;
using LeftImage.Extensions;

namespace LeftImage
{
	/// <summary>
	/// The {0} placeholder is replaced by the tag prefix when the control is dropped onto a page
	/// from the toolbox.
	/// </summary>
	[ToolboxData("<{0}:ImageFileUpload runat=server></{0}:ImageFileUpload>")]
	public class ImageFileUpload : FileUpload
    {
        #region Properties
        /// <summary>
        /// Null means no width rule; a missing view-state key reads as null, so the cast yields
        /// null until a value is set.
        /// </summary>
        [System.ComponentModel.Description("Specifies the desired width of the uploaded image. The 'SizeRestriction' property determines how this value is used.")]
        [System.ComponentModel.DefaultValue(null)]
        public int? ImageWidth
        {
            get
            {
                return (int?)ViewState["ImageWidth"];
            }
            set
            {
                ViewState["ImageWidth"] = value;
            }
        }

        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Specifies the desired height of the uploaded image. The 'SizeRestriction' property determines how this value is used.")]
        public int? ImageHeight
        {
            get
            {
                return (int?)ViewState["ImageHeight"];
            }
            set
            {
                ViewState["ImageHeight"] = value;
            }
        }

        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Specifies the desired width of the image crop size. The 'CropAnchorPosition' property determines how this value is used.")]
        public int? CropWidth
        {
            get
            {
                return (int?)ViewState["CropWidth"];
            }
            set
            {
                ViewState["CropWidth"] = value;
            }
        }

        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Specifies the desired height of the image crop size. The 'CropAnchorPosition' property determines how this value is used.")]
        public int? CropHeight
        {
            get
            {
                return (int?)ViewState["CropHeight"];
            }
            set
            {
                ViewState["CropHeight"] = value;
            }
        }

        /// <summary>
        /// Used only when DoScale is set; for example 50 on an 800-pixel-wide image gives 400
        /// pixels wide.
        /// </summary>
        [System.ComponentModel.Description("Specifies the desired percent to scale the image to.")]
        [System.ComponentModel.DefaultValue(null)]
        public int? ScalePercent
        {
            get
            {
                return (int?)ViewState["ScalePercent"];
            }
            set
            {
                ViewState["ScalePercent"] = value;
            }
        }

        /// <summary>
        /// Used only when DoRotate is set, together with RotateBackgroundColor.
        /// </summary>
        [System.ComponentModel.Description("Specifies the desired percent to scale the image to.")]
        [System.ComponentModel.DefaultValue(null)]
        public float? RotateAngle
        {
            get
            {
                return (float?)ViewState["RotateAngle"];
            }
            set
            {
                ViewState["RotateAngle"] = value;
            }
        }

        /// <summary>
        /// The color used to fill the area the rotation leaves uncovered.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Specifies the desired color of the image background.")]
        public Color? RotateBackgroundColor
        {
            get
            {
                return (Color?)ViewState["RotateBackgroundColor"];
            }
            set
            {
                ViewState["RotateBackgroundColor"] = value;
            }
        }
        #endregion Properties

        #region Custom Properties

        /// <summary>
        /// Not kept in view state: it is set only as a side effect of reading the
        /// CropAnchorPosition property, so it is stale until that getter runs.
        /// </summary>
        CropAnchorPosition? _cropAnchorPosition;

        [System.ComponentModel.Description("Specifies anchor position that the crop is retrieved from. Possible values are 'Top', 'Center', 'Bottom', 'Left', 'Right'.")]
        [System.ComponentModel.DefaultValue(null)]
        public string CropAnchorPosition
        {
            get
            {
                // The check is case-sensitive, so "top" is not listed and reads back as "Center".
                string[] supportedValues = { "Top", "Center", "Bottom", "Left", "Right" };

                var crop = (string)ViewState["CropAnchorPosition"];

                if (crop == null || !supportedValues.Contains(crop))
                {
                    crop = "Center";
                }

                // The value has already been forced into the listed names, so any name not matched
                // by a case falls to Center.
                switch (crop.ToLower())
                {
                    case "top":
                        _cropAnchorPosition = Enums.CropAnchorPosition.Top;
                        break;
                    case "bottom":
                        _cropAnchorPosition = Enums.CropAnchorPosition.Bottom;
                        break;
                    case "left":
                        _cropAnchorPosition = Enums.CropAnchorPosition.Left;
                        break;
                    case "right":
                        _cropAnchorPosition = Enums.CropAnchorPosition.Right;
                        break;
                    default:
                        _cropAnchorPosition = Enums.CropAnchorPosition.Center;
                        break;
                }

                // Returns the normalized name, not the raw view-state value.
                return crop;

            }
            set
            {
                // The raw string is stored as given; it is checked only when read.
                ViewState["CropAnchorPosition"] = value;
            }
        }

        [System.ComponentModel.DefaultValue("Max")]
        [System.ComponentModel.Description("Determines how the ImageWidth and ImageHeight properties are used.  Possible values are 'Max', 'Fixed'.")]
        public string SizeRestriction
        {
            get
            {
                string[] supportedValues = { "Max", "Fixed" };

                // The check is case-sensitive: "fixed" or any unlisted value reads back as "Max".
                var size = (string)ViewState["SizeRestriction"];
                if (size != null && supportedValues.Contains(size))
                {
                    return size;
                }
                else
                {
                    return "Max";
                }
            }
            set
            {
                ViewState["SizeRestriction"] = value;
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description()]
        public bool AllowZip
        {
            get
            {
                // The null test comes first, so a missing key reads as false instead of failing to
                // unbox.
                return ViewState["AllowZip"] != null && (bool)ViewState["AllowZip"];
            }
            set
            {
                ViewState["AllowZip"] = value;
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Auto resizes the uploaded image if it is larger than the 'ImageWidth' or 'ImageHeight'.")]
        public bool DoAutoFix
        {
            get
            {
                // Takes effect only under "Max" and only when the image is larger than a set
                // limit.
                return ViewState["DoAutoFix"] != null && (bool)ViewState["DoAutoFix"];
            }
            set
            {
                ViewState["DoAutoFix"] = value;
            }
        }

        [System.ComponentModel.Description("Resizes the uploaded image if it is larger than the 'ImageWidth' or 'ImageHeight'.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DoResize
        {
            get
            {
                return ViewState["DoResize"] != null && (bool)ViewState["DoResize"];
            }
            set
            {
                ViewState["DoResize"] = value;
            }
        }

        [System.ComponentModel.Description("Crops the uploaded image to the 'CropWidth' or 'CropHeight', and uses the 'CropAnchorPosition'.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DoCrop
        {
            get
            {
                return ViewState["DoCrop"] != null && (bool)ViewState["DoCrop"];
            }
            set
            {
                ViewState["DoCrop"] = value;
            }
        }

        [System.ComponentModel.Description("Scales the uploaded image to the percentage specified in the 'ScalePercent' property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DoScale
        {
            get
            {
                return ViewState["DoScale"] != null && (bool)ViewState["DoScale"];
            }
            set
            {
                ViewState["DoScale"] = value;
            }
        }

        [System.ComponentModel.Description("Rotates the uploaded image to the angle specified in the 'RotateAngle' property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DoRotate
        {
            get
            {
                return ViewState["DoRotate"] != null && (bool)ViewState["DoRotate"];
            }
            set
            {
                ViewState["DoRotate"] = value;
            }
        }

        #endregion Custom Properties

        #region Events
        /// <summary>
        /// BeforeSave fires once before the first image is saved, ItemSave after every saved image,
        /// AfterSave once after all of them.
        /// </summary>
        public event EventHandler BeforeSave;
        public event EventHandler ItemSave;
        public event EventHandler AfterSave;
        #endregion Events

        #region Methodes
        /// <summary>
        /// Any exception, from the zip check or from processing an image, stops the remaining
        /// images, and AfterSave is then not raised.
        /// </summary>
        public void Go()
        {
            // A zip is recognized only by this exact content type reported with the upload.
            var isZipFile = this.PostedFile.ContentType.Equals("application/zip");

            if (isZipFile && !AllowZip)
            {
                throw new FormatException("The uploaded file type is not supported");
            }

            // An allowed zip gives each of its images; anything else must be an image, or
            // WebImage throws NotSupportedException.
            List<ImageBase> images = isZipFile ? this.LoadZipFile().Images : new List<ImageBase> { new WebImage(this) };
            for (int i = 0; i < images.Count; i++)
            {
                // Passing i == 0 makes BeforeSave fire once per upload even when a zip holds many
                // images.
                ProcessEffectsAndSave(images[i], i == 0);
            }

            OnAfterSave(EventArgs.Empty);
        }

        /// <summary>
        /// A handler list with no subscribers is null, hence the check before invoking.
        /// </summary>
        public void OnBeforeSave(EventArgs args)
        {
            if (BeforeSave != null) { BeforeSave(this, args); }
        }

        public void OnItemSave(EventArgs args)
        {
            if (ItemSave != null) { ItemSave(this, args); }
        }

        public void OnAfterSave(EventArgs args)
        {
            if (AfterSave != null) { AfterSave(this, args); }
        }

        /// <summary>
        /// Runs in a fixed order: size check, then resize, rotate, crop, scale, and finally save;
        /// each enabled step acts on the result of the ones before it.
        /// </summary>
        private void ProcessEffectsAndSave(IImageBase img, bool isFirst)
        {
            bool resizeMatch = true;

            // The size rules apply only when a width or height is set.
            if (!(ImageWidth == null && ImageHeight == null))
            {
                // SizeRestriction already reads back as "Max" or "Fixed", so this is true only for
                // "Max".
                bool isMax = SizeRestriction.ToLower().Equals("max");

                // Under "Fixed" any difference counts as a mismatch; under "Max" only a larger side.
                if (ImageWidth != null && (isMax ? img.OriginalBitmap.Width > ImageWidth.Value : !ImageWidth.Value.Equals(img.OriginalBitmap.Width)))
                {
                    resizeMatch = false;
                }

                if (ImageHeight != null && (isMax ? img.OriginalBitmap.Height > ImageHeight.Value : !ImageHeight.Value.Equals(img.OriginalBitmap.Height)))
                {
                    resizeMatch = false;
                }

                if (!resizeMatch)
                {
                    // A "Fixed" mismatch always throws, even with DoAutoFix set.
                    if (DoAutoFix && isMax)
                    {
                        // Example: ImageWidth 800, ImageHeight null, image 1000x600; the width is
                        // over its limit, and the resizer scales by 1000/800 = 1.25 to 800x480.
                        img.Resize(ImageWidth, ImageHeight);
                        // Makes the auto-fixed bitmap the original from here on.
                        img.OriginalBitmap = img.OptimizedBitmap;
                    }
                    else
                    {
                        // Example: under "Fixed" with 800 and 600 set, the message reads "The
                        // image must be 800 pixels wide and 600 pixels tall".
                        string resizeExceptionMessage = String.Empty;

                        resizeExceptionMessage += "The image must be";
                        resizeExceptionMessage += (ImageWidth.HasValue) ? String.Format(" {0} pixels wide", ImageWidth.Value) : String.Empty;
                        resizeExceptionMessage += (ImageWidth.HasValue && ImageHeight.HasValue) ? " and" : String.Empty;
                        resizeExceptionMessage += (ImageHeight.HasValue) ? String.Format(" {0} pixels tall", ImageHeight.Value) : String.Empty;

                        throw new FormatException(resizeExceptionMessage);
                    }

                }
            }

            // Runs whether or not the size check passed, with the same width and height limits.
            if (DoResize)
            {
                img.Resize(ImageWidth, ImageHeight);
            }

            if (DoRotate)
            {
                img.Rotate(RotateAngle, RotateBackgroundColor);
            }

            if (DoCrop)
            {
                // Reading the CropAnchorPosition setting sets _cropAnchorPosition from it.
                var cropAnchorPosition = CropAnchorPosition;
                // Center is used when no anchor or an unlisted one was set.
                img.Crop(CropWidth, CropHeight, _cropAnchorPosition);
            }

            if (DoScale)
            {
                img.Scale(ScalePercent);
            }

            // BeforeSave comes after the first image's effects are applied and just before its
            // save.
            if (isFirst) { OnBeforeSave(EventArgs.Empty); }
            img.Save();
            OnItemSave(EventArgs.Empty);
        }

        /// <summary>
        /// Builds the client-side extension check; AllowZip adds zip to the list, so with it the
        /// pattern ends in (jpeg|jpg|png|gif|bmp|zip).
        /// </summary>
        private void ValidationScriptRegister()
        {
            string supportedExtensions = "jpeg|jpg|png|gif|bmp";
            supportedExtensions += (AllowZip) ? "|zip" : "";

            // The value is lowercased before testing, so "PHOTO.JPG" matches, and an empty value
            // counts as valid, leaving an empty upload unflagged.
            string clientValidationScript = "function isImageExtensionCheck(oSrc, args){args.IsValid=!args.Value||new RegExp('^.+\\.(" + supportedExtensions + "){1}$').test(args.Value.toLowerCase());}";

            // The block is registered under this control type and the key "imageValidator", so a
            // page gets it only once however many of these controls it holds.
            this.Page.ClientScript.RegisterClientScriptBlock(
               this.GetType(), "imageValidator", clientValidationScript, true);
        }
        #endregion Methodes

        #region Overrides
        protected override void OnLoad(EventArgs aEventArgs)
        {
            base.OnLoad(aEventArgs);

            // The validator is added on every load, postbacks included: the page does not recreate
            // controls added in code.
            var customValidator = new CustomValidator();
            customValidator.Display = ValidatorDisplay.Dynamic;
            customValidator.ControlToValidate = this.ID;
            customValidator.ClientValidationFunction = "isImageExtensionCheck";
            customValidator.ErrorMessage = "&lt;br>Incorrect image type. Supported image types are: jpeg | jpg | png | gif | bmp | zip";
            this.Controls.Add(customValidator);
        }

        override protected void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registering at PreRender means an AllowZip value changed during load or in event
            // handlers is reflected in the script.
            ValidationScriptRegister();
        }

        /// <summary>
        /// Adds nothing beyond the base rendering.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter output)
        {
            base.RenderContents(output);
        }
        #endregion Overrides
    }
}
