using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PluginInterfaces.PluginHost;

namespace PluginInterfaces.Common
{
	//интерфейс подключаемого элемента рабочей области
	public interface IWorkControl
	{
		//вызов метода присутствует для совместимости с устаревшими элементами рабочей области
		void Initialize(IPluginHost host);

		//событие, возникающее при изменении состояния модели дочернего элемента, например при ее редактировании
		event ControlStateChangedDelegate StateChanged;

		//метод, устанавливающий менеджер данных для дочернего элемента
		void AttachManager(INodeDataManager dataManager);

		//метод, сохраняющий данные во внешнем источнике (сериализация и т.п.)
		void SaveData();

		//метод, который позволяет получить заголовок для дочернего элемента
		string GetDataHeader();

		//метод, который позволяет получить описание для дочернего элемента 
		string GetDataDescription();

		//метод, который позволяет указать список свойств для дочернего элемента
		IDictionary<string, string> GetDataInfo();

		//метод, который позволяет указать иконку для вкладки дочернего элемента 
		Image GetDataIcon();

		//Метод, дающий разрешение для дочернего элемента на создание компонентов интерфейса, в свойстве parent которых
		//должен быть задан параметр parent.
		void AllocateWorkspace(Control parent);

		//метод вызывается рабочей областью для сообщения дочернему элементу,
		//что он более не будет вызван
		//дочерние элеменит должны в этом методе освобождать захваченные ими ресурсы
		void Dispose();
	}

	//интерфейс дочернего элемента рабочей области, получающий менеджер данных схемы
	public interface ISchemaDefinableWorkControl : IWorkControl
	{
		//Метод, вызываемый рабочей областью для передачи дочернему элементу менеджера данных схемы,
		//по структуре которой были созданы данные дочернего элемента
		void AttachSchemaManager(INodeDataManager schemaDataManager);
	}

	//интерфейс дочернего элемента рабочей области, позволяющий ему работать с конвертированными данными
	public interface IWorkControlConvertable : IWorkControl
	{
		//Метод, вызываемый рабочей областью для конвертации данных с учетом схемы
		void ConvertData(INodeDataManager data, INodeDataManager schema);
	}

	/// <summary>
	/// Kept separate from IWorkControl, so a plugin may offer table storage without a visual panel.
	/// </summary>
	public interface IWorkControlDataCompositionProvider
	{
		/// <summary>
		/// Splits an element's data into database tables, using its schema to lay out the structure
		/// and the settings for connection, report and table prefix.
		/// </summary>
		void DecompositeData(INodeDataManager element, INodeDataManager elementSchema, ElementDBStoreSettings storeSettings);
		/// <summary>
		/// Reverse of DecompositeData: reads tables named with the same settings and writes the
		/// result into elementToFill, so both calls must agree on prefix and report id.
		/// </summary>
		void CompositeData(INodeDataManager elementSchema, ElementDBStoreSettings storeSettings, INodeDataManager elementToFill);
	}
}
