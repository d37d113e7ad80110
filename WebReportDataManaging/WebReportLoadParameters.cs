/*
 * Mutable holder for a web service URL, a plugin id and a report id. The strings start empty and
 * the id starts at 0, and the setters accept any value without checks.
 */
namespace WebReportDataManaging
{
    public class WebReportLoadParameters
    {
        private string _webServiceUrl = string.Empty;
        private string _pluginId = string.Empty;
        private int _reportId = 0;

        public string WebServiceUrl
        {
            get { return _webServiceUrl; }
            set { _webServiceUrl = value; }
        }

        public string PluginId
        {
            get { return _pluginId; }
            set { _pluginId = value; }
        }

        public int ReportId
        {
            get { return _reportId; }
            set { _reportId = value; }
        }
    }
}
