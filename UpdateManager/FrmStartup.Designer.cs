namespace UpdateManager
{
    partial class FrmStartup
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bwUpdateChecker = new System.ComponentModel.BackgroundWorker();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.tmrCloseForm = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.pnlCheckUpdate = new System.Windows.Forms.Panel();
            this.ntfIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.tmrTimer = new System.Windows.Forms.Timer(this.components);
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlCheckUpdate.SuspendLayout();
            this.SuspendLayout();
            // 
            // bwUpdateChecker
            // 
            this.bwUpdateChecker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.CheckUpdate_DoWork);
            this.bwUpdateChecker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.CheckUpdate_RunWorkerCompleted);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(6, 25);
            this.progressBar1.MarqueeAnimationSpeed = 50;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(252, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 1;
            // 
            // tmrCloseForm
            // 
            this.tmrCloseForm.Interval = 800;
            this.tmrCloseForm.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(255, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Идет, проверка наличия обновления программы";
            // 
            // pnlCheckUpdate
            // 
            this.pnlCheckUpdate.Controls.Add(this.btnCancel);
            this.pnlCheckUpdate.Controls.Add(this.label1);
            this.pnlCheckUpdate.Controls.Add(this.progressBar1);
            this.pnlCheckUpdate.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCheckUpdate.Location = new System.Drawing.Point(0, 0);
            this.pnlCheckUpdate.Name = "pnlCheckUpdate";
            this.pnlCheckUpdate.Size = new System.Drawing.Size(268, 77);
            this.pnlCheckUpdate.TabIndex = 3;
            // 
            // ntfIcon
            // 
            this.ntfIcon.Text = "Обновление программы";
            this.ntfIcon.BalloonTipClicked += new System.EventHandler(this.ntfIcon_BalloonTipClicked);
            this.ntfIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ntfIcon_MouseDoubleClick);
            // 
            // tmrTimer
            // 
            this.tmrTimer.Interval = 1000;
            this.tmrTimer.Tick += new System.EventHandler(this.tmrTimer_Tick);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(183, 51);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmStartup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 79);
            this.Controls.Add(this.pnlCheckUpdate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmStartup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Обновление";
            this.Load += new System.EventHandler(this.StartupForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmStartup_FormClosing);
            this.pnlCheckUpdate.ResumeLayout(false);
            this.pnlCheckUpdate.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.BackgroundWorker bwUpdateChecker;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer tmrCloseForm;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlCheckUpdate;
        private System.Windows.Forms.NotifyIcon ntfIcon;
        private System.Windows.Forms.Timer tmrTimer;
        private System.Windows.Forms.Button btnCancel;
    }
}
