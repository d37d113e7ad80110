/*
 * A date picker that uses its check box to mark an empty value: unchecked means no date, so a
 * required picker is valid only when it is checked. It starts unchecked with a day.month.year
 * format, and the edit switch maps to Enabled.
 */
using System;
using System.Windows.Forms;

namespace LANLALOR.CodeAPI.DBControls
{
    public class DBDateTimePicker : DateTimePicker, IDBControl
    {

        #region Fields

        private string _errorOnEmpty = "";
        private bool _isRequired = false;
        private string _errorOnValidating = "";

        #endregion

        #region Constructors

        public DBDateTimePicker() : base()
        {
            this.Width = 100;
            // Checked carries meaning only while the check box is shown. Without it the picker
            // could never show an empty value.
            this.ShowCheckBox = true;
            this.Checked = false;
            this.CustomFormat = "dd.MM.yyyy";
            this.Format = DateTimePickerFormat.Custom;
        }

        #endregion

        #region IDBControl Members

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public bool IsValid
        {
            // For example, a required picker that is unchecked is invalid, while an optional one
            // is valid in either state.
            get { if (IsRequired) return Checked; else return true; }
        }

        public bool IsEmpty
        {
            get { return !Checked; }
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

        /// <summary>
        /// The interface event forwards to the ValueChanged event inherited from DateTimePicker, so
        /// this class declares no event of its own.
        /// </summary>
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
