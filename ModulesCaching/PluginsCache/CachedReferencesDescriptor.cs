/*
 * Describes a cached reference package by the name of its folder, which XML serialization stores
 * as a DirectoryName attribute.
 */
using System.Xml.Serialization;

namespace ModulesCaching.PluginsCache
{
	public class CachedReferencesDescriptor
	{
        private string _directoryName = string.Empty;

        [XmlAttribute]
	    public string DirectoryName
	    {
	        get { return _directoryName; }
	        set { _directoryName = value; }
	    }
	}
}
