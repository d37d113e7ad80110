/*
 * An IDBSource held entirely in memory: it creates, adds, updates, removes and finds rows of a
 * DataSet by table name, with no database behind it. Rows are matched on key columns. Save takes
 * those columns from the IdentifiersManager, while Delete and Load take them from the key values
 * the caller passes. When no row matches, the method throws ConstraintException and changes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource
{
    public class DBDataSetSource : IDBSource
    {
        #region Fileds

        private DataSet _dsSource = null;
        /// <summary>
        /// Supplies the key columns for each table. The constructor leaves it null, so it must be
        /// set before an existing row is saved.
        /// </summary>
        private IDBIdentifiersManager _idManager = null;

        #endregion

        #region Constructors

        public DBDataSetSource(DataSet source)
        {
            _dsSource = source;
        }

        #endregion

        #region Properties

        public DataSet Source
        {
            get { return _dsSource; }
            set { _dsSource = value; }
        }

        #endregion

        #region Implementation IDBSource

        public DataRow New(string tableName)
        {
            // The new row is detached and joins the table only when Save is called with isNew
            // true. An unknown table name yields a null table here, which throws
            // NullReferenceException.
            return _dsSource.Tables[tableName].NewRow();
        }

        public void Save(string tableName, DataRow savingRow, bool isNew)
        {
            if (isNew) 
                _dsSource.Tables[tableName].Rows.Add(savingRow);
            else
            {
                string[] keyFields = IdentifiersManager.GetKeyFields(tableName);
                KeyValue[] keyValues = IdentifiersManager.NewIDs(tableName);
                bool find = false;

                // The first row whose key columns all equal the saving row's is overwritten. For
                // example, with keys {Id} and a saving row whose Id is 7, the row with Id 7
                // receives every value. Equals compares boxed values, so an int 7 does not match a
                // long 7.
                foreach (DataRow row in _dsSource.Tables[tableName].Rows)
                {
                    bool matches = true;
                    for (int i = 0; i < keyFields.Length; i++)
                    {
                        if (!row[keyFields[i]].Equals(savingRow[keyFields[i]]))
                        {
                            matches = false;
                            break;
                        }
                    }
                    if (matches)
                    {
                        DataColumnCollection cols = _dsSource.Tables[tableName].Columns;
                        for (int i = 0; i < cols.Count; i++)
                        {
                            // Every column is copied, keys included. Indexing savingRow by this
                            // table's DataColumn throws unless savingRow belongs to the same
                            // table, as rows from New do.
                            row[cols[i]] = savingRow[cols[i]];
                        }
                        find = true;
                        break;
                    }
                }
                // No row matched, so the table is unchanged and the saving row is not added.
                if(!find) throw new ConstraintException("DBDataSetSource: Не удалось сохранить запись. Изменение внесены не были.");
            }
        }

        public void Delete(string tableName, KeyValue[] keyValues)
        {
            bool find = false;
            // Only the first matching row is removed. With an empty key array every row matches,
            // so the first row in the table goes.
            for (int i = 0; i < _dsSource.Tables[tableName].Rows.Count; i++)
            {
                DataRow row = _dsSource.Tables[tableName].Rows[i];
                bool matches = true;
                for (int j = 0; j < keyValues.Length; j++)
                {
                    if (!row[keyValues[j].Key].Equals(keyValues[j].Value))
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches)
                {
                    // Rows.Remove detaches the row outright instead of marking it Deleted, so
                    // GetChanges will not report the removal.
                    _dsSource.Tables[tableName].Rows.Remove(row);
                    find = true;
                    break;
                }
            }
            if (!find) throw new ConstraintException("DBDataSetSource: Не удалось удалить запись. Изменение внесены не были.");
        }

        public DataRow Load(string tableName, KeyValue[] keyValues)
        {
            // The table's own row is returned, not a copy, so edits to it change the DataSet
            // directly. With an empty key array, the first row is returned.
            for (int i = 0; i < _dsSource.Tables[tableName].Rows.Count; i++)
            {
                DataRow row = _dsSource.Tables[tableName].Rows[i];
                bool matches = true;
                for (int j = 0; j < keyValues.Length; j++)
                {
                    if (!row[keyValues[j].Key].Equals(keyValues[j].Value))
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches)
                    return row;
            }
            throw new ConstraintException("DBDataSetSource: Искомая запись не найдена.");
        }

        public IDBIdentifiersManager IdentifiersManager
        {
            get { return _idManager; }
            set { _idManager = value; }
        }
        #endregion
    }
}
