/*
 * Tests for the notice viewer. Each test signs a one-text-object report file with the test keys
 * into a temp .ntf, can alter the signed file afterwards, and opens it in FrmNotifyViewer. The
 * report is read back through the private report1 field. One more test checks that the .ntf file
 * association in the registry is taken back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CryptoTools;
using FastReport;
using Microsoft.Win32;
using NotifyViewer;
using Xunit;

namespace Tests
{
	public class NotifyViewerTests
	{
		static string Notice(bool spoil)
		{
			string frx = Path.GetTempFileName(), ntf = Path.GetTempFileName();
			File.WriteAllText(frx, "<Report><ReportPage><DataBand><TextObject Name=\"Text1\" Text=\"Срок сдачи [Date]\"/></DataBand></ReportPage></Report>");
			CryptoLib.SignFile(ntf, frx, TestKeys.Valid(), TestKeys.Password);
			var latin = System.Text.Encoding.GetEncoding(28591);
			// Latin-1 maps each byte to one char and back, so only the replaced text changes and
			// the signature no longer matches the content.
			if (spoil) File.WriteAllBytes(ntf, latin.GetBytes(latin.GetString(File.ReadAllBytes(ntf)).Replace("[Date]", "(Date)")));
			return ntf;
		}

		static Report ReportOf(Form f) { return (Report)f.GetType().GetField("report1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f); }

		[Fact]
		public void Viewer_opens_signed_notice_with_expressions_off()
		{
			using (var f = new FrmNotifyViewer(Notice(false)))
			{
				var text = (TextObject)ReportOf(f).ChildObjects[0].ChildObjects[0].ChildObjects[0];
				Assert.Equal("Срок сдачи [Date]", text.Text);
				// The text keeps its brackets because expressions are off for opened notices.
				Assert.False(text.AllowExpressions);
			}
		}

		[Fact]
		public void Viewer_shows_error_and_stays_empty_for_bad_signature()
		{
			string shown = null;
			var timer = new Timer { Interval = 200 };
			// While the viewer is being constructed, the timer ticks on the UI message loop and
			// closes any exception dialog, keeping its title as proof that it was shown.
			timer.Tick += (s, e) => { foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x is PluginSdk.Diagnostics.frmExceptionInfo).ToList()) { shown = d.Text; d.Close(); } };
			timer.Start();
			using (var f = new FrmNotifyViewer(Notice(true)))
			{
				timer.Stop();
				Assert.NotNull(shown);
				Assert.Empty(ReportOf(f).ChildObjects);
			}
		}

		[Fact]
		public void Start_takes_back_ntf_association()
		{
			// Another program's handler is written first, so the check proves the association is
			// restored, not just left in place.
			using (var k = Registry.ClassesRoot.CreateSubKey(".ntf")) k.SetValue("", "Other.Viewer");
			FilesAssociationManager.AssociateFilesIfNeed();
			using (var k = Registry.ClassesRoot.OpenSubKey(".ntf")) Assert.Equal("LANLALOR.CSRS.Notify", k.GetValue(""));
			using (var k = Registry.ClassesRoot.OpenSubKey(@"LANLALOR.CSRS.Notify\shell\Open\command"))
				Assert.Equal("\"" + typeof(FrmNotifyViewer).Assembly.Location + "\" \"%1\"", k.GetValue(""));
		}
	}
}
