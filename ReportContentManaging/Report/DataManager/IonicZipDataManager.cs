/*
 * Stores named data streams as entries of one zip report file. The root manager owns the file
 * handle and the ZipFile object, and child managers reuse both while working under their own
 * folder prefix. Each manager keeps a stream-id-to-entry-name map, persisted in its _content.xml
 * entry, and a child-id-to-folder map, persisted in _childManagers.xml. Every write updates an
 * entry and then calls saveZip, which children forward to the root; saveZip writes the whole
 * archive to a temporary file, swaps it in for the report file and reopens it. A stream id must be
 * allocated with AllocateStreamData before SetStreamData or GetStreamData accepts it. If opening
 * with write access or repacking fails, the manager opens read-only and its mutating methods
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ionic.Zip;
using Ionic.Zlib;
using PluginInterfaces.Common;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ReportContentManaging.Report.DataManager.Helpers;

namespace ReportContentManaging.Report.DataManager
{
	/// <summary>
	/// Контейнер для хранения различных типов данных: xml, png и т.п.
	/// И может овладевать дополнительными подконтейнерами
	/// </summary>
	public class IonicZipDataManager : DataManagerBase, IDisposable
	{
		/// <summary>
		/// Content-types entry written at the archive root of writable reports. It declares each of
		/// the four extensions listed in _validFileTypes.
		/// </summary>
		private const string StdZipContentInfoStr =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
			"<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">\r\n" +
			"\t<Default Extension=\"xml\" ContentType=\"application/octet-stream\" />\r\n" +
			"\t<Default Extension=\"png\" ContentType=\"application/octet-stream\" />\r\n" +
			"\t<Default Extension=\"file\" ContentType=\"application/octet-stream\" />\r\n" +
			"\t<Default Extension=\"nds\" ContentType=\"application/octet-stream\" />\r\n</Types>";

		private const string StdZipContentInfoFileName = "[Content_Types].xml";

		/// <summary>
		/// Serializers for the two index entries, shared by all instances.
		/// </summary>
		private static readonly XmlSerializer _serStreamIds = XmlSerializersFactory.GetSerializer(typeof(StreamIdToFileNameInfo[]));
		private static readonly XmlSerializer _serManagerIds = XmlSerializersFactory.GetSerializer(typeof(DataManagerIdToFolderNameInfo[]));
		/// <summary>
		/// Extensions accepted by AllocateStreamData; anything else, including null or empty, is
		/// replaced by "file".
		/// </summary>
		private static readonly ReadOnlyCollection<string> _validFileTypes = new ReadOnlyCollection<string>(new[]
													{ "xml", "file", "png", "nds" });
		/// <summary>
		/// Index in each manager's folder mapping stream id to entry name. Loading an existing
		/// manager without it throws a "report damaged" exception.
		/// </summary>
		private const string StreamsListFileName = "_content.xml";
		/// <summary>
		/// Index of child managers in each folder; when it is absent on load, the manager simply
		/// has no children.
		/// </summary>
		private const string ChildManagersListFileName = "_childManagers.xml";

		/// <summary>
		/// Сам файл отчета
		/// </summary>
		private FileStream _zipStream;
		/// <summary>
		/// Set only on the root and replaced by saveZip after every save; children reach it through
		/// the zip property.
		/// </summary>
		private ZipFile _zip;
		
		
		/// <summary>
		/// Зип для папки (корня), в том числе и родительской папки
		/// </summary>
		private ZipFile zip
		{
			// Walks up the parent chain on each access, so every manager in a tree uses the root's
			// current ZipFile even after saveZip has replaced it.
			get
			{
				if (_parent == null)
					return _zip;

				return _parent.zip;
			}
		}

		/// <summary>
		/// Stream id to entry name relative to this manager's folder. On load, only ids whose entry
		/// exists in the archive are kept.
		/// </summary>
		private readonly Dictionary<string, string> _fileNameByItemId = new Dictionary<string, string>();

		/// <summary>
		/// Полный путь к файлу отчета
		/// </summary>
		private readonly string _reportFile;
		/// <summary>
		/// Kept so saveZip can reopen the replaced file with the same access and sharing.
		/// </summary>
		private readonly FileAccess _zipFileAccess;
		private readonly FileShare _zipFileShare;

		/// <summary>
		/// Признак того, что данные доступны только для чтения
		/// </summary>
		private readonly bool _readonly = false;

		/// <summary>
		/// Makes Dispose a no-op for children, because they do not own the shared archive and
		/// stream.
		/// </summary>
		private readonly bool _isChildManager = false;
		/// <summary>
		/// Folder prefix ending in '/', empty for the root; e.g. child folder "A" under child
		/// folder "B" gives "B/A/".
		/// </summary>
		private readonly string _subfolderFullPath = String.Empty;
		/// <summary>
		/// Child manager id to folder name relative to this manager's folder, persisted in
		/// _childManagers.xml.
		/// </summary>
		private readonly Dictionary<string, string> _dataManagersWithFolder = new Dictionary<string, string>();
		/// <summary>
		/// Child instances already built, so repeated lookups return the same object and its
		/// in-memory maps.
		/// </summary>
		private readonly Dictionary<string, IonicZipDataManager> _cachedChildDataManagers = new Dictionary<string, IonicZipDataManager>();

		/// <summary>
		/// Родительский контейнер.
		/// Если _parent==null, то это корневой контейнер
		/// </summary>
		private readonly IonicZipDataManager _parent = null;
		private readonly object _syncRoot = new object();

		/// <summary>
		/// With createNew it writes an empty _content.xml into the new folder; otherwise it reads
		/// the existing index and throws if that index is missing.
		/// </summary>
		private IonicZipDataManager(IonicZipDataManager parent, string subfolderName, bool createNew)
		{
			Debug.Assert(parent != null);
			_parent = parent;
			_isChildManager = true;
			_readonly = parent._readonly;
			// Children share the root's archive, so they share its lock too.
			_syncRoot = parent._syncRoot;
			// The prefix nests: a parent prefix of "B/" and the folder "A" give "B/A/".
			_subfolderFullPath = parent._subfolderFullPath + subfolderName + '/';
			if (createNew)
				saveDataToListFile();
			else
				loadDataFromListFile();

			// A newly created child has no _childManagers.xml yet, so this loads nothing for it.
			loadDataFromChildManagersListFileIfPresent();
		}

		/// <summary>
		/// Открывает файл отчета в режиме записи (если в данный
		/// момент никем не используется), иначе - в режиме только для чтения.
		/// Если файла отчета нет - создается новый
		/// </summary>
		public IonicZipDataManager(string reportFile)
			: this(reportFile, false)
		{
		}

		/// <summary>
		/// Открывает файл отчета, если forceReadonly==false или если
		/// файл уже используется другим экзепляром, то файл будет открыт в режиме
		/// только для чтения.
		/// Если файла отчета нет - создается новый обычный zip-файл
		/// </summary>
		public IonicZipDataManager(string reportFile, bool forceReadonly)
		{
			// Stored as a full path, so DataLocation and the temp-file names do not depend on the
			// current directory later on.
			_reportFile = Path.GetFullPath(reportFile);
			try
			{
				if (forceReadonly)
				{
					_zipFileAccess = FileAccess.Read;
					_zipFileShare = FileShare.Read;
					// Read-only access with read sharing lets other readers open the file at the
					// same time.
					_zipStream = new FileStream(_reportFile, FileMode.Open, _zipFileAccess, _zipFileShare);
					_zip = ZipFile.Read(_zipStream);
					_readonly = true;
					loadDataFromListFile();
					loadDataFromChildManagersListFileIfPresent();
				}
				else
				{
					if (!File.Exists(reportFile))
					{
						//создаем файл заново
						//Сохраняем пустышку в плохом формате
						//Зато сразу можем открыть файл в режиме записи.
						//И он сразу захватится другим пользователем от других
						//попыток открыть файл в режиме записи.
						using (ZipFile zipTmp = new ZipFile(_reportFile))
							zipTmp.Save();

						// Runs after the placeholder has been saved, so the file exists and can be
						// held with write access.
						_zipFileAccess = FileAccess.ReadWrite;
						_zipFileShare = FileShare.Read;
						_zipStream = new FileStream(_reportFile, FileMode.Open, _zipFileAccess, _zipFileShare);
						_zip = ZipFile.Read(_zipStream);
						// Writes both empty indexes, so the new archive has the _content.xml that
						// any later open requires.
						saveDataToListFile();
						saveDataToChildManagersListFile();
					}
					else
					{
						try
						{
							_zipFileAccess = FileAccess.ReadWrite;
							_zipFileShare = FileShare.Read;
							// Opens a write handle and closes it at once as a probe. An exception
							// from this probe or from repackZip sends control to the read-only
							// branch.
							var stream = new FileStream(_reportFile, FileMode.Open, _zipFileAccess, _zipFileShare);
							stream.Dispose();
							// Rewrites the archive before the long-lived stream is opened, because
							// repackZip replaces the file on disk.
							repackZip();
							//пробуем заново открыть пошире, если нет других открывателей
							_zipStream = new FileStream(_reportFile, FileMode.Open, _zipFileAccess, _zipFileShare);
							_readonly = false;
						}
						catch (Exception)
						{
							//Считаем, что есть другие открыватели
							_zipFileAccess = FileAccess.Read;
							_zipFileShare = FileShare.Read;
							_zipStream = new FileStream(_reportFile, FileMode.Open, _zipFileAccess, _zipFileShare);
							_readonly = true;
						}

						// Both branches read the archive from the stream they now hold.
						_zip = ZipFile.Read(_zipStream);
						// BestSpeed applies to later saves, and TempFileFolder keeps the library's
						// temporary files next to the report.
						_zip.CompressionLevel = CompressionLevel.BestSpeed;
						_zip.TempFileFolder = Path.GetDirectoryName(_reportFile);
						loadDataFromListFile();
						loadDataFromChildManagersListFileIfPresent();
					}

					// Called for new and existing files alike; it returns without writing when the
					// manager ended up read-only.
					writeStdZipInfoIfNeed();
				}
			}
			catch
			{
				// Releases any handle opened before the failure and then rethrows the original
				// exception.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Extracts every entry into a temporary directory, zips that directory into a fresh file
		/// with fast compression, and then replaces the report with it. The catch does not rethrow;
		/// when the report file still exists there, the new file is deleted.
		/// </summary>
		private void repackZip()
		{
			string newFileName = getTmpReportFile();
			using (var tempDir = new TempDirectoryHolder())
			{
				using (var source = new ZipFile(_reportFile))
				{
					using (var target = new ZipFile(newFileName))
					{
						source.ExtractAll(tempDir.DirectoryPath);
						target.CompressionLevel = CompressionLevel.BestSpeed;
						target.TempFileFolder = Path.GetDirectoryName(_reportFile);
						target.AddDirectory(tempDir.DirectoryPath);
						target.Save();
					}
				}
			}
			
			try
			{
				File.Delete(_reportFile);
				File.Move(newFileName, _reportFile);
			}
			catch
			{
				if (File.Exists(_reportFile))
					File.Delete(newFileName);
			}
		}

		/// <summary>
		/// Adds or replaces the content-types entry and then saves the whole archive; only writable
		/// managers do this.
		/// </summary>
		private void writeStdZipInfoIfNeed()
		{
		    if (IsReadonly)
                return;

			// zipEntryPresent adds the folder prefix. This is only called from the root
			// constructor, where the prefix is empty, so it matches the bare name used by
			// UpdateEntry and AddEntry.
			if (zipEntryPresent(StdZipContentInfoFileName))
				zip.UpdateEntry(StdZipContentInfoFileName, StdZipContentInfoStr);
			else
				zip.AddEntry(StdZipContentInfoFileName, StdZipContentInfoStr);

			saveZip();
		}

		public override bool IsReadonly
		{
			get
			{
				return _readonly;
			}
		}

		public override string DataLocation
		{
			get { return _reportFile; }
		}


		/// <summary>
		/// Only the root releases the archive and the file stream, since children share them.
		/// </summary>
		public void Dispose()
		{
			if (_isChildManager)
				return;

			if (_zip != null)
				_zip.Dispose();
			if (_zipStream != null)
				_zipStream.Dispose();
		}

		public static void InitType()
		{
		}

		/// <summary>
		/// Returns null unless the entry exists in this subfolder. The caller then owns
		/// the returned stream, which is positioned at 0.
		/// </summary>
		private Stream readZipStream(string fileName)
		{
			// The entry name is prefixed with this manager's folder, so children only see their
			// own entries.
			var entry = zip[getZipFullPath(fileName)];
			if (entry == null)
				return null;

			// The entry is copied fully into memory, so the returned stream stays valid after
			// saveZip disposes and reopens the archive.
			var result = new MemoryStream();

			entry.Extract(result);
			result.Position = 0;
			return result;
		}


		private bool zipEntryPresent(string entryName)
		{
			return zip.ContainsEntry(getZipFullPath(entryName));
		}

		/// <summary>
		/// Each call saves the whole archive. AllocateStreamData therefore costs two full saves:
		/// one for the empty entry and one for the index.
		/// </summary>
		private void writeZipStream(Stream stream, string entryName)
		{
			if (IsReadonly)
				throw new Exception("Файл доступен только для чтения");
			
			// Uses the lock shared by the whole tree, so writes from a parent and its children do
			// not interleave their update and save.
			lock (_syncRoot)
			{
				var fentryName = getZipFullPath(entryName);
				if (zipEntryPresent(entryName))
				{
					// The stream is passed as the entry source and saveZip writes the archive
					// inside this call. Callers such as SetStreamData therefore dispose their
					// stream only after this returns.
					zip.UpdateEntry(fentryName, stream);
				}
				else
				{
					zip.AddEntry(fentryName, stream);
				}
				saveZip();
			}
		}

		/// <summary>
		/// Reads the id-to-name index. Names missing from the archive are skipped, so those ids
		/// count as not allocated, and a duplicate id in the index makes Dictionary.Add throw.
		/// </summary>
		private void loadDataFromListFile()
		{
			if (!zipEntryPresent(StreamsListFileName))
			{
				throw new Exception("Отчет поврежден (отсутствует _content.xml)");
			}

			using (var stream = readZipStream(StreamsListFileName))
			{
				var lst = (StreamIdToFileNameInfo[])_serStreamIds.Deserialize(stream);
				foreach (var idName in lst)
				{
					if (!zipEntryPresent(idName.FileName))
					{
						continue;
					}
					_fileNameByItemId.Add(idName.StreamId, idName.FileName);
				}
			}
		}

		/// <summary>
		/// Produces e.g. "report.zip.&lt;32 hex digits&gt;.tmp" in the report's own folder, and
		/// retries with a new Guid if that name already exists.
		/// </summary>
		private string getTmpReportFile()
		{
			var folder = Path.GetDirectoryName(Path.GetFullPath(_reportFile));
			var name = Path.GetFileName(_reportFile);
			var tmpName = name + "." + Guid.NewGuid().ToString("N") + ".tmp";
			var result = Path.Combine(folder, tmpName);
			if (File.Exists(result))
				return getTmpReportFile();
			return result;
		}

		/// <summary>
		///  Перетирание файла zip при сохранении
		/// </summary>
		private void saveZip()
		{
			// Children have no archive of their own, so the save is delegated up to the root.
			if (_parent != null)
			{
				_parent.saveZip();
				return;
			}

			//При сохранении сначала мы делаем "бэкап" текущего файла,
			//затем перетираем временно файл по любым сбоям.
			//Если сохранение прошло нормально - удаляем файл с бэкапом.
			//Если что-то не так - откатываем изменения.

			var tmpFile = getTmpReportFile();
			// A failure while writing the temp file is held back until the archive has been
			// reopened, so the manager still has open handles when the exception reaches the
			// caller.
			Exception exTmp = null;
			try
			{
				using (var tmpStream = new FileStream(tmpFile, FileMode.Create))
				{
					_zip.Save(tmpStream);
				}
			}
			catch (Exception ex)
			{
				exTmp = ex;

				if (File.Exists(tmpFile))
					File.Delete(tmpFile);
			}

			// Both handles must be closed before the report file can be renamed, because
			// _zipStream keeps it open.
			_zip.Dispose();
			_zipStream.Dispose();
			Exception moveException = null;
			if (exTmp == null)
			{
				// The current report is renamed to a backup name, the temp file takes its place,
				// and the backup is deleted. On failure the temp file is removed, and the backup
				// is moved back if the report name is free.
				var oldBackupFile = getTmpReportFile();
				try
				{
					File.Move(_reportFile, oldBackupFile);
					File.Move(tmpFile, _reportFile);
					File.Delete(oldBackupFile);
				}
				catch (Exception ex)
				{
					moveException = ex;
					//Если было удаление файла и не получилась запись - то откат не сработает и отчет потерян
					//Если нет удаления - то все нормально
					if (File.Exists(tmpFile))
						File.Delete(tmpFile);
					if (File.Exists(oldBackupFile) && !File.Exists(_reportFile))
						File.Move(oldBackupFile, _reportFile);
				}
			}

			//Вынес до необходимости - на случай, чтобы _zipStream был не нулевой при попытке 
			//открыть файл по завершению сохранения
			_zipStream = new FileStream(_reportFile, FileMode.Open, _zipFileAccess, _zipFileShare);
			// Reopened after both success and failure: on success this is the new file, otherwise
			// the previous one.
			_zip = ZipFile.Read(_zipStream);

			if (exTmp != null)
				throw exTmp;
			// A rename failure is reported as the file being open in another program, with the
			// original exception as inner.
			if (moveException != null)
				throw new Exception("Файл открыт в другой программе. Для сохранения необходимо закрыть другие экземпляры с этим отчетом. ", moveException);
		}

		/// <summary>
		/// Rewrites the whole index from the in-memory map, so the map must already reflect the
		/// change being persisted.
		/// </summary>
		private void saveDataToListFile()
		{
			var lst = new List<StreamIdToFileNameInfo>();
			foreach (var itemIdFileName in _fileNameByItemId)
			{
				lst.Add(new StreamIdToFileNameInfo(itemIdFileName.Key, itemIdFileName.Value));
			}

			using (var tmpStream = new MemoryStream())
			{
				_serStreamIds.Serialize(tmpStream, lst.ToArray());
				tmpStream.Position = 0;
				writeZipStream(tmpStream, StreamsListFileName);
			}
		}

        /// <summary>
        /// The reader runs while the tree's lock is held and gets a memory copy that is disposed
        /// when it returns, so it must not keep the stream.
        /// </summary>
        public override void GetStreamData(string streamId, StreamHandleDelegate reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

			lock (_syncRoot)
			{
				string fileName;
				// An unknown id and an allocated id whose entry has vanished produce two different
				// exceptions.
				if (!_fileNameByItemId.TryGetValue(streamId, out fileName))
					throw new Exception("Элемент с данным Id не размещен (" + streamId + "). Предварительно необходимо выполнить AllocateItemData()");

				if (!zipEntryPresent(fileName))
					throw new Exception("Не найден физический поток для " + streamId);

				using (var stream = readZipStream(fileName))
					reader(stream);
			}

        }

		/// <summary>
		/// Takes ownership of readableStream and disposes it after the write. Read-only managers
		/// throw inside writeZipStream.
		/// </summary>
		public override void SetStreamData(string itemId, Stream readableStream)
		{
			string fileName;
			if (!_fileNameByItemId.TryGetValue(itemId, out fileName))
				throw new Exception("Элемент с данным Id не размещен. Предварительно необходимо выполнить AllocateItemData()");


			using (readableStream)
			{
				writeZipStream(readableStream, fileName);
			}
		}

		/// <summary>
		/// Strips invalid file-name and path characters and then adds a number until the name is
		/// free in this folder. E.g. "a/b" with "xml" becomes "ab.xml"; if that exists it tries
		/// "ab2.xml", then "ab3.xml", because index starts at 1 and is incremented before use.
		/// </summary>
		private string generateFileNameFromStreamId(string streamId, string ext)
		{
			var result = streamId;
			foreach (var ch in Path.GetInvalidFileNameChars())
				result = result.Replace(ch.ToString(), string.Empty);

			foreach (var ch in Path.GetInvalidPathChars())
				result = result.Replace(ch.ToString(), string.Empty);

			var baseResult = result;
			int index = 1;
			while (zipEntryPresent(result + "." + ext))
				result = baseResult + (++index);
			result = result + "." + ext;
			return result;
		}

		/// <summary>
		/// Rejects ids that are already allocated, writes an empty entry, and only then records the
		/// id and saves the index. If the entry write fails, for example when read-only, the map is
		/// left unchanged.
		/// </summary>
		public override void AllocateStreamData(string streamId, string ext)
		{
			string fileName;
			if (_fileNameByItemId.TryGetValue(streamId, out fileName))
				throw new Exception("Элемент с данным Id уже размещен.");

			if (String.IsNullOrEmpty(ext) || !_validFileTypes.Contains(ext))
				ext = "file";

			fileName = generateFileNameFromStreamId(streamId, ext);

			using (var tmp = new MemoryStream())
			{
				writeZipStream(tmp, fileName);
			}

			_fileNameByItemId.Add(streamId, fileName);
			saveDataToListFile();
		}

		public override void RemoveStreamData(string streamId)
		{
			if (IsReadonly)
				throw new Exception("Файл доступен только для чтения");

			string fileName;
			if (!_fileNameByItemId.TryGetValue(streamId, out fileName))
				throw new Exception("Элемент с данным Id (" + streamId + ") не размещен. Предварительно необходимо выполнить AllocateItemData()");

			// The id is dropped and the index saved before the entry is removed, so if removing
			// the entry fails, the id is already gone from the map and the saved index.
			_fileNameByItemId.Remove(streamId);
			saveDataToListFile();
			
			lock (_syncRoot)
			{
				zip.RemoveEntry(getZipFullPath(fileName));
				saveZip();
			}
		}


		/// <summary>
		/// Answers from the in-memory map only, without touching the archive.
		/// </summary>
		public override bool StreamDataAllocated(string streamId)
		{
			return _fileNameByItemId.ContainsKey(streamId);
		}


		/// <summary>
		/// Copies each allocated stream, or only those in onlyWithIds when it is not null, and then
		/// recurses into every child. Children are exported through ExportTo(DataManagerBase),
		/// which passes null, so the id filter applies only at this level.
		/// </summary>
		public void ExportTo(DataManagerBase dataManager, List<string> onlyWithIds)
		{
			foreach (var itemIdFileName in _fileNameByItemId)
			{
				var streamId = itemIdFileName.Key;
				if (onlyWithIds != null && !onlyWithIds.Contains(streamId))
				{
					continue;
				}
				dataManager.AllocateStreamData(streamId);
				// The target's SetStreamData receives the memory copy while this tree's lock is
				// held.
				this.GetStreamData(streamId, stream => dataManager.SetStreamData(streamId, stream));
			}

			foreach (var key in _dataManagersWithFolder.Keys)
			{
				GetChildDataManager(key)
					.ExportTo(dataManager.AddChildDataManager(key));
			}
		}

		public override void ExportTo(DataManagerBase dataManager)
		{
			ExportTo(dataManager, null);
		}

		private string getZipFullPath(string entryName)
		{
			return _subfolderFullPath + entryName;
		}

		/// <summary>
		/// Duplicate manager ids in the index make Dictionary.Add throw.
		/// </summary>
		private void loadDataFromChildManagersListFileIfPresent()
		{
			if (!zipEntryPresent(ChildManagersListFileName))
				return;

			using (var stream = readZipStream(ChildManagersListFileName))
			{
				var lst = (DataManagerIdToFolderNameInfo[])_serManagerIds.Deserialize(stream);
				foreach (var item in lst)
				{
					_dataManagersWithFolder.Add(item.ManagerId, item.FolderName); 
				}
			}
		}
		
		/// <summary>
		/// Rewrites the whole child index from _dataManagersWithFolder.
		/// </summary>
		private void saveDataToChildManagersListFile()
		{
			var lst = new List<DataManagerIdToFolderNameInfo>();
			foreach (var kvp in _dataManagersWithFolder)
			{
				lst.Add(new DataManagerIdToFolderNameInfo(kvp.Key, kvp.Value));
			}

			using (var tmpStream = new MemoryStream())
			{
				_serManagerIds.Serialize(tmpStream, lst.ToArray());
				tmpStream.Position = 0;
				writeZipStream(tmpStream, ChildManagersListFileName);
			}
		}

		/// <summary>
		/// A null or empty hint, or one that cleans to an empty string, becomes "Folder". A name
		/// counts as taken when a folder entry with it exists or when a registered child already
		/// uses it, compared without regard to case.
		/// </summary>
		private string getFreeZipFolderName(string hint)
		{
			if (string.IsNullOrEmpty(hint))
				hint = "Folder";
			var folderName =
				FileSystemTools.GetCleanFileSystemEntryName(hint);
			if (string.IsNullOrEmpty(folderName))
				folderName = "Folder";

			// Taken when a folder entry exists or a registered child already uses the name.
			return CommonTools.GetUniqueName(folderName, name => zipEntryPresent(name + '/') ||
				_dataManagersWithFolder.Values.Any(v => string.Equals(v, name, StringComparison.OrdinalIgnoreCase)));
		}
		
		public override bool ChildDataManagerPresent(string dataManagerId)
		{
			return _dataManagersWithFolder.ContainsKey(dataManagerId);
		}


		/// <summary>
		/// isNew matters only when the child is first built; after that the cached instance is
		/// returned.
		/// </summary>
		private IonicZipDataManager getChildDataManagerInternal(string dataManagerId, bool isNew)
		{
			if (!_dataManagersWithFolder.ContainsKey(dataManagerId))
				throw new Exception("Дочерний менеджер данных с указанным идентификатором не зарегистрирован : " + dataManagerId);

			if (_cachedChildDataManagers.ContainsKey(dataManagerId))
				return _cachedChildDataManagers[dataManagerId];
			else
			{
				var result = new IonicZipDataManager(this, _dataManagersWithFolder[dataManagerId], isNew);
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

			// The folder name is derived from the id but may differ from it after cleaning and
			// de-duplication, which is why the mapping is persisted.
			var folder = getFreeZipFolderName(dataManagerId);
			_dataManagersWithFolder.Add(dataManagerId, folder);
			saveDataToChildManagersListFile();

			// Runs after the registration is saved; the new child then writes its own empty
			// _content.xml in the new folder.
			return getChildDataManagerInternal(dataManagerId, true);
		}

		/// <summary>
		/// Removes children first (recursively) and then this manager's streams. Key lists are
		/// copied because each removal changes the dictionaries being iterated, and each removal
		/// saves the archive.
		/// </summary>
		private void fullClean()
		{
			//Сначала очищаем подкаталоги
			var managers = new List<string>(_dataManagersWithFolder.Keys);
			foreach (var managerId in managers)
			{
				RemoveChildDataManager(managerId);
			}

			//затем поток данных
			var streamIds = new List<string>(_fileNameByItemId.Keys);
			foreach (var streamId in streamIds)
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

			// The child is fetched before it is unregistered, because getChildDataManagerInternal
			// throws for ids that are not registered.
			var manager = getChildDataManagerInternal(dataManagerId, false);
			_dataManagersWithFolder.Remove(dataManagerId);
			_cachedChildDataManagers.Remove(dataManagerId);
			// The registration is removed and saved before the child's content is deleted by
			// fullClean.
			saveDataToChildManagersListFile();
			manager.fullClean();
		}
	}
}
