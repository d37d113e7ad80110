using System;
using System.Drawing;
using ReportPluginInstall.BuildInfo;

namespace ReportsDesign.Storage.Published
{
    /// <summary>
    /// Публичная информация об опубликованном плагине, получаемая из <see cref="PublicatedPluginInfo"/>,
    /// описывающего один опубликованный плагин.
    /// </summary>
    public interface IPublicatedPluginInfo
    {
        string Id { get; }

        string ShortDescription { get; }

        string FullDescription { get; }

        IReadonlyReportBuildInfo BuildInfo { get; }

        Image Icon { get; }

        /// <summary>
        /// Server version the plugin needs, alongside the lowest server version it supports.
        /// </summary>
        Version RequiredHostVersion { get; }

        Version MinSupportedVersion { get; }
    }
}
