using System;
using System.ComponentModel;
using ReportsDesign.Storage.WorkControlDataDesigners;

namespace ReportsDesign.UserControls
{
    /// <summary>
    /// Обертка, для отображения дополнительной иформации, доступной через ORM ProjectFramework
    /// </summary>
    public class DataDesignerUiWrapper : IWorkControlDataDesignerInfo
    {
        /// <summary>
        /// Every property reads through this field, so the wrapper shows live values; the private
        /// constructor plus GetWrapper keep it non-null.
        /// </summary>
        private readonly IWorkControlDataDesignerInfo _element = null;

        /// <summary>
        /// Тип обрабатываемого элемента
        /// </summary>
        [Category("Системные"), Description("Тип обрабатываемого элемента")]
        public string TypeIdentifier { get { return _element.TypeIdentifier; } } 

        /// <summary>
        /// Имя физического файла, содержащего сборку с классом редактора
        /// </summary>
        [Category("Модули"), Description("Имя файла сборки модуля")]
        public string AssemblyFileName { get { return _element.AssemblyFileName; } } 


        /// <summary>
        /// Имя класса редактора
        /// </summary>
        [Category("Модули"), Description("Имя класса модуля")]
        public string ClassName { get { return _element.ClassName; } } 

        /// <summary>
        /// Имя сборки модуля
        /// </summary>
        [Category("Модули"), Description("Имя сборки модуля")]
        public string AssemblyName
        {
            get { return _element.AssemblyName; }
        }

        /// <summary>
        /// Версия файла сборки модуля
        /// </summary>
        [Category("Модули"), Description("Версия сборки модуля")]
        public Version AssemblyVersion
        {
            get { return _element.AssemblyVersion; }
        }

        #region Construction

        /// <summary>
        /// Only GetWrapper calls this, and it rejects null, so the property getters need no null
        /// checks.
        /// </summary>
        private DataDesignerUiWrapper(IWorkControlDataDesignerInfo element)
        {
            _element = element;
        }

        /// <summary>
        /// Создает обертку, только если element != null
        /// </summary>
        /// <param name="element"></param>
        public static DataDesignerUiWrapper GetWrapper(IWorkControlDataDesignerInfo element)
        {
            // A null element gives a null wrapper, so a property grid shows an empty selection
            // instead of throwing on its first getter.
            if (element == null) return null;
            return new DataDesignerUiWrapper(element);
        }
        #endregion

    }
}
