/*
 * A list of report element records that is read from and written to a stream as XML through
 * XmlStorer.
 */
using System.Collections.Generic;
using System.IO;
using PluginSdk.Persistance;

namespace ReportContentManaging.CompiledReport
{
	/// <summary>
	/// Список элементов
	/// </summary>
	public class ReportElementsData : List<ReportElementData>
	{
		public static ReportElementsData LoadFrom(Stream stream)
		{
			return XmlStorer<ReportElementsData>.LoadFrom(stream);
		}

		public void SaveTo(Stream stream)
		{
			XmlStorer<ReportElementsData>.SaveTo(this, stream);
		}
	}
}
