using System;
using System.Xml.Serialization;
using PluginSdk.Tools;
using ProjectFramework.ModulesStoring;


namespace ReportsDesign.Storage.WorkControlDataDesigners
{
    ///<summary>
    /// Назначение: Информация о WorkControlDataDesignerInfo
    ///</summary> 
    public class WorkControlDataDesignerInfo : IWorkControlDataDesignerInfo, IIdentificable, IModuleStoreInfo
    {
        private string _typeIdentifier          = string.Empty;
        private string _modulesDirectory        = string.Empty;
        private string _assemblyFileName       = string.Empty;
        private string _assemblyName             = string.Empty;
        private Version _assemblyVersion        = new Version(0, 0, 0, 0);
        private string _className               = string.Empty;


        [XmlAttribute]
        public string TypeIdentifier
        {
            get { return _typeIdentifier; }
            set { _typeIdentifier = value; }
        }

        [XmlAttribute]
        public string ModulesDirectory
        {
            get { return _modulesDirectory; }
            set { _modulesDirectory= value; }
        }

        [XmlAttribute]
        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        [XmlAttribute]
        public string AssemblyFileName
        {
            get { return _assemblyFileName; }
            set { _assemblyFileName = value; }
        }

        /// <summary>
        /// The version is kept out of the XML as an object and is written as a string through
        /// AssemblyVersionStr.
        /// </summary>
        [XmlIgnore]
        public Version AssemblyVersion
        {
            get { return _assemblyVersion; }
            set { _assemblyVersion = value; }
        }

        [XmlAttribute("AssemblyVersion")]
        public string AssemblyVersionStr
        {
            get { return _assemblyVersion.ToString(); }
            // A missing or malformed string makes the Version constructor throw, so a bad
            // descriptor fails to load.
            set { _assemblyVersion = new Version(value); }
        }

        [XmlAttribute]
        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }


        #region IIdentificable Members

        /// <summary>
        /// The identifier used as the key in keyed lists is the type identifier.
        /// </summary>
        public string Id
        {
            get { return _typeIdentifier; }
        }

        #endregion
    }

}
