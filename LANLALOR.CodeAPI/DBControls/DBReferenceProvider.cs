/*
 * A designer extender that adds a Reference string property to data controls and fills each
 * control from the catalogue of that name in a References source. SetReference records the
 * control-to-name pair in a hashtable and binds the control at once outside design mode. Refresh
 * repeats the binding for every recorded control, and it runs whenever ReferencesSource is
 * replaced. Combo boxes get the catalogue items as their data source, reference text boxes get the
 * text of the item matching their value, and other reference requirers receive the catalogue
 * itself.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using LANLALOR.CodeAPI.References;
using LANLALOR.CodeAPI.DBControls.Providers;

namespace LANLALOR.CodeAPI.DBControls
{
    [ProvideProperty("Reference", typeof(Control))]
    public class DBReferenceProvider : Component, IExtenderProvider
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        public DBReferenceProvider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container lets the form's container dispose this component along
        /// with the form.
        /// </summary>
        public DBReferenceProvider(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        private References.References _referencesSource = new References.References();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public References.References ReferencesSource
        {
            get { return _referencesSource; }
            set
            {
                _referencesSource = value;
                // Replacing the source rebinds every registered control at once.
                Refresh();
            }
        }

        /// <summary>
        /// Maps each extended control to its reference name. The control instance is the key, so a
        /// control has at most one entry.
        /// </summary>
        private System.Collections.Hashtable _proporties =
            new System.Collections.Hashtable();
        bool IExtenderProvider.CanExtend(object extendee)
        {
            // Date pickers are excluded, so they never get a Reference property even though they
            // implement IDBControl.
            return (!(extendee is DBDateTimePicker) && (extendee is IDBControl || extendee is IReferenceRequirer));
        }

        public string GetReference(Control control)
        {
            // A control with no entry reports an empty string, which reads as having no reference.
            if (_proporties.Contains(control)) return _proporties[control].ToString();
            else return "";
        }

        public void SetReference(Control control, string field)
        {
            // A null or empty name unregisters the control instead of storing it.
            if (!string.IsNullOrEmpty(field))
            {
                _proporties[control] = field;
                // Binding is skipped in design mode and when the source has no catalogue of that
                // name. The name is still stored, so a later Refresh can bind the control.
                if (!DesignMode && ReferencesSource.GetReference(field) != null)
                {
                    // Each combo gets its own BindingContext, so combos bound to the same
                    // catalogue keep separate current positions instead of moving together.
                    if (control is DBComboBox)
                    {
                        ((DBComboBox)control).BindingContext = new BindingContext();
                        ((DBComboBox)control).DataSource = ReferencesSource.GetReference(field).Items;
                    }
                    else if (control is DBTextBoxReference)
                    {
                        ((DBTextBoxReference)control).ValueChanged -= DBTextBoxReference_ValueChanged;
                        ((DBTextBoxReference)control).ValueChanged += new EventHandler(DBTextBoxReference_ValueChanged);
                        // Calling the handler directly fills in the text for the value already
                        // held, without waiting for a change.
                        DBTextBoxReference_ValueChanged(control, new EventArgs());
                    }
                    else if (control is IReferenceRequirer)
                    {
                        ((IReferenceRequirer)control).Reference = ReferencesSource.GetReference(field);
                    }
                }
            }
            else if (_proporties.Contains(control))
            {
                // Removing the entry also detaches the handler, so the text box stops being
                // updated from the catalogue.
                _proporties.Remove(control);
                if (control is DBTextBoxReference)
                {
                    ((DBTextBoxReference)control).ValueChanged -= DBTextBoxReference_ValueChanged;
                }
            }
        }

        void DBTextBoxReference_ValueChanged(object sender, EventArgs e)
        {
            DBTextBoxReference s = (DBTextBoxReference)sender;
            // A null or DBNull value leaves the current text as it is; the text is not cleared.
            if (s.Value != null && !Convert.IsDBNull(s.Value))
            {
                // Until the source is loaded, or while the value is not in the catalogue, the text
                // is left alone.
                if (ReferencesSource.IsLoaded && ReferencesSource.GetReference(GetReference(s)).Items[s.Value] != null)
                    s.Text = ReferencesSource.GetReference(GetReference(s)).Items[s.Value].Text;
            }
        }

        /// <summary>
        /// Rebinds every registered control from the current source. The text-box handler is
        /// removed before it is added, so it stays subscribed once however often this runs.
        /// </summary>
        public void Refresh()
        {
            System.Collections.IDictionaryEnumerator de = _proporties.GetEnumerator();
            while (de.MoveNext())
            {
                // Keys come from SetReference's Control parameter, so the cast holds. Unlike
                // SetReference, this loop assigns whatever the lookup returns, so a reference
                // requirer receives null when its catalogue is missing.
                Control control = (Control)de.Key;
                if (control is DBComboBox)
                {
                    ((DBComboBox)control).BindingContext = new BindingContext();
                    // An unloaded source has no catalogue yet, so the combo is left empty.
                    ReferenceItem reference = ReferencesSource.GetReference(de.Value.ToString());
                    ((DBComboBox)control).DataSource = reference != null ? reference.Items : null;
                }
                else if (control is DBTextBoxReference)
                {
                    ((DBTextBoxReference)control).ValueChanged -= DBTextBoxReference_ValueChanged;
                    ((DBTextBoxReference)control).ValueChanged += DBTextBoxReference_ValueChanged;
                    // As in SetReference, the value already held is translated right away.
                    DBTextBoxReference_ValueChanged(control, new EventArgs());
                }
                else if (control is IReferenceRequirer)
                {
                    ((IReferenceRequirer)control).Reference = ReferencesSource.GetReference(de.Value.ToString());
                }
            }
        }
    }
}
