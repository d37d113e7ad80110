namespace UpdateManager {
    partial class FrmUpdater {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lbxAction = new System.Windows.Forms.ListBox();
            this.chbStep2 = new System.Windows.Forms.CheckBox();
            this.chbStep3 = new System.Windows.Forms.CheckBox();
            this.chbStep4 = new System.Windows.Forms.CheckBox();
            this.gbxSteps = new System.Windows.Forms.GroupBox();
            this.chbStep1 = new System.Windows.Forms.CheckBox();
            this.chbStep5 = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.loadingCircle1 = new MRG.Controls.UI.LoadingCircle();
            this.gbxSteps.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbxAction
            // 
            this.lbxAction.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxAction.FormattingEnabled = true;
            this.lbxAction.HorizontalScrollbar = true;
            this.lbxAction.Location = new System.Drawing.Point(12, 166);
            this.lbxAction.Name = "lbxAction";
            this.lbxAction.Size = new System.Drawing.Size(428, 199);
            this.lbxAction.TabIndex = 4;
            // 
            // chbStep2
            // 
            this.chbStep2.AutoCheck = false;
            this.chbStep2.AutoSize = true;
            this.chbStep2.Location = new System.Drawing.Point(7, 43);
            this.chbStep2.Name = "chbStep2";
            this.chbStep2.Size = new System.Drawing.Size(171, 17);
            this.chbStep2.TabIndex = 5;
            this.chbStep2.Text = "Шаг 2. Загрузка обновления";
            this.chbStep2.UseVisualStyleBackColor = true;
            // 
            // chbStep3
            // 
            this.chbStep3.AutoCheck = false;
            this.chbStep3.AutoSize = true;
            this.chbStep3.Location = new System.Drawing.Point(7, 67);
            this.chbStep3.Name = "chbStep3";
            this.chbStep3.Size = new System.Drawing.Size(121, 17);
            this.chbStep3.TabIndex = 6;
            this.chbStep3.Text = "Шаг 3. Подготовка";
            this.chbStep3.UseVisualStyleBackColor = true;
            // 
            // chbStep4
            // 
            this.chbStep4.AutoCheck = false;
            this.chbStep4.AutoSize = true;
            this.chbStep4.Location = new System.Drawing.Point(7, 91);
            this.chbStep4.Name = "chbStep4";
            this.chbStep4.Size = new System.Drawing.Size(179, 17);
            this.chbStep4.TabIndex = 7;
            this.chbStep4.Text = "Шаг 4. Установка обновления";
            this.chbStep4.UseVisualStyleBackColor = true;
            // 
            // gbxSteps
            // 
            this.gbxSteps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxSteps.Controls.Add(this.loadingCircle1);
            this.gbxSteps.Controls.Add(this.chbStep1);
            this.gbxSteps.Controls.Add(this.chbStep5);
            this.gbxSteps.Controls.Add(this.chbStep2);
            this.gbxSteps.Controls.Add(this.chbStep4);
            this.gbxSteps.Controls.Add(this.chbStep3);
            this.gbxSteps.Location = new System.Drawing.Point(12, 12);
            this.gbxSteps.Name = "gbxSteps";
            this.gbxSteps.Size = new System.Drawing.Size(428, 135);
            this.gbxSteps.TabIndex = 8;
            this.gbxSteps.TabStop = false;
            this.gbxSteps.Text = "Установка обновления";
            // 
            // chbStep1
            // 
            this.chbStep1.AutoCheck = false;
            this.chbStep1.AutoSize = true;
            this.chbStep1.Location = new System.Drawing.Point(7, 20);
            this.chbStep1.Name = "chbStep1";
            this.chbStep1.Size = new System.Drawing.Size(242, 17);
            this.chbStep1.TabIndex = 9;
            this.chbStep1.Text = "Шаг 1. Подготовка к загрузке обновления";
            this.chbStep1.UseVisualStyleBackColor = true;
            // 
            // chbStep5
            // 
            this.chbStep5.AutoCheck = false;
            this.chbStep5.AutoSize = true;
            this.chbStep5.Location = new System.Drawing.Point(7, 114);
            this.chbStep5.Name = "chbStep5";
            this.chbStep5.Size = new System.Drawing.Size(124, 17);
            this.chbStep5.TabIndex = 8;
            this.chbStep5.Text = "Шаг 5. Завершение";
            this.chbStep5.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(349, 372);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(91, 23);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 150);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Действия:";
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // loadingCircle1
            // 
            this.loadingCircle1.Active = true;
            this.loadingCircle1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.loadingCircle1.Color = System.Drawing.Color.DarkGray;
            this.loadingCircle1.InnerCircleRadius = 8;
            this.loadingCircle1.Location = new System.Drawing.Point(2, 16);
            this.loadingCircle1.Name = "loadingCircle1";
            this.loadingCircle1.NumberSpoke = 24;
            this.loadingCircle1.OuterCircleRadius = 9;
            this.loadingCircle1.RotationSpeed = 100;
            this.loadingCircle1.Size = new System.Drawing.Size(23, 22);
            this.loadingCircle1.SpokeThickness = 4;
            this.loadingCircle1.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.IE7;
            this.loadingCircle1.TabIndex = 2;
            this.loadingCircle1.Text = "loadingCircle1";
            // 
            // FrmUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(452, 405);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gbxSteps);
            this.Controls.Add(this.lbxAction);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MinimumSize = new System.Drawing.Size(385, 335);
            this.Name = "FrmUpdater";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Обновление программы";
            this.Load += new System.EventHandler(this.Main_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmUpdater_FormClosing);
            this.gbxSteps.ResumeLayout(false);
            this.gbxSteps.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private MRG.Controls.UI.LoadingCircle loadingCircle1;
        private System.Windows.Forms.ListBox lbxAction;
        private System.Windows.Forms.CheckBox chbStep2;
        private System.Windows.Forms.CheckBox chbStep3;
        private System.Windows.Forms.CheckBox chbStep4;
        private System.Windows.Forms.GroupBox gbxSteps;
        private System.Windows.Forms.CheckBox chbStep5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chbStep1;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.ComponentModel.IContainer components = null;

    }
}
