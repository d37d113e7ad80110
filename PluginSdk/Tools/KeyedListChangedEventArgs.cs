/*
 * Carries the item that a KeyedList event is about; the item type must have an Id.
 */
namespace PluginSdk.Tools
{
    public class KeyedListChangedEventArgs<T> where T : IIdentificable
    {
        private readonly T _item;

        public KeyedListChangedEventArgs(T item)
        {
            _item = item;
        }

        public T Item
        {
            get { return _item; }
        }
    }
}
