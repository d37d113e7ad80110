/*
 * Integration tests against SQL Server through a shared fixture. Each test builds report projects,
 * sections or reference data in temporary folders through StorageManager, publishes them with the
 * DB publication managers and reads them back to compare with the file-based source. The
 * constructor runs the publication schema script and then empties the publication tables and the
 * current-id row, so the row counts each test sees come only from that test. Further tests cover
 * managers that work through a caller-owned connection via ICommandTranslator, and chunked upload
 * and reload of large binary data.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using DBStoreInterfaces;
using ProjectFramework.DBTools;
using ProjectFramework.References;
using ProjectFramework.Sections;
using ReportContentManaging.Tools;
using ReportPluginInstall.BuildInfo;
using ReportsDesign.Storage;
using ReportsDesign.Storage.DBPublication;
using ReportsDesign.Storage.Publications;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The xUnit collection runs these tests one at a time, sharing one fixture instance.
	/// </summary>
	[Collection("SqlServer")]
	public class ReportsDesignDBTests
	{
		readonly SqlServerFixture _db;
		public ReportsDesignDBTests(SqlServerFixture db)
		{
			// The schema script runs first, so the tables exist before the clean-up statements.
			_db = db; db.RunSql("ReportsDesign/sql/Publications.sql");
			Sql("delete from tbPluginsPublications; delete from tbPluginsInstallPackets; delete from tbReferencesPublications; update tbCurrentPublicationIds set flPluginsPublicationId = NULL, flReferencesPublicationId = NULL");
		}

		static string Dir() { var d = Path.Combine(Path.GetTempPath(), "rdb-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); return d; }
		/// <summary>
		/// Collects whatever a writer callback writes into a byte array for comparison.
		/// </summary>
		static byte[] Bytes(Action<Stream> write) { var m = new MemoryStream(); write(m); return m.ToArray(); }
		/// <summary>
		/// Opens a new connection per call and returns the first column of the first row.
		/// </summary>
		object Sql(string text)
		{
			using (var c = new SqlConnection(_db.ConnectionString)) { c.Open(); return new SqlCommand(text, c).ExecuteScalar(); }
		}

		[Fact]
		public void Plugins_publication_is_publicated_to_database_and_read_back()
		{
			var s = new StorageManager(Dir());
			var sec = s.ReportSectionsManager.CreateSection("sec");
			foreach (var id in new[] { "rep1", "rep2" })
			{
				s.ReportProjectsManager.CreateReportProject(id);
				// Each project is compiled so that an install packet exists to publish.
				s.ReportProjectsManager.CompileProject(id, new ReportBuildInfo());
				sec.PluginIdentifiers.Add(new PluginIdentifier(id));
			}
			var pm = new PublicationsManager(Dir());
			var db = new PluginsDBPublicationManager(_db.ConnectionString);
			// Nothing has been built yet: publishing throws, the id is null and the description
			// lookup throws.
			Assert.Throws<Exception>(() => db.Publicate(pm));
			Assert.Null(db.GetPublicationId());
			Assert.Throws<Exception>(() => db.GetPublicationDescription());
			pm.BuildCompiledPluginsPublication("первая", s.ReportSectionsManager, s.ReportProjectsManager);
			db.Publicate(pm);
			pm.BuildCompiledPluginsPublication("вторая", s.ReportSectionsManager, s.ReportProjectsManager);
			db.Publicate(pm);
			Assert.Equal("2", db.GetPublicationId());
			Assert.Equal("вторая " + new Version(1, 0, 0, 1), db.GetPublicationDescription().Description + " " + db.GetPublicationDescription().Version);
			Assert.Equal(Bytes(pm.GetPublicationContent), Bytes(db.GetPublicationContent));
			Assert.Equal(Bytes(o => pm.GetPublicatedPluginInstallPacket("rep2", o)), Bytes(o => db.GetPublicatedPluginInstallPacket("rep2", o)));
			Assert.Throws<Exception>(() => db.GetPublicatedPluginInstallPacket("нет", new MemoryStream()));
			for (int i = 0; i <= 100; i++) db.GetPublicationDescription(); // more reads than the pool's 100 connections
			// After two publications there is one publication row and one packet row per plugin,
			// so republishing replaces rows instead of adding them.
			Assert.Equal("1,2", Sql("select count(*) from tbPluginsPublications") + "," + Sql("select count(*) from tbPluginsInstallPackets"));
		}

		[Fact]
		public void References_packet_is_publicated_to_database_and_read_back()
		{
			var db = new ReferencesDBPublicationManager(_db.ConnectionString);
			// No references have been published yet, so the info lookup throws.
			Assert.Throws<Exception>(() => db.GetCurrentReferencesInfo());
			var rm = new StorageManager(Dir()).ReferencesManager;
			var packet = Path.Combine(Dir(), "refs.zip");
			foreach (var b in new byte[] { 1, 2 })
			{
				// Each pass stores one byte, compiles, copies out the newest packet and publishes
				// it. The byte written last (2) must be the one read back.
				rm.Project.WriteData(new MemoryStream(new[] { b }));
				rm.CompiledManager.CompileProject();
				using (var src = rm.CompiledManager.GetLastCompiledReferencePacket()) using (var fs = File.Create(packet)) src.CopyTo(fs);
				db.PublicateReference(packet);
			}
			Assert.Equal("2", db.GetPublicationId());
			// Two reference compiles give version 1.0.1.0.
			Assert.Equal(new Version(1, 0, 1, 0), db.GetCurrentReferencesInfo().Version);
			var x = Dir();
			File.WriteAllBytes(Path.Combine(x, "p.zip"), Bytes(db.GetCurrentCompiledReferencesPacket));
			PacketManager.ExtractPacketToFolder(Path.Combine(x, "p.zip"), Path.Combine(x, "p"));
			Assert.Equal(new byte[] { 2 }, Bytes(o => new CompiledReference(Path.Combine(x, "p")).ReadData(st => st.CopyTo(o))));
			Assert.Equal(1, Sql("select count(*) from tbReferencesPublications"));
		}

		/// <summary>
		/// Attaches the caller's open connection to every command, so the managers run on that
		/// connection.
		/// </summary>
		class Translator : ICommandTranslator
		{
			public SqlConnection Connection;
			public SqlCommand TranslateCommand(SqlCommand cmd) { cmd.Connection = Connection; return cmd; }
		}

		[Fact]
		public void Managers_on_a_translator_publicate_and_read_through_its_connection()
		{
			var s = new StorageManager(Dir());
			var pm = new PublicationsManager(Dir());
			pm.BuildCompiledPluginsPublication("через транслятор", s.ReportSectionsManager, s.ReportProjectsManager);
			s.ReferencesManager.CompiledManager.CompileProject();
			var packet = Path.Combine(Dir(), "refs.zip");
			using (var src = s.ReferencesManager.CompiledManager.GetLastCompiledReferencePacket()) using (var fs = File.Create(packet)) src.CopyTo(fs);
			using (var c = new SqlConnection(_db.ConnectionString))
			{
				c.Open();
				var plugins = new PluginsDBPublicationManager(new Translator { Connection = c });
				var refs = new ReferencesDBPublicationManager(new Translator { Connection = c });
				plugins.Publicate(pm);
				refs.PublicateReference(packet);
				Assert.Equal("1 1", plugins.GetPublicationId() + " " + refs.GetPublicationId());
				Assert.Equal("через транслятор", plugins.GetPublicationDescription().Description);
				Assert.Equal(new Version(1, 0, 0, 0), refs.GetCurrentReferencesInfo().Version);
				Assert.Equal(Bytes(pm.GetPublicationContent), Bytes(plugins.GetPublicationContent));
				// The managers leave the translator's connection open after using it.
				Assert.Equal(ConnectionState.Open, c.State);
			}
		}

		[Fact]
		public void Large_data_is_uploaded_in_chunks_and_loaded_back_whole()
		{
			Sql("CREATE TABLE tbLargeData (flFileId int NOT NULL PRIMARY KEY, flData image NULL)");
			// The cast wraps: i = 37 gives 259, stored as 3, giving 20000 bytes of varied content.
			var data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();
			string src = Path.Combine(Dir(), "src"), dst = Path.Combine(Dir(), "dst");
			File.WriteAllBytes(src, data);
			// The connection is passed unopened; the helper deals with opening it.
			var con = new SqlConnection(_db.ConnectionString);
			DBLargeDataStoreHelper.UploadFile("tbLargeData", "flData", "flFileId", 5, src, con);
			DBLargeDataStoreHelper.LoadFile("tbLargeData", "flData", "flFileId", 5, dst, con);
			Assert.Equal(data, File.ReadAllBytes(dst));
			// Re-uploading 3 bytes under the same id replaces the row's data, and none of the old
			// 20000 bytes trail behind.
			File.WriteAllBytes(src, new byte[] { 1, 2, 3 });
			DBLargeDataStoreHelper.UploadFile("tbLargeData", "flData", "flFileId", 5, src, con);
			DBLargeDataStoreHelper.LoadFile("tbLargeData", "flData", "flFileId", 5, dst, con);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(dst));
			// An id with no row throws a plain Exception carrying the not-found message.
			Assert.Equal("Запись не найдена!", Assert.Throws<Exception>(() => DBLargeDataStoreHelper.LoadFile("tbLargeData", "flData", "flFileId", 6, dst, con)).Message);
		}
	}
}
