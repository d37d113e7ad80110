// Example host: designs and publishes a report with an attached-report item, then caches, installs and shows it as a client would.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AttachedReports;
using ErrorList;
using LANLALOR.References;
using ModulesCaching.PluginsCache;
using PluginInterfaces.Common;
using PluginInterfaces.PluginHost;
using PluginInterfaces.PluginHost.ErrorList;
using PluginInterfaces.PluginHost.GlobalData;
using PluginSdk.Persistance;
using ProjectFramework.AttachedReports;
using ProjectFramework.Sections;
using ReportContentManaging.Report;
using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Report.ItemsTree;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage;
using ReportsDesign.Storage.Publications;
using ReportsDesign.Storage.ReportProject;

namespace HostExample
{
	// The host's services for a work control; the embedded report of an item is a child data manager of the report, named by the state.
	class Host : IPluginHost, IEmbeddedReportHost
	{
		/// <summary>
		/// The report whose data manager holds each embedded report as a child data manager. Every
		/// method below casts its state to string and uses it as that child's name, so a state that
		/// is not a string throws InvalidCastException.
		/// </summary>
		readonly ReportContentManager _report;
		/// <summary>
		/// Main docks this list at the bottom of the form. ErrorListManager hands out its Manager,
		/// so errors the work control reports appear in this list.
		/// </summary>
		public readonly ErrorListControl Errors = new ErrorListControl { Dock = DockStyle.Bottom, Height = 160 };
		public Host(ReportContentManager report) { _report = report; }
		public string HostApplicationName { get { return "Пример программы"; } }
		public string HostApplicationVersion { get { return "1.0"; } }
		public IReferences References { get; } = new LANLALOR.CodeAPI.References.References();
		public IErrorListManager ErrorListManager { get { return Errors.Manager; } }
		public IGlobalData GlobalData { get { return _report.GlobalVars; } }
		public bool ReportAttached(object state) { return _report.DataManager.ChildDataManagerPresent((string)state); }
		/// <summary>
		/// Adds the child store, then wraps it only long enough to stamp the plug-in id and save.
		/// Disposing the wrapper leaves the child inside the parent report.
		/// </summary>
		public void NewReport(string pluginId, object state)
		{
			using (var r = new ReportContentManager(_report.DataManager.AddChildDataManager((string)state))) { r.ReportSystemInfo.PluginId = pluginId; r.SaveAll(); }
		}
		/// <summary>
		/// Copies the whole source store into a newly added child. The source is not disposed here,
		/// so the caller keeps ownership of it.
		/// </summary>
		public void ImportReport(ReportContentManager source, object state) { source.DataManager.ExportTo(_report.DataManager.AddChildDataManager((string)state)); }
		public void ExportReport(DataManagerBase dest, object state) { _report.DataManager.GetChildDataManager((string)state).ExportTo(dest); }
		/// <summary>
		/// Because of the check, removing a report that is not attached does nothing.
		/// </summary>
		public void RemoveReportIfAttached(object state) { if (ReportAttached(state)) _report.DataManager.RemoveChildDataManager((string)state); }
		/// <summary>
		/// Uses the WinForms FileDialog filter format: the description, a bar, then the pattern.
		/// .rep is also the extension Main gives the opened template.
		/// </summary>
		public string ReportFilesDialogFilter { get { return "Отчеты (*.rep)|*.rep"; } }
	}

	static class Program
	{
		/// <summary>
		/// Takes ownership of s and disposes it along with the file. File.Create overwrites an
		/// existing file. Returning the path lets a caller nest Save inside the call that consumes
		/// the file.
		/// </summary>
		static string Save(Stream s, string file)
		{
			using (s) using (var f = File.Create(file)) s.CopyTo(f);
			return file;
		}

		[STAThread]
		static void Main(string[] args)
		{
			// The working folder is the first argument, or a fresh uniquely named folder under the
			// temp path. id names the report project and is later the plug-in id looked up on the
			// client side.
			string dir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "HostExample-" + Guid.NewGuid().ToString("N")), id = "Пример.Отчет";
			// Only a missing or empty folder is accepted, so the storage, publication and client
			// data all start fresh. Otherwise the program exits with code 1.
			if (Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length > 0)
			{
				Console.Error.WriteLine("Рабочая папка не пуста, укажите новую или пустую: " + dir);
				Environment.Exit(1);
			}
			Directory.CreateDirectory(dir);

			// Designer side: storage, the work control, a report project with an attached-report item, its build and a publication.
			var storage = new StorageManager(Path.Combine(dir, "Storage"));
			Console.WriteLine("Хранилище открыто: " + storage.StorageRootDirectory);
			var wci = storage.WorkControlsManager.InstallWorkControl(typeof(ucAttachedReport));
			Console.WriteLine("Установлен рабочий контрол: " + wci.TypeIdentifier + " - " + wci.HeaderText);
			var project = storage.ReportProjectsManager.CreateReportProject(id);
			project.ShortDescription = "Пример отчета";
			using (var cm = storage.ReportProjectsManager.GetReportContentManager(id))
			{
				var doc = new NodeItem("Документ", "Документ");
				cm.NodeTree.Nodes.Add(doc);
				// The tree built here, a document node whose first child is this item, is what
				// Main later reaches in the installed template through Nodes[0].ChildNodes[0].
				var item = new NodeItem(ucAttachedReport.WorkControlType, "Вложенный отчет");
				doc.ChildNodes.Add(item);
				item.AllocateStream(ucAttachedReport.AllowToAttachReportInfoStreamId);
				var ms = new MemoryStream();
				XmlStorer<AllowToAttachReportInfo>.SaveTo(new AllowToAttachReportInfo { PluginId = id, PluginShortDescription = project.ShortDescription }, ms);
				// SaveTo leaves the position at the end of the stream. Rewinding makes
				// SetStreamData read the XML from its start.
				ms.Position = 0;
				item.SetStreamData(ucAttachedReport.AllowToAttachReportInfoStreamId, ms);
				project.ExtendedItems.Add(new ReportItemExtendedInfo { NodeId = item.Id, TypeId = item.TypeId });
			}
			// The project is compiled only after the content manager is disposed. LastBuildInfo,
			// printed next, describes this build.
			storage.ReportProjectsManager.CompileProject(id, new ReportBuildInfo { BuildDescription = "Первая сборка" });
			Console.WriteLine("Проект '" + id + "' собран, версия " + project.LastBuildInfo.BuildVersion);
			storage.ReportSectionsManager.CreateSection("Раздел").PluginIdentifiers.Add(new PluginIdentifier(id));
			// The publication below is built from these section and project managers, so
			// everything is saved first.
			storage.SaveAll();
			var publications = new PublicationsManager(Path.Combine(dir, "Publications"));
			Console.WriteLine("Публикация построена, версия " + publications.BuildCompiledPluginsPublication("Пример", storage.ReportSectionsManager, storage.ReportProjectsManager).Version);

			// Client side: cache the publication, install its plug-in packets, open a report from the installed template.
			var cache = new PluginsStorageManager(Path.Combine(dir, "Client"));
			cache.Publication.CachePublication(Save(publications.GetCurrentPublicationContent(), Path.Combine(dir, "publication.zip")));
			Console.WriteLine("Публикация закэширована, версия " + cache.Publication.CachedPublication.PublicationDescription.Version);
			// Every packet is written to the same packet.zip. This works because each packet is
			// installed before the next one overwrites the file.
			foreach (var p in cache.Publication.CachedPublication.GetPlugins())
				cache.InstalledPackets.InstallPacket(Save(publications.GetCurrentPublicationPluginInstallPacket(p.Id), Path.Combine(dir, "packet.zip")));
			var plugin = cache.InstalledPackets.GetInstalledPlugin(id);
			Console.WriteLine("Установлен плагин '" + plugin.Text + "', версия " + plugin.BuildInfo.BuildVersion);
			// The template is copied to Отчет.rep and opened as the live report. It is disposed
			// when the form closes.
			var report = new ReportContentManager(Save(plugin.GetPluginTemplate(), Path.Combine(dir, "Отчет.rep")));
			var node = report.NodeTree.Nodes[0].ChildNodes[0];

			// The item's work control: from the plug-in's modules, or, when the control ships no modules in the packet (AttachedReports'), from the host.
			IWorkControl wc = plugin.GetWorkControl(node.TypeId);
			Console.WriteLine(wc != null ? "Рабочий контрол загружен из плагина" : "Модулей контрола '" + node.TypeId + "' в пакете нет: контрол поставляется с программой");
			wc = wc ?? new ucAttachedReport();
			var host = new Host(report);
			var form = new Form { Text = plugin.Text + " - " + host.HostApplicationName, Size = new Size(900, 600) };
			var tree = new NodeTreeViewControl { Dock = DockStyle.Left, Width = 250, NodeTree = report.NodeTree };
			var workspace = new Panel { Dock = DockStyle.Fill };
			// The Fill panel is added first because WinForms docks controls from the highest index
			// down. The error list and the tree take their edges before the panel fills the rest.
			form.Controls.AddRange(new Control[] { workspace, tree, host.Errors });
			// The cast on the next call requires wc to be a ucAttachedReport, so a control of
			// another type loaded from the plug-in would throw InvalidCastException. node.Id
			// becomes the state that Host casts to string.
			wc.Initialize(host);
			((ucAttachedReport)wc).AttachEmbeddedReportHost(host, node.Id);
			wc.AttachManager(node);
			wc.AllocateWorkspace(workspace);
			tree.SelectedItem = node;
			// The work control's data is saved before the report that holds it is disposed.
			form.FormClosed += (s, e) => { wc.SaveData(); report.Dispose(); };
			Application.Run(form);
		}
	}
}
