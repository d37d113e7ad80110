/*
 * A check box that exposes its checked state as a database value and re-raises CheckedChanged as
 * ValueChanged. It always reports itself valid and non-empty, so IsRequired and the error texts
 * play no part in its own checks.
 */
using System;
using System.Windows.Forms;

namespace LANLALOR.CodeAPI.DBControls
{
    public class DBCheckBox : CheckBox, IDBValueControl
    {
        public event EventHandler ValueChanged;

        public DBCheckBox()
            : base()
        {
            // Hooking CheckedChanged here means any change of Checked raises ValueChanged, whether
            // it comes from a click or from the Value setter.
            this.CheckedChanged += new EventHandler(DBCheckBox_CheckedChanged);
        }

        private bool _isRequired = false;
        private string _errorOnValidating = "";
        private string _errorOnEmpty = "";

        void DBCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if(ValueChanged!=null) ValueChanged(this, new EventArgs());
        }
        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public bool IsValid
        {
            get { return true; }
        }

        public bool IsEmpty
        {
            get { return false; }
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

        public object Value
        {
            get
            {
                return this.Checked;
            }
            set
            {
                // Null and DBNull both clear the box. Any other value must be a boxed bool, or the
                // cast throws InvalidCastException.
                if (value != null && !Convert.IsDBNull(value))
                {
                    this.Checked = (bool)value;
                }
                else this.Checked = false;
            }
        }

        public bool EnableEdit
        {
            // With AutoCheck false, clicks no longer toggle the box, but the box stays enabled and
            // readable and Value can still set it from code.
            get { return this.AutoCheck; }
            set { this.AutoCheck = value; }
        }
    }
}
