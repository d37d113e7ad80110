/*
 * Exception that carries the report items found with errors in a project through ItemsWithError.
 * Message always returns the same fixed Russian text, whatever items it holds.
 */
using System;
using System.Runtime.Serialization;
using ReportsDesign.Storage.ReportProject;

namespace ReportsDesign.Exceptions
{
	[Serializable]
	public class ElementsWithErrorInProjectException : Exception
	{
		private readonly ReportItemExtendedInfo[] _itemsWithError;

		public ElementsWithErrorInProjectException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{}

		public ElementsWithErrorInProjectException(ReportItemExtendedInfo[] itemsWithError)
		{
			_itemsWithError = itemsWithError;
		}

		public ReportItemExtendedInfo[] ItemsWithError { get { return _itemsWithError; } }

		public override string Message
		{
			get { return "В проекте присутствуют элементы с ошибками"; }
		}
	}
}
