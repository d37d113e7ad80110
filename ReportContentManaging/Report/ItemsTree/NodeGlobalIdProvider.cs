using System;
using System.Collections.Generic;

using PluginSdk.Tools;
using System.Xml.Serialization;

using ReportContentManaging.Report.DataManager;
using System.Collections;

namespace ReportContentManaging.Report.ItemsTree
{
    /// <summary>
    /// Класс - хранилище идентификаторов для нетов и нод
    /// </summary>
    public class NodeGlobalIdProvider : IEnumerable<NodeItem>
    {
        /// <summary>
        /// Templated ids count up from 1 and generated ids count down from int.MaxValue - 1, so the
        /// two ranges meet only after about two billion ids have been handed out.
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
                // The counter is not advanced past the id it returns. Two calls made before either
                // node is added to _nodes therefore return the same id.
                while (_nodes.ContainsKey(_lastTemplatedId.ToString()))
                    _lastTemplatedId++;
                
                return (_lastTemplatedId).ToString();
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
                // Scans downward past occupied ids. The result is only reserved once RegisterNode
                // adds the node under it.
                while (_nodes.ContainsKey(_lastId.ToString()))
                    _lastId--;

                return (_lastId).ToString();
            }
        }
        
        // Глобальная карта идентификаторов
        private readonly Dictionary<string, NodeItem> _nodes = new Dictionary<string, NodeItem>();

        // Определяем какой Id давать элементу, может дать описатель существующих данных, может дать генератор
        private static bool isTemplatedNode(NodeItem node)
        {
            return !string.IsNullOrEmpty(node.TemplateNodeId);
        }

        #region INodeIdTable Members
        /// <summary>
        /// Зарегистрировать элемент и выделить (если необходимо) под него id
        /// </summary>
        /// <param name="node"></param>
        public void RegisterNode(NodeItem node)
        {
            if (string.IsNullOrEmpty(node.Id))
            {
                // A node that already has an Id keeps it. Only a null or empty Id draws a new one
                // from the range that matches its kind.
                node.Id = isTemplatedNode(node) ? getFreeTemplatedId() : getFreeId();
            }

            // This also fires when a node that is already registered is registered a second time,
            // because it finds itself under its own Id.
            if (_nodes.ContainsKey(node.Id))
                throw new ArgumentException("Элемент с данным Id уже зарегистророван в глобальной таблице идентификаторов");

            _nodes.Add(node.Id, node);
        }

        /// <summary>
        /// Удалить элемент из таблицы 
        /// </summary>
        /// <param name="node"></param>
        public void UnregisterNode(NodeItem node)
        {
            // An id that is not in the map is ignored, so unregistering twice does no harm.
            if (_nodes.ContainsKey(node.Id))
                _nodes.Remove(node.Id);
        }
        
        #endregion

        #region INodeIdTableGetter Members
        /// <summary>
        /// Получить узел по id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NodeItem GetNodeById(string id)
        {
            // Returns null for an unknown id rather than throwing, unlike the string indexer of
            // NodeItemCollection.
            if (_nodes.ContainsKey(id))
                return _nodes[id];
            else
                return null;
        }
        #endregion

        #region IEnumerable<NodeItem> Members

        IEnumerator<NodeItem> IEnumerable<NodeItem>.GetEnumerator()
        {
            return _nodes.Values.GetEnumerator();
        }

        #endregion
        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((IEnumerable<NodeItem>)this).GetEnumerator();
        }

        #endregion
    }
}
