namespace UpdateManager.Tools
{
    /// <summary>
    /// Содержит информацию о приложениях
    /// </summary>
    public class ApplicationInfo
    {
        /// <summary>
        /// Возвращает имя программы, обновления которой обрабатывает
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                // SharedNames writes this name out literally in its mutex name and does not read
                // it from here.
                return "ReportsClientHost";
            }
        }

        public static string ApplicationProccessName
        {
            get
            {
                // Program.GetPathToMainExeFile joins this file name to the startup folder.
                return "ReportsClientHost.exe";
            }
        }

        /// <summary>
        /// Возвращает описание программы
        /// </summary>
        public static string ApplicationDescription
        {
            get
            {
                return "ЕССО";
            }
        }
    }
}
