using System;

namespace PluginInterfaces.Common
{
	//делегат, описывающий событие, возникающее при изменении состояния дочернего элемента рабочей области
	public delegate void ControlStateChangedDelegate(IWorkControl control, ControlStateChangedEventArgs e);

	//аргументы к событию, возникающему при изменении состояния модели дочернего элемента рабочей области
	public class ControlStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The flag is captured once at construction, so handlers see the state as of when the
		/// event was raised, not later edits.
		/// </summary>
		private readonly bool _modified;      //состояние модели после изменения

		public ControlStateChangedEventArgs(bool modified)
		{
			_modified = modified;
		}

		public bool Modified
		{
			get { return _modified; }
		}
	}
}
