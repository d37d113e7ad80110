/*
 * Moves a file's bytes into and out of one column of a SQL Server row in BufferSize pieces, each
 * sent or fetched by its own command. UploadFile writes part 0 first to create or overwrite the
 * row, then appends the later parts. LoadFile asks GetFileLength for the stored size, then reads
 * consecutive offsets into a new local file. Every command opens the shared connection itself and
 * closes it in finally, so the connection must be closed when a public method is called, and it is
 * left closed afterwards, even after an error.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace ProjectFramework.DBTools
{
    public class DBLargeDataStoreHelper
    {
        /// <summary>
        /// Shared by upload and download, both for chunk size and for the offsets LoadFile
        /// computes; changing it affects every later call.
        /// </summary>
        public static int BufferSize = 8192;

        public static void UploadFile(string table, string dataColumn, string keyField, object rowId,
            string pathToFile, SqlConnection connection)
        {
            using (var fileStream = new FileStream(pathToFile, FileMode.Open, FileAccess.Read))
            {
                var i = 0;
                while (true)
                {
                    // Example with BufferSize 8192 and a 20000-byte file: parts 0, 1 and 2 carry
                    // 8192, 8192 and 3616 bytes, then chunkSize becomes 0 and the loop ends. An
                    // empty file sends nothing, so no row is created or cleared.
                    var chunkSize = (int)fileStream.Length - (int)fileStream.Position;
                    if (chunkSize > BufferSize) chunkSize = BufferSize;
                    if (chunkSize > 0)
                    {
                        var chunk = new byte[chunkSize];
                        for (var index = 0; index < chunk.Length; index++)
                            chunk[index] = (byte)fileStream.ReadByte();
                        // The first chunk inserts the row when none exists for rowId, or replaces
                        // the old content of the row; later chunks append to its end.
                        UpdateData(table, dataColumn, keyField, rowId,
                            chunk, i, BufferSize, connection);
                    }
                    else
                        break;
                    // i counts only sent chunks, because the else branch leaves the loop before
                    // the increment.
                    i++;
                }
            }
        }

        private static void UpdateData(string table, string dataColumn, string keyField, object rowId,
            byte[] data, int partNo, int size, SqlConnection connection)
        {
            var cmd = new SqlCommand(GetSqlScriptForWrite(table, dataColumn, keyField));
            cmd.Parameters.AddWithValue("@flFileId", rowId);
            cmd.Parameters.AddWithValue("@PartNo", partNo);
            cmd.Parameters.AddWithValue("@DataSize", size);
            cmd.Parameters.AddWithValue("@Data", data);
            cmd.Connection = connection;
            try
            {
                // Open throws if the connection is already open, which is why callers must pass it
                // closed.
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Connection.Close();
            }
        }
        /// <summary>
        /// TEXTPTR and UPDATETEXT work only on text, ntext or image columns, so dataColumn needs
        /// one of these types.
        /// </summary>
        private static string GetSqlScriptForWrite(string table, string dataColumn, string keyField)
        {
            // Table and column names are formatted straight into the script; only the key, part
            // number and data travel as parameters. Part 0 overwrites an existing row's column;
            // UPDATETEXT with null offset and null delete length appends @Data at its end.
            return string.Format(@"
                IF(@PartNo = 0 AND EXISTS(SELECT * FROM {0} WHERE {1} = @flFileId))
	                UPDATE {0} SET {2} = @Data WHERE {1} = @flFileId
                ELSE IF(EXISTS(SELECT * FROM {0} WHERE {1} = @flFileId))
	            BEGIN
		            DECLARE @ptrval binary(16);
		            SELECT @ptrval = TEXTPTR({2}) 
		               FROM {0} WHERE {1} = @flFileId

		            UPDATETEXT {0}.{2} @ptrval null null @Data;
	            END
	            ELSE
	            BEGIN
		            INSERT INTO {0} ({1}, {2}) VALUES(@flFileId, @Data)
	            END", table, keyField, dataColumn);
        }
        private static string GetSqlScriptForRead(string table, string dataColumn, string keyField)
        {
            // READTEXT returns the requested slice as a one-row result starting at the zero-based
            // @flOffset.
            return string.Format(@"DECLARE @ptr varbinary(16)
	                    SELECT @ptr = textptr({0})
	                    FROM {1}
	                    WHERE {2} = @flFileId
	                    READTEXT {1}.{0} @ptr @flOffset @flSize",
                dataColumn, table, keyField);
        }

        public static void LoadFile(string table, string dataColumn, string keyField, object rowId, string filePath,
            SqlConnection connection)
        {
            // Runs before the file is created, so a missing row or a NULL value throws without
            // touching the target path.
            var fileLength = GetFileLength(table, keyField, dataColumn, rowId, connection);
            var i = 0;
            // FileMode.Create overwrites any existing file; a zero-length stored value leaves an
            // empty file.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                while (true)
                {
                    // For 20000 stored bytes with BufferSize 8192, offsets 0, 8192 and 16384 read
                    // 8192, 8192 and 3616 bytes.
                    var chunkSize = fileLength - BufferSize * i;
                    if (chunkSize > BufferSize) chunkSize = BufferSize;
                    if (chunkSize > 0)
                    {
                        var offset = BufferSize * i;
                        fileStream.Write(ReadBytes(table, dataColumn, keyField, rowId, offset, chunkSize, connection),
                            0, chunkSize);
                    }
                    else
                        break;
                    i++;
                }
            }
        }

        private static byte[] ReadBytes(string table, string dataColumn, string keyField, object rowId, int offset,
            int size, SqlConnection connection)
        {
            var cmd = new SqlCommand(GetSqlScriptForRead(table, dataColumn, keyField));
            cmd.Parameters.AddWithValue("@flFileId", rowId);
            cmd.Parameters.AddWithValue("@flOffset", offset);
            cmd.Parameters.AddWithValue("@flSize", size);
            cmd.Connection = connection;
            try
            {
                cmd.Connection.Open();
                // ExecuteScalar takes the first column of the first row, which is the slice
                // READTEXT returned.
                return (byte[])cmd.ExecuteScalar();
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Throws for a NULL column value (DATALENGTH is NULL) and for a key with no row (no value).
        /// </summary>
        private static int GetFileLength(string table, string keyField, string dataColumn,
            object rowId, SqlConnection connection)
        {
            var cmd = new SqlCommand(
                string.Format("SELECT DATALENGTH({0}) FROM {1} WHERE {2} = @flFileId",
                    dataColumn, table, keyField), connection);
            cmd.Parameters.AddWithValue("@flFileId", rowId);
            try
            {
                cmd.Connection.Open();
                var res = cmd.ExecuteScalar();
                if (res == null || Convert.IsDBNull(res))
                    throw new Exception("Запись не найдена!");
                // When several rows share the key, ExecuteScalar returns the first row's length.
                return Convert.ToInt32(res);
            }
            finally
            {
                cmd.Connection.Close();
            }
        }
    }
}
