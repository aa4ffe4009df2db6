/*
 * Site-wide settings singleton loaded from SysManager.config through Manager; SysConfig in the
 * admin controller edits it and saves it back. Several comma-separated settings have setters that
 * build a split form: arrays for the three allowed-domain lists and a HashSet for font names. The
 * split forms carry XmlIgnore, so only the strings are stored, and the split forms are rebuilt by
 * the setters whenever a file is loaded.
 */
namespace TallaTor.Config
{
    using System;
    using System.Collections.Generic;
    using System.Framework;
    using System.Xml.Serialization;

    public class SysManager : Manager<SysManager>
    {
        private static SysManager _instance;
        private string _notFontName;
        private string _AllowImageSrcDomain;
        private string _AllowHrefDomain;
        private string _AllowEmbedDomain;

        public SysManager()
        {
        }

        /// <summary>
        /// The first access creates the instance and loads its file; later accesses return the same
        /// object without reloading.
        /// </summary>
        public static SysManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SysManager();
                    _instance.Serializer();
                }
                return _instance;
            }
        }

        public string SiteTitle { get; set; }

        public string SiteName { get; set; }

        public string KeyWord { get; set; }

        public string Description { get; set; }

        public bool RegisterOpenVerifycode { get; set; }

        public bool LoginOpenVerifycode { get; set; }

        public bool PostOpenVerifycode { get; set; }

        public bool AddTopicOpenVerifycode { get; set; }

        public string RegexMail { get; set; }

        public string RegexVCode { get; set; }

        public int AutoLoginSaveTime { get; set; }

        public int TopicPageSize { get; set; }

        public int PostPageSize { get; set; }

        public string Url { get; set; }

        public bool OpenMailValidUser { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// SysConfig stores 4 here when the form omits the field.
        /// </summary>
        public int ExtractTopicCount { get; set; }

        public int CreateForumCount { get; set; }

        public int CreateForumGroupCount { get; set; }

        public int CreateForumManagerCount { get; set; }

        public int CreateForumTagCount { get; set; }

        public int CreateTopicFeaturesCount { get; set; }

        public float TopicFeaturesIntegralPercentage { get; set; }

        public string RPath { get; set; }

        /// <summary>
        /// Each non-blank assignment builds a new set and drops duplicates, so "A,B,A" gives two
        /// entries. Names are not trimmed, so "A, B" stores "A" and " B". A blank value keeps the
        /// previous set, which is null until a non-blank value arrives.
        /// </summary>
        public string NoFontName
        {
            get
            {
                return _notFontName;
            }
            set
            {
                _notFontName = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    GetNoFontName = new HashSet<string>();
                    string[] array = _notFontName.Split(',');
                    foreach (string name in array)
                    {
                        if (!GetNoFontName.Contains(name))
                        {
                            GetNoFontName.Add(name);
                        }
                    }

                }
            }
        }

        [XmlIgnore]
        public HashSet<string> GetNoFontName { get; private set; }

        /// <summary>
        /// For "a.com,b.com" the array is {"a.com", "b.com"}. Entries are not trimmed, and a blank
        /// value leaves the previous array in place, so clearing the string does not clear the
        /// array.
        /// </summary>
        public string AllowImageSrcDomain
        {
            get
            {
                return _AllowImageSrcDomain;
            }
            set
            {
                _AllowImageSrcDomain = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    AllowImageSrcDomains = _AllowImageSrcDomain.Split(new char[] { ',' });
                }
            }
        }

        [XmlIgnore]
        public string[] AllowImageSrcDomains { get; private set; }

        /// <summary>
        /// Same split and blank-value rules as AllowImageSrcDomain.
        /// </summary>
        public string AllowHrefDomain
        {
            get
            {
                return _AllowHrefDomain;
            }
            set
            {
                _AllowHrefDomain = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    AllowHrefDomains = _AllowHrefDomain.Split(new char[] { ',' });
                }
            }
        }

        [XmlIgnore]
        public string[] AllowHrefDomains { get; private set; }

        /// <summary>
        /// Same split and blank-value rules as AllowImageSrcDomain.
        /// </summary>
        public string AllowEmbedDomain
        {
            get
            {
                return _AllowEmbedDomain;
            }
            set
            {
                _AllowEmbedDomain = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    AllowEmbedDomains = _AllowEmbedDomain.Split(new char[] { ',' });
                }
            }
        }

        [XmlIgnore]
        public string[] AllowEmbedDomains { get; private set; }


    }
}
