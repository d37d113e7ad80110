using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Serialization;
using PluginInterfaces.Common;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ReportContentManaging.Report.DataManager.Helpers;

namespace ReportContentManaging.Report.DataManager
{
    /// <summary>
    /// Стандартный менеджер хранения данных. Все вложения сораняются в zip - файл.
    /// </summary>
    public class StdZipDataManager : DataManagerBase, IDisposable
    {
        #region static fields and methods

        private static readonly XmlSerializer _serStreamIds = XmlSerializersFactory.GetSerializer(typeof (StreamIdToFileNameInfo[]));

        private const string StreamsListFileName = "_content.xml";

        private static readonly XmlSerializer _serManagerIds =
            XmlSerializersFactory.GetSerializer(typeof (DataManagerIdToFolderNameInfo[]));

        private const string ChildManagersListFileName = "_childManagers.xml";

        public static void InitType()
        {
        }

        #endregion

        /// <summary>
        /// Создает новый экземпляр
        /// </summary>
        /// <param name="parent">Родительский менеджер. Если указан null, то произойдет ошибка</param>
        /// <param name="subfolderName">Имя папки в составе которой будет создан менеджер. Должно уже существовать</param>
        /// <param name="createNew">Существует ли данная папка, или требуется ее создать</param>
        private StdZipDataManager(StdZipDataManager parent, string subfolderName, bool createNew)
        {
            System.Diagnostics.Debug.Assert(parent != null);
            _isChildManager = true;
            // The child keeps no stream of its own, only the parent's package. Because of this its
            // Dispose does nothing.
            _zip = parent._zip;
            _readonly = parent._readonly;
            // The folder path ends with a backslash, so entry names can be appended to it
            // directly. A child of "A\" with folder "B" gives "A\B\" and parts such as
            // "A\B\_content.xml".
            _subfolderFullPath = parent._subfolderFullPath + subfolderName + "\\";

            // A new child folder has no index yet, so an empty one is written. An existing child
            // must already have one, or the load throws "report damaged".
            if(createNew)
                SaveDataToListFile();
            else
                loadDataFromListFile();

            // The child list is optional. When _childManagers.xml is missing, the manager simply
            // has no children.
            loadDataFromChildManagersListFileIfPresent();
        }

        /// <summary>
        /// Создает новый экземпляр менеджера
        /// </summary>
        /// <param name="reportFile">Излдание, для которогоп роизводится работа</param>
        public StdZipDataManager(string reportFile) : this(reportFile, false)
        {
            
        }

        /// <summary>
        /// Создает новый экземпляр менеджера
        /// </summary>
        /// <param name="reportFile">Излдание, для которогоп роизводится работа</param>
        /// <param name="forceReadonly">Принудительное открытие данных в режиме Readonly</param>
        public StdZipDataManager(string reportFile, bool forceReadonly)
        {
            _reportFile = reportFile;

            try
            {
                if (forceReadonly)
                {
                    _zip = (ZipPackage) Package.Open(reportFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    _readonly = true;

                    loadDataFromListFile();
                    loadDataFromChildManagersListFileIfPresent();
                    return;
                }


                if(!File.Exists(reportFile))
                {
                    // CreateNew fails if the file appears between the File.Exists check and this
                    // line, so an existing report is never truncated here.
                    _fsZip = new FileStream(reportFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
                    _zip = (ZipPackage)Package.Open(_fsZip, FileMode.Create, FileAccess.ReadWrite);

                    // A new package gets an empty index at once. The loads in the other branches
                    // throw when the index part is missing.
                    SaveDataToListFile();
                }
                else
                {
                    try
                    {
                        _fsZip = new FileStream(reportFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                        _zip = (ZipPackage)Package.Open(_fsZip, FileMode.Open, FileAccess.ReadWrite);
                    }
                    catch
                    {
                        //не удается монопольно открыть файл на запись
                        if(_fsZip != null)
                        {
                            // The stream was opened, but Package.Open rejected its contents. The
                            // file is there and writable but is not a valid package, so the error
                            // is rethrown and there is no read-only fallback.
                            _fsZip.Dispose();
                            _fsZip = null;
                            throw;
                        }

                        // Reached only when the FileStream itself could not be opened, for example
                        // because another process holds the file for writing. The package is then
                        // opened by path for reading, and the manager switches to read-only mode
                        // instead of failing.
                        _zip = (ZipPackage)Package.Open(reportFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                        _readonly = true;
                    }

                    loadDataFromListFile();
                    loadDataFromChildManagersListFileIfPresent();

                }
            }
            catch
            {
                //обеспечение безопасной работы
                Dispose();
                throw;
            }

            
        }

        /// <summary>
        /// Признак того, что менеджер открыт в режиме "только для чтения"
        /// </summary>
        public override bool IsReadonly
        {
            get { return _readonly; }
        }

        /// <summary>
        /// Возвращает информацию о том, где расположен вхранилищи данных менеджера (в случае если данные одного
        /// менеджера расположены в нескольких физических хранилищах, должен быть возвращен путь к корневому хранилищу)
        /// </summary>
        public override string DataLocation
        {
            get { return _reportFile; }
        }

        /// <summary>
        /// Освобождает ресурсы выделенные в рамках данного менеджера
        /// </summary>
        public void Dispose()
        {
            // A child shares the root's package, so closing it here would close the whole report.
            // Only the root closes the package and the stream.
            if (_isChildManager)
                return;
                                   
            if (_zip != null)
                _zip.Close();

            if (_fsZip != null)
                _fsZip.Dispose();
        }

        #region common fields

        //путь к файлу отчета
        private readonly string _reportFile;

        //информация о файлах в якастве которых хранятся данные
        private readonly Dictionary<string, string> _fileNameByItemId = new Dictionary<string, string>();

        //признак того, что менеджер получен в режиме Readonly (например запрошена попытка записи, или открываемый файл находится в readonly-режиме)
        private readonly bool _readonly = false;

        //файловый поток архива (задается только у корневого менеджера, открытого на запись)
        private readonly Stream _fsZip = null;

        //zip - менеджер, работающий в рамках родительского файлового потока (может работать и без него при инициализации родительским потоком с FileAccess.Read)
        private readonly ZipPackage _zip = null;

        #endregion

        #region fields for child manager 

        //данный менеджер является дочерним менеджером данных
        private readonly bool _isChildManager = false;

        //путь в составе архива до папки, ассоциированной с данным менеджером
        private readonly string _subfolderFullPath = string.Empty;

        //менеджеры дочерних данных
        private readonly Dictionary<string, string> _dataManagersWithFolder = new Dictionary<string, string>();

        //кеширует дочерний менеджер при первом к нему обращении
        private readonly Dictionary<string, StdZipDataManager> _cachedChildDataManagers = new Dictionary<string, StdZipDataManager>();

        #endregion 



        #region IDataManager implementation

        private readonly object _syncRoot = new object();

        private void loadDataFromListFile()
        {
            Uri uri = getPartUri(StreamsListFileName);

            if (!_zip.PartExists(uri))
            {
                // A missing content index is treated as a damaged report. Only a new manager, root
                // or child, writes the index before anything reads it.
                throw new Exception("Отчет поврежден");
            }


            using (Stream listFile = _zip.GetPart(uri).GetStream(FileMode.Open, FileAccess.Read))
            {
                StreamIdToFileNameInfo[] streamIds = (StreamIdToFileNameInfo[]) _serStreamIds.Deserialize(listFile);
                foreach (StreamIdToFileNameInfo itemInfo in streamIds)
                {
                    // Dictionary.Add throws on a duplicate StreamId, so an index with a repeated
                    // id cannot be loaded.
                    _fileNameByItemId.Add(itemInfo.StreamId, itemInfo.FileName);
                }
            }
        }

        private Uri getPartUri(string entryName)
        {
            // The backslash path is passed to CreatePartUri, which turns it into a part URI under
            // the package root.
            return PackUriHelper.CreatePartUri(new Uri(_subfolderFullPath + entryName, UriKind.Relative));
        }

        private static void copyStream(Stream from, Stream to)
        {
            const int BufSize = 32768;
            byte[] buf = new byte[BufSize];

            while (true)
            {
                int read = from.Read(buf, 0, buf.Length);
                if(read <= 0)
                    break;

                to.Write(buf, 0, read);
                // The target is flushed after every 32 KB block. A source of zero length leaves
                // the part empty.
                to.Flush();
            }
        }

        private void writeZipStream(Stream stream, string entryName)
        {
            if(IsReadonly)
                throw new Exception("Файл доступен только для чтения");
            
            // Creating the part, writing its stream and flushing run as one step under the lock.
            // Reads in GetStreamData take the same lock.
            lock (_syncRoot)
            {

                Uri uri = getPartUri(entryName);

                if (!_zip.PartExists(uri))
                {
                    _zip.CreatePart(uri, "application/octet-stream");
                    // The part is flushed right after it is created, before any data is written to
                    // it.
                    _zip.Flush();
                }

                // FileMode.Create replaces the part's previous contents, so a shorter write leaves
                // no old tail behind.
                using (var dataStream = _zip.GetPart(uri).GetStream(FileMode.Create))
                {
                    copyStream(stream, dataStream);
                }

                _zip.Flush();
            }
        }

        private void SaveDataToListFile()
        {
            List<StreamIdToFileNameInfo> streamIds = new List<StreamIdToFileNameInfo>();
            foreach (KeyValuePair<string, string> keyValuePair in _fileNameByItemId)
            {
                streamIds.Add(new StreamIdToFileNameInfo(keyValuePair.Key, keyValuePair.Value));
            }


            using (MemoryStream ms = new MemoryStream())
            {
                _serStreamIds.Serialize(ms, streamIds.ToArray());
                ms.Position = 0;

                // The index is written as a whole through writeZipStream, so any change to the
                // index on a read-only manager throws there.
                writeZipStream(ms, StreamsListFileName);
            }
        }

        /// <summary>
        /// Возвращает данные из хранилища данных.
        /// </summary>
        /// <param name="streamId">Уникальный идентификатор данных</param>
        /// <param name="reader">Обработчик открытого потока данных</param>
        public override void GetStreamData(string streamId, StreamHandleDelegate reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            lock (_syncRoot)
            {
                string fileName;
                if (!_fileNameByItemId.TryGetValue(streamId, out fileName))
                    throw new Exception("Элемент с данным Id не размещен (" + streamId + "). Предварительно необходимо выполнить AllocateItemData()");

                if (!_zip.PartExists(getPartUri(fileName)))
                    throw new Exception("Не найден физический поток для " + streamId);

                using (var stream = _zip.GetPart(getPartUri(fileName)).GetStream(FileMode.Open, FileAccess.Read))
                {
                    reader(stream);
                }
            }
        }

        /// <summary>
        /// Записывает данные в хранилище данных.
        /// </summary>
        /// <param name="itemId">Уникальный идентификатор данных</param>
        /// <param name="readableStream">Поток для записи данных. После окончания использования данного потока, он будет оставлен
        /// в конце потока.</param>
        public override void SetStreamData(string itemId, Stream readableStream)
        {
            string fileName;
            // An item must be allocated first. Writing never creates an index entry.
            if (!_fileNameByItemId.TryGetValue(itemId, out fileName))
                throw new Exception("Элемент с данным Id не размещен. Предварительно необходимо выполнить AllocateItemData()");

            // The caller's stream is always disposed here, even when the write fails.
            using (readableStream)
            {
                writeZipStream(readableStream, fileName);
            }
        }


        private string GenerateFileNameFromStreamId(string streamId, string ext)
        {
            string fileName = streamId;

            //удаляем:
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                // Characters invalid in file names and paths are removed, not replaced. Two
                // different ids can therefore map to the same base name, and the suffix loop then
                // tells them apart.
                fileName = fileName.Replace(invalidFileNameChar.ToString(), string.Empty);
            }
            foreach (char invalidFileNameChar in Path.GetInvalidPathChars())
            {
                fileName = fileName.Replace(invalidFileNameChar.ToString(), string.Empty);
            }

            string generatedName = fileName;
            int index = 1;
            // Names are made unique against parts that already exist. If "a.txt" exists, the next
            // tries are "a2.txt", "a3.txt" and so on. The number 1 is never used, because index is
            // incremented before its first use.
            while (_zip.PartExists(getPartUri(fileName + "." + ext)))
                fileName = generatedName + (++index);

            fileName = fileName + "." + ext;

            return fileName;
        }
        
        /// <summary>
        /// Выделяет место для размещения данных. Если для данных уже выделено место, то будет сгенерировано исключение.
        /// </summary>
        /// <param name="streamId">Уникальный идентификатор данных</param>
        /// <param name="ext">Расширение для размещаемых данных</param>
        public override void AllocateStreamData(string streamId, string ext)
        {
            if (IsReadonly)
                throw new Exception("Файл доступен только для чтения");

            string fileName;
            if (_fileNameByItemId.TryGetValue(streamId, out fileName))
                throw new Exception("Элемент с данным Id уже размещен.");

            // An empty extension becomes "file", so every generated part name has an extension.
            if (String.IsNullOrEmpty(ext))
                ext = "file";

            fileName = GenerateFileNameFromStreamId(streamId, ext);

            // The item is added to the in-memory map before the part and the index are written. If
            // a later step throws, the map keeps the entry even though the index was never saved.
            _fileNameByItemId.Add(streamId, fileName);

            Uri uri = getPartUri(fileName);
            if (!_zip.PartExists(uri))
                _zip.CreatePart(uri, "application/octet-stream");

            SaveDataToListFile();
        }

        /// <summary>
        /// Удалить фалй из файлового контейнера.
        /// </summary>
        /// <param name="streamId">Уникальный идентификатор данных</param>
        public override void RemoveStreamData(string streamId)
        {
            if (IsReadonly)
                throw new Exception("Файл доступен только для чтения");

            string fileName;
            if (!_fileNameByItemId.TryGetValue(streamId, out fileName))
                throw new Exception("Элемент с данным Id (" + streamId + ") не размещен. Предварительно необходимо выполнить AllocateItemData()");


            // The index is rewritten without the item before its part is deleted.
            _fileNameByItemId.Remove(streamId);
            SaveDataToListFile();

            _zip.DeletePart(getPartUri(fileName));
            _zip.Flush();
        }

        /// <summary>
        /// Возвращает информацию о том, размещены ли данные с указанным идентификатором
        /// </summary>
        /// <param name="streamId">Уникальный идентификатор данных</param>
        /// <returns>Признак того, что данные размещены</returns>
        public override bool StreamDataAllocated(string streamId)
        {
            return _fileNameByItemId.ContainsKey(streamId);
        }

        /// <summary>
        /// Выполняет копирование всех данных в указанный менеджер данных. Все существующие данные 
        /// перезаписыываются.
        /// </summary>
        /// <param name="dataManager">Менеджер для получения данных</param>
        /// <param name="onlyWithIds">Если задано (не null), то экспортирфется только данные с id указанными в параметре, иначе экспорт всех данных</param>
        public void ExportTo(DataManagerBase dataManager, List<string> onlyWithIds)
        {
            foreach (var fileNameById in _fileNameByItemId)
            {
                string streamId = fileNameById.Key;
                // The filter uses List.Contains, so each item is compared against the whole list.
                // Child stores are always exported in full, whatever the filter says.
                if (onlyWithIds != null && !onlyWithIds.Contains(streamId))
                    continue;

                // The item is allocated in the target unless it is there already, and then filled
                // through its SetStreamData. That call disposes the source part stream while the
                // reader callback is still running.
                if (!dataManager.StreamDataAllocated(streamId))
                    dataManager.AllocateStreamData(streamId);
                GetStreamData(streamId, delegate(Stream stream)
                                            {
                                                dataManager.SetStreamData(streamId, stream);
                                            });
            }

            foreach (string childDataManagerId in _dataManagersWithFolder.Keys)
            {
                // Each child is copied into the target's child with that id, added when missing.
                GetChildDataManager(childDataManagerId).ExportTo(dataManager.ChildDataManagerPresent(childDataManagerId)
                    ? dataManager.GetChildDataManager(childDataManagerId) : dataManager.AddChildDataManager(childDataManagerId));
            }
        }

        /// <summary>
        /// Копирует все данные менеджера в указанный менеджер данных
        /// </summary>
        /// <param name="dataManager">Менеджер для получения данных</param>
        public override void ExportTo(DataManagerBase dataManager)
        {
            ExportTo(dataManager, null);
        }

        #endregion

        #region IDataMenagerWithChildrenManagers implementation

        /// <summary>
        /// Загружает информацию о подкаталогах для дочерних менеджеров
        /// </summary>
        private void loadDataFromChildManagersListFileIfPresent()
        {
            Uri uri = getPartUri(ChildManagersListFileName);

            if (!_zip.PartExists(uri))
                return;


            using (Stream listFile = _zip.GetPart(uri).GetStream(FileMode.Open, FileAccess.Read))
            {
                DataManagerIdToFolderNameInfo[] managerIds = (DataManagerIdToFolderNameInfo[])_serManagerIds.Deserialize(listFile);
                foreach (DataManagerIdToFolderNameInfo itemInfo in managerIds)
                {
                    _dataManagersWithFolder.Add(itemInfo.ManagerId, itemInfo.FolderName);
                }
            }
        }

        /// <summary>
        /// Сохраняет информацию о подкаталогах для дочерних менеджеров
        /// </summary>
        private void saveDataToChildManagersListFile()
        {
            List<DataManagerIdToFolderNameInfo> managerIds = new List<DataManagerIdToFolderNameInfo>();
            foreach (KeyValuePair<string, string> keyValuePair in _dataManagersWithFolder)
            {
                managerIds.Add(new DataManagerIdToFolderNameInfo(keyValuePair.Key, keyValuePair.Value));
            }


            using (MemoryStream ms = new MemoryStream())
            {
                _serManagerIds.Serialize(ms, managerIds.ToArray());
                ms.Position = 0;

                writeZipStream(ms, ChildManagersListFileName);
            }
        }

        /// <summary>
        /// Генерирует имя папки
        /// </summary>
        /// <param name="hint">Первоначальное имя, которое желательно использовать папке</param>
        /// <returns>Сгенерированное имя</returns>
        private string getFreeZipFolderName(string hint)
        {
            if (string.IsNullOrEmpty(hint))
                hint = "Folder";

            // Returns the cleaned hint. "Folder" is used when the hint is empty or cleans down to
            // nothing.
            string baseName = FileSystemTools.GetCleanFileSystemEntryName(hint);

            if (string.IsNullOrEmpty(baseName))
                baseName = "Folder";


           // A folder name counts as taken when a part with that name exists or a registered child uses it.
           return CommonTools.GetUniqueName(baseName, name => _zip.PartExists(getPartUri(name)) ||
               _dataManagersWithFolder.Values.Any(v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase)));
        }

        public override bool ChildDataManagerPresent(string dataManagerId)
        {
            return _dataManagersWithFolder.ContainsKey(dataManagerId);
        }

        private StdZipDataManager getChildDataManagerInternal(string dataManagerId, bool isNew)
        {
            if (!_dataManagersWithFolder.ContainsKey(dataManagerId))
                throw new Exception("Дочерний менеджер данных с указанным идентификатором не зарегистрирован : " + dataManagerId);

            // One instance is kept per child id, so repeated calls return the same object.
            if (_cachedChildDataManagers.ContainsKey(dataManagerId))
                return _cachedChildDataManagers[dataManagerId];
            else
            {
                // Only the first request for a new child writes its empty index. Later calls take
                // the cached instance and ignore isNew.
                StdZipDataManager result = new StdZipDataManager(this, _dataManagersWithFolder[dataManagerId], isNew);
                _cachedChildDataManagers.Add(dataManagerId, result);

                return result;
            }
        }

        public override DataManagerBase GetChildDataManager(string dataManagerId)
        {
            return getChildDataManagerInternal(dataManagerId, false);
        }

        public override DataManagerBase AddChildDataManager(string dataManagerId)
        {
            if (IsReadonly)
                throw new Exception("Файл доступен только для чтения");

            if (ChildDataManagerPresent(dataManagerId))
                throw new Exception("Дочерний менеджер данных с указанным идентификатором уже зарегистрирован : " + dataManagerId);

            string zipFolderName = getFreeZipFolderName(dataManagerId);

            _dataManagersWithFolder.Add(dataManagerId, zipFolderName);
            // The child list is saved before the child creates its folder index. If creating the
            // child fails, the list still names a folder that has no index.
            saveDataToChildManagersListFile();

            return getChildDataManagerInternal(dataManagerId, true);
        }

        private void fullClean()
        {
            // The keys are copied first, because RemoveChildDataManager and RemoveStreamData
            // change the dictionaries being walked. Removal goes depth first, children before the
            // store's own items.
            List<string> dataManagerIdWithFolders = new List<string>(_dataManagersWithFolder.Keys);
            foreach (string dataManagerIdWithFolder in dataManagerIdWithFolders)
            {
                RemoveChildDataManager(dataManagerIdWithFolder);
            }

            List<string> streams = new List<string>(_fileNameByItemId.Keys);
            foreach (string streamId in streams)
            {
                RemoveStreamData(streamId);
            }
        }

        public override void RemoveChildDataManager(string dataManagerId)
        {
            if (IsReadonly)
                throw new Exception("Файл доступен только для чтения");

            if (!_dataManagersWithFolder.ContainsKey(dataManagerId))
                throw new Exception("Дочерний менеджер данных с указанным идентификатором не зарегистрирован : " + dataManagerId);


            StdZipDataManager dataManager = getChildDataManagerInternal(dataManagerId, false);

            // The child is unregistered and the list saved before its contents are removed. If the
            // cleanup fails, parts may stay in the package with no entry pointing to them.
            _dataManagersWithFolder.Remove(dataManagerId);
            _cachedChildDataManagers.Remove(dataManagerId);

            saveDataToChildManagersListFile();
            dataManager.fullClean();
        }

        #endregion
    }
}
