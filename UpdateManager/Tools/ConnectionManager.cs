/*
 * Builds a SQL connection from a connection string kept encrypted in "system.bin" next to the
 * executable. Each read of the property reads and DES-decrypts the file again and returns a new,
 * unopened connection, which the caller owns. A missing or unreadable file throws from the getter;
 * the finally block still closes the reader and file stream.
 */
namespace UpdateManager.Tools
{
    using System.Data.SqlClient;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    internal class ConnectionManager
    {
        public static SqlConnection Connection
        {
            get
            {
                FileStream fs = null;
                StreamReader sr = null;
                string connStr = null;

                try
                {
                    string binFilePath = Application.StartupPath + "\\system.bin";
                    fs = new FileStream(binFilePath, FileMode.Open, FileAccess.Read);
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    //Настройка провайдера
                    des.Key = Encoding.ASCII.GetBytes("ABCDEFGH");
                    des.IV = Encoding.ASCII.GetBytes("ABCDEFGH");
                    CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(), CryptoStreamMode.Read);
                    sr = new StreamReader(cs);
                    connStr = sr.ReadToEnd();
                }
                finally
                {
                    if (sr != null) sr.Close();
                    if (fs != null) fs.Close();
                }

                return new SqlConnection(connStr);
            }
        }
    }
}
