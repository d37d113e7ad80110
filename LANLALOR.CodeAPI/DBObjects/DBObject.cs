/*
 * A record object that wraps one DataRow of a named table and moves it through an IDBSource. New
 * creates a detached row, Load fetches one by key, Save writes it after giving a new row fresh
 * IDs, and Delete removes it by its key columns. Before- and after-events surround each operation,
 * and setting Handled on BeforeSaving or BeforeDelete cancels that operation. DBSource and
 * TableName must be set before these calls, and the indexer and Columns need a row from New or
 * Load first.
 */
using System;
using System.ComponentModel;
using System.Data;
using LANLALOR.CodeAPI.DBControls.Providers;

namespace LANLALOR.CodeAPI.DBObjects
{
    public class DBObject : IDBObject
    {
        #region Fields

        /// <summary>
        /// The current record. It stays null until New or Load, and until then the indexer and
        /// Columns throw NullReferenceException.
        /// </summary>
        private DataRow _objectRow = null;
        private string _tableName = "";
        /// <summary>
        /// Decides whether Save adds or updates. New sets it, and Load and a completed Save clear
        /// it.
        /// </summary>
        private bool _isNew = false;
        private IDBSource _dbSource = null;

        #endregion

        #region Public

        #region Events

        public event HandledEventHandler BeforeSaving;
        protected virtual void OnBeforeSaving(HandledEventArgs e)
        {
            if (BeforeSaving != null) BeforeSaving(this, e);
        }

        public event EventHandler AfterSave;
        protected virtual void OnAfterSave(EventArgs e)
        {
            if (AfterSave != null) AfterSave(this, e);
        }

        public event EventHandler BeforeNew;
        protected virtual void OnBeforeNew(EventArgs e)
        {
            if (BeforeNew != null) BeforeNew(this, e);
        }

        public event EventHandler AfterNew;
        protected virtual void OnAfterNew(EventArgs e)
        {
            if (AfterNew != null) AfterNew(this, e);
        }

        public event EventHandler BeforeLoad;
        protected virtual void OnBeforeLoad(EventArgs e)
        {
            if (BeforeLoad != null) BeforeLoad(this, e);
        }

        public event EventHandler AfterLoad;
        protected virtual void OnAfterLoad(EventArgs e)
        {
            if (AfterLoad != null) AfterLoad(this, e);
        }

        public event HandledEventHandler BeforeDelete;
        protected virtual void OnBeforeDelete(HandledEventArgs e)
        {
            if (BeforeDelete != null) BeforeDelete(this, e);
        }

        public event EventHandler AfterDelete;
        protected virtual void OnAfterDelete(EventArgs e)
        {
            if (AfterDelete != null) AfterDelete(this, e);
        }

        #endregion
       
        #region Consturctors

        //Конструктор по умолчанию
        public DBObject() { }

        public DBObject(string tableName)
            : this()
        {
            _tableName = tableName;
        }

        #endregion

        #region Properties

        public IDBSource DBSource
        {
            get { return _dbSource; }
            set { _dbSource = value; }
        }
        public string[] KeyFields
        { 
            get
            {
                // KeyFields asks the IdentifiersManager afresh on every read, so it reflects the
                // manager's current setup.
                if (DBSource == null) throw new NullReferenceException("DBObject: DBSource null");
                return DBSource.IdentifiersManager.GetKeyFields(TableName); 
            }
        }
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }
        public object this[string columnName]
        {
            get { return _objectRow[columnName]; }
            set { _objectRow[columnName] = value; }
        }
        public DataColumnCollection Columns
        { get { return _objectRow.Table.Columns; } }


        #endregion

        #region Methods

        #region Virtual

        /// <summary>
        /// If the source throws, for example because no row matches, the previous row and IsNew
        /// stay as they were and AfterLoad is not raised.
        /// </summary>
        public virtual void Load(params KeyValue[] keyValues)
        {
            OnBeforeLoad(new EventArgs());
            _objectRow = DBSource.Load(TableName, keyValues);
            IsNew = false;
            OnAfterLoad(new EventArgs());
        }

        public virtual void New()
        {
            if (DBSource == null) throw new NullReferenceException("DBObject: New(). DBSource null");
            OnBeforeNew(new EventArgs());
            // The new row replaces the current one, so unsaved edits to the previous row are
            // dropped.
            _objectRow = DBSource.New(TableName);
            IsNew = true;
            OnAfterNew(new EventArgs());
        }

        public virtual void Save()
        {
            if (DBSource == null) throw new NullReferenceException("DBObject: Save(). DBSource null");
            #region Event
            // BeforeSaving is raised directly here, not through OnBeforeSaving, so an override of
            // OnBeforeSaving is not called on save. Delete works the same way.
            if (BeforeSaving != null)
            {
                HandledEventArgs hargs = new HandledEventArgs(false);
                BeforeSaving(this, hargs);
                // A handled event cancels the save: nothing is written, IsNew keeps its value and
                // AfterSave is not raised.
                if (hargs.Handled) return;
            }
            #endregion
            if (IsNew)
            {
                // Fresh IDs overwrite any key values set by hand. For example, if NewIDs returns
                // Id=42, the row is saved with 42 in its Id column.
                KeyValue[] newIds = DBSource.IdentifiersManager.NewIDs(TableName);
                for (int i = 0; i < newIds.Length; i++)
                {
                    _objectRow[newIds[i].Key] = newIds[i].Value;
                }
            }
            DBSource.Save(TableName, _objectRow, IsNew);
            // Cleared after the write, so the next Save updates the same record instead of adding
            // another.
            IsNew = false;
            OnAfterSave(new EventArgs());
        }

        public virtual void Delete()
        {
            if (DBSource == null) throw new NullReferenceException("DBObject: Delete(). DBSource null");
            #region Event
            if (BeforeDelete != null)
            {
                HandledEventArgs hargs = new HandledEventArgs(false);
                BeforeDelete(this, hargs);
                if (hargs.Handled) return;
            }
            #endregion
            // Key values are read from the current row, one per key field, so composite keys are
            // handled.
            KeyValue[] keyValue = new KeyValue[KeyFields.Length];
            for (int i = 0; i < keyValue.Length; i++)
            {
                keyValue[i] = new KeyValue(KeyFields[i], this[KeyFields[i]]);
            }
            // The object still holds the removed row afterwards, and IsNew is unchanged.
            DBSource.Delete(TableName, keyValue);
            OnAfterDelete(new EventArgs());
        }

        #endregion

        #endregion 

        #endregion

    }
}
