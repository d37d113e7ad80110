using System;
using System.Runtime.Serialization;
using ReportsDesign.Storage.ReportProject;

namespace ReportsDesign.Exceptions
{
	/// <summary>
	/// WorkControl нельзя удалить: его используют элементы проектов отчетов.
	/// </summary>
	[Serializable]
	public class WorkControlHasLinkedReportItemsException : Exception
	{
		private readonly ReportItemExtendedInfo[] _linkedItems;

		public WorkControlHasLinkedReportItemsException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{}

		public WorkControlHasLinkedReportItemsException(ReportItemExtendedInfo[] linkedItems)
		{
			_linkedItems = linkedItems;
		}

		public ReportItemExtendedInfo[] LinkedItems { get { return _linkedItems; } }

		public override string Message
		{
			get { return "WorkControl используется элементами проектов отчетов"; }
		}
	}
}
