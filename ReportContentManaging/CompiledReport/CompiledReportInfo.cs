/*
 * Holds the stored description of a compiled report: an identifier, system info, description text,
 * signer and element data, each exposed as a read/write property. A new instance gets a fresh
 * random Guid. LoadFrom and SaveTo pass the whole object to XmlStorer<CompiledReportInfo> to read
 * it from a stream or write it to one.
 */
#region Using

using System;
using System.IO;
using PluginSdk.Persistance;
using ReportContentManaging.Report;
using System.Xml.Serialization;

#endregion


namespace ReportContentManaging.CompiledReport
{
	#region CompiledReportInfo

	public class CompiledReportInfo
	{
		#region fields

		/// <summary>
		/// Each new instance gets its own Guid; the Id setter lets a loaded or copied identifier
		/// replace it.
		/// </summary>
		private Guid _id = Guid.NewGuid();

		private ReportSystemInfo _systemInfo = null;

		private string _reportDescription = string.Empty;

		private ReportSignerInfo _reportSigner = null;

		private ReportElementsData _reportElements = null;

		#endregion

		public Guid Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Сведения о сборке, создавшей данный отчет
		/// </summary>
		public ReportSystemInfo SystemInfo
		{
			get { return _systemInfo; }
			set { _systemInfo = value; }
		}

		public string ReportDescription
		{
			get { return _reportDescription; }
			set { _reportDescription = value; }
		}

		public ReportSignerInfo ReportSigner
		{
			get { return _reportSigner; }
			set { _reportSigner = value; }
		}

		public ReportElementsData ReportElements
		{
			get { return _reportElements; }
			set { _reportElements = value; }
		}


		public static CompiledReportInfo LoadFrom(Stream stream)
		{
			return XmlStorer<CompiledReportInfo>.LoadFrom(stream);
		}

		public void SaveTo(Stream stream)
		{
			XmlStorer<CompiledReportInfo>.SaveTo(this, stream);
		}
	}

	#endregion
}
