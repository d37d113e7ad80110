/*
 * Shows a status banner at the top of any WinForms control, with a level picture on the left and a
 * bold caption over a message. Callers use the static ShowInfo overloads, which find or create the
 * banner among the target control's children and then set its level, texts and docking.
 * DisposeInfoPanel takes the banners away again. The InfoLevel property maps a level to a picture
 * and a caption colour, so setting a new level on a banner that is already shown updates both.
 */
using System;
using System.Windows.Forms;

namespace PluginSdk.Informations
{
    /// <summary>
    /// Banner with an icon, caption and message, docked at the top of a host control.
    /// </summary>
    public class InfoPanel : UserControl
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblInfoHeader;
        private System.Windows.Forms.Label lblInfoDetail;
        private System.Windows.Forms.PictureBox pctInfo;
        private System.Windows.Forms.ImageList imlDisplayedImages;

        /// <summary>
        /// Only the component container is disposed here, and it holds the image list; the child
        /// controls are disposed by the base UserControl.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Controls are added panel1 first and pctInfo last, so pctInfo is docked first into the
		/// left 65 pixels and panel1 fills the remaining width.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblInfoHeader = new System.Windows.Forms.Label();
            this.lblInfoDetail = new System.Windows.Forms.Label();
            this.pctInfo = new System.Windows.Forms.PictureBox();
            this.imlDisplayedImages = new System.Windows.Forms.ImageList(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.lblInfoHeader);
            this.panel1.Controls.Add(this.lblInfoDetail);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(65, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(807, 60);
            this.panel1.TabIndex = 7;
            // 
            // lblInfoHeader
            // 
            this.lblInfoHeader.AutoSize = true;
            this.lblInfoHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInfoHeader.Location = new System.Drawing.Point(3, 4);
            this.lblInfoHeader.Name = "lblInfoHeader";
            this.lblInfoHeader.Size = new System.Drawing.Size(113, 24);
            this.lblInfoHeader.TabIndex = 2;
            this.lblInfoHeader.Text = "InfoHeader";
            // 
            // lblInfoDetail
            // 
            this.lblInfoDetail.AutoSize = true;
            this.lblInfoDetail.Location = new System.Drawing.Point(6, 33);
            this.lblInfoDetail.Name = "lblInfoDetail";
            this.lblInfoDetail.Size = new System.Drawing.Size(52, 13);
            this.lblInfoDetail.TabIndex = 3;
            this.lblInfoDetail.Text = "InfoDetail";
            // 
            // pctInfo
            // 
            this.pctInfo.BackColor = System.Drawing.SystemColors.Control;
            this.pctInfo.Dock = System.Windows.Forms.DockStyle.Left;
            this.pctInfo.Location = new System.Drawing.Point(0, 0);
            this.pctInfo.Name = "pctInfo";
            this.pctInfo.Size = new System.Drawing.Size(65, 60);
            this.pctInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pctInfo.TabIndex = 5;
            this.pctInfo.TabStop = false;
            // 
            // imlDisplayedImages
            // 
            this.imlDisplayedImages.Images.AddStrip((System.Drawing.Image)(resources.GetObject("imlDisplayedImages.ImageStrip")));
            this.imlDisplayedImages.TransparentColor = System.Drawing.Color.Transparent;
            this.imlDisplayedImages.Images.SetKeyName(0, "info");
            this.imlDisplayedImages.Images.SetKeyName(1, "Alert");
            this.imlDisplayedImages.Images.SetKeyName(2, "error");
            // 
            // InfoPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GrayText;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pctInfo);
            this.Name = "InfoPanel";
            this.Size = new System.Drawing.Size(872, 60);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctInfo)).EndInit();
            this.ResumeLayout(false);

		}
        /// <summary>
        /// This is only the initial value and the setter does not run here, so a new panel has no
        /// picture until InfoLevel is assigned, as ShowInfo does.
        /// </summary>
        private InfoLevel _infoLevel = InfoLevel.Info;
        public InfoPanel()
        {
            //
            // Required designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Reuses an undisposed InfoPanel already in the control, the last one found, or creates
        /// one when there is none.
        /// </summary>
        public static void ShowInfo(Control control, string message, string caption, InfoLevel infoLevel)
        {
            if (control == null) throw new ArgumentNullException("control", "InfoPanel: ShowInfo method. allocated control can't be null");

            InfoPanel infoPanel = null;
            
            for (int i = 0; i < control.Controls.Count; i++)
            {
                if (control.Controls[i] is InfoPanel && !control.Controls[i].IsDisposed)
                    infoPanel = (InfoPanel) control.Controls[i];
            }
            if (infoPanel == null) infoPanel = new InfoPanel();

            // A reused panel may have been hidden, so it is made visible again on each call.
            infoPanel.Visible = true;
            // The level sets the picture and caption colour, while the caption text passed in
            // replaces whatever text was there before.
            infoPanel.InfoLevel = infoLevel;
            infoPanel.lblInfoDetail.Text = message;
            infoPanel.lblInfoHeader.Text = caption;
            // Setting Parent adds the panel to the control if it is not already there.
            infoPanel.Parent = control;
            infoPanel.Dock = DockStyle.Top;
            // Sending it to the back gives it priority in docking, so it sits above other
            // top-docked controls.
            infoPanel.SendToBack();
        }
        
        /// <summary>
        /// Disposing removes a panel from Controls, so an adjacent InfoPanel may be skipped in this
        /// pass.
        /// </summary>
        public static void DisposeInfoPanel(Control control)
        {
            // A null or disposed control is ignored, so the call does nothing instead of throwing.
            if (control != null && !control.IsDisposed)
            {
                // Example: with banners at indexes 0 and 1, disposing index 0 moves the second to
                // index 0 while i becomes 1, so it stays until a second call removes it.
                for (int i = 0; i < control.Controls.Count; i++)
                {
                    if (control.Controls[i] is InfoPanel && !control.Controls[i].IsDisposed)
                        control.Controls[i].Dispose();
                }
            }
        }
        
        /// <summary>
        /// Picks the caption from the level; any other level throws.
        /// </summary>
        public static void ShowInfo(Control control, string message, InfoLevel infoLevel)
        {
            // An invalid level throws here before any null check, while a valid level with a null
            // control throws ArgumentNullException in the four-argument overload.
            switch (infoLevel)
            {
                case InfoLevel.Info:
                    ShowInfo(control, message, "Информация", infoLevel);
                    break;
                case InfoLevel.Warning:
                    ShowInfo(control, message, "Предупреждение", infoLevel);
                    break;
                case InfoLevel.Error:
                    ShowInfo(control, message, "Ошибка", infoLevel);
                    break;
                default:
                    // The throw happens before the four-argument overload runs, so an unknown
                    // level leaves the control unchanged.
                    throw new ArgumentException("InfoPanel: Недопустимое значение InfoLevel", "infoLevel");
                    
            }
        }
        
        public InfoLevel InfoLevel
        {
            get { return _infoLevel; }
            // A level outside these three is still stored, but the picture and colour from the
            // previous level stay.
            set
            {
                _infoLevel = value;
                // Image keys are looked up case-insensitively, so "Info" and "Error" find "info"
                // and "error".
                switch (_infoLevel)
                {
                    case InfoLevel.Info:
                        pctInfo.Image = imlDisplayedImages.Images["Info"];
                        lblInfoHeader.ForeColor = System.Drawing.Color.Blue;
                        break;
                    case InfoLevel.Warning:
                        pctInfo.Image = imlDisplayedImages.Images["Alert"];
                        lblInfoHeader.ForeColor = System.Drawing.Color.Orange;
                        break;
                    case InfoLevel.Error:
                        pctInfo.Image = imlDisplayedImages.Images["Error"];
                        lblInfoHeader.ForeColor = System.Drawing.Color.Red;
                        break;
                }
            }
        }
    }
    
}
