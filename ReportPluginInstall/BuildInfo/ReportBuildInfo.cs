/*
 * Holds one plugin build's version, publication level, description, build date, minimum-support
 * flag and compatible platform versions, shaped for XML serialization. Versions are kept as
 * Version objects, and the serializer sees them only through string attributes: BuildVersionStr
 * parses the build version, and CompatibleVersionsStr joins or splits the compatible list on ';'.
 * CompatibleVersionsStr and CompatibleVersionList both read and write the same readonly list,
 * while CompatibleVersions hands out a separate array copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace ReportPluginInstall.BuildInfo
{
    /// <summary>
    /// Информация о версии плагина 
    /// </summary>
    public class ReportBuildInfo : IReadonlyReportBuildInfo
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor; the field initializers give a null
        /// version, empty description, Public level, the current time and an empty list.
        /// </summary>
        public ReportBuildInfo()
        {
        }

        public ReportBuildInfo(IReadonlyReportBuildInfo info)
        {
            this.BuildDate = info.BuildDate;
            this.BuildDescription = info.BuildDescription;
            this.BuildVersion = info.BuildVersion;
            this.PublicationLevel = info.PublicationLevel;
            // IsMinSupportedVersion is not part of the interface, so a copy always starts with it
            // false.
            this.CompatibleVersionList.AddRange(info.CompatibleVersions);
        }

        /// <summary>
        /// Must be set before serializing, because the BuildVersionStr getter dereferences it.
        /// </summary>
        private Version _buildVersion = null;

        /// <summary>
        /// Собственно версия плагина
        /// </summary>
        [XmlIgnore]
        public Version BuildVersion
        {
            get { return this._buildVersion; }
            set { this._buildVersion = value; }
        }

        private string _buildDescription = string.Empty;

        private bool _isMinSupportedVersion = false;
        /// <summary>
        /// Флаг, что этот плагин считается первой версией, начиная с которой идет предоставление поддержки.
        /// Если среди всех плагинов найден IsMinSupportedVersion = true, то поддержка всех версий ниже данного прекращается.
        /// </summary>
        [XmlAttribute]
        public bool IsMinSupportedVersion
        {
            get { return this._isMinSupportedVersion; }
            set { this._isMinSupportedVersion = value; }
        }

        /// <summary>
        /// Public is used whenever the XML has no PublicationLevel attribute.
        /// </summary>
        private PublicationLevel _buildLevel = PublicationLevel.Public;
        /// <summary>
        /// Уровень публичности собранной версии плагина (внутренний релиз | Внешний релиз)
        /// </summary>
        [XmlAttribute]
        public PublicationLevel PublicationLevel
        {
            get { return this._buildLevel; }
            set { this._buildLevel = value; }
        }

        /// <summary>
        /// Версия плагина в виде строки
        /// </summary>
        [XmlAttribute( "BuildVersion" )]
        public string BuildVersionStr
        {
            get { return this._buildVersion.ToString(); } 
            // Parsing goes through the Version constructor, which throws on malformed text;
            // "1.2.3" becomes major 1, minor 2, build 3.
            set { this._buildVersion = new Version( value ); }
        }	

        /// <summary>
        /// Описание версии
        /// </summary>
        [XmlAttribute]
        public string BuildDescription
        {
            get { return this._buildDescription; }
            set { this._buildDescription = value; }
        }

        /// <summary>
        /// Local time of construction; deserialization overwrites it only when the attribute is
        /// present.
        /// </summary>
        private DateTime _buildDate = DateTime.Now;
        /// <summary>
        /// Дата сборки версии
        /// </summary>
        [XmlAttribute]
        public DateTime BuildDate
        {
            get { return this._buildDate; }
            set { this._buildDate = value; }
        }

        private readonly List<Version> _compatibleVersionList = new List<Version>();

        public const Char VersionDelimChar = ';';

        [XmlAttribute]
        public String CompatibleVersionsStr
        {
            get 
            {
                StringBuilder sb = new StringBuilder();
                foreach (Version version in this._compatibleVersionList)
                {
                    // The delimiter goes only between entries, so versions 1.0 and 2.1.5 give
                    // "1.0;2.1.5", and an empty list gives "".
                    if (sb.Length > 0)
                        sb.Append(VersionDelimChar);
                    sb.Append(version.ToString());
                }
                return sb.ToString();
            }
            set
            {
                // Parsing into a temporary list first means a malformed entry throws before the
                // stored list is cleared, so the old versions survive.
                List<Version> versions = new List<Version>();
                if (!String.IsNullOrEmpty(value))
                {
                    // Empty pieces are dropped, so "1.0;;2.0;" yields two versions; a null or
                    // empty value clears the list.
                    string[] parts = value.Split(new char[] { VersionDelimChar }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < parts.Length; ++i)
                    {
                        versions.Add(new Version(parts[i]));
                    }
                }

                this._compatibleVersionList.Clear();
                this._compatibleVersionList.AddRange(versions);
            }
        }

        [XmlIgnore]
        public List<Version> CompatibleVersionList
        {
            // Returns the live list, so callers can add or remove versions directly, as the copy
            // constructor does.
            get { return this._compatibleVersionList; }
        }

        [XmlIgnore]
        public Version[] CompatibleVersions
        {
            // A new array is built on every call, so changing it does not affect the stored list.
            get { return this._compatibleVersionList.ToArray(); }
        }
    }
    
}
