using System.Xml.Serialization;
using ReportPluginInstall.BuildInfo;

namespace ReportsDesign.Storage.ReportProject
{
    /// <summary>
    /// Сборка проекта вместе с именем скомпилированного файла пакета
    /// </summary>
    public class ReportBuildFileInfo : ReportBuildInfo
    {
        private string _compiledFileName = string.Empty;

        public ReportBuildFileInfo() { }
        public ReportBuildFileInfo(IReadonlyReportBuildInfo info) : base(info) { }

        [XmlAttribute]
        public string CompiledFileName { get { return _compiledFileName; } set { _compiledFileName = value; } }
    }
}
