using System;
using System.Runtime.Serialization;

namespace ReportContentManaging.Exceptions
{
	/// <summary>
	/// Возникает в случае, если не удается открыть скомпилированное представление данного отчета.
	/// </summary>
	[Serializable]
	public class CannotOpenCompiledReportException : Exception
	{
		/// <summary>
		/// Файл отчета, который не удалось открыть.
		/// </summary>
		/// <remarks>
		/// Может быть не задан.
		/// </remarks>
		private readonly string _reportFile = string.Empty;

		/// <summary>
		/// Инициализирует новый объект типа <see cref="CannotOpenCompiledReportException"/>.
		/// </summary>
		/// <param name="si">Информация о сериализации объекта.</param>
		/// <param name="sc">Контекст сериализации объекта.</param>
		public CannotOpenCompiledReportException(SerializationInfo si, StreamingContext sc)
			: base(si, sc)
		{
		}

		/// <summary>
		/// Инициализирует новый объект типа <see cref="CannotOpenCompiledReportException"/>.
		/// </summary>
		public CannotOpenCompiledReportException()
			: this(null, null)
		{
		}

		/// <summary>
		/// Инициализирует новый объект типа <see cref="CannotOpenCompiledReportException"/>.
		/// </summary>
		/// <param name="innerException">Внутреннее исключение.</param>
		public CannotOpenCompiledReportException(Exception innerException)
			: this(null, innerException)
		{
		}

		/// <summary>
		/// Инициализирует новый объект типа <see cref="CannotOpenCompiledReportException"/>.
		/// </summary>
		/// <param name="reportFile">Наименование файла отчета.</param>
		public CannotOpenCompiledReportException(string reportFile)
			: this(reportFile, null)
		{
		}


		/// <summary>
		/// Инициализирует новый объект типа <see cref="CannotOpenCompiledReportException"/>.
		/// </summary>
		/// <param name="reportFile">Имя файла отчета.</param>
		/// <param name="innerException">Внутреннее исключение.</param>
		public CannotOpenCompiledReportException(string reportFile, Exception innerException)
			: base("Не удалось открыть откомпилированный отчет", innerException)
		{
			// reportFile may be null, as the shorter constructors pass.
			_reportFile = reportFile;
		}

		/// <summary>
		/// Возвращает полное наименование файла текущего отчета.
		/// </summary>
		public string ReportFile
		{
			// The file name is not added to serialization data, so a deserialized exception
			// returns the field initializer's empty string.
			get
			{
				return _reportFile;
			}
		}
	}
}
