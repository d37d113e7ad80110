/*
 * Holds an embedded report's name and description text, and declares the contract a host
 * implements so a control can create, import, export or remove that report.
 */
namespace AttachedReports {
	public class AttachedReportInfo {
		private string _reportName;
		private string _reportInfo;

		public string ReportName {
			get { return _reportName; }
			set { _reportName = value; }
		}
		public string ReportInfo {
			get { return _reportInfo; }
			set { _reportInfo = value; }
		}
	}

    /// <summary>
    /// Each call carries an opaque hostState; ucAttachedReport passes back whatever
    /// AttachEmbeddedReportHost received.
    /// </summary>
    public interface IEmbeddedReportHost {
	    bool ReportAttached(object hostState);
	    void NewReport(string pluginId, object hostState);
		void ImportReport(ReportContentManaging.Report.ReportContentManager source, object hostState);
	    void ExportReport(ReportContentManaging.Report.DataManager.DataManagerBase dest, object hostState);
    	void RemoveReportIfAttached(object hostState);
    	string ReportFilesDialogFilter { get; }
    }
}
