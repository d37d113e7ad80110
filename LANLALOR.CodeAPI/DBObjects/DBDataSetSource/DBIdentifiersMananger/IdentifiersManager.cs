/*
 * Sends each key request for a table to the registered handler whose TableName matches, either to
 * generate new key values or to report key field names. Handlers live in a list that callers can
 * replace. If several handlers share a name, the first in list order wins, and an unknown table
 * raises ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.DBIdentifiersMananger
{
    public class IdentifiersManager : IDBIdentifiersManager
    {
        public List<TableIdentifierManagerBase> TableIdentifiers
        {
            get { return _tableIdentifiers; }
            set { _tableIdentifiers = value; }
        }
        private List<TableIdentifierManagerBase> _tableIdentifiers = new List<TableIdentifierManagerBase>();
        
        public KeyValue[] NewIDs(string tableName)
        {
            // The lookup is a linear, case-sensitive string comparison, so a table name that
            // differs only in case is not found.
            TableIdentifierManagerBase tableIdentifier = _tableIdentifiers.Find(
                delegate(TableIdentifierManagerBase tableIdentifiers) { return tableIdentifiers.TableName == tableName; });

            if (tableIdentifier == null)
            {
                throw new ArgumentException(
                    String.Format(
                        "IdentifiersManager: не найден обработчик генерации ключей для таблицы \"{0}\"",
                        tableName),
                    "tableName");
            }

            // Key generation is left entirely to the handler; this class keeps no counters of its
            // own.
            return tableIdentifier.GenID();
        }

        public string[] GetKeyFields(string tableName)
        {
            TableIdentifierManagerBase tableIdentifier = _tableIdentifiers.Find(
                delegate(TableIdentifierManagerBase tableIdentifiers) { return tableIdentifiers.TableName == tableName; });

            if (tableIdentifier == null)
            {
                throw new ArgumentException(
                    String.Format(
                        "IdentifiersManager: не найден обработчик генерации ключей для таблицы \"{0}\"",
                        tableName),
                    "tableName");
            }

            return tableIdentifier.KeyFields;
        }
    }
}
