/*
 * Entry point: it keeps the first argument as the file to open only if that file exists, refreshes
 * the file association, then runs the viewer.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace NotifyViewer
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			string fileToOpen = string.Empty;
			if (args.Length > 0)
			{
				// If checking the path throws, the error is traced and fileToOpen stays empty.
				try
				{
					if (File.Exists(args[0]))
						fileToOpen = args[0];
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Не удалось проверить путь к файлу : " + args[0]);
				}
			}
			FilesAssociationManager.TryAssociateFilesIfNeed();
			Application.Run(new FrmNotifyViewer(fileToOpen));
		}
	}
}
