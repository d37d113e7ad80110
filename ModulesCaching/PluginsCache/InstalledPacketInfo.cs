using System.Xml.Serialization;
using PluginSdk.Exceptions;
using PluginSdk.Tools;

namespace ModulesCaching.PluginsCache
{
    /// <summary>
    /// Информация об установленном пакете
    /// </summary>
    public class InstalledPacketInfo : IIdentificable
    {
        /// <summary>
        /// Возвращает или задает идентификатор плагина
        /// </summary>
        [XmlAttribute]
        public string PluginId
        {
            get { return _pluginId; }
            // Write-once: after a non-empty value is stored, any later assignment throws. Setting
            // null or empty leaves it open, so XML loading can still fill it once.
            set
            {
                if (!string.IsNullOrEmpty(_pluginId))
                    throw new ReadonlyFieldSetException("PluginId");
                _pluginId = value;
            }
        }

        /// <summary>
        /// Возвращает или задает имя директории, в которую установлен плагин
        /// </summary>
        [XmlAttribute]
        public string PacketDirectoryName
        {
            get { return _packetDirectoryName; }
            set { _packetDirectoryName = value; }
        }



        /// <summary>
        /// Возвращает или задает плагин
        /// </summary>
        [XmlIgnore]
        public InstalledPlugin Plugin
        {
            get { return _plugin; }
            set
            {
                if (_plugin != null)
                    throw new ReadonlyFieldSetException("Plugin");
                _plugin = value;
            }
        }

        /// <summary>
        /// IIdentificable key with the same value as PluginId, empty until that is set.
        /// </summary>
        public string Id
        {
            get
            {
                return _pluginId;
            }
        }

        private string _pluginId = string.Empty;
        private string _packetDirectoryName = string.Empty;
        private InstalledPlugin _plugin = null;

    }
}
