/*
 * A NodeItem that also carries a DataManagerId attribute and makes template copies of its own
 * type.
 */
using System.Xml.Serialization;
using System.Drawing;
using ReportContentManaging.Report.DataManager;

namespace ReportContentManaging.Report.ItemsTree
{
	public class ReportNodeItem : NodeItem
	{
		public ReportNodeItem(){}
		public ReportNodeItem(string typeId, string description, Image icon) : base(typeId, description, icon) { }

		private string _dataManagerId = string.Empty;

		[XmlAttribute]
        public string DataManagerId
		{
			get { return _dataManagerId; }
			set { _dataManagerId = value; }
		}

		/// <summary>
		/// InsertFromTemplate clones through this method, so copies are ReportNodeItem too;
		/// DataManagerId is not copied.
		/// </summary>
		protected override NodeItem GetNodeForClone()
		{
			return new ReportNodeItem();
		}
	}
}
