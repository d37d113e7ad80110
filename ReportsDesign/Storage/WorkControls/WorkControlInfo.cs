using System;
using System.Drawing;
using System.Xml.Serialization;
using PluginSdk.Tools;
using ProjectFramework.LinkedFiles;
using ProjectFramework.ModulesStoring;

namespace ReportsDesign.Storage.WorkControls
{
    /// <summary>
    /// Информация об установленном WorkControl-е, хранимая в WorkControls.xml
    /// </summary>
    public class WorkControlInfo : IWorkControlInfo, IIdentificable, IModuleStoreInfo
    {
        private string _typeIdentifier = string.Empty;
        private string _headerText = string.Empty;
        private bool _mustBeDesigned = false;
        private bool _putModulesToPacket = true;
        private string _modulesDirectory = string.Empty;
        private string _initialStreamsDirectory = string.Empty;
        private string _assemblyFileName = string.Empty;
        private string _assemblyName = string.Empty;
        private Version _assemblyVersion = new Version(0, 0, 0, 0);
        private string _className = string.Empty;
        private string _designerType = string.Empty;
        private string _compositionProviderType = string.Empty;
        private string _iconId = string.Empty;
        private LinkedImagesManager _imagesManager = new MemoryLinkedImageManager();

        [XmlAttribute]
        public string TypeIdentifier { get { return _typeIdentifier; } set { _typeIdentifier = value; } }

        [XmlAttribute]
        public string HeaderText { get { return _headerText; } set { _headerText = value; } }

        [XmlAttribute]
        public bool MustBeDesigned { get { return _mustBeDesigned; } set { _mustBeDesigned = value; } }

        [XmlAttribute]
        public bool PutModulesToPacket { get { return _putModulesToPacket; } set { _putModulesToPacket = value; } }

        [XmlAttribute]
        public string ModulesDirectory { get { return _modulesDirectory; } set { _modulesDirectory = value; } }

        [XmlAttribute]
        public string InitialStreamsDirectory { get { return _initialStreamsDirectory; } set { _initialStreamsDirectory = value; } }

        [XmlAttribute]
        public string AssemblyFileName { get { return _assemblyFileName; } set { _assemblyFileName = value; } }

        [XmlAttribute]
        public string AssemblyName { get { return _assemblyName; } set { _assemblyName = value; } }

        [XmlIgnore]
        public Version AssemblyVersion { get { return _assemblyVersion; } set { _assemblyVersion = value; } }

        [XmlAttribute("AssemblyVersion")]
        public string AssemblyVersionStr { get { return _assemblyVersion.ToString(); } set { _assemblyVersion = new Version(value); } }

        [XmlAttribute]
        public string ClassName { get { return _className; } set { _className = value; } }

        [XmlAttribute]
        public string DesignerType { get { return _designerType; } set { _designerType = value; } }

        [XmlAttribute]
        public string CompositionProviderType { get { return _compositionProviderType; } set { _compositionProviderType = value; } }

        [XmlAttribute]
        public string IconId { get { return _iconId; } set { _iconId = value; } }

        [XmlIgnore]
        public Image Icon { get { return ImagesManager.GetIcon(IconId); } set { IconId = ImagesManager.SetIcon(IconId, value); } }

        internal LinkedImagesManager ImagesManager
        {
            get { return _imagesManager; }
            set
            {
                // Иконка переносится в новый менеджер
                Image icon = null;
                if (_imagesManager != null && Icon != null)
                {
                    icon = Icon;
                    Icon = null;
                }
                _imagesManager = value ?? new MemoryLinkedImageManager();
                if (icon != null)
                    Icon = icon;
            }
        }

        public string Id { get { return _typeIdentifier; } }
    }
}
