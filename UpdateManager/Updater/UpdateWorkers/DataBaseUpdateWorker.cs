using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using UpdateManager.Updater.Enums;
using UpdateManager.Updater.Exceptions;

namespace UpdateManager.Updater.UpdateWorkers
{
    /// <summary>
    /// DataBaseUpdateWorker реализует метод загрузки обновления, получая файлы из базы данных, в соответствии со схемой базы обновлений (UpdateScheme.sql)
    /// </summary> 
    public class DataBaseUpdateWorker : IUpdateWorker
    {
        private SqlConnection _sqlConnection = null;
        private string _applicationName = "";
        private string _currentVersion = "1.0.0.0";
        /// <summary>
        /// Подключение к базе данных, в которой находятся файлы для обновления.
        /// </summary>
        public SqlConnection Connection
        {
            get { return _sqlConnection; }
            set { _sqlConnection = value; }
        }
        /// <summary>
        /// Имя обновляемого приложения.
        /// </summary>
        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }
      
        #region IUpdateWorker Members
        /// <summary>
        /// Возвращает true, если обновление доступно, и false, если обновления нет.
        /// Если обновлений нет, можно не проверять список файлов <see cref="GetFileList"/> и не получать файл <see cref="GetFile(System.Object)"/>
        /// </summary>
        public bool IsUpdateExist()
        {
            string updateVersion = GetUpdateVersion();
            // A missing row or a NULL version is an error here, not "no update".
            if (updateVersion == null || Convert.IsDBNull(updateVersion))
                throw new UpdateAbsentException("На сервере нет данных об обновляемой программе.");
            // An update exists only when the server version is strictly greater than the current
            // one.
            return VersionComparer.Compare(updateVersion.Trim(), GetCurrentVersion()) > 0;
        }
        /// <summary>
        /// Текущая версия программы.
        /// </summary>
        public string CurrentVersion
        {
            get { return _currentVersion; }
            set { _currentVersion = value; }
        }
        /// <summary>
        /// Получает текущую версию приложения.
        /// </summary>
        public virtual string GetCurrentVersion()
        {
            return CurrentVersion;
        }
        /// <summary>
        /// Получает версию обновления из БД.
        /// </summary>
        public virtual string GetUpdateVersion()
        {
            SqlCommand command = new SqlCommand();
            command.CommandText = "SELECT flVersion FROM tbUpdate WHERE flApplication = @flApplication";
            command.Connection = Connection;

            object result;
            try
            {
                command.Parameters.AddWithValue("@flApplication", ApplicationName);
                // The connection must be closed before the call, since Open throws on an open
                // connection. The finally block closes it even when the query fails.
                Connection.Open();
                result = command.ExecuteScalar();
            }
            finally
            {
                Connection.Close();
            }
            // ExecuteScalar gives null for no rows and DBNull for a NULL column; both become null.
            return result == null || Convert.IsDBNull(result) ? null : result.ToString();
        }

        /// <summary>
        /// Выдаёт список файлов для обновления.
        /// </summary>
        /// <returns>Список файлов, закидываемых в менеджер обновлений.</returns>
        public List<UpdateFileInfo> GetFileList()
        {
            DataTable data = new DataTable("tbUpdateFiles");
            List<UpdateFileInfo> fileList = new List<UpdateFileInfo>();

            SqlCommand command = new SqlCommand();
            // Both tables have flID. The adapter keeps the first one, from tbUpdateFiles since it
            // is listed first, under that name and renames the other.
            command.CommandText = "SELECT * FROM tbUpdateFiles alFiles INNER JOIN tbUpdate alUpdate ON (alFiles.flUpdateID = alUpdate.flID AND alUpdate.flApplication = @flApplication)";
            command.Parameters.AddWithValue("@flApplication", ApplicationName);
            command.Connection = Connection;
            SqlDataAdapter adapter = new SqlDataAdapter(command);
            // Fill opens and closes the connection itself when it is closed.
            adapter.Fill(data);

            for (int i = 0; i < data.Rows.Count; i++)
            {
                UpdateFileInfo fileInfo = new UpdateFileInfo();
                fileInfo.FileID = data.Rows[i]["flID"];
                fileInfo.FileName = data.Rows[i]["flFileName"].ToString().Trim();
                // A NULL path becomes an empty string, which places the file directly in the
                // application folder.
                fileInfo.Path = data.Rows[i]["flPath"].ToString().Trim();
                // The cast requires a bigint value; NULL or any other type throws
                // InvalidCastException.
                fileInfo.Hash = (long)data.Rows[i]["flHash"];
                // Every file is compared by hash, so unchanged local files are not downloaded
                // again.
                fileInfo.OverrideMode = FileOverrideMode.HashMismatch;
                fileList.Add(fileInfo);
            }
            return fileList;
        }
        /// <summary>
        /// Возвращает файл по его ИД.
        /// Файлы возвращаются в виде массива байт.
        /// </summary>
        /// <param name="fileID">ИД файла.</param>
        /// <returns>Массив байтов с загружаемым файлом.</returns>
        public byte[] GetFile(object fileID)
        {
            SqlCommand command = new SqlCommand();
            command.CommandText = "SELECT flFile FROM tbUpdateFiles WHERE flID = @flFileID";
            command.Connection = Connection;

            object result;
            try
            {
                Connection.Open();
                command.Parameters.AddWithValue("@flFileID", fileID);
                result = command.ExecuteScalar();
            }
            finally
            {
                Connection.Close();
            }

            // This plain exception reaches the conflict handling in DoUpdate, where the user may
            // retry or cancel.
            if (result == null || Convert.IsDBNull(result))
                throw new Exception("На сервере отсутствует файл для обновления.");

            // The cast requires a binary column.
            return  (byte[])result;
        }


        #endregion
    }

}
