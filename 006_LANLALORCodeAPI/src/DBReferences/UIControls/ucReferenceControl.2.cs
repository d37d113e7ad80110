using System;
using System.Windows.Forms;
using LANLALOR.CodeAPI.References;

namespace LANLALOR.CodeAPI.DBReferences.UIControls
{
    public partial class ucReferenceControl : UserControl
    {
        /// <summary>
        /// This is a public delegate field, not an event, so outside code can replace or invoke it.
        /// </summary>
        public EventHandler OkClicked;


        public ucReferenceControl()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Hides the hosting container, which in the popup is the menu's host item or strip. It
            // needs a parent to exist.
            Parent.Visible = false;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (OkClicked != null) OkClicked(this, new EventArgs());
        }
    }
}
