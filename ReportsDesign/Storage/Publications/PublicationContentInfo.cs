/*
 * XML-serializable record of one publication. It holds the publication's description, the name of
 * its own subdirectory under the publications contents folder, and a keyed list that maps each
 * plugin id to the name of that plugin's install zip in the subdirectory.
 */
using System.Xml.Serialization;
using PluginSdk.Tools;

namespace ReportsDesign.Storage.Publications
{
	public class PublicationContentInfo
	{
		/// <summary>
		/// Name of the full package file that every publication's content directory gets; plugin
		/// zips sit beside it under their own names.
		/// </summary>
		public const string PublicationContentFileName = "PublicationContent.zip";

		[XmlAttribute]
		public string ContentDirectoryName
		{
			get { return _directoryName; }
			set { _directoryName = value; }
		}

		public PublicationDescription PublicationDescription
		{
			get { return _publicationDescription; }
			set { _publicationDescription = value; }
		}

		public KeyedList<PluginInstallFileNameByPluginId> PluginsInstallFiles { get { return _pluginsInstallFiles; } }

		private PublicationDescription _publicationDescription = new PublicationDescription();
		private string _directoryName = string.Empty;
		private readonly KeyedList<PluginInstallFileNameByPluginId> _pluginsInstallFiles = new KeyedList<PluginInstallFileNameByPluginId>();
	}
}
