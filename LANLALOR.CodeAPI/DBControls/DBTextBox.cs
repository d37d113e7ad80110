/*
 * A WinForms text box that re-raises every text change as its own ValueChanged event and carries
 * validation settings: a required flag, a validity flag that code in the same assembly can set,
 * and two error message strings. IsValid combines the required check with that flag. EnableEdit
 * maps onto ReadOnly and recolors the background to match.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANLALOR.CodeAPI.DBControls
{
	public class DBTextBox : TextBox, IDBControl 
	{
		public event EventHandler ValueChanged;
		public DBTextBox()
		{
			this.TextChanged += new EventHandler(DBTextBox_TextChanged);
		}

		/// <summary>
		/// Lets code in the same assembly raise ValueChanged without any change to the text.
		/// </summary>
		internal void FireValueChanged()
		{
			if (ValueChanged != null)
				ValueChanged(this, new EventArgs());
		}

		/// <summary>
		/// Runs on every TextChanged, including programmatic assignments to Text, and reports this
		/// box as the sender.
		/// </summary>
		private void DBTextBox_TextChanged(object sender, EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, new EventArgs());
		}

		private string _errorOnEmpty = "";
		/// <summary>
		/// IsValid reads this flag together with the required check.
		/// </summary>
		internal bool _isValid = true;
		private bool _isRequired = false;

        public bool IsRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                _isRequired = value;
            }
        }
        public bool IsValid 
        {
            get
            {
                // Example: with IsRequired true and empty Text the result is false whatever
                // _isValid holds; with IsRequired false and _isValid true it is true even when
                // empty.
                return ((!IsRequired || (IsRequired && !IsEmpty)) && _isValid);
            }
        }
        public bool IsEmpty
        {
            get
            {
                return String.IsNullOrEmpty(Text);
            }
        }

		private string _errorOnValidating="";
        public string ErrorOnValidating 
        {
            get
            {
                return _errorOnValidating;
            }
            set
            {
                _errorOnValidating = value;
            }
        }
        public string ErrorOnEmpty 
        {
            get
            {
                return _errorOnEmpty;
            }
            set
            {
                _errorOnEmpty = value;
            }
        }
        public bool EnableEdit 
        {
            get
            {
                return !ReadOnly;
            }
            set
            {
                // A read-only box gets the system control color and an editable one the window
                // color, so the two states look different.
                ReadOnly = !value;
                if (ReadOnly)
                    BackColor = SystemColors.Control;
                else
                    BackColor = SystemColors.Window;
            }
        }
    }
}
