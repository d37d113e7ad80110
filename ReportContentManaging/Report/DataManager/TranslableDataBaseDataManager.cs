/*
 * Reads report streams from a database table keyed by report id and stream id. SQL text is built
 * from format strings and configurable column names, and each command passes through an
 * ICommandTranslator, whose returned command is the one executed. Stream bytes go to
 * CompressedStreams.ReadStream together with the caller's reader. IsReadonly is true; write
 * methods throw a plain Exception and child-manager methods throw NotSupportedException, so the
 * manager serves reads and ExportTo.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using DBStoreInterfaces;
using PluginInterfaces.Common;
using ReportContentManaging.Report.DataManager.Helpers;

namespace ReportContentManaging.Report.DataManager
{
	/// <summary>
	/// Менеджер потоков данных, который читает данные из базы
	/// </summary>
	public class TranslableDataBaseDataManager : DataManagerBase
	{
		private const string DisplayText = "База данных";

		private const string SelectCmdFormat =
@"select [{0}] from [{1}] where [{1}].[{2}]={3} and [{1}].[{4}]=@{4}";
		/// <summary>
		/// Selects one column for every row of the report; the report id is passed as a parameter
		/// named after its column.
		/// </summary>
		private const string SelectAllCmdFormat =
@"select [{0}] from [{1}] where [{1}].[{2}]=@{2}";

		/// <summary>
		/// Имя таблицы
		/// </summary>
		private readonly string _tableName;
		/// <summary>
		/// Id отчета
		/// </summary>
		private readonly int _reportId;
		/// <summary>
		/// Транслятор для команд
		/// </summary>
		private readonly ICommandTranslator _commandTranslator;
		/// <summary>
		/// Название поля (колонки) с Id отчета в таблице
		/// </summary>
		private string _reportIdFieldName = "flReportId";
		/// <summary>
		/// Название поля (колонки) с Id потока в таблице
		/// </summary>
		private string _streamIdFieldName = "flStreamId";
		/// <summary>
		/// Название поля (колонки) с данными потока в таблице
		/// </summary>
		private string _streamDataFieldName = "flStreamData";

		public TranslableDataBaseDataManager(ICommandTranslator commandTranslator, string tableName, int reportId)
		{
			if (commandTranslator == null)
				throw new ArgumentNullException("commandTranslator");
			_tableName = tableName;
			_reportId = reportId;
			this._commandTranslator = commandTranslator;
		}

		/// <summary>
		/// Название поля (колонки) с Id отчета в таблице
		/// </summary>
		public string ReportIdFieldName
		{
			get { return _reportIdFieldName; }
			set { _reportIdFieldName = value; }
		}

		/// <summary>
		/// Название поля (колонки) с Id потока в таблице
		/// </summary>
		public string StreamIdFieldName
		{
			get { return _streamIdFieldName; }
			set { _streamIdFieldName = value; }
		}

		/// <summary>
		/// Название поля (колонки) с данными потока в таблице
		/// </summary>
		public string StreamDataFieldName
		{
			get { return _streamDataFieldName; }
			set { _streamDataFieldName = value; }
		}

		/// <summary>
		/// Имя таблицы
		/// </summary>
		public string TableName
		{
			get { return _tableName; }
		}

		/// <summary>
		/// Id отчета
		/// </summary>
		public int ReportId
		{
			get { return _reportId; }
		}

		/// <summary>
		/// Текстовое представление данных
		/// </summary>
		public override string DataLocation
		{
			get { return DisplayText; }
		}

		/// <summary>
		/// Данные всегда только для чтения
		/// </summary>
		public override bool IsReadonly
		{
			get
			{
				return true;
			}
		}


		/// <summary>
		/// The parameter name is the stream-id column name, matching the @{4} placeholder in
		/// SelectCmdFormat.
		/// </summary>
		private SqlCommand GetSelectCommand(string fieldName, string streamId)
		{
			var command = string.Format(SelectCmdFormat, fieldName, _tableName, _reportIdFieldName, _reportId, _streamIdFieldName);
			var result = new SqlCommand(command);
			result.Parameters.AddWithValue(_streamIdFieldName, streamId);
			return result;
		}


        public override void GetStreamData(string streamId, StreamHandleDelegate reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
			// Only column 0 of the first row is read, which satisfies the in-order access that
			// SequentialAccess requires.
			using (var command = _commandTranslator.TranslateCommand(GetSelectCommand(_streamDataFieldName, streamId)))
			using (var c = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
			{
				// No row for this report and stream id counts as not allocated.
				if (!c.Read())
					throw new Exception("Элемент с данным Id не размещен. Предварительно необходимо выполнить AllocateItemData()");

				using (var tmp = new MemoryStream(c.GetSqlBinary(0).Value))
				{
					CompressedStreams.ReadStream(tmp, reader);
				}
			}
        }


		/// <summary>
		/// Selects the stream-id column instead of the data column; any returned row means the
		/// stream exists.
		/// </summary>
		public override bool StreamDataAllocated(string streamId)
		{
			using (var command = _commandTranslator.TranslateCommand(GetSelectCommand(_streamIdFieldName, streamId)))
			using (var c = command.ExecuteReader())
			{
				if (!c.Read())
					return false;
			}
			return true;
		}

		private SqlCommand getSelectAllCommand(string fieldName)
		{
			var command = string.Format(SelectAllCmdFormat, fieldName, _tableName, _reportIdFieldName);
			var result = new SqlCommand(command);
			result.Parameters.AddWithValue(_reportIdFieldName, _reportId);
			return result;
		}

		private string[] getAllocatedStreamsIds()
		{
			using (var dbCommand = _commandTranslator.TranslateCommand(getSelectAllCommand(_streamIdFieldName)))
			{
				var result = new List<string>();
				using (var c = dbCommand.ExecuteReader())
				{
					while (c.Read())
						result.Add(c.GetString(0).TrimEnd(' '));
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// Runs one query for the ids and then one query per stream, and each stream is handed to
		/// the target inside the reader callback.
		/// </summary>
		public override void ExportTo(DataManagerBase dataManager)
		{
			var streamIds = getAllocatedStreamsIds();
			foreach (var streamId in streamIds)
			{
				dataManager.AllocateStreamData(streamId);
				this.GetStreamData(streamId, stream => dataManager.SetStreamData(streamId, stream));
			}
		}

		

		#region Записываемый контейнер

		/// <summary>
		/// Write operations throw a plain Exception, while child-manager operations throw
		/// NotSupportedException, so a caller catching one type does not catch the other.
		/// </summary>
		private static void throwOperationNotSupported()
		{
			throw new Exception("Операция не поддерживается");
		}

		public override void SetStreamData(string streamId, Stream readableStream)
		{
			throwOperationNotSupported();
		}

		public override void AllocateStreamData(string streamId, string ext)
		{
			throwOperationNotSupported();
		}

		public override void RemoveStreamData(string streamId)
		{
			throwOperationNotSupported();
		}
		#endregion

		public override DataManagerBase GetChildDataManager(string dataManagerId)
		{
			throw new NotSupportedException();
		}

		public override DataManagerBase AddChildDataManager(string dataManagerId)
		{
			throw new NotSupportedException();
		}

		public override void RemoveChildDataManager(string dataManagerId)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Also throws instead of returning false, so callers cannot use it to probe for children.
		/// </summary>
		public override bool ChildDataManagerPresent(string dataManagerId)
		{
			throw new NotSupportedException();
		}
	}
}
