/*
 * Lets a user build a DataSet schema by hand: it connects to SQL Server, lists the user tables,
 * and a double-click copies a table's column schema into the DataSet. Tables and columns can also
 * be added, renamed, reordered, deleted and edited through property grids. Every editing handler
 * works on _dataSet, so the table, column and property group boxes stay disabled until New, Open
 * or LoadFromStream creates it and RefreshDisplayDataSetTables enables them. Selecting a DataSet
 * table fills the column list, and selecting a column fills the two property grids. The result is
 * saved and loaded as XML with an inline schema, through file dialogs or streams.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools
{
    public partial class ucDBDataSetBuilder : UserControl
    {
        #region Attributes
        /// <summary>
        /// Rebuilt on every Connect click. It is never held open: LoadDBTablesToList opens and
        /// closes it itself, and the data adapters open and close it around each Fill.
        /// </summary>
        private SqlConnection _connection;
        #endregion

        #region Events
        /// <summary>
        /// Вызывается до того как датасет будет сохранен
        /// </summary>
        public event HandledEventHandler BeforeSave;
        #endregion

        public ucDBDataSetBuilder()
        {
            InitializeComponent();

            // These stay disabled until RefreshDisplayDataSetTables runs, because their handlers
            // index into _dataSet, which is still null here.
            gbxColProps.Enabled = false;
            gbxColumns.Enabled = false;
            gbxDSTables.Enabled = false;
        }


        #region Database structure
        private void btnConnectToServer_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses SQL Server authentication from the four text boxes. No query runs before
                // LoadDBTablesToList, so wrong credentials first show up there as an exception,
                // which ShowError reports.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = tbxServer.Text;
                builder.InitialCatalog = tbxDataBase.Text;
                builder.UserID = tbxUser.Text;
                builder.Password = tbxPwd.Text;

                _connection = new SqlConnection(builder.ConnectionString);

                LoadDBTablesToList();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void LoadDBTablesToList()
        {
            // In sysobjects, xtype is a two-character code and 'U ' marks user tables, so the list
            // leaves out system objects, views and procedures.
            string enquery = "SELECT name FROM sysobjects WHERE xtype = 'U '";
            SqlCommand command = new SqlCommand(enquery, _connection);


            SqlDataReader reader = null;
            List<string> items = new List<string>();
            try
            {
                _connection.Open();
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    items.Add(reader["name"].ToString());
                }
            }
            finally
            {
                // Runs even if Open or ExecuteReader throws, so the connection is never left open.
                // The exception still reaches the caller's catch.
                if (reader != null)
                    reader.Close();
                _connection.Close();
            }

            items.Sort();

            // The names are sorted before binding. With strings as the DataSource, SelectedValue
            // is the name itself, which lbxTables_SelectedIndexChanged relies on.
            lbxTables.DataSource = items;

        }
        #endregion

        #region Tables
        private void lbxTables_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Needs a DataSet first. Before New or Open, a double-click does nothing.
                if (lbxTables.SelectedItem != null && _dataSet!=null)
                {
                    // TOP 0 returns no rows, so Fill builds only the columns and their .NET types.
                    // Each ']' in the name is doubled to stay inside the bracket quoting.
                    SqlCommand command = new SqlCommand(string.Format("SELECT TOP 0 * FROM [{0}]", lbxTables.SelectedItem.ToString().Replace("]", "]]")), _connection);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);

                    DataTable tbl = new DataTable(lbxTables.SelectedItem.ToString());
                    adapter.Fill(tbl);

                    // A DataSet table with the same name makes Add throw, and the catch below
                    // shows the error.
                    _dataSet.Tables.Add(tbl);

                    // Fill does not carry over string lengths, so they are read from syscolumns
                    // and copied onto the matching columns.
                    List<DBColumn> cols = GetTableColumns(tbl.TableName);
                    for (int i = 0; i < cols.Count; i++)
                    {
                        if (tbl.Columns.IndexOf(cols[i].Name) >= 0)
                        {
                            // Only types whose name contains "char" get a MaxLength. For example,
                            // an nvarchar(20) column has a syscolumns length of 40, which
                            // GetTableColumns halves to 20.
                            if (cols[i].Type.IndexOf("char", StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                tbl.Columns[cols[i].Name].MaxLength = cols[i].Length;
                            }
                        }
                    }


                    RefreshDisplayDataSetTables();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private List<DBColumn> GetTableColumns(string tableName)
        {
            List<DBColumn> items = new List<DBColumn>();

            // number = 0 keeps plain column rows. object_id receives the table name as a
            // parameter, so the name is never spliced into the SQL text.
            string query = @"SELECT  
				'Column_name'   = name,  
				'Type'     = TYPE_NAME(xusertype),
				'Length'    = CONVERT(int, length)
			FROM syscolumns WHERE ID =(SELECT ID FROM sysobjects WHERE id = object_id(@tableName)  ) and number = 0";

            DataTable colsTable = new DataTable();
            SqlDataAdapter adapter = new SqlDataAdapter(query, _connection);
            adapter.SelectCommand.Parameters.AddWithValue("@tableName", tableName);
            adapter.Fill(colsTable);

            for (int i = 0; i < colsTable.Rows.Count; i++)
            {
                DBColumn col = new DBColumn();
                col.Name = colsTable.Rows[i]["Column_name"].ToString();
                col.Type = colsTable.Rows[i]["Type"].ToString();
                // CONVERT(int, ...) in the query makes this unboxing cast valid.
                col.Length = (int)colsTable.Rows[i]["Length"];
                // Halves any type starting with "n", numeric included. Callers use the length only
                // for types containing "char". Non-positive lengths are left as they are.
                if (col.Length > 0 && col.Type.StartsWith("n", StringComparison.InvariantCultureIgnoreCase)) col.Length /= 2; // nchar/nvarchar: bytes to characters

                items.Add(col);
            }

            return items;
        }

        private void ShowError(Exception ex)
        {
            MessageBox.Show("Ошибка:\n\n" + ex.Message);
        }
        #endregion

        #region DataSet
        DataColumn _column = new DataColumn();
        DataSet _dataSet = null;
        /// <summary>
        /// Declared but not read by any code shown here.
        /// </summary>
        BindingSource _bsTables = new BindingSource();


        private void tsbNewDs_Click(object sender, EventArgs e)
        {
            try
            {
                // Discards the current DataSet without a prompt, then enables the editing groups
                // through the refresh.
                _dataSet = new DataSet();
                RefreshDisplayDataSetTables();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void tsbOpenDs_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Xml files|*.xml|Xsd files|*.xsd";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    _dataSet = new DataSet();
                    // Reads through an XmlReader built by CreateSafeXmlReaderSettings rather than
                    // straight from the path, so the reader settings apply to the file.
                    using (XmlReader xmlReader = XmlReader.Create(dlg.FileName, CreateSafeXmlReaderSettings()))
                    {
                        _dataSet.ReadXml(xmlReader);
                    }

                    RefreshDisplayDataSetTables();

                    if (lbxDSTables.Items.Count > 0)
                    {
                        // Selecting the first table loads its columns and its property grid
                        // through lbxDSTables_SelectedIndexChanged.
                        lbxDSTables.SelectedIndex = 0;
                    }
                    MessageBox.Show("Загружено успешно!");
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void tsbSaveDs_Click(object sender, EventArgs e)
        {
            try
            {
                if (BeforeSave != null)
                {
                    HandledEventArgs args = new HandledEventArgs(false);

                    // Handlers run synchronously. Any one of them can veto the save before the
                    // file dialog opens.
                    BeforeSave(this, args);

                    if (args.Handled)
                        return;
                }

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Xml files|*.xml";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Marks all rows as unchanged, so the XML holds current values without a diff
                    // of edits.
                    _dataSet.AcceptChanges();
                    // WriteSchema puts the XSD inline, so ReadXml in Open or LoadFromStream can
                    // rebuild every table, column type and MaxLength even when no rows exist.
                    _dataSet.WriteXml(dlg.FileName, XmlWriteMode.WriteSchema);

                    MessageBox.Show("Сохранено успешно!");
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Writes the same format as the Save button, but raises no BeforeSave and shows no dialog.
        /// It expects a DataSet to exist already.
        /// </summary>
        public void SaveToStream(System.IO.Stream stream)
        {
            _dataSet.AcceptChanges();
            _dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Replaces the current DataSet with the one read from the stream, then refreshes the view
        /// the same way Open does.
        /// </summary>
        public void LoadFromStream(System.IO.Stream stream)
        {
            _dataSet = new DataSet();
            using (XmlReader xmlReader = XmlReader.Create(stream, CreateSafeXmlReaderSettings()))
            {
                _dataSet.ReadXml(xmlReader);
            }

            RefreshDisplayDataSetTables();

            if (lbxDSTables.Items.Count > 0)
            {
                lbxDSTables.SelectedIndex = 0;
            }
        }

        private static XmlReaderSettings CreateSafeXmlReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // With Prohibit, the reader throws XmlException on any DOCTYPE. A null XmlResolver
            // means no external resource is fetched while reading.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return settings;
        }
        #endregion

        #region Refresh Visual
        private void RefreshDisplayDataSetTables()
        {
            // Clearing the list drops the selection. Callers that need a table to stay selected
            // reselect it by name afterwards.
            lbxDSTables.Items.Clear();
            List<string> tables = new List<string>();

            for (int i = 0; i < _dataSet.Tables.Count; i++)
            {
                tables.Add(_dataSet.Tables[i].TableName);
            }
            // Tables are listed alphabetically, not in DataSet order, so list indexes do not match
            // the order of _dataSet.Tables.
            tables.Sort();
            for (int i = 0; i < tables.Count; i++)
            {
                lbxDSTables.Items.Add(tables[i]);
            }

            // Turns on everything the constructor disabled. From here on, _dataSet is expected to
            // be non-null.
            tsbSaveDs.Enabled = true;
            gbxColProps.Enabled = true;
            gbxColumns.Enabled = true;
            gbxDSTables.Enabled = true; 
        }

        /// <summary>
        /// Unlike tables, columns are listed in their real ordinal order. MoveColumn and
        /// GetNextIndex rely on list index equalling column position.
        /// </summary>
        private void RefreshDisplayTableColumns(string tableName)
        {
            lbxColumns.Items.Clear();
            List<string> cols = new List<string>();
            for (int i = 0; i < _dataSet.Tables[tableName].Columns.Count; i++)
            {
                cols.Add(_dataSet.Tables[tableName].Columns[i].ColumnName);
            }
            for (int i = 0; i < cols.Count; i++)
            {
                lbxColumns.Items.Add(cols[i]);
            }
        }

        #endregion

        #region Select indexes changed
        private void lbxTables_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lbxTables.SelectedIndex > -1)
                {
                    // SelectedValue works because the list is bound to plain strings.
                    lblAddTableInfo.Text = string.Format("Для добавления таблицы {0} в DS двойной клик"
                        , lbxTables.SelectedValue.ToString());
                }
                else
                    lblAddTableInfo.Text = "Для добавления табилцы в DS, выбирете таблицу и двойной клик";
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void lbxDSTables_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lbxDSTables.SelectedIndex > -1)
                {
                    RefreshDisplayTableColumns(lbxDSTables.SelectedItem.ToString());

                    lblSelectedTable.Text = string.Format("Выбранная таблица: " + lbxDSTables.SelectedItem.ToString());

                    // The grid edits the live DataTable, so changes apply to _dataSet at once. A
                    // TableName change is handled in prgTable_PropertyValueChanged.
                    prgTable.SelectedObject = _dataSet.Tables[lbxDSTables.SelectedItem.ToString()];

                    if (lbxColumns.Items.Count > 0)
                    {
                        bool found = false;
                        // When the same table is picked again, its last chosen column is restored
                        // if it still exists. Otherwise the first column is selected.
                        if (lbxDSTables.SelectedItem.ToString() == _prevSelectedTable)
                        {
                            if (!string.IsNullOrEmpty(_prevSelectedColumn))
                            {
                                found = SelectListBoxItemByText(lbxColumns, _prevSelectedColumn);
                            }
                        }
                        if (!found)
                        {
                            lbxColumns.SelectedIndex = 0;
                        }
                    }
                    // Recorded after the comparison above, so the next selection compares against
                    // this table.
                    _prevSelectedTable = lbxDSTables.SelectedItem.ToString();
                }
                else
                {
                    prgTable.SelectedObject = null;
                    lbxColumns.Items.Clear();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Remember the last table and column, so a table can be reselected with the same column
        /// still highlighted.
        /// </summary>
        string _prevSelectedTable = "";
        string _prevSelectedColumn = "";
        private void lbxColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (lbxDSTables.SelectedIndex > -1 && lbxColumns.SelectedIndex > -1)
                {
                    // Both grids edit the live DataColumn. ColumnExtendedProperites is built
                    // around that same column object.
                    prgColumnProp.SelectedObject = _dataSet.Tables[lbxDSTables.SelectedItem.ToString()].Columns[lbxColumns.SelectedItem.ToString()];
                    prgExtendedProp.SelectedObject = new ColumnExtendedProperites(_dataSet.Tables[lbxDSTables.SelectedItem.ToString()].Columns[lbxColumns.SelectedItem.ToString()]);
                    _prevSelectedColumn = lbxColumns.SelectedItem.ToString();

                }
                else
                {
                    // Only the main grid is cleared. prgExtendedProp keeps showing the last
                    // column's extended properties.
                    prgColumnProp.SelectedObject = null;
                    _prevSelectedColumn = "";
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }


        private void prgColumnProp_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                // Renaming a column changes its list text, so the list is rebuilt and the item is
                // reselected by its new name.
                if (e.ChangedItem.Label == "ColumnName")
                {
                    if (lbxDSTables.SelectedIndex > -1 && lbxColumns.SelectedIndex > -1)
                    {

                        string currValue = e.ChangedItem.Value.ToString();
                        RefreshDisplayTableColumns(lbxDSTables.SelectedItem.ToString());
                        SelectListBoxItemByText(lbxColumns, currValue);

                    }
                }
                if (e.ChangedItem.Label == "Caption")
                {
                    if (lbxDSTables.SelectedIndex > -1 && lbxColumns.SelectedIndex > -1)
                    {
                        string currValue = e.ChangedItem.Value.ToString();

                        if (prgExtendedProp.SelectedObject != null)
                        {
                            ColumnExtendedProperites props = (ColumnExtendedProperites)prgExtendedProp.SelectedObject;

                            // Rewrites the required-field message only while it is still the
                            // generic text or the text built from the old caption. For example,
                            // renaming caption "Name" to "Title" turns the message that quotes
                            // "Name" into the one that quotes "Title". Custom wording is left
                            // alone.
                            if (props.ErrorOnEmpty == "Поле обязательно для заполнения" || props.ErrorOnEmpty == string.Format("Поле \"{0}\" обязательно для заполнения", e.OldValue.ToString()))
                            {
                                props.ErrorOnEmpty = string.Format("Поле \"{0}\" обязательно для заполнения", currValue);
                            }
                            if (props.ErrorOnValidation == "Поле заполнено не верно" || props.ErrorOnValidation == string.Format("Поле \"{0}\" заполнено не верно", e.OldValue.ToString()))
                            {
                                props.ErrorOnValidation = string.Format("Поле \"{0}\" заполнено не верно", currValue);
                            }
                            // Reassigning the same object makes the grid redraw the updated texts.
                            prgExtendedProp.SelectedObject = props;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        private void prgTable_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                if (e.ChangedItem.Label == "TableName")
                {
                    if (lbxDSTables.SelectedIndex > -1)
                    {
                        // The table list is sorted, so after a rename the table may move. It is
                        // found again by its new name, not by its old index.
                        string currValue = e.ChangedItem.Value.ToString();
                        RefreshDisplayDataSetTables();
                        SelectListBoxItemByText(lbxDSTables, currValue);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        #region Delete, Add
        private void tsbAddTable_Click(object sender, EventArgs e)
        {
            try
            {
                // A second click while a "NewTable" already exists makes Add throw, and ShowError
                // reports it. Rename the first one to add another.
                DataTable tbl = new DataTable("NewTable");
                _dataSet.Tables.Add(tbl);

                RefreshDisplayDataSetTables();
                SelectListBoxItemByText(lbxDSTables, tbl.TableName);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void tsbAddColumn_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbxDSTables.SelectedIndex > -1)
                {
                    // As with tables, a second "NewColumn" in the same table makes Add throw until
                    // the first is renamed.
                    DataColumn col = new DataColumn("NewColumn");
                    _dataSet.Tables[lbxDSTables.SelectedItem.ToString()].Columns.Add(col);

                    RefreshDisplayTableColumns(lbxDSTables.SelectedItem.ToString());
                    SelectListBoxItemByText(lbxColumns, col.ColumnName);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void tsbDeleteTable_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbxDSTables.SelectedIndex > -1)
                {
                    if (MessageBox.Show(string.Format("Желаете удалить таблицу \"{0}\"", lbxDSTables.SelectedItem.ToString()),
                        "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        // The table is looked up by its displayed name, which always equals its
                        // TableName because the list is rebuilt after every rename.
                        _dataSet.Tables.Remove(lbxDSTables.SelectedItem.ToString());
                        RefreshDisplayDataSetTables();
                        if (lbxDSTables.Items.Count > 0)
                        {
                            lbxDSTables.SelectedIndex = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void tsbDeleteColumn_Click(object sender, EventArgs e)
        {
            DeleteCurrentSelectedColumn();
        }

        private void DeleteCurrentSelectedColumn()
        {
            try
            {
                if (lbxDSTables.SelectedIndex > -1 && lbxColumns.SelectedIndex > -1)
                {
                    // Saved before the removal, so the selection can stay at the same position
                    // afterwards.
                    int lastColumnIndex = lbxColumns.SelectedIndex;

                    if (MessageBox.Show(string.Format("Желаете удалить колонку \"{0}\"", lbxColumns.SelectedItem.ToString()),
                                        "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        _dataSet.Tables[lbxDSTables.SelectedItem.ToString()].Columns.Remove(lbxColumns.SelectedItem.ToString());
                        RefreshDisplayTableColumns(lbxDSTables.SelectedItem.ToString());
                        // For example, with three columns, deleting index 2 leaves two, so index 1
                        // is selected. Deleting the only column sets the index to -1, which clears
                        // the grid.
                        if (lbxColumns.Items.Count > lastColumnIndex)
                        {
                            lbxColumns.SelectedIndex = lastColumnIndex;
                        }
                        else
                            lbxColumns.SelectedIndex = lbxColumns.Items.Count - 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion

        /// <summary>
        /// Selects the first item whose text matches exactly. Setting SelectedIndex fires that
        /// list's SelectedIndexChanged handler, which loads the matching grids. Returns false and
        /// leaves the selection alone when nothing matches.
        /// </summary>
        private bool SelectListBoxItemByText(ListBox listBox, string text)
        {
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (listBox.Items[i].ToString() == text)
                {
                    listBox.SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        private void tsbUpColumn_Click(object sender, EventArgs e)
        {
            MoveColumn(MoveDirection.Up);
        }

        private void tsbDown_Click(object sender, EventArgs e)
        {
            MoveColumn(MoveDirection.Down);
        }
        private void MoveColumn(MoveDirection directon)
        {
            if (lbxColumns.SelectedIndex > -1)
            {
                try
                {
                    if (lbxDSTables.SelectedIndex > -1)
                    {
                        string table = lbxDSTables.SelectedItem.ToString();
                        string column = lbxColumns.SelectedItem.ToString();

                        // Copies the columns in ordinal order into a list, so the chosen column
                        // can be taken out and put back at its new position.
                        DataColumn[] cols = new DataColumn[_dataSet.Tables[table].Columns.Count];
                        _dataSet.Tables[table].Columns.CopyTo(cols, 0);

                        List<DataColumn> s_cols = new List<DataColumn>();

                        for (int i = 0; i < cols.Length; i++)
                            s_cols.Add(cols[i]);

                        DataColumn selected_column = null;
                        for (int i = 0; i < s_cols.Count; i++)
                            if (s_cols[i].ColumnName == column)
                            {
                                selected_column = s_cols[i];
                                s_cols.RemoveAt(i);
                                break;
                            }

                        // The insert index is worked out from the position before removal. With
                        // columns A, B, C and B selected (index 1), Up inserts at 0, giving B, A,
                        // C. Down inserts at 2, giving A, C, B.
                        s_cols.Insert(GetNextIndex(lbxColumns.SelectedIndex, directon),
                                       selected_column);

                        // The collection is cleared and refilled, because this is how the shown
                        // code reorders the columns.
                        _dataSet.Tables[table].Columns.Clear();
                        _dataSet.Tables[table].Columns.AddRange(s_cols.ToArray());

                        RefreshDisplayTableColumns(lbxDSTables.SelectedItem.ToString());
                        // Reselects the moved column by name, so repeated clicks keep moving the
                        // same column.
                        SelectListBoxItemByText(lbxColumns, column);
                    }
                            
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                }
            }

        }

        /// <summary>
        /// Keeps the result inside the list. Moving the first column up returns 0, and moving the
        /// last column down returns its own index, so the order does not change.
        /// </summary>
        private int GetNextIndex(int entryIndex, MoveDirection direction)
        {
            if (direction == MoveDirection.Up)
            {
                if (entryIndex == 0)
                {
                    return 0;
                }
                else
                    return entryIndex - 1;
            }
            else
            {
                if (entryIndex == lbxColumns.Items.Count - 1)
                    return entryIndex;
                else
                    return entryIndex + 1;
            }
        }

        private void lbxColumns_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        private void lbxColumns_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key does the same thing as the delete-column button, including the
            // confirmation prompt.
            if (e.KeyData == Keys.Delete)
            {
                DeleteCurrentSelectedColumn();
            }
        }

        #region Helper classes
        /// <summary>
        /// Holds one syscolumns row from GetTableColumns: the name, the type name, and the length
        /// after n-types are halved.
        /// </summary>
        private class DBColumn
        {
            private string _name;

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            private string _type;

            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }
            private int _length;

            public int Length
            {
                get { return _length; }
                set { _length = value; }
            }

            public bool IsLengthRequered
            {
                // True when the lowercased type text occurs anywhere inside the comma-separated
                // string "char,nchar,varchar,nvarchar".
                get { return "char,nchar,varchar,nvarchar".IndexOf(this.Type.ToLower()) >= 0; }
            }

            public string InitProcedureParam
            {
                get
                {
                    // For example, Name "Title", Type "nvarchar" and Length 50 give "@Title
                    // NVARCHAR(50)". A length of -1 gives "(MAX)".
                    if (IsLengthRequered)
                        return "@" + Name + " " + Type.ToUpper() + "(" + (Length == -1 ? "MAX" : Length.ToString()) + ")";

                    else
                        return "@" + Name + " " + Type.ToUpper();
                }
            }
            public string ProcedureParam
            {
                get
                {
                    return "@" + Name;
                }
            }

            public bool IsSysColumn
            {
               get
               {
                   // Case-insensitive match against SysColumns, so "FLREGDATE" also counts as a
                   // system column.
                   foreach (string col in SysColumns)
                       if (string.Compare(col, this.Name, true) == 0)
                           return true;
                   return false;
               }
            }
            public string[] SysColumns = { "flRegDate", "flRegUserID", "flExecDate", "flExecUserID", "flOrderState" };
        }

        enum MoveDirection
        {
            Up,
            Down
        }
        #endregion
    }
}
