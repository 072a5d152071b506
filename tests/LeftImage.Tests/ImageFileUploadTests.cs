/*
 * Posts PNG and zip uploads to the test app's Control.aspx page through the shared WebApp fixture,
 * with the control's settings passed as the query string. Each test then checks the text the page
 * sends back, which is either an exception name with its message or the names of the events
 * raised, in order. It also opens the files the upload saved under the app root. All tests in the
 * "web" collection share one WebApp, and so one root folder, so each test saves under file names
 * of its own.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace LeftImage.Tests
{
    /// <summary>
    /// Joining the "web" collection makes xUnit pass in the one WebApp that WebCollection declares,
    /// and keeps these tests from running in parallel with the collection's other tests.
    /// </summary>
    [Collection("web")]
    public class ImageFileUploadTests
    {
        readonly WebApp app;

        public ImageFileUploadTests(WebApp app)
        {
            this.app = app;
        }

        /// <summary>
        /// Sends the PNG as image/png to Control.aspx, with the settings as the query, and returns
        /// the page's response body.
        /// </summary>
        string Go(string settings, string fileName, byte[] png)
        {
            return app.Post("/Control.aspx", settings, fileName, "image/png", png);
        }

        Bitmap Saved(string fileName)
        {
            return new Bitmap(Path.Combine(app.Root, fileName));
        }

        [Fact]
        public void AnotherSizeIsRefusedUnlessMaxMayFixIt()
        {
            // Fixed refuses a 400x400 image against 200x100 even with DoAutoFix, and its message
            // names both limits. With only ImageWidth given, the message names just the width.
            Assert.Equal("FormatException: The image must be 200 pixels wide and 100 pixels tall",
                Go("ImageWidth=200&ImageHeight=100&SizeRestriction=Fixed&DoAutoFix=true", "fixed.png", Pictures.Png(400, 400)));
            Assert.Equal("FormatException: The image must be 200 pixels wide",
                Go("ImageWidth=200", "max.png", Pictures.Png(400, 400)));
            // A refused upload leaves no file behind.
            Assert.False(File.Exists(Path.Combine(app.Root, "fixed.png")));

            // With no SizeRestriction, DoAutoFix fits the 400x400 image into the 200x100 box.
            // Keeping the square shape, the height limit of 100 decides, giving 100x100.
            Go("ImageWidth=200&ImageHeight=100&DoAutoFix=true", "fix.png", Pictures.Png(400, 400));
            Assert.Equal(new Size(100, 100), Saved("fix.png").Size);
            // Max refuses only what is larger.
            Assert.Equal("BeforeSave ItemSave AfterSave", Go("ImageWidth=200&ImageHeight=100", "less.png", Pictures.Png(100, 50)));
        }

        [Fact]
        public void CropKeepsThePartTheAnchorNames()
        {
            // A tall image from Pictures.Png is red on top and blue below, so a Bottom anchor
            // should keep only blue.
            Go("DoCrop=true&CropWidth=50&CropHeight=50&CropAnchorPosition=Bottom", "crop.png", Pictures.Png(100, 200));
            var cropped = Saved("crop.png");
            Assert.Equal(new Size(50, 50), cropped.Size);
            // A centred crop would be red at its top.
            Assert.False(Pictures.IsRed(cropped.GetPixel(25, 2)));
        }

        [Fact]
        public void EffectsNeedNoSizeRuleAndTheSaveRaisesTheEvents()
        {
            // With no size rule, scaling alone passes and the save raises each event once. Half of
            // 400x200 is 200x100.
            Assert.Equal("BeforeSave ItemSave AfterSave", Go("DoScale=true&ScalePercent=50", "scale.png", Pictures.Png(400, 200)));
            Assert.Equal(new Size(200, 100), Saved("scale.png").Size);
        }

        [Fact]
        public void AZipIsTakenOnlyWhenAllowed()
        {
            // Holds two PNGs, a text file and an entry named to climb out of the folder.
            var zip = ZipImageTests.Zip();
            // Without AllowZip, a zip upload is refused by its type.
            Assert.Equal("FormatException: The uploaded file type is not supported",
                app.Post("/Control.aspx", "", "refused.zip", "application/zip", zip));

            // ItemSave appears twice, once for each image saved: one.png and two.png.
            Assert.Equal("BeforeSave ItemSave ItemSave AfterSave",
                app.Post("/Control.aspx", "AllowZip=true&DoScale=true&ScalePercent=50", "a.zip", "application/zip", zip));
            // Each image is halved: 400x200 becomes 200x100, and 200x400 becomes 100x200.
            Assert.Equal(new Size(200, 100), Saved("one.png").Size);
            Assert.Equal(new Size(100, 200), Saved("two.png").Size);
        }

        [Fact]
        public void TheBrowserScriptAcceptsZipOnlyWhenAllowed()
        {
            // The page's client-side check matches file extensions against this pattern, and zip
            // joins the list only under AllowZip.
            Assert.Contains("(jpeg|jpg|png|gif|bmp){1}$", app.Get("/Control.aspx", ""));
            Assert.Contains("(jpeg|jpg|png|gif|bmp|zip){1}$", app.Get("/Control.aspx", "AllowZip=true"));
            // The example's page, posted back without its button, still renders the validator.
            Assert.Contains("clientvalidationfunction = \"isImageExtensionCheck\"", app.Post("/Default.aspx", "", "a.png", "image/png", Pictures.Png(10, 10)));
        }
    }
}
