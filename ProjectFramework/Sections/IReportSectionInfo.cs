/*
 * Contract for a report section: a read-only Id, editable Text, Description, Icon and Tag, each
 * with a change event, plus a keyed list of plugin identifiers with added and removing
 * notifications.
 */
using System.Drawing;

using PluginSdk.Tools;

namespace ProjectFramework.Sections
{
    /// <summary>
    /// The sender is the section itself; handlers receive no data beyond it.
    /// </summary>
    public delegate void ReportSectionInfoChangedDelegate(IReportSectionInfo sender, System.EventArgs e);

    public interface IReportSectionInfo
    {
        event ReportSectionInfoChangedDelegate TextChanged;
        event ReportSectionInfoChangedDelegate DescriptionChanged;
        event ReportSectionInfoChangedDelegate IconChanged;
        event ReportSectionInfoChangedDelegate TagChanged;

        event PluginIdentifiersChangedDelegate PluginIdentifierAdded;
        event PluginIdentifiersChangedDelegate PluginIdentifierRemoving;

        string Id { get; }
        string Text { get; set; }
        string Description { get; set; }
        Image Icon { get; set; }
        string Tag { get; set; }
        KeyedList<PluginIdentifier> PluginIdentifiers { get; }
    }
}
