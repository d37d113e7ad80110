/*
 * A list of items with string Ids that keeps a second index, a dictionary from Id to item, for
 * lookup. Add, Remove, RemoveById and Clear go through protected hooks that keep the dictionary in
 * step; they raise ItemAdded after an add and ItemRemoving before a removal. The other List<T>
 * methods that change the list are hidden by versions that throw. Because these members are hidden
 * with new and not overridden, the hooks run only when calls go through a KeyedList reference.
 */
using System;
using System.Collections.Generic;

namespace PluginSdk.Tools
{
    public class KeyedList<T> : List<T> where T : IIdentificable
    {
        /// <summary>
        /// Keys are the Id each item had when it was added; if that Id changes later, the item
        /// stays under its old key.
        /// </summary>
        private readonly Dictionary<string, T> _itemByKey = new Dictionary<string, T>();
        private  event KeyedListChangedDelegate<T> _itemAdded = null;
        public event KeyedListChangedDelegate<T> ItemAdded { 
            add
            {
                _itemAdded += value;
            } 
            remove 
            {
                _itemAdded -= value;
            }
        }
        private event KeyedListChangedDelegate<T> _itemRemoving = null;
        public event KeyedListChangedDelegate<T> ItemRemoving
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
        private void FireItemAdded(T item)
        {
            if (_itemAdded != null) _itemAdded(this, new KeyedListChangedEventArgs<T>(item));
        }
        private void FireItemRemoving(T item)
        {
            if (_itemRemoving != null) _itemRemoving(this, new KeyedListChangedEventArgs<T>(item));
        }      
        protected virtual void ProcessAddingItem(T item)
        {
            // A duplicate Id is rejected before the item reaches the list, so the throw leaves
            // both the list and the dictionary unchanged.
            if (_itemByKey.ContainsKey(item.Id)) throw new Exception("Элемент с таким Id уже имеется");
            _itemByKey.Add(item.Id, item);
        }
        protected virtual void ProcessAddedItem(T item)
        {
            FireItemAdded(item);
        }
      
        /// <summary>
        /// ItemRemoving subscribers see the item while it is still in both the list and the
        /// dictionary.
        /// </summary>
        protected virtual void ProcessRemovingItem(T item)
        {
            FireItemRemoving(item);
            _itemByKey.Remove(item.Id);
        }
        private static void CheckIdEquals(T item, string id)
        {
            // Throws when the stored item's current Id no longer equals the key it was filed
            // under.
            if (item.Id != id) 
                throw new Exception("Id изменился с момента добавления записи");
        }
        public T this[string id]
        {
            get { 
                var v = _itemByKey[id];
                CheckIdEquals(v, id);
                return v;
            }
        }
        public bool TryGet(string id, out T ret)
        {
            // Unlike the indexer, this does not check that the found item's Id still matches.
            return _itemByKey.TryGetValue(id, out ret);
        }
        public bool ContainsId(string id)
        {
            return _itemByKey.ContainsKey(id);
        }
        public new void Add(T item)
        {
            ProcessAddingItem(item);
            base.Add(item);
            ProcessAddedItem(item);
        }
        public new void Clear()
        {
            // Raises ItemRemoving and drops the key for each item in list order, and only then
            // empties the list.
            foreach (var item in this)
            {
                ProcessRemovingItem(item);
            }
            base.Clear();
        }
        public bool RemoveById(string id)
        {
            if (ContainsId(id)) return Remove(this[id]);
            return false;
        }
        public new bool Remove(T item)
        {
            // The hooks run only when the item is present by the list's equality test; base.Remove
            // then takes out the first match.
            if (Contains(item)) ProcessRemovingItem(item);
            return base.Remove(item);
        }
        public IDictionary<string, T> ToDictionary()
        {
            var ret = new Dictionary<string, T>(Count);
            foreach (var item in this)
            {
                // Throws on duplicate Ids, which can happen if two items' Ids were changed to the
                // same value after they were added.
                ret.Add(item.Id, item);
            }
            return ret;
        }

        public new void AddRange(IEnumerable<T> items) 
        {
            // This and the other positional and range methods throw, so items enter and leave only
            // through the members that update the dictionary.
            throw new NotImplementedException("AddRange");
        }
        public new void Insert(int index, T item)
        {
            throw new NotImplementedException("Insert");
        }
        public new void InsertRange(int index, IEnumerable<T> items)
        {
            throw new NotImplementedException("InsertRange");
        }
        public new void RemoveAt(int index)
        {
            throw new NotImplementedException("RemoveAt");
        }
        public new void RemoveAll(Predicate<T> match)
        {
            throw new NotImplementedException("RemoveAll");
        }
        public new void RemoveRange(int index, int count)
        {
            throw new NotImplementedException("RemoveRange");
        }
    }
}
