using ReportContentManaging.Report;

namespace ReportContentManaging.CompiledReport
{
    /// <summary>
    /// Информация компилируемого отчета (передается кодом используемым при сборке View-ей)
    /// </summary>
    public class ReportCompilationInfo
    {
        /// <summary>
        /// Not set by this class. It stays null until the caller assigns it.
        /// </summary>
        private ReportContentManager _contentManager = null;
        /// <summary>
        /// Доступ к менеджеру отчета
        /// </summary>
        public ReportContentManager ContentManager
        {
            get { return _contentManager; }
            set { _contentManager = value; }
        }

        // Cобранные данные по элементам отчета
        private ReportElementsData _elementsData = new ReportElementsData();
        /// <summary>
        /// Данные по элементам отчета
        /// </summary>
        public ReportElementsData ElementsData
        {
            get { return _elementsData; }
            set { _elementsData = value; }
        }

        private string _description = string.Empty;
        /// <summary>
        /// Описание который будет "вшит" в отчет
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private string _certificateFile = string.Empty;

        /// <summary>
        /// Файл (pfx) с сертификатом для подписи файла отчета
        /// </summary>
        public string CertificateFile
        {
            get { return _certificateFile; }
            set { _certificateFile = value; }
        }

        /// <summary>
        /// The certificate can be given either as a file path or as raw bytes. This class does not
        /// choose between them, because it only stores the values.
        /// </summary>
        private byte[] _certificateData = null;
        /// <summary>
        /// Данные с сертификатом для подписи файла отчета
        /// </summary>
        public byte[] CertificateData
        {
            get { return _certificateData; }
            set { _certificateData = value; }
        }


        private string _certificatePassword = string.Empty;
        /// <summary>
        /// Пароль на указанный сертификат
        /// </summary>
        public string CertificatePassword
        {
            get { return _certificatePassword; }
            set { _certificatePassword = value; }
        }
    }
}
