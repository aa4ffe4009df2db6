/*
 * Saves uploaded images to disk, scales or crops images into JPEG thumbnails, crops animated GIFs
 * frame by frame into a new GIF, and renders a text stamp as a PNG. Saving an upload can first
 * check the first two stream bytes with IsVaild and the extension list, then writes the file and
 * reports success with the file name, or failure with a message, as a Tuple. The crop methods
 * share one rule: the crop box arrives in display coordinates (showWidth by showHeight) and is
 * rescaled to the real image size before drawing. Most GDI+ objects are released in using blocks
 * or through the null-tolerant Dispose helper.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Framework;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace TallaTor
{
    public class ImageTools
    {
        private const int FrameDelayPropertyId = 0x5100;

        /// <summary>
        /// Allowed extensions, compared case-insensitively in SaveImage only when the caller passes
        /// no ext; ".JPG" passes and ".tiff" fails.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".gif", ".bmp", ".png" };

        /// <summary>
        /// Convenience overload that always validates the stream before saving.
        /// </summary>
        public static Tuple<bool, string> SaveImage(HttpPostedFileBase file, string path, string fileName = null, string ext = null)
        {
            return SaveImage(file, path, true, fileName, ext);
        }
        /// <summary>
        /// 保存上传的压缩图片
        /// </summary>
        /// <param name="file">图片文件</param>
        /// <param name="path">保存图片路径</param>
        /// <param name="isValid">是否验证文件格式</param>
        /// <param name="fileName">文件保存标签名</param>
        /// <param name="ext">扩展应</param>
        public static Tuple<bool, string> SaveImage(HttpPostedFileBase file, string path, bool isValid, string fileName = null, string ext = null)
        {
            try
            {
                // On rejection the upload stream is closed and disposed before returning, so the
                // same HttpPostedFileBase cannot be read again afterwards.
                if (isValid && !IsVaild(file.InputStream))
                {
                    file.InputStream.Close();
                    file.InputStream.Dispose();
                    return Tuple.Create(false, "不是一张有效的图片");
                }
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    // The default name is a new Guid with its hyphens removed, 32 hex characters,
                    // so each call gets a distinct name.
                    fileName = Guid.NewGuid().ToString().Replace("-", "");
                }
                if (string.IsNullOrWhiteSpace(ext))
                {
                    // The extension comes from the client file name and must be in
                    // ImageExtensions; an ext supplied by the caller skips this check.
                    ext = Path.GetExtension(file.FileName);
                    if (!ImageExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase))
                    {
                        file.InputStream.Close();
                        file.InputStream.Dispose();
                        return Tuple.Create(false, "不是一张有效的图片");
                    }
                }
                // path changes from the directory to the full file path, while the success result
                // carries only the name plus extension, e.g. name "logo" with ".png" returns
                // "logo.png".
                path = Path.Combine(path, fileName + ext);
                FileTools.IsDirectory(Path.GetDirectoryName(path), true, true);
                file.SaveAs(path);
                return Tuple.Create(true, fileName + ext);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null file, is reported as (false, message)
                // instead of being thrown.
                return Tuple.Create(false, ex.Message);
            }
        }

        /// <summary>
        /// Saves with validation on, then reopens the saved file to report its pixel size; width
        /// and height are assigned only when the save succeeded and the file decodes, otherwise
        /// they keep the caller's values.
        /// </summary>
        public static Tuple<bool, string> SaveImage(HttpPostedFileBase file, string path, ref int width, ref int height, string fileName = null, string ext = null)
        {
            try
            {
                Tuple<bool, string> info = SaveImage(file, path, true, fileName, ext);
                if (info.Item1)
                {
                    // Reassigning path here means the catch block below passes the saved file's
                    // full path to FileTools.Delete.
                    path = Path.Combine(path, info.Item2);
                    // Image.FromFile keeps the file open until the image is disposed, so the using
                    // block releases it before returning.
                    using (Image image = Image.FromFile(path))
                    {
                        width = image.Width;
                        height = image.Height;
                    }
                }
                return info;
            }
            catch
            {
                // Any failure while measuring is reported as an invalid image, and the saved
                // file is deleted.
                FileTools.Delete(path, true);
                return Tuple.Create(false, "不是一张有效的图片");
            }
        }

        /// <summary> 
        /// 文件类型可靠性检验 
        /// </summary> 
        /// <param name="stream">要验证的Stream</param> 
        /// <returns>true可靠，false不可靠</returns> 
        public static bool IsVaild(Stream stream)
        {
            try
            {
                // The whole stream is read into a buffer of stream.Length bytes, but only the
                // first two bytes matter: their decimal values are joined as text and compared
                // with four fixed strings. For example, bytes 1 and 2 give "12", which matches
                // none, so the result is false.
                byte[] bf = new byte[stream.Length];
                stream.Read(bf, 0, bf.Length);
                string result = bf[0].ToString() + bf[1].ToString();
                if (result == "255216" || result == "7173" || result == "6677" || result == "13780")
                {
                    return true;
                }
            }
            catch { }
            // A stream shorter than two bytes, or one that cannot report its Length, throws inside
            // the try and ends here as false.
            return false;
        }

        /// <summary>
        /// Returns a two-element array, width first, then height, in pixels.
        /// </summary>
        public static int[] GetImageWidthHeiht(string path)
        {
            using (Image image = Image.FromFile(path))
            {
                return new[] { image.Width, image.Height };
            }
        }
        #region 制作缩略图
        /// <summary>
        /// 制作缩略图
        /// </summary>
        /// <param name="style">处理方式</param>
        public static void CreateThumbnail(string originalImagePath, string thumbnailPath, int width, int height, ThumbnailStyle style = ThumbnailStyle.HW)
        {
            // Declared outside the try so both catch and finally can release them; if FromFile
            // fails they are still null, which Dispose ignores.
            System.Drawing.Image originalImage = null;
            System.Drawing.Image destinationImg = null;
            System.Drawing.Graphics destinationGraphics = null;
            try
            {
                originalImage = System.Drawing.Image.FromFile(originalImagePath);
                // source_W and source_H are the output bitmap size, and originalImage_* is the
                // source rectangle, which defaults to the whole image; ThumbnailStyle.HW keeps
                // both, stretching the full image to width by height.
                int source_W = width;
                int source_H = height;
                //原始图片裁切图片
                int originalImage_X = 0, originalImage_Y = 0;
                int originalImage_W = originalImage.Width;
                int originalImage_H = originalImage.Height;

                //默认以给定高度与宽度处理
                switch (style)
                {
                    case ThumbnailStyle.W:
                        // W keeps the width and derives the height from the aspect ratio: 800x600
                        // with width 200 gives 600*200/800 = 150, truncated by integer division.
                        source_H = originalImage.Height * width / originalImage.Width;
                        break;
                    case ThumbnailStyle.H:
                        // H keeps the height and derives the width: 800x600 with height 300 gives
                        // 800*300/600 = 400.
                        source_W = originalImage.Width * height / originalImage.Height;
                        break;
                    case ThumbnailStyle.Cut:
                        // Cut keeps the requested size and takes a centred crop of the source with
                        // the target's aspect ratio. A wider source, such as 800x600 cut to
                        // 200x200, compares 1.33 > 1, so the crop is 600x600 starting at x =
                        // (800-600)/2 = 100.
                        if ((double)originalImage.Width / (double)originalImage.Height > (double)source_W / (double)source_H)
                        {
                            originalImage_H = originalImage.Height;
                            originalImage_W = originalImage.Height * source_W / source_H;
                            originalImage_Y = 0;
                            originalImage_X = (originalImage.Width - originalImage_W) / 2;
                        }
                        else
                        {
                            // A source that is taller or of equal ratio keeps its full width and
                            // is centred vertically: 600x800 cut to 200x200 gives a crop height of
                            // 600*200/200 = 600 at y = (800-600)/2 = 100.
                            originalImage_W = originalImage.Width;
                            originalImage_H = originalImage.Width * height / source_W;
                            originalImage_X = 0;
                            originalImage_Y = (originalImage.Height - originalImage_H) / 2;

                        }
                        break;
                }

                destinationImg = new System.Drawing.Bitmap(source_W, source_H);
                destinationGraphics = System.Drawing.Graphics.FromImage(destinationImg);
                destinationGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                destinationGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                destinationGraphics.Clear(Color.Transparent);
                // Scales the chosen source rectangle to fill the whole output bitmap, in pixel
                // units.
                destinationGraphics.DrawImage(originalImage, new Rectangle(0, 0, source_W, source_H),
                 new Rectangle(originalImage_X, originalImage_Y, originalImage_W, originalImage_H), GraphicsUnit.Pixel);
                // The output is written as JPEG whatever extension thumbnailPath has.
                destinationImg.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            catch (System.Exception ex)
            {
                Dispose(originalImage);
                Dispose(destinationImg);
                Dispose(destinationGraphics);
                throw ex;
            }
            finally
            {
                Dispose(originalImage);
                Dispose(destinationImg);
                Dispose(destinationGraphics);
            }
        }
        #endregion

        /// <summary>
        /// 截图图片，带保存路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="savePath"></param>
        /// <param name="showWidth"></param>
        /// <param name="showHeight"></param>
        /// <param name="cutWidth"></param>
        /// <param name="cutHeight"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public static void CutImage(string path, string savePath, float showWidth, float showHeight, float cutWidth, float cutHeight, float left, float top, int saveWidth, int saveHeight)
        {
            // Loads the file and delegates; the loaded image is disposed after the crop is saved.
            using (Image image = Image.FromFile(path))
            {
                CutImage(image, savePath, showWidth, showHeight, cutWidth, cutHeight, left, top, saveWidth, saveHeight);

            }
        }
        /// <summary>
        /// 截图图片，带保存路径
        /// </summary>
        /// <param name="formerlyImg"></param>
        /// <param name="savePath"></param>
        /// <param name="showWidth"></param>
        /// <param name="showHeight"></param>
        /// <param name="cutWidth"></param>
        /// <param name="cutHeight"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public static void CutImage(Image formerlyImg, string savePath, float showWidth, float showHeight, float cutWidth, float cutHeight, float left, float top, int saveWidth, int saveHeight)
        {
            // The output is a new saveWidth x saveHeight bitmap; the crop box arrives in display
            // coordinates and is rescaled below.
            using (Image image = new Bitmap(saveWidth, saveHeight))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {

                    int fw = formerlyImg.Width;
                    int fh = formerlyImg.Height;
                    // Rescaling happens only when the real width differs from showWidth; x values
                    // are then scaled by fw/showWidth and y values by fh/showHeight. For example,
                    // a 1000x800 image shown at 500x400 with a 100x100 box at (50, 20) becomes a
                    // 200x200 box at (100, 40).
                    if (fw != showWidth)
                    {
                        cutWidth = fw / showWidth * cutWidth;
                        cutHeight = fh / showHeight * cutHeight;
                        left = fw / showWidth * left;
                        top = fh / showHeight * top;
                    }
                    graphics.InterpolationMode = InterpolationMode.High;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.Clear(Color.Transparent);
                    // The int casts truncate fractional coordinates, and the source box is
                    // stretched to the full output size.
                    graphics.DrawImage(formerlyImg, new Rectangle(0, 0, saveWidth, saveHeight), new Rectangle((int)left, (int)top, (int)cutWidth, (int)cutHeight), GraphicsUnit.Pixel);
                    FileTools.IsDirectory(Path.GetDirectoryName(savePath), true, true);
                    // The output is saved as JPEG whatever extension savePath has.
                    image.Save(savePath, System.Drawing.Imaging.ImageFormat.Jpeg);

                }
            }

        }

        /// <summary>
        /// Returns a new Image built before the source file is disposed; the caller owns the result
        /// and must dispose it.
        /// </summary>
        private static Image CutImage(string path, float showWidth, float showHeight, float cutWidth, float cutHeight, float left, float top, int saveWidth, int saveHeight)
        {
            using (Image image = Image.FromFile(path))
            {
                return CutImage(image, showWidth, showHeight, cutWidth, cutHeight, left, top, saveWidth, saveHeight);
            }
        }

        /// <summary>
        /// Uses the same display-to-real rescaling as the saving overload, but returns the bitmap
        /// instead of writing it.
        /// </summary>
        private static Image CutImage(Image formerlyImg, float showWidth, float showHeight, float cutWidth, float cutHeight, float left, float top, int saveWidth, int saveHeight)
        {
            int fw = formerlyImg.Width;
            int fh = formerlyImg.Height;
            if (fw != showWidth)
            {
                cutWidth = fw / showWidth * cutWidth;
                cutHeight = fh / showHeight * cutHeight;
                left = fw / showWidth * left;
                top = fh / showHeight * top;
            }
            return CutImage(formerlyImg, new Rectangle(0, 0, saveWidth, saveHeight), new Rectangle((int)left, (int)top, (int)cutWidth, (int)cutHeight));
        }

        /// <summary> 
        /// 图片裁剪
        /// </summary> 
        /// <param name="formerlyImg">图片</param> 
        /// <param name="destRect">截屏区域范围</param>
        /// <param name="srcRect">图片被截取的区域范围</param> 
        /// <returns>图片</returns> 
        private static Image CutImage(Image formerlyImg, Rectangle destRect, Rectangle srcRect)
        {
            // The bitmap is not in a using block because it is the return value; only the Graphics
            // is disposed here.
            Bitmap bitmap = new Bitmap(destRect.Width, destRect.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.High;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.Clear(Color.Transparent);
                graphics.DrawImage(formerlyImg, destRect, srcRect, GraphicsUnit.Pixel);
                return bitmap;
            }
        }

        /// <summary>
        /// Crops every frame of an animated GIF into a new animated GIF. A path without a .gif
        /// extension (compared case-insensitively) goes to the JPEG CutImage, and so does a GIF
        /// with one frame.
        /// </summary>
        public static void CutGifImage(string path, string savePath, float showWidth, float showHeight, float cutWidth, float cutHeight, float left, float top, int saveWidth, int saveHeight)
        {
            if (!path.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase))
            {
                CutImage(path, savePath, showWidth, showHeight, cutWidth, cutHeight, left, top, saveWidth, saveHeight);
                return;
            }
            using (Image image = Image.FromFile(path))
            {
                // The frame count comes from the first frame dimension, and frames are then
                // selected along FrameDimension.Time.
                FrameDimension dimension = new FrameDimension(image.FrameDimensionsList[0]);//时间维度            
                int frameCount = image.GetFrameCount(dimension);
                if (frameCount == 1)//静态图
                {
                    CutImage(image, savePath, showWidth, showHeight, cutWidth, cutHeight, left, top, saveWidth, saveHeight);
                    return;
                }
                int fw = image.Width;
                int fh = image.Height;
                if (fw != showWidth)
                {
                    cutWidth = fw / showWidth * cutWidth;
                    cutHeight = fh / showHeight * cutHeight;
                    left = fw / showWidth * left;
                    top = fh / showHeight * top;
                }
                Rectangle destRect = new Rectangle(0, 0, saveWidth, saveHeight);
                Rectangle srcRect = new Rectangle((int)left, (int)top, (int)cutWidth, (int)cutHeight);
                // image2 receives the first frame and is the target of the multi-frame encoder;
                // newGif is the one canvas reused for every later frame.
                using (Image image2 = new Bitmap(saveWidth, saveHeight))
                {
                    using (Image newGif = new Bitmap(saveWidth, saveHeight))//图片缓存的第一张
                    {
                        using (Graphics graphics = Graphics.FromImage(image2))
                        {
                            using (Graphics graphics2 = Graphics.FromImage(newGif))//图片缓存的第一张
                            {
                                FrameDimension fd = FrameDimension.Time;
                                ImageCodecInfo gifEncoder = GetEncoder(ImageFormat.Gif);
                                Encoder myEncoder = Encoder.SaveFlag;
                                EncoderParameters myEncoderParameters = null;
                                // GDI+ multi-frame saving needs this order: Save with MultiFrame
                                // opens the file with frame 0, each SaveAdd with
                                // FrameDimensionTime appends one frame, and the final SaveAdd with
                                // Flush ends the sequence.
                                for (int f = 0; f < frameCount; f++)
                                {
                                    image.SelectActiveFrame(fd, f);
                                    // Frame 0 is drawn onto image2, receives the source's property
                                    // items through BindProperty, and starts the output file.
                                    if (f == 0)//当前的图层图片
                                    {
                                        graphics.CompositingQuality = CompositingQuality.HighQuality;
                                        //绘制效果,双三次混合插值法倍增(高质量，低速度)
                                        graphics.InterpolationMode = InterpolationMode.High;
                                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                                        //绘制图片在画板上，destRect是绘制的范围，srcRect是原图片绘制的范围
                                        graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
                                        // 第一幅图
                                        myEncoderParameters = new EncoderParameters(1);
                                        myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, (long)EncoderValue.MultiFrame);
                                        BindProperty(image, image2);
                                        image2.Save(savePath, gifEncoder, myEncoderParameters);
                                    }
                                    else
                                    {
                                        // newGif is never cleared between frames, so each later
                                        // frame is drawn over the pixels of the previous one.
                                        graphics2.CompositingQuality = CompositingQuality.HighQuality;
                                        //绘制效果,双三次混合插值法倍增(高质量，低速度)
                                        graphics2.InterpolationMode = InterpolationMode.High;
                                        graphics2.SmoothingMode = SmoothingMode.HighQuality;
                                        //绘制图片在画板上，destRect是绘制的范围，srcRect是原图片绘制的范围
                                        graphics2.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
                                        myEncoderParameters = new EncoderParameters(1);
                                        myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, (long)EncoderValue.FrameDimensionTime);
                                        // The source's property items are also copied onto each
                                        // appended frame before it is added.
                                        BindProperty(image, newGif);//第二幅开始的图，调用了上面定义的方法BindProperty
                                        image2.SaveAdd(newGif, myEncoderParameters);
                                    }
                                }
                                myEncoderParameters = new EncoderParameters(1);
                                myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, (long)EncoderValue.Flush);//刷新清空
                                // Flush closes the multi-frame sequence opened by the first Save.
                                image2.SaveAdd(myEncoderParameters);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans PropertyIdList for FrameDelayPropertyId; if the id is missing, the result is
        /// defValue.
        /// </summary>
        private static int GetImageFrameDelay(Image gif, int i, int defValue = 0)
        {
            for (int j = 0; j < gif.PropertyIdList.Length; j++)
            {
                if (((int)gif.PropertyIdList.GetValue(j)) == FrameDelayPropertyId)
                {
                    PropertyItem propItem = (PropertyItem)gif.PropertyItems.GetValue(j);
                    // Takes four bytes at offset i*4 of the property value as an Int32 in machine
                    // byte order and multiplies by 10; bytes 5,0,0,0 on a little-endian machine
                    // give 50. An i past the end of the value throws IndexOutOfRangeException.
                    int delay = (BitConverter.ToInt32(new byte[] { propItem.Value[i * 4], propItem.Value[1 + i * 4], propItem.Value[2 + i * 4], propItem.Value[3 + i * 4] }, 0)) * 10;
                    return delay;
                }
            }
            return defValue;
        }

        /// <summary>
        /// Searches linearly for the codec whose FormatID equals the format's Guid and returns null
        /// when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
        //编码实用程序成员，BindProperty作用是把该Gif图片的属性植入待写入数据文件的图片中.
        private static void BindProperty(Image source, Image target)
        {
            // Sets every property item of source on target; SetPropertyItem replaces any item on
            // target that has the same id.
            for (int i = 0; i < source.PropertyItems.Length; i++)
            {
                target.SetPropertyItem(source.PropertyItems[i]);
            }
        }


        /// <summary>
        /// Sizing modes for CreateThumbnail: HW stretches to both given dimensions, W and H keep
        /// one dimension and derive the other from the aspect ratio, and Cut takes a centred crop
        /// at the given size.
        /// </summary>
        public enum ThumbnailStyle
        {
            /// <summary>
            /// HW自动处理
            /// </summary>
            HW,
            /// <summary>
            /// 宽度优先
            /// </summary>
            W,
            /// <summary>
            /// 高度优先
            /// </summary>
            H,
            /// <summary>
            /// 裁剪模式
            /// </summary>
            Cut
        }

        /// <summary>
        /// Draws info.Word with an outline, optionally rotated, on a canvas sized from the measured
        /// text plus padding, and saves it as PNG.
        /// </summary>
        public static void CreateImageFeatures(ImageFeaturesInfo info)
        {
            // Scales the font size by 72/96 before building the Font, so 16 becomes 12; the scaled
            // value is stored back into info.FontSize.
            info.FontSize = info.FontSize / 96f * 72f;
            Font font = new Font(info.FontName, info.FontSize, info.FStyle);
            // Padding around the text is 14 px on the left and right and 9 px on the top and
            // bottom, so text measuring 100x20 gives a 128x38 box.
            int y = 9, x = 14;
            Point point = GetFontSize(info.Word, font);
            int width = point.X + x * 2, height = point.Y + y * 2;
            int rx = 0, ry = 0;
            if (info.PImageStyle == ImageStyle.Ellipse)
            {
                // Ellipse adds 20 px to each dimension and shifts the text by EllipsePaddingWidth
                // on both axes.
                width += 20;
                height += 20;
                rx = ImageFeaturesInfo.EllipsePaddingWidth;
                ry = ImageFeaturesInfo.EllipsePaddingWidth;
            }
            else if (info.PImageStyle == ImageStyle.Circle)
            {
                // Circle makes the box square at its larger side and moves the text down to centre
                // it: 100x20 text gives size 128 and ry = (128-20)/2 - 9 = 45, so the text top
                // lands at 54.
                var size = Math.Max(height, width);
                ry = (size - point.Y) / 2 - y;
                width = size;
                height = size;
            }

            // Item2 and Item3 are the canvas size that holds the box after rotation, and Item1 is
            // the horizontal shift that moves the rotated box back into view.
            Tuple<int, int, int> pint = NewRectangle(width, height, info.Rotate);
            Image image = null;
            Graphics graphics = null;
            SolidBrush brush = null;
            Pen pen = null;
            try
            {
                image = new Bitmap(pint.Item2, pint.Item3);
                graphics = Graphics.FromImage(image);
                brush = new SolidBrush(info.PColor);
                pen = new Pen(brush, ImageFeaturesInfo.Border);
                // Rotating about the origin swings the box's lower-left part to negative x; the
                // translation is appended after the rotation, so shifting by Item1 brings it back
                // onto the canvas.
                if (info.Rotate > 0)
                {
                    graphics.RotateTransform(info.Rotate);
                    graphics.TranslateTransform(pint.Item1, 0, MatrixOrder.Append);
                }
                graphics.DrawString(info.Word, font, brush, x + rx, y + ry);
                // Any style other than Rectangle gets an ellipse outline, so Circle draws a
                // circle. The outline is inset 2 px inside the unrotated box.
                if (info.PImageStyle == ImageStyle.Rectangle)
                {
                    graphics.DrawRectangle(pen, new Rectangle(2, 2, width - 4, height - 4));
                }
                else
                {
                    graphics.DrawEllipse(pen, new Rectangle(2, 2, width - 4, height - 4));
                }
                FileTools.CreateDirectory(info.SavePath);
                // PNG keeps the transparent background of the new bitmap outside the drawing.
                image.Save(info.SavePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                Dispose(image);
                Dispose(graphics);
                Dispose(brush);
                Dispose(pen);
                Dispose(font);
            }
        }

        /// <summary>
        /// Measures with WinForms TextRenderer and returns the size packed into a Point: X is the
        /// width and Y is the height.
        /// </summary>
        public static Point GetFontSize(string word, Font f)
        {
            var size = TextRenderer.MeasureText(word, f);
            return new Point(size.Width, size.Height);
        }

        /// <summary>
        /// 获取矩形的外切矩形
        /// </summary>
        public static Tuple<int, int, int> NewRectangle(int width, int height, int angle)
        {
            // Returns the bounding box of a width x height box rotated by angle degrees, as (x
            // shift, width, height). The angle is reduced mod 360, and any result <= 0, e.g. 360
            // or -30, returns the box unrotated with shift 0.
            angle = angle % 360;
            if (angle <= 0)
            {
                return Tuple.Create(0, width, height);
            }
            double a = angle * Math.PI / 180;
            double a2 = (90 - angle) * Math.PI / 180;
            double sin_a = Math.Sin(a), sin_a2 = Math.Sin(a2);
            // The rotated height is w*sin a + h*cos a, because sin(90-a) = cos a; the rotated
            // width is w*cos a + h*sin a, and the shift is h*sin a. For example, 100x50 at 30
            // degrees gives a shift of 25, a width of (int)(86.6+25) = 111 and a height of
            // (int)(50+43.3) = 93.
            double hy = sin_a * width;
            hy += sin_a2 * height;

            double sin_h = Math.Cos(a) * width;
            double sin_h2 = Math.Cos(a2);
            double sin_h3 = sin_h2 * height;
            return Tuple.Create((int)(sin_h3), (int)(sin_h + sin_h3), (int)(hy));
        }

        /// <summary>
        /// Null-tolerant dispose used by the catch and finally blocks above.
        /// </summary>
        public static void Dispose(IDisposable dispose)
        {
            if (dispose != null)
            {
                dispose.Dispose();
            }
        }
    }
}
