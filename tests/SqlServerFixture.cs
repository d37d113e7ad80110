// Shared xunit fixture: runs the SQL Server stand-in (stubs/SqlServer) under mono on a free 127.0.0.1 port with a temp database.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

namespace Tests
{
	public class SqlServerFixture : IDisposable
	{
		readonly Process _server;
		/// <summary>
		/// Temp database file handed to the server process and deleted in Dispose.
		/// </summary>
		readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
		/// <summary>
		/// Repository paths of scripts already run against this fixture.
		/// </summary>
		readonly HashSet<string> _done = new HashSet<string>();
		public readonly string ConnectionString;

		public SqlServerFixture()
		{
			// Binding port 0 makes the OS pick a free loopback port, which is then released for
			// the server process.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer.exe");
			_server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + _db + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			// Blocks until the server writes its first line; null means the output closed before
			// that, so startup failed.
			if (_server.StandardOutput.ReadLine() == null) throw new Exception("SQL Server stand-in did not start: " + exe);
			ConnectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=reports;User ID=sa;Password=x";
		}

		// Runs a .sql file (path from the repository root, e.g. "ReportContentManaging/sql/ReportData.sql") once per fixture.
		public void RunSql(string repoPath)
		{
			// Add returns false for a path already run, so each script runs once per fixture.
			if (!_done.Add(repoPath)) return;
			using (var c = new SqlConnection(ConnectionString))
			{
				c.Open();
				// Here gives the compile-time path of this source file; two GetDirectoryName steps
				// climb from it to the repository root.
				new SqlCommand(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Here())), repoPath)), c).ExecuteNonQuery();
			}
		}

		static string Here([CallerFilePath] string file = "") { return file; }

		public void Dispose()
		{
			// The process is ended and awaited before the database file is deleted.
			_server.Kill();
			_server.WaitForExit();
			File.Delete(_db);
		}
	}

	/// <summary>
	/// Every class marked [Collection("SqlServer")] shares one fixture instance.
	/// </summary>
	[CollectionDefinition("SqlServer")]
	public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }
}
