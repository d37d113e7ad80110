/*
 * Runs the update client against a local update service started on a free port over a folder of
 * update files. Each test instance gets its own service and folder, both removed in Dispose. Host
 * writes an empty assembly with a given version, so the client reads application versions from
 * real exe files. The tests cover a network download into a work folder followed by a local
 * install, and a locked file reaching the conflict handler off the UI thread. They also cover
 * version comparison, FrmStartup reactivation reached through reflection on its private members, a
 * failing connection test and the web uploads list kept in configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using System.Windows.Forms;
using UpdateManager;
using UpdateManager.Updater;
using UpdateManager.Updater.Enums;
using UpdateManager.Updater.Exceptions;
using UpdateManager.Updater.UpdateWorkers;
using WebProxyManager;
using Xunit;

namespace Tests
{
	// UpdateManager against the update-service stand-in (stubs/UpdateService) on a free port.
	public class UpdateManagerTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "umtest_" + Guid.NewGuid().ToString("N"));
		readonly HttpListener _service;
		readonly string _url;

		public UpdateManagerTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "updates"));
			int port = FreePort();
			_service = global::UpdateService.Start(port, Path.Combine(_dir, "updates"));
			_url = "http://127.0.0.1:" + port + "/Service.asmx";
		}

		public void Dispose()
		{
			_service.Close();
			Directory.Delete(_dir, true);
		}

		static int FreePort()
		{
			// Port 0 makes the OS choose a free loopback port; the listener is stopped so the
			// caller can reuse the port.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		// Writes an assembly ReportsClientHost.exe with the given AssemblyVersion into folder.
		static void Host(string folder, string version)
		{
			Directory.CreateDirectory(folder);
			// A dynamic assembly opened for saving, written into folder; it has no code, only the
			// name and version the update client reads.
			var b = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ReportsClientHost") { Version = new Version(version) }, AssemblyBuilderAccess.Save, folder);
			b.DefineDynamicModule("ReportsClientHost", "ReportsClientHost.exe");
			b.Save("ReportsClientHost.exe");
		}

		NetworkUpdateWorker Worker(string app)
		{
			var w = new NetworkUpdateWorker { ApplicationName = "ReportsClientHost", ApplicationExeFile = Path.Combine(app, "ReportsClientHost.exe") };
			// Points the worker's service at this instance's local URL.
			w.UpdateService.Url = _url;
			return w;
		}

		[Fact]
		public void NewerVersionIsDownloadedAndInstalledSkippingUnchangedFiles()
		{
			// The service folder for an application holds version.txt, notes.txt shown as
			// UpdateInfo, and files/ with the new content.
			string app = Path.Combine(_dir, "app"), upd = Path.Combine(_dir, "updates", "ReportsClientHost");
			Host(app, "1.0.0.0");
			Host(Path.Combine(upd, "files"), "2.0.0.0");
			File.WriteAllText(Path.Combine(upd, "version.txt"), "2.0.0.0");
			File.WriteAllText(Path.Combine(upd, "notes.txt"), "что нового");
			File.WriteAllText(Path.Combine(upd, "files", "same.txt"), "same");
			File.WriteAllText(Path.Combine(app, "same.txt"), "same");
			var net = Worker(app);
			Assert.True(net.IsUpdateExist());
			Assert.Equal("что нового", net.UpdateInfo);

			// As FrmUpdater does: download into a work folder, then install from it into the program folder.
			string work = Path.Combine(app, "Updates_1.upd");
			Directory.CreateDirectory(work);
			var manager = new UpdateManager.Updater.UpdateManager { WorkFolder = app, CopyUpdateFolder = work, Worker = net };
			var copied = new List<string>();
			manager.UpdateActionChanged += (s, e) => { if (e.Type == ActionType.FileCopy) copied.Add(Path.GetFileName(e.ActionData)); };
			manager.Prepare();
			manager.DoUpdate();
			// Only the exe is copied: same.txt is identical in both folders.
			Assert.Equal(new[] { "ReportsClientHost.exe" }, copied);

			// Second pass: a LocalUpdateWorker reads the downloaded work folder and the target
			// becomes the program folder; after commit the exe there reports 2.0.0.0.
			manager.Worker = new LocalUpdateWorker { ApplicationName = "ReportsClientHost", ApplicationExeFile = net.ApplicationExeFile, WorkFolder = work };
			manager.CopyUpdateFolder = app;
			manager.Prepare();
			manager.DoUpdate();
			manager.CommitUpdates();
			Assert.Equal("2.0.0.0", net.CurrentVersion);
		}

		[Fact]
		public void BusyFileGoesStraightToTheConflictHandler()
		{
			string app = Path.Combine(_dir, "app"), work = Path.Combine(_dir, "work");
			Directory.CreateDirectory(app);
			Directory.CreateDirectory(work);
			File.WriteAllText(Path.Combine(work, "a.txt"), "new");
			File.WriteAllText(Path.Combine(app, "a.txt"), "old");
			var manager = new UpdateManager.Updater.UpdateManager { WorkFolder = app, Worker = new LocalUpdateWorker { WorkFolder = work } };
			string conflict = null;
			manager.ConflictDetected += (s, e) => { conflict = e.Message; e.DialogResult = DialogResult.Cancel; };
			// FileShare.None keeps a.txt busy, so Prepare meets a conflict; the handler answers
			// Cancel, which surfaces as ActionAbortedException inside the AggregateException from
			// Wait.
			using (new FileStream(Path.Combine(app, "a.txt"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				// Off the UI thread, as FrmUpdater runs it: nothing may wait for a click before the handler answers.
				var prepare = Task.Run(() => manager.Prepare());
				// The timeout keeps the test from hanging if Prepare never returns.
				Assert.IsType<ActionAbortedException>(Assert.Throws<AggregateException>(() => prepare.Wait(10000)).InnerException);
			}
			// The conflict message is the busy file's full path.
			Assert.Equal(Path.Combine(app, "a.txt"), conflict);
		}

		[Fact]
		public void VersionsWithMorePartsCompareAsNewerWhenTheLeadingPartsAreEqual()
		{
			Assert.Equal(1, VersionComparer.Compare("2.0.0.1", "2.0.0"));
			Assert.Equal(-1, VersionComparer.Compare("2.0", "2.0.0.1"));
		}

		[Fact]
		public void ActivationDuringTheRecheckAfterProxyAuthorizationShowsTheWindow()
		{
			// Private members of FrmStartup are reached by reflection: the update-check
			// BackgroundWorker, the network worker, the cancel flag and ActivateProgressForm.
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// Static program state, reset in finally to false and InAction so later tests start
			// from those values.
			ProgramStateParams.IsBackgroundMode = true;
			bool canStart;
			var form = new FrmStartup(out canStart) { ShowInTaskbar = false };
			var checker = (BackgroundWorker)typeof(FrmStartup).GetField("bwUpdateChecker", flags).GetValue(form);
			var service = ((NetworkUpdateWorker)typeof(FrmStartup).GetField("_networkUpdateWorker", flags).GetValue(form)).UpdateService;
			// Accepts connections but never answers, so a check against it stays busy until
			// cancelled.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			try
			{
				// The background start's check fails and the form stays in the tray.
				service.Url = "http://127.0.0.1:" + FreePort() + "/Service.asmx";
				form.Show();
				while (checker.IsBusy) Application.DoEvents();
				// As when that check met a proxy asking for authorization; the recheck then waits on a server that never answers.
				ProgramStateParams.UpdateCheckActionState = UpdateCheckActionState.AuthentificationRequired;
				silent.Start();
				service.Url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/Service.asmx";
				var activate = typeof(FrmStartup).GetMethod("ActivateProgressForm", flags);
				activate.Invoke(form, null);
				activate.Invoke(form, null); // a second launch meanwhile
				// After two activations in a row the form is visible.
				Assert.True(form.Visible);
				// Setting the cancel flag lets the pending check finish; the loop pumps messages
				// until the worker is idle.
				typeof(FrmStartup).GetField("_cancelPending", flags).SetValue(form, true);
				while (checker.IsBusy) Application.DoEvents();
			}
			finally
			{
				silent.Stop();
				form.Dispose();
				ProgramStateParams.IsBackgroundMode = false;
				ProgramStateParams.UpdateCheckActionState = UpdateCheckActionState.InAction;
			}
		}

		[Fact]
		public void UnreachableServiceFailsTheConnectionTest()
		{
			var w = Worker(_dir);
			w.UpdateService.Url = "http://127.0.0.1:" + FreePort() + "/Service.asmx";
			// No listener is on the chosen port, so the connection test throws WebException.
			Assert.Throws<WebException>(() => WebServiceConnectionTester.TestConnection(w.UpdateService, false, null, w));
		}

		[Fact]
		public void WebUploadsListIsKeptInTheConfiguration()
		{
			// The current list is kept and written back in finally, since the configuration
			// outlives the test.
			string old = WebUploadsSaver.GetSerializedList();
			try
			{
				WebUploadsSaver.SetSerializedList("отчет1;отчет2");
				// The stored list is read back both from the configuration section by name and
				// through GetSerializedList.
				var section = (WebUploadsSection)global::WebProxyManager.WebProxyManager.GetConfiguration().Sections[WebUploadsSaver.WebUploadsSectionName];
				Assert.Equal("отчет1;отчет2", section.SerializedList);
				Assert.Equal("отчет1;отчет2", WebUploadsSaver.GetSerializedList());
			}
			finally { WebUploadsSaver.SetSerializedList(old); }
		}
	}
}
