/*
 * Drives the Upload.aspx test page, where a job field picks the web image call to run on the
 * posted file. Each test checks the text the page returns and the files it writes under the app
 * root. Sizes come back as width x height, and errors come back as exception names.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace LeftImage.Tests
{
    [Collection("web")]
    public class WebImageTests
    {
        readonly WebApp app;

        public WebImageTests(WebApp app)
        {
            this.app = app;
        }

        /// <summary>
        /// The job goes as a form field alongside the file, and the query stays empty.
        /// </summary>
        string Run(string job, string fileName, string contentType, byte[] data)
        {
            return app.Post("/Upload.aspx", "", fileName, contentType, data, "job", job);
        }

        [Fact]
        public void ProcessAndSaveWritesUnderTheAppRootThroughMapPath()
        {
            Assert.Equal("", Run("ProcessAndSave", "a.png", "image/png", Pictures.Png(400, 200)));
            // Half of 400x200 is written under saved/ in the app root, the folder MapPath
            // resolved.
            Assert.Equal(new Size(200, 100), Image.FromFile(Path.Combine(app.Root, "saved", "a.png")).Size);
        }

        [Fact]
        public void TheEffectExtensionsGiveTheirSizes()
        {
            var png = Pictures.Png(400, 200);
            Assert.Equal("30x20", Run("Crop", "a.png", "image/png", png));
            Assert.Equal("40x20", Run("Scale", "a.png", "image/png", png));
            Assert.Equal("100x50", Run("Resize", "a.png", "image/png", png));
            // Each job applies the page's own settings to the same 400x200 PNG. Rotate's quarter
            // turn gives 200x400.
            Assert.Equal("200x400", Run("Rotate", "a.png", "image/png", png));
        }

        [Fact]
        public void AnUploadThatIsNoImageIsRefused()
        {
            // A one-byte text file is refused with NotSupportedException.
            Assert.Equal("NotSupportedException", Run("Scale", "a.txt", "text/plain", new byte[] { 65 }));
        }

        [Fact]
        public void AZipUploadSavesEachImage()
        {
            // Only the two PNG entries count, not the text file or the escaping entry.
            Assert.Equal("True 2", Run("Zip", "a.zip", "application/zip", ZipImageTests.Zip()));
            // one.png is saved at its own 400x200 size.
            Assert.Equal(new Size(400, 200), Image.FromFile(Path.Combine(app.Root, "zip", "one.png")).Size);
            Assert.True(File.Exists(Path.Combine(app.Root, "zip", "two.png")));
        }

        [Fact]
        public void DeleteRemovesAFileThroughMapPath()
        {
            var file = Path.Combine(app.Root, "saved", "old.png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Pictures.Png(10, 10));

            // This job ignores the uploaded file and removes the saved/old.png written above.
            Assert.Equal("", Run("Delete", "a.png", "image/png", Pictures.Png(10, 10)));
            Assert.False(File.Exists(file));
        }
    }
}
