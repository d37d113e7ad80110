// Stand-in for ReportsClientHost.exe, the host program UpdateManager updates and restarts (not in this repository):
// a window showing its AssemblyVersion that holds, while open, the "working" mutex UpdateManager waits on.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

static class Program
{
	[STAThread]
	static void Main()
	{
		string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		using (new Mutex(true, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WORKING_ReportsClientHost").Replace("\\", "").Replace(":", "")))
			Application.Run(new Form { Text = "ReportsClientHost " + version, Width = 360, Height = 120, Controls = { new Label { Text = "ЕССО, версия " + version, Dock = DockStyle.Fill } } });
	}
}
