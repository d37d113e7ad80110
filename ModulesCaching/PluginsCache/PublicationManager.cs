using System;
using System.Diagnostics;
using System.IO;
using ModulesCaching.Exceptions;
using PluginSdk.Persistance;
using ReportContentManaging.Tools;
using ReportsDesign.Storage;
using ReportsDesign.Storage.Publications;

namespace ModulesCaching.PluginsCache
{
    /// <summary>
    /// Менеджер кэшированной публикации.
    /// </summary>
    public class PublicationManager
    {

        #region Constants
        /// <summary>
        /// Имя файла для хранения информации об установленных пакетах
        /// </summary>
        private const string DescriptorFileName = "Descriptor.xml";
        #endregion

        #region Fields

        private SinglePublication _cachedPublication;
        private readonly string _baseDirectory;
        private readonly CachedPublicationDescriptor _descriptor;
        #endregion

        #region Properties
        private string DescriptorFile
        {
            get
            {
                return Path.Combine(_baseDirectory, DescriptorFileName);
            }
        }

        #endregion

        private string GetPublicationDirectoryFullPath(string dirName)
        {
            return Path.Combine(_baseDirectory, dirName);
        }


        #region Constructor
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PublicationManager"/>.
        /// </summary>
        /// <param name="baseDirectory">Путь к папке кеширования</param>
        public PublicationManager(string baseDirectory)
        {
            if (string.IsNullOrEmpty(baseDirectory))
                throw new ArgumentNullException("baseDirectory");

            FileSystemTools.CreateDirectoryIfNotExist(baseDirectory);
            _baseDirectory = baseDirectory;

            XmlFileStorer.LoadFromXmlFileOrCreateNew(DescriptorFile, out _descriptor);

            if (!string.IsNullOrEmpty(_descriptor.DirectoryName))
            {
                try
                {
                    _cachedPublication = new SinglePublication(GetPublicationDirectoryFullPath(_descriptor.DirectoryName));
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Не удалось загрузить информацию о публикациях: " + e);
                }
            }
        }
        #endregion

        #region Cache publication and check

        private EventHandler lastUpdateCheckChanged;

        public event EventHandler LastUpdateCheckChanged
        {
            add { lastUpdateCheckChanged += value; }
            remove { lastUpdateCheckChanged -= value; }
        }

        private void FireLastUpdateCheckChanged()
        {
            if (lastUpdateCheckChanged != null)
                lastUpdateCheckChanged(this, EventArgs.Empty);
        }

        private PublicationCachedDelegate publicationCached;

        /// <summary>
        /// Возникает при загрузке и кэшировании публикации.
        /// </summary>
        public event PublicationCachedDelegate PublicationCached
        {
            add { publicationCached += value; }
            remove { publicationCached -= value; }
        }

        private void FirePublicationCached()
        {
            if (publicationCached != null)
                publicationCached(this, EventArgs.Empty);
        }

        /// <summary>
        /// Время последней проверки
        /// </summary>
        public DateTime LastUpdateCheck
        {
            get
            {
                return _descriptor.LastUpdateCheck;
            }
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлено ли время последней проверки
        /// </summary>
        public bool LastUpdateCheckSetted
        {
            get
            {
                return LastUpdateCheck != DateTime.MinValue;
            }
        }

        /// <summary>
        /// Время последней проверки на обновление
        /// </summary>
        public DateTime LastTryUpdateCheck
        {
            get
            {
                return _descriptor.LastTryUpdateCheck;
            }
        }

        /// <summary>
        /// Возвращает значение, указывающее, установлено ли время последней проверки на обновление.
        /// </summary>
        public bool LastTryUpdateCheckSetted
        {
            get
            {
                return LastTryUpdateCheck != DateTime.MinValue;
            }
        }


        /// <summary>
        /// Обновляет информацию о последней проверке. 
        /// Включается только время последней проверки на обновления в таблице времен
        /// последнего обновления.
        /// </summary>
        public void RefreshLastUpdateCheck()
        {    
            _descriptor.LastUpdateCheck = DateTime.Now;
            save(true);
            FireLastUpdateCheckChanged();
        }

        /// <summary>
        /// Обновляет время последней проверки на обновления.
        /// </summary>
        public void RefreshLastTryUpdateCheck()
        {
            _descriptor.LastTryUpdateCheck = DateTime.Now;
            save(true);
        }

        /// <summary>
        /// Выполняет кэширование обновлений с сервера
        /// </summary>
        /// <param name="lastPublicationFile">Файл последней публикации</param>
        public void CachePublication(string lastPublicationFile)
        {
            CachePublication(lastPublicationFile, false);
        }

        /// <summary>
        /// Выполняет кэширование обновлений с сервера
        /// </summary>
        /// <param name="lastPublicationFile">Файл последней публикации</param>
        /// <param name="forceUpdate">Значение, указывающее, требуется ли обновить публикацию
        /// даже в том случае, если публикация уже загружена, и номера версий совпадают</param>
        public void CachePublication(string lastPublicationFile, bool forceUpdate)
        {
            checkDescriptorFileWriteable();

            var directory = FileSystemTools.GetFreeDirectoryName(_baseDirectory, DateTime.Now.ToShortDateString());

            var directoryPath = GetPublicationDirectoryFullPath(directory);

            PacketManager.ExtractPacketToFolder(lastPublicationFile, directoryPath);

            SinglePublication publication = null;
            var oldPublication = _cachedPublication;
            var oldDirName = _descriptor.DirectoryName;

            try
            {
                publication = new SinglePublication(directoryPath);

                // Проверяем версию кэшированного пакета
                var refreshIsNeeded = forceUpdate || !CachedPublicationIsActual(publication.PublicationDescription.Version) ;
                // Данный пакет уже
                if (!refreshIsNeeded)
                    throw new Exception("Список плагинов в актуальном состоянии и не требует обновления");

                _cachedPublication = publication;
                _descriptor.DirectoryName = directory;

                save();

                // Сохраняем и удаляем старую директорию
                if (!string.IsNullOrEmpty(oldDirName) && oldDirName != _descriptor.DirectoryName)
                    FileSystemTools.SafelyRemoveDirectory(GetPublicationDirectoryFullPath(oldDirName));

            }
            catch
            {
                _cachedPublication = oldPublication;
                _descriptor.DirectoryName = oldDirName;
                FileSystemTools.SafelyRemoveDirectory(directoryPath);
                throw;
            }


            FirePublicationCached();
        }




        /// <summary>
        /// Сохраняет дескриптор, производит проверку доступа на запись
        /// </summary>
        /// <exception cref="StorageReadonlyException">Директория или хранилище недоступна на запись</exception>
        private void checkDescriptorFileWriteable()
        {
            try
            {
                File.OpenWrite(DescriptorFile).Dispose();
            }
            catch(Exception e)
            {
                throw new StorageReadonlyException(e);
            }
        }

        private void save()
        {
            save(false);
        }

        private void save(bool ignoreErrors)
        {
            try
            {
                XmlFileStorer.SaveToXmlFile(DescriptorFile, _descriptor);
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


        /// <summary>
        /// Проверяет, является ли кэшированная публикация последней
        /// </summary>
        /// <param name="lastPublicationVersion">Текущая версия публикации</param>
        /// <returns>Значение, указывающее, является ли кэшированная публикация последней</returns>
        public bool CachedPublicationIsActual(Version lastPublicationVersion)
        {
            return _cachedPublication != null && (_cachedPublication.PublicationDescription.Version >= lastPublicationVersion);
        }

        /// <summary>
        /// Возвращает или задает кэшированную публикацию
        /// </summary>
        public SinglePublication CachedPublication
        {
            get { return _cachedPublication; }
        }
    }
}
