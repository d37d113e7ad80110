/*
 * Declares what a host application exposes to work controls: its name and version, references, the
 * error list manager and global variables.
 */
using LANLALOR.References;
using PluginInterfaces.PluginHost.ErrorList;
using PluginInterfaces.PluginHost.GlobalData;

namespace PluginInterfaces.PluginHost
{
	public interface IPluginHost
	{
		string HostApplicationName { get; }
		string HostApplicationVersion { get; }
		IReferences References { get; }
		IErrorListManager ErrorListManager { get; }
		IGlobalData GlobalData { get; }
	}
}
