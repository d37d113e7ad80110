/*
 * An abstract base for identifier generators that work per table. It holds a table name and
 * optional key field names, and each subclass builds the KeyValue array in GenID.
 */
namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.DBIdentifiersMananger
{
	/// <summary>
	/// An abstract class that provides basic TableIdentifierManagerBase interface.
	/// </summary>
	public abstract class TableIdentifierManagerBase
	{
		#region public methods and properties
		public TableIdentifierManagerBase(string tableName)
		{
			_tableName = tableName;
		}
		
		/// <summary>
		/// This constructor chains to the one-argument constructor, so the table name is set before
		/// the key fields. Without it, _keyFields stays null.
		/// </summary>
		public TableIdentifierManagerBase(string tableName,string[] keyFields):this(tableName)
		{
			_keyFields = keyFields;
		}

		public abstract KeyValue[] GenID();
		
		public string TableName
		{
			get{return _tableName;}
			set{_tableName = value;}
		}

		public string[] KeyFields
		{
			get{return _keyFields;}
			set{_keyFields = value;}
		}

		#endregion

		#region private var
		private string _tableName = "";
		private string[] _keyFields = null;

		#endregion
	}
}
