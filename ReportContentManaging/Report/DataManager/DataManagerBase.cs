using PluginInterfaces.Common;
using ReportContentManaging.Report.ItemsTree;
using PluginSdk.Tools;
using PluginSdk.Persistance;
using System.IO;
using System.Xml.Serialization;

namespace ReportContentManaging.Report.DataManager
{
	public abstract class DataManagerBase
	{
		/// <summary>
		/// Shared by all prefixes and only ever grows, so later lookups skip suffixes already known
		/// to be taken.
		/// </summary>
		private int lastSuffix = 1;

		/// <summary>
		/// Расположение хранилища, где можно получить потоки данных для чтения
		/// </summary>
		public abstract string DataLocation
		{
			get;
		}

		/// <summary>
		/// Возвращает true, если данный менеждер данных предоставляет доступ только для чтения
		/// </summary>
		public abstract bool IsReadonly
		{
			get;
		}

		/// <summary>
		/// Данный метод предоставляет поток для чтения данных с заданным идентификатором.
		/// </summary>
		public abstract void GetStreamData(string streamId, StreamHandleDelegate reader);

		/// <summary>
		/// Данный метод записывает данные из переданного потока в поток с заданным идентификатором.
		/// </summary>
		public abstract void SetStreamData(string streamId, Stream readableStream);

		/// <summary>
		/// Выделяет идентификатор для данных с заданным расширением, интерфейс работы с потоком устанавливается после
		/// этого действия в GetStreamData или SetStreamData
		/// </summary>
		public abstract void AllocateStreamData(string streamId, string ext);

		/// <summary>
		/// Данный метод используется для освобождения потока.
		/// </summary>
		public abstract void RemoveStreamData(string streamId);

		/// <summary>
		/// Данный метод возвращает true, если поток с заданным идентификатором выделен, и false в противном случае.
		/// </summary>
		public abstract bool StreamDataAllocated(string streamId);

        /// <summary>
		/// Метод позволяет скопировать дерево с потоками в другое хранилище
		/// </summary>
		public abstract void ExportTo(DataManagerBase dataManager);

		/// <summary>
		/// Возвращает true, если дочерний менеджер данных с заданным идентификатором существует.
		/// </summary>
		public abstract bool ChildDataManagerPresent(string dataManagerId);

		public void AllocateStreamData(string streamId)
		{
			AllocateStreamData(streamId, null);
		}

		public string PrefixedAllocateStreamData(string prefix)
		{
			return PrefixedAllocateStreamData(prefix, null);
		}

		public string PrefixedAllocateStreamData(string prefix, string ext)
		{
			// Each probe costs one StreamDataAllocated call, e.g. "Icon1" taken → "Icon2" is
			// returned.
			while (StreamDataAllocated(prefix + lastSuffix))
				lastSuffix++;
			string s = prefix + lastSuffix;
			AllocateStreamData(s, ext);
			return s;
		}

		public string SetStreamDataWithId(Stream stream, string initialId, string allocatePrefix)
        {
            return SetStreamDataWithId(stream, initialId, allocatePrefix, null);
        }

		/// <summary>
		/// Null stream: frees initialId if set and returns "". Otherwise it allocates as needed,
		/// writes, and returns the id the caller must keep.
		/// </summary>
		public string SetStreamDataWithId(Stream stream, string initialId, string allocatePrefix, string ext)
		{
			if(stream == null)
			{
				if(!string.IsNullOrEmpty(initialId))
                    RemoveStreamData(initialId);
				return string.Empty;
			}
			
			// An empty id gets a fresh prefixed id; a known but unallocated id is allocated under
			// that same name.
			if(string.IsNullOrEmpty(initialId))
				initialId = PrefixedAllocateStreamData(allocatePrefix, ext);
			else if(!StreamDataAllocated(initialId))
				AllocateStreamData(initialId, ext);
			SetStreamData(initialId, stream);
			return initialId;
		}

		public abstract DataManagerBase GetChildDataManager(string dataManagerId);

		public abstract DataManagerBase AddChildDataManager(string dataManagerId);

		public DataManagerBase PrefixedAddChildDataManager(string prefix, out string dataManagerId)
		{
			// Always probes from 1, e.g. with "p1" and "p2" present it adds "p3".
			int i = 1;
			do
			{
				dataManagerId = prefix + i.ToString();
				i++;
			} while (ChildDataManagerPresent(dataManagerId));
			return AddChildDataManager(dataManagerId);
		}

		public abstract void RemoveChildDataManager(string dataManagerId);
	}
}
