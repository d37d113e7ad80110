/*
 * A numeric up-down that treats zero as the empty value, so a required control is valid only when
 * its value is non-zero. The interface event and the edit switch map onto the base ValueChanged
 * and Enabled.
 */
using System;
using System.Windows.Forms;

namespace LANLALOR.CodeAPI.DBControls
{
    public class DBNumericUpDown : NumericUpDown, IDBControl
    {
        #region Fields

        private bool _isRequired = false;
        private string _errorOnValidating = "";
        private string _errorOnEmpty = "";

        #endregion

        #region IDBControl Members

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public bool IsValid
        {
            // This reduces to !IsRequired || !IsEmpty. For example, a required control holding 0
            // gives false, and an optional one holding 0 gives true.
            get { return (!IsRequired || (IsRequired && !IsEmpty)); }
        }

        public bool IsEmpty
        {
            // Only an exact zero counts as empty, so 0.5 or -1 is a filled value.
            get { return Value == 0; }
        }

        public string ErrorOnValidating
        {
            get { return _errorOnValidating; }
            set { _errorOnValidating = value; }
        }

        public string ErrorOnEmpty
        {
            get { return _errorOnEmpty; }
            set { _errorOnEmpty = value; }
        }

        event EventHandler IDBControl.ValueChanged
        {
            add { ValueChanged += value; }
            remove { ValueChanged -= value; }
        }

        public bool EnableEdit
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        #endregion
    }
}
