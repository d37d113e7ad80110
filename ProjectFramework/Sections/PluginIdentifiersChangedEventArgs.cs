/*
 * Carries the single PluginIdentifier added to, or being removed from, a report section's
 * identifier list, fixed at construction.
 */
using System;

namespace ProjectFramework.Sections
{
    public delegate void PluginIdentifiersChangedDelegate(IReportSectionInfo sender, PluginIdentifiersChangedEventArgs e);

    public class PluginIdentifiersChangedEventArgs : EventArgs
    {
        private readonly PluginIdentifier _pluginIdentifier;

        /// <summary>
        /// The parameter named reportId is stored as the PluginIdentifier.
        /// </summary>
        public PluginIdentifiersChangedEventArgs(PluginIdentifier reportId)
        {
            _pluginIdentifier = reportId;
        }

        public PluginIdentifier PluginIdentifier
        {
            get { return _pluginIdentifier; }
        }
    }
}
