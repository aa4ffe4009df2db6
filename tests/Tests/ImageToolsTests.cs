/*
 * Tests ImageTools directly on pictures drawn into a temporary folder. Source saves a 400x300
 * image, red on the left half and blue on the right, in the requested format, so both output sizes
 * and crop positions can be checked; Size reads back {width, height} through GetImageWidthHeiht.
 * The tests cover thumbnails by style, crops of JPEG and GIF sources, and rendering text to PNG at
 * several lengths, rotations and shapes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TallaTor;
using Xunit;

namespace Tests
{
    public class ImageToolsTests
    {
        /// <summary>
        /// One GUID-named folder per run keeps these files apart from other runs; nothing in this
        /// class deletes it.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "tallator-images-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// 400x300, red on the left half and blue on the right.
        /// </summary>
        private static string Source(ImageFormat format, string ext)
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ext);
            using (Bitmap bitmap = new Bitmap(400, 300))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.FillRectangle(Brushes.Red, 0, 0, 200, 300);
                graphics.FillRectangle(Brushes.Blue, 200, 0, 200, 300);
                bitmap.Save(path, format);
            }
            return path;
        }

        private static int[] Size(string path)
        {
            return ImageTools.GetImageWidthHeiht(path);
        }

        [Fact]
        public void ThumbnailSizesPerStyle()
        {
            string source = Source(ImageFormat.Jpeg, ".jpg"), target = Path.Combine(Folder, "t.jpg");
            // W fixes the width at 200, so the height follows as 300*200/400 = 150; in the next
            // call H fixes the height at 60, so the width is 400*60/300 = 80.
            ImageTools.CreateThumbnail(source, target, 200, 0, ImageTools.ThumbnailStyle.W);
            Assert.Equal(new[] { 200, 150 }, Size(target));
            ImageTools.CreateThumbnail(source, target, 0, 60, ImageTools.ThumbnailStyle.H);
            Assert.Equal(new[] { 80, 60 }, Size(target));
            ImageTools.CreateThumbnail(source, target, 100, 100, ImageTools.ThumbnailStyle.Cut);
            Assert.Equal(new[] { 100, 100 }, Size(target));
            // Cut gives exactly the requested box even when its ratio, 50x120, differs from the
            // source's 4:3, and leaving out the style also gives the exact 120x50 box.
            ImageTools.CreateThumbnail(source, target, 50, 120, ImageTools.ThumbnailStyle.Cut);
            Assert.Equal(new[] { 50, 120 }, Size(target));
            ImageTools.CreateThumbnail(source, target, 120, 50);
            Assert.Equal(new[] { 120, 50 }, Size(target));
        }

        [Fact]
        public void CutImageScalesTheSelectionFromTheShownSize()
        {
            string source = Source(ImageFormat.Jpeg, ".jpg"), target = Path.Combine(Folder, "cut", "c.jpg");
            // Shown at half size: the selection 100..200 of 200 is the right (blue) half of the source.
            ImageTools.CutImage(source, target, 200, 150, 100, 150, 100, 0, 40, 30);
            using (Bitmap cut = new Bitmap(target))
            {
                Assert.Equal(new Size(40, 30), cut.Size);
                Color middle = cut.GetPixel(20, 15);
                // JPEG shifts colours slightly, so the centre pixel is checked against thresholds
                // rather than for an exact blue.
                Assert.True(middle.B > 200 && middle.R < 60, middle.ToString());
            }
        }

        [Fact]
        public void CutGifImageCropsASingleFrameGif()
        {
            string source = Source(ImageFormat.Gif, ".gif"), target = Path.Combine(Folder, "g.gif");
            ImageTools.CutGifImage(source, target, 400, 300, 200, 300, 0, 0, 20, 30);
            Assert.Equal(new[] { 20, 30 }, Size(target));
        }

        [Fact]
        public void ImageFeaturesGrowWithTheTextAndTheRotation()
        {
            Func<string, int, ImageStyle, int[]> stamp = (word, rotate, style) =>
            {
                // Each rendering goes into a new subfolder, so the calls cannot overwrite one
                // another, and each file is checked to be PNG before its size is read.
                string path = Path.Combine(Folder, Guid.NewGuid().ToString("N"), "s.png");
                ImageTools.CreateImageFeatures(new ImageFeaturesInfo { SavePath = path, Word = word, FontName = "DejaVu Sans", FontSize = 16, FStyle = FontStyle.Regular, PColor = Color.Red, PImageStyle = style, Rotate = rotate });
                using (Image image = Image.FromFile(path))
                {
                    Assert.Equal(ImageFormat.Png.Guid, image.RawFormat.Guid);
                }
                return Size(path);
            };
            int[] small = stamp("ab", 0, ImageStyle.Rectangle), large = stamp("abcdefgh", 0, ImageStyle.Rectangle);
            // Longer text widens the rectangle but leaves its height unchanged.
            Assert.True(large[0] > small[0]);
            Assert.Equal(small[1], large[1]);
            int[] turned = stamp("abcdefgh", 30, ImageStyle.Rectangle);
            // A 30-degree rotation makes both sides larger than the unrotated image; a circle
            // comes out square, and an ellipse is the rectangle grown by 20 on each side.
            Assert.True(turned[0] > large[0] && turned[1] > large[1]);
            int[] circle = stamp("abcdefgh", 0, ImageStyle.Circle);
            Assert.Equal(circle[0], circle[1]);
            int[] ellipse = stamp("abcdefgh", 0, ImageStyle.Ellipse);
            Assert.Equal(new[] { large[0] + 20, large[1] + 20 }, ellipse);
            Assert.Equal(Tuple.Create(0, 10, 20), ImageTools.NewRectangle(10, 20, 360));
        }
    }
}
