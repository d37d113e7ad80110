/*
 * Exercises the report-design storage layer end to end on real temp folders. A StorageManager
 * holds the report projects, work controls, data designers, sections and references, and separate
 * managers build publications and publication files from it. NewDir gives each test and each
 * unpacked packet its own new folder, so no test sees another's files. NewCompiledProject is the
 * usual starting point: it creates a project with a 24-pixel icon and one node, then compiles it
 * once, which gives build version 1.0.1.0. Packets the managers produce are unpacked with Extract
 * and read back through PluginPacketInfo, ReportContentManager or SinglePublication. Persistence
 * is checked by opening a second manager on the same folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PluginInterfaces.Common;
using PluginInterfaces.PluginHost;
using PluginSdk.Exceptions;
using PluginSdk.WorkControls;
using ProjectFramework.GlobalData;
using ProjectFramework.ModulesStoring;
using ProjectFramework.References;
using ProjectFramework.Sections;
using ReportContentManaging.Report;
using ReportContentManaging.Report.ItemsTree;
using ReportContentManaging.Tools;
using ReportPluginInstall;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Exceptions;
using ReportsDesign.Storage;
using ReportsDesign.Storage.FilePublication;
using ReportsDesign.Storage.Publications;
using ReportsDesign.Storage.References;
using ReportsDesign.Storage.ReportProject;
using ReportsDesign.Storage.WorkControls;
using ReportsDesign.UserControls;
using Xunit;

namespace Tests
{
	// A work control to install: its folder is this test assembly's output folder.
	[WorkControl(RdTestWorkControl.Id, "Тестовая таблица", MustBeDesigned = true, ImageEmbeddedResourcePath = "НетТакого.png", InitialStreamsFiles = new[] { "Tests.pdb" })]
	public class RdTestWorkControl : IWorkControl
	{
		// Key that ties the attribute above, the data designer below and every lookup in the tests
		// together. Because InitialStreamsFiles names Tests.pdb, the install test expects one
		// initial stream called Tests whose length matches that file in the test output folder.
		public const string Id = "Тест:Таблица";
		// None of these members is called in this file; the tests rely only on the type and its
		// attribute values.
		public void Initialize(IPluginHost host) { }
		public event ControlStateChangedDelegate StateChanged;
		public void AttachManager(INodeDataManager dataManager) { }
		public void SaveData() { }
		public string GetDataHeader() { return ""; }
		public string GetDataDescription() { return ""; }
		public IDictionary<string, string> GetDataInfo() { return null; }
		public Image GetDataIcon() { return null; }
		public void AllocateWorkspace(Control parent) { }
		public void Dispose() { }
	}

	/// <summary>
	/// Registers the designer under the same id as the work control, so DataDesignersManager
	/// reports RdTestWorkControl.Id as its TypeIdentifier and GetElement finds it by that id.
	/// </summary>
	[WorkControlDataDesigner(RdTestWorkControl.Id)]
	public class RdTestDataDesigner : IWorkControlDataDesigner
	{
		/// <summary>
		/// Always allows compiling, which lets the designer test check that the instance handed out
		/// by GetElement really runs.
		/// </summary>
		public void RunDesigner(INodeDataManager nodeDataManager, out bool allowToCompileNode) { allowToCompileNode = true; }
	}

	public class ReportsDesignTests
	{
		/// <summary>
		/// Each call makes a new folder named from a GUID under the temp path, so every storage
		/// root, export target and extraction starts empty.
		/// </summary>
		static string NewDir()
		{
			var d = Path.Combine(Path.GetTempPath(), "rd-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(d);
			return d;
		}

		static IReportProjectInfo NewCompiledProject(StorageManager s, string id)
		{
			var p = s.ReportProjectsManager.CreateReportProject(id);
			p.ShortDescription = "Отчет " + id;
			p.Icon = new Bitmap(24, 24);
			// The using block closes the content manager before CompileProject runs; the compiled
			// template is later found to hold this node.
			using (var cm = s.ReportProjectsManager.GetReportContentManager(id))
				cm.NodeTree.Nodes.Add(new NodeItem("Документ", "Документ " + id));
			s.ReportProjectsManager.CompileProject(id, new ReportBuildInfo { BuildDescription = "сборка" });
			return p;
		}

		static string Extract(string packet)
		{
			var d = NewDir();
			PacketManager.ExtractPacketToFolder(packet, d);
			return d;
		}

		/// <summary>
		/// For managers that hand out a packet as a stream: the stream is copied to p.zip in a new
		/// folder, then the file overload unpacks it into yet another folder, whose path is
		/// returned.
		/// </summary>
		static string Extract(Stream s)
		{
			var f = Path.Combine(NewDir(), "p.zip");
			// using (s) disposes the caller's stream after copying, and the file stream is closed
			// before Extract opens the zip.
			using (s) using (var fs = File.Create(f)) s.CopyTo(fs);
			return Extract(f);
		}

		[Fact]
		public void StorageManager_opens_folder_and_SaveAll_keeps_projects()
		{
			var dir = NewDir();
			var s = new StorageManager(dir);
			NewCompiledProject(s, "rep").FullDescription = "описание";
			// SaveAll writes the index file of each sub-manager; the loop checks all four, and the
			// next line checks the compiled references folder.
			s.SaveAll();
			foreach (var f in new[] { "WorkControls/WorkControls.xml", "DataDesigners/Elements.xml", "ReportProjects/ReportProjects.xml", "ReportSections/ReportSections.xml" })
				Assert.True(File.Exists(Path.Combine(dir, f)), f);
			Assert.True(Directory.Exists(Path.Combine(dir, "References/CompiledReferences")));
			// A second StorageManager on the same folder sees only what was written to disk, so
			// the description and build version read here prove they were saved.
			var pm = new StorageManager(dir).ReportProjectsManager;
			var p = pm.GetReportProjects().Single();
			Assert.Equal("описание", p.FullDescription);
			Assert.Equal(new Version(1, 0, 1, 0), p.LastBuildInfo.BuildVersion);
			var packet = Path.Combine(NewDir(), "rep.zip");
			// The compiled packet copied out carries the project id in its packet info.
			pm.CopyCompiledReportFileTo(packet, "rep");
			Assert.Equal("rep", PluginPacketInfo.LoadFromDirectory(Extract(packet)).PluginId);
		}

		[Fact]
		public void Report_project_compiles_copies_clones_exports_and_imports()
		{
			var s = new StorageManager(NewDir());
			var pm = s.ReportProjectsManager;
			var p = NewCompiledProject(s, "rep");
			Assert.Equal(new Version(1, 0, 1, 0), p.LastBuildInfo.BuildVersion);
			// Right after compiling, the project no longer needs a rebuild.
			Assert.False(p.NeedRebuild);
			pm.CompileProject("rep", new ReportBuildInfo { BuildDescription = "вторая" });
			Assert.Equal(new Version(1, 0, 2, 0), p.LastBuildInfo.BuildVersion);

			var packet = Path.Combine(NewDir(), "rep.zip");
			pm.CopyCompiledReportFileTo(packet, "rep");
			var x = Extract(packet);
			var ppi = PluginPacketInfo.LoadFromDirectory(x);
			Assert.Equal("rep", ppi.PluginId);
			Assert.Equal("Отчет rep", ppi.Text);
			// The packet's icon file is kept in its data directory, resolved through
			// GetDataDirectory.
			Assert.True(File.Exists(Path.Combine(PluginPacketInfo.GetDataDirectory(x), ppi.IconFile)));
			using (var cm = new ReportContentManager(PluginPacketInfo.GetPluginTemplateFile(x), true))
			{
				// The template inside the packet carries the version of the compile that produced
				// it and the node added by NewCompiledProject.
				Assert.Equal(new Version(1, 0, 2, 0), cm.ReportSystemInfo.PluginVersion);
				Assert.Equal("Документ rep", cm.NodeTree.Nodes[0].Description);
			}

			// The prefix is put in front of the source's short description, and the clone starts
			// out needing a rebuild even though its source was compiled.
			var clone = pm.CloneProject("rep", "rep2", "Копия: ");
			Assert.Equal("Копия: Отчет rep", clone.ShortDescription);
			Assert.True(clone.NeedRebuild);

			var exported = Path.Combine(NewDir(), "rep.rpz");
			pm.ExportProject("rep", exported);
			pm.RemoveReportProject("rep");
			Assert.Null(pm.GetReportProjectInfo("rep"));
			// After removal the exported file still yields the plugin id, read from the file
			// alone.
			Assert.Equal("rep", pm.GetPluginIdFromProjectPacketFile(exported));
			// Import brings the project back with its description and 24-pixel icon; the clone is
			// not touched, so two projects remain.
			pm.ImportProject(exported);
			Assert.Equal("Отчет rep", pm.GetReportProjectInfo("rep").ShortDescription);
			Assert.Equal(24, pm.GetReportProjectInfo("rep").Icon.Width);
			Assert.Equal(new[] { "rep", "rep2" }, pm.GetReportProjects().Select(r => r.PluginId).OrderBy(i => i));
		}

		[Fact]
		public void Cloned_project_is_saved_with_its_descriptions_icon_and_items()
		{
			var dir = NewDir();
			var s = new StorageManager(dir);
			var p = NewCompiledProject(s, "rep");
			p.ExtendedItems.Add(new ReportItemExtendedInfo { NodeId = "n1", TypeId = "Документ" });
			s.ReportProjectsManager.CloneProject("rep", "rep2", "Копия: ");
			// No SaveAll is called, so reading the clone through a new StorageManager shows that
			// CloneProject itself writes the clone's descriptions, icon and extended items.
			var clone = new StorageManager(dir).ReportProjectsManager.GetReportProjectInfo("rep2");
			Assert.Equal("Копия: Отчет rep", clone.ShortDescription);
			Assert.Equal(24, clone.Icon.Width);
			Assert.Equal("n1", clone.ExtendedItems.Single().NodeId);
		}

		[Fact]
		public void ImportProject_over_existing_project_keeps_a_backup_and_replaces_items()
		{
			var dir = NewDir();
			var s = new StorageManager(dir);
			var p = NewCompiledProject(s, "rep");
			var exported = Path.Combine(NewDir(), "rep.rpz");
			// Exported before the changes below, so importing it must undo them.
			s.ReportProjectsManager.ExportProject("rep", exported);
			p.ShortDescription = "изменено";
			p.ExtendedItems.Add(new ReportItemExtendedInfo { NodeId = "n1", TypeId = "Документ" });
			// Importing over an existing project updates the same info object p in place: the
			// description returns and the extended item is gone.
			s.ReportProjectsManager.ImportProject(exported);
			Assert.Equal("Отчет rep", p.ShortDescription);
			Assert.Empty(p.ExtendedItems);
			// Exactly one backup is written, and it is itself a project packet for rep.
			var backup = Directory.GetFiles(Path.Combine(dir, "ReportProjects/rep/Backups")).Single();
			Assert.Equal("rep", s.ReportProjectsManager.GetPluginIdFromProjectPacketFile(backup));
		}

		[Fact]
		public void Work_control_installs_lists_gives_streams_copies_modules_and_uninstalls()
		{
			var dir = NewDir();
			var wm = new StorageManager(dir).WorkControlsManager;
			// Installing from a type copies the type's assembly, Tests.dll, into the control's
			// modules directory under WorkControls.
			var info = wm.InstallWorkControl(typeof(RdTestWorkControl));
			Assert.Equal("Тестовая таблица", info.HeaderText);
			Assert.Equal(typeof(RdTestWorkControl).FullName, info.ClassName);
			Assert.True(File.Exists(Path.Combine(dir, "WorkControls", ((WorkControlInfo)info).ModulesDirectory, "Tests.dll")));
			Assert.Equal(16, info.Icon.Width); // no such resource: the default icon
			// The list hands back the same info instance that install returned.
			Assert.Same(info, wm.GetInstalledWorkControls().Single());
			Assert.Equal(new[] { "Tests" }, wm.GetInitialStreamsNames(RdTestWorkControl.Id));
			using (var st = wm.GetInitialStream(RdTestWorkControl.Id, "Tests"))
				Assert.Equal(new FileInfo(Path.Combine(Path.GetDirectoryName(typeof(RdTestWorkControl).Assembly.Location), "Tests.pdb")).Length, st.Length);

			var target = NewDir();
			// Copying twice into the same folder without overwrite passes while the files are
			// equal; once Tests.dll differs, the same call throws and only overwrite = true
			// replaces it.
			wm.CopyWorkControlModulesToDirectory(RdTestWorkControl.Id, target, false);
			wm.CopyWorkControlModulesToDirectory(RdTestWorkControl.Id, target, false);
			File.WriteAllText(Path.Combine(target, "Tests.dll"), "другой файл");
			Assert.Throws<Exception>(() => wm.CopyWorkControlModulesToDirectory(RdTestWorkControl.Id, target, false));
			wm.CopyWorkControlModulesToDirectory(RdTestWorkControl.Id, target, true);

			// A WorkControlsManager opened straight on the WorkControls folder reads the saved
			// entry, still with the 16-pixel default icon.
			var reopened = new WorkControlsManager(Path.Combine(dir, "WorkControls")).GetWorkControlInfo(RdTestWorkControl.Id);
			Assert.Equal(16, reopened.Icon.Width);
			wm.UninstallWorkControl(RdTestWorkControl.Id);
			Assert.Empty(wm.GetInstalledWorkControls());
			Assert.Null(wm.GetWorkControlInfo(RdTestWorkControl.Id));
		}

		[Fact]
		public void Work_controls_trash_is_cleaned_before_the_manager_is_returned()
		{
			var dir = NewDir();
			// A folder the manager has no entry for; the constructor alone removes it, with no
			// other call made.
			Directory.CreateDirectory(Path.Combine(dir, "мусор"));
			new WorkControlsManager(dir);
			Assert.False(Directory.Exists(Path.Combine(dir, "мусор")));
		}

		[Fact]
		public void Work_control_that_must_be_designed_blocks_compile_and_its_uninstall_is_refused_while_used()
		{
			var s = new StorageManager(NewDir());
			var pm = s.ReportProjectsManager;
			// Created but never compiled, so LastBuildInfo starts null.
			var p = pm.CreateReportProject("rep");
			var item = new ReportItemExtendedInfo { NodeId = "n1", TypeId = RdTestWorkControl.Id };
			p.ExtendedItems.Add(item);
			// Installing a control declared MustBeDesigned marks the existing item that uses its
			// id with HasErrors.
			s.WorkControlsManager.InstallWorkControl(typeof(RdTestWorkControl));
			Assert.True(item.HasErrors);
			// Compile refuses with the erroneous items listed and leaves LastBuildInfo null;
			// uninstall is then refused while an item still links to the control, and the control
			// stays installed.
			var e = Assert.Throws<ElementsWithErrorInProjectException>(() => pm.CompileProject("rep", new ReportBuildInfo()));
			Assert.Same(item, e.ItemsWithError.Single());
			Assert.Null(p.LastBuildInfo);
			Assert.Throws<WorkControlHasLinkedReportItemsException>(() => s.WorkControlsManager.UninstallWorkControl(RdTestWorkControl.Id));
			Assert.NotNull(s.WorkControlsManager.GetWorkControlInfo(RdTestWorkControl.Id));

			// With the error cleared the compile goes through, and the packet carries the
			// control's module and its class name keyed by id.
			item.HasErrors = false;
			pm.CompileProject("rep", new ReportBuildInfo { BuildDescription = "" });
			var packet = Path.Combine(NewDir(), "rep.zip");
			pm.CopyCompiledReportFileTo(packet, "rep");
			var x = Extract(packet);
			Assert.True(File.Exists(Path.Combine(PluginPacketInfo.GetPluginModulesDirectory(x), "Tests.dll")));
			Assert.Equal(typeof(RdTestWorkControl).FullName, PluginPacketInfo.LoadFromDirectory(x).WorkControls.WorkControls[RdTestWorkControl.Id].ClassName);
		}

		[Fact]
		public void Older_module_version_is_refused()
		{
			var installed = new WorkControlInfo { ClassName = "A", AssemblyName = "a", AssemblyVersion = new Version(2, 0) };
			var older = new WorkControlInfo { ClassName = "A", AssemblyName = "a", AssemblyVersion = new Version(1, 0) };
			// Throws when the first argument's AssemblyVersion is lower than the second's: 1.0
			// against 2.0 throws, 2.0 against 1.0 passes.
			Assert.Throws<OldVersionInstallException>(() => ModulesInstaller.CheckVersionIsNotOlder(older, installed));
			ModulesInstaller.CheckVersionIsNotOlder(installed, older);
		}

		[Fact]
		public void Data_designer_installs_lists_gives_instance_and_uninstalls()
		{
			var dir = NewDir();
			var dm = new StorageManager(dir).DataDesignersManager;
			var info = dm.InstallElement(typeof(RdTestDataDesigner));
			Assert.Equal(RdTestWorkControl.Id, info.TypeIdentifier);
			Assert.Same(info, dm.GetInstalledElements().Single());
			bool allow;
			// GetElement returns a live instance; a null manager is accepted here since
			// RdTestDataDesigner ignores it.
			dm.GetElement(RdTestWorkControl.Id).RunDesigner(null, out allow);
			Assert.True(allow);
			dm.Save();
			// After Save, a new StorageManager on the folder reads the designer's class name.
			Assert.Equal(typeof(RdTestDataDesigner).FullName, new StorageManager(dir).DataDesignersManager.GetElementInfo(RdTestWorkControl.Id).ClassName);
			dm.UninstallElement(RdTestWorkControl.Id);
			Assert.Null(dm.GetElement(RdTestWorkControl.Id));
			// Uninstalling an id that is no longer there throws.
			Assert.Throws<Exception>(() => dm.UninstallElement(RdTestWorkControl.Id));
		}

		[Fact]
		public void Sections_are_created_saved_with_icons_and_removed()
		{
			var dir = NewDir();
			var sm = new ReportSectionsManager(dir);
			// Without an argument the manager picks the id itself; s1.Id is used for the lookups
			// after reloading.
			var s1 = sm.CreateSection();
			s1.Text = "Раздел";
			s1.Icon = new Bitmap(32, 32);
			sm.CreateSection("s2");
			// A second section with an existing id is refused.
			Assert.Throws<Exception>(() => sm.CreateSection("s2"));
			sm.Save();
			var reread = new ReportSectionsManager(dir);
			Assert.Equal(2, reread.GetReportSections().Count);
			Assert.Equal("Раздел", reread.GetReportSection(s1.Id).Text);
			Assert.Equal(32, reread.GetReportSection(s1.Id).Icon.Width);
			// RemoveSection is not followed by Save, yet a fresh manager sees one section, so
			// removal is written at once.
			sm.RemoveSection("s2");
			Assert.Single(new ReportSectionsManager(dir).GetReportSections());
		}

		[Fact]
		public void UcSections_shows_sections_and_greys_excluded_ones()
		{
			var sm = new ReportSectionsManager(NewDir());
			sm.CreateSection("s1").Text = "Первый";
			using (var form = new Form())
			{
				// The control's first child is the ListView it fills; showing the form creates the
				// handles before sections change.
				var uc = new UcSections { Dock = DockStyle.Fill, SectionsManager = sm };
				form.Controls.Add(uc);
				form.Show();
				var lv = (ListView)uc.Controls[0];
				// This section is added after the control is bound and excluded from publication
				// through its UI wrapper, which greys its row.
				var s2 = sm.CreateSection("s2");
				s2.Text = "Второй";
				SectionInfoUiWrapper.GetWrapper(s2).IncludeToPublication = false;
				// Lets queued window messages run before the rows are read.
				Application.DoEvents();
				// Rows follow creation order and are keyed by section id.
				Assert.Equal(new[] { "Первый", "Второй" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.NotEqual(Color.Gray, lv.Items["s1"].BackColor);
				Assert.Equal(Color.Gray, lv.Items["s2"].BackColor);
				// Removal shows up at once, without pumping messages.
				sm.RemoveSection("s1");
				Assert.Equal(1, lv.Items.Count);
			}
		}

		[Fact]
		public void UcSections_shows_changed_description_in_item_and_tooltip()
		{
			var sm = new ReportSectionsManager(NewDir());
			var s1 = sm.CreateSection("s1");
			s1.Description = "Старое описание";
			// The control is never placed on a shown form, yet a description change still updates
			// column 1 and the tooltip, and the old text leaves the tooltip.
			using (var uc = new UcSections { SectionsManager = sm })
			{
				s1.Description = "Новое описание";
				var item = ((ListView)uc.Controls[0]).Items["s1"];
				Assert.Equal("Новое описание", item.SubItems[1].Text);
				Assert.Contains("Новое описание", item.ToolTipText);
				Assert.DoesNotContain("Старое", item.ToolTipText);
			}
		}

		[Fact]
		public void UcWorkControlsModules_follows_installs_and_uninstalls()
		{
			var wm = new StorageManager(NewDir()).WorkControlsManager;
			using (var form = new Form())
			{
				var uc = new UcWorkControlsModules { Dock = DockStyle.Fill, Manager = wm };
				form.Controls.Add(uc);
				form.Show();
				var lv = (ListView)uc.Controls[0];
				// Installing the same type twice leaves one row, keyed by the control id, with the
				// header text in column 1; uninstall removes it.
				wm.InstallWorkControl(typeof(RdTestWorkControl));
				wm.InstallWorkControl(typeof(RdTestWorkControl));
				Application.DoEvents();
				Assert.Equal(1, lv.Items.Count);
				Assert.Equal("Тестовая таблица", lv.Items[RdTestWorkControl.Id].SubItems[1].Text);
				wm.UninstallWorkControl(RdTestWorkControl.Id);
				Assert.Equal(0, lv.Items.Count);
			}
		}

		[Fact]
		public void References_are_written_compiled_published_and_read_back()
		{
			var rm = new StorageManager(NewDir()).ReferencesManager;
			rm.Project.WriteData(new MemoryStream(new byte[] { 1, 2, 3 }));
			Assert.True(rm.Project.Modified);
			rm.CompiledManager.CompileProject();
			Assert.False(rm.Project.Modified);
			Assert.Equal(new Version(1, 0, 0, 0), rm.CompiledManager.GetLastCompiledReferenceInfo().Version);

			var packet = Path.Combine(NewDir(), "refs.zip");
			// The compiled packet goes to a file because PublicateReference takes a path;
			// publishing then goes into its own folder.
			using (var src = rm.CompiledManager.GetLastCompiledReferencePacket()) using (var fs = File.Create(packet)) src.CopyTo(fs);
			var pub = new ReferencesPublicationManager(NewDir());
			pub.PublicateReference(packet);
			Assert.Equal(new Version(1, 0, 0, 0), pub.GetCurrentReferencesInfo().Version);
			var read = new MemoryStream();
			// The current published packet, unpacked, reads back the three bytes written.
			new CompiledReference(Extract(pub.GetCurrentCompiledReferencesPacket())).ReadData(st => st.CopyTo(read));
			Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());
		}

		[Fact]
		public void Publication_is_built_read_back_and_packed_into_a_publication_file()
		{
			var s = new StorageManager(NewDir());
			NewCompiledProject(s, "rep1");
			NewCompiledProject(s, "rep2");
			var sec = s.ReportSectionsManager.CreateSection("sec");
			// rep1 sits in two sections, but the second is excluded through its wrapper, so the
			// publication has one section and both plugins.
			sec.PluginIdentifiers.Add(new PluginIdentifier("rep1"));
			sec.PluginIdentifiers.Add(new PluginIdentifier("rep2"));
			var hidden = s.ReportSectionsManager.CreateSection("hidden");
			hidden.PluginIdentifiers.Add(new PluginIdentifier("rep1"));
			SectionInfoUiWrapper.GetWrapper(hidden).IncludeToPublication = false;

			var pm = new PublicationsManager(NewDir());
			var descr = pm.BuildCompiledPluginsPublication("выкладка", s.ReportSectionsManager, s.ReportProjectsManager);
			Assert.Equal(new Version(1, 0, 0, 0), descr.Version);
			var single = new SinglePublication(Extract(pm.GetCurrentPublicationContent()));
			Assert.Equal(new[] { "sec" }, single.GetSections().Select(x => x.Id));
			Assert.Equal(new[] { "rep1", "rep2" }, single.GetPlugins().Select(x => x.Id).OrderBy(i => i));
			Assert.Equal(new Version(1, 0, 1, 0), single.GetPluginInfo("rep1").BuildInfo.BuildVersion);
			Assert.Equal(24, single.GetPluginInfo("rep1").Icon.Width);

			// A compiled and published reference is needed as the third source of the publication
			// file.
			s.ReferencesManager.Project.WriteData(new MemoryStream(new byte[] { 7 }));
			s.ReferencesManager.CompiledManager.CompileProject();
			var refsPub = new ReferencesPublicationManager(NewDir());
			var refPacket = Path.Combine(NewDir(), "refs.zip");
			using (var src = s.ReferencesManager.CompiledManager.GetLastCompiledReferencePacket()) using (var fs = File.Create(refPacket)) src.CopyTo(fs);
			refsPub.PublicateReference(refPacket);

			var file = Path.Combine(NewDir(), "publication.zip");
			// An id not in the publication makes the call throw, and no partial file is left
			// behind.
			Assert.Throws<Exception>(() => FilePublicationManager.MakePublicationFile(file, pm, refsPub, new[] { "нет" }));
			Assert.False(File.Exists(file));
			// Only the listed plugin goes in: rep2 can be written out, rep1 is refused, and the
			// references version comes along.
			FilePublicationManager.MakePublicationFile(file, pm, refsPub, new[] { "rep2" });
			using (var fpm = new FilePublicationManager(file))
			{
				Assert.Equal(new Version(1, 0, 0, 0), fpm.GetPublicationDescription().Version);
				Assert.Equal(new[] { "rep2" }, fpm.GetContainingPacketIdsList());
				var plugin = new MemoryStream();
				fpm.GetPublicatedPluginInstallPacket("rep2", plugin);
				Assert.True(plugin.Length > 0);
				Assert.Throws<Exception>(() => fpm.GetPublicatedPluginInstallPacket("rep1", new MemoryStream()));
				Assert.Equal(new Version(1, 0, 0, 0), fpm.GetCurrentReferencesInfo().Version);
			}
		}

		[Fact]
		public void Publication_leaves_out_projects_below_its_level()
		{
			var s = new StorageManager(NewDir());
			NewCompiledProject(s, "rep1");
			// rep2 is Internal and rep1 Public; building at level Public leaves rep2 out of the
			// plugins and gives no install packet for it.
			NewCompiledProject(s, "rep2").PublicationLevel = PublicationLevel.Internal;
			var sec = s.ReportSectionsManager.CreateSection("sec");
			sec.PluginIdentifiers.Add(new PluginIdentifier("rep1"));
			sec.PluginIdentifiers.Add(new PluginIdentifier("rep2"));
			s.ReportProjectsManager.GetReportProjectInfo("rep1").PublicationLevel = PublicationLevel.Public;
			var pm = new PublicationsManager(NewDir());
			pm.BuildCompiledPluginsPublication("", s.ReportSectionsManager, s.ReportProjectsManager, PublicationLevel.Public);
			Assert.Equal(new[] { "rep1" }, new SinglePublication(Extract(pm.GetCurrentPublicationContent())).GetPlugins().Select(x => x.Id));
			Assert.Null(pm.GetCurrentPublicationPluginInstallPacket("rep2"));
		}

		[Fact]
		public void Publications_manager_without_publication_or_plugin_gives_no_description_and_refuses_to_copy()
		{
			var s = new StorageManager(NewDir());
			var pm = new PublicationsManager(NewDir());
			// With nothing built yet there is no description and the content cannot be copied;
			// after an empty build, an unknown plugin id still throws.
			Assert.Null(pm.GetPublicationDescription());
			Assert.Throws<Exception>(() => pm.GetPublicationContent(new MemoryStream()));
			pm.BuildCompiledPluginsPublication("", s.ReportSectionsManager, s.ReportProjectsManager);
			Assert.Throws<Exception>(() => pm.GetPublicatedPluginInstallPacket("нет", new MemoryStream()));
		}

		[Fact]
		public void Property_grid_wrappers_show_their_objects()
		{
			var s = new StorageManager(NewDir());
			var p = NewCompiledProject(s, "rep");
			var wc = s.WorkControlsManager.InstallWorkControl(typeof(RdTestWorkControl));
			var dd = s.DataDesignersManager.InstallElement(typeof(RdTestDataDesigner));
			var sec = s.ReportSectionsManager.CreateSection("sec");
			sec.Text = "Раздел";
			var node = new NodeItem("Документ", "Узел");
			var item = new ReportItemExtendedInfo { NodeId = "n1", HasErrors = true };
			var build = ReportProjectInfoUiWrapper.GetWrapper(p).BuildInfo;
			// The build info's converter shows version and short date joined by " - ", and reports
			// properties so the grid can expand it.
			Assert.Equal(p.LastBuildInfo.BuildVersion + " - " + p.LastBuildInfo.BuildDate.ToShortDateString(),
				System.ComponentModel.TypeDescriptor.GetConverter(build).ConvertToString(build));
			Assert.True(System.ComponentModel.TypeDescriptor.GetConverter(build).GetPropertiesSupported());
			using (var grid = new PropertyGrid())
			{
				// The grid holds the wrapper itself, which passes the short description through.
				grid.SelectedObject = ReportProjectInfoUiWrapper.GetWrapper(p);
				Assert.Equal("Отчет rep", ((ReportProjectInfoUiWrapper)grid.SelectedObject).ShortDescription);
			}
			Assert.Equal("Раздел", SectionInfoUiWrapper.GetWrapper(sec).Text);
			// The node wrapper takes its error flag from the extended item and its description
			// from the node.
			Assert.True(NodeItemUiWrapper.GetWrapper(node, item).HasError);
			Assert.Equal("Узел", NodeItemUiWrapper.GetWrapper(node, item).Description);
			Assert.Equal("Тестовая таблица", WorkControlInfoUiWrapper.GetWrapper(wc).HeaderText);
			Assert.Equal(typeof(RdTestDataDesigner).FullName, DataDesignerUiWrapper.GetWrapper(dd).ClassName);
			// A null object gives a null wrapper.
			Assert.Null(WorkControlInfoUiWrapper.GetWrapper(null));
		}

		[Fact]
		public void GlobalVarsConstantsWrapper_keeps_constants_and_prefixed_names_over_report_variables()
		{
			var file = Path.Combine(NewDir(), "r.zip");
			using (var cm = new ReportContentManager(file))
			{
				// Wrapper over the report's global variables with one constant and one name
				// prefix.
				var w = new GlobalVarsConstantsWrapper(cm.GlobalVars, new Dictionary<string, string> { { "Версия", "1" } }, new[] { "Сис." });
				w["Версия"] = "2";
				w["Сис.Имя"] = "x";
				w["Имя"] = "Отчет";
				// A write to the constant is ignored, and a prefixed name reads empty after being
				// set. Other names go straight through to GlobalVars, where Версия also reads 1.
				Assert.Equal("1", w["Версия"]);
				Assert.Equal("", w["Сис.Имя"]);
				Assert.Equal("Отчет", cm.GlobalVars["Имя"]);
				Assert.Equal("1", cm.GlobalVars["Версия"]);
			}
		}
	}
}
