/*
 * Tests for the client plug-in cache, fed with files built once by a lazily created server side.
 * Plug-in "rep" is compiled and published twice, and a "host" plug-in that needs host 2.0 is
 * compiled and copied out as a raw packet; every resulting zip is saved to its own temp folder.
 * Each test then installs these files into a fresh folder through PacketsManager,
 * PublicationManager, PluginsStorageManager or ReferencesPacketsManager. It checks the events
 * raised and the version rules, and checks that a second manager opened on the same folder reads
 * the same state back from disk. Some tests touch process-wide state: debug load paths, a file
 * beside the program and the default storage instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LANLALOR.CodeAPI.References;
using ModulesCaching.Debugging;
using ModulesCaching.Exceptions;
using ModulesCaching.PluginsCache;
using PluginSdk.Persistance;
using ProjectFramework.Sections;
using ReportContentManaging.Report.ItemsTree;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage;
using ReportsDesign.Storage.Publications;
using ReportsDesign.Storage.ReportProject;
using Xunit;

namespace Tests
{
	// ModulesCaching: the client plug-in cache, fed with packets and publications made by ReportsDesign.
	public class ModulesCachingTests
	{
		/// <summary>
		/// Makes a new folder under the temp path named with a GUID in "N" form, so no two calls or
		/// tests share a folder; the folders are left in place afterwards.
		/// </summary>
		static string NewDir()
		{
			var d = Path.Combine(Path.GetTempPath(), "mc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(d);
			return d;
		}

		/// <summary>
		/// Copies the stream into a file of the given name inside a fresh folder and returns its
		/// path. Because each file gets its own folder, both builds can be saved under the same
		/// name "rep.zip". The source stream is disposed by the using.
		/// </summary>
		static string Save(Stream s, string name)
		{
			var f = Path.Combine(NewDir(), name);
			using (s) using (var fs = File.Create(f)) s.CopyTo(fs);
			return f;
		}

		// The server side: plug-in "rep" (with the test work control) compiled twice, a publication after each build.
		class Server
		{
			/// <summary>
			/// Full paths of the saved zips; Old* come from the first build pass, New* from the
			/// second.
			/// </summary>
			public string OldPacket, NewPacket, OldPublication, NewPublication, HostPacket;
		}

		/// <summary>
		/// Lazy runs the whole server build once, on the first Value access from any test, and
		/// shares the files with every later test; the default Lazy mode also keeps concurrent
		/// first accesses from building twice.
		/// </summary>
		static readonly Lazy<Server> Published = new Lazy<Server>(() =>
		{
			var r = new Server();
			var s = new StorageManager(NewDir());
			// The work control is installed before the project refers to its Id in the extended
			// info and the node tree.
			s.WorkControlsManager.InstallWorkControl(typeof(RdTestWorkControl));
			var p = s.ReportProjectsManager.CreateReportProject("rep");
			p.ShortDescription = "Отчет rep";
			p.Icon = new Bitmap(24, 24);
			p.ExtendedItems.Add(new ReportItemExtendedInfo { NodeId = "n1", TypeId = RdTestWorkControl.Id });
			// The node added here is what the installed plug-in's template later shows as "Таблица
			// rep".
			using (var cm = s.ReportProjectsManager.GetReportContentManager("rep"))
				cm.NodeTree.Nodes.Add(new NodeItem(RdTestWorkControl.Id, "Таблица rep"));
			// Section "sec" lists the plug-in; the cached publication later reports exactly this
			// one section.
			s.ReportSectionsManager.CreateSection("sec").PluginIdentifiers.Add(new PluginIdentifier("rep"));
			var pub = new PublicationsManager(NewDir());
			foreach (var last in new[] { false, true })
			{
				s.ReportProjectsManager.CompileProject("rep", new ReportBuildInfo { BuildDescription = "сборка" });
				pub.BuildCompiledPluginsPublication("выкладка", s.ReportSectionsManager, s.ReportProjectsManager);
				var packet = Save(pub.GetCurrentPublicationPluginInstallPacket("rep"), "rep.zip");
				var content = Save(pub.GetCurrentPublicationContent(), "publication.zip");
				if (last) { r.NewPacket = packet; r.NewPublication = content; }
				else { r.OldPacket = packet; r.OldPublication = content; }
			}
			// "host" asks for host version 2.0. It is not published; its compiled file is used
			// directly as a packet, so a manager with HostVersion 1.5 must refuse it.
			s.ReportProjectsManager.CreateReportProject("host").RequiredHostVersion = new Version(2, 0);
			s.ReportProjectsManager.CompileProject("host", new ReportBuildInfo { BuildDescription = "" });
			r.HostPacket = Path.Combine(NewDir(), "host.zip");
			s.ReportProjectsManager.CopyCompiledReportFileTo(r.HostPacket, "host");
			return r;
		});

		/// <summary>
		/// Opening a folder creates three subfolders, and an empty store has no plug-ins,
		/// publication or references. A second manager on the same folder must read the plug-in
		/// installed by the first. The default instance is one shared object rooted beside the
		/// program.
		/// </summary>
		[Fact]
		public void PluginsStorageManager_opens_a_given_folder_and_the_default_one()
		{
			var dir = NewDir();
			var sm = new PluginsStorageManager(dir);
			foreach (var d in new[] { "Publication", "InstalledPackets", "References" })
				Assert.True(Directory.Exists(Path.Combine(dir, d)), d);
			Assert.Empty(sm.InstalledPackets.GetInstalledPlugins());
			Assert.Null(sm.Publication.CachedPublication);
			Assert.Null(sm.References.References);
			sm.InstalledPackets.InstallPacket(Published.Value.NewPacket);
			Assert.Equal("Отчет rep", new PluginsStorageManager(dir).InstalledPackets.GetInstalledPlugin("rep").Text);

			Assert.Same(PluginsStorageManager.GetDefaultInstance(), PluginsStorageManager.GetDefaultInstance());
			Assert.True(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PluginsStorage", "InstalledPackets")));
		}

		[Fact]
		public void PacketsManager_installs_replaces_with_newer_lists_gets_and_uninstalls_with_events()
		{
			var dir = NewDir();
			var pm = new PacketsManager(dir);
			var events = new List<string>();
			pm.PluginInstalled += (s, e) => events.Add("+" + e.Plugin.BuildInfo.BuildVersion);
			pm.PluginUninstalling += (s, e) => events.Add("?" + e.Plugin.BuildInfo.BuildVersion);
			pm.PluginUninstalled += (s, e) => events.Add("-" + e.PluginId);
			pm.InstallPacket(Published.Value.OldPacket);
			pm.InstallPacket(Published.Value.NewPacket);
			Assert.Equal(new[] { "+1.0.1.0", "?1.0.1.0", "-rep", "+1.0.2.0" }, events);
			Assert.Single(Directory.GetDirectories(dir));
			var reopened = new PacketsManager(dir);
			Assert.Equal(new Version(1, 0, 2, 0), reopened.GetInstalledPlugins().Single().BuildInfo.BuildVersion);
			// Listing and lookup by id return the same cached object, not two loads of it.
			Assert.Same(pm.GetInstalledPlugins().Single(), pm.GetInstalledPlugin("rep"));
			pm.UninstallPlugin("rep");
			Assert.Null(pm.GetInstalledPlugin("rep"));
			Assert.Empty(Directory.GetDirectories(dir));
			Assert.Empty(new PacketsManager(dir).GetInstalledPlugins());
		}

		[Fact]
		public void PacketsManager_refuses_an_older_version_an_unsupported_host_and_an_unknown_plugin()
		{
			var dir = NewDir();
			var pm = new PacketsManager(dir) { HostVersion = new Version(1, 5) };
			pm.InstallPacket(Published.Value.NewPacket);
			var e = Assert.Throws<PluginAlreadyInstalledException>(() => pm.InstallPacket(Published.Value.OldPacket));
			Assert.Equal(new Version(1, 0, 2, 0), e.ExistingPlugin.BuildInfo.BuildVersion);
			Assert.Contains("Требуется 2.0, установлена 1.5", Assert.Throws<Exception>(() => pm.InstallPacket(Published.Value.HostPacket)).Message);
			Assert.Throws<Exception>(() => pm.UninstallPlugin("host"));
			Assert.Equal(new Version(1, 0, 2, 0), pm.GetInstalledPlugins().Single().BuildInfo.BuildVersion);
			Assert.Single(Directory.GetDirectories(dir));
		}

		[Fact]
		public void InstalledPlugin_gives_work_controls_template_and_icon()
		{
			var pm = new PacketsManager(NewDir());
			pm.InstallPacket(Published.Value.NewPacket);
			var plugin = pm.GetInstalledPlugin("rep");
			Assert.Equal(RdTestWorkControl.Id, plugin.GetWorkControlsInfo().Single().TypeIdentifier);
			Assert.Null(plugin.GetWorkControlInfoIfPresent("нет"));
			Assert.Null(plugin.GetWorkControl("нет"));
			// Types are compared by full name, so the check does not depend on which loaded copy
			// of the assembly the instance comes from.
			Assert.Equal(typeof(RdTestWorkControl).FullName, plugin.GetWorkControl(RdTestWorkControl.Id).GetType().FullName);
			Assert.Equal(typeof(RdTestWorkControl).FullName, plugin.GetWorkControl(RdTestWorkControl.Id, true).GetType().FullName);
			using (var cm = plugin.GetTemplateContentManager())
				Assert.Equal("Таблица rep", cm.NodeTree.Nodes[0].Description);
			using (var t = plugin.GetPluginTemplate())
				Assert.True(t.Length > 0);
			// The width is 24 because the server set a 24×24 bitmap as the project icon.
			Assert.Equal(24, plugin.Icon.Width);
		}

		[Fact]
		public void Signature_check_refuses_a_module_with_another_key_found_on_a_debug_path()
		{
			var pm = new PacketsManager(NewDir());
			pm.InstallPacket(Published.Value.NewPacket);
			var debugDir = NewDir();
			var other = Path.Combine(debugDir, "Tests.dll");
			// The copy has a strong name but another key, and it is saved under the name of the
			// assembly that holds the work control.
			File.Copy(typeof(Assert).Assembly.Location, other); // a strong-named assembly
			// The registered folder makes GetFilePath resolve "Tests.dll" to the copy, so loading
			// the work control with the flag set meets the foreign signature and throws. The test
			// does not unregister the folder; only the copy is deleted in the finally block.
			FilesDebugLoadPaths.ReigsterDirectory(debugDir);
			try
			{
				Assert.Equal(other, FilesDebugLoadPaths.GetFilePath("Tests.dll"));
				Assert.Contains("подпись модуля не соответсвтует", Assert.Throws<Exception>(() => pm.GetInstalledPlugin("rep").GetWorkControl(RdTestWorkControl.Id, true)).Message);
			}
			finally { File.Delete(other); }
		}

		[Fact]
		public void FilesDebugLoadPaths_reads_FilesSearchPaths_txt_beside_the_program()
		{
			string a = NewDir(), b = NewDir(), list = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FilesSearchPaths.txt");
			File.WriteAllText(Path.Combine(b, "m.dll"), "b");
			// The list has one path per line with an empty line between; "m.dll" exists only in
			// the second folder.
			File.WriteAllText(list, a + "\n\n" + b + "\n");
			// A new AppDomain reads the list on its own, apart from any FilesDebugLoadPaths state
			// already loaded in the test's domain. The result comes back through SetData and
			// GetData, because the callback runs in the other domain.
			var domain = AppDomain.CreateDomain("debug-paths", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("found", FilesDebugLoadPaths.GetFilePath("m.dll") + "|" + FilesDebugLoadPaths.GetFilePath("x.dll")));
				// "x.dll" is found nowhere, and its null path concatenates as an empty string,
				// leaving only the separator after the "m.dll" path.
				Assert.Equal(Path.Combine(b, "m.dll") + "|", domain.GetData("found"));
			}
			finally { AppDomain.Unload(domain); File.Delete(list); }
		}

		[Fact]
		public void PublicationManager_caches_a_newer_publication_and_keeps_it_against_an_older_one()
		{
			var dir = NewDir();
			var m = new PublicationManager(dir);
			int cached = 0;
			m.PublicationCached += (s, e) => cached++;
			Assert.False(m.CachedPublicationIsActual(new Version(1, 0)));
			m.CachePublication(Published.Value.OldPublication);
			Assert.True(m.CachedPublicationIsActual(new Version(1, 0, 0, 0)));
			Assert.False(m.CachedPublicationIsActual(new Version(1, 0, 0, 1)));
			m.CachePublication(Published.Value.NewPublication);
			Assert.True(m.CachedPublicationIsActual(new Version(1, 0, 0, 1)));
			// Caching an older publication over a newer one throws and raises no event, so the
			// count stays at 2. Passing true at the end forces the older one in.
			Assert.Throws<Exception>(() => m.CachePublication(Published.Value.OldPublication));
			Assert.Equal(2, cached);
			Assert.Single(Directory.GetDirectories(dir));
			var reopened = new PublicationManager(dir).CachedPublication;
			Assert.Equal(new Version(1, 0, 0, 1), reopened.PublicationDescription.Version);
			Assert.Equal(new Version(1, 0, 2, 0), reopened.GetPluginInfo("rep").BuildInfo.BuildVersion);
			Assert.Equal(new[] { "sec" }, reopened.GetSections().Select(x => x.Id));
			m.CachePublication(Published.Value.OldPublication, true);
			Assert.Equal(new Version(1, 0, 0, 0), m.CachedPublication.PublicationDescription.Version);
		}

		[Fact]
		public void PublicationManager_keeps_last_update_check_times()
		{
			var dir = NewDir();
			var m = new PublicationManager(dir);
			bool changed = false;
			m.LastUpdateCheckChanged += (s, e) => changed = true;
			Assert.False(m.LastUpdateCheckSetted);
			Assert.False(m.LastTryUpdateCheckSetted);
			// Recording only a try leaves LastUpdateCheckSetted false. A full check raises the
			// event, and a reopened manager shows both times set and the same check time.
			m.RefreshLastTryUpdateCheck();
			Assert.False(m.LastUpdateCheckSetted);
			m.RefreshLastUpdateCheck();
			Assert.True(changed);
			var reopened = new PublicationManager(dir);
			Assert.True(reopened.LastUpdateCheckSetted && reopened.LastTryUpdateCheckSetted);
			Assert.Equal(m.LastUpdateCheck, reopened.LastUpdateCheck);
		}

		[Fact]
		public void ReferencesPacketsManager_installs_a_published_references_packet_and_ReferenceManager_loads_it()
		{
			var s = new StorageManager(NewDir());
			var data = new MemoryStream();
			XmlStorer<References>.SaveTo(Lanlalor.Books(), data);
			data.Position = 0;
			// The position is reset to 0 first, or WriteData would read from the end of the
			// stream.
			s.ReferencesManager.Project.WriteData(data);
			s.ReferencesManager.CompiledManager.CompileProject();
			var refsPub = new ReportsDesign.Storage.References.ReferencesPublicationManager(NewDir());
			refsPub.PublicateReference(Save(s.ReferencesManager.CompiledManager.GetLastCompiledReferencePacket(), "refs.zip"));
			var packet = Save(refsPub.GetCurrentCompiledReferencesPacket(), "refs.zip");

			var dir = NewDir();
			var rm = new ReferencesPacketsManager(dir);
			int installed = 0;
			rm.ReferencesInstalled += (o, e) => installed++;
			Assert.False(rm.ReferencesIsActual(new Version(1, 0)));
			rm.InstallReferences(packet);
			// The same packet installed twice raises the event both times and still leaves one
			// folder. Unlike publications, an equal version is accepted again.
			rm.InstallReferences(packet);
			Assert.Equal(2, installed);
			Assert.Single(Directory.GetDirectories(dir));
			var reopened = new ReferencesPacketsManager(dir);
			Assert.True(reopened.ReferencesIsActual(new Version(1, 0, 0, 0)));
			Assert.False(reopened.ReferencesIsActual(new Version(1, 0, 0, 1)));
			ReferenceManager loaded = null;
			reopened.References.ReadData(st => loaded = new ReferenceManager(st));
			Assert.True(loaded.References.IsLoaded);
			// The cast selects the interface's GetReference, and the (object) cast selects the
			// indexer that takes a key instead of a position.
			Assert.Equal("Закрыт", ((LANLALOR.References.IReferences)loaded.References).GetReference("Status").Items[(object)2].Text);
			Assert.Equal("Казахстан", loaded.References.GetReference("Countries").Items[0].Items[0].Parent.Text);
		}
	}
}
