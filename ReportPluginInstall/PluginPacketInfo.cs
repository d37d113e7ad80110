// Описание структуры каталога для установщика плагинов отчетов
using System;
using PluginSdk.Persistance;
using ReportPluginInstall.BuildInfo;
using ReportPluginInstall.WorkControlsInfo;
using System.Xml.Serialization;
using System.IO;

namespace ReportPluginInstall
{
	/// <summary>
	/// Описание пакета плагина для установки.
	/// </summary>
    public class PluginPacketInfo
    {
        /// <summary>
        /// Имя директории, в которой размещаются файлы данных
        /// </summary>
        public const string DataDirectoryName = "Data";

        /// <summary>
        /// Имя директории, в которой находятся модули плагина
        /// </summary>
        public const string PluginModulesDirectoryName = "Plugin";

        /// <summary>
        /// Имя файла дескриптора пакета установки плагина
        /// </summary>
        public const string InstallPackageDescriptorFileName = "InstallPackage.xml";

		/// <summary>
		/// Имя директории для пользовательских данных
		/// </summary>
		public const string CustomDataDirectoryName = "CustomData";

		/// <summary>
		/// Имя файла, в котором находится шаблон плагина
		/// </summary>
		public const string PluginTemplateFileName = "template.rpt.zip"; 

		/// <summary>
		/// Получить путь к директории данных
		/// </summary>
		/// <param name="baseDir">Корневая директория с файлами системы установки плагинов</param>
		/// <returns>Директория для дата-файлов</returns>
		public static string GetDataDirectory(string baseDir)
		{
			// The folder constants below are joined to baseDir with Path.Combine; a rooted baseDir
			// gives rooted paths.
			return Path.Combine(baseDir, DataDirectoryName);
		}

        /// <summary>
        /// Получить путь к директории с модулями плагина
        /// </summary>
        /// <param name="baseDir">Корневая директория с файлами системы установки плагинов</param>
        /// <returns>Директория с модулями плагина</returns>
        public static string GetPluginModulesDirectory( string baseDir )
        {
            return Path.Combine( baseDir, PluginModulesDirectoryName );
        }

        /// <summary>
        /// Получить путь к файлу дескриптора пакета плагина для инсталляции
        /// </summary>
        /// <param name="baseDir">Корневая директория с файлами системы установки плагинов</param>
        /// <returns>Имя файла дескриптора пакета плагина для инсталляции</returns>
        public static string GetInstallPackageDescriptorFile( string baseDir )
        {
            // This is InstallPackage.xml; Load and Save use PacketDescriptor.xml from
            // GetDescriptorFileName, not this file.
            return Path.Combine( baseDir, InstallPackageDescriptorFileName );
        }

		/// <summary>
		/// Получить путь к директории пользовательских данных
		/// </summary>
		/// <param name="baseDir">Корневая директория с файлами системы установки плагинов</param>
		/// <returns>Директория пользовательских данных</returns>
		public static string GetCustomDataDirectory( string baseDir )
		{
			return Path.Combine( baseDir, CustomDataDirectoryName );
		}

		/// <summary>
		/// Получить путь к файлу, в котором находится шаблон плагина
		/// </summary>
		/// <param name="baseDir">Корневая директория с файлами системы установки плагинов</param>
		/// <returns>Путь к файлу, в котором находится шаблон плагина</returns>
		public static string GetPluginTemplateFile( string baseDir )
		{
			return Path.Combine( baseDir, PluginTemplateFileName );
		}

		/// <summary>
		/// Имя файла описательной информации 
		/// </summary>
		public const string DescriptorFileName = "PacketDescriptor.xml";

		/// <summary>
		/// Получить путь и имя файла дескриптора пакета плагина
		/// </summary>
		/// <param name="baseDir">Корневая директория с файлами системы установки плагинов</param>
		/// <returns>Имя файла дескриптора пакета плагина</returns>
		public static string GetDescriptorFileName(string baseDir)
		{
			return Path.Combine( baseDir, DescriptorFileName );
		}

        private string _pluginId = String.Empty;

        /// <summary>
        /// Уникальный (глобально) идентификатор плагина. Должен быть уникальным для всех плагинов.
        /// </summary>
        [XmlAttribute]
        public string PluginId
        {
            get { return this._pluginId; }
            set { this._pluginId = value; }
        }

        private string _text = String.Empty;

		/// <summary>
		/// Тест-описание плагина отчета. 
		/// Например: "Журнал Спрос и предложения" - полное наименование типа отчета.
		/// </summary>
		[XmlAttribute]
		public string Text
		{
			get { return this._text; }
			set { this._text = value; }
		}

        private string _description = String.Empty;

		/// <summary>
		/// Краткое описание отчета
		/// </summary>
		[XmlAttribute]
		public string Description
		{
			get { return this._description; }
			set { this._description = value; }
		}

        /// <summary>
        /// Null means the plugin runs on any host version.
        /// </summary>
        private Version _requiredHostVersion = null;

		/// <summary>
		/// Версия системы, на которой может запускаться данный плагин.
		/// Пусто -- любая версия
		/// </summary>
		[XmlIgnore]
        public Version RequiredHostVersion
        {
            get { return this._requiredHostVersion; }
            set { this._requiredHostVersion = value; }
        }

        /// <summary>
        /// Written as the XML form of RequiredHostVersion; a null value returns null, so the
        /// attribute is left out.
        /// </summary>
        [XmlAttribute]
        public string RequiredHostVersionStr
        {
            get
            {
                return this.RequiredHostVersion == null ? null :
                    this.RequiredHostVersion.ToString();
            }
            set
            {
                // Empty or missing text means any host version; malformed text throws while
                // loading.
                this.RequiredHostVersion = String.IsNullOrEmpty(value) ? null :
                    new Version(value);
            }
        }

        private string _iconFile = String.Empty;

		/// <summary>
		/// Файл иконки для плагина
		/// </summary>
		[XmlAttribute]
		public string IconFile
		{
			get { return this._iconFile; }
			set { this._iconFile = value; }
		}

        /// <summary>
        /// Starts with a fresh object so a new descriptor always has build info; saving still needs
        /// its BuildVersion to be set.
        /// </summary>
        private ReportBuildInfo _buildInfo = new ReportBuildInfo();

        public ReportBuildInfo BuildInfo
        {
            get { return this._buildInfo; }
            set { this._buildInfo = value; }
        }

        private ReportWorkControls _workControls = new ReportWorkControls();

        public ReportWorkControls WorkControls
        {
            get { return this._workControls; }
            set { this._workControls = value; }
        }

	    /// <summary>
        /// Загрузить описание пакета установки плагина из дескриптора пакета, 
        /// находящегося в заданной директории
	    /// </summary>
	    /// <param name="dirName">Директория разворачивания данного пакета установки</param>
	    /// <returns>Описание пакета установки</returns>
	    public static PluginPacketInfo LoadFromDirectory( string dirName )
	    {
            // Reads PacketDescriptor.xml in the given folder.
            return LoadFrom( GetDescriptorFileName( dirName ) ); 
	    }

		/// <summary>
		/// One shared serializer for the type, made once, is used by every SaveTo.
		/// </summary>
		private static readonly XmlSerializer ser =
			XmlSerializersFactory.GetSerializer(typeof(PluginPacketInfo));

		/// <summary>
		/// Загрузить описание пакета напрямую из указанного файла
		/// </summary>
		/// <param name="fileName">Полный путь к файлу дескриптора</param>
		/// <returns>Описание пакета установки плагина</returns>
		public static PluginPacketInfo LoadFrom( string fileName )
		{
		    PluginPacketInfo info;
		    // Loading goes through XmlFileStorer, not the ser field, so load and save use
		    // different paths.
		    XmlFileStorer.LoadFromXmlFile( fileName, out info );
		    return info;
        }

        /// <summary>
        /// Сохранить данные описаниея пакета установок плагина в файл
        /// </summary>
        /// <param name="fileName">Имя файла для сохранения описания пакета установки</param>
        public void SaveTo(string fileName)
        {
            // FileMode.Create overwrites an existing file; if serializing throws, the file may be
            // left part-written.
            using ( FileStream outStream = new FileStream( fileName, FileMode.Create ) )
            {
                ser.Serialize( outStream, this );
            }
        }

		/// <summary>
		/// Сохранить данные описания пакета в указанной директории
		/// </summary>
		/// <param name="dirName">Директория для сохранения файла описания</param>
		public void SaveToDirectory( string dirName )
		{
			// Writes the file that LoadFromDirectory reads back.
			this.SaveTo( GetDescriptorFileName( dirName ) );
		}
	}
}
