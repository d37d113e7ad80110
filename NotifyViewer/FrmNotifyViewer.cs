/*
 * Windows Forms window that shows a notify file in a FastReport preview. The path constructor
 * strips the signature into a temp file, loads the report from that copy, and switches off
 * expression evaluation on every text object before showing it. Load errors go to an error dialog,
 * and the empty window stays open.
 */
using System;
using System.ComponentModel;
using FastReport.Preview;
using System.Windows.Forms;
using System.IO;
using PluginSdk.Diagnostics;
using CryptoTools;
using FastReport;

namespace NotifyViewer
{
	public class FrmNotifyViewer : System.Windows.Forms.Form
	{
		private FastReport.Preview.PreviewControl previewControl1;
		private FastReport.Report report1;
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
			this.previewControl1 = new FastReport.Preview.PreviewControl();
			this.report1 = new FastReport.Report();
			this.SuspendLayout();
			// 
			// previewControl1
			// 
			this.previewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.previewControl1.Font = new System.Drawing.Font("Tahoma", 8F);
			this.previewControl1.Location = new System.Drawing.Point(0, 0);
			this.previewControl1.Name = "previewControl1";
			this.previewControl1.Size = new System.Drawing.Size(892, 665);
			this.previewControl1.TabIndex = 0;
			// 
			// report1
			// 
			this.report1.ReportResourceString = "\uFEFF<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Report ReportInfo.Created=\"07/2" +
				"8/2009 09:51:26\" ReportInfo.Modified=\"07/28/2009 09:51:50\" ReportInfo.Creator" +
				"Version=\"1.0.188.0\">\r\n  <Dictionary/>\r\n</Report>\r\n";
			// 
			// FrmNotifyViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(892, 665);
			this.Controls.Add(this.previewControl1);
			this.Name = "FrmNotifyViewer";
			this.ShowIcon = false;
			this.Text = "Просмотр уведомления";
			this.ResumeLayout(false);

		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion
		
		public FrmNotifyViewer()
		{
			InitializeComponent();
			// Binds the report to this form's preview control so that Show renders inside the
			// window.
			report1.Preview = previewControl1;
		}

		public FrmNotifyViewer(string fileToOpen):this()
		{
			try
			{
				// Program passes an empty string when no existing file was given, and the window
				// then opens empty.
				if (fileToOpen != string.Empty)
					LoadNotify(fileToOpen);
			}
			catch (Exception ex)
			{
				frmExceptionInfo.Show(this, ex, "Не удалось загрузить уведомление");
			}
		}

		void LoadNotify(string path)
		{
			string tempFilePath = Path.GetTempFileName();
			// The signature is stripped into a temp file; the report is loaded from that copy,
			// never from the signed original, and the copy is deleted afterwards.
			try
			{
				CryptoLib.UnsignFile(path, tempFilePath);
				LoadFromFile(tempFilePath);
			}
			finally
			{
				File.Delete(tempFilePath);
			}
		}

		void disableTextExpressions(ObjectCollection robjects)
		{
			foreach (FastReport.Base item in robjects)
			{
				// Children are visited before the item's own type check, so text objects nested at
				// any depth under pages and bands are reached.
				disableTextExpressions(item.ChildObjects);

				TextObject text = item as TextObject;
				if (text == null)
				{
					continue;
				}

				text.AllowExpressions = false;
				
			}
		}

		void LoadFromFile(string path)
		{
			report1.Load(path);
			// Runs after Load and before Show, so the loaded texts are rendered without evaluating
			// expressions.
			disableTextExpressions(report1.ChildObjects);
			report1.Show();			
		}
	}
}
