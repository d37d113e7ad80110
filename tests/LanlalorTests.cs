/*
 * Tests LANLALOR reference books, database objects, bound controls, column rules and reference
 * pickers without a database. The Lanlalor helpers supply the shared input. Books writes two XML
 * book files to a fresh temp folder and loads them. Source builds an in-memory Clients table with
 * one row, a required Name column, and KeyGen as its key source. Each test builds its own copies,
 * so no change carries over. The control tests use Ui, a shown form that binds six edit controls
 * to Clients fields and the two books before UIAdapter attaches the provider.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANLALOR.CodeAPI.DBControls;
using LANLALOR.CodeAPI.DBObjects;
using LANLALOR.CodeAPI.DBObjects.DBDataSetSource;
using LANLALOR.CodeAPI.DBObjects.DBDataSetSource.DBIdentifiersMananger;
using LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools;
using LANLALOR.CodeAPI.DBReferences.Initializers.Xml;
using LANLALOR.CodeAPI.DBReferences.UIControls;
using LANLALOR.CodeAPI.References;
using Xunit;

namespace Tests
{
	// Shared input for the LANLALOR.CodeAPI tests: reference books written as XML files, a client table, a key generator.
	public static class Lanlalor
	{
		/// <summary>
		/// Builds one serialized ReferenceItem. Children go inside Items, and Value gets xsi:type
		/// int for an int and string otherwise, so It(11, ...) writes 11 typed as xsd:int.
		/// </summary>
		static string It(object v, string text, string desc, params string[] kids)
		{
			return "<ReferenceItem xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Items>" + string.Concat(kids)
				+ "</Items><Value xsi:type=\"xsd:" + (v is int ? "int" : "string") + "\">" + v + "</Value><Text>" + text + "</Text><Description>" + desc + "</Description></ReferenceItem>";
		}

		public static References Books()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			string c = Path.Combine(dir, "countries.xml"), s = Path.Combine(dir, "status.xml");
			// Countries holds 1 (with 11 and 12) and 2 (with 21); Status holds 1 and 2. The root
			// values Countries and Status are the names that GetReference looks up.
			File.WriteAllText(c, It("Countries", "Страны", "", It(1, "Казахстан", "KZ", It(11, "Алматинская", "ALM"), It(12, "Акмолинская", "AKM")), It(2, "Россия", "RU", It(21, "Московская", "MSK"))));
			File.WriteAllText(s, It("Status", "Статусы", "", It(1, "Активен", ""), It(2, "Закрыт", "")));
			References refs = new References();
			XmlReferenceInitializer.Initialize(new[] { c, s }, refs);
			refs.TryResolveConflicts();
			return refs;
		}

		public class KeyGen : TableIdentifierManagerBase
		{
			/// <summary>
			/// GenID pre-increments, so the first key is 101 and the next is 102. Each KeyGen keeps
			/// its own count.
			/// </summary>
			int _n = 100;
			public KeyGen(string table) : base(table, new[] { "ID" }) { }
			public override KeyValue[] GenID() { return new[] { new KeyValue("ID", ++_n) }; }
		}

		public static DBDataSetSource Source(out DataTable t)
		{
			DataSet ds = new DataSet();
			t = ds.Tables.Add("Clients");
			t.Columns.Add("ID", typeof(int));
			ColumnExtendedProperites name = new ColumnExtendedProperites(t.Columns.Add("Name", typeof(string)));
			// Name is required, and ErrorOnEmpty supplies the message the provider shows when it
			// is empty.
			name.IsRequired = true;
			name.ErrorOnEmpty = "Укажите имя";
			t.Columns.Add("Country", typeof(int));
			t.Columns.Add("Status", typeof(int));
			t.Columns.Add("RegDate", typeof(DateTime));
			t.Columns.Add("Amount", typeof(decimal));
			t.Columns.Add("Active", typeof(bool));
			// The single row has ID 1, Country 2 and Status 1, which the control tests expect to
			// show as "Россия" and "Активен".
			t.Rows.Add(1, "ТОО Ромашка", 2, 1, new DateTime(2020, 5, 1), 12.5m, true);
			DBDataSetSource src = new DBDataSetSource(ds);
			IdentifiersManager idm = new IdentifiersManager();
			idm.TableIdentifiers.Add(new KeyGen("Clients"));
			src.IdentifiersManager = idm;
			return src;
		}
	}

	public class LanlalorReferencesTests
	{
		[Fact]
		public void XmlBooksAreRegisteredAndParentsResolved()
		{
			References refs = Lanlalor.Books();
			ReferenceItem c = refs.GetReference("Countries");
			Assert.Equal("Страны", c.Text);
			Assert.Equal(2, c.Items.Count);
			// Status is read through the IReferences interface. The value is boxed so that the
			// indexer looks it up by value; Items[0] elsewhere indexes by position.
			Assert.Equal("Закрыт", ((LANLALOR.References.IReferences)refs).GetReference("Status").Items[(object)2].Text);
			ReferenceItem alm = c.Search(11);
			Assert.Equal("Казахстан", alm.Parent.Text);
			Assert.Equal(1, alm.Level);
		}

		[Fact]
		public void SearchesByValueTextDescriptionAndDepth()
		{
			ReferenceItem c = Lanlalor.Books().GetReference("Countries");
			Assert.Equal(21, c.SearchByText("Московская").Value);
			Assert.Equal("Акмолинская", c.SearchByDescription("AKM").Text);
			// The second argument limits the search to one depth. Item 21 sits at depth 1, so a
			// search at depth 0 (the countries 1 and 2) finds nothing. Asking for a depth below a
			// leaf throws instead of returning null.
			Assert.Equal("Московская", c.Search(21, 1).Text);
			Assert.Null(c.Search(21, 0));
			Assert.Null(c.Search(99));
			Assert.Throws<IndexOutOfRangeException>(() => c.Search(11).Search(11, 1));
		}

		[Fact]
		public void BookFileHeldOpenByAnotherReaderLoads()
		{
			string f = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			File.WriteAllText(f, "<ReferenceItem xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Value xsi:type=\"xsd:string\">Kinds</Value><Text>Виды</Text></ReferenceItem>");
			References refs = new References();
			// The file stays open with FileShare.Read while it loads, so the loader opens it for
			// reading only.
			using (File.Open(f, FileMode.Open, FileAccess.Read, FileShare.Read))
				XmlReferenceInitializer.Initialize(new[] { f }, refs);
			Assert.Equal("Виды", refs.GetReference("Kinds").Text);
		}

		[Fact]
		public void CopyIsDeepWithItsOwnLevelsAndParents()
		{
			ReferenceItem kz = Lanlalor.Books().GetReference("Countries").Items[(object)1];
			// The copy becomes its own root: its Level is 0, its children point back to it, and
			// editing them leaves the original untouched.
			ReferenceItem cp = kz.Copy();
			Assert.Same(cp, cp.Items[0].Parent);
			Assert.Equal(new[] { 0, 1 }, new[] { cp.Level, cp.Items[0].Level });
			cp.Items[0].Text = "x";
			Assert.Equal("Алматинская", kz.Items[0].Text);
		}

		[Fact]
		public void LookupAndCollectionErrorPaths()
		{
			// An empty References returns null for any name, but a loaded one throws
			// IndexOutOfRangeException for an unknown name.
			Assert.Null(new References().GetReference("Countries"));
			Assert.Throws<IndexOutOfRangeException>(() => Lanlalor.Books().GetReference("Nope"));
			ReferenceItemCollection col = new ReferenceItemCollection();
			col.Add(new ReferenceItem { Value = 1 });
			// Values must be unique within a collection. Removing by the string "1" also removes
			// the item whose value is the int 1, leaving the collection empty.
			Assert.Throws<ArgumentException>(() => col.Add(new ReferenceItem { Value = 1 }));
			col.Remove((object)"1");
			Assert.Null(col[(object)1]);
			Assert.Empty(col);
		}
	}

	public class LanlalorDBObjectTests
	{
		[Fact]
		public void NewLoadSaveDeleteThroughDataSetSource()
		{
			DataTable t;
			DBDataSetSource src = Lanlalor.Source(out t);
			DBObject o = new DBObject("Clients") { DBSource = src };
			o.New();
			o["Name"] = "ИП Иванов";
			o.Save();
			// Save took the key 101 from KeyGen and added a second row; deleting the loaded object
			// removes that row again.
			Assert.Equal(101, o["ID"]);
			Assert.False(o.IsNew);
			Assert.Equal(2, t.Rows.Count);
			DBObject l = new DBObject("Clients") { DBSource = src };
			l.Load(new KeyValue("ID", 101));
			Assert.Equal("ИП Иванов", l["Name"]);
			l.Delete();
			Assert.Equal(1, t.Rows.Count);
		}

		[Fact]
		public void SourceErrorPaths()
		{
			DataTable t;
			DBDataSetSource src = Lanlalor.Source(out t);
			DBObject o = new DBObject("Clients") { DBSource = src };
			// Loading a key that is not in the table throws ConstraintException.
			Assert.Throws<ConstraintException>(() => o.Load(new KeyValue("ID", 7)));
			o.New();
			// A handled BeforeSaving event stops the save, so no row is added.
			o.BeforeSaving += (s, e) => e.Handled = true;
			o.Save();
			Assert.Equal(1, t.Rows.Count);
			// With a manager that has no Clients entry, Delete throws ArgumentException.
			src.IdentifiersManager = new IdentifiersManager();
			Assert.Throws<ArgumentException>(() => new DBObject("Clients") { DBSource = src }.Delete());
		}
	}

	public class LanlalorControlsTests
	{
		class Ui : Form
		{
			public DBObjectProvider Prov = new DBObjectProvider();
			public DBReferenceProvider Refs = new DBReferenceProvider();
			public DBTextBox NameBox = new DBTextBox();
			public DBComboBox Country = new DBComboBox();
			public DBTextBoxReference Status = new DBTextBoxReference();
			public DBDateTimePicker Date = new DBDateTimePicker();
			public DBNumericUpDown Amount = new DBNumericUpDown { DecimalPlaces = 2 };
			public DBCheckBox Active = new DBCheckBox();
			public DBDataSetSource Src;
			public DataTable T;

			public Ui()
			{
				Src = Lanlalor.Source(out T);
				Control[] all = { NameBox, Country, Status, Date, Amount, Active };
				string[] fields = { "Name", "Country", "Status", "RegDate", "Amount", "Active" };
				// Controls are stacked 30 pixels apart, and each is bound to the field at the same
				// index, so NameBox edits Name, Date edits RegDate, and so on.
				for (int i = 0; i < all.Length; i++) { all[i].Top = i * 30; Controls.Add(all[i]); Prov.SetField(all[i], fields[i]); }
				Refs.SetReference(Country, "Countries");
				Refs.SetReference(Status, "Status");
				Show();
				Refs.ReferencesSource = Lanlalor.Books();
				new UIAdapter(Prov, Src, "Clients");
			}

			public string Error(Control c)
			{
				// The provider's ErrorProvider is private, so it is read by reflection; an empty
				// string means c has no error icon.
				return ((ErrorProvider)typeof(DBObjectProvider).GetField("_errorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Prov)).GetError(c);
			}
		}

		[Fact]
		public void ProviderFillsAndReadsBackRecordWithReferences()
		{
			using (Ui ui = new Ui())
			{
				DBObject o = new DBObject("Clients") { DBSource = ui.Src };
				o.Load(new KeyValue("ID", 1));
				ui.Prov.DBObject = o;
				// Loading row 1 fills every control. Country 2 and Status 1 show as their book
				// texts, and a non-null RegDate leaves the date picker checked.
				Assert.Equal(new object[] { "ТОО Ромашка", "Россия", "Активен", true, 12.5m, true },
					new object[] { ui.NameBox.Text, ui.Country.Text, ui.Status.Text, ui.Date.Checked, ui.Amount.Value, ui.Active.Checked });
				ui.NameBox.Text = "ТОО Лютик";
				ui.Country.SelectedValue = 1;
				ui.Status.Value = 2;
				ui.Date.Checked = false;
				ui.Active.Checked = false;
				// GetValuesFromControls copies the controls into the object before Save writes it
				// to the row. The unchecked date is stored as DBNull, and the status box shows the
				// text for value 2.
				ui.Prov.GetValuesFromControls();
				o.Save();
				Assert.Equal("Закрыт", ui.Status.Text);
				Assert.Equal(new object[] { "ТОО Лютик", 1, 2, DBNull.Value, false }, new[] { "Name", "Country", "Status", "RegDate", "Active" }.Select(c => ui.T.Rows[0][c]).ToArray());
			}
		}

		[Fact]
		public void NewRecordShowsErrorIconsUntilFilledAndEmptyComboReadsAsDBNull()
		{
			using (Ui ui = new Ui())
			{
				DBObject o = new DBObject("Clients") { DBSource = ui.Src };
				o.New();
				ui.Prov.DBObject = o;
				// For a new record the status box is empty, and validation fails on Name with the
				// column's ErrorOnEmpty message. Filling Name clears the icon, and the combo left
				// without a choice reads back as DBNull.
				Assert.Equal("", ui.Status.Text);
				Assert.False(ui.Prov.ValidateControls(true));
				Assert.Equal("Укажите имя", ui.Error(ui.NameBox));
				ui.NameBox.Text = "ИП Петров";
				Assert.True(ui.Prov.ValidateControls(true));
				Assert.Equal("", ui.Error(ui.NameBox));
				ui.Prov.GetValuesFromControls();
				Assert.Equal(DBNull.Value, o["Country"]);
			}
		}

		[Fact]
		public void RequiredComboOfNewRecordHasNoSelectionUntilChosen()
		{
			using (Ui ui = new Ui())
			{
				ui.Country.IsRequired = true;
				ui.Country.ErrorOnEmpty = "Укажите страну";
				DBObject o = new DBObject("Clients") { DBSource = ui.Src };
				o.Load(new KeyValue("ID", 1));
				ui.Prov.DBObject = o;
				// A loaded record is shown first so that the combo holds a selection. Switching to
				// a new record must clear it to index -1 rather than carry Россия over.
				o = new DBObject("Clients") { DBSource = ui.Src };
				o.New();
				ui.Prov.DBObject = o;
				ui.NameBox.Text = "ИП Петров";
				Assert.Equal(-1, ui.Country.SelectedIndex);
				Assert.False(ui.Prov.ValidateControls(true));
				Assert.Equal("Укажите страну", ui.Error(ui.Country));
				ui.Country.SelectedValue = 2;
				Assert.True(ui.Prov.ValidateControls(true));
			}
		}

		[Fact]
		public void LockAndUnlockSwitchEveryEditControl()
		{
			using (Ui ui = new Ui())
			{
				ui.Prov.LockControls();
				// Text boxes are locked through ReadOnly, the combo, date picker and number box
				// through Enabled, and the check box through AutoCheck.
				Assert.Equal(new[] { true, false, true, false, false, false },
					new[] { ui.NameBox.ReadOnly, ui.Country.Enabled, ui.Status.ReadOnly, ui.Date.Enabled, ui.Amount.Enabled, ui.Active.AutoCheck });
				ui.Prov.UnlockControls();
				Assert.True(ui.Country.Enabled && !ui.NameBox.ReadOnly && ui.Active.AutoCheck);
			}
		}

		[Fact]
		public void ProviderRulesAndErrorPaths()
		{
			using (Ui ui = new Ui())
			{
				// Refreshing before any DBObject is set throws NullReferenceException.
				Assert.Throws<NullReferenceException>(() => ui.Prov.Referesh());
				DBObject o = new DBObject("Clients") { DBSource = ui.Src };
				o.New();
				ui.Prov.DBObject = o;
				// A handled ControlValidating event decides validity itself. Here Amount is marked
				// invalid with its own message, so validation fails even though Name is filled.
				ui.Prov.ControlValidating += (s, e) => { if (s == ui.Amount) { e.Handled = true; e.IsValid = false; e.Error = "Сумма?"; } };
				ui.NameBox.Text = "x";
				Assert.False(ui.Prov.ValidateControls(true));
				Assert.Equal("Сумма?", ui.Error(ui.Amount));
				// A handled BeforeLockControl event keeps the controls editable.
				ui.Prov.BeforeLockControl += (s, e) => e.Handled = true;
				ui.Prov.LockControls();
				Assert.False(ui.NameBox.ReadOnly);
				Label lbl = new Label();
				ui.Controls.Add(lbl);
				ui.Prov.SetField(lbl, "Name");
				// A Label is not an edit control the provider can read, so binding one makes
				// GetValuesFromControls throw InvalidOperationException.
				Assert.Throws<InvalidOperationException>(() => ui.Prov.GetValuesFromControls());
			}
		}

		[Fact]
		public void UnknownReferenceValueKeepsItsTextAndUnloadedSourceEmptiesTheCombo()
		{
			using (Ui ui = new Ui())
			{
				// 9 is not in Status, so the box shows the raw value as text. Swapping in an empty
				// References clears the combo's data source.
				ui.Status.Value = 9;
				Assert.Equal("9", ui.Status.Text);
				ui.Refs.ReferencesSource = new References();
				Assert.Null(ui.Country.DataSource);
			}
		}

		[Fact]
		public void UIAdapterAppliesColumnRulesToControls()
		{
			DataSet ds = new DataSet();
			DataTable t = ds.Tables.Add("T");
			new ColumnExtendedProperites(t.Columns.Add("Bin")) { Patterns = ColumnRegexPatterns.BIN, IsRequired = true };
			new ColumnExtendedProperites(t.Columns.Add("Zip")) { Patterns = ColumnRegexPatterns.PostIndex };
			DBObjectProvider prov = new DBObjectProvider();
			using (DBTextBoxRegex bin = new DBTextBoxRegex())
			using (DBTextBox zip = new DBTextBox())
			{
				prov.SetField(bin, "Bin");
				prov.SetField(zip, "Zip");
				DBDataSetSource src = new DBDataSetSource(ds);
				new UIAdapter(prov, src, "T");
				// The BIN preset gives a length of 12 and digits only, and IsRequired is copied.
				// The PostIndex preset accepts 6 digits but not 5. A table name absent from the
				// data set throws IndexOutOfRangeException.
				Assert.Equal(12, bin.MaxLength);
				Assert.Equal("0123456789", bin.ValidCharacters);
				Assert.True(bin.IsRequired);
				bin.Text = "12345678901A";
				zip.Text = "12345";
				Assert.False(bin.IsValid || zip.IsValid);
				bin.Text = "123456789012";
				zip.Text = "050000";
				Assert.True(bin.IsValid && zip.IsValid);
				Assert.Throws<IndexOutOfRangeException>(() => new UIAdapter(prov, src, "Nope"));
			}
		}
	}

	public class LanlalorRulesTests
	{
		[Fact]
		public void PatternPresetsSetAndClearRules()
		{
			DataColumn col = new DataTable().Columns.Add("N", typeof(string));
			ColumnExtendedProperites ep = new ColumnExtendedProperites(col);
			// RegNumber switches to upper case and a length of 128; its pattern accepts "AB-12"
			// but rejects "AB-". None resets MaxLength to -1, the DataColumn default, and clears
			// the pattern and the character set.
			ep.Patterns = ColumnRegexPatterns.RegNumber;
			Assert.Equal(CharacterCasing.Upper, ep.CharacterCasing);
			Assert.Equal(128, col.MaxLength);
			Assert.Matches(ep.RegexPattern, "AB-12");
			Assert.DoesNotMatch(ep.RegexPattern, "AB-");
			ep.Patterns = ColumnRegexPatterns.OKPO;
			Assert.Matches(ep.RegexPattern, "12345678");
			ep.Patterns = ColumnRegexPatterns.None;
			Assert.Equal(new object[] { -1, "", "", ColumnRegexPatterns.None }, new object[] { col.MaxLength, ep.RegexPattern, ep.ValidCharacters, ep.Patterns });
		}

		[Fact]
		public void ValidatorReportsCellErrorsByTableAndRow()
		{
			DataSet ds = new DataSet();
			DataTable t = ds.Tables.Add("T");
			new ColumnExtendedProperites(t.Columns.Add("Name")).IsRequired = true;
			ColumnExtendedProperites bin = new ColumnExtendedProperites(t.Columns.Add("Bin")) { Patterns = ColumnRegexPatterns.BIN };
			new ColumnExtendedProperites(t.Columns.Add("Shown")) { IsRequired = true, OnlyForDisplay = true };
			// Row 0 passes. Row 1 fails twice: a single space counts as an empty Name, and 12AB
			// breaks the BIN pattern. Shown is required too, but OnlyForDisplay keeps it from
			// being checked, so its nulls add no error.
			t.Rows.Add("A", "123456789012", null);
			t.Rows.Add(" ", "12AB", null);
			DataSetSourceValidator v = new DataSetSourceValidator(new DBDataSetSource(ds));
			DataSetValidationError err = v.ValidateDataSet();
			Assert.Single(err.TableErrors);
			Assert.Single(err.TableErrors[0].RowErrors);
			Assert.Equal(new[] { "Поле не заполнено (поле является обязательным для заполнения)", bin.ErrorOnValidation },
				err.TableErrors[0].RowErrors[0].CellErrors.Select(c => c.Message).ToArray());
			// An empty Bin passes because the column is not required. IsValueEmpty treats 0 as
			// empty but not "0x".
			t.Rows[1].ItemArray = new object[] { "B", "", null };
			Assert.False(v.ValidateDataSet().HasError);
			Assert.True(v.IsValueEmpty(0) && !v.IsValueEmpty("0x"));
		}

		[Fact]
		public void ValidatorTakesDatesAndSkipsDeletedRows()
		{
			DataTable t;
			DBDataSetSource src = Lanlalor.Source(out t);
			// After AcceptChanges, row 0 is marked deleted instead of being removed. The validator
			// skips it and reports only the new row's null Name, while that row's DateTime value
			// passes.
			t.AcceptChanges();
			t.Rows.Add(2, null, 1, 1, DateTime.Today, 1m, false);
			t.Rows[0].Delete();
			DataSetValidationError err = new DataSetSourceValidator(src).ValidateDataSet();
			Assert.Single(err.TableErrors[0].RowErrors[0].CellErrors);
		}
	}

	public class LanlalorReferenceUiTests
	{
		[Fact]
		public void TreeViewChecksSelectedItemAndReadsSelectionBack()
		{
			DBReferenceProvider rp = new DBReferenceProvider { ReferencesSource = Lanlalor.Books() };
			using (ReferenceTreeView tv = new ReferenceTreeView())
			{
				rp.SetReference(tv, "Countries");
				ReferenceItem sel = new ReferenceItem(), kz = new ReferenceItem { Value = 1 };
				kz.Items.Add(new ReferenceItem { Value = 12 });
				sel.Items.Add(kz);
				// The selection is itself a tree: a root holding Kazakhstan (1) with one province
				// (12). Choosing one of its two provinces leaves Kazakhstan grey-checked. The
				// display text joins the chosen items with "; ", and depth 1 yields just 12. A
				// selection naming 99, which is not in the book, throws InvalidOperationException.
				tv.SelectedItem = sel;
				Assert.Equal(ReferenceTreeView.CheckState.GreyChecked, tv.GetChecked(tv.Nodes[0]));
				Assert.Equal("Казахстан; Акмолинская; ", tv.GetDisplayText());
				Assert.Equal(12, tv.GetSeletedItemsByDepth(1).Single().Value);
				sel.Items[0].Items[0].Value = 99;
				Assert.Throws<InvalidOperationException>(() => tv.SelectedItem = sel);
			}
		}

		[Fact]
		public void PopupButtonsSelectAllAndOkHideTheMenu()
		{
			using (Form f = new Form())
			using (ReferencePopupMenu menu = new ReferencePopupMenu())
			{
				f.Show();
				new DBReferenceProvider { ReferencesSource = Lanlalor.Books() }.SetReference(menu, "Status");
				// The menu hosts the picker control as its first item. DoEvents lets the shown
				// menu handle its pending messages before the buttons are clicked.
				ucReferenceControl uc = (ucReferenceControl)((ToolStripControlHost)menu.Items[0]).Control;
				bool ok = false;
				uc.OkClicked += delegate { ok = true; };
				menu.Show(f, new System.Drawing.Point(0, 0));
				Application.DoEvents();
				((Button)uc.Controls["btnSelectAll"]).PerformClick();
				Assert.Equal("Активен; Закрыт; ", menu.GetDisplayText());
				((Button)uc.Controls["btnDeselectAll"]).PerformClick();
				Assert.Empty(menu.SelectedItem.Items);
				((Button)uc.Controls["btnOk"]).PerformClick();
				// OK raises OkClicked and hides the menu.
				Assert.True(ok && !menu.Visible);
			}
		}

		[Fact]
		public void DataSetBuilderOpensEditsAndSavesSchemaFiles()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			DataSet ds = new DataSet();
			new ColumnExtendedProperites(ds.Tables.Add("Clients").Columns.Add("Zip")).Patterns = ColumnRegexPatterns.PostIndex;
			ds.WriteXml(Path.Combine(dir, "in.xml"), XmlWriteMode.WriteSchema);
			using (Form f = new Form())
			{
				ucDBDataSetBuilder b = new ucDBDataSetBuilder();
				f.Controls.Add(b);
				f.Show();
				// Loading the schema selects Zip, its only column, in the column list.
				using (FileStream fs = File.OpenRead(Path.Combine(dir, "in.xml"))) b.LoadFromStream(fs);
				Assert.Equal("Zip", ((ListBox)b.Controls.Find("lbxColumns", true)[0]).SelectedItem);
				Func<string, ToolStripButton> btn = n => (ToolStripButton)typeof(ucDBDataSetBuilder).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b);
				// After a column is added and moved up, the saved order is NewColumn, then Zip;
				// the last button adds NewTable.
				btn("tsbAddColumn").PerformClick();
				btn("tsbUpColumn").PerformClick();
				btn("tsbAddTable").PerformClick();
				using (FileStream fs = File.Create(Path.Combine(dir, "out.xml"))) b.SaveToStream(fs);
			}
			DataSet back = new DataSet();
			back.ReadXml(Path.Combine(dir, "out.xml"));
			DataTable t = back.Tables["Clients"];
			Assert.Equal(new[] { "NewColumn", "Zip" }, t.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
			// The PostIndex preset and its length of 6 survive saving and reloading the schema.
			Assert.Equal(ColumnRegexPatterns.PostIndex, new ColumnExtendedProperites(t.Columns["Zip"]).Patterns);
			Assert.Equal(6, t.Columns["Zip"].MaxLength);
			Assert.NotNull(back.Tables["NewTable"]);
		}
	}
}
