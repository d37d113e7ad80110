/*
 * A list of reference items paired with a dictionary keyed by each item's Value, so an item can be
 * found by value as well as by position. Add, Insert, Clear, Remove, RemoveAt and the int indexer
 * setter update both stores. They hide the List members with new, so calls made through a
 * List<ReferenceItem> or IList reference skip the dictionary.
 */
using System;
using System.Collections.Generic;
using LANLALOR.References;

namespace LANLALOR.CodeAPI.References
{
    [Serializable]
    public class ReferenceItemCollection : List<ReferenceItem>, IReferenceItemCollection
    {
        /// <summary>
        /// Values must be unique and non-null: Dictionary.Add throws ArgumentException on a
        /// duplicate Value and ArgumentNullException on a null one.
        /// </summary>
        private Dictionary<object, ReferenceItem> _items = new Dictionary<object, ReferenceItem>();

        private void ProcessAddingItem(ReferenceItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            _items.Add(item.Value, item);
        }

        private void ProcessRemovingItem(ReferenceItem item)
        {
            _items.Remove(item.Value);
        }

        #region IReferenceItemCollection Members

        #region Indexers
        /// <summary>
        /// Returns null instead of throwing for an unknown key. Lookup uses the key's Equals, so a
        /// boxed int 5 and a boxed long 5 are different keys.
        /// </summary>
        public ReferenceItem this[object key]
        {
            get
            {
                ReferenceItem referenceItem;
                _items.TryGetValue(key, out referenceItem);
                return referenceItem;
            }
        }
        public new ReferenceItem this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                // For an out-of-range index the dictionary is left alone and the base setter
                // throws. A refused new item puts the old one's entry back.
                if (index >= 0 && index < Count)
                {
                    ProcessRemovingItem(this[index]);
                    try { ProcessAddingItem(value); }
                    catch { ProcessAddingItem(this[index]); throw; }
                }

                base[index] = value;
            }
        }

        IReferenceItem IReferenceItemCollection.this[int index]
        {
            get { return this[index]; }
        }
        IReferenceItem IReferenceItemCollection.this[object key]
        {
            get { return this[key]; }
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// The dictionary is updated first, so a null or duplicate item throws before the list
        /// changes.
        /// </summary>
        public new void Add(ReferenceItem referenceItem)
        {
            ProcessAddingItem(referenceItem);
            base.Add(referenceItem);
        }

        public new void Clear()
        {
            _items.Clear();
            base.Clear();
        }
        public new void Insert(int index, ReferenceItem item)
        {
            ProcessAddingItem(item);
            base.Insert(index, item);
        }
        public new void Remove(ReferenceItem item)
        {
            // Only a stored item drops the dictionary entry of its Value.
            if (base.Contains(item)) ProcessRemovingItem(item);
            base.Remove(item);
        }

        /// <summary>
        /// Matches on the string form of Value, so both 5 and "5" find an item whose Value is 5;
        /// only the first match is removed.
        /// </summary>
        public void Remove(object referenceItemValue)
        {
            ReferenceItem refItem = base.Find(
                delegate(ReferenceItem item)
                {
                    return item.Value.ToString() == referenceItemValue.ToString();
                });
            if (refItem != null)
            {
                Remove(refItem);
            }
        }

        public new void RemoveAt(int index)
        {
            // For an out-of-range index the getter throws before either store is touched.
            ProcessRemovingItem(this[index]);
            base.RemoveAt(index);
        }
        #endregion

        #endregion
    }
}
