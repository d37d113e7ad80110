/*
 * Holds a tree of NodeItem objects and saves it as a single XML stream, "ItemsTree", through a
 * DataManagerBase. All nodes share one NodeGlobalIdProvider, which serves id lookups and full
 * enumeration. When the manager is bound after loading, the tree checks whether any node's stream
 * descriptor points to a stream the manager lacks; SyncNodesStreams removes such descriptors.
 * GetSchemaNodeItem matches a node against a schema tree, either directly by Id or through its
 * template.
 */
#region Imports

using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using PluginSdk.Persistance;
using System.IO;
using ReportContentManaging.Report.DataManager;

#endregion


namespace ReportContentManaging.Report.ItemsTree
{
	public class NodeTree : ReportContentManaging.Report.DataManager.IPersistentData
	{
		#region constants

		private const string StreamId = "ItemsTree";

		private const string StreamType = "xml";

		#endregion



		#region static constructor

		public static void InitType()
		{

		}

		#endregion


		#region fields

		private readonly NodeItemCollection _nodes;

		// Если в процессе загрузки какие-то потоки данных были утеряны, сюда пишется True
		private bool _hasLostStreams = false; 


		#endregion



		#region constructors

		/// <summary>
		/// Used for deserialization; the manager is bound afterwards through the DataManager
		/// setter.
		/// </summary>
		public NodeTree() : this(null)
		{
			
		}

		public NodeTree(DataManagerBase dataManager)
		{
			_dataManager = dataManager;
			// Field initializers run before the constructor body, so _globalIdProvider already
			// exists here even though it is declared further down.
			_nodes = new NodeItemCollection(null, _globalIdProvider);
			_nodes.Tree = this;
		}

		#endregion


		#region DataManager

		[XmlIgnore]
		public DataManagerBase DataManager
		{
			get { return _dataManager; }
			set
			{ 
				// The manager can be bound only once.
				if (_dataManager != null)
					throw new Exception("Перенаправление данных не поддерживается");

				_dataManager = value;

				// Runs after the nodes have been loaded when AttachTo binds a deserialized tree. A
				// tree built by the constructor skips this check and reports no lost streams.
				checkNodesLostStreams();
			}
		}

		#endregion


		public bool HasLostStreams
		{
			get { return _hasLostStreams; }
		}


		private void checkNodesLostStreams()
		{
			if (DataManager == null)
				return;

			_hasLostStreams = hasLostStreams(this.Nodes);
		}

		/// <summary>
		/// Возвращает True, если обнаружен элемент, указывающий на несуществующий поток данных.
		/// </summary>
		/// <param name="nodes">Коллекция, в которой будет выполняться поиск</param>
		private bool hasLostStreams(NodeItemCollection nodes)
		{
			// Depth-first search that stops at the first descriptor whose GlobalStreamId the
			// manager has not allocated.
			foreach (NodeItem item in nodes)
			{
				foreach (NodeDataDescriptor stream in item.NodeStreams.ToArray())
				{
					// Проверить, существует ли поток
					if (!DataManager.StreamDataAllocated(stream.GlobalStreamId))
						return true;
				}

				if (hasLostStreams(item.ChildNodes))
					return true;
			}

			return false;
		}



		#region SyncNodesStreams

		public void SyncNodesStreams()
		{
			if (DataManager == null)
				return;

			syncNodeStreams(this.Nodes);
		}

		private void syncNodeStreams(NodeItemCollection nodes)
		{
			foreach (NodeItem item in nodes)
			{
				// Iterates over a copy, so that Remove on NodeStreams does not disturb the loop.
				foreach (NodeDataDescriptor stream in item.NodeStreams.ToArray())
				{
					// Проверить, существует ли поток
					if (!DataManager.StreamDataAllocated(stream.GlobalStreamId))
						item.NodeStreams.Remove(stream);
				}

				// Рекурсивный вызов для вложенных элементов
				syncNodeStreams(item.ChildNodes);
			}
		}

		#endregion


		#region Nodes

		/// <summary>
		/// Each node is written as a ReportNodeItem or a NodeItem element according to its runtime
		/// type.
		/// </summary>
		[XmlElement("ReportNodeItem", typeof(ReportNodeItem))]
		[XmlElement("NodeItem", typeof(NodeItem))]
		public NodeItemCollection Nodes
		{
			get { return _nodes; }
		}

		#endregion


		#region GetNodeById

		private readonly NodeGlobalIdProvider _globalIdProvider = new NodeGlobalIdProvider();

		/// <summary>
		/// Возвращает элемент с заданным Id или null, если элемент не найден.
		/// </summary>
		public NodeItem GetNodeById(string id)
		{
			return _globalIdProvider.GetNodeById(id);
		}

		#endregion


		#region IPersistentData Members

		private static readonly XmlSerializer ser = XmlSerializersFactory.GetSerializer(typeof(NodeTree));

		private DataManagerBase _dataManager = null;

		public static NodeTree AttachTo(DataManagerBase dataManager)
		{
			if (dataManager == null) throw new ArgumentNullException("dataManager");
			NodeTree ret = null;

			#region прочитать данные

			if (dataManager.StreamDataAllocated(StreamId))
				dataManager.GetStreamData(StreamId,
					delegate(Stream stream)
					{
						// Binding inside the callback runs the lost-stream check on the loaded
						// nodes.
						ret = (NodeTree)ser.Deserialize(stream);
						ret.DataManager = dataManager;
					});
			else
				// Создать вариант по умолчанию
				ret = new NodeTree(dataManager);

			#endregion


			return ret;
		}

		public void Save()
		{
			if (DataManager == null)
				throw new Exception("DataManager не установлен");

			// Allocates the "xml" stream on the first save, then rewinds the buffer so
			// SetStreamData reads from the start.
			if (!DataManager.StreamDataAllocated(StreamId))
				DataManager.AllocateStreamData(StreamId, StreamType);


			#region save data

			using (MemoryStream memStream = new MemoryStream())
			{
				ser.Serialize(memStream, this);
				memStream.Position = 0;
				DataManager.SetStreamData(StreamId, memStream);
			}

			#endregion

		}


		#endregion



		/// <summary>
		/// Yields nodes in post-order, children before their parent. For example, root A with child
		/// B and root C yields B, A, C.
		/// </summary>
		public static IEnumerable<NodeItem> GetAllNodes(NodeItemCollection nodesCollection)
		{
			foreach (NodeItem item in nodesCollection)
			{
				foreach (NodeItem subItem in GetAllNodes(item.ChildNodes))
				{
					yield return subItem;
				}

				yield return item;
			}
		}

		/// <summary>
		/// Enumerates every node registered with the shared id provider; the order is whatever the
		/// provider yields.
		/// </summary>
		public IEnumerable<NodeItem> GetAllNodes()
		{
			return _globalIdProvider;
		}

		public static NodeItem GetSchemaNodeItem(NodeItem sourceNode, NodeTree schemaTree)
		{
			// Вначале анализируем, является ли указанный узел статичным
			string nodeId = sourceNode.Id;
			NodeItem node = schemaTree.GetNodeById(nodeId);

			// The Id exists in the schema, so the node is static and must not also name a
			// template.
			if (node != null)
			{
				// Если указанный узел статичный, то он не должен содержать в себе шаблонный
				if (!string.IsNullOrEmpty(sourceNode.TemplateNodeId))
					throw new Exception("У динамического элемента идентификатор конфликтует со статичным элементом");
			}
			else
			{
				// Указанный элемент - динамический. Поэтому будет использоваться его шаблон
				if (string.IsNullOrEmpty(sourceNode.TemplateNodeId))
					throw new Exception("Элемент с данным Id не найден : " + nodeId);

				// Получить узел, указанный в шаблоне
				nodeId = sourceNode.TemplateNodeId;
				node = schemaTree.GetNodeById(nodeId);

				if (node == null)
					throw new Exception("Шаблонный элемент с данным Id не найден : " + nodeId);

				if (!node.IsTemplate)
					throw new Exception("Элемент с данным Id не является шаблонным : " + nodeId);
			}

			// Контролировать тип узла
			if (node.TypeId != sourceNode.TypeId)
				throw new Exception("Тип представленного элемента не совпадает с типом элемента в схеме");

			return node;
		}
	}
}
