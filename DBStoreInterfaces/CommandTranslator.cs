/*
 * Holds what a database store needs (a command translator, a report id and a table-name prefix)
 * and declares the translator contract, which takes a SqlCommand and returns one.
 */
namespace DBStoreInterfaces
{
    using System.Data.SqlClient;

    public class WorkControlDataDBStoreSettings
    {
        private readonly int _reportId;
        private readonly ICommandTranslator _commandTranslator;
        private readonly string _tablesPrefix;

        public WorkControlDataDBStoreSettings(ICommandTranslator commandTranslator, int reportId, string tablesPrefix)
        {
            // Only the translator is checked, so CommandTranslator is never null, while a null
            // tablesPrefix or any reportId, including zero, is kept as given.
            if (commandTranslator == null)
                throw new System.ArgumentNullException(nameof(commandTranslator));

            _commandTranslator = commandTranslator;
            _tablesPrefix = tablesPrefix;
            _reportId = reportId;
        }

        public int ReportId => _reportId;

        public ICommandTranslator CommandTranslator => _commandTranslator;

        public string TablesPrefix => _tablesPrefix;
    }
    public interface ICommandTranslator
    {
        SqlCommand TranslateCommand(SqlCommand cmd);
    }



}
