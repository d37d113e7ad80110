/*
 * Wraps another INodeDataManager so callers can only read. Stream listing, existence checks and
 * GetStreamData go to the wrapped manager. Every method that would allocate, remove, clear or
 * write a stream throws InvalidOperationException.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.IO;
using PluginInterfaces.Common;

#endregion


namespace ReportContentManaging.Report.ItemsTree
{
	#region ReadOnlyNodeDataManager

	/// <summary>
	/// Менеджер данных схемы, доступный только для чтения.
	/// </summary>
	public class ReadOnlyNodeDataManager : INodeDataManager
	{
		#region private fields

		private INodeDataManager _dataManager;

		#endregion


		#region constructors

		/// <summary>
		/// Rejects null, so every forwarded read has a target.
		/// </summary>
		public ReadOnlyNodeDataManager(INodeDataManager dataManager)
		{
			if (dataManager == null) throw new ArgumentNullException("dataManager");

			_dataManager = dataManager;
		}

		#endregion


		#region INodeDataManager Members

		/// <summary>
		/// Both AllocateStream overloads throw, whether or not an id is given.
		/// </summary>
		public string AllocateStream()
		{
			throw new InvalidOperationException("Данные доступны только для чтения");
		}

		public void AllocateStream(string streamId)
		{
			throw new InvalidOperationException("Данные доступны только для чтения");
		}

		public bool RemoveStream(string streamId)
		{
			throw new InvalidOperationException("Данные доступны только для чтения");
		}

		public List<string> GetAllocatedStreams()
		{
			return _dataManager.GetAllocatedStreams();
		}

		public void ClearStreams()
		{
			throw new InvalidOperationException("Данные доступны только для чтения");
		}

		public bool StreamAllocated(string streamId)
		{
			return _dataManager.StreamAllocated(streamId);
		}

		public void GetStreamData(string streamId, StreamHandleDelegate reader)
		{
			_dataManager.GetStreamData(streamId, reader);
		}

		public void SetStreamData(string streamId, Stream stream)
		{
			throw new InvalidOperationException("Данные доступны только для чтения");
		}

		/// <summary>
		/// Reports true whatever the wrapped manager's own setting is.
		/// </summary>
		public bool IsReadonly { get { return true; } }

		#endregion
	}

	#endregion
}
