/*
 * Drives DataBaseUpdateWorker through UpdateManager.Updater.UpdateManager against the shared SQL
 * Server fixture, which sets up the update schema once. Each test inserts its own rows into
 * tbUpdate and tbUpdateFiles through the Sql helper, whose parameters are named @p0, @p1 and so
 * on. It then runs Prepare, DoUpdate and CommitUpdates and checks which files landed in a work
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using UpdateManager.Communication.IO.Tools;
using UpdateManager.Updater.Enums;
using UpdateManager.Updater.Exceptions;
using UpdateManager.Updater.UpdateWorkers;
using Xunit;

namespace Tests
{
	// UpdateManager's DataBaseUpdateWorker against the SQL Server stand-in, driven by UpdateManager as FrmUpdater drives a worker.
	[Collection("SqlServer")]
	public class UpdateManagerDBTests : IDisposable
	{
		readonly SqlServerFixture _db;
		readonly string _dir = Path.Combine(Path.GetTempPath(), "umdb_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Static, so ids keep growing across test instances sharing one database: with _id at 10,
		/// App gives update 11 and the next AddFile gives file 120.
		/// </summary>
		static int _id = 10;
		public UpdateManagerDBTests(SqlServerFixture db) { _db = db; db.RunSql("UpdateManager/sql/UpdateScheme.sql"); Directory.CreateDirectory(_dir); }
		public void Dispose() { Directory.Delete(_dir, true); }

		void Sql(string text, params object[] values)
		{
			using (var c = new SqlConnection(_db.ConnectionString))
			{
				c.Open();
				var cmd = new SqlCommand(text, c);
				// A null value becomes DBNull, so the column is stored as NULL.
				for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
				cmd.ExecuteNonQuery();
			}
		}
		int App(string app, string version) { int id = ++_id; Sql("INSERT INTO tbUpdate (flID, flApplication, flVersion) VALUES (@p0, @p1, @p2)", id, app, version); return id; }
		void AddFile(int update, string name, string path, long hash, object data) { Sql("INSERT INTO tbUpdateFiles (flID, flUpdateID, flFileName, flPath, flHash, flFile) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", ++_id * 10, update, name, path, hash, data); }
		DataBaseUpdateWorker Worker(string app) { return new DataBaseUpdateWorker { Connection = new SqlConnection(_db.ConnectionString), ApplicationName = app, CurrentVersion = "1.0.0.0" }; }
		/// <summary>
		/// CRC32 of the file plus one; the same.txt row stores this value, and the worker then
		/// skips that file.
		/// </summary>
		static long Hash(string file) { var crc = new CRCTool(); crc.Init(CRCTool.CRCCode.CRC32); return (long)crc.GetFastCRCTableCheckSum(file) + 1; }

		[Fact]
		public void NewerVersionFilesAreDownloadedFromTheDatabaseSkippingUnchanged()
		{
			// _id in the name keeps each application unique in the shared database.
			string app = "Host" + _id, same = Path.Combine(_dir, "same.txt");
			File.WriteAllText(same, "same");
			int u = App(app, "2.0.0.0 ");
			// A null path puts a file at the work folder root; "sub" puts it in a subfolder.
			AddFile(u, "a.dll", null, 1, new byte[] { 1, 2, 3 });
			AddFile(u, "b.txt", "sub", 2, new byte[] { 4 });
			AddFile(u, "same.txt", "", Hash(same), new byte[] { 5 });
			// A row for another application, which must not be downloaded.
			AddFile(App("Other" + _id, "9.0.0.0"), "x.txt", null, 3, new byte[] { 6 });
			var w = Worker(app);
			Assert.True(w.IsUpdateExist());
			string work = Path.Combine(_dir, "Updates_1.upd");
			var manager = new UpdateManager.Updater.UpdateManager { WorkFolder = _dir, CopyUpdateFolder = work, Worker = w };
			var copied = new List<string>();
			manager.UpdateActionChanged += (s, e) => { if (e.Type == ActionType.FileCopy) copied.Add(Path.GetFileName(e.ActionData)); };
			Assert.False(manager.Prepare().IsConflictExists);
			manager.DoUpdate();
			manager.CommitUpdates();
			// same.txt is skipped because its stored hash matches the local file.
			Assert.Equal(new[] { "a.dll", "b.txt" }, copied);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(work, "a.dll")));
			Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(work, "sub", "b.txt")));
			Assert.False(File.Exists(Path.Combine(work, "same.txt")));
			w.CurrentVersion = "2.0.0.0";
			Assert.False(w.IsUpdateExist());
		}

		[Fact]
		public void UnknownApplicationAndMissingFileAreErrors()
		{
			// An application with no row throws UpdateAbsentException.
			Assert.Throws<UpdateAbsentException>(() => Worker("Nobody").IsUpdateExist());
			string app = "Host" + _id;
			// A NULL file body makes DoUpdate fail with the message asserted below.
			AddFile(App(app, "2.0.0.0"), "gone.dll", null, 1, SqlBinary.Null);
			var manager = new UpdateManager.Updater.UpdateManager { WorkFolder = _dir, Worker = Worker(app) };
			manager.Prepare();
			Assert.Equal("На сервере отсутствует файл для обновления.", Assert.Throws<Exception>(() => manager.DoUpdate()).Message);
		}
	}
}
