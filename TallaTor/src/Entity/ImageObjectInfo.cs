using System;

namespace TallaTor.Entity
{
    /// <summary>
    /// 图片配置
    /// </summary>
    public class ImageObjectInfo
    {
        /// <summary>
        /// 标识
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 裁剪模式
        /// </summary>
        public CutImageType Type { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 默认路径
        /// </summary>
        public string DefaultPath { get; set; }
    }
}
