/*
 * Holds a plugin element's string id that can be set only once. The setter throws
 * ReadonlyFieldSetException whenever a non-empty id is already present, so a constructor, XML
 * deserialization or a first assignment can fill it but nothing can change it.
 */
using System.Xml.Serialization;
using PluginSdk;
using PluginSdk.Tools;
using PluginSdk.Exceptions;

namespace ProjectFramework.Sections
{
    /// <summary>
    /// Identifies an element created by plugin
    /// </summary>
    public class PluginIdentifier : IIdentificable
    {
        private string _id = string.Empty;

        public PluginIdentifier() { }
        public PluginIdentifier(PluginIdentifier repId) : this(repId.Id) { }
        public PluginIdentifier(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Not _guaranteed_ to be unique
        /// </summary>
        [XmlAttribute("PluginId")]
        public string Id
        {
            get { return _id; }
            set
            {
                // Only a non-empty current value blocks a change; an id that is null or "" can
                // still be set.
                if (!string.IsNullOrEmpty(_id))
                    throw new ReadonlyFieldSetException("Id"); 
                _id = value;
            }
        }
    }
}
