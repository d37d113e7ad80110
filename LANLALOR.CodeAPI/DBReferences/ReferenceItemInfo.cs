/*
 * A plain holder for the settings of one server reference. It records the source server and
 * database, the table, the reference name and description, the display, value and description
 * members, and the order-by, filter and bound-column strings. Every field starts as string.Empty,
 * so unset properties read as empty strings rather than null. The setters store whatever they are
 * given, including null, with no checking.
 */
using LANLALOR.CodeAPI.DBReferences;

namespace LANLALOR.CodeAPI.DBReferences
{
	/// <summary>
	/// Серверная ссылка
	/// </summary>
	public class ReferenceItemInfo
	{
		#region private variables

		private string _sourceServer							= string.Empty;
		private string _sourceDataBase						= string.Empty;
		private string _table											= string.Empty;
		/// <summary>
		/// ReferenceSchema.Find and ReferenceSchemaCollection match schemas against this value with
		/// an exact, case-sensitive string comparison.
		/// </summary>
		private string _referenceName							= string.Empty;
		private string _referenceDescription   	  = string.Empty;
		private string _displayMember							= string.Empty;
		private string _valueMember								= string.Empty;
		private string _descriptionMember					= string.Empty;
		/// <summary>
		/// OrderBy and Filter are kept as raw text and are not parsed here.
		/// </summary>
		private string _orderBy							      = string.Empty;
		private string _filter								      = string.Empty;
		private string _bindedColumn							  = string.Empty;

		#endregion

		#region public methods & properties

		public string SourceServer
		{
			get{return _sourceServer;}
			set{_sourceServer = value;}

		}

		public string SourceDataBase
		{
			get{return _sourceDataBase;}
			set{_sourceDataBase = value;}

		}

		public string Table
		{
			get{return _table;}
			set{_table = value;}
		}

		public string ReferenceName
		{
			get{return _referenceName;}
			set{_referenceName = value;}

		}

		public string ReferenceDescription
		{
			get{return _referenceDescription;}
			set{_referenceDescription = value;}

		}

		public string DisplayMember
		{
			get{return _displayMember;}
			set{_displayMember = value;}
		}

		public string ValueMember
		{
			get{return _valueMember;}
			set{_valueMember = value;}
		}

		public string DescriptionMember
		{
			get{return _descriptionMember;}
			set{_descriptionMember = value;}
		}

		public string OrderBy
		{
			get{return _orderBy;}
			set{_orderBy = value;}
		}

		public string Filter
		{
			get{return _filter;}
			set{_filter = value;}
		}

		public string BindedColumn
		{
			get{return _bindedColumn;}
			set{_bindedColumn = value;}
		}

		#endregion
	}
}
