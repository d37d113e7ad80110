/*
 * Stores named binary streams for one report in SQL Server rows keyed by report id, data manager
 * id and stream id, with child data managers forming a tree in a separate table. Each operation
 * opens its own connection, builds SQL text from format strings with bracketed names and binds key
 * values as parameters. A stream must be allocated as an empty row before SetStreamData can update
 * it. Data passes through CompressedStreams on writes and reads. Children copy the parent's
 * settings and are cached by id, and export, recompression and removal recurse through the tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using PluginInterfaces.Common;
using ReportContentManaging.Report.DataManager.Helpers;

namespace ReportContentManaging.Report.DataManager
{
	public class DataBaseDataManager : DataManagerBase
	{
		/// <summary>
		/// Child managers copy the parent's table, report, connection, read-only flag, compression
		/// setting, field names and command timeout.
		/// </summary>
		private DataBaseDataManager(DataBaseDataManager parent, int dataManagerId)
		{
			System.Diagnostics.Debug.Assert(parent != null);

			_tableName = parent._tableName;
			_reportId = parent._reportId;
			_connectionString = parent._connectionString;
			_asReadOnly = parent._asReadOnly;
			_enableCompression = parent._enableCompression;
			_reportIdFieldName = parent._reportIdFieldName;
			_streamIdFieldName = parent._streamIdFieldName;
			_streamDataFieldName = parent._streamDataFieldName;
			_dataManagerIdFieldName = parent._dataManagerIdFieldName;
			_commandTimeout = parent._commandTimeout;

			// The root manager keeps id 0, which getChildDataManagerId also returns for not found;
			// real child ids from getFreeDataManagerId start at 1.
			_dataManagerId = dataManagerId;
		}


		public DataBaseDataManager(string connectionString, string tableName, int reportId)
			: this(connectionString, tableName, reportId, false)
		{
		}

		/// <summary>
		/// Column names and the timeout keep their field defaults until the properties change them.
		/// Children copy these values when first created, so later changes on the parent do not
		/// reach children that are already cached.
		/// </summary>
		public DataBaseDataManager(string connectionString, string tableName, int reportId, bool asReadOnly)
		{
			_tableName = tableName;
			_reportId = reportId;
			_connectionString = connectionString;
			_asReadOnly = asReadOnly;
		}

		public string ReportIdFieldName
		{
			get
			{
				return _reportIdFieldName;
			}
			set
			{
				_reportIdFieldName = value;
			}
		}

		public string StreamIdFieldName
		{
			get
			{
				return _streamIdFieldName;
			}
			set
			{
				_streamIdFieldName = value;
			}
		}

		public string StreamDataFieldName
		{
			get
			{
				return _streamDataFieldName;
			}
			set
			{
				_streamDataFieldName = value;
			}
		}

		public string DataManagerIdFieldName
		{
			get
			{
				return _dataManagerIdFieldName;
			}
			set
			{
				_dataManagerIdFieldName = value;
			}
		}

		public string TableName
		{
			get { return _tableName; }
		}

		public int ReportId
		{
			get { return _reportId; }
		}

		public int CommandTimeout
		{
			get { return _commandTimeout; }
			set { _commandTimeout = value; }
		}

		public override string DataLocation
		{
			// Returns a fixed display text, not the connection string or table name.
			get { return DisplayText; }
		}

		public override bool IsReadonly
		{
			get { return _asReadOnly; }
		}

		private SqlCommand GetSelectFieldCommand(string fieldName, string streamId)
		{
			// The format puts fieldName at {0}, the table at {1} and the three key columns at {2}
			// to {4}. Each column name doubles as its parameter name, so flReportId is bound as
			// @flReportId.
			string cmdText = string.Format(SelectFieldCmdFormat, fieldName, _tableName, _reportIdFieldName, _dataManagerIdFieldName, _streamIdFieldName);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(_dataManagerIdFieldName, _dataManagerId);
			cmd.Parameters.AddWithValue(_streamIdFieldName, streamId);
			return cmd;
		}

		public override void GetStreamData(string streamId, StreamHandleDelegate reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();
				SqlCommand cmd = GetSelectFieldCommand(_streamDataFieldName, streamId);
				cmd.Connection = connection;
				// SequentialAccess reads the single selected column in order; GetSqlBinary still
				// loads the whole value into one array.
				using (SqlDataReader dataReader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
				{
					// No row means the stream was never allocated for this report and manager id.
					if (!dataReader.Read())
					{
						throw new Exception("Элемент с данным Id не размещен. Предварительно необходимо выполнить AllocateItemData()");
					}
					using (MemoryStream innerStream = new MemoryStream(dataReader.GetSqlBinary(0).Value))
					{
						// The caller's delegate runs inside ReadStream while the connection and
						// reader are still open, so a delegate that writes back, as
						// RecompressAllStreams does, uses a second connection concurrently.
						CompressedStreams.ReadStream(innerStream, reader);
					}
				}
			}
		}

		private SqlCommand GetUpdateCommand(string updatingFieldName, string streamId)
		{
			string cmdText = string.Format(UpdateCmdFormat, updatingFieldName, _tableName, _reportIdFieldName, _dataManagerIdFieldName, _streamIdFieldName);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(_dataManagerIdFieldName, _dataManagerId);
			cmd.Parameters.AddWithValue(_streamIdFieldName, streamId);
			return cmd;
		}

		public bool EnableCompression
		{
			get
			{
				return _enableCompression;
			}
			set
			{
				_enableCompression = value;
			}
		}

		public override void SetStreamData(string streamId, Stream readableStream)
		{
			if (readableStream == null)
			{
				throw new ArgumentNullException("readableStream");
			}
			if (IsReadonly)
			{
				throw new Exception("Отчет доступен только для чтения");
			}
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				using (MemoryStream innerStream = new MemoryStream())
				{
					// The caller's stream is disposed here, whether or not the update succeeds.
					using (readableStream)
					{
						// The current EnableCompression value is applied on every write, so the
						// stored form depends on the flag at write time rather than at allocation
						// time.
						CompressedStreams.WriteStream(readableStream, innerStream, _enableCompression);
						innerStream.Position = 0;
						connection.Open();
						SqlCommand cmd = GetUpdateCommand(_streamDataFieldName, streamId);
						cmd.Connection = connection;
						// Only this update applies CommandTimeout; the other commands use
						// SqlCommand's default.
						cmd.CommandTimeout = _commandTimeout;
						cmd.Parameters.AddWithValue(_streamDataFieldName, innerStream.ToArray());
						int nonQueryResult = cmd.ExecuteNonQuery();
						System.Diagnostics.Debug.Assert(nonQueryResult <= 1);
						// Zero affected rows means the key has no allocated row; the update never
						// inserts one.
						if (nonQueryResult == 0)
						{
							throw new Exception("Элемент с данным Id не размещен. Предварительно необходимо выполнить AllocateItemData()");
						}
					}
				}
			}
		}

		private SqlCommand GetInsertCommand(string streamId)
		{
			string cmdText = string.Format(InsertCmdFormat, _tableName, _reportIdFieldName, _dataManagerIdFieldName, _streamIdFieldName, _streamDataFieldName);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(_dataManagerIdFieldName, _dataManagerId);
			cmd.Parameters.AddWithValue(_streamIdFieldName, streamId);
			// The new row holds an empty byte array, so StreamDataAllocated finds it at once.
			cmd.Parameters.AddWithValue(_streamDataFieldName, new byte[0]);
			return cmd;
		}
		/// <summary>
		/// The ext argument plays no part in this storage.
		/// </summary>
		public override void AllocateStreamData(string streamId, string ext)
		{
			if (IsReadonly)
			{
				throw new Exception("Отчет доступен только для чтения");
			}
			// Duplicates are rejected by a separate existence query before the insert runs.
			if (StreamDataAllocated(streamId))
			{
				throw new Exception("Элемент с данным Id уже размещен.");
			}
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();
				SqlCommand cmd = GetInsertCommand(streamId);
				cmd.Connection = connection;
				int inserted = cmd.ExecuteNonQuery();
				System.Diagnostics.Debug.Assert(inserted == 1);
			}
		}

		private SqlCommand GetRemoveCommand(string streamId)
		{
			string cmdText = string.Format(RemoveCmdFormat, _tableName, _reportIdFieldName, _dataManagerIdFieldName, _streamIdFieldName);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(_dataManagerIdFieldName, _dataManagerId);
			cmd.Parameters.AddWithValue(_streamIdFieldName, streamId);
			return cmd;
		}

		public override void RemoveStreamData(string streamId)
		{
			if (IsReadonly)
			{
				throw new Exception("Отчет доступен только для чтения");
			}
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();
				SqlCommand cmd = GetRemoveCommand(streamId);
				cmd.Connection = connection;
				if (cmd.ExecuteNonQuery() == 0)
				{
					throw new Exception("Элемент с данным Id не размещен. Предварительно необходимо выполнить AllocateItemData()");
				}
			}
		}

		public override bool StreamDataAllocated(string streamId)
		{
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();
				// Selecting the stream id column is enough; the answer is whether any row comes
				// back.
				SqlCommand cmd = GetSelectFieldCommand(_streamIdFieldName, streamId);
				cmd.Connection = connection;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (!reader.Read())
					{
						return false;
					}
				}
			}
			return true;
		}

		private SqlCommand getSelectAllCommand(string fieldName)
		{
			string cmdText = string.Format(SelectAllCmdFormat, fieldName, _tableName, _reportIdFieldName, _dataManagerIdFieldName);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(_dataManagerIdFieldName, _dataManagerId);
			return cmd;
		}

		private string[] getAllocatedStreamsIds()
		{
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();
				SqlCommand cmd = getSelectAllCommand(_streamIdFieldName);
				cmd.Connection = connection;
				List<string> result = new List<string>();
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						// Trailing spaces are stripped so the ids match the ones callers pass in.
						result.Add(reader.GetString(0).TrimEnd(' '));
					}
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// Each stream is read and written back, so it is stored again under this manager's current
		/// EnableCompression flag. Children recurse with the flag they copied when first cached,
		/// which may differ from the parent's.
		/// </summary>
		public void RecompressAllStreams()
		{
			string[] streamsIds = getAllocatedStreamsIds();
			foreach (string streamId in streamsIds)
			{
				GetStreamData(streamId, delegate(Stream stream)
					{
						SetStreamData(streamId, stream);
					});
			}

			List<string> childsIdentifiers = getChildDataManagerIdentifiers();
			foreach (string identifier in childsIdentifiers)
			{
				DataBaseDataManager child = (DataBaseDataManager) GetChildDataManager(identifier);
				child.RecompressAllStreams();
			}
		}

		public override void ExportTo(DataManagerBase dataManager)
		{
			string[] streamsIds = getAllocatedStreamsIds();
			foreach (string streamId in streamsIds)
			{
				// The target gets the same stream ids, and each stream is copied through the read
				// delegate without an intermediate buffer held here.
				dataManager.AllocateStreamData(streamId);
				GetStreamData(streamId, delegate(Stream stream)
				                        	{
				                        		dataManager.SetStreamData(streamId, stream);
				                        	});
			}

			List<string> childsIdentifiers = getChildDataManagerIdentifiers();
			foreach (string identifier in childsIdentifiers)
			{
				DataManagerBase child = GetChildDataManager(identifier);
				// A child with the same identifier is added on the target and filled recursively,
				// so the tree shape is copied.
				child.ExportTo(dataManager.AddChildDataManager(identifier));
			}
		}

		private SqlCommand getSelectChildDataManagerFieldCommand(string fieldName, string identifier)
		{
			// The child table uses fixed column names for id, parent id and identifier, but the
			// report id column uses the configurable ReportIdFieldName.
			string cmdText = string.Format(SelectChildDataMgrFieldCmdFormat, fieldName, TbChildDataManagers, _reportIdFieldName, FlDataManagerParentId, FlDataManagerIdentifier);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(FlDataManagerParentId, _dataManagerId);
			cmd.Parameters.AddWithValue(FlDataManagerIdentifier, identifier);
			return cmd;
		}

		private SqlCommand getSelectChildDataManagersFieldCommand(string fieldName)
		{
			string cmdText = string.Format(SelectChildDataMgrsFieldCmdFormat, fieldName, TbChildDataManagers, _reportIdFieldName, FlDataManagerParentId);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(FlDataManagerParentId, _dataManagerId);
			return cmd;
		}

		private SqlCommand getInsertChildDataManagerCommand(int id, string identifier)
		{
			string cmdText = string.Format(InsertChildDataMgrCmdFormat, TbChildDataManagers, FlDataManagerId, _reportIdFieldName, FlDataManagerParentId, FlDataManagerIdentifier);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(FlDataManagerId, id);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(FlDataManagerParentId, _dataManagerId);
			cmd.Parameters.AddWithValue(FlDataManagerIdentifier, identifier);
			return cmd;
		}

		private SqlCommand getRemoveChildDataManagerCommand(int id)
		{
			string cmdText = string.Format(RemoveChildDataMgrCmdFormat, TbChildDataManagers, FlDataManagerId, _reportIdFieldName, FlDataManagerParentId);
			SqlCommand cmd = new SqlCommand(cmdText);
			cmd.Parameters.AddWithValue(FlDataManagerId, id);
			cmd.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			cmd.Parameters.AddWithValue(FlDataManagerParentId, _dataManagerId);
			return cmd;
		}

		private int getChildDataManagerId(string identifier)
		{
			// Null or empty identifiers map to 0, the not-found value, without a query.
			if (string.IsNullOrEmpty(identifier))
			{
				return 0;
			}
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				using (SqlCommand cmd = getSelectChildDataManagerFieldCommand(FlDataManagerId, identifier))
				{
					cmd.Connection = connection;
					cmd.Connection.Open();
					object res = cmd.ExecuteScalar();
					// No matching row yields null from ExecuteScalar, and null is not an int, so
					// the result becomes 0.
					if (res is int)
					{
						return (int)res;
					}
					return 0;
				}
			}
		}

		private int getFreeDataManagerId()
		{
			// MAX runs over the whole child table, across every report and parent. With ids 3 and
			// 7 present the next id is 8; an empty table gives DBNull, which is not an int, so the
			// first id is 1.
			string cmdText = string.Format("select max({0}) from {1}", FlDataManagerId, TbChildDataManagers);
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				using (SqlCommand cmd = new SqlCommand(cmdText, connection))
				{
					cmd.Connection.Open();
					object res = cmd.ExecuteScalar();
					if (res is int)
					{
						return ((int)res) + 1;
					}
					return 1;
				}
			}
		}

		private List<string> getChildDataManagerIdentifiers()
		{
			List<string> result = new List<string>();
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				using (SqlCommand cmd = getSelectChildDataManagersFieldCommand(FlDataManagerIdentifier))
				{
					cmd.Connection = connection;
					cmd.Connection.Open();
					using (DbDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							// Trailing spaces are stripped so identifiers compare equal to those
							// given to AddChildDataManager.
							result.Add(((string)reader[FlDataManagerIdentifier]).TrimEnd(' '));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Empties this manager: its streams first, then each child through RemoveChildDataManager,
		/// which cleans that child in turn, so the whole subtree is cleared depth first.
		/// </summary>
		private void fullClean()
		{
			foreach (string id in getAllocatedStreamsIds())
			{
				RemoveStreamData(id);
			}
			foreach (string identifier in getChildDataManagerIdentifiers())
			{
				RemoveChildDataManager(identifier);
			}
		}

		private DataBaseDataManager getChildDataManagerInternal(string dataManagerId)
		{
			// An unknown identifier maps to 0 and ends in an exception, so callers can rely on a
			// real child coming back.
			int id = getChildDataManagerId(dataManagerId);
			if (id == 0)
			{
				throw new Exception("Менеджер данных с указанным идентификатором не найден: " + dataManagerId);
			}
			// Caching by numeric id returns the same instance on repeated lookups, so settings
			// changed on a child persist between calls.
			if (!_cachedChildDataManagers.ContainsKey(id))
			{
				_cachedChildDataManagers.Add(id, new DataBaseDataManager(this, id));
			}
			return _cachedChildDataManagers[id];
		}

		public override DataManagerBase GetChildDataManager(string dataManagerId)
		{
			return getChildDataManagerInternal(dataManagerId);
		}

		public override DataManagerBase AddChildDataManager(string dataManagerId)
		{
			// Whitespace-only identifiers are rejected, but the untrimmed identifier is what is
			// stored and looked up later.
			if (String.IsNullOrEmpty(dataManagerId.Trim()))
			{
				throw new ArgumentNullException("dataManagerId");
			}
			if (IsReadonly)
			{
				throw new Exception("Отчет доступен только для чтения");
			}
			if (ChildDataManagerPresent(dataManagerId))
			{
				throw new Exception("Менеджер данных с указанным идентификатором уже зарегистрирован: " + dataManagerId);
			}
			int id = getFreeDataManagerId();
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				using (SqlCommand cmd = getInsertChildDataManagerCommand(id, dataManagerId))
				{
					cmd.Connection = connection;
					cmd.Connection.Open();
					int inserted = cmd.ExecuteNonQuery();
					System.Diagnostics.Debug.Assert(inserted == 1);
				}
			}
			// Looked up again so the new child is created and cached the same way as existing
			// ones.
			return GetChildDataManager(dataManagerId);
		}

		public override void RemoveChildDataManager(string dataManagerId)
		{
			if (IsReadonly)
			{
				throw new Exception("Отчет доступен только для чтения");
			}
			DataBaseDataManager child = getChildDataManagerInternal(dataManagerId);
			int id = child._dataManagerId;
			// The child's streams and descendants are removed before its own row, so no stream
			// rows stay behind under the removed id.
			child.fullClean();
			// Dropped from the cache before the row is deleted, so a later child that reuses this
			// id is not served the old instance.
			_cachedChildDataManagers.Remove(id);
			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				using (SqlCommand cmd = getRemoveChildDataManagerCommand(id))
				{
					cmd.Connection = connection;
					cmd.Connection.Open();
					int removed = cmd.ExecuteNonQuery();
					System.Diagnostics.Debug.Assert(removed == 1);
				}
			}
		}

		public override bool ChildDataManagerPresent(string dataManagerId)
		{
			return getChildDataManagerId(dataManagerId) != 0;
		}

		private const string DisplayText = "База данных";

		private const string SelectFieldCmdFormat = "select [{0}] from [{1}]" +
													" where [{1}].[{2}]=@{2}" +
													" and [{1}].[{3}]=@{3}" +
													" and [{1}].[{4}]=@{4}";

		private const string UpdateCmdFormat = "update [{1}] set [{1}].[{0}]=@{0}" +
												" where [{1}].[{2}]=@{2}" +
												" and [{1}].[{3}]=@{3}" +
												" and [{1}].[{4}]=@{4}";

		private const string InsertCmdFormat = "insert into [{0}] ([{1}],[{2}],[{3}],[{4}])" +
												" values (@{1},@{2},@{3},@{4})";

		private const string RemoveCmdFormat = "delete from [{0}]" +
												" where [{0}].[{1}]=@{1}" +
												" and [{0}].[{2}]=@{2}" +
												" and [{0}].[{3}]=@{3}";

		private const string SelectAllCmdFormat = "select [{0}] from [{1}]" +
													" where [{1}].[{2}]=@{2}" +
													" and [{1}].[{3}]=@{3}";

		private const string TbChildDataManagers = "tbChildDataManagers";
		private const string FlDataManagerId = "flId";
		private const string FlDataManagerParentId = "flParentId";
		private const string FlDataManagerIdentifier = "flIdentifier";

		private const string SelectChildDataMgrFieldCmdFormat = "select [{0}] from [{1}]" +
																" where [{1}].[{2}]=@{2}" +
																" and [{1}].[{3}]=@{3}" +
																" and [{1}].[{4}]=@{4}";

		private const string SelectChildDataMgrsFieldCmdFormat = "select [{0}] from [{1}]" +
																" where [{1}].[{2}]=@{2}" +
																" and [{1}].[{3}]=@{3}";

		/// <summary>
		/// Unlike the other formats, this insert leaves the table and column names unbracketed.
		/// </summary>
		private const string InsertChildDataMgrCmdFormat = "insert into {0} ({1},{2},{3},{4})" +
															" values (@{1},@{2},@{3},@{4})";

		private const string RemoveChildDataMgrCmdFormat = "delete from [{0}]" +
															" where [{0}].[{1}]=@{1}" +
															" and [{0}].[{2}]=@{2}" +
															" and [{0}].[{3}]=@{3}";

		private readonly string _tableName;
		private readonly int _reportId;
		private readonly string _connectionString;
		private readonly bool _asReadOnly;

		private string _reportIdFieldName = "flReportId";
		private string _streamIdFieldName = "flStreamId";
		private string _streamDataFieldName = "flStreamData";
		private string _dataManagerIdFieldName = "flDataManagerId";
		/// <summary>
		/// In seconds; used only by the update in SetStreamData.
		/// </summary>
		private int _commandTimeout = 30;

		private readonly Dictionary<int, DataBaseDataManager> _cachedChildDataManagers
			= new Dictionary<int, DataBaseDataManager>();

		/// <summary>
		/// 0 for the root manager; children receive their id from the child table.
		/// </summary>
		private readonly int _dataManagerId = 0;

		/// <summary>
		/// Off by default; read on each SetStreamData call, so toggling it affects only later
		/// writes.
		/// </summary>
		private bool _enableCompression = false;
	}
}
