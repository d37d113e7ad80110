/*
 * Read-only view of a work control's type identifier and composition provider type.
 */
namespace ReportPluginInstall.WorkControlsInfo
{
    public interface IReportWorkControlInfo
    {
        string TypeIdentifier { get; }

        string CompositionProviderType { get; }
    }
}
