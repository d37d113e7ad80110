/*
 * Maps a plugin identifier to its install file name in a publication, both serialized as XML
 * attributes; Id returns the same plugin identifier through IIdentificable.
 */
using System.Xml.Serialization;
using PluginSdk.Tools;

namespace ReportsDesign.Storage.Publications
{
	/// <summary>
	/// Имя установочного файла плагина в публикации, по идентификатору плагина
	/// </summary>
	public class PluginInstallFileNameByPluginId : IIdentificable
	{
		private string _pluginId = string.Empty;
		private string _fileName = string.Empty;

		[XmlAttribute]
		public string PluginId { get { return _pluginId; } set { _pluginId = value; } }

		[XmlAttribute]
		public string FileName { get { return _fileName; } set { _fileName = value; } }

		/// <summary>
		/// Id has no setter and reads the PluginId field, so assigning PluginId changes Id too.
		/// </summary>
		public string Id { get { return _pluginId; } }
	}
}
