/*
 * Declares per-table row persistence: create, save new or existing, delete and load by key values,
 * plus the key manager used.
 */
using System.Data;

namespace LANLALOR.CodeAPI.DBObjects
{
    public interface IDBSource
    {
        DataRow New(string tableName);
        void Save(string tableName, DataRow savingRow, bool isNew);
        void Delete(string tableName, KeyValue[] keyValues);
        DataRow Load(string tableName, KeyValue[] keyValues);

        IDBIdentifiersManager IdentifiersManager { get; set; }
    }
}
