/*
 * Holds the data of one report element: a type string that selects how the element is visualized,
 * its full id, and a list of named string values. The constructor copies each dictionary pair into
 * a ReportElementDataNamedValue, and GetKeyedValues builds a new dictionary back from that list.
 * The XML attributes write the type as an attribute and the values as Data items inside an
 * ElementData array.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using PluginSdk.Tools;

using ReportContentManaging.Report.ItemsTree;

namespace ReportContentManaging.CompiledReport
{
    /// <summary>
    /// Хранит данные для одного элемента отчета
    /// </summary>
    public class ReportElementData
    {
        private string _elementType = string.Empty;
        /// <summary>
        /// Тип по которому мы определяем как визуализировать этот элемент
        /// </summary>
        [XmlAttribute]
        public string ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }

        private NodeItemFullId _elementFullId = null;
        /// <summary>
        /// Id элемента в отчете      
        /// </summary>
        public NodeItemFullId ElementFullId
        {
            get { return _elementFullId; }
            set { _elementFullId = value; }
        }

        /// <summary>
        /// The list is readonly and has only a getter, so callers fill this same instance rather
        /// than replace it.
        /// </summary>
        private readonly KeyedList<ReportElementDataNamedValue> _elementData = new KeyedList<ReportElementDataNamedValue>();

        /// <summary>
        /// Данные для элемента (значения в виде списка именованных строк)
        /// </summary>
        [XmlArray("ElementData")]
        [XmlArrayItem("Data")]
        public KeyedList<ReportElementDataNamedValue> ElementData
        {
            get { return _elementData; }
        }

        /// <summary>
        /// Вернуть в виде обычного хеша
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, string> GetKeyedValues()
        {
            // The capacity is set from the current count. If two values share an Id,
            // Dictionary.Add throws ArgumentException.
            Dictionary<string, string> dic = new Dictionary<string, string>(ElementData.Count);
            foreach (ReportElementDataNamedValue data in _elementData)
            {
                dic.Add(data.Id, data.Value);
            }
            return dic;
        }

        /// <summary>
        /// Leaves the type empty, the full id null and the list empty; XmlSerializer needs a public
        /// parameterless constructor.
        /// </summary>
        public ReportElementData()
        { }

        public ReportElementData(NodeItemFullId elementFullId, string elementType, IDictionary<string, string> dic)
        {
            _elementFullId = elementFullId;
            _elementType = elementType;

            // A null dictionary gives an element with no values, not an error.
            if (dic != null)
            {
                ReportElementDataNamedValue d;
                foreach (KeyValuePair<string, string> pair in dic)
                {
                    d = new ReportElementDataNamedValue();
                    d.Id = pair.Key;
                    d.Value = pair.Value;

                    ElementData.Add(d);
                }
            }

        }


    }
}
