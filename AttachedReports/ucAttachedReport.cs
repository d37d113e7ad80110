/*
 * Edits the name and description of a report embedded in a node and forwards create, import and
 * export requests to an IEmbeddedReportHost. Data comes from two XML streams of an
 * INodeDataManager into the text boxes in AttachManager and goes back in SaveData. The host says
 * whether a report is attached, and that drives which buttons are enabled and an error-list entry.
 * Initialize must run before AttachManager, because binding reads the plugin host's error list
 * manager. Static helpers load or save the stream data and insert it into a SQL table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PluginInterfaces.Common;
using PluginInterfaces.PluginHost;
using PluginInterfaces.PluginHost.ErrorList;
using PluginSdk.Diagnostics;
using PluginSdk.ErrorList;
using PluginSdk.Persistance;
using PluginSdk.WorkControls;
using ProjectFramework.AttachedReports;
using ReportContentManaging.Report;
using ReportContentManaging.Report.DataManager;
using System.Data.SqlClient;

namespace AttachedReports {

	[WorkControlAttribute(WorkControlType, "Вложенный отчет", PutModulesToPacket = false, MustBeDesigned = true,
		ImageEmbeddedResourcePath = "Resources.Image.png")]
	public partial class ucAttachedReport : UserControl, IWorkControl {

		public const string WorkControlType = "AttachedReport";
		/// <summary>
		/// Stream ids inside the node's data manager: one holds the AllowToAttachReportInfo XML
		/// naming the accepted report plugin, the other the AttachedReportInfo XML edited here.
		/// </summary>
		public const string AllowToAttachReportInfoStreamId = "AllowToAttachInfo";
		public const string AttachedReportInfoStreamId = "AttachedReportInfo";
        /// <summary>
        /// Table and column names substituted into InsertReportInfoSqlStr; the column names are
        /// also passed as the SQL parameter names.
        /// </summary>
        private const string TbAttachedReportInfo = "tbAttachedReportInfo";
        private const string FlReportId = "flReportId";
        private const string FlNodeId = "flNodeId";
        private const string FlReportName = "flName";
        private const string FlReportInfo = "flInfo";

		/// <summary>
		/// Replaced by the loaded object in AttachManager; until then GetDataHeader returns its
		/// unset ReportName.
		/// </summary>
		private AttachedReportInfo _reportInfo = new AttachedReportInfo();
		private AllowToAttachReportInfo _allowToAttachInfo = null;
		private INodeDataManager _dataManager = null;
		private IPluginHost _host;

		private IEmbeddedReportHost _reportsHost;
		private object _hostState;
		private ControlsGroupError _reportAttachedError = null;

		public ucAttachedReport() {
			InitializeComponent();

			// With no host and no data manager yet, the state is read-only: every button and text
			// box starts disabled.
			calculateControlState();
		}

		public void AttachEmbeddedReportHost(IEmbeddedReportHost reportsHost, object hostState) {
			_reportsHost = reportsHost;
			_hostState = hostState;
            // reportsHost is dereferenced here, so it must not be null; both file dialogs share
            // its filter.
            _ofd.Filter = reportsHost.ReportFilesDialogFilter;
            _sfd.Filter = reportsHost.ReportFilesDialogFilter;
			calculateControlState();
		}

		/// <summary>
		/// No host or no data manager counts as read-only. Example: host present, writable manager,
		/// no report attached gives New and Import enabled and Export disabled; once the host
		/// reports an attached report, New and Import turn off and Export turns on.
		/// </summary>
		private void calculateControlState() {
			
			bool hostIsPresent = (_reportsHost != null);
			
			bool isReadonly = ((hostIsPresent && (_dataManager != null)) ? _dataManager.IsReadonly : true);

			bool reportAttached = hostIsPresent && _reportsHost.ReportAttached(_hostState);
			
			btnNewReport.Enabled = ((!isReadonly) && (!reportAttached));

			btnImportReport.Enabled = ((!isReadonly) && (!reportAttached));

			btnExport.Enabled = reportAttached;

			tbReportName.Enabled = !isReadonly;
			tbReportInfo.Enabled = !isReadonly;
			// Rechecks the "report not attached" error so the error list follows the host's
			// current answer.
			if (_reportAttachedError != null)
				_reportAttachedError.RefreshState();
		}

		public event ControlStateChangedDelegate StateChanged;
		/// <summary>
		/// Passed true on text edits and false after SaveData writes the stream.
		/// </summary>
		private void fireStateChanged(bool modified) {
			if (StateChanged != null)
				StateChanged(this, new ControlStateChangedEventArgs(modified));
		}

		public void Initialize(IPluginHost host) { _host = host; }
		
		public static void LoadAttachedReportInfo(INodeDataManager dataManager,bool allowEmptyReportInfo,
			out AllowToAttachReportInfo allowToAttachInfo, out AttachedReportInfo reportInfo) {
			// Locals are needed because C# does not let anonymous delegates capture out
			// parameters; the outputs are assigned only after both reads succeed.
			AllowToAttachReportInfo allowToAttachInfoRet = null;
			AttachedReportInfo reportInfoRet = new AttachedReportInfo();
			
			// The allow-to-attach stream is mandatory; without it the plugin id for new or
			// imported reports is unknown.
			if (!dataManager.StreamAllocated(AllowToAttachReportInfoStreamId))
				throw new Exception("Не найдена информация о типе отчета для внедрения");
			dataManager.GetStreamData(AllowToAttachReportInfoStreamId, delegate(System.IO.Stream stream) {
				allowToAttachInfoRet = XmlStorer<AllowToAttachReportInfo>.LoadFrom(stream);
			});
			
			if (dataManager.StreamAllocated(AttachedReportInfoStreamId)) {
				dataManager.GetStreamData(AttachedReportInfoStreamId, delegate(System.IO.Stream stream) {
					reportInfoRet = XmlStorer<AttachedReportInfo>.TryLoadFrom(stream);
				});
			}
			else if (allowEmptyReportInfo) {
				if (!dataManager.IsReadonly)
					dataManager.AllocateStream(AttachedReportInfoStreamId);
			}
			else {
				throw new Exception("Не найдена информация о прикрепленном отчете");
			}
			allowToAttachInfo = allowToAttachInfoRet;
			reportInfo = reportInfoRet;
		}

		public static void SaveAttachedReportInfo(INodeDataManager dataManager, AttachedReportInfo reportInfo) {
			if (dataManager == null) throw new ArgumentNullException("dataManager");
			if (reportInfo == null) throw new ArgumentNullException("reportInfo");
			 
			using (MemoryStream stream = new MemoryStream()) {
				XmlStorer<AttachedReportInfo>.SaveTo(reportInfo, stream);
				// Rewinds after serializing so SetStreamData reads from the start instead of the
				// end of the written data.
				stream.Position = 0;
				dataManager.SetStreamData(AttachedReportInfoStreamId, stream);
			}
		}

		public void AttachManager(INodeDataManager dataManager) {
			_dataManager = dataManager;
			// Passing true tolerates a node that has no report info stream yet.
			LoadAttachedReportInfo(_dataManager, true, out _allowToAttachInfo, out _reportInfo);
			// Filling the text boxes before bindToControls subscribes TextChanged keeps this load
			// from raising StateChanged(true).
			loadDataToControls();
			bindToControls();
			calculateControlState();
		}

		private void reportAttachedChecker(ControlsGroupError sender, Control firedControl, out bool errorPresent) {
			// With no host attached, no error is reported.
			errorPresent = ((_reportsHost != null) && (!_reportsHost.ReportAttached(_hostState)));
		}
		
		private void bindToControls() {
			
			tbReportName.TextChanged += new EventHandler(tbTextChanged);
			tbReportInfo.TextChanged += new EventHandler(tbTextChanged);
			new ControlTextEmptyError(tbReportName).AttachToManager(_host.ErrorListManager);

			ControlsGroupErrorParams reportAttachedParams = new ControlsGroupErrorParams(
				"Отчет не прикреплен. Импортируйте вложенный отчет из файла, либо создайте новый.", ErrorLevel.Error);
			// The check method is rerun when this bind fires and whenever calculateControlState
			// calls RefreshState.
			reportAttachedParams.AddBind(tsMain, "DockChanged");
			reportAttachedParams.CheckMethod = reportAttachedChecker;
			_reportAttachedError = new ControlsGroupError(reportAttachedParams);
			_reportAttachedError.AttachToManager(_host.ErrorListManager);
		}

		private void loadDataToControls() {
			tbReportName.Text = _reportInfo.ReportName;
			tbReportInfo.Text = _reportInfo.ReportInfo;
		}

		private void saveDataFromControls() {
			_reportInfo.ReportName = tbReportName.Text;
			_reportInfo.ReportInfo = tbReportInfo.Text;
		}

		/// <summary>
		/// Requires AttachManager to have set _dataManager, since SaveAttachedReportInfo throws on
		/// null.
		/// </summary>
		public void SaveData() {
			saveDataFromControls();
			SaveAttachedReportInfo(_dataManager, _reportInfo);
			fireStateChanged(false);
		}

		public string GetDataHeader() { return _reportInfo.ReportName; }
		public string GetDataDescription() { return string.Empty; }
		public IDictionary<string, string> GetDataInfo() { return null; }
		public Image GetDataIcon() { return null; }

		public void AllocateWorkspace(Control parent) {
			this.Parent = parent;
			this.Dock = DockStyle.Fill;
			this.Show();
		}

		private void ucAttachedReport_Load(object sender, EventArgs e) {
		}

		private void btnNewReport_Click(object sender, EventArgs e) {
			if (_reportsHost == null) return;
			// Uses the plugin id from AttachManager's load, so AttachManager must run before this
			// button is used.
			_reportsHost.NewReport(_allowToAttachInfo.PluginId, _hostState);
			calculateControlState();
		}

		private void btnExport_Click(object sender, EventArgs e) {
			if (_reportsHost == null) return;
			if (_sfd.ShowDialog(this) != DialogResult.OK) return;
			string generatedReportFile = _sfd.FileName;
			if (File.Exists(generatedReportFile))
				File.Delete(generatedReportFile);
			// The using block disposes the zip data manager after ExportReport, on success or on
			// an exception.
			using (IonicZipDataManager dataManager = new IonicZipDataManager(generatedReportFile)) {
				_reportsHost.ExportReport(dataManager , _hostState);
			}
			calculateControlState();
		}

		/// <summary>
		/// Cancelling the dialog returns before calculateControlState; success and caught failures
		/// both recalculate it.
		/// </summary>
		private void btnImportReport_Click(object sender, EventArgs e) {
			if (_reportsHost == null) return;
			try {
				if (_ofd.ShowDialog(this) != DialogResult.OK) return;
				string importedReportFile = _ofd.FileName;
				using (ReportContentManager contentManager = new ReportContentManager(importedReportFile)) {
					// Example: if the node allows plugin A and the file was made by plugin B, the
					// thrown message is shown by the catch below and the host is not called.
					if (contentManager.ReportSystemInfo.PluginId != _allowToAttachInfo.PluginId)
						throw new Exception(string.Format("Отчет не может быть импортирован. Импортированы могут быть отчеты '{0}'",
							_allowToAttachInfo.PluginShortDescription));
					_reportsHost.ImportReport(contentManager, _hostState);
				}
			}
			catch (Exception ex) {
				frmExceptionInfo.Show(ex, "Не удалось импортировать отчет");
			}
			calculateControlState();
		}

		private void tbTextChanged(object sender, EventArgs e) {
			fireStateChanged(true);
		}

		private static string getInsertReportInfoSql() {
			return string.Format(InsertReportInfoSqlStr,
				TbAttachedReportInfo,//0
                FlReportId,//1
				FlNodeId, //2
                FlReportName,//3
				FlReportInfo);//4
		}

		private const string InsertReportInfoSqlStr =
			"insert into {0} ({1},{2},{3},{4}) values (@{1},@{2},@{3},@{4})";

		public static void SaveInfoToDB(INodeDataManager dataManager, string connStr,
			int reportId,string nodeId) {
			if (dataManager == null) throw new ArgumentNullException("dataManager");
			if (string.IsNullOrEmpty(connStr)) throw new ArgumentNullException("connStr");
			if (string.IsNullOrEmpty(nodeId)) throw new ArgumentNullException("nodeId");

			AllowToAttachReportInfo allowToAttachReportInfo;
			AttachedReportInfo reportInfo;
			// Passing false makes a node without report info throw instead of inserting a blank
			// row.
			LoadAttachedReportInfo(dataManager, false, out allowToAttachReportInfo, out reportInfo);

			string sql = getInsertReportInfoSql();
			using (SqlConnection sqlConnection = new SqlConnection(connStr)) {
				using (SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection)) {
					sqlCommand.Parameters.AddWithValue(FlReportId, reportId);
					sqlCommand.Parameters.AddWithValue(FlNodeId, nodeId);
					// Null name or description is stored as an empty string.
					sqlCommand.Parameters.AddWithValue(FlReportName, reportInfo.ReportName ?? string.Empty);
					sqlCommand.Parameters.AddWithValue(FlReportInfo, reportInfo.ReportInfo ?? string.Empty);
					sqlConnection.Open();
					// Anything other than exactly one inserted row is treated as failure.
					if (sqlCommand.ExecuteNonQuery() != 1)
						throw new Exception("Не удалось залить информацию о прикрепленном отчете в БД");
				}
			}
		}
	}
}
