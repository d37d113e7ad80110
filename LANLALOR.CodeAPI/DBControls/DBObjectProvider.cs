/*
 * Binds Windows Forms controls to named fields of an IDBObject and moves values both ways between
 * them. The Field extender property stores each control-to-field pair in one Hashtable, and every
 * bulk operation walks that table: validation, locking, unlocking, loading into controls and
 * reading back from them. Lock, unlock, load and read-back each raise a Before event whose Handled
 * flag cancels the whole run, then a per-control event (sent with the control as sender) whose
 * Handled flag skips only that control, then an After event. Assigning a different DBObject at run
 * time pushes its values into the controls when AutoBindToControl is on, then raises
 * DataSourceChanged.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using LANLALOR.CodeAPI.DBControls.Providers;

#endregion

namespace LANLALOR.CodeAPI.DBControls
{
    /// <summary>
    /// CanExtend offers the Field property in the designer only for controls that implement
    /// IDBControl, but SetField itself accepts any Control, and the load and read-back paths also
    /// handle plain TextBox, DateTimePicker, ComboBox and NumericUpDown.
    /// </summary>
    [ProvideProperty("Field", typeof (Control))]
    public class DBObjectProvider : Component, IExtenderProvider
    {
        #region Delegate & Events

        #region PropertiesChanged

        public delegate void DataSourceChangedHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by the DBObject setter whenever the stored reference changes, including when it
        /// is set to null.
        /// </summary>
        public event DataSourceChangedHandler DataSourceChanged;

        #endregion

        #region ValidControls

        /// <summary>
        /// Plain EventHandler, so unlike the other Before events it cannot cancel validation.
        /// </summary>
        public event EventHandler BeforeControlValidating;
        /// <summary>
        /// Raised once per bound IDBControl with the control as sender; if a handler sets Handled,
        /// its IsValid and Error replace the control's own check.
        /// </summary>
        public event HandledValidatingEventHandler ControlValidating;
        /// <summary>
        /// Receives the combined result of the run that raised it.
        /// </summary>
        public event AfterValidateEventHandler AfterControlValidating;

        #endregion

        #region SetValues

        /// <summary>
        /// Setting Handled skips the built-in assignment for that one control; the loop goes on
        /// with the next.
        /// </summary>
        public event HandledEventHandler SettingValueToControl;
        /// <summary>
        /// Setting Handled cancels the whole load before the DBObject null check, so no exception
        /// is thrown and AfterSettingValueToControl is not raised.
        /// </summary>
        public event HandledEventHandler BeforeSettingValueToControl;
        public event EventHandler AfterSettingValueToControl;

        #endregion

        #region GetValues

        public event HandledEventHandler GettingValueFromControl;
        /// <summary>
        /// Same cancel rule as the load path: Handled returns before the DBObject null check and
        /// before any field is written.
        /// </summary>
        public event HandledEventHandler BeforeGettingValueFromControl;
        public event EventHandler AfterGettingValueFromControl;

        #endregion

        #region Locking controls

        /// <summary>
        /// Handled on the Before event ends the run with no After event; Handled on LockingControl
        /// only leaves that control's EnableEdit unchanged.
        /// </summary>
        public event HandledEventHandler BeforeLockControl;
        public event HandledEventHandler LockingControl;
        public event EventHandler AfterLockControl;

        #endregion

        #region Unlocking controls

        /// <summary>
        /// Same rules as the locking events, for the unlock run.
        /// </summary>
        public event HandledEventHandler BeforeUnlockControl;
        public event HandledEventHandler UnlockingControl;
        public event EventHandler AfterUnlockControl;

        #endregion

        #endregion

        /// <summary>
        /// Both the container and the error provider are managed objects, so they are disposed only
        /// on the disposing path and not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing) _errorProvider.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }

        #region Private fields

        private IContainer components = null;
        private bool _autoBindToControl = true;

        /// <summary>
        /// One error provider is shared by every bound control; ValidateControls sets or clears its
        /// icon per control.
        /// </summary>
        private readonly ErrorProvider _errorProvider = new ErrorProvider();
        private IDBObject _dbObject = null;
        /// <summary>
        /// Keys are the bound controls and values the field names given to SetField; every
        /// operation visits them in the Hashtable's enumeration order, not in the order they were
        /// bound.
        /// </summary>
        private readonly Hashtable _proporties = new Hashtable();

        #endregion

        #region Constructors

        /// <summary>
        /// Error icons are set to stay steady instead of blinking.
        /// </summary>
        public DBObjectProvider()
        {
            _errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the designer's container lets the form dispose it with its other
        /// components.
        /// </summary>
        public DBObjectProvider(IContainer container)
        {
            _errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            container.Add(this);
            InitializeComponent();
        }

        #endregion

        #region Integration with inherited IExtenderProvider

        /// <summary>
        /// Returns the live table, not a copy, so changes made through it affect every later
        /// operation.
        /// </summary>
        public Hashtable ExtendedControls
        {
            get { return _proporties; }
        }

        bool IExtenderProvider.CanExtend(object extendee)
        {
            return extendee is IDBControl;
        }

        /// <summary>
        /// An unbound control yields an empty string, which the designer shows as an unset Field.
        /// </summary>
        public string GetField(Control control)
        {
            if (_proporties.Contains(control))
                return _proporties[control].ToString();
            return "";
        }

        /// <summary>
        /// A null or empty field name removes the binding, and any other value adds or replaces it.
        /// </summary>
        public void SetField(Control control, string field)
        {
            if (!String.IsNullOrEmpty(field))
                _proporties[control] = field;
            else
            {
                if (_proporties.Contains(control))
                    _proporties.Remove(control);
            }
        }

        /// <summary>
        /// Get collection of binded controls with DBObject
        /// </summary>
        /// <returns></returns>
        /// <remarks>!!!Key - all valid controls implement IDBControl</remarks>
        public IDictionaryEnumerator GetBindedControlsEnumerator()
        {
            return _proporties.GetEnumerator();
        }

        #endregion

        #region Integration with DBObjectControlState (DateBase Object)

        /// <summary>
        /// Checks every bound IDBControl without stopping at the first failure, so each invalid
        /// control gets its own icon, and returns false if any failed. Example: with three
        /// controls, the second invalid and showErrorIcon true, the second gets an icon, the other
        /// two are cleared, and the result is false.
        /// </summary>
        public bool ValidateControls(bool showErrorIcon)
        {
            if (BeforeControlValidating != null)
                BeforeControlValidating(this, new EventArgs());

            bool isValid = true;
            IDictionaryEnumerator enm = _proporties.GetEnumerator();
            while (enm.MoveNext())
            {
                // Bound controls that do not implement IDBControl are not validated and do not
                // affect the result.
                if (enm.Key is IDBControl)
                {
                    IDBControl dbControl = (IDBControl) enm.Key;

                    HandledValidatingEventArgs e = new HandledValidatingEventArgs();
                    if (ControlValidating != null)
                    {
                        ControlValidating(enm.Key, e);
                        // A handled result bypasses the control's IsValid and sets the icon even
                        // when showErrorIcon is false.
                        if (e.Handled == true)
                        {
                            if (!e.IsValid)
                            {
                                _errorProvider.SetError((Control) enm.Key, e.Error);
                                isValid = false;
                            }
                            continue;
                        }
                    }

                    if (!dbControl.IsValid)
                    {
                        isValid = false;
                        // With showErrorIcon false the control still counts as invalid, but any
                        // earlier icon on it is cleared.
                        if (showErrorIcon)
                        {
                            // An empty control gets the empty-field message and any other invalid
                            // value gets the validation message; each falls back to built-in text
                            // when the control's own message is null or empty.
                            if (dbControl.IsEmpty)
                                _errorProvider.SetError((Control) enm.Key,
                                                        String.IsNullOrEmpty(dbControl.ErrorOnEmpty)
                                                            ? "Поле является обязательным для заполнения."
                                                            : dbControl.ErrorOnEmpty);
                            else
                                _errorProvider.SetError((Control) enm.Key,
                                                        String.IsNullOrEmpty(dbControl.ErrorOnValidating)
                                                            ? "Поле заполнено не верно."
                                                            : dbControl.ErrorOnValidating);
                        }
                        else _errorProvider.SetError((Control) enm.Key, "");
                    }
                    else
                        _errorProvider.SetError((Control) enm.Key, "");
                }
            }

            if (AfterControlValidating != null)
                AfterControlValidating(this, new AfterValidateEventArgs(isValid));

            return isValid;
        }

        /// <summary>
        /// Turns editing off on each bound IDBControl through EnableEdit; other bound controls are
        /// left as they are.
        /// </summary>
        public void LockControls()
        {
            HandledEventArgs e;
            if (BeforeLockControl != null)
            {
                e = new HandledEventArgs();
                BeforeLockControl(this, e);
                if (e.Handled)
                {
                    return;
                }
            }

            IDictionaryEnumerator enm = _proporties.GetEnumerator();
            while (enm.MoveNext())
            {
                if (enm.Key is IDBControl)
                {
                    if (LockingControl != null)
                    {
                        e = new HandledEventArgs();
                        LockingControl(enm.Key, e);
                        if (e.Handled)
                        {
                            continue;
                        }
                    }

                    IDBControl dbControl = (IDBControl) enm.Key;
                    dbControl.EnableEdit = false;
                }
            }

            if (AfterLockControl != null)
                AfterLockControl(this, new EventArgs());
        }

        /// <summary>
        /// Mirror of LockControls that sets EnableEdit back to true.
        /// </summary>
        public void UnlockControls()
        {
            HandledEventArgs e;
            if (BeforeUnlockControl != null)
            {
                e = new HandledEventArgs();
                BeforeUnlockControl(this, e);
                if (e.Handled)
                {
                    return;
                }
            }

            IDictionaryEnumerator enm = _proporties.GetEnumerator();
            while (enm.MoveNext())
            {
                if (enm.Key is IDBControl)
                {
                    if (UnlockingControl != null)
                    {
                        e = new HandledEventArgs();
                        UnlockingControl(enm.Key, e);
                        if (e.Handled)
                        {
                            continue;
                        }
                    }

                    IDBControl dbControl = (IDBControl) enm.Key;
                    dbControl.EnableEdit = true;
                }
            }

            if (AfterUnlockControl != null)
                AfterUnlockControl(this, new EventArgs());
        }

        /// <summary>
        /// Copies each bound field from DBObject into its control, choosing the conversion by the
        /// control's type. For the standard controls, DBNull becomes an empty text, an unchecked
        /// date picker, no combo selection or zero. An unsupported control throws
        /// InvalidOperationException, which leaves the remaining controls unchanged and skips the
        /// After event.
        /// </summary>
        public void SetValuesToControls()
        {
            HandledEventArgs e;
            if (BeforeSettingValueToControl != null)
            {
                e = new HandledEventArgs();
                BeforeSettingValueToControl(this, e);
                if (e.Handled)
                    return;
            }

            IDictionaryEnumerator enm = _proporties.GetEnumerator();
            // The check comes after the Before event, so a handler that sets Handled avoids the
            // exception.
            if (DBObject == null)
            {
                throw new NullReferenceException("DBObjectProvider: Свойство DBObject не установлено.");
            }

            while (enm.MoveNext())
            {
                try
                {
                    e = new HandledEventArgs();
                    if (SettingValueToControl != null)
                        SettingValueToControl(enm.Key, e);
                    if (e.Handled)
                    {
                        continue;
                    }
                    // IDBValueControl is tested first, so a control that implements it takes this
                    // branch even if it also derives from one of the standard controls below.
                    if (enm.Key is IDBValueControl)
                    {
                        ((IDBValueControl) enm.Key).Value = DBObject[enm.Value.ToString()];
                    }
                    else if (enm.Key is TextBox)
                    {
                        if (Convert.IsDBNull(DBObject[enm.Value.ToString()]))
                            ((TextBox) enm.Key).Text = "";
                        else
                            ((TextBox) enm.Key).Text = DBObject[enm.Value.ToString()].ToString();
                    }
                    else if (enm.Key is DateTimePicker)
                    {
                        // Checked carries the null state; a non-DBNull value must be a DateTime,
                        // or the cast throws InvalidCastException.
                        if (Convert.IsDBNull(DBObject[enm.Value.ToString()]))
                        {
                            ((DateTimePicker) enm.Key).Checked = false;
                        }
                        else
                        {
                            ((DateTimePicker) enm.Key).Checked = true;
                            ((DateTimePicker) enm.Key).Value = (DateTime) DBObject[enm.Value.ToString()];
                        }
                    }
                    else if (enm.Key is ComboBox)
                    {
                        if (Convert.IsDBNull(DBObject[enm.Value.ToString()]))
                        {
                            // Under Mono the first -1 moves the bound list's position, which
                            // selects the first item again; the second one clears the selection.
                            ((ComboBox) enm.Key).SelectedIndex = -1;
                            ((ComboBox) enm.Key).SelectedIndex = -1;
                        }
                        else
                            ((ComboBox) enm.Key).SelectedValue = DBObject[enm.Value.ToString()];
                    }
                    else if (enm.Key is NumericUpDown)
                    {
                        // Assigning a Value outside the control's Minimum and Maximum throws
                        // ArgumentOutOfRangeException, and that includes the 0 used for DBNull
                        // when 0 is out of range.
                        if (Convert.IsDBNull(DBObject[enm.Value.ToString()]))
                            ((NumericUpDown) enm.Key).Value = 0;
                        else
                            ((NumericUpDown) enm.Key).Value =
                                Convert.ToDecimal(DBObject[enm.Value.ToString()]);
                    }
                    else
                    {
                        throw new InvalidOperationException("DBObjectProvider: Данный контрол не поддерживается." +
                                                            enm.Key +
                                                            " Binded field :" + enm.Value);
                    }
                }
                catch (Exception)
                {
                    // In debug builds any failure breaks into the debugger; the bare throw then
                    // rethrows with the original stack trace.
                    Debug.Assert(false);
                    throw;
                }
            }

            if (AfterSettingValueToControl != null)
            {
                AfterSettingValueToControl(this, new EventArgs());
            }
        }

        /// <summary>
        /// The reverse of SetValuesToControls: writes each control's value back to its field in
        /// DBObject. A TextBox always writes its Text, so an empty box stores an empty string, not
        /// DBNull. An unchecked date picker, or a combo with no SelectedValue, stores DBNull.
        /// </summary>
        public void GetValuesFromControls()
        {
            HandledEventArgs e;
            if (BeforeGettingValueFromControl != null)
            {
                e = new HandledEventArgs();
                BeforeGettingValueFromControl(this, e);
                if (e.Handled)
                    return;
            }

            IDictionaryEnumerator enm = _proporties.GetEnumerator();
            if (DBObject == null)
            {
                throw new NullReferenceException("DBObjectProvider: Свойство DBObject не установлено.");
            }

            while (enm.MoveNext())
            {
                e = new HandledEventArgs();
                if (GettingValueFromControl != null)
                    GettingValueFromControl(enm.Key, e);
                if (e.Handled)
                {
                    continue;
                }

                if (enm.Key is IDBValueControl)
                {
                    DBObject[enm.Value.ToString()] = ((IDBValueControl) enm.Key).Value;
                }
                else if (enm.Key is TextBox)
                {
                    DBObject[enm.Value.ToString()] = ((TextBox) enm.Key).Text;
                }
                else if (enm.Key is DateTimePicker)
                {
                    if (((DateTimePicker) enm.Key).Checked)
                        DBObject[enm.Value.ToString()] = ((DateTimePicker) enm.Key).Value;
                    else
                        DBObject[enm.Value.ToString()] = Convert.DBNull;
                }
                else if (enm.Key is ComboBox)
                {
                    DBObject[enm.Value.ToString()] = ((ComboBox) enm.Key).SelectedValue ?? Convert.DBNull;
                }
                else if (enm.Key is NumericUpDown)
                {
                    // The NumericUpDown decimal is converted to the column's own type. Convert
                    // rounds to the nearest integer with ties to even, so 12.7 stores 13 and 12.5
                    // stores 12 in an Int32 column; a value beyond the target range throws
                    // OverflowException. Any other column type throws InvalidCastException.
                    if (DBObject.Columns[enm.Value.ToString()].DataType == typeof (Single))
                        DBObject[enm.Value.ToString()] = Convert.ToSingle(((NumericUpDown) enm.Key).Value);
                    else if (DBObject.Columns[enm.Value.ToString()].DataType == typeof (Decimal))
                        DBObject[enm.Value.ToString()] = ((NumericUpDown) enm.Key).Value;
                    else if (DBObject.Columns[enm.Value.ToString()].DataType == typeof (Int32))
                        DBObject[enm.Value.ToString()] = Convert.ToInt32(((NumericUpDown) enm.Key).Value);
                    else if (DBObject.Columns[enm.Value.ToString()].DataType == typeof (Int64))
                        DBObject[enm.Value.ToString()] = Convert.ToInt64(((NumericUpDown) enm.Key).Value);
                    else if (DBObject.Columns[enm.Value.ToString()].DataType == typeof (Double))
                        DBObject[enm.Value.ToString()] = Convert.ToDouble(((NumericUpDown) enm.Key).Value);
                    else
                        throw new InvalidCastException("DBObjectProvider: Тип " +
                                                       DBObject.Columns[enm.Value.ToString()].DataType +
                                                       " не поддерживается");
                }
                else
                {
                    // Fields already written for controls visited earlier in the loop stay changed
                    // in DBObject.
                    throw new InvalidOperationException("DBObjectProvider: Данный контрол не поддерживается.");
                }
            }

            if (AfterGettingValueFromControl != null)
            {
                AfterGettingValueFromControl(this, new EventArgs());
            }
        }

        #endregion

        #region Automatic flush data to controls

        /// <summary>
        /// Read only by the DBObject setter; with it off, values reach the controls only through
        /// SetValuesToControls or Referesh.
        /// </summary>
        public bool AutoBindToControl
        {
            get { return _autoBindToControl; }
            set { _autoBindToControl = value; }
        }

        public IDBObject DBObject
        {
            get { return _dbObject; }
            set
            {
                // Assigning the same instance again does nothing, with no reload and no
                // DataSourceChanged; call Referesh to reload from it.
                if (!ReferenceEquals(_dbObject, value))
                {
                    _dbObject = value;

                    // Values are pushed only for a non-null object at run time, so the designer
                    // never loads them, and setting null leaves the controls showing the old
                    // values.
                    if (_dbObject != null)
                        if (!DesignMode)
                            if (_autoBindToControl)
                            {
                                SetValuesToControls();
                            }

                    if (DataSourceChanged != null)
                        DataSourceChanged(this, new EventArgs());
                }
            }
        }

        #endregion

        /// <summary>
        /// Перегружает значение всех контролов
        /// </summary>
        public void Referesh()
        {
            // Reloads from the current DBObject and throws NullReferenceException when none is
            // set.
            SetValuesToControls();
        }

    }
}
