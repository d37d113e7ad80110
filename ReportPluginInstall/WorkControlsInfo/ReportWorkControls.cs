/*
 * Wraps the work control entries; XmlElement writes each entry as a repeated WorkControl element
 * with no enclosing list element.
 */
using PluginSdk.Tools;
using System.Xml.Serialization;

namespace ReportPluginInstall.WorkControlsInfo
{
    public class ReportWorkControls
    {
        private readonly KeyedList<ReportWorkControlInfo> _workControls =
            new KeyedList<ReportWorkControlInfo>();

        [XmlElement("WorkControl")]
        public KeyedList<ReportWorkControlInfo> WorkControls
        {
            get { return this._workControls; }
        }
    }
}
