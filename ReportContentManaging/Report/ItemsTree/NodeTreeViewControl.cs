using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace ReportContentManaging.Report.ItemsTree
{
	/// <summary>
	/// Описывает контрол дерева информации для заполнения какого-либо ее типа (<see cref="NodeItem"/>).
	/// </summary>
	public class NodeTreeViewControl : UserControl
	{
		/// <summary>
		/// Требуемый в дизайнере элемент.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Служит для предотвращения нескольких привязок одного дерева одновременно к элементам данных.
		/// </summary>
		private readonly Dictionary<NodeItem, NodeTree> _attachedTrees = new Dictionary<NodeItem, NodeTree>();

		/// <summary>
		/// Перечень обработчиков выбора элемента.
		/// </summary>
		private NodeSelectedDelegate _nodeSelected = null;

		/// <summary>
		/// Перечень обработчиков активации элемента.
		/// </summary>
		private NodeSelectedDelegate _nodeActivated = null;

		/// <summary>
		/// Перечень обработчиков регистрации элемента.
		/// </summary>
		private NodeRegisteringDelegate _nodeRegistered = null;

		/// <summary>
		/// Перечень обработчиков дерегистрации элемента.
		/// </summary>
		private NodeUnregisteringDelegate _nodeUnregistering = null;

		/// <summary>
		/// Дерево.
		/// </summary>
		private NodeTree _nodeTree = null;

		/// <summary>
		/// Флаг - автоматически раскрывать ли узлы при добавлении.
		/// </summary>
		private bool _autoExpandNodes = true;

		/// <summary>
		/// Флаг - разрешено ли перетаскивать узлы.
		/// </summary>
		private bool _enableItemsDrag = false;

		/// <summary>
		/// Словарь соответствия между внутренним представлением и элементами вывода.
		/// </summary>
		private readonly Dictionary<NodeItem, TreeNode> _treeNodes = new Dictionary<NodeItem, TreeNode>();

		/// <summary>
		/// Флаг - был ли до этого события раскрытия или закрытия дерева.
		/// </summary>
		private bool _before = false;

		/// <summary>
		/// Флаг - был ли до этого клик мышью по дереву.
		/// </summary>
		private bool _click = false;

		/// <summary>
		/// Флаг - является ли текущая операция инициированной ручным разворачиванием или сворачиванием дерева.
		/// </summary>
		private bool _manual = false;

		/// <summary>
		/// Флаг - был ли при нажатии в дереве означен флаг mousedown (в этом случае перетаскивание Items разрешено).
		/// </summary>
		private bool _mouseDown = false;

		/// <summary>
		/// Создает новый объект типа <see cref="NodeTreeViewControl"/>.
		/// </summary>
		public NodeTreeViewControl()
		{
			// Handlers are wired here rather than in InitializeComponent, so designer regeneration
			// does not drop them.
			InitializeComponent();
			// On dispose, Cleanup sets NodeTree to null, which unbinds the current tree and
			// unsubscribes from its collections.
			Disposed += Cleanup;

			// Every icon is added to this list under its own key, so the list is created once per
			// control and never replaced.
			tv.ImageList = new ImageList();
			tv.ImageList.ColorDepth = ColorDepth.Depth32Bit;

			// The expand and collapse handlers cancel every change not flagged by _manual, so
			// user-driven expanding goes only through trvSectores_NodeMouseClick and ExpandNode.
			tv.BeforeCollapse += trvSectores_BeforeCollapse;
			tv.BeforeExpand += trvSectores_BeforeExpand;
			tv.NodeMouseClick += trvSectores_NodeMouseClick;
			tv.NodeMouseDoubleClick += trvSectores_NodeMouseDoubleClick;
		}

		#region Описание интерфейса (Designer generated code)
		/// <summary>
		/// Освобождает все ресурсы, занятые объектом.
		/// </summary>
		/// <param name="disposing"><see langword="true"/> если управляемые ресурсы
		/// должны быть освобождены; иначе, <see langword="false"/>.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Инициализирует классы описания интерфейса.
		/// </summary>
		private void InitializeComponent()
		{
			this.tv = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// tv
			// 
			this.tv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tv.HideSelection = false;
			this.tv.ItemHeight = 18;
			this.tv.Location = new System.Drawing.Point(0, 0);
			this.tv.Name = "tv";
			this.tv.Size = new System.Drawing.Size(286, 319);
			this.tv.TabIndex = 1;
			this.tv.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_NodeMouseDoubleClick);
			this.tv.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tv_MouseUp);
			this.tv.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterSelect);
			this.tv.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tv_MouseMove);
			this.tv.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tv_MouseDown);
			this.tv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tv_KeyDown);
			// 
			// NodeTreeViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tv);
			this.Name = "NodeTreeViewControl";
			this.Size = new System.Drawing.Size(286, 319);
			this.ResumeLayout(false);
		}


		/// <summary>
		/// Стандартное представление дерева.
		/// </summary>
		protected TreeView tv;

		#endregion

		/// <summary>
		/// Проверяет, был ли элемент зарегистрирован.
		/// </summary>
		/// <param name="node">Элемент.
		/// Если передать null, результат всегда будет false.</param>
		/// <returns><see langword="true"/>, если элемент зарегистрирован, иначе <see langword="false"/>.</returns>
		private bool nodeItemRegistered(NodeItem node)
		{
			// Registration is judged only by the _treeNodes map, and a null item always counts as
			// not registered.
			return (GetTreeNodeForItemIfExist(node) != null);
		}

		/// <summary>
		/// Привязывает индивидуальное дерево к заранее зарегистрированному элементу. Элементы дерева будут добавлены в 
		/// перечень дочерних элементов для указанного элемента. 
		/// </summary>
		/// <param name="tree">Дерево.</param>
		/// <param name="node">Элемент, к которому необходимо привязать дерево.</param>
		/// <remarks>
		/// Дерево может быть одновременно привязано только к одному элементу. Каждый элемент может быть привязан лишь к одному дереву.
		/// </remarks>
		public void AttachNodeTreeToItem(NodeTree tree, NodeItem node)
		{
			// проверка уже привязанного к другим элементам API дерева
			if (_attachedTrees.ContainsValue(tree))
				throw new Exception("Данное дерево уже закреплено за элементом");
			// проверка элемента, к которому необходимо закрепить дерево
			if (_attachedTrees.ContainsKey(node))
				throw new Exception("К указанному элементу уже привязано дерево");
			// The node must already be shown, because bindToTree inserts the tree's nodes under
			// the node's TreeNode and GetTreeNodeForItem throws for unknown keys.
			if (!nodeItemRegistered(node))
				throw new Exception("Передан незарегистрированный элемент");

			// The pair is recorded before binding, so handlers raised while binding already see
			// the tree as attached.
			_attachedTrees.Add(node, tree);
			bindToTree(tree, node);
		}

		/// <summary>
		/// Возвращает присоединенное к <see cref="NodeItem"/> дерево.
		/// </summary>
		/// <param name="toNode">Элемент, заранее зарегистрированный в текущем контроле.</param>
		/// <returns>Ссылка на дерево (<see cref="NodeTree"/>) или<see langword="null"/>, если дерево не привязано или указанный
		/// элемент не был зарегистрирован в текущем контроле.</returns>
		public NodeTree GetAttachedNodeTreeIfPresent(NodeItem toNode)
		{
			// ContainsKey throws ArgumentNullException for a null key, so a null toNode is not
			// accepted here.
			if (_attachedTrees.ContainsKey(toNode))
				return _attachedTrees[toNode];
			else
				return null;
		}

		/// <summary>
		/// Возвращает информацию о том, закреплено ли из данного элемента данных дерево.
		/// </summary>
		/// <param name="toNode">Элемент, заранее зарегистрированный в текущем контроле.</param>
		/// <returns><see langword="true"/>, если за элементом закреплено дерево, иначе <see langword="false"/>.</returns>
		public bool NodeTreeAttached(NodeItem toNode)
		{
			return GetAttachedNodeTreeIfPresent(toNode) != null;
		}

		/// <summary>
		/// Возвращает информацию о том, закреплено ли за каким-либо элементом данное дерево.
		/// </summary>
		/// <param name="tree">Объект, имплементирующий <see cref="NodeTree"/> </param>
		/// <returns><see langword="true"/>, если дерево закреплено за, иначе <see langword="false"/>.</returns>
		public bool NodeTreeAttached(NodeTree tree)
		{
			// ContainsValue is a linear scan over all attached trees.
			return _attachedTrees.ContainsValue(tree);
		}

		/// <summary>
		/// Отсоединяет дерево от указанного элемента.
		/// </summary>
		/// <param name="node">Элемент, заранее зарегистрированный в текущем контроле.</param>
		public void DetachNodeTreeFromItem(NodeItem node)
		{
			// проверка - связан ли элемент данных с деревом
			if (!NodeTreeAttached(node))
				throw new Exception("Дерево не закреплено за данным элементом");

			// The check above guarantees a non-null tree here.
			NodeTree tree = GetAttachedNodeTreeIfPresent(node);
			Debug.Assert(tree != null);
			// Nodes are unregistered before the pair is removed, so NodeUnregistering handlers
			// still see the tree as attached.
			unbindFromTree(tree);
			_attachedTrees.Remove(node);
		}

		/// <summary>
		/// Освобождает необходимые внешние ресурсы.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void Cleanup(object sender, EventArgs e)
		{
			// Attached trees are detached first, then the property setter unbinds the old tree;
			// so no tree keeps this control's handlers.
			foreach (NodeItem item in new List<NodeItem>(_attachedTrees.Keys))
				DetachNodeTreeFromItem(item);
			NodeTree = null;
		}

		/// <summary>
		/// Событие, которое инициируется, когда элемент выбирается.
		/// </summary>
		public event NodeSelectedDelegate NodeSelected
		{
			// Lock-free add: the handler list is rebuilt and swapped in with CompareExchange,
			// retrying while another thread changed the field in between, so no subscription is
			// lost.
			add
			{
				// The same retry loop is used by all four events below; only the field and
				// delegate type differ.
				NodeSelectedDelegate comparand, exchange;
				NodeSelectedDelegate current = _nodeSelected;
				do
				{
					comparand = current;
					exchange = (NodeSelectedDelegate)NodeSelectedDelegate.Combine(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeSelected, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
			// Lock-free remove mirrors add; removing a handler that is not subscribed leaves the
			// list unchanged.
			remove
			{
				NodeSelectedDelegate comparand, exchange;
				NodeSelectedDelegate current = _nodeSelected;
				do
				{
					comparand = current;
					exchange = (NodeSelectedDelegate)NodeSelectedDelegate.Remove(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeSelected, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
		}

		/// <summary>
		/// Событие, которое инициируется, когда элемент активируется.
		/// </summary>
		public event NodeSelectedDelegate NodeActivated
		{
			add
			{
				NodeSelectedDelegate comparand, exchange;
				NodeSelectedDelegate current = _nodeActivated;
				do
				{
					comparand = current;
					exchange = (NodeSelectedDelegate)NodeSelectedDelegate.Combine(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeActivated, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
			remove
			{
				NodeSelectedDelegate comparand, exchange;
				NodeSelectedDelegate current = _nodeActivated;
				do
				{
					comparand = current;
					exchange = (NodeSelectedDelegate)NodeSelectedDelegate.Remove(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeActivated, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
		}

		/// <summary>
		/// Событие, которое инициируется, когда элемент регистрируется
		/// (сразу после добавления в дерево).
		/// </summary>
		public event NodeRegisteringDelegate NodeRegistered
		{
			add
			{
				NodeRegisteringDelegate comparand, exchange;
				NodeRegisteringDelegate current = _nodeRegistered;
				do
				{
					comparand = current;
					exchange = (NodeRegisteringDelegate)NodeRegisteringDelegate.Combine(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeRegistered, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
			remove
			{
				NodeRegisteringDelegate comparand, exchange;
				NodeRegisteringDelegate current = _nodeRegistered;
				do
				{
					comparand = current;
					exchange = (NodeRegisteringDelegate)NodeRegisteringDelegate.Remove(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeRegistered, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
		}

		/// <summary>
		/// Событие, которое инициируется, когда элемент дерегистрируется
		/// (сразу перед удалением из дерева).
		/// </summary>
		public event NodeUnregisteringDelegate NodeUnregistering
		{
			add
			{
				NodeUnregisteringDelegate comparand, exchange;
				NodeUnregisteringDelegate current = _nodeUnregistering;
				do
				{
					comparand = current;
					exchange = (NodeUnregisteringDelegate)NodeUnregisteringDelegate.Combine(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeUnregistering, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
			remove
			{
				NodeUnregisteringDelegate comparand, exchange;
				NodeUnregisteringDelegate current = _nodeUnregistering;
				do
				{
					comparand = current;
					exchange = (NodeUnregisteringDelegate)NodeUnregisteringDelegate.Remove(comparand, value);
					current = Interlocked.CompareExchange(ref _nodeUnregistering, exchange, comparand);
				}
				while (!ReferenceEquals(current, comparand));
			}
		}

		/// <summary>
		/// Вызывает события, уведомляющие о том, что элемент выбран.
		/// </summary>
		/// <param name="node">Элемент, информация о котором передается с событием.</param>
		protected virtual void FireNodeSelected(NodeItem node)
		{
			// The field is read twice, so a concurrent unsubscribe between the check and the call
			// can leave it null.
			if (_nodeSelected != null)
				_nodeSelected(this, new NodeSelectedEventArgs(node));
		}

		/// <summary>
		/// Вызывает события, уведомляющие о том, что элемент активирован.
		/// </summary>
		/// <param name="node">Элемент, информация о котором передается с событием.</param>
		protected virtual void FireNodeActivated(NodeItem node)
		{
			if (_nodeActivated != null)
				_nodeActivated(this, new NodeSelectedEventArgs(node));
		}

		/// <summary>
		/// Вызывает события, уведомляющие о том, что элемент зарегистрирован.
		/// </summary>
		/// <param name="node">Элемент, информация о котором передается с событием.</param>
		private void FireNodeRegistered(NodeItem node)
		{
			if (_nodeRegistered != null)
				_nodeRegistered(this, new NodeRegisteringEventArgs(node));
		}

		/// <summary>
		/// Вызывает события, уведомляющие о том, что элемент дерегистрируется.
		/// </summary>
		/// <param name="node">Элемент, информация о котором передается с событием.</param>
		/// <param name="removing"><see langword="true" />, если элемент находится в процессе удаления, иначе - <see langword="false" />.</param>
		private void FireNodeUnregistering(NodeItem node, bool removing)
		{
			if (_nodeUnregistering != null)
				_nodeUnregistering(this, new NodeUnregisteringEventArgs(node, removing));
		}

		/// <summary>
		/// Возвращает соответствующий <see cref="NodeItem" /> элемент выборки (<see cref="TreeNode" />).
		/// </summary>
		/// <param name="item">Элемент для поиска в соответствующем списке выборки.</param>
		/// <returns>Элемент выборки, соответствующий <b>item</b>, иначе - <see langword="null" />.</returns>
		/// <exception cref="ArgumentNullException"><b>item</b> — <see langword="null"/>.</exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Свойство доступа получило, но <b>item</b> в дереве не существует</exception>
		protected TreeNode GetTreeNodeForItem(NodeItem item)
		{
			// может возникнуть KeyNotFoundException - что есть хорошо - в обход механизма регистрации добавлять нельзя
			return _treeNodes[item];
		}

		/// <summary>
		/// Возвращает соответствующий <see cref="NodeItem" /> элемент выборки (<see cref="TreeNode" />).
		/// </summary>
		/// <param name="item">Элемент для поиска в соответствующем списке выборки.</param>
		/// <returns>Элемент выборки, соответствующий <b>item</b>, иначе - <see langword="null" />.</returns>
		protected TreeNode GetTreeNodeForItemIfExist(NodeItem item)
		{
			// A null item returns null instead of throwing, unlike GetTreeNodeForItem.
			if ((item != null) && _treeNodes.ContainsKey(item))
				return _treeNodes[item];
			else
				return null;
		}

		/// <summary>
		/// Возвращает перечень всех зарегистрированных в контроле элементов.
		/// </summary>
		/// <returns>Перечень зарегистрированных элементов.</returns>
		protected IEnumerable<NodeItem> GetAllNodeItems()
		{
			// This is a live view of the dictionary keys, so registering or unregistering while a
			// caller enumerates it throws.
			return _treeNodes.Keys;
		}

		/// <summary>
		/// Регистрация узла в связном списке.
		/// </summary>
		/// <param name="node">Регистрируемый в дереве элемент.</param>
		/// <param name="rootNode">Корневой элемент.</param>
		/// <remarks>
		/// Для регистрации собственно в дерево (корень которого - <see cref="NodeTreeViewControl.tv" />) используйте NULL как rootNode.
		/// </remarks>
		protected virtual void RegisterNode(NodeItem node, NodeItem rootNode)
		{
			// Регистрация узла
			TreeNode tn = new TreeNode();
			// The Tag back-links the screen node to its item; SelectedItem, the click handlers and
			// drag all cast it back to NodeItem.
			tn.Tag = node;
			// Вставка в надлежащую позицию экранного представления
			if (node.ParentNode != null)
				// Если у node-элемента присутствует родительский - нужно добавлять в его список дочерних элементов
				_treeNodes[node.ParentNode].Nodes.Insert(node.Index, tn);
			else
			{
				// Если у node-элемента НЕ присутствует родительский - нужно добавлять в корень - 
				// полный список дочерних или полный список дочерних переданного объекта
				TreeNodeCollection tnc = tv.Nodes;
				// With a null rootNode the item goes to the top level of the view; otherwise under
				// rootNode's screen node, which must be registered.
				if (rootNode != null)
					tnc = GetTreeNodeForItem(rootNode).Nodes;
				// node.Index must be a valid position in the target collection, for example
				// 0..Count, or Insert throws.
				tnc.Insert(node.Index, tn);
			}
			// Add throws on a duplicate, so registering an already registered item fails here
			// after its TreeNode was inserted.
			_treeNodes.Add(node, tn);
			// Runs after insertion, because SetTreeNodeIcon reads the image list through
			// tn.TreeView, which is null for a detached node.
			SetTreeNodeIcon(node, tn);

			// Указать на события узла
			node.ChildNodes.NodeAdded += NodeAdded;
			// Each registration subscribes once; UnregisterNode must unsubscribe exactly the same
			// handlers or a removed item keeps this control alive.
			node.ChildNodes.NodeRemoving += NodeRemoving;
			node.DescriptionChanged += NodeDescriptionChanged;
			// System info changes reuse the description handler, which only refreshes the text.
			node.SystemInfoChanged += NodeDescriptionChanged;
			node.IconChanged += NodeIconChanged;

			// Уведомить узел о подключениях
			NodeDescriptionChanged(node, EventArgs.Empty);

			// Перейти к регистрации дочерних узлов
			foreach (NodeItem child in node.ChildNodes)
			{
				// Children are registered after the parent is in the dictionary, since they are
				// inserted under _treeNodes[node.ParentNode].
				RegisterNode(child, rootNode);
			}

			// Обработать автоматическую разметку
			if (AutoExpandNodes && tn.Parent != null)
				ExpandNode(tn.Parent);

			// Событие зарегистрированного элемента
			FireNodeRegistered(node);
		}

		/// <summary>
		/// Дерегистрация узла, в т. ч. и не являющегося вершиной (т. е. нетерминального) - т. е. в том числе и узла,
		/// присутствующего в связном списке.
		/// </summary>
		/// <param name="node">Регистрируемый в дереве элемент.</param>
		/// <param name="removing">Информация о том, что неиерархическая дерегистрация инициируется при операции удаления узла.</param>
		/// <remarks>
		/// Существует, т. к. ranchor должен верно отслеживать вершины, направленные из данного класса
		/// к его дочерним элементам (это касается не только текущего, но и всех остальных дочерних). Для корректного решения
		/// подобных ситуаций используется данный метод.
		/// Параметр removing в текущей реализации не имеет особого смысла - он был необходим в некоторых ранних версиях
		/// модуля, когда при дерегистрации не было возможности чисто программным путем получить информацию о том, осуществляется
		/// ли удаление узла.
		/// </remarks>
		protected virtual void UnregisterNode(NodeItem node, bool removing)
		{
			// Дерегистрация дочерних элементов именно в таком порядке обеспечивает корректное удаление деревьев вершин.
			foreach (NodeItem child in node.ChildNodes)
			{
				// Children go first, so the whole subtree is unregistered before the parent's
				// handlers and TreeNode are removed.
				UnregisterNode(child, removing);
			}

			// предотвратить повторную дерегистрацию
			if (!_treeNodes.ContainsKey(node))
				return;

			// Отредактировать события узла
			node.ChildNodes.NodeAdded -= NodeAdded;
			// Must mirror the subscriptions made in RegisterNode one for one.
			node.ChildNodes.NodeRemoving -= NodeRemoving;
			node.DescriptionChanged -= NodeDescriptionChanged;
			node.SystemInfoChanged -= NodeDescriptionChanged;
			// NodeUnregistering is raised after unsubscribing but while the item is still in the
			// dictionary.
			node.IconChanged -= NodeIconChanged;

			// Событие
			FireNodeUnregistering(node, removing);

			// Объект мог уже находиться в процессе освобождения ресурсов (под Mono Disposing уже сброшен, а IsDisposed установлен)
			if (!this.Disposing && !this.IsDisposed)
			{
				// Удаление картинки
				UnsetTreeNodeImage(_treeNodes[node]);
				// Удаление вершины из экранного представления
				_treeNodes[node].Remove();

				// Удаление вершины из словаря
				_treeNodes.Remove(node);
			}
		}

		/// <summary>
		/// Привязывает индивидуальное дерево к текущему <see cref="NodeItem" />.
		/// </summary>
		/// <param name="tree">Дерево.</param>
		/// <param name="rootItem">Корневой элемент, в который будет вставлено дерево..</param>
		/// <remarks>
		/// Предупреждения: каждый контрол может поддерживать лишь одно дерево одновременно. Каждый отдельный
		/// <see cref="_attachedTrees" /> элемент не может быть закреплен более, чем за одним выбранным деревом.
		/// </remarks>
		private void bindToTree(NodeTree tree, NodeItem rootItem)
		{
			// tree must not be null; callers check this before binding.
			Debug.Assert(tree != null);

			tree.Nodes.NodeAdded += NodeAdded;
			tree.Nodes.NodeRemoving += NodeRemoving;
			foreach (NodeItem node in tree.Nodes)
			{
				// Each RegisterNode also registers the node's whole subtree.
				RegisterNode(node, rootItem);
			}
		}

		/// <summary>
		/// Отсоединяет дерево от текущего контрола.
		/// </summary>
		/// <param name="tree">Дерево.</param>
		private void unbindFromTree(NodeTree tree)
		{
			Debug.Assert(tree != null);

			// Handlers are removed before nodes are unregistered, the reverse of bindToTree.
			tree.Nodes.NodeAdded -= NodeAdded;
			tree.Nodes.NodeRemoving -= NodeRemoving;
			foreach (NodeItem node in tree.Nodes)
			{
				// false marks unbinding, not deletion, for NodeUnregistering handlers.
				UnregisterNode(node, false);
			}
		}

		/// <summary>
		/// Возвращает и задает экранное дерево, предназначенное для отображения.
		/// </summary>
		/// <remarks>
		/// Все элементы данного дерева упорядочиваются максимально аналогично их упорядочиванию в драйвере. Только допустимые
		/// элементы дерева могут быть вставлены в накопитель дерева.
		/// </remarks>
		[Browsable(false)]
		public virtual NodeTree NodeTree
		{
			get
			{
				return _nodeTree;
			}
			set
			{
				// Если элемент раньше был привязан, то от него следует отвязаться
				if (_nodeTree != null)
				{
					// Unbinding before the field changes ensures the old tree's handlers are
					// removed even when the new value is the same tree.
					unbindFromTree(_nodeTree);
				}

				// Odstranení stàvajícího zobrazovacího stromu.
				// Во время обработки событий формы, к которой относится данный контрол может одновременно происходить
				// его отработка, вследствие чего появляется возможность того, что контрол в силу ряда причин в данный
				// момент времени уже находится в процессе освобождения ресурсов.
				if (!this.Disposing)
					tv.Nodes.Clear();

				// Assigning null leaves the control empty and unbound.
				_nodeTree = value;
				// Если новый элемент null - оставить элемент некоренным, вновь привязкой не заниматься
				if (_nodeTree != null)
				{
					// Binding with a null root places the tree's nodes at the view's top level.
					bindToTree(_nodeTree, null);
				}
			}
		}

		/// <summary>
		/// Раскрывает данный узел, помечая операцию как инициированную программно, чтобы обработчики
		/// раскрытия ветви ее не отменяли.
		/// </summary>
		/// <param name="node">Вершина экранного представления, которая должна быть раскрыта.</param>
		private void ExpandNode(TreeNode node)
		{
			// Sets the flag so the BeforeExpand handler lets this expansion through, and resets
			// it right after, so later expansions again go only through a click.
			_manual = true;
			node.Expand();
			_manual = false;
		}

		/// <summary>
		/// Возвращает и задает выбранный в данный момент элемент интерфейса.
		/// </summary>
		/// <remarks>
		/// Может быть также null, если выбранные элементы не заданы.
		/// Если устанавливаемый элемент не зарегистрирован в контроле, выделение снимается.
		/// </remarks>
		[Browsable(false)]
		public NodeItem SelectedItem
		{
			get
			{
				// The Tag of every TreeNode created here holds a NodeItem, so the cast holds for
				// nodes added through registration.
				if (tv.SelectedNode != null)
					return (NodeItem)tv.SelectedNode.Tag;
				else
					return null;
			}
			set
			{
				// An unregistered or null value yields null, which clears the selection.
				tv.SelectedNode = GetTreeNodeForItemIfExist(value);
			}
		}

		/// <summary>
		/// Возвращает полный путь до <see cref="NodeItem"/> элемента.
		/// </summary>
		/// <param name="node">Элемент данных.</param>
		/// <returns>Полный путь до элемента в виде "A\B\...\N". Если указанный элемент не был зарегистрирован,
		/// будет возвращена пустая строка.</returns>
		public string GetNodeFullPathIfPresent(NodeItem node)
		{
			// FullPath joins node texts with the view's PathSeparator, for example "A\B" for B
			// under A.
			TreeNode tn = GetTreeNodeForItemIfExist(node);
			if (tn == null)
				return string.Empty;
			else
				return tn.FullPath;
		}

		/// <summary>
		/// Задает цвет указанному элементу.
		/// </summary>
		/// <param name="node">Элемент данных.</param>
		/// <param name="color">Цвет. Для возвращения цвета фона по умолчанию укажите <see cref="Color.Empty"/>.</param>
		/// <returns>true - фон элемента был установлен, false - переданный элемент не был зарегистрирован, цвет фона не установлен.</returns>
		public bool SetNodeBackColorIfPresent(NodeItem node, Color color)
		{
			TreeNode tn;
			// TryGetValue throws for a null node.
			if (!_treeNodes.TryGetValue(node, out tn))
				return false;
			else
			{
				tn.BackColor = color;
				return true;
			}
		}

		/// <summary>
		/// Возвращает или задает информацию о том, требуется ли автоматическое раскрытие узлов в том случае, если произведена 
		/// привязка нового дерева к текущему контролу (либо в привязанное дерево добавлены какие-либо новые вершины).
		/// </summary>
		/// <remarks>
		/// Если данное свойство установлено в значение <see langword="true"/>, при любом добавлении в дерево нового элемента
		/// автоматически разворачивается ветвь его родительского узла. По умолчанию свойство установлено в значение <see langword="true"/>.
		/// </remarks>
		[DefaultValue(true)]
		public bool AutoExpandNodes
		{
			get
			{
				// Read on each RegisterNode, so changing it affects only items added afterwards.
				return _autoExpandNodes;
			}
			set
			{
				_autoExpandNodes = value;
			}
		}

		/// <summary>
		/// Возвращает или задает информацию о том, возможно ли перетаскивать узлы "drag and drop" вручную.
		/// </summary>
		/// <remarks>
		/// Если данное свойство установлено в значение <see langword="true"/>, осуществляется возможность перетаскивания
		/// узлов (механизм WinForms). По умолчанию свойство установлено в значение <see langword="false"/>.
		/// </remarks>
		[DefaultValue(false)]
		public bool EnableItemsDrag
		{
			get
			{
				return _enableItemsDrag;
			}
			set
			{
				_enableItemsDrag = value;
			}
		}

		/// <summary>
		/// Задает для вершины в представлении дерева картинку, предоставляемую вершиной объектной модели.
		/// </summary>
		/// <param name="node">Вершина объектной модели, предоставляющая информацию о картинке (в частности, картинку).</param>
		/// <param name="tn">Вершина в представлении дерева, которая получает информацию о картинке.</param>
		private static void SetTreeNodeIcon(NodeItem node, TreeNode tn)
		{
			// tn must already be in a TreeView; a detached node has a null TreeView.
			TreeView tv = tn.TreeView;
			// An item with no icon keeps any key it had; a changed icon replaces the node's
			// previous image with a new one.
			if (node.Icon != null)
			{
				tv.ImageList.Images.RemoveByKey(tn.SelectedImageKey);
				// unique id required for proper image list updating - GUID's simplest for this aim
				string newImage = Guid.NewGuid().ToString();
				tv.ImageList.Images.Add(newImage, node.Icon);
				// All three keys share one value, so UnsetTreeNodeImage can find the image from
				// SelectedImageKey.
				tn.StateImageKey = tn.ImageKey = tn.SelectedImageKey = newImage;
			}
		}

		/// <summary>
		/// Оперативное обновление картинок у вершин дерева после того, как изменены первоначальные привязки вершин данного дерева к картинкам.
		/// </summary>
		/// <param name="tn">Экранная вершина, имеющая соответствующий элементу <see cref="TreeNode.Tag"/> экземпляр <see cref="NodeItem"/>.</param>
		private void RefreshTreeNodesImageKeys(TreeNode tn)
		{
			// Regenerate images layout to update latest images by assigning them existing connected
			// keys in cycle - for each child node
			tn.SelectedImageKey = tn.SelectedImageKey;
			// Reassigning the key makes the node look up its image again after the image list's
			// indexes shifted.
			foreach (TreeNode childTn in tn.Nodes)
			{
				RefreshTreeNodesImageKeys(childTn);
			}
		}

		/// <summary>
		/// Оперативное обновление картинок у вершин дерева после того, как изменены первоначальные привязки вершин данного дерева к картинкам.
		/// </summary>
		private void RefreshTreeNodesImageKeys()
		{
			foreach (TreeNode tn in tv.Nodes)
			{
				RefreshTreeNodesImageKeys(tn);
			}
		}

		/// <summary>
		/// Удаляет из <see cref="TreeView"/> изображение, привязанное к экранному node - <see cref="TreeView.Nodes"/> (вершина).
		/// </summary>
		/// <param name="tn">Экранная вершина, для которой удаляется картинка.</param>
		private static void UnsetTreeNodeImage(TreeNode tn)
		{
			// The key is captured before the keys are cleared, since it is needed to remove the
			// image.
			string imageKey = tn.SelectedImageKey;
			// Удаление привязки вершины к картинкам и самой картинки.
			tn.StateImageKey = tn.ImageKey = tn.SelectedImageKey = string.Empty;
			// RemoveByKey with an empty key, for a node that never had an icon, removes nothing.
			tn.TreeView.ImageList.Images.RemoveByKey(imageKey);
		}

		/// <summary>
		/// Обработчик события удаления объекта из коллекции.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void NodeRemoving(NodeItemCollection sender, NodeItemCollectionChangedEventArgs e)
		{
			// true tells NodeUnregistering handlers the item is being deleted.
			UnregisterNode(e.Node, true);
			// Removing images shifts indexes in the image list, so all remaining nodes refresh
			// their keys.
			RefreshTreeNodesImageKeys();
		}

		/// <summary>
		/// Обработчик события добавления объекта в коллекцию.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void NodeAdded(NodeItemCollection sender, NodeItemCollectionChangedEventArgs e)
		{
			// Registers under the item's parent; a top-level item of an attached tree goes under
			// the item that tree is attached to, any other at the top level.
			NodeItem rootItem = null;
			foreach (KeyValuePair<NodeItem, NodeTree> pair in _attachedTrees)
				if (pair.Value.Nodes == sender)
					rootItem = pair.Key;
			RegisterNode(e.Node, rootItem);
		}

		/// <summary>
		/// Обработчик события, отслеживающий изменение у картинки.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void NodeIconChanged(NodeItem sender, EventArgs e)
		{
			// The sender must be registered, or the indexer throws KeyNotFoundException.
			SetTreeNodeIcon(sender, _treeNodes[sender]);
			// Вызов подчищающей функции - для пересчета привязанностей экранных элементов к картинкам и предупреждения нарушения таковых
			// См. пояснение к RefreshTreeNodesImageKeys.
			RefreshTreeNodesImageKeys();
		}

		/// <summary>
		/// Обработчик события, отслеживающего изменения описания элемента.
		/// </summary>
		/// <param name="node">Элемент, для которого указано событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void NodeDescriptionChanged(NodeItem node, EventArgs e)
		{
			// Throws KeyNotFoundException for an unregistered node, so this runs only after
			// _treeNodes.Add in RegisterNode.
			_treeNodes[node].Text = node.Description;
		}

		/// <summary>
		/// Обработчик события, отслеживающий переключение выбранного в настоящий момент элемента.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void tv_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Fires for keyboard, mouse and programmatic selection alike, including setting
			// SelectedItem.
			FireNodeSelected((NodeItem)e.Node.Tag);
		}

		/// <summary>
		/// Обработчик события, отслеживающий активацию выбранного в настоящий момент элемента.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void tv_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			FireNodeActivated((NodeItem)e.Node.Tag);
		}

		/// <summary>
		/// Обработчик события, отслеживающий нажатие кнопки на клавиатуре.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void tv_KeyDown(object sender, KeyEventArgs e)
		{
			// Keys pressed with no selected item or with a Tag that is not a NodeItem are not
			// forwarded to the control's KeyDown.
			TreeView t = sender as TreeView;
			if (t == null) return;
			if (t.SelectedNode == null) return;
			NodeItem node = t.SelectedNode.Tag as NodeItem;
			if (node == null) return;
			e.Handled = true;

			// Return activates the item, the keyboard counterpart of a double click.
			if (e.KeyCode == Keys.Return)
			{
				FireNodeActivated(node);
			}

			// Handled is cleared so subscribers of this control's KeyDown see the key as
			// unhandled.
			e.Handled = false;
			OnKeyDown(e);
		}

		/// <summary>
		/// Возвращает элемент, находящийся в указанной глобальной позиции.
		/// </summary>
		/// <param name="globalPostion">Глобальная позиция.</param>
		/// <returns>Элемент, если он находится в указанной позиции и контрол заполнен, иначе - <see langword="null"/>.</returns>
		public NodeItem GetNodeAt(Point globalPostion)
		{
			// globalPostion is in screen coordinates and is converted to the view's client
			// coordinates.
			TreeNode tn = tv.GetNodeAt(tv.PointToClient(globalPostion));
			if (tn == null)
				return null;
			else
			{
				return getNodeTreeItem(tn);
			}
		}

		/// <summary>
		/// Возвращает привязанный <see cref="NodeItem"/> к <see cref="TreeNode"/> узлу.
		/// </summary>
		/// <param name="node">Вершина.</param>
		/// <returns>Синхронизированный с <b>tn.Tag</b> экземпляр.</returns>
		private static NodeItem getNodeTreeItem(TreeNode node)
		{
			// Throws InvalidCastException if the Tag is not a NodeItem.
			return (NodeItem)node.Tag;
		}

		/// <summary>
		/// Обработчик события, отслеживающего события по клику мыши на экранной вершине дерева.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		/// <remarks>
		/// Основной код данного обработчика событий позволяет разворачивать и сворачивать экранные элементы
		/// только по двойному клику мышью.
		/// </remarks>
		private void trvSectores_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Code to emulate double-click expanding and collapsing of nodes.
			if (_before && !_click)
			{
				// _manual lets the following Expand or Collapse pass the Before handlers, and is
				// reset right after.
				_manual = true;
				if (e.Node.IsExpanded)
					e.Node.Collapse();
				else
					e.Node.Expand();
				_manual = false;
			}

			// Reset so the next click toggles only after another attempted expand or collapse.
			_before = false;
			_click = true;
		}

		/// <summary>
		/// Обработчик события, отслеживающего события по до открытия ветви на экранной вершине дерева.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void trvSectores_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// Records an attempted change for the next click handler.
			_before = true;
			_click = false;

			// Отменить раскрытие ветви, не инициированное программно
			if (!_manual)
				e.Cancel = true;
		}
        /// <summary>
		/// Обработчик события, отслеживающего события по до закрытия ветви на экранной вершине дерева.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void trvSectores_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			_before = true;
			_click = false;

			// Отменить закрытие ветви, не инициированное программно
			if (!_manual)
				e.Cancel = true;
		}

		/// <summary>
		/// Обработчик события, отслеживающего двойное нажатие кнопки мыши на вершине дерева.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void trvSectores_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// Marks the double click as a click so the next single click does not toggle.
			_before = false;
			_click = true;
		}

		/// <summary>
		/// Обработчик события, отслеживающий нажатие кнопки мыши на дереве.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void tv_MouseDown(object sender, MouseEventArgs e)
		{
			// Drag starts only on the first mouse move after a press.
			_mouseDown = true;
		}

		/// <summary>
		/// Обработчик события, отслеживающий отпускание кнопки мыши на дереве.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		private void tv_MouseUp(object sender, MouseEventArgs e)
		{
			_mouseDown = false;
		}

		/// <summary>
		/// Обработчик события, отслеживающий перетаскивание мыши по дереву.
		/// </summary>
		/// <param name="sender">Объект, который инициировал событие.</param>
		/// <param name="e">Сопутствующие событию аргументы.</param>
		/// <remarks> Всегда перетаскивает объекты типа NodeItem.</remarks>
		private void tv_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_mouseDown) return;
			// Cleared at once, so one press starts at most one drag, even when dragging is
			// disabled.
			_mouseDown = false;
			if (!EnableItemsDrag) return;

			TreeNode tn = tv.GetNodeAt(e.Location);
			if (tn != null)
			{
				// The dragged node is selected first, which raises NodeSelected before the drag
				// begins.
				tv.SelectedNode = tn;
				NodeItem node = getNodeTreeItem(tn);
				// DoDragDrop blocks until the drop ends; the data is the NodeItem itself.
				tv.DoDragDrop(node, DragDropEffects.All);
			}
		}
	}

	/// <summary>
	/// Представляет аргументы события выбора или активации элемента дерева информации.
	/// </summary>
	public class NodeSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// Создает новый объект типа <see cref="NodeSelectedEventArgs"/>.
		/// </summary>
		/// <param name="node">Элемент дерева информации.</param>
		public NodeSelectedEventArgs(NodeItem node)
		{
			_node = node;
		}

		/// <summary>
		/// Элемент, с которым связаны текущие аргументы событий.
		/// </summary>
		private readonly NodeItem _node;

		/// <summary>
		/// Возвращает выбранный в настоящий момент элемент дерева информации.
		/// </summary>
		public NodeItem Node
		{
			get
			{
				return _node;
			}
		}
	}

	/// <summary>
	/// Представляет аргументы регистрации элемента дерева информации.
	/// </summary>
	public class NodeRegisteringEventArgs : EventArgs
	{
		/// <summary>
		/// Создает новый объект типа <see cref="NodeRegisteringEventArgs"/>.
		/// </summary>
		/// <param name="node">Элемент дерева информации.</param>
		public NodeRegisteringEventArgs(NodeItem node)
		{
			_node = node;
		}

		/// <summary>
		/// Элемент, с которым связаны текущие аргументы событий.
		/// </summary>
		private readonly NodeItem _node;

		/// <summary>
		/// Возвращает элемент дерева информации.
		/// </summary>
		public NodeItem Node
		{
			get
			{
				return _node;
			}
		}
	}

	/// <summary>
	/// Представляет аргументы дерегистрации элемента дерева информации.
	/// </summary>
	public class NodeUnregisteringEventArgs : EventArgs
	{
		/// <summary>
		/// Создает новый объект типа <see cref="NodeUnregisteringEventArgs"/>.
		/// </summary>
		/// <param name="node">Элемент дерева информации.</param>
		/// <param name="removing">Информация о том, что элемент удаляется.</param>
		public NodeUnregisteringEventArgs(NodeItem node, bool removing)
		{
			_node = node;
			// Carries the removing flag passed to UnregisterNode: true for deletion from a
			// collection, false for unbinding.
			_removing = removing;
		}

		/// <summary>
		/// Элемент, с которым связаны текущие аргументы событий.
		/// </summary>
		private readonly NodeItem _node;

		/// <summary>
		/// Скрытое поле свойства <see cref="Removing" />.
		/// </summary>
		private readonly bool _removing;

		/// <summary>
		/// Возвращает элемент дерева информации.
		/// </summary>
		public NodeItem Node
		{
			get
			{
				return _node;
			}
		}

		/// <summary>
		/// Возвращает информацию об том, что это действительно удаление элемента.
		/// </summary>
		public bool Removing
		{
			get
			{
				return _removing;
			}
		}
	}
}
