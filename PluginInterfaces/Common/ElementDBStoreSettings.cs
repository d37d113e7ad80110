/*
 * Immutable bundle of a SQL connection, a report id and a table-name prefix, set once in the
 * constructor and read back through getters; the data composition provider methods take it as
 * their storage settings.
 */
using System.Data.SqlClient;

namespace PluginInterfaces.Common
{
    public class ElementDBStoreSettings
    {
        private readonly int _reportId;
        private readonly SqlConnection _nonOpenedConnection;
        private readonly string _tablesPrefix;

        /// <summary>
        /// Stores all three arguments as given, with no null check, and does not open the
        /// connection itself.
        /// </summary>
        public ElementDBStoreSettings(SqlConnection nonOpenedConnection, int reportId, string tablesPrefix)
        {
            _nonOpenedConnection = nonOpenedConnection;
            _tablesPrefix = tablesPrefix;
            _reportId = reportId;
        }

        public int ReportId
        {
            get { return _reportId; }
        }

        public SqlConnection NonOpenedConnection
        {
            get { return _nonOpenedConnection; }
        }

        public string TablesPrefix
        {
            get { return _tablesPrefix; }
        }
    }
}
