/*
 * Stores published compiled references in a database. Each publication is a row in the
 * publications table holding an int id, the serialized info and the packet bytes. A separate
 * pointer table holds the id of the current publication. Readers join the two tables, so they only
 * ever see the row that the pointer names. PublicateReference inserts a new row under the next id,
 * points every pointer row at it, and then deletes all other publication rows. Every database
 * method gets its connection from initCommand and releases it with disposeCommand in a finally
 * block, so the two calls must always be paired.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ProjectFramework.References;
using ReportContentManaging.Tools;
using ReportsDesign.Storage.PublicationManagers;
using ReportsDesign.Storage.References;
using DBStoreInterfaces;

namespace ReportsDesign.Storage.DBPublication
{
    /// <summary>
    /// Менеджер публикаций, хранящий информацию в таблицах базы данных. 
    /// </summary>
    public class ReferencesDBPublicationManager :IReferencesPublicationManager
    {
        #region Properties

        /// <summary>
        /// The table and field names are read each time a query is built, so changing them affects
        /// only later calls.
        /// </summary>
        private string _publicationsTableName = "tbCurrentPublicationIds";
        public string PublicationsTableName
        {
            get { return _publicationsTableName; }
            set { _publicationsTableName = value; }
        }

        private string _publicationsLinkedIdFieldName = "flReferencesPublicationId";
        public string PublicationsLinkedIdFieldName
        {
            get { return _publicationsLinkedIdFieldName; }
            set { _publicationsLinkedIdFieldName = value; }
        }

        private string _tableName = "tbReferencesPublications";
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        private string _idFieldName = "flId";
        public string IdFieldName
        {
            get { return _idFieldName; }
            set { _idFieldName = value; }
        }

        private string _infoFieldName = "flReferencesInfo";
        public string InfoFieldName
        {
            get { return _infoFieldName; }
            set { _infoFieldName = value; }
        }

        private string _packetFieldName = "flReferencesPacket";
        public string PacketFieldName
        {
            get { return _packetFieldName; }
            set { _packetFieldName = value; }
        }

        /// <summary>
        /// Exactly one of these two fields is set, depending on the constructor used; initCommand
        /// and disposeCommand choose their path by testing the translator for null.
        /// </summary>
        private readonly string _connectionString = null;
        private readonly ICommandTranslator _commandTranslator = null;
        #endregion

        #region Initialization        
        /// <summary>
        /// The translator stays null here, so every call opens its own connection from this string
        /// and disposes it afterwards.
        /// </summary>
        public ReferencesDBPublicationManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// With this constructor the connection string stays null; every method runs on the
        /// translator's connection, which it leaves open.
        /// </summary>
        public ReferencesDBPublicationManager(ICommandTranslator commandTranslator)
        {
            _commandTranslator = commandTranslator;
        }
        #endregion

        public string GetPublicationId()
        {
            // This command only carries a connection; the query itself runs on a separate command
            // bound to that connection.
            using (SqlCommand connectionCommand = new SqlCommand())
            {
                string cmdSelectField = this.GetCommandSelectField(IdFieldName);
                // The translator's connection, or a new one opened from the connection string.
                SqlConnection connection = initCommand(connectionCommand).Connection;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdSelectField, connection))
                    {
                        using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
                        {
                            // No row means the pointer table is empty or its id matches no
                            // publication row, and the method then returns null instead of
                            // throwing.
                            if (!reader.Read())
                            {
                                return null;
                            }
                            // GetInt32 does no conversion, so the id column must be an SQL int.
                            return reader.GetInt32(0).ToString();
                        }
                    }
                }
                finally
                {
                    disposeCommand(connectionCommand);
                }
            }
        }        

        private string GetCommandSelectField(string fieldName)
        {
            string table = TableName;
            string idField = IdFieldName;
            string publTable = PublicationsTableName;
            string publField = PublicationsLinkedIdFieldName;            
            // With the default names and fieldName "flId", this gives: select [flId] from
            // [tbReferencesPublications] inner join [tbCurrentPublicationIds] on
            // [tbReferencesPublications].[flId]=[tbCurrentPublicationIds].[flReferencesPublicationId].
            return string.Format("select [{0}] from [{1}] inner join [{2}] on [{1}].[{3}]=[{2}].[{4}]",
                fieldName, table, publTable, idField, publField);
        }

        /// <summary>Метод подготавливает команду к выполнению: передает ее транслятору команд
        /// либо открывает для нее новое соединение</summary>
        /// <param name="from">Исходная команда</param>
        /// <returns>Команда, готовая к выполнению</returns>
        private SqlCommand initCommand(SqlCommand from)
        {
            // Callers must use the returned command rather than the one they passed in, because
            // the translator may return a different object.
            if (_commandTranslator != null)
                return _commandTranslator.TranslateCommand(from);
            from.Connection = new SqlConnection(_connectionString);
            from.Connection.Open();
            return from;
        }

        private void disposeCommand(SqlCommand cmd)
        {
            // Only the connection opened by initCommand is disposed; the translator's stays its own.
            if (_commandTranslator == null)
                cmd.Connection.Dispose();
            cmd.Dispose();
        }

        public CompiledReferenceInfo GetCurrentReferencesInfo()
        {            
            string cmdSelectField = GetCommandSelectField(InfoFieldName);
            SqlCommand cmd = new SqlCommand(cmdSelectField);
            cmd = initCommand(cmd);
            try
            {
                // The select returns one column, so SequentialAccess still allows reading column 0
                // in a single pass.
                using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
                {
                    if (!reader.Read())
                    {
                        // This is reached when no current publication is selected; unlike
                        // GetPublicationId, the method throws instead of returning null.
                        throw new Exception("Справочники не опубликованы");
                    }
                    // The whole binary value is loaded into memory; if the column is NULL,
                    // SqlBinary.Value throws.
                    using (MemoryStream mem = new MemoryStream(reader.GetSqlBinary(0).Value))
                    {
                        // PublicateReference writes this column with XmlStorer.SaveTo, so the same
                        // serializer reads it back here.
                        return XmlStorer<CompiledReferenceInfo>.LoadFrom(mem);
                    }
                }
            }
            finally
            {
                disposeCommand(cmd);
            }
        }

        public void GetCurrentCompiledReferencesPacket(Stream writeableStream)
        {
            // The argument is checked before a connection is opened, so a null stream never
            // touches the database.
            if (writeableStream == null)
                throw new ArgumentNullException("writeableStream");
            
            string cmdSelectField = GetCommandSelectField(PacketFieldName);
            SqlCommand cmd = new SqlCommand(cmdSelectField);
            cmd = initCommand(cmd);
            try
            {
                using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
                {
                    if (!reader.Read())
                    {
                        throw new Exception("Справочники не опубликованы");
                    }
                    using (MemoryStream mem = new MemoryStream(reader.GetSqlBinary(0).Value))
                    {
                        // The stored packet bytes are copied unchanged into the caller's stream.
                        FileSystemTools.CopyStream(mem, writeableStream);
                    }
                }
            }
            finally
            {
                disposeCommand(cmd);
            }
        }

        public void PublicateReference(string compiledReferencesPacketFile)
        {
            using (FileStream packetStream = FileSystemTools.OpenFileReadonly(compiledReferencesPacketFile))
            {
                using (MemoryStream infoStream = new MemoryStream())
                {
                    using (MemoryStream packetMemStream = new MemoryStream())
                    {
                        using (TempDirectoryHolder unpacketed = new TempDirectoryHolder())
                        {
                            using (SqlCommand connectionCommand = new SqlCommand())
                            {
                                // The packet is unpacked into a temporary folder only so that its
                                // reference info can be read; the temporary copy is not stored.
                                PacketManager.ExtractPacketToFolder(compiledReferencesPacketFile, unpacketed.DirectoryPath);
                                CompiledReference reference = new CompiledReference(unpacketed.DirectoryPath);
                                CompiledReferenceInfo info = new CompiledReferenceInfo(reference.Info);

                                // The translator's connection, or a new one opened from the
                                // connection string.
                                SqlConnection connection = initCommand(connectionCommand).Connection;
                                try
                                {
                                    string publicationTable = TableName;
                                    string idFieldName = IdFieldName;
                                    string infoFieldName = InfoFieldName;
                                    string packetFieldName = PacketFieldName;
                                    // The new id is one more than the current maximum, so it
                                    // cannot collide with an existing row at the moment it is
                                    // read.
                                    int id = DBTools.GetFreeId(connection, publicationTable, idFieldName);
                                    XmlStorer<CompiledReferenceInfo>.SaveTo(info, infoStream);
                                    infoStream.Position = 0;
                                    // The database receives the whole packet file from its first
                                    // byte.
                                    packetStream.Position = 0;
                                    FileSystemTools.CopyStream(packetStream, packetMemStream);
                                    string commandText = string.Format("insert into [{0}] ([{1}],[{2}],[{3}]) values (@{1},@{2},@{3})", 
                                        publicationTable, idFieldName, infoFieldName, packetFieldName);
                                    using (SqlCommand cmd = new SqlCommand(commandText, connection))
                                    {
                                        // The parameter names are the field names, the same names
                                        // used for the @ placeholders in the insert text above.
                                        cmd.Parameters.Add(new SqlParameter(idFieldName, id));
                                        cmd.Parameters.Add(new SqlParameter(infoFieldName, infoStream.ToArray()));
                                        cmd.Parameters.Add(new SqlParameter(packetFieldName, packetMemStream.ToArray()));
                                        cmd.ExecuteNonQuery();
                                    }
                                    string publicationsTable = PublicationsTableName;
                                    string publicationsField = PublicationsLinkedIdFieldName;
                                    // The update has no where clause, so it repoints every row of
                                    // the pointer table; if that table is empty, no row is updated
                                    // and the readers still find nothing.
                                    commandText = string.Format("update [{0}] set {1} = {2}", publicationsTable, publicationsField, id);
                                    using (SqlCommand cmd = new SqlCommand(commandText, connection))
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                    // This runs after the pointer update. Deleting first would
                                    // remove the row that the pointer still names, leaving readers
                                    // with no current publication until the update ran.
                                    commandText = string.Format("delete from {0} where {1} <> {2}", publicationTable, idFieldName, id);
                                    using (SqlCommand cmd = new SqlCommand(commandText, connection))
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                finally
                                {
                                    disposeCommand(connectionCommand);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    internal static class DBTools
    {
        /// <summary>Метод определяет свободный идентификатор, который можно записать в таблицу, причем свободный он или нет - определяется максимальным идентификатором таблицы</summary>
        public static int GetFreeId(SqlConnection connection, string table, string intField)
        {
            // MAX returns a single value, or NULL when the table has no rows.
            SqlCommand cmd = new SqlCommand(string.Format("select max({0}) from {1}", intField, table), connection);
            object ret = cmd.ExecuteScalar();
            // An empty table yields DBNull, and the first id is then 1.
            if (ret is System.DBNull)
                return 1;
            // The cast requires an int column; for example, a maximum of 7 gives 8.
            return ((int)ret) + 1;
        }


    }
}
