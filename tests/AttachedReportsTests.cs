// Tests of AttachedReports: the ucAttachedReport work control in a host made here (IPluginHost + IEmbeddedReportHost).
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AttachedReports;
using ErrorList;
using LANLALOR.References;
using PluginInterfaces.PluginHost;
using PluginInterfaces.PluginHost.ErrorList;
using PluginInterfaces.PluginHost.GlobalData;
using PluginSdk.Diagnostics;
using PluginSdk.Persistance;
using ProjectFramework.AttachedReports;
using ReportContentManaging.Report;
using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Report.ItemsTree;
using Xunit;

namespace Tests
{
	// The program around the control: its report holds the node, the embedded report is the child data manager named by hostState.
	public class AttachedReportHost : IPluginHost, IEmbeddedReportHost
	{
		/// <summary>
		/// The report that owns the node under test; each embedded report lives in it as a child
		/// data manager whose name is the state string, "emb" in these tests.
		/// </summary>
		public readonly ReportContentManager Report;
		/// <summary>
		/// Its Manager is the error list the control reports to, and Errors() in the tests reads
		/// its failed members back.
		/// </summary>
		public readonly ErrorListControl Errors = new ErrorListControl { Dock = DockStyle.Bottom, Height = 150 };
		public AttachedReportHost(ReportContentManager report) { Report = report; }
		public string HostApplicationName { get { return "Тест"; } }
		public string HostApplicationVersion { get { return "1.0"; } }
		public IReferences References { get { return null; } }
		public IErrorListManager ErrorListManager { get { return Errors.Manager; } }
		public IGlobalData GlobalData { get { return Report.GlobalVars; } }
		/// <summary>
		/// State is cast to string, so a state of any other type throws InvalidCastException here
		/// and in the members below.
		/// </summary>
		public bool ReportAttached(object state) { return Report.DataManager.ChildDataManagerPresent((string)state); }
		public void NewReport(string pluginId, object state)
		{
			// SaveAll stores the plugin id in the new child, so EmbeddedPluginId, which opens a
			// fresh manager over that child, can read the id back.
			var rcm = new ReportContentManager(Report.DataManager.AddChildDataManager((string)state));
			rcm.ReportSystemInfo.PluginId = pluginId;
			rcm.SaveAll();
		}
		/// <summary>
		/// Import copies the chosen report's data into a new child; ExportReport copies the
		/// existing child out to dest.
		/// </summary>
		public void ImportReport(ReportContentManager source, object state) { source.DataManager.ExportTo(Report.DataManager.AddChildDataManager((string)state)); }
		public void ExportReport(DataManagerBase dest, object state) { Report.DataManager.GetChildDataManager((string)state).ExportTo(dest); }
		/// <summary>
		/// Checks first, so removal when nothing is attached does nothing.
		/// </summary>
		public void RemoveReportIfAttached(object state) { if (ReportAttached(state)) Report.DataManager.RemoveChildDataManager((string)state); }
		public string ReportFilesDialogFilter { get { return "Отчеты (*.rep)|*.rep"; } }
		public string EmbeddedPluginId(string state) { return new ReportContentManager(Report.DataManager.GetChildDataManager(state)).ReportSystemInfo.PluginId; }
	}

	public class AttachedReportTests : IDisposable
	{
		/// <summary>
		/// Expected error-list text while the node has no embedded report; the tests compare it
		/// exactly.
		/// </summary>
		const string NotAttached = "Отчет не прикреплен. Импортируйте вложенный отчет из файла, либо создайте новый.";
		public static string Tmp() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rep"); }
		/// <summary>
		/// Builds a node of the control's type whose allow stream holds pluginId and the short
		/// description "Отчет " + pluginId, which the import error is expected to quote; with a
		/// null info the info stream is left unallocated, the case several tests rely on.
		/// </summary>
		public static NodeItem Node(ReportContentManager rcm, string pluginId, AttachedReportInfo info)
		{
			var n = new NodeItem(ucAttachedReport.WorkControlType, "Вложенный отчет");
			rcm.NodeTree.Nodes.Add(n);
			n.AllocateStream(ucAttachedReport.AllowToAttachReportInfoStreamId);
			var ms = new MemoryStream();
			XmlStorer<AllowToAttachReportInfo>.SaveTo(new AllowToAttachReportInfo { PluginId = pluginId, PluginShortDescription = "Отчет " + pluginId }, ms);
			// Rewinds so SetStreamData gets the XML from its start.
			ms.Position = 0;
			n.SetStreamData(ucAttachedReport.AllowToAttachReportInfoStreamId, ms);
			if (info != null) { n.AllocateStream(ucAttachedReport.AttachedReportInfoStreamId); ucAttachedReport.SaveAttachedReportInfo(n, info); }
			return n;
		}
		/// <summary>
		/// Makes a report file stamped with pluginId for the import dialog; the manager is disposed
		/// before the path is returned.
		/// </summary>
		static string ReportFile(string pluginId) { string f = Tmp(); using (var r = new ReportContentManager(f)) r.ReportSystemInfo.PluginId = pluginId; return f; }

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own report file and
		/// form.
		/// </summary>
		readonly string _file = Tmp();
		ReportContentManager _rcm;
		AttachedReportHost _host;
		public readonly ucAttachedReport Uc = new ucAttachedReport();
		public readonly Form F = new Form { Text = "Вложенный отчет", Size = new Size(640, 560) };
		public AttachedReportTests() { _rcm = new ReportContentManager(_file); }
		public void Dispose() { F.Dispose(); _rcm.Dispose(); }

		public void Open(NodeItem node)
		{
			// One host object serves as plugin host and as embedded report host; the form gets a
			// filling workspace panel and the host's error list at the bottom.
			_host = new AttachedReportHost(_rcm);
			var ws = new Panel { Dock = DockStyle.Fill };
			F.Controls.Add(ws); F.Controls.Add(_host.Errors);
			Uc.Initialize(_host);
			Uc.AttachEmbeddedReportHost(_host, "emb");
			Uc.AttachManager(node);
			Uc.AllocateWorkspace(ws);
			// DoEvents lets the shown form handle its pending messages before the test reads
			// controls.
			F.Show(); Application.DoEvents();
		}
		/// <summary>
		/// Reads a private instance field of the control; a wrong name makes GetField return null
		/// and GetValue then throws NullReferenceException.
		/// </summary>
		public T C<T>(string name) { return (T)typeof(ucAttachedReport).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Uc); }
		/// <summary>
		/// Descriptions of the entries held in ErrorListManager's private _failedMembers list, in
		/// list order.
		/// </summary>
		string[] Errors() { return ((List<IErrorListMember>)typeof(ErrorListManager).GetField("_failedMembers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_host.Errors.Manager)).Select(m => m.Description).ToArray(); }

		// Runs a modal call; each tick hands the newest modal form to the next step.
		static void Drive(Action act, params Action<Form>[] steps)
		{
			// The timer ticks on the UI thread and keeps ticking while act blocks in a modal
			// dialog's message loop; last keeps the form just handed over from also getting the
			// next step.
			int i = 0, ticks = 0; Form last = null;
			var t = new Timer { Interval = 200 };
			t.Tick += (s, e) =>
			{
				var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.Modal && x != last);
				// After 100 ticks, about 20 seconds at 200 ms, every modal form is closed so act
				// returns and the assert below fails.
				if (++ticks > 100) { t.Stop(); foreach (var x in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToArray()) x.Close(); }
				if (f == null || i >= steps.Length) return;
				// BeginInvoke runs the step after the tick handler returns, on the dialog's
				// thread.
				var st = steps[i++]; last = f; f.BeginInvoke((MethodInvoker)(() => st(f)));
			};
			t.Start();
			try { act(); } finally { t.Dispose(); }
			// Also fails when act returns before every step got a dialog, e.g. two steps but only
			// one dialog shown.
			Assert.True(ticks <= 100 && i == steps.Length, "dialog steps timed out");
		}
		static void Choose(Form d, string file, string button)
		{
			// Needs the dialog to be a Form with an editable (DropDown) combo box and a button
			// whose text is exactly button; First throws InvalidOperationException otherwise.
			d.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
			d.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
		}

		[Fact]
		public void Attach_shows_info_checks_edits_and_SaveData_writes_them_back()
		{
			var node = Node(_rcm, "plg.A", new AttachedReportInfo { ReportName = "Отчет", ReportInfo = "Описание отчета" });
			Open(node);
			TextBox name = C<TextBox>("tbReportName"), info = C<TextBox>("tbReportInfo");
			// Both text boxes show the saved info, and the only error is NotAttached since no
			// embedded report exists yet.
			Assert.Equal(new[] { "Отчет", "Описание отчета" }, new[] { name.Text, info.Text });
			Assert.Equal(new[] { NotAttached }, Errors());
			Assert.True(C<ToolStripButton>("btnNewReport").Enabled && C<ToolStripButton>("btnImportReport").Enabled && !C<ToolStripButton>("btnExport").Enabled);
			bool? modified = null;
			// Subscribed after Open, so only the edits below set modified.
			Uc.StateChanged += (s, e) => modified = e.Modified;
			// An empty name marks the control modified and adds the empty-field error; filling it
			// again removes that error.
			name.Text = "";
			Assert.True(modified);
			Assert.Contains("Поле не заполнено", Errors());
			name.Text = "Итоги года";
			info.Text = "Сводный отчет";
			Assert.DoesNotContain("Поле не заполнено", Errors());
			Uc.SaveData();
			// SaveData clears the modified state, the header follows the new name, and reading the
			// node back gives the allowed plugin id and both edited texts.
			Assert.False(modified);
			Assert.Equal("Итоги года", Uc.GetDataHeader());
			AllowToAttachReportInfo allow; AttachedReportInfo saved;
			ucAttachedReport.LoadAttachedReportInfo(node, false, out allow, out saved);
			Assert.Equal(new[] { "plg.A", "Итоги года", "Сводный отчет" }, new[] { allow.PluginId, saved.ReportName, saved.ReportInfo });
		}

		[Fact]
		public void New_report_is_made_by_the_host_and_exported_to_a_file()
		{
			Open(Node(_rcm, "plg.A", null));
			// The host creates child "emb" with the node's allowed plugin id, and NotAttached
			// gives way to the empty-field error alone.
			C<ToolStripButton>("btnNewReport").PerformClick();
			Assert.Equal("plg.A", _host.EmbeddedPluginId("emb"));
			Assert.Equal(new[] { "Поле не заполнено" }, Errors());
			Assert.True(!C<ToolStripButton>("btnNewReport").Enabled && !C<ToolStripButton>("btnImportReport").Enabled && C<ToolStripButton>("btnExport").Enabled);
			string file = Tmp();
			// Export opens a modal save dialog, Choose types the path and presses Save, and the
			// file is then opened with the same true flag the read-only test uses, to check the
			// plugin id.
			Drive(() => C<ToolStripButton>("btnExport").PerformClick(), d => Choose(d, file, "Save"));
			using (var r = new ReportContentManager(file, true)) Assert.Equal("plg.A", r.ReportSystemInfo.PluginId);
		}

		[Fact]
		public void Import_takes_only_a_report_of_the_allowed_plugin()
		{
			Open(Node(_rcm, "plg.A", null));
			string shown = null;
			// A plg.B report is refused: after the open dialog a frmExceptionInfo form appears,
			// its message is kept and the form closed, and nothing is attached.
			Drive(() => C<ToolStripButton>("btnImportReport").PerformClick(), d => Choose(d, ReportFile("plg.B"), "Open"),
				f => { shown = ((frmExceptionInfo)f).ExceptionMessage; f.Close(); });
			Assert.Contains("Импортированы могут быть отчеты 'Отчет plg.A'", shown);
			Assert.False(_host.ReportAttached("emb"));
			// A plg.A report is taken with no error form, after which Export is enabled and Import
			// is not.
			Drive(() => C<ToolStripButton>("btnImportReport").PerformClick(), d => Choose(d, ReportFile("plg.A"), "Open"));
			Assert.Equal("plg.A", _host.EmbeddedPluginId("emb"));
			Assert.True(C<ToolStripButton>("btnExport").Enabled && !C<ToolStripButton>("btnImportReport").Enabled);
		}

		[Fact]
		public void Readonly_report_opens_locked_without_allocating_the_info()
		{
			// Only a node without info is written, then the file is reopened with true; opening
			// the control must leave the info stream unallocated and the name box and both add
			// buttons disabled.
			Node(_rcm, "plg.A", null);
			_rcm.Dispose();
			_rcm = new ReportContentManager(_file, true);
			Open(_rcm.NodeTree.Nodes[0]);
			Assert.False(_rcm.NodeTree.Nodes[0].StreamAllocated(ucAttachedReport.AttachedReportInfoStreamId));
			Assert.False(C<TextBox>("tbReportName").Enabled || C<ToolStripButton>("btnNewReport").Enabled || C<ToolStripButton>("btnImportReport").Enabled);
		}

		[Fact]
		public void LoadAttachedReportInfo_needs_the_allow_stream_and_in_strict_mode_the_info()
		{
			var bare = new NodeItem("T");
			_rcm.NodeTree.Nodes.Add(bare);
			AllowToAttachReportInfo allow; AttachedReportInfo info;
			// A plain node has no allow stream, which gives this message.
			Assert.Equal("Не найдена информация о типе отчета для внедрения",
				Assert.Throws<Exception>(() => ucAttachedReport.LoadAttachedReportInfo(bare, true, out allow, out info)).Message);
			var node = Node(_rcm, "plg.A", null);
			// With the allow stream but no info stream, false throws, while true below allocates
			// the info stream and returns info with a null name.
			Assert.Equal("Не найдена информация о прикрепленном отчете",
				Assert.Throws<Exception>(() => ucAttachedReport.LoadAttachedReportInfo(node, false, out allow, out info)).Message);
			ucAttachedReport.LoadAttachedReportInfo(node, true, out allow, out info);
			Assert.True(info.ReportName == null && node.StreamAllocated(ucAttachedReport.AttachedReportInfoStreamId));
		}
	}

	[Collection("SqlServer")]
	public class AttachedReportDbTests
	{
		readonly SqlServerFixture _db;
		/// <summary>
		/// xUnit makes a new instance per test, so the script runs before each test on the fixture
		/// shared by the SqlServer collection, whose classes run one after another.
		/// </summary>
		public AttachedReportDbTests(SqlServerFixture db) { _db = db; db.RunSql("AttachedReports/sql/AttachedReportInfo.sql"); }

		[Fact]
		public void SaveInfoToDB_inserts_the_info_row_of_a_node_with_info()
		{
			using (var rcm = new ReportContentManager(AttachedReportTests.Tmp()))
			{
				var node = AttachedReportTests.Node(rcm, "plg.A", new AttachedReportInfo { ReportName = "Итоги года" });
				// 7 is the report id and node.Id the node id the row is looked up by; ReportInfo
				// was never set, yet flInfo is expected back as an empty string.
				ucAttachedReport.SaveInfoToDB(node, _db.ConnectionString, 7, node.Id);
				using (var c = new SqlConnection(_db.ConnectionString))
				{
					c.Open();
					var cmd = new SqlCommand("select flName, flInfo from tbAttachedReportInfo where flReportId=@r and flNodeId=@n", c);
					cmd.Parameters.AddWithValue("@r", 7);
					cmd.Parameters.AddWithValue("@n", node.Id);
					using (var r = cmd.ExecuteReader()) { Assert.True(r.Read()); Assert.Equal(new[] { "Итоги года", "" }, new[] { r.GetString(0), r.GetString(1) }); }
				}
				var bare = AttachedReportTests.Node(rcm, "plg.A", null);
				// A node without the info stream makes SaveInfoToDB throw.
				Assert.Throws<Exception>(() => ucAttachedReport.SaveInfoToDB(bare, _db.ConnectionString, 7, bare.Id));
			}
		}
	}
}
