/*
 * XML-serializable pairing of a compiled reference's stored file name with its
 * CompiledReferenceInfo. Both start non-null: the name as an empty string and the info as a new
 * instance.
 */
using System.Xml.Serialization;
using ProjectFramework.References;

namespace ReportsDesign.Storage.References
{
	public class CompiledReferenceFileInfo
	{
		[XmlAttribute]
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		public CompiledReferenceInfo ReferenceInfo
		{
			get { return _referenceInfo; }
			set { _referenceInfo = value; }
		}

		private CompiledReferenceInfo _referenceInfo = new CompiledReferenceInfo();
		private string _fileName = string.Empty;
	}
}
