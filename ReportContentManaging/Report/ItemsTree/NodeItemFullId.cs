/*
 * Identifies a tree element by an ordered list of part ids, written as repeated PartId elements
 * and printed joined with hyphens.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace ReportContentManaging.Report.ItemsTree
{
    /// <summary>
    /// Полный идентификатор элемента (набор частей)
    /// </summary>
    public class NodeItemFullId
    {
        private readonly List<string> _partIds = new List<string>();

        /// <summary>
        /// Части идентификатора
        /// </summary>
        [XmlElement("PartId")]
        public List<string> PartIds
        {
            get { return _partIds; }
        }

        /// <summary>
        /// Части идентификатора через "-"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < PartIds.Count; i++)
            {
                // Checking the builder length rather than i means leading empty parts add no
                // separator. Parts "", "a", "b" give "a-b", while "a", "", "b" give "a--b".
                if (sb.Length > 0)
                    sb.Append("-");
                sb.Append(PartIds[i]);
            }
            return sb.ToString();
        }
    }
}
