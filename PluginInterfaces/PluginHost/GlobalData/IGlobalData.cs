/*
 * Declares a store of string variables indexed by name, with a prefix lookup for names whose value
 * is non-empty and a change event.
 */
namespace PluginInterfaces.PluginHost.GlobalData
{
	public delegate void GlobalVariableValueChangedDelegate(IGlobalData sender, GlobalVariableValueChangedEventArgs e);

	public interface IGlobalData
	{
		string this[string name] { get; set; }
		string[] GetNamesWithNonEmptyValue(string prefix);
		event GlobalVariableValueChangedDelegate ValueChanged;
	}
}
