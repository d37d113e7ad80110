/*
 * Pairs a directory name, written as an XML attribute, with the compiled reference information
 * published in it; both start non-null, as an empty string and a new CompiledReferenceInfo.
 */
using System.Xml.Serialization;
using ProjectFramework.References;


namespace ReportsDesign.Storage.References
{
    public class ReferencesPublicationLocationInfo
    {
        private string _directoryName = string.Empty;
        private CompiledReferenceInfo _referencesInfo = new CompiledReferenceInfo();

        [XmlAttribute]
        public string DirectoryName
        {
            get { return _directoryName; }
            set { _directoryName = value; }
        }

        public CompiledReferenceInfo ReferencesInfo
        {
            get { return _referencesInfo; }
            set { _referencesInfo = value; }
        }
    }
}
