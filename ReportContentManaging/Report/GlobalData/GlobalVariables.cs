/*
 * Stores report-wide named string variables in a keyed list and saves them as a single XML stream
 * under the id "GlobalVariables". AttachTo reads that stream if the data manager has allocated it,
 * or otherwise starts with an empty set, and then binds the instance to the manager. Save writes
 * the whole set back. The string indexer is the main way to access variables: assigning an empty
 * value deletes the variable, and ValueChanged is raised after every assignment.
 */
#region Imports

using System;
using System.Collections.Generic;
using PluginInterfaces;
using System.Xml.Serialization;
using System.IO;
using PluginInterfaces.PluginHost.GlobalData;
using PluginSdk.Tools;
using PluginSdk.Persistance;
using ReportContentManaging.Report.DataManager;

#endregion


namespace ReportContentManaging.Report.GlobalData
{
	public class GlobalVariables : ReportContentManaging.Report.DataManager.IPersistentData, PluginInterfaces.PluginHost.GlobalData.IGlobalData
	{
		#region constants

		public const string StreamId = "GlobalVariables";

		private const string StreamType = "xml";

		#endregion


		#region static constructor

		public static void InitType()
		{

		}

		#endregion


		#region fields

		private readonly KeyedList<GlobalVariable> _variables = new KeyedList<GlobalVariable>();


		#endregion



		[XmlElement("Variable")]
		public KeyedList<GlobalVariable> Variables { get { return _variables; } }

		/// <summary>
		/// A null or empty value removes the entry, or does nothing if it is absent. A new name
		/// adds a GlobalVariable. For an existing name only Value is replaced, so the Id setter
		/// guard is never hit.
		/// </summary>
		private void SetValue(string name, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				if (_variables.ContainsId(name))
					_variables.RemoveById(name);
				return;
			}

			if (!_variables.ContainsId(name))
			{
				_variables.Add(new GlobalVariable(name, value));
				return;
			}

			_variables[name].Value = value;
		}

		/// <summary>
		/// A missing name reads as an empty string, the same as a deleted one.
		/// </summary>
		private string GetValue(string name)
		{
			if (_variables.ContainsId(name))
				return _variables[name].Value;

			return string.Empty;
		}

		public string this[string name]
		{
			get { return GetValue(name); }
			set
			{
				// The event fires even when the value was removed or unchanged. The null check
				// must stay, because FireValueChanged invokes the event without one.
				SetValue(name, value);
				if (ValueChanged != null)
				{
					FireValueChanged(name, value);
				}
			}
		}


		#region GetNamesWithNonEmptyValue

		/// <summary>
		/// Filters by prefix only. A null prefix becomes "", which every name starts with, so all
		/// ids are returned. Values are not checked.
		/// </summary>
		public string[] GetNamesWithNonEmptyValue(string prefix)
		{
			if (prefix == null) prefix = string.Empty;

			List<string> lst = new List<string>(_variables.Count);

			foreach(GlobalVariable var in _variables)
			{
				string name = var.Id;

				if (name.StartsWith(prefix))
					lst.Add(name);
			}


			return lst.ToArray();
		}

		#endregion



		#region IGlobalData Members

		public event GlobalVariableValueChangedDelegate ValueChanged;

		private void FireValueChanged(string name, string value)
		{
			ValueChanged(this, new GlobalVariableValueChangedEventArgs(name, value));
		}

		#endregion

		#region IPersistentData Members

		private static readonly XmlSerializer ser = XmlSerializersFactory.GetSerializer(typeof(GlobalVariables));


		[XmlIgnore]
		public DataManagerBase DataManager
		{
			get { return _dataManager; }
			set
			{
				// The manager can be bound only once; a second assignment throws.
				if (_dataManager != null)
					throw new PluginSdk.Exceptions.ReadonlyFieldSetException("DataManager");

				_dataManager = value;
			}
		}

		private DataManagerBase _dataManager = null;

		public static GlobalVariables AttachTo(DataManagerBase dataManager)
		{
			if (dataManager == null) throw new ArgumentNullException("dataManager");
			GlobalVariables ret = null;

			#region прочитать данные

			if (dataManager.StreamDataAllocated(StreamId))
				dataManager.GetStreamData(StreamId, 
					delegate(Stream stream)
					{
						ret = (GlobalVariables)ser.Deserialize(stream);
					});
			else
				// Создать вариант по умолчанию
				ret = new GlobalVariables();

			#endregion


			ret.DataManager = dataManager;

			return ret;
		}

		public void Save()
		{
			if (DataManager == null)
				throw new Exception("DataManager не установлен");

			// The first Save after a default AttachTo allocates the stream with type "xml" before
			// writing to it.
			if (!DataManager.StreamDataAllocated(StreamId))
				DataManager.AllocateStreamData(StreamId, StreamType);


			#region save data

			using (MemoryStream memStream = new MemoryStream())
			{
				ser.Serialize(memStream, this);
				// Rewinds so that SetStreamData reads the serialized bytes from the start.
				memStream.Position = 0;
				DataManager.SetStreamData(StreamId, memStream);
			}

			#endregion

		}


		#endregion
	}
}
