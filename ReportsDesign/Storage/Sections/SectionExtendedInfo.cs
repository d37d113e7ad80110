/*
 * XML-stored settings for a section. The field starts as true, so a section whose stored settings
 * never set the flag counts as included in publication.
 */
using System.Xml.Serialization;

namespace ReportsDesign.Storage.Sections
{
	public class SectionExtendedInfo
	{
		[XmlAttribute]
		public bool IncludeToPublication
		{
			get { return _includeToPublication; }
			set { _includeToPublication = value; }
		}

		private bool _includeToPublication = true;
	}
}
