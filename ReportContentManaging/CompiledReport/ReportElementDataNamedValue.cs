using PluginSdk.Tools;
using System.Xml.Serialization;

namespace ReportContentManaging.CompiledReport
{
    /// <summary>
    /// Хранит единичные значения для элемента элемента
    /// </summary>
    public class ReportElementDataNamedValue : IIdentificable
    {
        /// <summary>
        /// Both Id and Value default to an empty string rather than null, so a freshly created
        /// instance serializes both attributes.
        /// </summary>
        private string _id = string.Empty;
        /// <summary>
        /// Id
        /// </summary>
        [XmlAttribute]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _value = string.Empty;

        /// <summary>
        /// Значение
        /// </summary>
        [XmlAttribute]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
