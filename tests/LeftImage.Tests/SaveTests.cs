/*
 * Checks saving through GenericImage and the Process, ProcessAndSave and IsSupportedFormat
 * extensions. Every save goes into a fresh temporary folder, and each saved file's RawFormat shows
 * which encoder wrote it. The tests also fix the order in which Process applies effects. They show
 * that chained effects build on each other until a save, and afterwards start again from the
 * original. Finally, ImageBase.Delete must throw on a file that is already gone.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LeftImage.Enums;
using LeftImage.Extensions;
using Xunit;

namespace LeftImage.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Reads the format from the saved file and disposes the image, so later tests can open the
        /// file again.
        /// </summary>
        static ImageFormat FormatOf(string file)
        {
            using (var image = Image.FromFile(file))
            {
                return image.RawFormat;
            }
        }

        [Fact]
        public void ProcessAndSaveWritesTheProcessedImageInTheFormatOfItsExtension()
        {
            // NewFolder only makes a path, so neither it nor "made" exists until the save.
            var folder = Path.Combine(Pictures.NewFolder(), "made");
            var image = new GenericImage(Pictures.Halves(400, 200));

            // Scaling 400x200 by 50 gives the 200 width checked below, and the returned item
            // carries the full path.
            var saved = image.ProcessAndSave(new ImageInfo { Path = folder, FileName = "a.gif" }.SetScale(50));

            Assert.Equal(Path.Combine(folder, "a.gif"), saved.AbsolutePath);
            Assert.Equal(ImageFormat.Gif, FormatOf(saved.AbsolutePath));
            Assert.Equal(200, Image.FromFile(saved.AbsolutePath).Width);
            // The save is also recorded in SavedImages under its file name.
            Assert.Equal("a.gif", image.SavedImages[0].FileName);
        }

        [Fact]
        public void TheExtensionChoosesTheFormatAndAnyOtherIsJpeg()
        {
            var folder = Pictures.NewFolder();
            // The extension's case does not matter (b.PNG is still Png), and an extension that is
            // not known, such as .img, falls back to Jpeg.
            foreach (var pair in new[] { new { Name = "b.PNG", Format = ImageFormat.Png },
                new { Name = "c.bmp", Format = ImageFormat.Bmp }, new { Name = "d.img", Format = ImageFormat.Jpeg } })
            {
                Pictures.Halves(40, 20).ProcessAndSave(new ImageInfo { Path = folder, FileName = pair.Name });
                Assert.Equal(pair.Format, FormatOf(Path.Combine(folder, pair.Name)));
            }
        }

        [Fact]
        public void ProcessRunsScaleResizeCropRotateInThatOrder()
        {
            // Scale 50 first gives 200x100, which the max box of 150 leaves at 150x75.
            var unturned = Pictures.Halves(400, 200).Process(new ImageInfo().SetResize(150, 150).SetScale(50));
            Assert.Equal(new Size(150, 75), unturned.OptimizedBitmap.Size);

            // The crop to 60 wide and 30 tall comes before the quarter turn.
            var info = new ImageInfo().SetRotate(90, Color.White).SetCrop(CropAnchorPosition.Top, 30, 60).SetScale(50);
            // Scale gives 200x100, the crop gives 60x30, and the quarter turn makes that 30x60.
            // Turning first would have left the crop at 60x30.
            var turned = Pictures.Halves(400, 200).Process(info).OptimizedBitmap;
            Assert.Equal(new Size(30, 60), turned.Size);
        }

        [Fact]
        public void EffectsChainUntilASaveAndThenStartFromTheOriginal()
        {
            var folder = Pictures.NewFolder();
            var image = new GenericImage(Pictures.Halves(400, 200), folder, "e.png");
            // Before a save, two halvings build on each other: 400 becomes 200, then 100.
            image.Scale(50).Scale(50);
            Assert.Equal(100, image.OptimizedBitmap.Width);

            // The save writes the 100-wide result, and the next Scale starts again from the
            // 400-wide original.
            image.Save();
            image.Scale(50);
            Assert.Equal(200, image.OptimizedBitmap.Width);
            // Width and Height report the original, not the working bitmap.
            Assert.Equal(new Size(400, 200), new Size(image.Width, image.Height));
            Assert.Equal(100, Image.FromFile(Path.Combine(folder, "e.png")).Width);
        }

        [Fact]
        public void ProcessAndSaveMultipleSavesOneFilePerInfo()
        {
            var folder = Pictures.NewFolder();
            var image = new GenericImage(Pictures.Halves(400, 200));

            // Each info gives its own file at its own max width, and each file is added to
            // SavedImages.
            image.ProcessAndSaveMultiple(new[] {
                new ImageInfo { Path = folder, FileName = "large.png" }.SetResize(200, null),
                new ImageInfo { Path = folder, FileName = "small.png" }.SetResize(50, null) });

            Assert.Equal(200, Image.FromFile(Path.Combine(folder, "large.png")).Width);
            Assert.Equal(50, Image.FromFile(Path.Combine(folder, "small.png")).Width);
            Assert.Equal(2, image.SavedImages.Count);
        }

        [Fact]
        public void DeleteRemovesASavedFileAndRefusesAMissingOne()
        {
            var folder = Pictures.NewFolder();
            var saved = new GenericImage(Pictures.Halves(40, 20), folder, "f.png").Save();

            ImageBase.Delete(saved.AbsolutePath);

            Assert.False(File.Exists(saved.AbsolutePath));
            // A second delete of the same path throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => ImageBase.Delete(saved.AbsolutePath));
        }

        [Fact]
        public void OnlyAnyImageAcceptsABitmapMadeInMemory()
        {
            // A bitmap made in memory has no file format, while decoding PNG bytes gives a PNG.
            // WebImage is expected to refuse the first and take the second, and AnyImage takes
            // both.
            var madeInMemory = Pictures.Halves(40, 20);
            var png = Image.FromStream(new MemoryStream(Pictures.Png(40, 20)));

            Assert.False(madeInMemory.IsSupportedFormat(FormatSupport.WebImage));
            Assert.True(madeInMemory.IsSupportedFormat(FormatSupport.AnyImage));
            Assert.True(png.IsSupportedFormat(FormatSupport.WebImage));
        }
    }
}
