/*
 * Builds a zip in memory with SharpZipLib and checks that ZipImage, opened from a file or a
 * stream, loads only the PNG entries inside the folder, as GenericImage items in zip order.
 * SaveAll runs one ImageInfo over each image. SaveAllMultiple runs each info over every image
 * starting from the originals. SavedImages counts every file written.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace LeftImage.Tests
{
    public class ZipImageTests
    {
        /// <summary>
        /// A zip of two PNGs, a text file and a PNG whose name climbs out of the folder.
        /// </summary>
        public static byte[] Zip()
        {
            // The expected images are one.png, then two.png. The text entry and the ../ entry are
            // skipped.
            var entries = new[] {
                new { Name = "one.png", Data = Pictures.Png(400, 200) },
                new { Name = "notes.txt", Data = Encoding.ASCII.GetBytes("not an image") },
                new { Name = "../escape.png", Data = Pictures.Png(40, 20) },
                new { Name = "two.png", Data = Pictures.Png(200, 400) } };
            using (var memory = new MemoryStream())
            {
                // Disposing the writer finishes the archive before ToArray. ToArray still works
                // even once memory is closed.
                using (var zip = new ZipOutputStream(memory))
                {
                    foreach (var entry in entries)
                    {
                        zip.PutNextEntry(new ZipEntry(entry.Name));
                        zip.Write(entry.Data, 0, entry.Data.Length);
                    }
                }
                return memory.ToArray();
            }
        }

        [Fact]
        public void ZipImageLoadsTheImagesAndSaveAllProcessesEach()
        {
            var folder = Pictures.NewFolder();
            Directory.CreateDirectory(folder);
            var zipFile = Path.Combine(folder, "upload.zip");
            File.WriteAllBytes(zipFile, Zip());

            var zip = new ZipImage(zipFile);
            // The zip file is closed again: nothing else holds it.
            File.Open(zipFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Assert.Equal(new[] { "one.png", "two.png" }, zip.Images.Select(i => i.FileName));
            Assert.All(zip.Images, i => Assert.IsType<GenericImage>(i));

            // Within the 100x100 box, 400x200 becomes 100x50 and 200x400 becomes 50x100.
            zip.SaveAll(new ImageInfo { Path = folder }.SetResize(100, 100));

            Assert.Equal(new Size(100, 50), Image.FromFile(Path.Combine(folder, "one.png")).Size);
            Assert.Equal(new Size(50, 100), Image.FromFile(Path.Combine(folder, "two.png")).Size);
            Assert.Equal(2, zip.SavedImages.Count);
        }

        [Fact]
        public void SaveAllMultipleMakesOnePassPerInfoFromTheOriginals()
        {
            var first = Pictures.NewFolder();
            var second = Pictures.NewFolder();
            var zip = new ZipImage(new MemoryStream(Zip()), false);

            // Scales of 50 and 25 on the 400-wide one.png give 200 and 100, so the second pass
            // starts from the original.
            zip.SaveAllMultiple(new[] { new ImageInfo { Path = first }.SetScale(50), new ImageInfo { Path = second }.SetScale(25) });

            Assert.Equal(200, Image.FromFile(Path.Combine(first, "one.png")).Width);
            Assert.Equal(100, Image.FromFile(Path.Combine(second, "one.png")).Width);
            // Two images times two infos gives four saves.
            Assert.Equal(4, zip.SavedImages.Count);
        }
    }
}
