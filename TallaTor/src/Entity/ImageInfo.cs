namespace TallaTor.Entity
{
    /// <summary>
    /// 上传图片
    /// </summary>
    public class ImageInfo
    {

        /// <summary>
        /// String identifier, separate from the integer ID below; nothing in this class keeps the
        /// two in step.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// 图片名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 裁剪模式
        /// </summary>
        public CutImageType CutType { get; set; }
        /// <summary>
        /// 裁剪大小
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 裁剪大小
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 保存路径,支持多个路径，用逗号隔开
        /// </summary>
        public string Path { get; set; }
    }
}
