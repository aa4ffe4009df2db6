using System.Framework;
using System.Framework.Http;
using System.Web;
using TallaTor.Config;
using TallaTor.Entity;
using TallaTor.Pages;

namespace TallaTor.Entity
{
    /// <summary>
    /// Cut_None is the first member, so it is the default value of an unset CutImageType.
    /// </summary>
    public enum CutImageType
    {
        /// <summary>
        /// 不裁剪
        /// </summary>
        Cut_None,
        /// <summary>
        /// 按照高裁剪
        /// </summary>
        Cut_H,
        /// <summary>
        /// 按照宽裁剪
        /// </summary>
        Cut_W,
        /// <summary>
        /// 按照宽或高最短的边来设置左边
        /// </summary>
        Cut_WH
    }


}
