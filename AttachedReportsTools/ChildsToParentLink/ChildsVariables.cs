/*
 * Marks report variables by a name prefix and converts lists of per-child variable entries to and
 * from an XML string. ChildsVariables holds static prefix checks and two conversions through
 * XmlStorer. ChildVariableData is the entry type: three XML attributes plus a Value, identified by
 * its ReportNodeId.
 */
using PluginSdk.Persistance;
using PluginSdk.Tools;
using System;
using System.Xml.Serialization;

namespace AttachedReportsTools.ChildsToParentLink
{
	// Class with various variables publised from the report
	// It has a prefix because a marker to recognize it is needed
	public class ChildsVariables
	{
		public const string ChildsVariablePrefix = @"ChildsVariable:";
		public const string ToParentVariablePrefix = @"ToParent:";

		/// <summary>
		/// A null or empty name returns false instead of throwing.
		/// </summary>
		public static bool IsChildsVariable( string varName )
		{
			return !string.IsNullOrEmpty( varName ) && varName.StartsWith( ChildsVariablePrefix );
		}

		public static bool IsToParentVariable( string varName )
		{
			return !string.IsNullOrEmpty( varName ) && varName.StartsWith( ToParentVariablePrefix );
		}

		public static KeyedList< ChildVariableData > GetDataList( string childsVarData )
		{
			return XmlStorer< KeyedList< ChildVariableData > >.TryLoadFrom( childsVarData );
		}

		public static string GetDataListStr( KeyedList< ChildVariableData > dataList )
		{
			string val;
			if ( dataList == null )
				return null;
			// Null and empty lists both give null, so the returned string cannot tell them apart.
			if ( dataList.Count == 0 )
				return null;

			XmlStorer< KeyedList< ChildVariableData > >.SaveTo( dataList, out val );
			return val;
		}
	}

	public class ChildVariableData : IIdentificable
	{
		private string _reportNodeId = String.Empty;
		private string _templateReportNodeId = String.Empty;
		private string _reportPluginId = String.Empty;
		private string _value = String.Empty;

		[XmlAttribute]
		public string ReportNodeId
		{
			get { return _reportNodeId; }
			set { _reportNodeId = value; }
		}

		[XmlAttribute]
		public string TemplateReportNodeId
		{
			get { return _templateReportNodeId; }
			set { _templateReportNodeId = value; }
		}

		[XmlAttribute]
		public string ReportPluginId
		{
			get { return _reportPluginId; }
			set { _reportPluginId = value; }
		}

		/// <summary>
		/// Without XmlAttribute, XmlSerializer writes Value as a child element, not an attribute.
		/// </summary>
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		#region IIdentificable Members

		/// <summary>
		/// Returns ReportNodeId and has no setter, so XmlSerializer does not write it separately.
		/// </summary>
		public string Id
		{
			get
			{
				return _reportNodeId;
			}
		}

		#endregion
	}
}
