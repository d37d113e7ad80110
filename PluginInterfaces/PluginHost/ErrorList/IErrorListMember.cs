/*
 * Declares one error list entry: its level, text, failed flag and navigable sources.
 */
namespace PluginInterfaces.PluginHost.ErrorList
{
	public interface IErrorListMember
	{
		ErrorLevel ErrorLevel { get; }
		string Description { get; }
		bool Failed { get; }
		int SourcesCount { get; }
		void GoToSource(int index0);
		bool DisplayOnSource { set; }
	}
}
