using System;
using System.Xml.Serialization;
using PluginSdk.Persistance;
using System.IO;
using ReportContentManaging.Report.DataManager;

namespace ReportContentManaging.Report
{
	/// <summary>
	/// Хранит информацию о системных данных для текущего отчета.
	/// </summary>
	public sealed class ReportSystemInfo : IPersistentData
	{
		/// <summary>
		/// Идентификатор потока данных, в котором хранится системная информация отчета.
		/// </summary>
		private const string StreamId = "ReportSystemInfo";

        /// <summary>
        /// Type tag passed when the stream is first allocated.
        /// </summary>
        private const string StreamType = "xml";

        /// <summary>
        /// One serializer is shared by all instances.
        /// </summary>
        private static readonly XmlSerializer ser = XmlSerializersFactory.GetSerializer(typeof(ReportSystemInfo));

		/// <summary>
		/// Обеспечивает инициализацию типа.
		/// </summary>
		public static void InitType()
		{
		}

		/// <summary>
		/// Скрытое поле свойства <see cref="PluginId"/>.
		/// </summary>
		private string _pluginId = string.Empty;

		/// <summary>
		/// Скрытое поле свойства <see cref="PluginShortDescription"/>.
		/// </summary>
		private string _pluginShortDescription = string.Empty;

		/// <summary>
		/// Скрытое поле свойства <see cref="PluginFullDescription"/>.
		/// </summary>
		private string _pluginFullDescription = string.Empty;

		/// <summary>
		/// Скрытое поле свойства <see cref="PluginVersion"/>.
		/// </summary>
		private Version _pluginVersion = new Version(0, 0, 0, 0);

		/// <summary>
		/// Скрытое поле свойства <see cref="AcceptEmbeddedOnly"/>.
		/// </summary>
		private bool _acceptEmbeddedOnly = false;

		/// <summary>
		/// Скрытое поле свойства <see cref="HostVersion"/>.
		/// </summary>
		private string _hostVersion = string.Empty;

		/// <summary>
		/// Скрытое поле свойства <see cref="DataManager"/>.
		/// </summary>
		private DataManagerBase _dataManager = null;

		/// <summary>
		/// Идентификатор подключаемого модуля, с использованием которого был создан этот отчет.
		/// </summary>
		[XmlAttribute]
		public string PluginId
		{
			get
			{
				return _pluginId;
			}
			set
			{
				_pluginId = value;
			}
		}

		/// <summary>
		/// Версия подключаемого модуля, с использованием которого был создан данный отчет.
		/// </summary>
		[XmlIgnore]
		public Version PluginVersion
		{
			// Not serialized directly; PluginVersionStr carries it as the "Version" attribute.
			get
			{
				return _pluginVersion;
			}
			set
			{
				_pluginVersion = value;
			}
		}

		/// <summary>
		/// Строковое представление версии, используемое для сериализации.
		/// </summary>
		[XmlAttribute("Version")]
		public string PluginVersionStr
		{
			get
			{
				return PluginVersion.ToString();
			}
			set
			{
				// Version parsing throws for null, empty or malformed text such as "1", so a bad
				// attribute fails deserialization.
				PluginVersion = new Version(value);
			}
		}

		/// <summary>
		/// Краткое описание подключаемого модуля, с использованием которого был создан данный отчет.
		/// </summary>
		[XmlAttribute]
		public string PluginShortDescription
		{
			get
			{
				return _pluginShortDescription;
			}
			set
			{
				_pluginShortDescription = value;
			}
		}

		/// <summary>
		/// Подробное описание подключаемого модуля, с использованием которого был создан данный отчет.
		/// </summary>
		[XmlAttribute]
		public string PluginFullDescription
		{
			get
			{
				return _pluginFullDescription;
			}
			set
			{
				_pluginFullDescription = value;
			}
		}

		/// <summary>
		/// Управляет поведением системы при попытке открытия файла с другой версией подключаемого модуля для обработки.
		/// </summary>
		[XmlAttribute]
		public bool AcceptEmbeddedOnly
		{
			get
			{
				return _acceptEmbeddedOnly;
			}
			set
			{
				_acceptEmbeddedOnly = value;
			}
		}

		/// <summary>
		/// Информация о версии системы, в которой был создан отчет.
		/// </summary>
		[XmlAttribute]
		public string HostVersion
		{
			get
			{
				return _hostVersion;
			}
			set
			{
				_hostVersion = value;
			}
		}

		/// <summary>
		/// Возвращает менеджер данных для работы с потоками составляющих отчета.
		/// </summary>
		[XmlIgnore]
		public DataManagerBase DataManager
		{
			get
			{
				return _dataManager;
			}
			set
			{
				// Set once: a second assignment throws, so a loaded instance stays tied to the
				// manager it came from.
				if (_dataManager != null)
					throw new Exception("Перенаправление данных не поддерживается");

				_dataManager = value;
			}
		}

		/// <summary>
		/// Загружает из потока данных системную информацию отчета.
		/// </summary>
		/// <param name="dataManager">Менеджер данных.</param>
		/// <returns>Ранее считанная информация с помощью менеджера данных или новый экземпляр объекта,
		/// если информация отсутствовала.</returns>
		public static ReportSystemInfo AttachTo(DataManagerBase dataManager)
		{
            // Returns a new instance with defaults when the stream does not exist, and never null.
            if (dataManager == null) throw new ArgumentNullException("dataManager");
			ReportSystemInfo ret = null;
            // ret is assigned inside the callback.
            if (dataManager.StreamDataAllocated(StreamId)) dataManager.GetStreamData(StreamId, stream => ret=(ReportSystemInfo)ser.Deserialize(stream));
			else ret = new ReportSystemInfo();

            // Set after deserialization, because DataManager is not serialized and would still be
            // null.
            ret.DataManager = dataManager;
			return ret;
		}
		/// <summary>
		/// Сохраняет информацию об отчете в менеджере данных.
		/// </summary>
		public void Save()
		{
			if (DataManager == null)
				throw new Exception("DataManager не установлен");
            // The stream is allocated only on the first save.
            if (!DataManager.StreamDataAllocated(StreamId)) DataManager.AllocateStreamData(StreamId, StreamType);
			using (MemoryStream s = new MemoryStream())
			{
				ser.Serialize(s, this);
				// Rewound so SetStreamData reads from the start.
				s.Position = 0;
				DataManager.SetStreamData(StreamId, s);
			}
		}

		/// <summary>
		/// Needed by XmlSerializer to create instances when reading.
		/// </summary>
		public ReportSystemInfo()
		{
		}
        /// <summary>
        /// Краткая информация об объекте для диагностических целей
        /// </summary>
        public override string ToString()
        {
            // PluginVersion prints as its dotted form, for example 1.2.3.4.
            return "Идентификатор: " + PluginId + Environment.NewLine + "Версия: " + PluginVersion + Environment.NewLine + "Краткое описание: " + PluginShortDescription + Environment.NewLine + "Подробное описание: " + PluginFullDescription;
        }
	}
}
