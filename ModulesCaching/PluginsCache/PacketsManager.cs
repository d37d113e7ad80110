/*
 * Keeps a cache directory of installed plugin packets, listed in an XML descriptor that records
 * each packet's plugin id and its subdirectory. The constructor loads that descriptor, or starts a
 * new list, then builds an InstalledPlugin for each entry and drops entries that fail to load.
 * InstallPacket extracts a packet into its own subdirectory and checks the required host version.
 * It replaces an equal or older installed build through UninstallPlugin, records the packet and
 * saves the descriptor. UninstallPlugin removes the entry, saves the descriptor and deletes the
 * subdirectory. Both first check that the descriptor file can be opened for writing, and both
 * raise events around the list change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ModulesCaching.Exceptions;
using PluginInterfaces.Common;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ReportContentManaging.Tools;
using ReportPluginInstall;

namespace ModulesCaching.PluginsCache
{
    /// <summary>
    /// Расширение плагинов
    /// </summary>
    public class PacketsManager
    {
        #region Const

        /// <summary>
        /// Name of the descriptor file kept directly inside the base directory, next to the packet
        /// subdirectories.
        /// </summary>
        private const string InstalledPacketsShortInfoFileName = "Descriptor.xml";
        #endregion

        #region Fields

        private readonly string _baseDirectory;
        /// <summary>
        /// List of installed packets looked up by plugin id through ContainsId, the id indexer and
        /// RemoveById; it is the content written to the descriptor file by save.
        /// </summary>
        private readonly KeyedList<InstalledPacketInfo> _installedPackets;

        #endregion

        #region Properties
        private string InstalledPacketsShortInfoFile
        {
            get
            {
                return Path.Combine(_baseDirectory, InstalledPacketsShortInfoFileName);
            }
        }

        /// <summary>
        /// dirName is the relative name held in InstalledPacketInfo.PacketDirectoryName, so packets
        /// stay addressable if the base directory is given as another path.
        /// </summary>
        private string getInstalledPacketDirectoryFullPath(string dirName)
        {
            return Path.Combine(_baseDirectory, dirName);
        }

        /// <summary>
        /// While this stays null, validatePacketContent skips the host version check for every
        /// packet.
        /// </summary>
        private Version _hostVersion = null;

        /// <summary>
        /// Возвращает или задает версию хоста
        /// </summary>
        /// <remarks>
        /// Версия хоста позволяет выполнять проверку рабочего контрола
        /// на совместимость с версией хоста
        /// </remarks>
        public Version HostVersion
        {
            get { return _hostVersion; }
            set { _hostVersion = value; }
        }

        
        /// <summary>
        /// Used with string.Format: {0} receives the version the packet requires, {1} the current
        /// HostVersion.
        /// </summary>
        private string _hostVersionNotSupportedMsgFmt = "Версия хоста не поддерживается. Требуется {0}, установлена {1}.";

        /// <summary>
        /// Возвращает или задает формат сообщения об ошибке первышения версии
        /// </summary>
        public string HostVersionNotSupportedMsgFmt
        {
            get { return _hostVersionNotSupportedMsgFmt; }
            set { _hostVersionNotSupportedMsgFmt = value; }
        }
        #endregion

        private void fillPacketsInfo()
        {
            

            // Iterates over an array copy because entries are removed from _installedPackets
            // inside the loop. The removals are not saved here, so the descriptor file still lists
            // them until the next save.
            var installedPackets = _installedPackets.ToArray();
            
            for (var i = 0; i < installedPackets.Length; ++i)
            {
                var installedPacketInfo = installedPackets[i];
                var packetDirectory = getInstalledPacketDirectoryFullPath(installedPacketInfo.PacketDirectoryName);

                try
                {
                    // Any exception while reading the packet directory drops that packet from the
                    // in-memory list instead of failing the whole constructor.
                    installedPacketInfo.Plugin = new InstalledPlugin(packetDirectory);
                }
                catch(Exception e)
                {
                    Trace.WriteLine("Не удалось загрузить информацию о шаблоне с Id = " + installedPacketInfo.PluginId + " : " + e);
                    _installedPackets.Remove(installedPacketInfo);
                }
            }
        }

        #region Constructor
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PacketsManager"/>.
        /// </summary>
        /// <param name="baseDirectory">Путь к папке кеширования</param>
        public PacketsManager(string baseDirectory)
        {
            _baseDirectory = baseDirectory;

            // The directory must exist before the descriptor is loaded or later written.
            FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);

            // Assigning the readonly field through an out argument is allowed because this runs in
            // the constructor.
            XmlFileStorer.LoadFromXmlFileOrCreateNew(InstalledPacketsShortInfoFile, out _installedPackets);
            
            // Needs the list loaded first, since it fills in the Plugin of each loaded entry.
            fillPacketsInfo();
        }
        #endregion

        #region Events

        private InstalledPluginsListChangedDelegate pluginInstalled;
        private InstalledPluginsListChangedDelegate pluginUninstalling;
        private PluginUninstalledDelegate pluginUninstalled;

        /// <summary>
        /// Возникает при установке нового шаблона
        /// </summary>
        public event InstalledPluginsListChangedDelegate PluginInstalled
        {
            // Lock-free subscription: read the current delegate, build the combined one, and store
            // it only if the field still holds what was read. If another thread changed it in
            // between, CompareExchange returns a different value and the loop retries. The other
            // accessors below follow the same pattern.
            add
            {
                InstalledPluginsListChangedDelegate oldValue, originalValue;
                do
                {
                    originalValue = pluginInstalled;
                    InstalledPluginsListChangedDelegate newValue = (InstalledPluginsListChangedDelegate)System.Delegate.Combine(originalValue, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref pluginInstalled, newValue, originalValue);
                }
                while (oldValue != originalValue);
            }
            remove
            {
                InstalledPluginsListChangedDelegate oldValue, originalValue;
                do
                {
                    originalValue = pluginInstalled;
                    InstalledPluginsListChangedDelegate newValue = (InstalledPluginsListChangedDelegate)System.Delegate.Remove(originalValue, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref pluginInstalled, newValue, originalValue);
                }
                while (oldValue != originalValue);
            }
        }


        /// <summary>
        /// Возникает перед удалением плагина
        /// </summary>
        public event InstalledPluginsListChangedDelegate PluginUninstalling
        {
            add
            {
                InstalledPluginsListChangedDelegate oldValue, originalValue;
                do
                {
                    originalValue = pluginUninstalling;
                    InstalledPluginsListChangedDelegate newValue = (InstalledPluginsListChangedDelegate)System.Delegate.Combine(originalValue, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref pluginUninstalling, newValue, originalValue);
                }
                while (oldValue != originalValue);
            }
            remove
            {
                InstalledPluginsListChangedDelegate oldValue, originalValue;
                do
                {
                    originalValue = pluginUninstalling;
                    InstalledPluginsListChangedDelegate newValue = (InstalledPluginsListChangedDelegate)System.Delegate.Remove(originalValue, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref pluginUninstalling, newValue, originalValue);
                }
                while (oldValue != originalValue);
            }
        }




        /// <summary>
        /// Возникает после удаления плагина
        /// </summary>
        public event PluginUninstalledDelegate PluginUninstalled
        {
            add
            {
                PluginUninstalledDelegate oldValue, originalValue;
                do
                {
                    originalValue = pluginUninstalled;
                    PluginUninstalledDelegate newValue = (PluginUninstalledDelegate)System.Delegate.Combine(originalValue, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref pluginUninstalled, newValue, originalValue);
                }
                while (oldValue != originalValue);
            }
            remove
            {
                PluginUninstalledDelegate oldValue, originalValue;
                do
                {
                    originalValue = pluginUninstalled;
                    PluginUninstalledDelegate newValue = (PluginUninstalledDelegate)System.Delegate.Remove(originalValue, value);
                    oldValue = System.Threading.Interlocked.CompareExchange(ref pluginUninstalled, newValue, originalValue);
                }
                while (oldValue != originalValue);
            }
        }

        #endregion

        #region Fires events
        private void firePluginInstalled(InstalledPlugin plugin)
        {
            // The assertion is checked only in debug builds; release builds pass a null plugin
            // through to the event arguments.
            Debug.Assert(plugin != null);

            if (pluginInstalled != null)
                pluginInstalled(this, new InstalledPluginsListChangedEventArgs(plugin));
        }

        private void firePluginUninstalling(InstalledPlugin plugin)
        {
            Debug.Assert(plugin != null);

            if (pluginUninstalling != null)
                pluginUninstalling(this, new InstalledPluginsListChangedEventArgs(plugin));
        }

        /// <summary>
        /// Only the id is passed, because by this point the packet entry has been removed.
        /// </summary>
        private void firePluginUninstalled(string pluginId)
        {
            if (pluginUninstalled != null)
                pluginUninstalled(this, new PluginUninstalledEventArgs(pluginId));
        }
        #endregion

        #region Install, uninstall
        private void checkPluginInstalled(string pluginId)
        {
            // Throws a plain Exception rather than a dedicated type, so callers cannot tell this
            // case apart by exception type.
            if (!_installedPackets.ContainsId(pluginId))
                throw new Exception("Плагин с таким Id не установлен : " + pluginId);
        }

        private void resolveInstalledPlugin(PluginPacketInfo packetInfo)
        {

            // A plugin id that is not installed needs no resolution and the install proceeds.
            if (!_installedPackets.ContainsId(packetInfo.PluginId))
                return;

            var existingPlugin = _installedPackets[packetInfo.PluginId].Plugin;

            // Only a strictly newer installed build blocks the install. For example, installed 5
            // with incoming 3 throws, while installed 3 with incoming 3 or 4 uninstalls the old
            // one and continues.
            if (existingPlugin.BuildInfo.BuildVersion > packetInfo.BuildInfo.BuildVersion)
                throw new PluginAlreadyInstalledException("Установка более поздней версии плагина запрещена", existingPlugin);

            // Runs the full uninstall, with its events, save and directory removal, before the new
            // packet is added.
            UninstallPlugin(packetInfo.PluginId);
        }

        private void validatePacketContent(PluginPacketInfo packetInfo, string packetDirectory)
        {
            Debug.Assert(packetInfo != null);
            Debug.Assert(Directory.Exists(packetDirectory));

            // The check runs only when both versions are known. For example, host 2.0 with
            // required 2.1 throws a message formatted from HostVersionNotSupportedMsgFmt, and host
            // 2.1 passes.
            if (HostVersion != null && packetInfo.RequiredHostVersion != null && HostVersion < packetInfo.RequiredHostVersion)
                throw new Exception(string.Format(HostVersionNotSupportedMsgFmt, packetInfo.RequiredHostVersion, HostVersion));

        }

        /// <summary>
        /// Выполняет установку плагина
        /// </summary>
        /// <param name="packetFile">Файл пакета, загруженного при обновлении</param>
        /// <exception cref="PluginAlreadyInstalledException">Плагин уже был установлен ранее</exception>
        public void InstallPacket(string packetFile)
        {
            // Fails early with StorageReadonlyException before any directory is created.
            checkDescriptorFileWriteable();

            var packet = new InstalledPacketInfo();

            packet.PacketDirectoryName = PluginSdk.Persistance.FileSystemTools.GetFreeDirectoryName(_baseDirectory, packet.PluginId);
            var packetDirectory = getInstalledPacketDirectoryFullPath(packet.PacketDirectoryName);
            // The directory is created before extraction so that the catch block below always has
            // a directory to remove.
            Directory.CreateDirectory(packetDirectory);
            
            // On any failure the entry is taken out of the list, where Remove on a packet never
            // added has no effect, and its directory is deleted before the exception is rethrown.
            // A previous version already removed by resolveInstalledPlugin is not restored.
            try
            {
                PacketManager.ExtractPacketToFolder(packetFile, packetDirectory);
                var packetInfo = PluginPacketInfo.LoadFromDirectory(packetDirectory);

                validatePacketContent(packetInfo, packetDirectory);
                resolveInstalledPlugin(packetInfo);

                // The id is taken from the packet's own info, so it is set only after extraction
                // and loading succeed.
                packet.PluginId = packetInfo.PluginId;
                packet.Plugin = new InstalledPlugin(packetDirectory);

                _installedPackets.Add(packet);
                // A failed save throws StorageReadonlyException and leads into the rollback in the
                // catch block.
                save();
            }
            catch
            {
                _installedPackets.Remove(packet);
                PluginSdk.Persistance.FileSystemTools.SafelyRemoveDirectory(packetDirectory);
                throw;
            }

            // Raised outside the try, so an exception from a handler does not undo the
            // installation.
            firePluginInstalled(packet.Plugin);
        }


        /// <summary>
        /// Выполняет удаление плагина
        /// </summary>
        /// <param name="pluginId">Идентификатор плагина</param>
        public void UninstallPlugin(string pluginId)
        {
            // The order matters: writability and presence are checked first. PluginUninstalling
            // runs while the plugin is still listed and its files exist. Then the list is saved,
            // the files are deleted, and PluginUninstalled reports only the id.
            checkDescriptorFileWriteable();
            checkPluginInstalled(pluginId);
            var packet = _installedPackets[pluginId];

            firePluginUninstalling(packet.Plugin); // Событие должно срабатывать до удаления

            _installedPackets.RemoveById(pluginId);
            save();

            PluginSdk.Persistance.FileSystemTools.SafelyRemoveDirectory(getInstalledPacketDirectoryFullPath(packet.PacketDirectoryName));

            firePluginUninstalled(pluginId);
        }

        #endregion

        #region Save, load

        /// <summary>
        /// Сохраняет дескриптор, производит проверку доступа на запись
        /// </summary>
        /// <exception cref="StorageReadonlyException">Директория или хранилище недоступна на запись</exception>
        private void checkDescriptorFileWriteable()
        {
            try
            {
                // File.OpenWrite creates the file if it is missing and opens it without
                // truncating, so this probes write access without changing the content.
                File.OpenWrite(InstalledPacketsShortInfoFile).Dispose();
            }
            catch (Exception e)
            {
                throw new StorageReadonlyException(e);
            }
        }


        private void save()
        {
            save(false);
        }

        /// <summary>
        /// With ignoreErrors the failure is only traced. Otherwise it is wrapped in
        /// StorageReadonlyException, which is how save() behaves.
        /// </summary>
        private void save(bool ignoreErrors)
        {
            try
            {
                XmlFileStorer.SaveToXmlFile(InstalledPacketsShortInfoFile, _installedPackets);
            }
            catch (Exception e)
            {
                if (!ignoreErrors)
                    throw new StorageReadonlyException(e);
                else
                    Trace.WriteLine("Не удалось сохранить файл: " + e);
            }
        }

        #endregion

        #region Get installed packets

        /// <summary>
        /// Возвращает список установленных плагинов
        /// </summary>
        public List<InstalledPlugin> GetInstalledPlugins()
        {
            // Returns a new list sized to the packet count, so callers changing it do not alter
            // _installedPackets.
            var result = new List<InstalledPlugin>(_installedPackets.Count);


            foreach (var info in _installedPackets)
            {
                result.Add(info.Plugin);                
            }
            
            return result;
        }

        /// <summary>
        /// Возвращает информацию о плагине с указанным Id,
        /// если плагин не установлен - возвращается null
        /// </summary>
        public InstalledPlugin GetInstalledPlugin(string pluginId)
        {
            // Returns null for an unknown id instead of throwing as checkPluginInstalled does.
            if (_installedPackets.ContainsId(pluginId))
                return _installedPackets[pluginId].Plugin;
            return null;
        }

        #endregion

    }

    ///<summary>
    /// Информация о событии обновлении списка установленных плагинов
    ///</summary>
    public class InstalledPluginsListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the plugin that was installed or is about to be uninstalled; it is fixed at
        /// construction.
        /// </summary>
        private readonly InstalledPlugin _plugin;

        public InstalledPluginsListChangedEventArgs(InstalledPlugin plugin)
        {
            _plugin = plugin;
        }

        public InstalledPlugin Plugin
        {
            get { return _plugin; }
        }
    }

    ///<summary>
    /// Событие удаления плагина
    ///</summary>
    public class PluginUninstalledEventArgs : EventArgs
    {
        /// <summary>
        /// The id of the plugin that was removed, since its InstalledPlugin no longer exists in the
        /// list.
        /// </summary>
        private readonly string _pluginId;

        public PluginUninstalledEventArgs(string pluginId)
        {
            _pluginId = pluginId;
        }

        public string PluginId
        {
            get { return _pluginId; }
        }
    }
}
