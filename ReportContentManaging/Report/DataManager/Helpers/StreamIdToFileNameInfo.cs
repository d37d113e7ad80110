using System.Xml.Serialization;
using ReportContentManaging.Report.DataManager;
using System.Xml;

namespace ReportContentManaging.Report.DataManager.Helpers
{
	/// <summary>
	/// Используется для кодирования информации об отображении имени потока данных в соответствующее ему имя файла
	/// пакета.
	/// </summary>
	[XmlType("Stream")]
	public class StreamIdToFileNameInfo
	{
		/// <summary>
		/// Идентификатор потока данных.
		/// </summary>
		private string _streamId = string.Empty;

		/// <summary>
		/// Имя файла потока данных в пакете.
		/// </summary>
		private string _fileName = string.Empty;
		
		/// <summary>
		/// Идентификатор потока данных.
		/// </summary>
		[XmlAttribute]
		public string StreamId
		{
			get
			{
				return _streamId;
			}
			set
			{
				_streamId = value;
			}
		}

		/// <summary>
		/// Имя файла пакета для данного потока данных.
		/// </summary>
		[XmlAttribute]
		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				_fileName = value;
			}
		}

		/// <summary>
		/// Создает новый объект типа <see cref="StreamIdToFileNameInfo"/>.
		/// </summary>
		public StreamIdToFileNameInfo()
		{
		}

		/// <summary>
		/// Создает новый объект типа <see cref="StreamIdToFileNameInfo"/>.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		/// <param name="fileName">Имя файла в пакете.</param>
		public StreamIdToFileNameInfo(string id, string fileName)
		{
			// Goes through the properties, which store the values as given, null included.
			StreamId = id;
			FileName = fileName;
		}
	}
}
