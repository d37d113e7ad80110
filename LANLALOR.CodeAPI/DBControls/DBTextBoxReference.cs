/*
 * A WinForms text box that keeps a separate database value alongside its text. Setting Value
 * stores the object, writes its string form into Text (an empty string for null) and raises
 * ValueChanged. IsValid combines the required flag, emptiness (null or DBNull) and a
 * search-success flag that starts as true. EnableEdit is the inverse of ReadOnly.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace LANLALOR.CodeAPI.DBControls
{
	/// <summary>
	/// Summary description for DBTextBoxReference.
	/// </summary>
	//--> DBTextBoxReference inheriting from TextBox feature should not break compatibilty with old deprecated code [WWA-64]
	public class DBTextBoxReference : TextBox, IDBValueControl, IDBControl
	{
		#region private data
		private bool					_isRequired		= false;
		private object 					_value			= null;
		private string					_errorOnValidating = "";
		private string					_errorOnEmpty = "";
		//--> The flag shows whether search was or was not succesed
		private bool					_isSearchSuccess= true;
        #endregion

		public bool IsRequired
		{
			get{return _isRequired;}
			set{_isRequired = value;}
		}

		#region public methods & properties

		public bool IsValid
		{
			get
			{
				// If the box is required, it is valid only when it is not empty and the search
				// succeeded; otherwise only the search counts. For example, required with Value
				// null gives false.
				return (((_isRequired && !IsEmpty) && _isSearchSuccess) || (!IsRequired && _isSearchSuccess));
			}
		}

		public bool IsEmpty
		{
			// An empty string is not treated as empty here; only null and DBNull are.
			get{return (_value == null || Convert.IsDBNull(_value));}
		}

		public string ErrorOnValidating
		{
			get{return _errorOnValidating;}
			set{_errorOnValidating = value;}
		}

		public string ErrorOnEmpty
		{
			get{return _errorOnEmpty;}
			set{_errorOnEmpty = value;}
		}

		public Object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				// Only this setter changes _value; typing into Text leaves Value unchanged.
				if(_value == null)
					Text = "";
				else
					Text = _value.ToString();
				// The event is raised on every set, even when the new value equals the old one.
				if(ValueChanged != null)
					ValueChanged(this, new EventArgs());
			}
		}
		#endregion

		public event EventHandler ValueChanged;
		public delegate void ValueChangedHandler(object sender, HandledEventArgs e);

		#region IDBControl

		public bool EnableEdit
		{
			get
			{
				return !ReadOnly;
			}
			set
			{
				ReadOnly = !value;
			}
		}

		#endregion

	}
}
