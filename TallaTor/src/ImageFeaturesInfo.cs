using System.Drawing;

namespace TallaTor
{
    /// <summary>
    /// Settings for one generated image: the text with its font, size and style, the width and
    /// height, colour, shape style, rotation in degrees and save path. The ellipse padding and
    /// border are constants, so every instance shares them and none can change them.
    /// </summary>
    public class ImageFeaturesInfo
    {
        /// <summary>
        /// 椭圆的边距
        /// </summary>
        public const int EllipsePaddingWidth = 10;

        /// <summary>
        /// 方框边距
        /// </summary>
        public const int Border = 4;

        /// <summary>
        /// 保存路径
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 返回所需的文字
        /// </summary>
        public string Word { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        public float FontSize { get; set; }

        /// <summary>
        /// 返回所需的字体
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// 返回所需的字体样式 ( Bold|Italic|Regular|Strikeout|Underline )
        /// </summary>
        public FontStyle FStyle { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 返回所需颜色
        /// </summary>
        public Color PColor { get; set; }

        /// <summary>
        /// 返回所需的样式 (overwrite | skirt | oval | square)
        /// </summary>
        public ImageStyle PImageStyle { get; set; }

        /// <summary>
        /// 旋转多少度
        /// </summary>
        public int Rotate { get; set; }
    }
}
