/*
 * Exposes report data held behind an IDataManagerService as a read-only DataManagerBase tree. Each
 * read passes the plugin id, the report id and this node's data manager id to the service. The
 * root node keeps id 0, and child nodes reuse the root's service, plugin id and report id.
 * Children are resolved by identifier through the service and cached by numeric id. Every write
 * throws, and ExportTo copies a node's streams and then its children, recursively, into another
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ReportContentManaging.Report.DataManager;
using PluginInterfaces.Common;
using WebReportDataManaging.Properties;

namespace WebReportDataManaging
{
    public class WebReportDataManager : DataManagerBase
    {
        /// <summary>
        /// Returned as DataLocation by the root and by every child node.
        /// </summary>
        private const string DisplayText = "База данных (Веб)";

        private readonly int _reportId;
        private readonly string _pluginId;
        private readonly IDataManagerService _dataManagerService = null;
        /// <summary>
        /// Keyed by the numeric id the service returns, not by the identifier string. Each node has
        /// its own cache, so a child caches only its own children.
        /// </summary>
        private readonly Dictionary<int, WebReportDataManager> _cachedChildDataManagers = new Dictionary<int, WebReportDataManager>();
        private readonly int _dataManagerId = 0;
        /// <summary>
        /// Builds a child node that copies the parent's report context. Its cache starts empty.
        /// </summary>
        private WebReportDataManager(WebReportDataManager parent, int dataManagerId)
        {
            Debug.Assert(parent != null);

            _reportId = parent._reportId;
            _pluginId = parent._pluginId;
            _dataManagerService = parent._dataManagerService;
            _dataManagerId = dataManagerId;
        }

        /// <summary>
        /// Root constructor. Only the service is checked for null, and _dataManagerId stays 0.
        /// </summary>
        public WebReportDataManager(string pluginId, int reportId, IDataManagerService dataManagerService)
        {
            if (dataManagerService == null)
                throw new ArgumentNullException("dataManagerService");

            _reportId = reportId;
            _pluginId = pluginId;
            _dataManagerService = dataManagerService;
        }      

        public override string DataLocation
        {
            get { return DisplayText; }
        }

        public override bool IsReadonly
        {
            get { return true; }
        }

        public override void GetStreamData(string streamId, StreamHandleDelegate reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // The whole stream is fetched as one byte array before reader runs. The MemoryStream
            // is disposed when reader returns, so reader must not keep it. A null array makes the
            // MemoryStream constructor throw.
            using (MemoryStream s = new MemoryStream(_dataManagerService.GetStreamData(_pluginId, _reportId, _dataManagerId, streamId)))
            {
                reader(s);
            }
        }

        public override void SetStreamData(string streamId, Stream readableStream)
        {
            throw new Exception("Отчет доступен только для чтения");
        }

        public override void AllocateStreamData(string streamId, string ext)
        {
            throw new Exception("Отчет доступен только для чтения");
        }

        public override void RemoveStreamData(string streamId)
        {
            throw new Exception("Отчет доступен только для чтения");
        }

        public override bool StreamDataAllocated(string streamId)
        {
            return _dataManagerService.StreamAllocated(_pluginId, _reportId, _dataManagerId, streamId);
        }

        private string[] getAllocatedStreamsIds()
        {
            return _dataManagerService.GetAllocatedStreamIds(_pluginId, _reportId, _dataManagerId);
        }

        /// <summary>
        /// Each stream is allocated in the target before it is written, because SetStreamData runs
        /// inside the GetStreamData callback. Each stream costs one service call, and the recursion
        /// depth follows the child tree.
        /// </summary>
        public override void ExportTo(DataManagerBase dataManager)
        {
            foreach (var streamId in getAllocatedStreamsIds())
            {
                dataManager.AllocateStreamData(streamId);
                this.GetStreamData(streamId, stream => dataManager.SetStreamData(streamId, stream));
            }

            foreach (var dataManagerId in getChildDataManagerIdentifiers())
            {
                GetChildDataManager(dataManagerId).ExportTo(dataManager.AddChildDataManager(dataManagerId));
            }
        }

        private int getChildDataManagerId(string identifier)
        {
            // A null or empty identifier returns 0 without a service call. ChildDataManagerPresent
            // then gives false, and GetChildDataManager throws.
            if (string.IsNullOrEmpty(identifier))
                return 0;

            return _dataManagerService.GetChildDataManagerId(_pluginId, _reportId, _dataManagerId, identifier);
        }

        private List<string> getChildDataManagerIdentifiers()
        {
            return new List<string>(_dataManagerService.GetChildDataManagerIdentifiers(_pluginId, _reportId, _dataManagerId));
        }

        /// <summary>
        /// The service is still asked for the id on every call. Example: "a" resolves to 5, so the
        /// first call stores a new node under 5, and later calls return that same object.
        /// </summary>
        private WebReportDataManager getChildDataManagerInternal(string dataManagerId)
        {
            int id = getChildDataManagerId(dataManagerId);

            if (id == 0)
                throw new Exception("Менеджер данных с указанным идентификатором не найден: " + dataManagerId);

            if (!_cachedChildDataManagers.ContainsKey(id))
            {
                _cachedChildDataManagers.Add(id, new WebReportDataManager(this, id));
            }

            return _cachedChildDataManagers[id];
        }

        public override DataManagerBase GetChildDataManager(string dataManagerId)
        {
            return getChildDataManagerInternal(dataManagerId);
        }

        public override DataManagerBase AddChildDataManager(string dataManagerId)
        {
            throw new Exception("Отчет доступен только для чтения");
        }

        public override void RemoveChildDataManager(string dataManagerId)
        {
            throw new Exception("Отчет доступен только для чтения");
        }

        public override bool ChildDataManagerPresent(string dataManagerId)
        {
            // Checks presence only. It never adds a node to the cache.
            return getChildDataManagerId(dataManagerId) != 0;
        }
    }
}
