/*
 * Declares an event handler signature whose sender is a PublicationManager and whose arguments are
 * plain EventArgs.
 */
using System;
using ModulesCaching.Exceptions;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ReportContentManaging.Tools;

namespace ModulesCaching.PluginsCache
{
    public delegate void PublicationCachedDelegate(
        PublicationManager sender, EventArgs e);
}
