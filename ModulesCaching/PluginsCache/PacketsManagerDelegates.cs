/*
 * Declares two event handler signatures whose sender is a PacketsManager, one taking
 * InstalledPluginsListChangedEventArgs and one taking PluginUninstalledEventArgs.
 */
using ModulesCaching.Exceptions;
using PluginInterfaces;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ReportContentManaging.Tools;

namespace ModulesCaching.PluginsCache
{
    public delegate void InstalledPluginsListChangedDelegate(
        PacketsManager sender, InstalledPluginsListChangedEventArgs e);

    public delegate void PluginUninstalledDelegate(
        PacketsManager sender, PluginUninstalledEventArgs e);
}
