using System;
using System.Xml.Serialization;

namespace ReportsDesign.Storage.Publications
{
    /// <summary>
    /// Описательная информация о публикации
    /// </summary>
    public class PublicationDescription : IPublicationDescription
    {
        /// <summary>
        /// Starts as null, so VersionStr throws a NullReferenceException on serialization until
        /// Version is assigned by the clone constructor, by the setter or by deserialization.
        /// </summary>
        private Version _version = null;

        private string _description = string.Empty;

        /// <summary>
        /// A default-constructed description gets the local time of creation, and the deserializer
        /// then overwrites it with the stored attribute.
        /// </summary>
        private DateTime _date = DateTime.Now;


        /// <summary>
        /// Версия публикации.
        /// </summary>
        [XmlIgnore]
        public Version Version{ get{ return _version; } set{ _version = value; } }

        /// <summary>
        /// Версия публикации в строковом представлении. Сделано, чтобы избежать проблем с различными сериализаторами.
        /// </summary>
        [XmlAttribute("Version")]
        public string VersionStr { get { return _version.ToString(); } set { _version = new Version(value); } }

		/// <summary>
		/// Описание публикации.
		/// </summary>
		[XmlAttribute]
		public string Description { get { return _description;  } set { _description = value; } }

		/// <summary>
		/// Дата публикации.
		/// </summary>
		[XmlAttribute]
		public DateTime Date { get { return _date; } set { _date = value; }  }

        /// <summary>
        /// Общий конструктор должен быть, для сериализации
        /// </summary>
        public PublicationDescription() { }

        /// <summary>
        /// Конструктор клонирования
        /// </summary>
        /// <param name="toClone"></param>
        public PublicationDescription(IPublicationDescription toClone)
        {
            Date = toClone.Date;
            Description = toClone.Description;
            // The Version reference is shared, not copied; System.Version is immutable, so sharing
            // it is harmless.
            Version = toClone.Version;
        }
    }
}
