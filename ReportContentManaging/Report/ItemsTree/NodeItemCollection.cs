using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Exceptions;

namespace ReportContentManaging.Report.ItemsTree
{
    /// <summary>
    /// Carries the node an add or remove event refers to.
    /// </summary>
    public class NodeItemCollectionChangedEventArgs : EventArgs
    {
        private readonly NodeItem _node;

        public NodeItemCollectionChangedEventArgs(NodeItem node)
        {
            _node = node;
        }

        public NodeItem Node
        {
            get { return _node; }
        }
    }

    /// <summary>
    /// Коллекция элементов дерева
    /// </summary>
    [XmlInclude(typeof(NodeItem))]
    [XmlInclude(typeof(ReportNodeItem))]
    public class NodeItemCollection : IList<NodeItem>
    {
        #region Свойства владельца

        private readonly NodeItem _owner;

        /// <summary>
        /// Владелец колекции ParentCollection.Owner == ComNode
        /// </summary>
        public NodeItem Owner
        {
            get { return _owner; }
        }

        private NodeTree _tree;

        /// <summary>
        /// Дерево, к которомы принадлежит коллекция
        /// </summary>
        public NodeTree Tree
        {
            get { return _tree; }
            // Internal because the tree reference is pushed down from above. Setting it sets Tree
            // on every direct child, and each NodeItem.Tree setter is expected to carry it further
            // down.
            internal set
            {
                _tree = value;

                // Устанавливаем свойство всем дочерним нодам
                foreach (NodeItem item in this)
                {
                    item.Tree = this.Tree;
                }
            }
        }
        
        #endregion

        private readonly Dictionary<string, NodeItem> _itemByIds = 
            new Dictionary<string, NodeItem>();

        private readonly List<NodeItem> _items = new List<NodeItem>();

        /// <summary>
        /// Backing fields for the custom event accessors below. They are combined through
        /// Interlocked.CompareExchange, so a handler can be attached or detached without a lock.
        /// </summary>
        private NodeItemCollectionChangedDelegate _NodeAdded = null;
        private NodeItemCollectionChangedDelegate _NodeRemoving = null;

        // Внешний генератор, используемый при создании новых id для нод
        private NodeGlobalIdProvider _globalNodes;

        /// <summary>
        /// Moves this collection and all of its descendants from one global id table to another.
        /// Every node is unregistered from the old table before it is registered in the new one.
        /// Passing null detaches the whole subtree.
        /// </summary>
        private void SetGlobalNodesIfNeed(NodeGlobalIdProvider globalNodes)
        {
            // Recursion stops at any collection that already points at the target table.
            if (_globalNodes == globalNodes)
                return;

            // Очищаем глобальный контейнер от нодов
            if (_globalNodes != null)
            {
                foreach (NodeItem item in _items)
                {
                    _globalNodes.UnregisterNode(item);

                    item.ChildNodes.SetGlobalNodesIfNeed(null);
                }
            }

            // Устанавливаем глобальный контейнер
            _globalNodes = globalNodes;

            // Заполняем глобальный контейнер
            if (_globalNodes != null)
            {
                foreach (NodeItem item in _items)
                {
                    // RegisterNode throws if an id is already taken in the new table. Nodes
                    // handled before that point remain registered.
                    _globalNodes.RegisterNode(item);

                    item.ChildNodes.SetGlobalNodesIfNeed(globalNodes);
                }
            }
        }

        /// <summary>
        /// Конструктор коллекции
        /// </summary>
        public NodeItemCollection()
            :this(null, null)
        {}

        /// <summary>
        /// Конструктор коллекции
        /// </summary>
        /// <param name="owner"></param>
        public NodeItemCollection(NodeItem owner, NodeGlobalIdProvider globalNodes)
        {   
            _owner = owner;

            // The table is only stored here. Items added later register themselves through
            // ProcessAddingItem.
            _globalNodes = globalNodes;
        }

        #region Events

        /// <summary>
        /// Соббытие в котором элемент еще квалифицирует коллекцию
        /// </summary>
        public event NodeItemCollectionChangedDelegate NodeAdded
        {
            add
            {
                NodeItemCollectionChangedDelegate original;
                // A lock-free add: the combined delegate is published only if the field still
                // holds the value it was built from. Otherwise the loop retries with the newer
                // value.
                NodeItemCollectionChangedDelegate modified = _NodeAdded;
                do
                {
                    original = modified;
                    NodeItemCollectionChangedDelegate newValue =
                        (NodeItemCollectionChangedDelegate)
                        Delegate.Combine(original, value);
                    modified = System.Threading.Interlocked.CompareExchange<NodeItemCollectionChangedDelegate>(
                        ref _NodeAdded, newValue, original);
                } while (modified != original);
            }
            remove
            {
                NodeItemCollectionChangedDelegate original;
                NodeItemCollectionChangedDelegate modified = _NodeAdded;
                do
                {
                    original = modified;
                    NodeItemCollectionChangedDelegate newValue =
                        (NodeItemCollectionChangedDelegate)
                        Delegate.Remove(original, value);
                    modified = System.Threading.Interlocked.CompareExchange<NodeItemCollectionChangedDelegate>(
                        ref _NodeAdded, newValue, original);
                } while (modified != original);
            }
        }

        /// <summary>
        /// Событие в котором элемент еще квалифицируется коллекции
        /// </summary>
        public event NodeItemCollectionChangedDelegate NodeRemoving
        {
            add
            {
                NodeItemCollectionChangedDelegate original;
                NodeItemCollectionChangedDelegate modified = _NodeRemoving;
                do
                {
                    original = modified;
                    NodeItemCollectionChangedDelegate newValue =
                        (NodeItemCollectionChangedDelegate)
                        Delegate.Combine(original, value);
                    modified = System.Threading.Interlocked.CompareExchange<NodeItemCollectionChangedDelegate>(
                        ref _NodeRemoving, newValue, original);
                } while (modified != original);
            }
            remove
            {
                NodeItemCollectionChangedDelegate original;
                NodeItemCollectionChangedDelegate modified = _NodeRemoving;
                do
                {
                    original = modified;
                    NodeItemCollectionChangedDelegate newValue =
                        (NodeItemCollectionChangedDelegate)
                        Delegate.Remove(original, value);
                    modified = System.Threading.Interlocked.CompareExchange<NodeItemCollectionChangedDelegate>(
                        ref _NodeRemoving, newValue, original);
                } while (modified != original);
            }
        }


        void FireNodeAdded(NodeItem item)
        {
            // Raised after the item is in _items, so handlers already see it in the collection.
            NodeItemCollectionChangedDelegate handler = _NodeAdded;
            if (handler != null)
                handler(this, 
                    new NodeItemCollectionChangedEventArgs(item));
        }

        void FireNodeRemoving(NodeItem item)
        {
            // Raised while the item is still in _items and _itemByIds, so handlers can still look
            // it up here.
            NodeItemCollectionChangedDelegate handler = _NodeRemoving;
            if (handler != null)
                handler(this, 
                    new NodeItemCollectionChangedEventArgs(item));
        }

        #endregion

        /// <summary>
        /// Each collection keeps its own id counters. Uniqueness is checked against this
        /// collection's ids only, while the global table checks ids across the whole tree.
        /// </summary>
        private int _lastTemplatedId = 1;
        private int _lastId = int.MaxValue - 1;
        private readonly object _idGenSyncRoot = new object();

        /// <summary>
        /// Получаем неиспользуемый индекс для элемента дерева
        /// </summary>
        /// <returns></returns>
        private string getFreeTemplatedId()
        {
            lock (_idGenSyncRoot)
            {
                while (ContainsId(_lastTemplatedId.ToString()))
                    _lastTemplatedId++;

                // Unlike NodeGlobalIdProvider, this counter moves past the id it returns, so
                // consecutive calls give different ids.
                int id = _lastTemplatedId;
                _lastTemplatedId++;
                return id.ToString();
            }
        }

        /// <summary>
        /// Получаем неиспользуемый индекс для элемента дерева
        /// </summary>
        /// <returns></returns>
        private string getFreeId()
        {
            lock (_idGenSyncRoot)
            {
                while (ContainsId(_lastId.ToString()))
                    _lastId--;

                return _lastId.ToString();
            }
        }
        
        // Определяем какой Id давать элементу, может дать описатель существующих данных, может дать генератор
        private static bool isTemplatedNode(NodeItem node)
        {
            return !string.IsNullOrEmpty(node.TemplateNodeId);
        }

        // Добавление элемента в коллекцию
        private void ProcessAddingItem(NodeItem item)
        {
            // This check runs before global registration, so an item of another collection is
            // refused with both id tables left as they were.
            if (item.Owner != null)
            {
                throw new Exception("Элемент уже входит в коллекцию");
            }

            // Registration comes next. When the item has no Id, the global table assigns it, so
            // the per-collection generator below runs only when no global table is set.
            if (_globalNodes != null)
            {
                _globalNodes.RegisterNode(item);
            }

            item.ChildNodes.SetGlobalNodesIfNeed(_globalNodes);

            // Если Id элемента еще не установлен, то выделяем под него уникальный Id
            if (string.IsNullOrEmpty(item.Id))
            {
                // An item that is still in another collection must already have an Id.
                System.Diagnostics.Debug.Assert(item.Owner == null);

                item.Id = isTemplatedNode(item) ? getFreeTemplatedId() : getFreeId();
            }

            // Duplicate ids within one collection are rejected even when the global table has
            // accepted the id.
            if (_itemByIds.ContainsKey(item.Id))
                throw new ArgumentException("Элемент с данным Id уже имеется",
                    "item.id");

            _itemByIds.Add(item.Id, item);

            // Owner is set last. The earlier Owner check is what stops the same item from being
            // added twice.
            item.Owner = this; // Устанавливаем владельца у добавляемого элемента
            item.Tree = this.Tree;
        }

        // Действия после добавления
        private void ProcessAddedItem(NodeItem item)
        {
            // Вызываем событие NodeAdded для добавленого элемента 
            FireNodeAdded(item);
        }

        // Действия перед удалением
        private void ProcessRemovingItem(NodeItem item, bool setOwningInfo)
        {
            if (_globalNodes != null)
            {
                _globalNodes.UnregisterNode(item);
            }

            // The whole subtree of the removed item is detached from the global table along with
            // it.
            item.ChildNodes.SetGlobalNodesIfNeed(null);

            // Вызываем событие NodeRemoving для добавленого элемента
            FireNodeRemoving(item);

            _itemByIds.Remove(item.Id);

            // When false, the item keeps its Owner and Tree. Only the private Remove overload can
            // pass false.
            if (setOwningInfo)
            {
                // Сбрасываем у удаляемого элемента владельца!
                item.Owner = null;
                item.Tree = null;
            }
        }

        #region Реализация IList<ComItem> Members
        /// <summary>
        /// Получить индекс элемента в коллекции
        /// </summary>
        /// <param name="item">Элемент коллекции для которого ищется индекс</param>
        /// <returns> -1, если элемента в коллекции нет</returns>
        public int IndexOf(NodeItem item)
        {
            return _items.IndexOf(item);
        }

        /// <summary>
        /// Добавить элемент в коллекцию с индексом
        /// </summary>
        /// <param name="index">Индекс на который встанет добавляемый элемент</param>
        /// <param name="item">Элемент для добавления</param>
        public void Insert(int index, NodeItem item)
        {
            // When Insert is given an index that is out of range, ProcessAddingItem has already
            // registered the item and set its Owner before _items.Insert throws.
            ProcessAddingItem(item);

            // Добавляем элемент в колекцию
            _items.Insert(index, item);

            ProcessAddedItem(item);
        }

        /// <summary>
        /// Удалить элемент из коллекции по его индексу
        /// </summary>
        /// <param name="index">Индекс удаляемого элемента</param>
        public void RemoveAt(int index)
        {
            this.Remove(_items[index]);
        }

        /// <summary>
        /// Получить элемент по индексу
        /// </summary>
        /// <param name="index">Индекс запрашиваемого элемента</param>
        /// <returns>Элемент по данному индексу</returns>
        public NodeItem this[int index]
        {
            get
            {
                return _items[index];
            }
            set
            {
                // Replacement is done as a remove followed by an insert. If inserting the new
                // value fails, the old item is put back at the same index and the exception is
                // rethrown.
                NodeItem oldItem = _items[index];
                this.Remove(oldItem);
                try
                {
                    this.Insert(index, value);
                }
                catch
                {
                    // Восстановление в начальное состояние
                    this.Insert(index, oldItem);
                    throw;
                }
            }
        }

        /// <summary>
        /// Получить элемент по Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NodeItem this[string id]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown id. Use ContainsId or
                // NodeGlobalIdProvider.GetNodeById to check first.
                return _itemByIds[id];
            }
        }

        /// <summary>
        /// Добавить элемент в конец коллекции
        /// </summary>
        /// <param name="item">Элемент для добавления</param>
        public void Add(NodeItem item)
        {
            ProcessAddingItem(item);

            // Добавляем элемент в колекцию
            _items.Add(item);

            ProcessAddedItem(item);
        }

        /// <summary>
        /// Добавить элемент в конец коллекции
        /// </summary>
        /// <param name="item">Элемент для добавления</param>
        public void Add(object item)
        {
            // A cast that fails throws InvalidCastException; a null item reaches Add(NodeItem)
            // unchanged.
            Add((NodeItem)item);
        }

        /// <summary>
        /// Очистить коллекцию
        /// </summary>
        public void Clear()
        {
            // Works on a copy, because Remove changes _items and enumerating it directly would
            // throw.
            NodeItem[] clone = new NodeItem[Count];
            _items.CopyTo(clone, 0);
            foreach (NodeItem item in clone)
            {
                bool removed = Remove(item);
                System.Diagnostics.Debug.Assert(removed);
            }
        }


        /// <summary>
        /// Удалить элемент из коллекции
        /// </summary>
        /// <param name="item">Удаляемый элемент</param>
        /// <returns>Признак успешного удаления</returns>
        public bool Remove(NodeItem item)
        {
            return Remove(item, true);
        }

        private bool Remove(NodeItem item, bool setOwningInfo)
        {
            // The item is found by reference or Equals in _items, not by its Id.
            if (Contains(item))
            {
                ProcessRemovingItem(item, setOwningInfo);
                return _items.Remove(item);
            }
            else return false;

        }

        /// <summary>
        /// Удалить элемент из коллекции по Id
        /// </summary>
        /// <param name="item">Удаляемый элемент</param>
        /// <returns>Признак успешного удаления</returns>
        public bool Remove(string itemId)
        {
            if (_itemByIds.ContainsKey(itemId))
                return Remove(_itemByIds[itemId]);
            else
                return false;
        }

        /// <summary>
        /// Проверить наличие элемента в коллекции
        /// </summary>
        /// <param name="item">Элемент для проверки на наличие в коллекции</param>
        /// <returns>True - если элемент есть в коллекции, False - если элемента в коллекции не найдено</returns>
        public bool Contains(NodeItem item)
        {
            return _items.Contains(item);
        }

        /// <summary>
        /// Проверить наличие элемента в коллекции по Id
        /// </summary>
        /// <param name="id">Id элемента для проверки на наличие в коллекции</param>
        /// <returns>True - если элемент есть в коллекции, False - если элемента в коллекции не найдено</returns>
        public bool ContainsId(string itemId)
        {
            return _itemByIds.ContainsKey(itemId);
        }

        /// <summary>
        /// Скопировать элементы в массив
        /// </summary>
        /// <param name="array">Массив с элементами</param>
        /// <param name="arrayIndex">Индекс</param>
        public void CopyTo(NodeItem[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Количество элементов в коллекции
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Коллекция только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<NodeItem> Members

        IEnumerator<NodeItem> IEnumerable<NodeItem>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<NodeItem>)this).GetEnumerator();
        }

        #endregion
    }
}
