using System;
using System.IO;
using ReportsDesign.Storage.Publications;
using PluginSdk.Persistance;
using ReportsDesign.Storage.PublicationManagers;
using System.Data.SqlClient;
using DBStoreInterfaces;
using System.Data;
using ReportsDesign.Storage.Published;
using PluginSdk.Tools;
using ReportContentManaging.Tools;

namespace ReportsDesign.Storage.DBPublication
{
    /// <summary>
    /// Менеджер публикаций плагинов генератора отчетов с использованием таблиц базы данных 
    /// для хранения информации о публикациях и установочных пакетах плагинов
    /// </summary>
    public class PluginsDBPublicationManager : IPluginsPublicationManager
    {
        #region Приватные переменные, в которых хранятся параметры подключения к БД
        /// <summary>
        /// Имя таблицы, в которой хранятся ссылки на файлы, опубликованные в данный момент
        /// </summary>
        private string _publicationsTableName = "tbCurrentPublicationIds";

        /// <summary>
        /// Имя поля, в котором хранятся ссылки на актуальные файлы
        /// </summary>
        private string _publicationsLinkedIdFieldName = "flPluginsPublicationId";

        /// <summary>
        /// Имя таблицы, в которой хранятся, связанные с версиями публикаций файлы
        /// </summary>
        private string _tableName= "tbPluginsPublications";

        /// <summary>
        /// Имя первичного ключа. Используется для установки связи с таблицей публикаций
        /// </summary>
        private string _idFieldName= "flId";

        /// <summary>
        /// Имя поля, в котором хранится данные о публикации
        /// </summary>
        private string _infoFieldName= "flPluginsPublicationInfo";

        /// <summary>
        /// Содержимое публикации
        /// </summary>
        private string _contentFieldName= "flPluginsPublicationContent";


        /// <summary>
        /// Таблица, в которой хранятся пакеты на установку публикаций
        /// </summary>
        private string _packetsTableName= "tbPluginsInstallPackets";

        /// <summary>
        /// Поле, в котором хранится ссылка на публикацию для которой предназначен данный пакет
        /// </summary>
        private string _packetsLinkedIdFielsName= "flPluginsPublicationId";

        /// <summary>
        /// Имя поля, в котором хранится Id изделия, для которого предназначен пакет
        /// </summary>
        private string _packetsIdFieldName= "flPluginId";

        /// <summary>
        /// Поле, в котором хранится информация о пакете
        /// </summary>
        private string _packetsContentFieldName= "flPluginInstallPacket";
#endregion

        /// <summary>
        /// Имя таблицы, в которой хранятся ссылки на файлы, опубликованные в данный момент
        /// </summary>
        public string PublicationsTableName { get { return _publicationsTableName; } set { _publicationsTableName = value; } }

        /// <summary>
        /// Имя поля, в котором хранятся ссылки на актуальные файлы
        /// </summary>
        public string PublicationsLinkedIdFieldName { get { return _publicationsLinkedIdFieldName; } set { _publicationsLinkedIdFieldName = value; } }

        /// <summary>
        /// Имя таблицы, в которой хранятся, связанные с версиями публикаций файлы
        /// </summary>
        public string TableName { get { return _tableName; } set { _tableName = value; } }

        /// <summary>
        /// Имя первичного ключа. Используется для установки связи с таблицей публикаций
        /// </summary>
        public string IdFieldName { get { return _idFieldName; } set { _idFieldName = value; } }

        /// <summary>
        /// Имя поля, в котором хранится данные о публикации
        /// </summary>
        public string InfoFieldName { get { return _infoFieldName; } set { _infoFieldName = value; } }

        /// <summary>
        /// Содержимое публикации
        /// </summary>
        public string ContentFieldName { get { return _contentFieldName; } set { _contentFieldName = value; } }


        /// <summary>
        /// Таблица, в которой хранятся пакеты на установку публикаций
        /// </summary>
        public string PacketsTableName { get { return _packetsTableName; } set { _packetsTableName = value; } }

        /// <summary>
        /// Поле, в котором хранится ссылка на публикацию для которой предназначен данный пакет
        /// </summary>
        public string PacketsLinkedIdFieldName { get { return _packetsLinkedIdFielsName; } set { _packetsLinkedIdFielsName = value; } }

        /// <summary>
        /// Имя поля, в котором хранится Id изделия, для которого предназначен пакет
        /// </summary>
        public string PacketsIdFieldName { get { return _packetsIdFieldName; } set { _packetsIdFieldName = value; } }

        /// <summary>
        /// Поле, в котором хранится информация о пакете
        /// </summary>
        public string PacketsContentFieldName { get { return _packetsContentFieldName; } set { _packetsContentFieldName = value; } }




        /// <summary>
        /// Only one of these two fields is set, depending on which constructor was used; the other
        /// stays null.
        /// </summary>
        private readonly string _connectionString = null;
        /// <summary>
        /// When this is set, _connectionString is null and every method runs on the translator's
        /// connection, which it leaves open.
        /// </summary>
        private readonly ICommandTranslator _commandTranslator = null;


        /// <summary>
        /// Конструирует новый объект управления данными публикации в какой либо БД
        /// Поиск идентификаторов актуальных публикаций осуществляется непосредственно в 
        /// соответствии со свойствами, установленными в классе
        /// </summary>
        /// <param name="connectionString"></param>
        public PluginsDBPublicationManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Конструирует новый объект управления данными публикации в какой либо БД.
        /// Поиск идентификаторов актуальных публикаций осуществляется через внешний объект
        /// </summary>
        /// <param name="commandTranslator"></param>
        public PluginsDBPublicationManager(ICommandTranslator commandTranslator)
        {
            _commandTranslator = commandTranslator;
        }

        /// <summary>
        /// Выдает команду выделения данных с указанным именем из актуальных публикаций
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private string GetCommandSelectPublicationField(string fieldName)
        {
            // Table and field names are pasted into the text inside brackets, not passed as
            // parameters, so the configurable names must not contain ']'. Example: fieldName
            // "flId" gives select [flId] from [tbPluginsPublications] inner join
            // [tbCurrentPublicationIds] on
            // [tbPluginsPublications].[flId]=[tbCurrentPublicationIds].[flPluginsPublicationId].
            return string.Format("select [{0}] from [{1}] inner join [{2}] on [{1}].[{3}]=[{2}].[{4}]"
                , fieldName, TableName, PublicationsTableName, IdFieldName, PublicationsLinkedIdFieldName);
        }

        /// <summary>
        /// Возвращает идентификатор актуальной публикации
        /// </summary>
        /// <returns></returns>
        public string GetPublicationId()
        {
            using (SqlCommand connectionCommand = new SqlCommand())
            {
                string command = GetCommandSelectPublicationField(IdFieldName);
                // The translator's connection, or a new one opened from the connection string.
                SqlConnection con = initCommand(connectionCommand).Connection;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(command, con))
                    {
                        // Only the first joined row is read. The id column is read with GetInt32,
                        // so it must be an int column.
                        using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                        {
                            // A null return means no publication is current, either because the
                            // pointer table is empty or because it points at a missing row.
                            if (!reader.Read()) return null;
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


        /// <summary>
        /// Публикует текущее состояние менеджера публикаций в БД
        /// </summary>
        /// <param name="manager"></param>
        public void Publicate(PublicationsManager manager)
        {
            // Checked before any connection is opened, so an empty manager leaves the database
            // untouched.
            IPublicationDescription pubDescr = manager.GetCurrentPublicationDescription();
            if (pubDescr == null)
                throw new Exception("Нет опубликованных модулей для заливки в БД");

            using (SqlCommand connectionCommand = new SqlCommand())
            {
                // The translator's connection, or a new one opened from the connection string.
                SqlConnection con = initCommand(connectionCommand).Connection;
                try
                {
                    string tableName = TableName;
                    string idFieldName = IdFieldName;
                    string infoFieldName = InfoFieldName;
                    string contentFieldName = ContentFieldName;

                    // Определяем идентификатор для новой записи
                    int freeId = DBTools.GetFreeId(con, tableName, idFieldName);

                    string command;
                    // Заливаем информацию о публикации и общий контент
                    using (MemoryStream infoOutputStream = new MemoryStream())
                    {
                        using (MemoryStream contentOutputStream = new MemoryStream())
                        {
                            // Копируем данные в поток вывода
                            PublicationDescription description = new PublicationDescription(pubDescr);
                            // The description goes in as serialized XML bytes.
                            // GetPublicationDescription reads it back with the same XmlStorer
                            // type, so the two must stay in step.
                            XmlStorer<PublicationDescription>.SaveTo(description, infoOutputStream);
                            // Rewound here, but ToArray below copies the whole buffer whatever the
                            // position, so the position does not matter for the insert.
                            infoOutputStream.Position = 0;

                            using (Stream manStream = manager.GetCurrentPublicationContent())
                            {
                                FileSystemTools.CopyStream(manStream, contentOutputStream);
                            }
                            contentOutputStream.Position = 0;

                            // The parameter names are the field names prefixed with '@', which is
                            // why the SqlParameter names below must be exactly these field names.
                            command = string.Format("insert into [{0}] ([{1}],[{2}],[{3}]) values (@{1},@{2},@{3})"
                                , tableName, idFieldName, infoFieldName, contentFieldName);
                            using (SqlCommand cmd = new SqlCommand(command, con))
                            {
                                cmd.Parameters.Add(new SqlParameter(idFieldName, freeId));
                                cmd.Parameters.Add(new SqlParameter(infoFieldName, infoOutputStream.ToArray()));
                                cmd.Parameters.Add(new SqlParameter(contentFieldName, contentOutputStream.ToArray()));

                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    // Заливаем пакеты на установку для каждого плагина
                    string packetsTable = PacketsTableName;
                    string packetsLinkedIdName = PacketsLinkedIdFieldName;
                    string packetsPluginIdName = PacketsIdFieldName;
                    string packetsContentName = PacketsContentFieldName;


                    // The content is opened a second time and unpacked to a temporary folder, so
                    // that the plugin list can be read the same way a client would read it. The
                    // folder is removed when the holder is disposed.
                    using (TempDirectoryHolder tempDir = new TempDirectoryHolder())
                    {
                        string packetFilePath = Path.Combine(tempDir.DirectoryPath, "content.zip");
                        string extractPath = Path.Combine(tempDir.DirectoryPath, "ContentDir");

                        // Сохраняем содержимое в файл
                        using (FileStream stream = new FileStream(packetFilePath, FileMode.Create))
                        {
                            using (Stream s = manager.GetCurrentPublicationContent())
                            {
                                FileSystemTools.CopyStream(s, stream);
                            }
                        }

                        // Читаем информацию о доступных плагинах. Они будут помещены в БД
                        PacketManager.ExtractPacketToFolder(packetFilePath, extractPath);
                        // This goes through the public constructor, which loads
                        // PublicationDescription.xml and throws if the unpacked content lacks it.
                        SinglePublication pub = new SinglePublication(extractPath);


                        command = string.Format("insert into [{0}] ([{1}],[{2}],[{3}]) values (@{1},@{2},@{3})"
                                , packetsTable, packetsLinkedIdName, packetsPluginIdName, packetsContentName);
                        // One command is prepared once and reused for every plugin; only the id
                        // and content values change on each pass.
                        using (SqlCommand cmd = new SqlCommand(command, con))
                        {
                            cmd.Parameters.Add(new SqlParameter(packetsLinkedIdName, freeId));
                            cmd.Parameters.Add(new SqlParameter(packetsPluginIdName, string.Empty));
                            // These are placeholder values; they fix the parameter names and are
                            // overwritten before every execution.
                            cmd.Parameters.Add(new SqlParameter(packetsContentName, new byte[1]));

                            foreach (IPublicatedPluginInfo plugin in pub.GetPlugins())
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    string id = plugin.Id;
                                    // Each plugin must have an install packet in the manager. The
                                    // whole packet is buffered in memory before it is inserted.
                                    using (Stream s = manager.GetCurrentPublicationPluginInstallPacket(id))
                                    {
                                        FileSystemTools.CopyStream(s, stream);
                                    }

                                    cmd.Parameters[packetsPluginIdName].Value = id;
                                    cmd.Parameters[packetsContentName].Value = stream.ToArray();

                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    // Делаем текущей опубликованной версией текущую
                    string pubTableName = PublicationsTableName;
                    string pubLinkedIdName = PublicationsLinkedIdFieldName;

                    // This updates every row of the pointer table without a where clause, so the
                    // table is expected to hold exactly one row. If it is empty, nothing becomes
                    // current and the delete steps below still remove all older publications.
                    command = string.Format("update [{0}] set {1} = {2}", pubTableName, pubLinkedIdName, freeId);
                    using (SqlCommand cmd = new SqlCommand(command, con))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    // Удаляем старые записи
                    command = string.Format("delete from {0} where {1} <> {2}"
                        , tableName, idFieldName, freeId);
                    using (SqlCommand cmd = new SqlCommand(command, con))
                    {
                        cmd.ExecuteNonQuery();
                    }


                    command = string.Format("delete from {0} where {1} <> {2}"
                        , packetsTable, packetsLinkedIdName, freeId);
                    using (SqlCommand cmd = new SqlCommand(command, con))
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

        /// <summary>
        /// With a translator, the translator supplies the connection and no new one is opened here.
        /// Without one, a fresh connection is opened for each call and belongs to the command.
        /// </summary>
        private SqlCommand initCommand(SqlCommand from)
        {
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

        /// <summary>
        /// Возвращает информацию о последней публикации
        /// </summary>
        /// <returns></returns>
        public PublicationDescription GetPublicationDescription()
        {
            string command = GetCommandSelectPublicationField(InfoFieldName);
            SqlCommand cmd = new SqlCommand(command);
            cmd = initCommand(cmd);
            try
            {
                // The reader is closed before the finally block, so a translator's connection is
                // free for its next command.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    if (!reader.Read())
                        throw new Exception("Информация о публикации отсутствует");

                    // The whole binary value is loaded into memory; SequentialAccess gives no
                    // streaming gain here because only one column is read.
                    using (MemoryStream stream = new MemoryStream(reader.GetSqlBinary(0).Value))
                    {
                        return XmlStorer<PublicationDescription>.LoadFrom(stream);
                    }
                }
            }
            finally
            {
                disposeCommand(cmd);
            }
        }

        /// <summary>
        /// Загружает содержимое актуальной публикации, в указанный поток
        /// </summary>
        public void GetPublicationContent(Stream outputStream)
        {
            if (outputStream == null) throw new ArgumentNullException("outputStream");

            string command = GetCommandSelectPublicationField(ContentFieldName);
            SqlCommand cmd = new SqlCommand(command);
            cmd = initCommand(cmd);
            try
            {
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    if (!reader.Read())
                        throw new Exception("Информация о публикации отсутствует");

                    using (MemoryStream stream = new MemoryStream(reader.GetSqlBinary(0).Value))
                    {
                        FileSystemTools.CopyStream(stream, outputStream);
                    }
                }
            }
            finally
            {
                disposeCommand(cmd);
            }
        }

        /// <summary>
        /// Загружает установочный пакет для плагина, с указанным идентификатором из актуальной публикации
        /// </summary>
        /// <param name="pluginId"></param>
        /// <param name="outputStream"></param>
        public void GetPublicatedPluginInstallPacket(string pluginId, Stream outputStream)
        {
            if (outputStream == null) throw new ArgumentNullException("outputStream");

            // The packet is looked up only within the current publication, through the pointer
            // join, and matched by plugin id through the parameter. Example: pluginId "A" selects
            // [flPluginInstallPacket] where [tbPluginsInstallPackets].[flPluginId]=@flPluginId.
            string command = string.Format("select [{0}] from [{1}] inner join [{2}] on [{1}].[{3}]=[{2}].[{4}] where [{1}].[{5}]=@{5}"
                            , PacketsContentFieldName, PacketsTableName, PublicationsTableName, PacketsLinkedIdFieldName
                            , PublicationsLinkedIdFieldName, PacketsIdFieldName);

            SqlCommand cmd = new SqlCommand(command);
            // The parameter is added before initCommand, so a translated command is expected to
            // keep the parameter.
            cmd.Parameters.Add(new SqlParameter(PacketsIdFieldName, pluginId));
            cmd = initCommand(cmd);
            
            try
            {
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    // An unknown plugin id, or no current publication, ends in the same exception.
                    if (!reader.Read())
                        throw new Exception("Установочный пакет для указанного плагина отсутствует");

                    using (MemoryStream stream = new MemoryStream(reader.GetSqlBinary(0).Value))
                    {
                        FileSystemTools.CopyStream(stream, outputStream);
                    }
                }
            }
            finally
            {
                disposeCommand(cmd);
            }
        }
    }
}
