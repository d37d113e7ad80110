/*
 * A user control that holds a reference tree with select-all, deselect-all, OK and Cancel buttons.
 * OK only raises OkClicked for the host to handle, while Cancel hides the parent container.
 */
using System;
using System.Windows.Forms;
using LANLALOR.CodeAPI.References;

namespace LANLALOR.CodeAPI.DBReferences.UIControls
{
	public partial class ucReferenceControl : UserControl
	{
		public ucReferenceControl()
		{
			InitializeComponent();
		}
		private void btnSelectAll_Click(object sender, EventArgs e)
		{
			// Only root nodes are passed to SetChecked; this loop visits no child nodes itself.
			for (int i = 0; i < trvReference.Nodes.Count; i++)
			{
				trvReference.SetChecked(trvReference.Nodes[i], SIL.FieldWorks.Common.Controls.TriStateTreeView.CheckState.Checked);
			}
		}

		private void btnDeselectAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < trvReference.Nodes.Count; i++)
			{
				trvReference.SetChecked(trvReference.Nodes[i], SIL.FieldWorks.Common.Controls.TriStateTreeView.CheckState.Unchecked);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Hides the parent container, not this control, so the control must sit inside one.
			Parent.Visible = false;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (OkClicked != null)
			{
				OkClicked(this, new EventArgs());
			}
		}

		public event EventHandler OkClicked;

   }
}
