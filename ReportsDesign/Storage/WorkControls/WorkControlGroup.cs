using System.Xml.Serialization;
using System.Collections.Generic;

namespace ReportsDesign.Storage.WorkControls
{
    /// <summary>
    /// Класс, описывающий группировку рабочих контролов
    /// </summary>
    public class WorkControlGroup
    {
        /// <summary>
        /// Имя группы
        /// </summary>
        [XmlAttribute]
        public string Text
        {
            get { return _text; }
            set { _text = value; } 
        }

        /// <summary>
        /// Идентификаторы рабочих контролов, входящих в данную группу
        /// </summary>
        [XmlElement("WorkControlId")]
        public List<string> WorkControlIdentifiers
        {
            // There is no setter: XmlSerializer fills the existing list in place, so it must never
            // be replaced or set to null.
            get { return _workControlIdentifiers; } 
        }

        /// <summary>
        /// Defaults to an empty string, so a group without a Text attribute reads as "" rather than
        /// null.
        /// </summary>
        private string _text = string.Empty;
        private readonly List<string> _workControlIdentifiers = new List<string>();
    }
}
