/*
 * Describes one widget data binding by its own Id and the id of the global stream it is tied to,
 * both written as XML attributes.
 */
using System.Xml.Serialization;
using PluginSdk.Tools;
using PluginSdk.Exceptions;

namespace ReportContentManaging.Report.ItemsTree
{
    /// <summary>
    /// Описатель данных виджета
    /// </summary>
    public class NodeDataDescriptor : IIdentificable
    {
        private string _id = null;
        private string _globalStreamId = null;

        /// <summary>
        /// Идентификатор описателя в виджете
        /// </summary>
        [XmlAttribute]
        public string Id
        {
            get { return _id; }
            set
            {
                // The property can be written only once. While the field is null or empty any
                // value is taken, and null or empty keeps it settable. Once it holds text, every
                // further set throws ReadonlyFieldSetException, even with the same value.
                if (string.IsNullOrEmpty(_id))
                    _id = value;
                else
                    throw new ReadonlyFieldSetException("Id");
            }
        }

        /// <summary>
        /// Идентификатор глобального потока к которому привязаны данные
        /// </summary>
        [XmlAttribute]
        public string GlobalStreamId
        {
            get { return _globalStreamId; }
            set
            {
                // Same write-once rule as Id.
                if (string.IsNullOrEmpty(_globalStreamId))
                    _globalStreamId = value;
                else
                    throw new ReadonlyFieldSetException("GlobalStreamId");
            }
        }
    }
}
