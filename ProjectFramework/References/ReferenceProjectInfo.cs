/*
 * XML-serialized state of a reference project: a single modified flag, stored as an attribute,
 * false by default.
 */
using System.Xml.Serialization;

namespace ProjectFramework.References
{
    public class ReferenceProjectInfo
    {
        private bool _modified = false;
        
        [XmlAttribute]
        public bool Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }
    }
}
