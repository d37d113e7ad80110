/*
 * Event signatures for change notifications, one for plain lists and one for id-keyed lists.
 */
namespace PluginSdk.Tools
{
	public delegate void ListChangedDelegate<T>(ListenableList<T> sender, ListChangedEventArgs<T> e);

    public delegate void KeyedListChangedDelegate<T>(KeyedList<T> sender, KeyedListChangedEventArgs<T> e) where T : IIdentificable;
}
