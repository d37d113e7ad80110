/*
 * Wraps a ucReferenceControl in a context menu so a reference tree can pop up under a field. The
 * constructor builds the inner control, hosts it as a menu item and hooks its OK event. Every
 * property and method then forwards to that control's tree, so the menu keeps no catalogue state
 * of its own.
 */
using System;
using System.Windows.Forms;
using LANLALOR.CodeAPI.References;
using System.ComponentModel;

namespace LANLALOR.CodeAPI.DBReferences.UIControls
{
    /// <summary>
    /// Context menu that hosts the reference tree with OK and Cancel buttons. Both buttons close
    /// the popup.
    /// </summary>
    public class ReferencePopupMenu : ContextMenuStrip, LANLALOR.CodeAPI.DBControls.Providers.IReferenceRequirer
    {
        /// <summary>
        /// Created once in the constructor; every member below goes through it.
        /// </summary>
        private readonly ucReferenceControl ucReference = null;

        public ReferencePopupMenu()
        {
            ucReference = new ucReferenceControl();
            // ToolStripControlHost lets an ordinary control sit inside a menu strip.
            Items.Add(new ToolStripControlHost(ucReference, "ucReference"));
            ucReference.OkClicked += new EventHandler(ucReference_OkClicked);
        }

        private void ucReference_OkClicked(object sender, EventArgs e)
        {
            // OK only hides the menu. The caller reads SelectedItem afterwards.
            Visible = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public ReferenceItem Reference
        {
            get { return ucReference.trvReference.Reference; }
            set { ucReference.trvReference.Reference = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public ReferenceItem SelectedItem 
        { 
            get { return ucReference.trvReference.SelectedItem; }
            set { ucReference.trvReference.SelectedItem = value; }
        }

        public ReferenceItem GetReferenceFromTree()
        {
            return ucReference.trvReference.GetReferenceFromTree();
        }

        public ReferenceItemCollection GetSeletedItemsByDepth(int depthLevel)
        {
            return ucReference.trvReference.GetSeletedItemsByDepth(depthLevel);
        }

        public string GetDisplayText()
        {
            return ucReference.trvReference.GetDisplayText();
        }
    }
}
