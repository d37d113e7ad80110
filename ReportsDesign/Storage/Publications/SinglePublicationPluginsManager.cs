using System.Collections.Generic;
using ProjectFramework.LinkedFiles;
using PluginSdk.Tools;
using System.IO;
using PluginSdk.Persistance;
using ReportsDesign.Storage.Published;
using ProjectFramework.Common;
using ReportsDesign.Storage.ReportProject;
using ReportPluginInstall.BuildInfo;

namespace ReportsDesign.Storage.Publications
{
    /// <summary>
    /// Менеджер плагинов в составе одной публикации
    /// </summary>
    public class SinglePublicationPluginsManager
    {
        private const string ImagesDirName = "Icons";

        /// <summary>
        /// Файл со списком доступных плагинов
        /// </summary>
        private const string PluginsListFileName = "PluginsList.xml";
        
        /// <summary>
        /// Менеджер привязанных изображений
        /// </summary>
        private readonly LinkedImagesManager _linkedImages = null;

        /// <summary>
        /// Список опубликованных плагинов
        /// </summary>
        private KeyedList<PublicatedPluginInfo> _publicatedPlugins;

        /// <summary>
        /// Директория, содержащая данные о плагинах
        /// </summary>
        private readonly string _rootDirectory = null;

        /// <summary>
        /// Директория, в которой хранятся файлы-ссылки на изображения
        /// </summary>
        private string _imagesDir
        {
            get 
            {
                return Path.Combine(_rootDirectory, ImagesDirName);
            }
        }

        /// <summary>
        /// Создает новый менеджер целиком из существующей директории
        /// </summary>
        /// <param name="rootDirectory"></param>
        public SinglePublicationPluginsManager(string rootDirectory)
        {
            _rootDirectory = rootDirectory;

            // The images folder is derived from the root directory, which is set first; the image
            // manager must exist before the list is loaded, because loading hands it to every
            // item.
            _linkedImages = new FolderLinkedImagesManager(_imagesDir);

            // If the list file is missing, an empty list is created, so a new directory gives a
            // manager with no plugins.
            LoadPublicatedPluginsList();
        }

        /// <summary>
        /// Корневая папка менеджера. Там лежат все данные, с которыми он работает
        /// </summary>
        private string RootDirectory
        {
            get
            {
                // Reading this property creates the root folder when it is missing, so saving the
                // plugin list works on a fresh directory.
                FileSystemTools.CreateDirectoryIfNotExist(_rootDirectory);
                return _rootDirectory;
            }
        }

        /// <summary>
        /// Файл, в котором хранятся данные о плагинах
        /// </summary>
        private string _pluginsListFile
        {
            get { return Path.Combine(RootDirectory, PluginsListFileName); }
        }

        /// <summary>
        /// Загружает список публикуемых плагинов
        /// </summary>
        private void LoadPublicatedPluginsList()
        {
            XmlFileStorer.LoadFromXmlFileOrCreateNew(_pluginsListFile, out _publicatedPlugins);

            // Handlers are attached after loading, so items read from the file do not raise
            // ItemAdded; the loop below gives them the image manager instead.
            _publicatedPlugins.ItemAdded += new KeyedListChangedDelegate<PublicatedPluginInfo>(PluginPublicated);
            _publicatedPlugins.ItemRemoving += new KeyedListChangedDelegate<PublicatedPluginInfo>(PluginUnpublicated);

            foreach (PublicatedPluginInfo info in _publicatedPlugins)
            {
                info.ImagesManager = _linkedImages;
            }
        }

        /// <summary>
        /// Метод, содержащий действия над объектами по удалению опубликованных плагинов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PluginUnpublicated(KeyedList<PublicatedPluginInfo> sender, KeyedListChangedEventArgs<PublicatedPluginInfo> e)
        {
            // Plugins are never meant to be removed from a publication, so any removal asserts in
            // debug builds.
            System.Diagnostics.Debug.Assert(false, "Сюда не должны попасть");
        }

        /// <summary>
        /// Метод, содержащий действия над объектами, по вносу опубликованных плагинов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginPublicated(KeyedList<PublicatedPluginInfo> sender, KeyedListChangedEventArgs<PublicatedPluginInfo> e)
        {
            // Every newly added plugin shares this publication's image manager, so its icon
            // resolves inside this folder.
            e.Item.ImagesManager = _linkedImages;
        }

        /// <summary>
        /// Регистрирует публикацию плагина в данном случае
        /// Создает единственную запись о публикации плагина.
        /// Лишний раз не копирует информацию (так как она все равно совпадет), 
        /// устанавливает только свои карты привязки для иконки.
        /// Возвращает зарегистрированную информацию.
        /// </summary>
        /// <param name="fromProject"></param>
        /// <param name="buildPubLevel">Уровень публикации, для которого выбирать информацию о сборке</param>
        /// <returns></returns>
        internal IPublicatedPluginInfo RegisterPublicatedPlugin(IReportProjectInfo fromProject, PublicationLevel buildPubLevel)
        {
            // A new info object is always created; callers such as RegisterPluginIfNew are
            // expected to check for an existing id first, because Add runs with no check here.
            PublicatedPluginInfo pluginInfo = new PublicatedPluginInfo();
            pluginInfo.PluginId = fromProject.PluginId;
            pluginInfo.ShortDescription = fromProject.ShortDescription;
            pluginInfo.FullDescription = fromProject.FullDescription;
            // The build info is copied from the last build for the requested level. If there is no
            // such build, a null value is passed on to ReportBuildInfo, so callers check for one
            // beforehand.
            pluginInfo.BuildInfo = new ReportBuildInfo(fromProject.GetLastBuildInfo(buildPubLevel));
            pluginInfo.Icon = fromProject.Icon;
            pluginInfo.AcceptEmbeddedOnly = fromProject.AcceptEmbeddedOnly;
            pluginInfo.RequiredHostVersion = fromProject.RequiredHostVersion;
            pluginInfo.MinSupportedVersion = fromProject.MinSupportedVersion;

            _publicatedPlugins.Add(pluginInfo);

            return pluginInfo;
        }

        /// <summary>
        /// Возвращает информацию об установленных плагинах в виде списка
        /// </summary>
        /// <returns></returns>
        public List<IPublicatedPluginInfo> GetPublicatedPlugins()
        {
            return Tools.ElementsToList<PublicatedPluginInfo, IPublicatedPluginInfo>(_publicatedPlugins);
        }

        /// <summary>
        /// Возвращает информацию о плагине, если таковой есть
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IPublicatedPluginInfo GetPublicatedPluginInfo(string id)
        {
            return Tools.GetElementInfo<PublicatedPluginInfo, IPublicatedPluginInfo>(id, _publicatedPlugins);
        }

        /// <summary>
        /// Сохраняет все изменения, включая: список публикуемых плагинов и привязанные изображения
        /// </summary>
        public void Save()
        {
            XmlFileStorer.SaveToXmlFile(_pluginsListFile, _publicatedPlugins);
        }
    }
}
