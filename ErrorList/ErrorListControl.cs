/*
 * Hosts a toolbar and a SourceGrid grid, and hands the grid to an ErrorListManager that fills it
 * with error rows. Three check buttons mirror the manager's state: error and warning visibility
 * are bits of Manager.Filter, and the third button mirrors Manager.DisplayOnSources. Clicking a
 * button writes the change into the manager. When the manager raises DisplayOnSourcesChanged,
 * SetButtonStates reads all three values back, and _manualStateChanging keeps that read-back from
 * being written to the manager again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SourceGrid;

using PluginInterfaces.PluginHost.ErrorList;

namespace ErrorList
{
    public class ErrorListControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ToolStripButton tsShowHideWarnings;
        private SourceGrid.Grid erg;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStrip tsToolbox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsShowHideErrors;
        private System.Windows.Forms.ToolStripButton tsShowHideInCells;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorListControl));
            this.erg = new SourceGrid.Grid();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsToolbox = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsShowHideErrors = new System.Windows.Forms.ToolStripButton();
            this.tsShowHideWarnings = new System.Windows.Forms.ToolStripButton();
            this.tsShowHideInCells = new System.Windows.Forms.ToolStripButton();
            this.tsToolbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // erg
            // 
            this.erg.ClipboardMode = SourceGrid.ClipboardMode.All;
            this.erg.DefaultHeight = 19;
            this.erg.DefaultWidth = 100;
            this.erg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.erg.Location = new System.Drawing.Point(0, 25);
            this.erg.Name = "erg";
            this.erg.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.erg.SelectionMode = SourceGrid.GridSelectionMode.Cell;
            this.erg.Size = new System.Drawing.Size(729, 139);
            this.erg.TabIndex = 14;
            this.erg.TabStop = true;
            this.erg.ToolTipText = "";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tsToolbox
            // 
            this.tsToolbox.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsToolbox.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator3,
            this.tsShowHideErrors,
            this.toolStripSeparator1,
            this.tsShowHideWarnings,
            this.toolStripSeparator2,
            this.tsShowHideInCells});
            this.tsToolbox.Location = new System.Drawing.Point(0, 0);
            this.tsToolbox.Name = "tsToolbox";
            this.tsToolbox.Size = new System.Drawing.Size(729, 25);
            this.tsToolbox.TabIndex = 15;
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // tsShowHideErrors
            // 
            this.tsShowHideErrors.CheckOnClick = true;
            this.tsShowHideErrors.Image = ((System.Drawing.Image)(resources.GetObject("tsShowHideErrors.Image")));
            this.tsShowHideErrors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsShowHideErrors.Name = "tsShowHideErrors";
            this.tsShowHideErrors.Size = new System.Drawing.Size(67, 22);
            this.tsShowHideErrors.Text = "Ошибки";
            this.tsShowHideErrors.CheckedChanged += new System.EventHandler(this.tsShowHideErrors_CheckedChanged);
            // 
            // tsShowHideWarnings
            // 
            this.tsShowHideWarnings.CheckOnClick = true;
            this.tsShowHideWarnings.Image = ((System.Drawing.Image)(resources.GetObject("tsShowHideWarnings.Image")));
            this.tsShowHideWarnings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsShowHideWarnings.Name = "tsShowHideWarnings";
            this.tsShowHideWarnings.Size = new System.Drawing.Size(116, 22);
            this.tsShowHideWarnings.Text = "Предупреждения";
            this.tsShowHideWarnings.CheckedChanged += new System.EventHandler(this.tsShowHideWarnings_CheckedChanged);
            // 
            // tsShowHideInCells
            // 
            this.tsShowHideInCells.CheckOnClick = true;
            this.tsShowHideInCells.Image = ((System.Drawing.Image)(resources.GetObject("tsShowHideInCells.Image")));
            this.tsShowHideInCells.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsShowHideInCells.Name = "tsShowHideInCells";
            this.tsShowHideInCells.Size = new System.Drawing.Size(168, 22);
            this.tsShowHideInCells.Text = "Отображать на источниках";
            this.tsShowHideInCells.CheckedChanged += new System.EventHandler(this.tsShowHideInCells_CheckedChanged);
            // 
            // ErrorListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.erg);
            this.Controls.Add(this.tsToolbox);
            this.Name = "ErrorListControl";
            this.Size = new System.Drawing.Size(729, 164);
            this.tsToolbox.ResumeLayout(false);
            this.tsToolbox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private readonly ErrorListManager _manager;
        /// <summary>
        /// Browsable(false) hides this property from the designer's property grid; the manager is
        /// created in the constructor, not by the designer.
        /// </summary>
        [Browsable(false)]
        public ErrorListManager Manager { get { return _manager; } }

    		private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// True only while SetButtonStates assigns Checked values, so the CheckedChanged handlers
        /// ignore changes that came from the manager rather than from the user.
        /// </summary>
        private bool _manualStateChanging = false;

        public ErrorListControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // This must follow InitializeComponent, because erg is created there; the manager then
            // replaces the designer's grid settings with its own columns and selection mode.
            _manager = new ErrorListManager(erg);

            this.tsShowHideErrors.Image = SystemIcons.Error.ToBitmap();
            this.tsShowHideWarnings.Image = SystemIcons.Warning.ToBitmap();
            this.tsShowHideInCells.Image = SystemIcons.Information.ToBitmap();
            SetButtonStates();
            // Only this event is subscribed, but each time it fires all three buttons are re-read,
            // including the filter bits.
            Manager.DisplayOnSourcesChanged += ManagerStateChanged;
        }

        void ManagerStateChanged(object sender, EventArgs e)
        {
            SetButtonStates();
        }

        void SetButtonStates() 
        {
            this.tsShowHideErrors.Enabled = true;
            this.tsShowHideWarnings.Enabled = true;
            this.tsShowHideInCells.Enabled = true;
            try 
            {
                _manualStateChanging = true;
                // Each button tests a single bit; with Filter set to Error alone, the errors
                // button is checked and the warnings button is not.
                this.tsShowHideErrors.Checked = (Manager.Filter & ErrorLevel.Error) != 0;
                this.tsShowHideWarnings.Checked = (Manager.Filter & ErrorLevel.Warning) != 0;
                this.tsShowHideInCells.Checked = Manager.DisplayOnSources;
            } 
            finally 
            {
                // The finally block clears the flag even if reading the manager throws, so later
                // user clicks are not silently ignored.
                _manualStateChanging = false;
            }
        }

        private void tsShowHideErrors_CheckedChanged(object sender, EventArgs e)
        {
            if (!_manualStateChanging)
            {
                // Only the Error bit is changed and other bits are kept; the assignment goes
                // through the Filter setter, which updates row visibility and raises
                // FilterChanged.
                if (!tsShowHideErrors.Checked) Manager.Filter &= ~ErrorLevel.Error;
                else Manager.Filter |= ErrorLevel.Error;
            }
        }

        private void tsShowHideWarnings_CheckedChanged(object sender, EventArgs e)
        {
            if (!_manualStateChanging)
            {
                if (!tsShowHideWarnings.Checked) Manager.Filter &= ~ErrorLevel.Warning;
                else Manager.Filter |= ErrorLevel.Warning;
            }
        }

        private void tsShowHideInCells_CheckedChanged(object sender, EventArgs e)
        {
            // The setter pushes the value to every registered member and raises
            // DisplayOnSourcesChanged, which re-enters SetButtonStates; the flag is false here, so
            // that re-sync runs normally.
            if (!_manualStateChanging) Manager.DisplayOnSources = tsShowHideInCells.Checked;
        }
    }
}
