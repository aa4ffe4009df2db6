/*
 * Settings singleton for secret and HTML-filter values, loaded through Manager from
 * SecreteManager.config. The comma-separated tag lists are split into arrays inside their setters,
 * so XML loading and later assignments keep the array form in step with the string.
 */
namespace TallaTor.Config
{
    using System;
    using System.Framework;
    using System.Xml.Serialization;

    public class SecreteManager : Manager<SecreteManager>
    {
        private string _allowHtmlTag;
        private static SecreteManager _instance;
        private string _noEndHtmlTag;

        public SecreteManager()
        {
        }

        public static SecreteManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SecreteManager();
                    _instance.Serializer();
                }
                return _instance;
            }
        }

        public string UploadDirectory { get; set; }

        public string PassWrodKeyCode { get; set; }

        /// <summary>
        /// Split keeps empty entries and spaces, so "b,,i" gives "b", "" and "i". A blank value
        /// leaves the previous array, which stays null until a non-blank value is set.
        /// </summary>
        public string AllowHtmlTag
        {
            get
            {
                return _allowHtmlTag;
            }
            set
            {
                _allowHtmlTag = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    AllowHtmlTags = _allowHtmlTag.Split(new char[] { ',' });
                }
            }
        }

        /// <summary>
        /// Excluded from XML; rebuilt from AllowHtmlTag each time a non-blank value is assigned.
        /// </summary>
        [XmlIgnore]
        public string[] AllowHtmlTags { get; private set; }

        /// <summary>
        /// Same split rules as AllowHtmlTag.
        /// </summary>
        public string NoEndHtmlTag
        {
            get
            {
                return _noEndHtmlTag;
            }
            set
            {
                _noEndHtmlTag = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    NoEndHtmlTags = _noEndHtmlTag.Split(new char[] { ',' });
                }
            }
        }

        [XmlIgnore]
        public string[] NoEndHtmlTags { get; private set; }
    }
}
