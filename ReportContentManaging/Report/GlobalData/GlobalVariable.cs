/*
 * Pairs a string Id with a string Value, both stored as XML attributes. Id can be changed only
 * while Value is empty.
 */
#region Imports

using PluginSdk.Tools;
using System.Xml.Serialization;
using PluginSdk.Exceptions;

#endregion


namespace ReportContentManaging.Report.GlobalData
{
	public class GlobalVariable : IIdentificable
	{
		#region constructors

		public GlobalVariable()
		{

		}

		public GlobalVariable(string id, string value)
		{
			_id = id;
			_value = value;
		}

		#endregion


		#region fields

		private string _id = string.Empty;
		private string _value = string.Empty;

		#endregion

		[XmlAttribute]
		public string Id
		{
			get { return _id; }
			// Once a non-empty value has been assigned, for example through the two-argument
			// constructor, any later Id assignment throws ReadonlyFieldSetException.
			set
			{
				if (!string.IsNullOrEmpty(_value))
					throw new ReadonlyFieldSetException("Id");

				_id = value;
			}
		}

		[XmlAttribute]
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
}
