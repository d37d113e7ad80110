/*
 * Holds the single item that a ListenableList change event refers to.
 */
namespace PluginSdk.Tools
{
    public class ListChangedEventArgs<T>
    {
        private readonly T _item;

        public ListChangedEventArgs(T item)
        {
            _item = item;
        }

        public T Item
        {
            get { return _item; }
        }
    }
}
