/*
 * A list that raises events around changes: ItemAdding before an item goes in, ItemAdded after it,
 * and ItemRemoving before one leaves. Add, Insert, the indexer setter and the range methods all go
 * through protected hooks, which subclasses can override instead of subscribing. Because these
 * members are hidden with new, the events fire only when calls go through a ListenableList
 * reference.
 */
using System.Collections.Generic;

namespace PluginSdk.Tools
{
    public class ListenableList<T> : List<T>
    {
        private event ListChangedDelegate<T> _itemAdding = null;
        public event ListChangedDelegate<T> ItemAdding { 
            add
            {
                _itemAdding += value;
            } 
            remove 
            {
                _itemAdding -= value;
            }
        }
        private event ListChangedDelegate<T> _itemAdded = null;
        public event ListChangedDelegate<T> ItemAdded { 
            add
            {
                _itemAdded += value;
            } 
            remove 
            {
                _itemAdded -= value;
            }
        }
        private event ListChangedDelegate<T> _itemRemoving = null;
        public event ListChangedDelegate<T> ItemRemoving
        { 
            add
            {
                _itemRemoving += value;
            } 
            remove 
            {
                _itemRemoving -= value;
            }
        }

        private void FireItemAdding(T item)
        {
            if (_itemAdding != null) _itemAdding(this, new ListChangedEventArgs<T>(item));
        }
        private void FireItemAdded(T item)
        {
            if (_itemAdded != null) _itemAdded(this, new ListChangedEventArgs<T>(item));
        }

        private void FireItemRemoving(T item)
        {
            if (_itemRemoving != null) _itemRemoving(this, new ListChangedEventArgs<T>(item));
        }      
        protected virtual void ProcessAddingItem(T item)
        {
            FireItemAdding(item);
        }
        protected virtual void ProcessAddedItem(T item)
        {
            FireItemAdded(item);
        }

        protected virtual void ProcessRemovingItem(T item)
        {
            FireItemRemoving(item);
        }

        public new void Add(T item)
        {
            ProcessAddingItem(item);
            base.Add(item);
            ProcessAddedItem(item);
        }
        public new void Clear()
        {
            // Removes from the front one item at a time, so ItemRemoving fires for each item in
            // list order.
            while (Count > 0)
            {
                RemoveAt(0);
            }
        }
        public new bool Remove(T item)
        {
            if (Contains(item)) ProcessRemovingItem(item);
            return base.Remove(item);
        }
        public new T this[int index]
        {
            get { return base[index]; }
            set
            {
                // Replacing an existing slot reports the old item as removed and the new one as
                // being added. An index out of range skips these, and base[index] then throws
                // before ItemAdded.
                if (index >= 0 && index < Count)
                {
                    ProcessRemovingItem(base[index]);
                    ProcessAddingItem(value);
                }
                base[index] = value;
                ProcessAddedItem(value);
            }
        }
        public new void Insert(int index, T item)
        {
            ProcessAddingItem(item);
            base.Insert(index, item);
            ProcessAddedItem(item);
        }
        public new void RemoveAt(int index)
        {
            // Reads the item first so that ItemRemoving sees it while it is still in the list.
            ProcessRemovingItem(this[index]);
            base.RemoveAt(index);
        }

        public new void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
        public new void InsertRange(int index, IEnumerable<T> items)
        {
            int i = 0;
            foreach (var item in items)
            {
                // Each item goes at index+i, which keeps the source order: inserting a,b at 2 puts
                // a at 2 and b at 3.
                Insert(index + i, item);
                i++;
            }
        }

        public new void RemoveRange(int index, int count)
        {
            int i = count;
            while (i > 0)
            {
                // The same index is removed count times because later items shift down; removing 2
                // at index 1 from [a,b,c,d] takes b and then c.
                RemoveAt(index);
                i--;
            }
        }

        public new void RemoveAll(System.Predicate<T> match)
        {
            throw new System.NotImplementedException("RemoveAll");
        }
    }
}
