namespace PluginSdk.Diagnostics
{
    partial class frmExceptionInfo
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmExceptionInfo));
            this.tbExceptionDetails = new System.Windows.Forms.TextBox();
            this.split = new System.Windows.Forms.SplitContainer();
            this.tbExceptionMessage = new System.Windows.Forms.TextBox();
            this.lCaption = new System.Windows.Forms.Label();
            this.pImage = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ts = new System.Windows.Forms.ToolStrip();
            this.btnDetails = new System.Windows.Forms.ToolStripButton();
            this.btnClose = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnActions = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSendToDevelopers = new System.Windows.Forms.ToolStripMenuItem();
            this.btnCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.lCopied = new System.Windows.Forms.ToolStripLabel();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
            this.tmHideCopyStatus = new System.Windows.Forms.Timer(this.components);
            this.split.Panel1.SuspendLayout();
            this.split.Panel2.SuspendLayout();
            this.split.SuspendLayout();
            this.pImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.ts.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbExceptionDetails
            // 
            this.tbExceptionDetails.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tbExceptionDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbExceptionDetails.Location = new System.Drawing.Point(0, 0);
            this.tbExceptionDetails.Multiline = true;
            this.tbExceptionDetails.Name = "tbExceptionDetails";
            this.tbExceptionDetails.ReadOnly = true;
            this.tbExceptionDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbExceptionDetails.Size = new System.Drawing.Size(472, 212);
            this.tbExceptionDetails.TabIndex = 0;
            // 
            // split
            // 
            this.split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.split.Location = new System.Drawing.Point(0, 0);
            this.split.Name = "split";
            this.split.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // split.Panel1
            // 
            this.split.Panel1.Controls.Add(this.tbExceptionMessage);
            this.split.Panel1.Controls.Add(this.lCaption);
            this.split.Panel1.Controls.Add(this.pImage);
            this.split.Panel1.Controls.Add(this.ts);
            // 
            // split.Panel2
            // 
            this.split.Panel2.Controls.Add(this.tbExceptionDetails);
            this.split.Size = new System.Drawing.Size(472, 335);
            this.split.SplitterDistance = 119;
            this.split.TabIndex = 2;
            // 
            // tbExceptionMessage
            // 
            this.tbExceptionMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbExceptionMessage.BackColor = System.Drawing.SystemColors.ControlLight;
            this.tbExceptionMessage.Location = new System.Drawing.Point(65, 33);
            this.tbExceptionMessage.Multiline = true;
            this.tbExceptionMessage.Name = "tbExceptionMessage";
            this.tbExceptionMessage.ReadOnly = true;
            this.tbExceptionMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbExceptionMessage.Size = new System.Drawing.Size(395, 58);
            this.tbExceptionMessage.TabIndex = 3;
            // 
            // lCaption
            // 
            this.lCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lCaption.Location = new System.Drawing.Point(62, 12);
            this.lCaption.Name = "lCaption";
            this.lCaption.Size = new System.Drawing.Size(398, 18);
            this.lCaption.TabIndex = 1;
            this.lCaption.Text = "В результате выполняния операции получено сообщение:";
            // 
            // pImage
            // 
            this.pImage.Controls.Add(this.pictureBox1);
            this.pImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.pImage.Location = new System.Drawing.Point(0, 0);
            this.pImage.Name = "pImage";
            this.pImage.Size = new System.Drawing.Size(56, 94);
            this.pImage.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 33);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // ts
            // 
            this.ts.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ts.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDetails,
            this.btnClose,
            this.toolStripSeparator1,
            this.btnActions,
            this.lCopied});
            this.ts.Location = new System.Drawing.Point(0, 94);
            this.ts.Name = "ts";
            this.ts.Size = new System.Drawing.Size(472, 25);
            this.ts.TabIndex = 4;
            // 
            // btnDetails
            // 
            this.btnDetails.Checked = true;
            this.btnDetails.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnDetails.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDetails.Image = ((System.Drawing.Image)(resources.GetObject("btnDetails.Image")));
            this.btnDetails.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(55, 22);
            this.btnDetails.Text = "Детали";
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // btnClose
            // 
            this.btnClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(61, 22);
            this.btnClose.Text = "Закрыть";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnActions
            // 
            this.btnActions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnActions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSaveAs,
            this.btnSendToDevelopers,
            this.btnCopyToClipboard});
            this.btnActions.Image = ((System.Drawing.Image)(resources.GetObject("btnActions.Image")));
            this.btnActions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnActions.Name = "btnActions";
            this.btnActions.Size = new System.Drawing.Size(122, 22);
            this.btnActions.Text = "Отчет об ошибке";
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(307, 22);
            this.btnSaveAs.Text = "Сохранить как...";
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnSendToDevelopers
            // 
            this.btnSendToDevelopers.Enabled = false;
            this.btnSendToDevelopers.Name = "btnSendToDevelopers";
            this.btnSendToDevelopers.Size = new System.Drawing.Size(307, 22);
            this.btnSendToDevelopers.Text = "Отправить на сервер разработчиков";
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new System.Drawing.Size(307, 22);
            this.btnCopyToClipboard.Text = "Скопировать в буфер обмена";
            this.btnCopyToClipboard.Click += new System.EventHandler(this.btnCopyToClipboard_Click);
            // 
            // lCopied
            // 
            this.lCopied.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic);
            this.lCopied.ForeColor = System.Drawing.Color.Green;
            this.lCopied.Name = "lCopied";
            this.lCopied.Size = new System.Drawing.Size(214, 22);
            this.lCopied.Text = "Отчет скопирован в буфер обмена";
            this.lCopied.Visible = false;
            // 
            // sfd
            // 
            this.sfd.Filter = "Текстовые файлы|*.txt|Все файлы|*.*";
            // 
            // tmHideCopyStatus
            // 
            this.tmHideCopyStatus.Interval = 2000;
            this.tmHideCopyStatus.Tick += new System.EventHandler(this.tmHideCopyStatus_Tick);
            // 
            // frmExceptionInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 335);
            this.Controls.Add(this.split);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 150);
            this.Name = "frmExceptionInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Не удалось выполнить операцию";
            this.split.Panel1.ResumeLayout(false);
            this.split.Panel1.PerformLayout();
            this.split.Panel2.ResumeLayout(false);
            this.split.Panel2.PerformLayout();
            this.split.ResumeLayout(false);
            this.pImage.ResumeLayout(false);
            this.pImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ts.ResumeLayout(false);
            this.ts.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox tbExceptionDetails;
        private System.Windows.Forms.SplitContainer split;
        private System.Windows.Forms.Panel pImage;
        private System.Windows.Forms.Label lCaption;
        private System.Windows.Forms.TextBox tbExceptionMessage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStrip ts;
        private System.Windows.Forms.ToolStripButton btnDetails;
        private System.Windows.Forms.ToolStripButton btnClose;
        private System.Windows.Forms.ToolStripDropDownButton btnActions;
        private System.Windows.Forms.ToolStripMenuItem btnSaveAs;
        private System.Windows.Forms.ToolStripMenuItem btnSendToDevelopers;
        private System.Windows.Forms.ToolStripMenuItem btnCopyToClipboard;
        private System.Windows.Forms.SaveFileDialog sfd;
        private System.Windows.Forms.ToolStripLabel lCopied;
        private System.Windows.Forms.Timer tmHideCopyStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
