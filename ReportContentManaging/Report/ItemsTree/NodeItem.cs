/*
 * A node of a report items tree that carries a description, a type id, flags, an icon and a set of
 * named data streams, and raises change events for each. Its data lives in the data manager
 * reached through its tree: icons and streams are stored there under global ids, and only those
 * ids and the stream descriptors stay on the node. Joining or leaving a tree moves this state into
 * or out of the store, and MoveTo suppresses that while a node is relocated. Parent links go
 * through the owning NodeItemCollection, whose Owner is the parent node.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
using ReportContentManaging.Report.DataManager;
using PluginInterfaces.Common;
using System.Drawing;
using PluginSdk.Tools;
using System.IO;
using System.Drawing.Imaging;
using PluginSdk.Exceptions;

namespace ReportContentManaging.Report.ItemsTree
{
	public class NodeItem : INodeDataManager
	{
		public NodeItem() : this(string.Empty, string.Empty, null) { }
		public NodeItem(string typeId) : this(typeId, string.Empty, null) { }
		public NodeItem(string typeId, string description) : this(typeId, description, null) { }
		public NodeItem(string typeId, string description, Image icon)
		{
			_typeId = typeId;
			_description = description;
			_icon = icon;
			// The child collection gets this node as its owner, which is what makes ParentNode of
			// each child return this node.
			_childNodes = new NodeItemCollection(this, null);
		}

		private const string IconStreamType = "png";
		private const string IconStreamIdPrefix = "Icon";
		private const string NodeStreamType = "nds";

		readonly private NodeItemCollection _childNodes;
		private string _id = string.Empty;
		private string _templateNodeId = string.Empty;
		private string _typeId = string.Empty;
		private string _description = string.Empty;
		private bool _isLogicContainer = false;
		private string _iconStreamId = string.Empty;
		[XmlIgnore]
		private Image _icon = null;
		readonly private KeyedList<NodeDataDescriptor> _nodeStreams = new KeyedList<NodeDataDescriptor>();
		private bool _fixed = true;
		private bool _hasErrorListMessages = false;
		private bool _isTemplate = false;
		private int _descriptionPosition = -1;
		private bool _autoOpen = false;
		[XmlIgnore]
		private NodeItemCollection _owner = null;
		[XmlIgnore]
		private NodeTree _tree = null;
		/// <summary>
		/// True only during MoveTo's removal step; the Tree setter checks it so that the streams
		/// and icon survive while the node is detached.
		/// </summary>
		private bool _nodeMoving = false;

		#region Events

		[XmlIgnore]
		private NodeItemChangedDelegate NodeChangedDelegates;
		public event NodeItemChangedDelegate NodeChanged
		{
 			add { NodeChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(NodeChangedDelegates, value); }
			remove { NodeChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(NodeChangedDelegates, value); }
		}
		private void FireNodeChanged()
		{
			if (NodeChangedDelegates != null)
				NodeChangedDelegates(this, EventArgs.Empty);
		}

		[XmlIgnore]
		private NodeItemChangedDelegate FlagsChangedDelegates;
		public event NodeItemChangedDelegate FlagsChanged
		{
			add { FlagsChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(FlagsChangedDelegates, value); }
			remove { FlagsChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(FlagsChangedDelegates, value); }
		}
		private void FireFlagsChanged()
		{
			// NodeChanged fires before the specific event, so its subscribers see every flags,
			// icon, description, system info and data change; OwnerChanged is the one event that
			// does not raise it.
			FireNodeChanged();
			if (FlagsChangedDelegates != null)
				FlagsChangedDelegates(this, EventArgs.Empty);
		}

		[XmlIgnore]
		private NodeItemChangedDelegate IconChangedDelegates;
		public event NodeItemChangedDelegate IconChanged
		{
			add { IconChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(IconChangedDelegates, value); }
			remove { IconChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(IconChangedDelegates, value); }
		}
		private void FireIconChanged()
		{
			FireNodeChanged();
			if (IconChangedDelegates != null)
				IconChangedDelegates(this, EventArgs.Empty);
		}

		[XmlIgnore]
		private NodeItemChangedDelegate DescriptionChangedDelegates;
		public event NodeItemChangedDelegate DescriptionChanged
		{
			add { DescriptionChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(DescriptionChangedDelegates, value); }
			remove { DescriptionChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(DescriptionChangedDelegates, value); }
		}
		private void FireDescriptionChanged()
		{
			FireNodeChanged();
			if (DescriptionChangedDelegates != null)
				DescriptionChangedDelegates(this, EventArgs.Empty);
		}

		[XmlIgnore]
		private NodeItemChangedDelegate SystemInfoChangedDelegates;
		public event NodeItemChangedDelegate SystemInfoChanged
		{
			add { SystemInfoChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(SystemInfoChangedDelegates, value); }
			remove { SystemInfoChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(SystemInfoChangedDelegates, value); }
		}
		private void FireSystemInfoChanged()
		{
			FireNodeChanged();
			if (SystemInfoChangedDelegates != null)
				SystemInfoChangedDelegates(this, EventArgs.Empty);
		}

		[XmlIgnore]
		private NodeItemChangedDelegate DataChangedDelegates;
		public event NodeItemChangedDelegate DataChanged
		{
			add { DataChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(DataChangedDelegates, value); }
			remove { DataChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(DataChangedDelegates, value); }
		}
		private void FireDataChanged()
		{
			FireNodeChanged();
			if (DataChangedDelegates != null)
				DataChangedDelegates(this, EventArgs.Empty);
		}

		#endregion

		#region System info

		[XmlAttribute]
        public string Id
        {
			get { return _id; }
			set
			{
				// Id is locked while the node sits in a collection, because the collection matches
				// items by Id (ContainsId); set it before inserting.
				if (Owner != null)
					throw new Exception("Нельзя изменить Id элемента, так как он входит в коллекцию");
				_id = value;
				FireSystemInfoChanged();
			}
        }

        [XmlAttribute]
        public string TemplateNodeId
        {
			get { return _templateNodeId; }
			set
			{
                // Write-once: after a non-empty value is stored, any further set throws, even with
                // the same value, while setting it again on an empty field is allowed.
                if (!string.IsNullOrEmpty(_templateNodeId))
                    throw new ReadonlyFieldSetException("TemplateNodeId");
				_templateNodeId = value;
				FireSystemInfoChanged();
			}
        }

		[XmlAttribute]
		public bool IsLogicContainer
		{
			get { return _isLogicContainer; }
			set
			{
				_isLogicContainer = value;
				FireSystemInfoChanged();
			}
		}

        /// <summary>
        /// MoveTo uses this when the target collection already holds a node with the same Id; the
        /// field is cleared directly, bypassing the Owner check and SystemInfoChanged.
        /// </summary>
        private void ResetId()
        {
            Debug.Assert(false);
            _id = string.Empty;
        }

        [XmlAttribute]
		public string TypeId
		{
			get { return _typeId; }
			set
			{
				_typeId = value;
				FireSystemInfoChanged();
			}
		}

		[XmlAttribute]
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				FireDescriptionChanged();
			}
		}

		public override string ToString()
		{
			return Description;
		}

		public NodeItemFullId GetFullId()
		{
			NodeItemFullId fullId = new NodeItemFullId();
			// Walks up through ParentNode and inserts each Id at the front, so the root comes
			// first: node C under B under root A yields parts A, B, C.
			for (NodeItem containerItem = this; containerItem != null; containerItem = containerItem.ParentNode)
			{
				fullId.PartIds.Insert(0, containerItem.Id);
			}
			return fullId;
		}

		#endregion

		#region Usage settings

		private DataManagerBase dataManager
		{
			// The store is reached only through the tree, so a node outside a tree has no data
			// manager.
			get { return Tree == null ? null : Tree.DataManager; }
		}

		public bool IsReadonly
		{
			// A node with no tree or no data manager counts as writable.
			get { return dataManager != null && dataManager.IsReadonly; }
		}

		#endregion

		#region Icon

		[XmlAttribute]
		public string IconStreamId
        {
			get { return _iconStreamId; }
			set
			{
				// Outside a tree the raw id may be set, for example when the XML serializer fills
				// this attribute; inside one, the Icon setter keeps the id and the stored image in
				// step.
				if (Tree != null)
					throw new Exception("Элемент принадлежит дереву. Доступ только через свойство Icon");
				_iconStreamId = value;
			}
        }

		[XmlIgnore]
		public Image Icon
		{
			get
			{
				// An image already in memory wins; otherwise it is loaded from the store once and
				// cached in _icon. A missing id, a missing data manager or an unallocated stream
				// gives null.
				if (_icon != null)
					return _icon;
				if (string.IsNullOrEmpty(_iconStreamId))
					return null;
				if(dataManager == null)
					return null;
				if(!dataManager.StreamDataAllocated(IconStreamId))
					return null;
				dataManager.GetStreamData(IconStreamId, delegate(Stream stream)
				{
					// The store closes its stream after this call, and GDI+ reads the source for
					// the image's whole life, so the image gets a copy in memory.
					var iconCopy = new MemoryStream();
					stream.CopyTo(iconCopy);
					iconCopy.Position = 0;
					_icon = Image.FromStream(iconCopy);
				});
				return _icon;
			}
			set
			{
				// Without a data manager only the image is kept; FlushIcon writes it to a store
				// later, when the node joins a tree.
				_icon = value;
				if (dataManager != null)
				{
					// A null icon frees the stored stream, and SetStreamDataWithId then returns an
					// empty id.
					if (_icon == null)
						_iconStreamId = dataManager.SetStreamDataWithId(null, _iconStreamId, IconStreamIdPrefix);
					else
					{
						using (MemoryStream stream = new MemoryStream())
						{
							// The image is stored as PNG. The existing stream id is reused, or a
							// new one is allocated from the Icon prefix with a png extension, such
							// as Icon1 if that is free.
							_icon.Save(stream, ImageFormat.Png);
							stream.Position = 0;
							_iconStreamId = dataManager.SetStreamDataWithId(stream, _iconStreamId, IconStreamIdPrefix,
								IconStreamType);
						}
					}
				}
				FireIconChanged();
			}
		}

		private void FlushIcon()
		{
			// Reading Icon loads the image if needed, and writing it back saves it into the
			// current data manager under a stream id.
			Icon = Icon;
		}

		#endregion

		#region Data management

		public KeyedList<NodeDataDescriptor> NodeStreams
		{
			get { return _nodeStreams; }
		}

		public string AllocateStream()
		{
			// Picks a local id based on NodeStream that NodeStreams does not yet contain, checked
			// through the callback.
			string id = CommonTools.GetUniqueName("NodeStream",
				delegate(string name)
				{
					return NodeStreams.ContainsId(name);
				});
			AllocateStream(id);
			return id;
		}

        private void CheckDataManagerIsNull()
        {
            if (dataManager == null)
                throw new Exception("DataManager не установлен");
        }

		public void AllocateStream(string streamId)
		{
            CheckDataManagerIsNull();
            NodeDataDescriptor descriptor = new NodeDataDescriptor();
			descriptor.Id = streamId;
			if (NodeStreams.ContainsId(descriptor.Id))
				throw new ArgumentException("Поток с указанным идентификатором уже имеется: " + descriptor.Id);
			// Local ids are unique only within this node; the store's id is the first free
			// numbered name after a prefix built from the node's full id, with the nds extension.
			descriptor.GlobalStreamId = dataManager.PrefixedAllocateStreamData(GetFullId() + "-NodeStream", NodeStreamType);
			NodeStreams.Add(descriptor);
			FireDataChanged();
		}

		public bool RemoveStream(string streamId)
		{
            CheckDataManagerIsNull();
            // An unknown id returns false; for a known one the store data is freed before the
            // descriptor is dropped.
            if (!_nodeStreams.ContainsId(streamId))
				return false;

			NodeDataDescriptor streamInfo = _nodeStreams[streamId];
			dataManager.RemoveStreamData(streamInfo.GlobalStreamId);

			bool removed = _nodeStreams.Remove(streamInfo);
			Debug.Assert(removed);
			FireDataChanged();
			return true;
		}

		public List<string> GetAllocatedStreams()
		{
			List<string> nodeDataIds = new List<string>(_nodeStreams.Count);
			foreach (NodeDataDescriptor nodeData in _nodeStreams)
			{
				nodeDataIds.Add(nodeData.Id);
			}
			return nodeDataIds;
		}

        public bool StreamAllocated(string streamId)
        {
            return _nodeStreams.ContainsId(streamId);
        }

        public void ClearStreams()
        {
            // GetAllocatedStreams returns a separate list of ids, so removing streams does not
            // change the list being enumerated.
            foreach(string selector in GetAllocatedStreams())
            {
                bool removed = RemoveStream(selector);
                Debug.Assert(removed);
            }
        }

        public void GetStreamData(string streamId, StreamHandleDelegate reader)
        {
            CheckDataManagerIsNull();
            if(reader==null)
                throw new ArgumentNullException("reader");
			// The local id is mapped to its global id before the store is read; an unknown id
			// throws.
			if(_nodeStreams.ContainsId(streamId))
				dataManager.GetStreamData(_nodeStreams[streamId].GlobalStreamId, reader);
			else
				throw new Exception("Поток с данным Id не найден: " + streamId);
		}

		public string GetGlobalStreamId(string streamId)
		{
			// Unlike GetStreamData, an unknown id gives null here instead of an exception.
			if(!_nodeStreams.ContainsId(streamId))
				return null;
			return _nodeStreams[streamId].GlobalStreamId;
		}

		public void SetStreamData(string streamId, Stream stream)
		{
            CheckDataManagerIsNull();
            if (stream == null)
				throw new ArgumentNullException("stream");
			if (_nodeStreams.ContainsId(streamId))
				dataManager.SetStreamData(_nodeStreams[streamId].GlobalStreamId, stream);
			else
                throw new Exception("Поток с данным Id не найден");
			// DataChanged fires only after the store write; a null stream or an unknown id throws
			// before that.
			FireDataChanged();
		}

		#endregion

		#region Other settings

		[XmlAttribute]
		public bool Fixed
		{
			get { return _fixed; }
			set
			{
				_fixed = value;
				FireFlagsChanged();
			}
		}

		[XmlAttribute]
		public bool HasErrorListMessages
		{
			get { return _hasErrorListMessages; }
			set
			{
				_hasErrorListMessages = value;
				FireFlagsChanged();
			}
		}

		[XmlAttribute]
		public bool IsTemplate
		{
			get { return _isTemplate; }
			set
			{
				_isTemplate = value;
				FireFlagsChanged();
			}
		}

		[XmlAttribute]
		public int DescriptionPosition
		{
			get { return _descriptionPosition; }
			set
			{
				_descriptionPosition = value;
				FireFlagsChanged();
			}
		}

		[XmlAttribute]
		public bool AutoOpen
		{
			get { return _autoOpen; }
			set
			{
				_autoOpen = value;
				FireFlagsChanged();
			}
		}

		#endregion

		#region Owner/parent change

		[XmlIgnore]
		public NodeItem ParentNode
		{
			// The owning collection's Owner is the parent node; a node outside any collection, or
			// in a collection with no owner node, has no parent.
			get { return Owner == null ? null : Owner.Owner; }
		}

		[XmlIgnore]
		private NodeItemChangedDelegate OwnerChangedDelegates;
		public event NodeItemChangedDelegate OwnerChanged
		{
			add { OwnerChangedDelegates = (NodeItemChangedDelegate)Delegate.Combine(OwnerChangedDelegates, value); }
			remove { OwnerChangedDelegates = (NodeItemChangedDelegate)Delegate.Remove(OwnerChangedDelegates, value); }
		}
		private void FireOwnerChanged()
		{
			if (OwnerChangedDelegates != null)
				OwnerChangedDelegates(this, EventArgs.Empty);
		}

		
        [XmlIgnore]
        public NodeItemCollection Owner
		{
			get { return _owner; }
			internal set
			{
				_owner = value;
				FireOwnerChanged();
			}
		}

		#endregion

		#region Child and parent operations

        [XmlElement("ReportNodeItem", typeof(ReportNodeItem))]
        [XmlElement("NodeItem", typeof(NodeItem))]
        public NodeItemCollection ChildNodes
		{
			get { return _childNodes; }
		}

		[XmlIgnore]
		public NodeTree Tree
		{
			get { return _tree; }
			internal set
			{
				// While MoveTo detaches the node, tree changes are ignored, so its streams and
				// icon stay in the store.
				if (NodeMoving)
					return;
				if (_tree == value)
					return;

				// Leaving a tree deletes this node's streams and stored icon from the old store,
				// and Icon = null also drops the in-memory image.
				if (_tree != null)
				{
					ClearStreams();
					Icon = null;
				}

				_tree = value;

				if (_tree != null)
				{
					// An image held in memory, for example one passed to the constructor, is
					// written into the new tree's store; the stream id is reused if set, otherwise
					// a new one is allocated.
					if (Icon != null)
					{
						FlushIcon();
					}
				}
				// Children are moved to the same tree, so their streams and icons go through the
				// same steps.
				ChildNodes.Tree = Tree;
			}
		}

		public int Index
		{
			// -1 when the node is in no collection.
			get { return Owner == null ? -1 : Owner.IndexOf(this); }
		}

		#endregion

		protected virtual NodeItem GetNodeForClone()
		{
			return new NodeItem();
		}

		public NodeItem InsertFromTemplate()
		{
			// Only a template node that has no children and sits in a collection can be copied.
			if (!IsTemplate)
				throw new Exception("Элемент не является шаблонным");
			if (ChildNodes.Count > 0)
				throw new Exception("Вставка элемента с дочерними элементами из шаблона не поддерживается");
			if (Owner == null)
				throw new Exception("Для добавления элемента из шаблона последний должен принадлежать определенной " +
					"коллекции элементов");
			NodeItem clone = GetNodeForClone();
			// The clone records this node's Id as its template and becomes a non-fixed,
			// non-template node with the same type, description, description position and error
			// flag; AutoOpen and IsLogicContainer are not copied.
			clone.TemplateNodeId = this.Id;
			clone.TypeId = this.TypeId;
			clone.Description = this.Description;
			clone.Fixed = false;
			clone.DescriptionPosition = this.DescriptionPosition;
			clone.HasErrorListMessages = this.HasErrorListMessages;
			clone.IsTemplate = false;
			// The clone goes into the template's collection at the template's index, ahead of the
			// template. Before this insert it has no tree, so AllocateStream would throw for it,
			// which is why the icon and streams are copied afterwards.
			Owner.Insert(Owner.IndexOf(this), clone);
			clone.Icon = this.Icon;

            // Each stream keeps its local id, and the template's data is written into the clone's
            // SetStreamData from inside the read callback.
            foreach (NodeDataDescriptor nodeStream in this.NodeStreams)
            {
                clone.AllocateStream(nodeStream.Id);
                this.GetStreamData(
                    nodeStream.Id,
                    delegate(Stream s)
                    {
                        clone.SetStreamData(nodeStream.Id, s);
                    }
                );
            };
			return clone;
		}

		public bool NodeMoving
		{
			get { return _nodeMoving; }
		}

		public void MoveTo(NodeItemCollection collection, int position)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			if (Owner == null)
				throw new Exception("Элемент не входит в коллекцию, поэтому не может быть из нее удален");
			// The flag is cleared in finally, so a failed removal does not leave the Tree setter
			// disabled.
			_nodeMoving = true;
			try
			{
			    NodeItemCollection oldCollection = Owner;
				Remove();
				// If the target collection already has a node with this Id, the Id is cleared
				// before the insert.
				if (collection.ContainsId(Id))
				{
				    Debug.Assert(oldCollection != collection);
					ResetId();
				}
			}
			finally
			{
				_nodeMoving = false;
			}
			// Insert runs with the flag already cleared, so any tree change it makes goes through
			// the normal Tree setter.
			collection.Insert(position, this);
		}

		#region Tag

		[XmlIgnore]
		private object _tag = null;

		[XmlIgnore]
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		#endregion

		public void Remove()
		{
			// Removal is handed to the owning collection; a node with no owner throws.
			if(Owner == null)
				throw new Exception("Элемент не входит в коллекцию, поэтому не может быть из нее удален");
			Owner.Remove(this);
		}

		#region Syncronization

		[XmlIgnore]
		private readonly object _syncRoot = new object();
		public object SyncRoot
		{
			get { return _syncRoot; }
		}

		#endregion

	}
}
