/*
 * Runs as a setup custom action: after the base install, it reads TARGETDIR, grants the built-in
 * Users group modify rights on that folder tree, links four report file extensions to
 * ReportsClientHost.exe and one notification extension to NotifyViewer.exe, and then unpacks
 * PluginsStorage.zip when it is present. The steps run in that fixed order. A missing parameter, a
 * missing executable or a failed association throws and skips every later step, while the changes
 * already made stay in place.
 */
using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using BrendanGrant.Helpers.FileAssociation;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using ICSharpCode.SharpZipLib.Zip;
using Common = ReportsClientHost.Common;

namespace InstallActions
{
	/// <summary>
	/// Marks the class so that the installer tooling creates it and calls Install.
	/// </summary>
	[RunInstaller(true)]
	public class ESSOInstallHelper : Installer
	{
		private const string TargetDirParamName = "TARGETDIR";
		private const string ReportClientHostEXE = "ReportsClientHost.exe";
		private const string NotifyViewerEXE = "NotifyViewer.exe";
		private const string PluginsStorage = "PluginsStorage";
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		public ESSOInstallHelper()
		{
			InitializeComponent();
		}


		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver);

			// TARGETDIR has to be passed in as a custom action parameter, and it is checked before
			// any rights or registry entries are changed.
			if (!Context.Parameters.ContainsKey(TargetDirParamName))
				throw new Exception(String.Format("InstallActions.Install: Не задан параметр {0}", TargetDirParamName));
			string installDirPath = Context.Parameters[TargetDirParamName];

			// Rights are set first, so they stay granted even if a later association step throws.
			DirectoryAccessGranter.GrandDirectoryAllUsersAccess(installDirPath);

			// открываем права доступа к нужным каталогам

			// регистрируем файлы отчетов ЕССО в системе

			string reportClientExePath = Path.Combine(installDirPath, ReportClientHostEXE);

			// The path is checked first because each association stores it as both the open
			// command and the icon source.
			if (!File.Exists(reportClientExePath))
				throw new Exception(String.Format("InstallActions.Install: Файл не найден: {0}", reportClientExePath));

			try
			{
				// AssociateFile deletes any existing extension and ProgID entries before it
				// creates them, so a reinstall rewrites them from scratch.
				FileAssociater.AssociateFile(reportClientExePath,
					Common.Constants.ReportFileExtension, Common.Constants.ReportProgId,
					Common.Constants.ReportProgDescription, Common.Constants.ReportProgIconIndex);

				FileAssociater.AssociateFile(reportClientExePath,
					Common.Constants.CompiledReportFileExtension, Common.Constants.CompiledReportProgId,
					Common.Constants.CompiledReportProgDescription, Common.Constants.CompiledReportProgIconIndex);

				FileAssociater.AssociateFile(reportClientExePath,
					Common.Constants.PublicationFileExtension, Common.Constants.PublicationFileProgId,
					Common.Constants.PublicationFileDescription, Common.Constants.PublicationFileProgIconIndex);

				FileAssociater.AssociateFile(reportClientExePath,
					Common.Constants.ReportLinkFileExtension, Common.Constants.ReportLinkProgId,
					Common.Constants.ReportLinkProgDescription, Common.Constants.ReportLinkProgIconIndex);
			}
			catch (Exception ex)
			{
				// Keeps the original exception as the inner one and copies its message into the
				// new text.
				throw new Exception(String.Format("InstallActions.Install: Не удалось ассоциировать файлы с приложением: {0}", ex.Message), ex);
			}


			string notifyViewerExePath = Path.Combine(installDirPath, NotifyViewerEXE);


			if (!File.Exists(notifyViewerExePath))
				throw new Exception(String.Format("InstallActions.Install: Файл не найден: {0}", notifyViewerExePath));

			try
			{
				FileAssociater.AssociateFile(notifyViewerExePath,
					Common.Constants.NotifyFileExtension, Common.Constants.NotifyProgId,
					Common.Constants.NotifyProgDescription, Common.Constants.NotifyProgIconIndex);
			}
			catch (Exception ex)
			{
				throw new Exception(String.Format("InstallActions.Install: Не удалось ассоциировать файлы с приложением: {0}", ex.Message), ex);
			}

			string pluginsStorageZipPath = Path.Combine(installDirPath, "PluginsStorage.zip");
			string pluginsStorageUnzipPath = Path.Combine(installDirPath, PluginsStorage);

			// The archive is optional: when it is absent, extraction is skipped without an error.
			if (File.Exists(pluginsStorageZipPath))
			{
				new FastZip().ExtractZip(pluginsStorageZipPath, pluginsStorageUnzipPath, null);
			}
		}
	}
}
