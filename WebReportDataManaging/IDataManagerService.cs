/*
 * Read-only queries addressed by plugin id, report id and data manager id: a stream's bytes, a
 * stream's presence, the list of streams, and child data manager lookup and listing.
 */
using ReportContentManaging.Report.DataManager;

namespace WebReportDataManaging
{
    public interface IDataManagerService
    {
        byte[] GetStreamData(string pluginId, int reportId, int dataManagerId, string streamId);
        bool StreamAllocated(string pluginId, int reportId, int dataManagerId, string streamId);
        string[] GetAllocatedStreamIds(string pluginId, int reportId, int dataManagerId);
        /// <summary>
        /// WebReportDataManager treats a returned 0 as no such child.
        /// </summary>
        int GetChildDataManagerId(string pluginId, int reportId, int dataManagerId, string identifier);
        string[] GetChildDataManagerIdentifiers(string pluginId, int reportId, int dataManagerId);
    }
}
