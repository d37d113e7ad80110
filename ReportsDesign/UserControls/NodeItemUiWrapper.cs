/*
 * Wraps a tree node together with its extended info so that their settings can be shown with
 * display names and categories, through the System.ComponentModel Description and Category
 * attributes. Most properties read and write straight through to the NodeItem. TypeId and Id are
 * read-only, and HasError comes from the extended info, read-only as well. Instances are made only
 * through GetWrapper, which returns null unless both objects are given.
 */
using System.ComponentModel;
using ReportsDesign.Storage.ReportProject;
using ProjectFramework.References;
using ReportContentManaging.Report.ItemsTree;
using PluginSdk.Tools;
using System.Drawing;
using PluginSdk.Persistance;

namespace ReportsDesign.UserControls
{
    /// <summary>
    /// Класс обертка для элементов дерева и дополнительной информации о них.
    /// </summary>    
    public class NodeItemUiWrapper
    {
        /// <summary>
        /// These references are fixed at construction, so each wrapper always edits the same node.
        /// </summary>
        private readonly NodeItem _node;
        private readonly ReportItemExtendedInfo _exNode;

        /// <summary>
        /// The constructor is private so that GetWrapper can reject null arguments before a wrapper
        /// exists.
        /// </summary>
        private NodeItemUiWrapper(NodeItem node, ReportItemExtendedInfo exNode)
        {
            _node = node;
            _exNode = exNode;
        }

        [Description("Значек в дереве")]
        [Category("Внешний вид")]
        public Image Icon
        {
            get { return _node.Icon; }
            set { _node.Icon = value; }
        }

        [Description("Имя в дереве")]
        [Category("Внешний вид")]
        public string Description
        {
            get { return _node.Description; }
            set { _node.Description = value; }
        }

        /// <summary>
        /// The value is passed through unchecked; according to the description text, -1 leaves the
        /// element out of the report description.
        /// </summary>
        [Description("Позиция описания элемента в описании отчета. Введите -1 для исключения данного элемента из описания отчета")]
        [Category("Системные")]
        public int DescriptionPosition
        {
            get { return _node.DescriptionPosition; }
            set { _node.DescriptionPosition = value; }
        }

        [Description("Тип WorkControl элемента")]
        [Category("Системные")]
        public string TypeId
        {
            get { return _node.TypeId; }
        }

        [Description("Является ли данный элемент шаблонным")]
        [Category("Системные")]
        public bool IsTemplate
        {
            get { return _node.IsTemplate; }
            set { _node.IsTemplate = value; }
        }

        [Description("Может ли данный элемент быть удален")]
        [Category("Системные")]
        public bool Fixed
        {
            get { return _node.Fixed; }
            set { _node.Fixed = value; }
        }

        [Description("Указывает, что данный элемент - логически атомарный элемент, используемый для отображения категорий в серверной части")]
        [Category("Системные")]
        public bool IsLogicContainer
        {
            get { return _node.IsLogicContainer; }
            set { _node.IsLogicContainer = value; }
        }

        [Description("Присвоенный идентификатор")]
        [Category("Системные")]
        public string Id
        {
            get { return _node.Id; }
        }

        [Description("Должен ли элемент быть автоматически загружен при открытии документа")]
        [Category("Системные")]
        public bool AutoOpen
        {
            get { return _node.AutoOpen; }
            set { _node.AutoOpen = value; }
        }

        [Description("True, если текущее состояние элемента не позволяет его включить в откомпилированный проект. Следует запустить дизайнер.")]
        [Category("Компиляция")]
        public bool HasError
        {
            // This reads the flag that the build sets on the extended info, not a property of the
            // node itself.
            get { return _exNode.HasErrors; }
        }

        public static NodeItemUiWrapper GetWrapper(NodeItem node, ReportItemExtendedInfo exNode)
        {
            // A null result lets the caller show nothing instead of a wrapper that would throw on
            // its first property read.
            if (node == null)
                return null;
            if (exNode == null)
                return null;
            return new NodeItemUiWrapper(node, exNode);
        }
    }
}
