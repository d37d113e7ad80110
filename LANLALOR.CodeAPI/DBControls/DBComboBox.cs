/*
 * A combo box that binds items with Value and Text members and implements IDBControl. It turns
 * selection changes into one ValueChanged event, and its validity depends only on whether a value
 * is selected.
 */
using System;
using System.Windows.Forms;

namespace LANLALOR.CodeAPI.DBControls
{
    public class DBComboBox : ComboBox, IDBControl
    {
        public event EventHandler ValueChanged;

        private bool _isRequired = false;
        private string _errorOnValidating = "";
        private string _errorOnEmpty = "";
        
        public DBComboBox()
        {
            // Bound items must expose members named Value and Text; SelectedValue then returns the
            // Value of the chosen item.
            ValueMember = "Value";
            DisplayMember = "Text";
            SelectedValueChanged += new EventHandler(DBComboBox_SelectedValueChanged);
        }

        /// <summary>
        /// Relays the base SelectedValueChanged as the interface's ValueChanged event, with this
        /// combo as the sender.
        /// </summary>
        void DBComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
                ValueChanged(this, new EventArgs());
        }

        #region Члены IDBControl
        
        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        /// <summary>
        /// A required combo is valid only while something is selected; an optional one is always
        /// valid, even when empty.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (_isRequired)
                    return (!(SelectedValue == null));
                else
                    return true;
            }
        }

        public bool IsEmpty
        {
            get { return SelectedValue == null; }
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

        public bool EnableEdit
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
        #endregion
    }
}
