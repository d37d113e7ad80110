using System.Xml.Serialization;
using ReportContentManaging.Report.DataManager;
using System.Xml;

namespace ReportContentManaging.Report.DataManager.Helpers
{
	/// <summary>
	/// Используется для кодирования информации об отображении имени менеджера данных в соответствующее ему
	/// системное имя папки.
	/// </summary>
	[XmlType("DataManager")]
	public class DataManagerIdToFolderNameInfo
	{
		/// <summary>
		/// Идентификатор менеджера данных.
		/// </summary>
		private string _managerId = string.Empty;

		/// <summary>
		/// Системное имя папки менеджера данных.
		/// </summary>
		private string _folderName = string.Empty;

		/// <summary>
		/// Идентификатор менеджера данных.
		/// </summary>
		[XmlAttribute]
		public string ManagerId
		{
			get
			{
				return _managerId;
			}
			set
			{
				_managerId = value;
			}
		}

		/// <summary>
		/// Имя с которым был сохранена папка из драйвера менеджера данных.
		/// </summary>
		[XmlAttribute]
		public string FolderName
		{
			get
			{
				return _folderName;
			}
			set
			{
				_folderName = value;
			}
		}
		
        /// <summary>
		/// Создает новый объект типа <see cref="DataManagerIdToFolderNameInfo"/>.
		/// </summary>
		public DataManagerIdToFolderNameInfo()
		{
		}

		/// <summary>
		/// Создает новый объект типа <see cref="DataManagerIdToFolderNameInfo"/>.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		/// <param name="name">Имя с которым была сохранена папка из драйвера данных.</param>
		public DataManagerIdToFolderNameInfo (string id, string name)
		{
			// Values are stored as given, null included.
			ManagerId = id;
			FolderName = name;
		}
	}
}
