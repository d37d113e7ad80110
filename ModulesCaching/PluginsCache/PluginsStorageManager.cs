namespace ModulesCaching.PluginsCache
{
    /// <summary>
    /// Менеджер кэшда плагинов.
    /// Отвчает за получение , проверку и установку плагинов. Обеспечивает доступ к плагинам.
    /// </summary>
    public class PluginsStorageManager
    {
        #region Constants
        /// <summary>
        /// Имя директории, в которую будет сохранена текущая публикация
        /// </summary>
        private const string PublicationDirectoryName = "Publication";

        /// <summary>
        /// Имя директории, в которую будут сохранены установленные пакеты
        /// </summary>
        private const string InstalledPacketsDirectoryName = "InstalledPackets";

        /// <summary>
        /// Имя директории, в которую будет сохранена информация о справочниках.
        /// </summary>
        private const string ReferencesDirectoryName = "References";

        #endregion

        #region Fields

        private readonly string _baseDirectory;
        private readonly PublicationManager _publication;
        private readonly PacketsManager _installedPackets;
        private readonly ReferencesPacketsManager _references;

        #endregion

        #region Properties
        /// <summary>
        /// These paths are rebuilt on every read from the fixed base and constant names, so
        /// renaming a constant moves where existing cache data is looked for.
        /// </summary>
        private string PublicationDirectory
        {
            get
            {
                return System.IO.Path.Combine(_baseDirectory, PublicationDirectoryName);
            }
        }

        private string InstalledPacketsDirectory
        {
            get
            {
                return System.IO.Path.Combine(_baseDirectory, InstalledPacketsDirectoryName);
            }
        }

        private string ReferencesDirectory
        {
            get
            {
                return System.IO.Path.Combine(_baseDirectory, ReferencesDirectoryName);
            }
        }

        /// <summary>
        /// Управляет кэшированной онлайн-публикацией.
        /// </summary>
        public PublicationManager Publication
        {
            get { return _publication; }
        }

        /// <summary>
        /// Управляет установленными плагинами.
        /// </summary>
        public PacketsManager InstalledPackets
        {
            get { return _installedPackets; }
        }

        /// <summary>
        /// Менеджер кэшированных справочников
        /// </summary>
        public ReferencesPacketsManager References
        {
            get
            {
                return _references;
            }
        }

        #endregion

        /// <summary>
        /// The base directory is created first, and each of the three managers then gets its own
        /// subdirectory under it. For a base D, publications go to D/Publication, packets to
        /// D/InstalledPackets and references to D/References.
        /// </summary>
        public PluginsStorageManager(string baseDirectory)
        {
            this._baseDirectory = baseDirectory;

            PluginSdk.Persistance.FileSystemTools.CreateDirectoryIfNotExist(_baseDirectory);

            _publication = new PublicationManager(PublicationDirectory);
            _installedPackets = new PacketsManager(InstalledPacketsDirectory);
            _references = new ReferencesPacketsManager(ReferencesDirectory);
            
        }

        #region Static

        /// <summary>
        /// Created lazily and never reset, so every later call returns the first instance.
        /// </summary>
        private static PluginsStorageManager _instance = null;
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// Создает и возвращает стандартный экземпляр кэша шаблонов
        /// </summary>
        /// <returns>Менеджер кэша шаблонов</returns>
        public static PluginsStorageManager GetDefaultInstance()
        {
            // The lock keeps concurrent first calls from building two managers over the same
            // directory. The default storage is PluginsStorage under the application base
            // directory.
            lock (_syncRoot)
            {
                if (_instance == null)
                    _instance = new PluginsStorageManager(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PluginsStorage"));
                return _instance;
            }
        }

        #endregion
    }
}
