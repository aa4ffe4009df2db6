/*
 * Shape choices for an image container, stored as fixed integer values.
 */
namespace TallaTor
{
    /// <summary>
    /// 图片容器形状
    /// </summary>
    public enum ImageStyle
    {
        Rectangle = 0,
        Ellipse = 1,
        Circle = 2
    }
}
