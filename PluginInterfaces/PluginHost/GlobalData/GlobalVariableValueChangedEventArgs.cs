/*
 * Immutable event data carrying a global variable's name and value exactly as passed to the
 * constructor, raised through IGlobalData.ValueChanged.
 */
using System;

namespace PluginInterfaces.PluginHost.GlobalData
{
	public class GlobalVariableValueChangedEventArgs : EventArgs
	{
		private readonly string _name;
		private readonly string _value;

		public GlobalVariableValueChangedEventArgs(string name, string value)
		{
			_name = name;
			_value = value;
		}

		public string Name
		{
			get { return _name; }
		}

		public string Value
		{
			get { return _value; }
		}
	}
}
