using System;
using System.Xml.Serialization;

namespace ModulesCaching.PluginsCache
{
    /// <summary>
    /// Дескриптор кэшированной публикации
    /// </summary>
    public class CachedPublicationDescriptor
    {
        /// <summary>
        /// Имя директории, в которой лежит публикация
        /// </summary>
        private string _directoryName = string.Empty;

        /// <summary>
        /// DateTime.MinValue means no check has been recorded yet. Both values are written as XML
        /// attributes, so renaming the properties changes the stored format.
        /// </summary>
        private DateTime _lastUpdateCheck = DateTime.MinValue;
        private DateTime _lastTryUpdateCheck = DateTime.MinValue;

        /// <summary>
        /// Возвращает или задает время последней проверки на обновления
        /// </summary>
        [XmlAttribute]
        public DateTime LastUpdateCheck
        {
            get { return _lastUpdateCheck; }
            set { _lastUpdateCheck = value; }
        }

        /// <summary>
        ///  Возвращает или задает время последней проверки на обновления
        /// </summary>
        [XmlAttribute]
        public DateTime LastTryUpdateCheck
        {
            get { return _lastTryUpdateCheck; }
            set { _lastTryUpdateCheck = value; }
        }

        /// <summary>
        /// Возвращает или задает имя директории, в которой лежит публикация
        /// </summary>
        [XmlAttribute]
        public string DirectoryName
        {
            // Starts as an empty string rather than null, and the setter accepts any value, null
            // included.
            get { return _directoryName; }
            set { _directoryName = value; }
        }

    }
}
