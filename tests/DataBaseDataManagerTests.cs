/*
 * Runs DataBaseDataManager and its relatives against a SQL Server database shared through the
 * "SqlServer" collection. Each test takes a new report id from a static counter, so rows of
 * different tests never share a flReportId. Most checks read back through a fresh manager, which
 * proves values were stored rather than held in memory. Raw and Sql query the tables directly, and
 * this is how compression and the removal of child rows are checked.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using DBStoreInterfaces;
using ReportContentManaging.Report;
using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Report.ItemsTree;
using Xunit;

namespace Tests
{
	[Collection("SqlServer")]
	public class DataBaseDataManagerTests
	{
		readonly SqlServerFixture _db;
		/// <summary>
		/// xUnit makes one instance per test, so the script runs again before every test.
		/// </summary>
		public DataBaseDataManagerTests(SqlServerFixture db) { _db = db; db.RunSql("ReportContentManaging/sql/ReportData.sql"); }

		/// <summary>
		/// Shared by all tests in the class and incremented before use, so the first report id is
		/// 101.
		/// </summary>
		static int _report = 100;
		DataBaseDataManager New(int report) { return new DataBaseDataManager(_db.ConnectionString, "tbReportStreams", report); }
		static Stream Str(string s) { return new MemoryStream(Encoding.UTF8.GetBytes(s)); }
		/// <summary>
		/// GetStreamData hands the stream to a callback. The text is captured into r there, so the
		/// stream is only used inside the call.
		/// </summary>
		static string Read(DataManagerBase m, string id) { string r = null; m.GetStreamData(id, s => r = new StreamReader(s).ReadToEnd()); return r; }
		static string Tmp() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rep"); }
		object Sql(string text, int report)
		{
			using (var c = new SqlConnection(_db.ConnectionString))
			{
				c.Open();
				var cmd = new SqlCommand(text, c);
				cmd.Parameters.AddWithValue("@r", report);
				return cmd.ExecuteScalar();
			}
		}
		/// <summary>
		/// Returns the stored bytes exactly as written, with no decompression. The stream id is
		/// pasted into the query text, so only the tests' own fixed ids pass through here.
		/// </summary>
		byte[] Raw(int report, string id) { return (byte[])Sql("select flStreamData from tbReportStreams where flReportId=@r and flStreamId='" + id + "'", report); }

		[Fact]
		public void Streams_allocate_set_get_remove_with_and_without_compression()
		{
			int r = ++_report;
			var m = New(r);
			m.AllocateStreamData("a", "xml");
			// A freshly allocated stream reads back as empty text, not as an error.
			Assert.Equal("", Read(m, "a"));
			m.SetStreamData("a", Str("plain"));
			// With compression off, the stored bytes are the UTF-8 text itself.
			Assert.Equal("plain", Encoding.UTF8.GetString(Raw(r, "a")));
			m.EnableCompression = true;
			m.SetStreamData("a", Str("zipped"));
			Assert.DoesNotContain("zipped", Encoding.UTF8.GetString(Raw(r, "a")));
			// A new manager, whose flag was never set, still reads the compressed value, so
			// reading does not depend on EnableCompression.
			Assert.Equal("zipped", Read(New(r), "a"));
			m.RemoveStreamData("a");
			Assert.False(New(r).StreamDataAllocated("a"));
		}

		[Fact]
		public void Stream_errors_unallocated_duplicate_and_readonly()
		{
			int r = ++_report;
			var m = New(r);
			m.AllocateStreamData("a");
			// A duplicate allocation throws, and so does any operation on the unallocated id b.
			// The fourth constructor argument true gives a manager that refuses writes and new
			// children but still reads the stream.
			Assert.Throws<Exception>(() => m.AllocateStreamData("a"));
			Assert.Throws<Exception>(() => m.GetStreamData("b", s => { }));
			Assert.Throws<Exception>(() => m.SetStreamData("b", Str("x")));
			Assert.Throws<Exception>(() => m.RemoveStreamData("b"));
			var ro = new DataBaseDataManager(_db.ConnectionString, "tbReportStreams", r, true);
			Assert.Throws<Exception>(() => ro.SetStreamData("a", Str("x")));
			Assert.Throws<Exception>(() => ro.AddChildDataManager("c"));
			Assert.Equal("", Read(ro, "a"));
		}

		[Fact]
		public void Child_managers_keep_own_streams_and_are_removed_whole()
		{
			int r = ++_report;
			var m = New(r);
			var c = m.AddChildDataManager("c");
			c.AllocateStreamData("x");
			c.SetStreamData("x", Str("child"));
			var g = c.AddChildDataManager("g");
			g.AllocateStreamData("y");
			Assert.Throws<Exception>(() => m.AddChildDataManager("c"));
			// The child's streams are not visible through the parent, and another report id (r +
			// 1000) does not see the child at all.
			Assert.False(m.StreamDataAllocated("x"));
			Assert.False(New(r + 1000).ChildDataManagerPresent("c"));
			var again = New(r);
			// Reopened from the database, the whole tree comes back: child c with its data and
			// grandchild g with its allocated stream.
			Assert.Equal("child", Read(again.GetChildDataManager("c"), "x"));
			Assert.True(again.GetChildDataManager("c").GetChildDataManager("g").StreamDataAllocated("y"));
			again.RemoveChildDataManager("c");
			Assert.False(New(r).ChildDataManagerPresent("c"));
			Assert.Throws<Exception>(() => again.GetChildDataManager("c"));
			// Removing c also deleted g and every stream, leaving no rows for this report in
			// either table.
			Assert.Equal(0, Sql("select count(*) from tbReportStreams where flReportId=@r", r));
			Assert.Equal(0, Sql("select count(*) from tbChildDataManagers where flReportId=@r", r));
		}

		[Fact]
		public void Child_manager_uses_parent_field_names()
		{
			int r = ++_report;
			// The table is created through the same helper, which binds @r even though this
			// statement does not use it.
			Sql("create table tbOtherStreams (flReportId int NOT NULL, flMgr int NOT NULL, flKey nvarchar(255) NOT NULL, flData varbinary(max) NOT NULL)", r);
			// The child created below takes these field names from its parent. With the default
			// names its queries would refer to columns this table lacks.
			var m = new DataBaseDataManager(_db.ConnectionString, "tbOtherStreams", r) { StreamIdFieldName = "flKey", StreamDataFieldName = "flData", DataManagerIdFieldName = "flMgr" };
			var c = m.AddChildDataManager("c");
			c.AllocateStreamData("x");
			c.SetStreamData("x", Str("child"));
			Assert.Equal("child", Read(c, "x"));
		}

		[Fact]
		public void RecompressAllStreams_compresses_root_and_child_streams()
		{
			int r = ++_report;
			var m = New(r);
			m.AllocateStreamData("a");
			m.SetStreamData("a", Str("root text"));
			var c = m.AddChildDataManager("c");
			c.AllocateStreamData("x");
			c.SetStreamData("x", Str("child text"));
			var z = New(r);
			z.EnableCompression = true;
			// One call on the root manager recompresses the child's streams as well. Both stored
			// values lose their plain text yet read back unchanged.
			z.RecompressAllStreams();
			Assert.DoesNotContain("root", Encoding.UTF8.GetString(Raw(r, "a")));
			Assert.DoesNotContain("child", Encoding.UTF8.GetString(Raw(r, "x")));
			Assert.Equal("child text", Read(New(r).GetChildDataManager("c"), "x"));
			Assert.Equal("root text", Read(New(r), "a"));
		}

		[Fact]
		public void ExportTo_zip_store_and_back()
		{
			int r = ++_report, back = ++_report;
			string file = Tmp();
			var m = New(r);
			m.AllocateStreamData("a");
			m.SetStreamData("a", Str("root"));
			var c = m.AddChildDataManager("c");
			c.AllocateStreamData("x");
			c.SetStreamData("x", Str("child"));
			// Each zip manager is disposed before the file is opened again.
			using (var zip = new IonicZipDataManager(file))
				m.ExportTo(zip);
			using (var zip = new IonicZipDataManager(file, true))
			{
				Assert.Equal("child", Read(zip.GetChildDataManager("c"), "x"));
				// Exporting from the zip into a second, empty report id copies the child manager
				// as well as the root stream.
				zip.ExportTo(New(back));
			}
			Assert.Equal("root", Read(New(back), "a"));
			Assert.Equal("child", Read(New(back).GetChildDataManager("c"), "x"));
		}

		[Fact]
		public void ReportContentManager_saves_and_reopens_in_database()
		{
			// Nothing calls a save method here, so disposing the first ReportContentManager is
			// what stores the system info, variables and node tree that the second one reads.
			int r = ++_report;
			using (var rcm = new ReportContentManager(New(r)))
			{
				rcm.ReportSystemInfo.PluginId = "plg";
				rcm.GlobalVars["v"] = "1";
				var n = new NodeItem("T", "Узел");
				rcm.NodeTree.Nodes.Add(n);
				n.AllocateStream("d");
				n.SetStreamData("d", Str("данные"));
			}
			using (var rcm = new ReportContentManager(New(r)))
			{
				Assert.Equal("plg", rcm.ReportSystemInfo.PluginId);
				Assert.Equal("1", rcm.GlobalVars["v"]);
				string d = null;
				rcm.NodeTree.Nodes[0].GetStreamData("d", s => d = new StreamReader(s).ReadToEnd());
				Assert.Equal("Узел данные", rcm.NodeTree.Nodes[0].Description + " " + d);
			}
		}

		/// <summary>
		/// Attaches the test's open connection to each command the translated manager issues, so
		/// the manager runs queries without a connection string of its own.
		/// </summary>
		class Translator : ICommandTranslator
		{
			public SqlConnection Connection;
			public SqlCommand TranslateCommand(SqlCommand cmd) { cmd.Connection = Connection; return cmd; }
		}

		[Fact]
		public void TranslableDataBaseDataManager_reads_report_through_translator()
		{
			int r = ++_report;
			var m = New(r);
			m.EnableCompression = true;
			m.AllocateStreamData("a");
			m.SetStreamData("a", Str("через транслятор"));
			using (var c = new SqlConnection(_db.ConnectionString))
			{
				c.Open();
				// The manager gets only the translator, table and report id. It reads the stream
				// that m compressed, but SetStreamData fails even for the allocated stream a.
				var t = new TranslableDataBaseDataManager(new Translator { Connection = c }, "tbReportStreams", r);
				Assert.Equal("через транслятор", Read(t, "a"));
				Assert.False(t.StreamDataAllocated("b"));
				Assert.Throws<Exception>(() => t.GetStreamData("b", s => { }));
				Assert.Throws<Exception>(() => t.SetStreamData("a", Str("x")));
				string file = Tmp();
				using (var zip = new IonicZipDataManager(file))
					t.ExportTo(zip);
				using (var zip = new IonicZipDataManager(file, true))
					Assert.Equal("через транслятор", Read(zip, "a"));
			}
		}
	}
}
