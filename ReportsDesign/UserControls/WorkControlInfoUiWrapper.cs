using System;
using System.ComponentModel;
using System.Drawing;
using ReportsDesign.Storage.WorkControls;

namespace ReportsDesign.UserControls
{
    /// <summary>
    /// Обертка, для отображения дополнительной информации, доступной через ORM ProjectFramework
    /// </summary>
    public class WorkControlInfoUiWrapper : IWorkControlInfo
    {
        /// <summary>
        /// Every property reads through this field on each access, so the grid always shows the
        /// live values of the wrapped element rather than a snapshot taken at construction.
        /// </summary>
        private readonly IWorkControlInfo _element = null;

        /// <summary>
        /// Тип обрабатываемого элемента
        /// </summary>
        [Category("Системные"), Description("Тип обрабатываемого элемента")]
        public string TypeIdentifier { get { return _element.TypeIdentifier; } } 

        /// <summary>
        /// Заголовок элемента
        /// </summary>
        [Category("Оформление"), Description("Заголовок элемента")]
        public string HeaderText { get { return _element.HeaderText; } } 

        /// <summary>
        /// Должен быть отредактирован, еще до того, как окно сможет быть закрыто
        /// </summary>
        [Category("Системные"), Description("Обязательно должен быть отредактирован редактором")]
        public  bool MustBeDesigned { get { return _element.MustBeDesigned; } } 

        /// <summary>
        /// Привязка общих для всех типов модулей в единый пакет, или нет
        /// </summary>
        [Category("Системные"), Description("Общие для всех модули, или нет")]
        public bool PutModulesToPacket { get { return _element.PutModulesToPacket; } } 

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
        /// Иконка сопоставленная типу данных
        /// </summary>
        [Category("Оформление"), Description("Иконка элемента по умолчанию")]
        public Image Icon { get { return _element.Icon; } } 

		/// <summary>
		/// Имя сборки модуля.
		/// </summary>
		[Category("Модули"), Description("Имя сборки модуля")]
		public string AssemblyName { get { return _element.AssemblyName; } }

		/// <summary>
		/// Версия файла сборки модуля
		/// </summary>
		[Category("Модули"), Description("Версия сборки модуля")]
		public Version AssemblyVersion { get { return _element.AssemblyVersion; } }

        /// <summary>
        /// Тип редактора, который обрабатывает данный тип информации
        /// </summary>
        [Category("Системные"), Description("Тип редактора начальных данных")]
        public string DesignerType { get { return _element.DesignerType; } } 

        /// <summary>
        /// Тип менеджера композиции, который обрабатывает данный тип информации и
        /// позволяет формировать данные для отправки на хост сайт.
        /// </summary>
        [Category("Системные"), Description("Тип менеджера композиции данных")]
        public string CompositionProviderType { get { return _element.CompositionProviderType; } } 


        #region Construction

		/// <summary>
		/// Private so that GetWrapper is the only way in; that keeps _element non-null, because
		/// every property getter dereferences it without a check.
		/// </summary>
		private WorkControlInfoUiWrapper(IWorkControlInfo element)
        {
            _element = element;
        }

        /// <summary>
        /// Создает обертку, только если element != null
        /// </summary>
        /// <param name="element"></param>
        public static WorkControlInfoUiWrapper GetWrapper(IWorkControlInfo element)
        {
            // Callers can pass an unset selection straight through: a null element gives a null
            // wrapper, which a property grid shows as empty, instead of a wrapper whose getters
            // would throw.
            if (element == null) return null;
            return new WorkControlInfoUiWrapper(element);
        }
	    #endregion

    }
}
