/*
 * Carries a plugin's id and a short and a full description as plain read-write strings that start
 * empty rather than null, plus a fixed stream name exposed as a constant.
 */
using System.Xml.Serialization;

namespace ProjectFramework.AttachedReports
{
    public class AllowToAttachReportInfo
    {
        /// <summary>
        /// Exposed as a constant only; nothing in this class reads it.
        /// </summary>
        public const string DefaultStreamId = "AllowToAttachInfo";

        private string _pluginId = string.Empty;
        private string _pluginShortDescription = string.Empty;
        private string _pluginFullDescription = string.Empty;

        public string PluginId
        {
            get { return _pluginId; }
            set { _pluginId = value; }
        }
        public string PluginShortDescription
        {
            get { return _pluginShortDescription; }
            set { _pluginShortDescription = value; }
        }
        public string PluginFullDescription
        {
            get { return _pluginFullDescription; }
            set { _pluginFullDescription = value; }
        }
    }
}
