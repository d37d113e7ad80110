/*
 * Shared names for the program's file types. Each type is given an extension, a ProgID, a
 * description that the shell shows for the type, and an icon index into the executable's icons.
 */
namespace ReportsClientHost.Common
{
    static class Constants
    {
        public const string ProgramShortName = "ЕССО";

        public const string ReportFileExtension = ".rprt";
        /// <summary>
        /// The backup extension has no ProgID, description or icon defined here.
        /// </summary>
        public const string ReportBackupFileExtension = ".rbkp";
       
        public const string ReportProgId = "LANLALOR.CSRS.UncompiledReport";
        public const string ReportProgDescription = "Файл отчета ЕССО";
        public const int ReportProgIconIndex = 1;

        public const string CompiledReportFileExtension = ".crpt";
        public const string CompiledReportProgId = "LANLALOR.CSRS.CompiledReport";
        public const string CompiledReportProgDescription = "Файл сформированного отчета ЕССО";
        public const int CompiledReportProgIconIndex = 2;

        public const string NotifyFileExtension = ".ntf";
        public const string NotifyProgId = "LANLALOR.CSRS.Notify";
        public const string NotifyProgDescription = "Файл уведомления ЕССО";
        /// <summary>
        /// FilesAssociationManager pairs this index with the running executable's path, so icon 0
        /// of the viewer executable becomes the notify file icon.
        /// </summary>
        public const int NotifyProgIconIndex = 0;

        public const string PublicationFileExtension = ".tpb";
        public const string PublicationFileProgId = "LANLALOR.CSRS.PublicationPacket";
        public const string PublicationFileDescription = "Файл публикации шаблонов ЕССО";
        public const int PublicationFileProgIconIndex = 3;

        public const string ReportLinkFileExtension = ".rptl";
        public const string ReportLinkProgId = "LANLALOR.CSRS.ReportLink";
        public const string ReportLinkProgDescription = "Ссылка на отчет в БД ЕССО";
        public const int ReportLinkProgIconIndex = 4;
    }
}
