/*
 * A node of a catalogue tree that can be serialized to XML. Each item has a value, display text,
 * description, depth level and child items, plus a parent link that XML skips. Search methods find
 * descendants by value, description or text, either across all depths or only at one given level.
 * Copy builds a deep copy with parent links and levels rebuilt. Levels are set only by
 * InitItemsLevel or the setter, so the depth-limited searches rely on that numbering.
 */
using System;
using System.Xml.Serialization;
using LANLALOR.References;

namespace LANLALOR.CodeAPI.References
{
    [Serializable()]
    public class ReferenceItem : IReferenceItem
    {
        #region Implementation Interfaces

        /// <summary>
        /// These explicit interface members return the same objects as the public properties, and
        /// XmlIgnore keeps them out of the XML.
        /// </summary>
        [XmlIgnore()]
        IReferenceItemCollection IReferenceItem.Items
        {
            get { return Items; }
        }

        [XmlIgnore()]
        IReferenceItem IReferenceItem.Parent
        {
            get { return Parent; }
        }

        #endregion

        #region Fields

        private object _value = null;
        private string _text = null;
        private string _description = null;
        private int _level = 0;
        private ReferenceItem _parent = null;
        private ReferenceItemCollection _items = new ReferenceItemCollection();

        #endregion

        #region Constructor

        public ReferenceItem() { }

        #endregion

        #region Properties

        /// <summary>
        /// The child-to-parent link would form a cycle the XML serializer cannot write, so it is
        /// left out. It is null after deserialization unless it is set again.
        /// </summary>
        [XmlIgnore()]
        public ReferenceItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public ReferenceItemCollection Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Returning Text makes list controls that show items by ToString, such as a combo box
            // with no display member, show the item's text.
            return Text;
        }

        /// <summary>
        /// Direct children are checked first through the collection's value indexer, then each
        /// child's subtree in order. The first hit wins.
        /// </summary>
        public ReferenceItem Search(object value)
        {
            if (_items[value] != null) return _items[value];
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Search(value) != null)
                {
                    return _items[i].Search(value);
                }
            }
            return null;
        }
        /// <summary>
        /// A match among the direct children beats any deeper one. Below that, each child's subtree
        /// is searched fully before the next child's. Comparison is exact, case-sensitive string
        /// equality.
        /// </summary>
        public ReferenceItem SearchByDescription(string description)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Description == description)
                {
                    return _items[i];
                }
            }
            for (int i = 0; i < _items.Count; i++)
            {
                ReferenceItem elem = null;
                if ((elem = _items[i].SearchByDescription(description)) != null)
                {
                    return elem;
                }
            }
            return null;
        }
        /// <summary>
        /// Same order as SearchByDescription, comparing Text instead.
        /// </summary>
        public ReferenceItem SearchByText(string text)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Text == text)
                {
                    return _items[i];
                }
            }
            for (int i = 0; i < _items.Count; i++)
            {
                ReferenceItem elem = null;
                if ((elem = _items[i].SearchByText(text)) != null)
                {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches only items whose Level equals depth. For example, a root at Level 0 with depth 2
        /// passes the search to its Level 1 children, which look up their own children. Calling
        /// this on an item whose Level is depth or more throws IndexOutOfRangeException.
        /// </summary>
        public ReferenceItem Search(object value, int depth)
        {
            if (Level == depth - 1)
            {
                return _items[value];
            }
            else if (Level < depth)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].Search(value, depth) != null) return _items[i].Search(value, depth);
                }
            }
            else throw new IndexOutOfRangeException("ReferenceItem: При поиске вышли за границу глубины");
            // Reached when no child subtree held a match at the requested depth.
            return null;
        }
        /// <summary>
        /// Uses the same depth rules as Search(value, depth), comparing descriptions among the
        /// items at that level.
        /// </summary>
        public ReferenceItem SearchByDescription(string description, int depth)
        {
            if (Level == depth - 1)
            {
                for (int i = 0; i < _items.Count; i++)
                    if (_items[i].Description == description)
                        return _items[i];
            }
            else if (Level < depth)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    ReferenceItem elem = null;
                    if ((elem = _items[i].SearchByDescription(description, depth)) != null)
                        return elem;
                }
            }
            else throw new IndexOutOfRangeException("ReferenceItem: При поиске вышли за границу глубины");
            return null;
        }
        /// <summary>
        /// Uses the same depth rules again, comparing display text.
        /// </summary>
        public ReferenceItem SearchByText(string text, int depth)
        {
            if (Level == depth - 1)
            {
                for (int i = 0; i < _items.Count; i++)
                    if (_items[i].Text == text)
                        return _items[i];
            }
            else if (Level < depth)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    ReferenceItem elem = null;
                    if ((elem = _items[i].SearchByText(text, depth)) != null)
                        return elem;
                }
            }
            else throw new IndexOutOfRangeException("ReferenceItem: При поиске вышли за границу глубины");
            return null;
        }
        
        #endregion

        #region Copying
        
        /// <summary>
        /// Levels are renumbered from 0, so the copy is its own root, and its Parent stays null.
        /// </summary>
        public ReferenceItem Copy()
        {
            ReferenceItem result = CopyItem();
            result.InitItemsLevel(0);
            return result;
        }

        /// <summary>
        /// Each copied child gets the new parent, so parent links point into the copy rather than
        /// into the original tree.
        /// </summary>
        private ReferenceItem CopyItem()
        {
            ReferenceItem copyItem = new ReferenceItem();
            CopyValues(this, copyItem);
            for (int i = 0; i < Items.Count; i++)
            {
                ReferenceItem item = Items[i].CopyItem();
                item.Parent = copyItem;
                copyItem.Items.Add(item);
            }
            return copyItem;
        }

        /// <summary>
        /// Numbers the subtree downward. For example, with start 0 the root gets 0, its children 1
        /// and their children 2.
        /// </summary>
        public void InitItemsLevel(int startLevel) 
        {
            Level = startLevel;
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].InitItemsLevel(startLevel + 1);
            }
        }

        private void CopyValues(ReferenceItem sourceItem, ReferenceItem distItem)
        {
            distItem.Description = sourceItem.Description;
            distItem.Text = sourceItem.Text;
            // The Value object itself is assigned, not cloned, so a mutable value is shared with
            // the original.
            distItem.Value = sourceItem.Value;
        }
        #endregion

        #region Types

        private enum SearchType
        {
            Value = 0,
            Description = 1,
            Text = 2
        }

        #endregion
    }
}
