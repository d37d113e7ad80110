/*
 * Describes one work control for XML: its type identifier, composition provider type, assembly
 * file name and class name, each written as an attribute and defaulting to an empty string.
 */
using System;
using System.Xml.Serialization;
using PluginSdk.Tools;

namespace ReportPluginInstall.WorkControlsInfo
{
    public class ReportWorkControlInfo : IReportWorkControlInfo, IIdentificable
    {
        private string _typeIdentifier = String.Empty;

        [XmlAttribute]
        public string TypeIdentifier
        {
            get { return this._typeIdentifier; }
            set { this._typeIdentifier = value; }
        }

        private string _compositionProviderType = String.Empty;

        [XmlAttribute]
        public string CompositionProviderType
        {
            get { return this._compositionProviderType; }
            set { this._compositionProviderType = value; }
        }

        private string _assemblyFileName = String.Empty;

        [XmlAttribute]
        public string AssemblyFileName
        {
            get { return this._assemblyFileName; }
            set { this._assemblyFileName = value; }
        }

        private string _className = String.Empty;

        [XmlAttribute]
        public string ClassName
        {
            get { return this._className; }
            set { this._className = value; }
        }

        /// <summary>
        /// Mirrors TypeIdentifier to satisfy IIdentificable, so the entry's key changes whenever
        /// TypeIdentifier is set; being get-only, it is not written to XML.
        /// </summary>
        public string Id
        {
            get { return this._typeIdentifier; }
        }
    }
}
