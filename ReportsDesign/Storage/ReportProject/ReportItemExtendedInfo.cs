using System;
using System.Xml.Serialization;
using PluginSdk.Exceptions;
using PluginSdk.Tools;
using ReportContentManaging.Report.ItemsTree;

namespace ReportsDesign.Storage.ReportProject
{
    /// <summary>
    /// Объект описывает информацию, относящуюся к элменту отчета, представленного в дереве. Элемент может иметь как обычный дочерний объекты
    /// так и представленные в дереве. Корневым объектом отчета является объект ReportProjectInfo.
    /// </summary>
    public class ReportItemExtendedInfo : IIdentificable
    {

        #region Простые свойства

        /// <summary>
        /// Subscribes to its own child list so every added child is re-parented to this item and
        /// inherits its report, and every removed child is detached from both.
        /// </summary>
        public ReportItemExtendedInfo()
        {
            _childNodes.ItemAdded += ItemAdded;
            _childNodes.ItemRemoving += ItemRemoving;
        }


        /// <summary>
        /// Setting Report on the added child also cascades the report down the child's own subtree
        /// and may mark the report as needing a rebuild if that child needs recompilation.
        /// </summary>
        void ItemAdded(KeyedList<ReportItemExtendedInfo> sender, KeyedListChangedEventArgs<ReportItemExtendedInfo> e)
        {
            e.Item.Parent = this;
            e.Item.Report = Report;
        }

        /// <summary>
        /// Static because it only clears the item being removed; the removed subtree then has no
        /// report, so its NeedRecompilation no longer reaches any report.
        /// </summary>
        static void ItemRemoving(KeyedList<ReportItemExtendedInfo> sender, KeyedListChangedEventArgs<ReportItemExtendedInfo> e)
        {
            e.Item.Parent = null;
            e.Item.Report = null;
        }


        private string _nodeId = string.Empty;

        /// <summary>
        /// Идентификатор пункта в дереве (для жесткосвязанных пунктов, каковыми в настоящий момент являются
        /// документ и раздел)
        /// </summary>
        [XmlAttribute]
        public string NodeId
        {
            get { return _nodeId; }
            // Write-once: any non-empty value locks the id, and a second assignment throws.
            // Assigning null or an empty string leaves it writable.
            set
            {
                if (!String.IsNullOrEmpty(_nodeId))
                    throw new ReadonlyFieldSetException("NodeId");
                _nodeId = value;
            }
        }

        private ReportItemExtendedInfoChangedDelegate _systemInfoChangedDelegate;
        public event ReportItemExtendedInfoChangedDelegate SystemInfoChanged
        {
            add { _systemInfoChangedDelegate += value; }
            remove { _systemInfoChangedDelegate -= value; }
        }

        private void FireSystemInfoChanged()
        {
            if (_systemInfoChangedDelegate != null)
                _systemInfoChangedDelegate(this, EventArgs.Empty);
        }


        private string _typeId = string.Empty;

        /// <summary>
        /// Указывает на тип создаваемого WorkControl-a.
        /// </summary>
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

        private bool _hasErrors = false;
        /// <summary>
        /// Указывает, что есть ошибка, делающая невозможной сборку проекта.
        /// Это, например, незаполненные в документе данные. Флаг не устанавливает дизайнер, его
        /// устанавливает сама сборка при условии критической ошибки
        /// </summary>
        [XmlAttribute]
        public bool HasErrors
        {
            get { return _hasErrors; }
            set
            {
                _hasErrors = value;
                FireSystemInfoChanged();
            }
        }

        private bool _needRecompilation = false;
        /// <summary>
        /// Свойство указывает, что для корректной сборки проект необходимо сохранить. 
        /// Устанавливается дизайнер при любом явном изменении свойств по умолчанию (создании заново).
        /// </summary>
        [XmlAttribute]
        public bool NeedRecompilation
        {
            get { return _needRecompilation; }
            // Raising the flag on an item already attached to a report marks the whole report for
            // rebuild; clearing it never resets the report's flag.
            set
            {
                _needRecompilation = value;
                RefreshReportNeedRebuild();
                FireSystemInfoChanged();
            }
        }

        readonly KeyedList<ReportItemExtendedInfo> _childNodes = new KeyedList<ReportItemExtendedInfo>();
        /// <summary>
        /// Дочерние элементы. В дереве UI два дочерних элемента есть только у документа: разделы и печатные формы (как обычные документы).
        /// У разделов один дочерний элемент - это данные, назначаемые разделу. Во всех остальных случаях у элемента либо один дочерний 
        /// (который есть - данные), либо нет (чего нет - редактор элемента).
        /// </summary>
        public KeyedList<ReportItemExtendedInfo> ChildNodes
        {
            get
            {
                return _childNodes;
            }
        }

        /// <summary>
        /// Only pushes the flag upward when it is true, so a detached item or one not needing
        /// recompilation never changes the report.
        /// </summary>
        private void RefreshReportNeedRebuild()
        {
            if (_report != null)
            {
                if (NeedRecompilation)
                    _report.SetNeedRebuild();
            }
        }

        #endregion

        #region Ссылки на объекты высшего порядка

        /// <summary>Ссылка на раздел-родитель</summary>
        private ReportItemExtendedInfo _parent = null;
        /// <summary>Ссылка на раздел-родитель</summary>
        [XmlIgnore]
        public ReportItemExtendedInfo Parent
        {
            get { return _parent; }
            internal set
            {
                _parent = value;
                FireSystemInfoChanged();
            }
        }

        private ReportProjectInfo _report = null;
        [XmlIgnore]
        public ReportProjectInfo Report
        {
            get { return _report; }
            // Propagates recursively to the whole subtree, so attaching a root item to a report
            // attaches every descendant in one assignment.
            internal set
            {
                _report = value;
                foreach (ReportItemExtendedInfo info in _childNodes)
                {
                    info.Report = value;
                }
                RefreshReportNeedRebuild();
                FireSystemInfoChanged();
            }
        }        
        #endregion

        #region Методы и свойства, связанные с интеграцией в дерево элементов

        /// <summary>
        /// Reads the same backing field as NodeId, so an item whose id was set by AssignId also
        /// reports it through NodeId.
        /// </summary>
        public string Id
        {
            get { return _nodeId; }
        }

        /// <summary>Метод, присваивающий корректный Id тому поддереву, что приготовлено 
        /// для сборки в проект</summary>
        public void AssignId(NodeItem node)
        {
            // Writes the field directly, bypassing the NodeId write-once check, so it can
            // overwrite an already assigned id.
            _nodeId = node.Id;
        }

        private object _tag = null;
        /// <summary>
        /// Ссылка на нерелевантный объект, который может правктически любым образом привязать к себе дизайнер. В первую очередь это объекты ссылок, компилируемых в сборку. 
        /// </summary>
        [XmlIgnore]
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion

        /// <summary>
        /// Deep copy: children are cloned recursively and attached through ChildNodes.Add, so the
        /// copy's subtree has the copy as parent. Tag is copied as the same reference, and Report
        /// is not copied, so the clone starts detached.
        /// </summary>
        public ReportItemExtendedInfo(ReportItemExtendedInfo toClone)
            :this()
        {
            HasErrors = toClone.HasErrors;
            // NeedRecompilation is copied before any report is attached, so this assignment alone
            // cannot mark a report for rebuild.
            NeedRecompilation = toClone.NeedRecompilation;
            // Safe to assign here only because a fresh instance has an empty id; assigning it
            // again later would throw.
            NodeId = toClone.NodeId;
            TypeId = toClone.TypeId;
            Tag = toClone.Tag;
            foreach (ReportItemExtendedInfo info in toClone.ChildNodes)
            {
                ChildNodes.Add(new ReportItemExtendedInfo(info));
            }
        }
    }
}
