using System;
using System.Runtime.Serialization;
using ReportContentManaging.Report;

namespace ReportContentManaging.Exceptions
{
	/// <summary>
	/// Описывает исключительные ситуации, возникающие при нарушении целостности данных скомпилированного отчета.
	/// </summary>
	[Serializable]
	public class CompiledReportContentCorruptedException : Exception
	{

		/// <summary>
		/// Инициализирует новый объект типа <see cref="CompiledReportContentCorruptedException"/>.
		/// </summary>
		/// <param name="si">Информация о сериализации объекта.</param>
		/// <param name="sc">Контекст сериализации объекта.</param>
		public CompiledReportContentCorruptedException(SerializationInfo si, StreamingContext sc)
			: base(si, sc)
		{
		}

		/// <summary>
		/// Создает новый объект типа <see cref="CompiledReportContentCorruptedException"/>.
		/// </summary>
		public CompiledReportContentCorruptedException()
			: base("Информация отчета повреждена: нарушена целостность данных")
		{
		}
	}
}
