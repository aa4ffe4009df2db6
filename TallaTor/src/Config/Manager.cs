/*
 * Generic base for XML-backed settings. The constructor fixes the file path from the type name,
 * Serializer loads that file into Info and throws if it is absent, Reset reloads it, and Save
 * writes either this object or a given value back to the same path.
 */
namespace TallaTor.Config
{
    using System;
    using System.Framework;
    using System.Xml.Serialization;

    public class Manager<T>
    {
        private string _path;

        public Manager()
        {
            _path = FileTools.GetMapPath("~/App_Data/configs/" + typeof(T).Name + ".config");
        }

        protected void Serializer()
        {
            if (FileTools.Exists(_path, true))
            {
                Info = SerializerHelp.XmlFTT<T>(_path);
            }
            else
            {
                throw new Exception("无法找到文件：" + _path);
            }
        }

        public void Reset()
        {
            Serializer();
        }

        /// <summary>
        /// Excluded from XML, so a saved object does not also write out its loaded copy.
        /// </summary>
        [XmlIgnore]
        public T Info { get; private set; }

        public void Save(object value)
        {
            SerializerHelp.XmlOTF(value, _path);
        }

        public void Save()
        {
            SerializerHelp.XmlOTF(this, _path);
        }

        public void Start()
        {
        }
    }
}
