/*
 * Lazily created singleton for image upload settings. On first access to Instance, the Manager
 * base loads it from App_Data/configs/ImageManager.config, and a missing file makes that first
 * access throw.
 */
namespace TallaTor.Config
{
    using System.Framework;
    using System.Xml.Serialization;

    public class ImageManager : Manager<ImageManager>
    {
        private static ImageManager _instance;

        public ImageManager()
        {
        }

        public static ImageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImageManager();
                    _instance.Serializer();
                }
                return _instance;
            }
        }

        public string ImgExt { get; set; }

        public int ImageMaxSize { get; set; }

        public int HeadWidth { get; set; }

        public int HeadHegiht { get; set; }

        public int TopicMinWidth { get; set; }

        public int TopicMinHeight { get; set; }

    }
}
