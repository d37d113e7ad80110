using BrendanGrant.Helpers.FileAssociation;

namespace ReportsClientHost.Common
{
	/// <summary>
	/// Константы, используемые в программе.
	/// </summary>
	static class Constants
	{
		/// <summary>
		/// Расширение файла планшета
		/// </summary>
		public const string ReportFileExtension = ".rprt";

		/// <summary>
		/// Расширение файла резервной копии планшета
		/// </summary>
		public const string ReportBackupFileExtension = ".rbkp";

		/// <summary>
		/// Краткое имя программы
		/// </summary>
		public const string ProgramShortName = "ЕССО";

		/// <summary>
		/// ID планшетов, который ассоциируется с данным расширением
		/// </summary>
		public const string ReportProgId = "LANLALOR.CSRS.UncompiledReport";

		/// <summary>
		/// Описание планшета
		/// </summary>
		public const string ReportProgDescription = "Файл отчета ЕССО";

		/// <summary>
		/// Иконка для отчета
		/// </summary>
		public const int ReportProgIconIndex = 1;


		/// <summary>
		/// Расширения файла сформированн. отчета
		/// </summary>
		public const string CompiledReportFileExtension = ".crpt";

		/// <summary>
		/// ID файла сформированного отчета, 	который ассоциируется с данным расширением
		/// </summary>
		public const string CompiledReportProgId = "LANLALOR.CSRS.CompiledReport";

		/// <summary>
		/// Описание файла сформированного отчета
		/// </summary>
		public const string CompiledReportProgDescription = "Файл сформированного отчета ЕССО";

		/// <summary>
		/// Иконка для сформированного отчета
		/// </summary>
		public const int CompiledReportProgIconIndex = 2;


		/// <summary>
		/// Расширения файла уведомления
		/// </summary>
		public const string NotifyFileExtension = ".ntf";

		/// <summary>
		/// ID файла уведомления, 	который ассоциируется с данным расширением
		/// </summary>
		public const string NotifyProgId = "LANLALOR.CSRS.Notify";

		/// <summary>
		/// Описание файла уведомления
		/// </summary>
		public const string NotifyProgDescription = "Файл уведомления ЕССО";

		/// <summary>
		/// Иконка для уведомления
		/// </summary>
		public const int NotifyProgIconIndex = 0;

		
		/// <summary>
		/// Расширения файла пакета публикации шаблонов
		/// </summary>
		public const string PublicationFileExtension = ".tpb";

		/// <summary>
		/// ID файла пакета публикаций, 	который ассоциируется с данным расширением
		/// </summary>
		public const string PublicationFileProgId = "LANLALOR.CSRS.PublicationPacket";

		/// <summary>
		/// Описание файла пакета публикации шаблонов
		/// </summary>
		public const string PublicationFileDescription = "Файл публикации шаблонов ЕССО";

		/// <summary>
		/// Иконка для файла пакета публикации шаблонов
		/// </summary>
		public const int PublicationFileProgIconIndex = 3;


		/// <summary>
		/// Расширение файла ссылки на отчет
		/// </summary>
		public const string ReportLinkFileExtension = ".rptl";

		/// <summary>
		/// ID файла ссылки на отчет, 	который ассоциируется с данным расширением
		/// </summary>
		public const string ReportLinkProgId = "LANLALOR.CSRS.ReportLink";

		/// <summary>
		/// Описание файла ссылки на отчет
		/// </summary>
		public const string ReportLinkProgDescription = "Ссылка на отчет в БД ЕССО";

		/// <summary>
		/// Иконка для файла ссылки на отчет
		/// </summary>
		public const int ReportLinkProgIconIndex = 4;
	}
}
