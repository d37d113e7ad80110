/*
 * Loads LANLALOR reference books from SQL Server tables and drives the data set builder against
 * the same database. The first instance runs the reference table script and inserts a small tree
 * of rows; a static flag stops later instances from inserting them again. The tests build books
 * from the shipped XML layout and from a hand-written one, and import a table's schema through the
 * builder's private controls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools;
using LANLALOR.CodeAPI.Initializers.Database.DBReferences;
using LANLALOR.CodeAPI.References;
using Xunit;

namespace Tests
{
	// LANLALOR.CodeAPI against the SQL Server stand-in: reference books loaded from tables, the data set builder importing a table.
	[Collection("SqlServer")]
	public class LanlalorDBTests
	{
		readonly SqlServerFixture _db;
		public LanlalorDBTests(SqlServerFixture db)
		{
			_db = db;
			// xUnit constructs the class once per test, and running the inserts again would add
			// the same rows a second time, so seeding happens once per process.
			if (_seeded) return;
			db.RunSql("LANLALOR.CodeAPI/sql/References.sql");
			// The trailing space here is dropped on load, because the book test expects
			// "Казахстан" back.
			Sql("tbRef_KatoCountries", 1, "Казахстан ", null);
			Sql("tbRef_KatoCountries", 2, "Россия", null);
			Sql("tbRef_KatoObl", 11, "Алматинская", 1);
			Sql("tbRef_KatoObl", 12, "Акмолинская", 1);
			Sql("tbRef_KatoRegions", 111, "Талгарский", 11);
			Sql("tbRef_Oked", 1, "Сельское хозяйство", null);
			Sql("tbRef_Oked", 2, "Растениеводство", 1);
			_seeded = true;
		}
		static bool _seeded;

		void Sql(string table, int id, string ru, object parent)
		{
			using (SqlConnection c = new SqlConnection(_db.ConnectionString))
			{
				c.Open();
				// The flParentID column and @p appear in the statement only when a parent is
				// given. @p is still bound, as DBNull, otherwise, and the statement simply does
				// not refer to it.
				SqlCommand cmd = new SqlCommand("INSERT INTO " + table + " (flID, flRu" + (parent == null ? "" : ", flParentID") + ") VALUES (@id, @ru" + (parent == null ? "" : ", @p") + ")", c);
				cmd.Parameters.AddWithValue("@id", id);
				cmd.Parameters.AddWithValue("@ru", ru);
				cmd.Parameters.AddWithValue("@p", parent ?? DBNull.Value);
				cmd.ExecuteNonQuery();
			}
		}

		[Fact]
		public void ShippedLayoutLoadsNestedBooksFromTables()
		{
			// The layout the initializer ships with is kept in a private static field, which is
			// read here by reflection.
			string layout = (string)typeof(DBReferenceInitializer).GetField("xmlSchema", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			References refs = new References();
			DBReferenceInitializer.Initialize(layout, refs, new SqlConnection(_db.ConnectionString));
			ReferenceItem kz = refs.GetReference("KatoCountries").Search(1);
			Assert.Equal("Казахстан", kz.Text);
			// Provinces 11 and 12 sit under country 1 in insert order. Region 111 sits under 11
			// and is found by searching from the country, and its Parent is the very item
			// Search(11) returns. KFS is in the layout, but its table has no rows, so its book is
			// empty.
			Assert.Equal(new[] { "Алматинская", "Акмолинская" }, kz.Items.Cast<ReferenceItem>().Select(i => i.Text).ToArray());
			Assert.Equal("Талгарский", kz.Search(111).Text);
			Assert.Same(kz.Search(11), kz.Search(111).Parent);
			Assert.Equal("Растениеводство", refs.GetReference("OkedDirections").Search(1).Search(2).Text);
			Assert.Empty(refs.GetReference("KFS").Items.Cast<ReferenceItem>());
		}

		[Fact]
		public void LayoutFilterOrderAndDescriptionApplyAndMissingTableThrows()
		{
			References refs = new References();
			// The filter flID > 11 keeps only row 12. DescriptionMember points at flParentID,
			// whose value 1 becomes the string "1". A layout naming a missing table lets the
			// SqlException through.
			DBReferenceInitializer.Initialize("<References><ReferenceItem Table='tbRef_KatoObl' ReferenceName='Obl' DisplayMember='flRu' ValueMember='flID' DescriptionMember='flParentID' Filter='flID > 11' OrderBy='flRu DESC' BindedColumn='' /></References>", refs, new SqlConnection(_db.ConnectionString));
			ReferenceItem obl = refs.GetReference("Obl").Items.Cast<ReferenceItem>().Single();
			Assert.Equal(new object[] { 12, "Акмолинская", "1" }, new[] { obl.Value, obl.Text, obl.Description });
			Assert.Throws<SqlException>(() => DBReferenceInitializer.Initialize("<References><ReferenceItem Table='tbRef_None' ReferenceName='X' DisplayMember='flRu' ValueMember='flID' DescriptionMember='' Filter='' OrderBy='' BindedColumn='' /></References>", new References(), new SqlConnection(_db.ConnectionString)));
		}

		// Runs a and closes the message boxes it shows; returns how many were shown.
		static int Dialogs(Action a)
		{
			int n = 0;
			using (Timer t = new Timer { Interval = 100 })
			{
				// This is the Windows Forms timer, whose Tick arrives through the message loop. A
				// modal dialog runs its own loop, so ticks still fire while a() is blocked inside
				// it.
				t.Tick += (s, e) => { foreach (Form m in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToArray()) { m.Close(); n++; } };
				t.Start();
				a();
			}
			return n;
		}

		[Fact]
		public void BuilderConnectsListsTablesAndImportsSchema()
		{
			using (Form f = new Form())
			{
				ucDBDataSetBuilder b = new ucDBDataSetBuilder();
				f.Controls.Add(b);
				f.Show();
				// The builder's controls and state are private fields, so ctl reads them by name,
				// and import calls the list box double-click handler directly with null arguments.
				Func<string, object> ctl = n => typeof(ucDBDataSetBuilder).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b);
				Action import = () => typeof(ucDBDataSetBuilder).GetMethod("lbxTables_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b, new object[] { null, null });
				((TextBox)ctl("tbxDataBase")).Text = "reports";
				((TextBox)ctl("tbxUser")).Text = "sa";
				((TextBox)ctl("tbxPwd")).Text = "x";
				((TextBox)ctl("tbxServer")).Text = new SqlConnectionStringBuilder(_db.ConnectionString).DataSource;
				((Button)ctl("btnConnectToServer")).PerformClick();
				ListBox tables = (ListBox)ctl("lbxTables");
				Assert.Contains("tbRef_KatoObl", tables.Items.Cast<string>());
				tables.SelectedItem = "tbRef_KatoObl";
				import();
				Assert.Null(ctl("_dataSet"));
				((ToolStripButton)ctl("tsbNewDs")).PerformClick();
				import();
				Assert.Equal(1, Dialogs(import));
				MemoryStream ms = new MemoryStream();
				b.SaveToStream(ms);
				DataSet back = new DataSet();
				back.ReadXml(new MemoryStream(ms.ToArray()));
				DataTable t = back.Tables.Cast<DataTable>().Single();
				Assert.Equal("tbRef_KatoObl", t.TableName);
				// Each column is written as name:type, with MaxLength appended when positive, so
				// flRu with length 255 becomes flRu:String:255.
				Assert.Equal(new[] { "flID:Int32", "flRu:String:255", "flParentID:Int32" }, t.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType.Name + (c.MaxLength > 0 ? ":" + c.MaxLength : "")).ToArray());
			}
		}
	}
}
