/*
 * Checks the optimizers on bitmaps from Pictures.Halves, both through the GenericImage and
 * extension methods and by calling Resizer, Cropper and Rotater directly. Colours read at chosen
 * pixels show which part of the image a crop or turn kept. On a tall image the red half is the
 * top, and on a wide one it is the left.
 */
using System.Drawing;
using LeftImage.Enums;
using LeftImage.Extensions;
using LeftImage.Optimizers;
using Xunit;

namespace LeftImage.Tests
{
    public class OptimizerTests
    {
        [Fact]
        public void ResizeKeepsTheRatioWithinTheMaxBox()
        {
            // Fitting 400x200 into 100x100 takes a width cut of 4 times against a height cut of 2
            // times, so the larger cut wins and the result is 100x50.
            var image = Pictures.Halves(400, 200).Resize(100, 100);
            Assert.Equal(new Size(100, 50), image.OptimizedBitmap.Size);
            // The height exceeds its limit by fewer pixels, or by as many, but in the larger proportion.
            Assert.Equal(new Size(783, 600), Resizer.Resize(Pictures.Halves(900, 690), 800, 600).Size);
            // Width 300/200 is 1.5 and height 200/100 is 2, so the height decides, and 300 times
            // 100/200 gives 150.
            Assert.Equal(new Size(150, 100), Resizer.Resize(Pictures.Halves(300, 200), 200, 100).Size);
        }

        [Fact]
        public void ResizeFollowsTheOneLimitGivenAndNeverEnlarges()
        {
            // With only a max height of 50, 200 shrinks by a quarter, so 400 becomes 100.
            Assert.Equal(new Size(100, 50), Resizer.Resize(Pictures.Halves(400, 200), null, 50).Size);
            // A box larger than the image leaves it at 400x200.
            Assert.Equal(new Size(400, 200), Resizer.Resize(Pictures.Halves(400, 200), 1000, 1000).Size);
        }

        [Fact]
        public void ScaleByPercent()
        {
            // 25 percent of 400x200 is 100x50.
            var image = new GenericImage(Pictures.Halves(400, 200)).Scale(25);
            Assert.Equal(new Size(100, 50), image.OptimizedBitmap.Size);
        }

        [Fact]
        public void CropFillsTheBoxAndKeepsTheAnchoredPart()
        {
            var tall = Pictures.Halves(100, 200);
            // To fill 50x50, the 100x200 image is taken at 50x100 and 50 rows are kept. With Top
            // those rows are all red, so even row 47 is red.
            var top = new GenericImage(tall).Crop(50, 50, CropAnchorPosition.Top).OptimizedBitmap;
            var bottom = Cropper.Crop(tall, 50, 50, CropAnchorPosition.Bottom);

            Assert.Equal(new Size(50, 50), top.Size);
            // A centred crop would be red above its middle and blue below.
            Assert.True(Pictures.IsRed(top.GetPixel(25, 47)));
            // Bottom keeps the blue lower half, so row 2 is already blue.
            Assert.False(Pictures.IsRed(bottom.GetPixel(25, 2)));
        }

        [Fact]
        public void CropAnchorsSidewaysOnAWideImageAndCentresByDefault()
        {
            var wide = Pictures.Halves(200, 100);
            // Wide means the left half is red. Left keeps red out to column 47, while Right is
            // blue from column 2.
            Assert.True(Pictures.IsRed(Cropper.Crop(wide, 50, 50, CropAnchorPosition.Left).GetPixel(47, 25)));
            Assert.False(Pictures.IsRed(Cropper.Crop(wide, 50, 50, CropAnchorPosition.Right).GetPixel(2, 25)));
            // Top does not apply across; the crop keeps the middle, where the halves meet.
            var centred = Cropper.Crop(wide, 50, 50, CropAnchorPosition.Top);
            // Filling 50x50, the 200x100 image is taken at 100x50. A centred 50-wide crop spans
            // columns 25 to 75, and the colours meet at 50, so column 5 is red and column 45 is
            // blue.
            Assert.True(Pictures.IsRed(centred.GetPixel(5, 25)));
            Assert.False(Pictures.IsRed(centred.GetPixel(45, 25)));
        }

        [Fact]
        public void RotateGrowsTheCanvasAndTurnsClockwiseFullTurnsIncluded()
        {
            // The red half of a wide image is its left half, so its top-left corner is red.
            foreach (var angle in new float[] { 90, 450 })
            {
                // 450 is 90 plus a full turn, so both give 50x100. Clockwise, the red left half
                // ends up on top.
                var rotated = new GenericImage(Pictures.Halves(100, 50)).Rotate(angle, Color.White).OptimizedBitmap;
                Assert.Equal(new Size(50, 100), rotated.Size);
                Assert.True(Pictures.IsRed(rotated.GetPixel(45, 5)));
                Assert.False(Pictures.IsRed(rotated.GetPixel(45, 95)));
            }
            // A half turn keeps the 100x50 size.
            Assert.Equal(new Size(100, 50), new GenericImage(Pictures.Halves(100, 50)).Rotate(180, Color.White).OptimizedBitmap.Size);
        }

        [Fact]
        public void RotateByAnOddAngleFillsTheCornersWithTheBackground()
        {
            // At 30 degrees, 100x50 needs 100cos30+50sin30, about 111.6, across and
            // 100sin30+50cos30, about 93.3, down. The expected canvas is 112x94.
            var rotated = Rotater.Rotate(Pictures.Halves(100, 50), -30, Color.Lime);
            Assert.Equal(new Size(112, 94), rotated.Size);
            // Pixel (1,1) lies outside the turned image, so it shows the Lime background.
            Assert.Equal(Color.Lime.ToArgb(), rotated.GetPixel(1, 1).ToArgb());
        }
    }
}
