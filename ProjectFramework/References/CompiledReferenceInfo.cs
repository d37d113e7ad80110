using System;
using System.Xml.Serialization;

namespace ProjectFramework.References
{
    public class CompiledReferenceInfo : ICompiledReferenceInfo
    {
        private Version _version = new Version(0, 0, 0, 0);
        private DateTime _compilationDate = DateTime.Now;

        [XmlIgnore]
        public Version Version 
        {
            get { return _version; }
            set { _version = value; }
        }

        [XmlAttribute]
        public string VersionStr
        {
            get { return _version.ToString(); }
            // Parsing keeps the component count: "1.2" becomes a Version with build and revision
            // -1, and ToString returns "1.2" again.
            set { _version = new Version(value); }
        }

        [XmlAttribute]
        public DateTime CompilationDate
        {
            get { return _compilationDate; }
            set { _compilationDate = value; }
        }


        public CompiledReferenceInfo() { }
        public CompiledReferenceInfo(ICompiledReferenceInfo toClone)
        {
            Version = toClone.Version;
            CompilationDate = toClone.CompilationDate;
        }
    }    
}
