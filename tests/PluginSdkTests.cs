/*
 * Tests for the plug-in SDK: the exception dialog and info banner, XML persistence, file tools,
 * keyed lists, validation members, child variables and packet descriptors. Ui.Drive runs the modal
 * dialogs. It hands each newly shown form to a test step from a timer on the UI thread, then
 * closes whatever is left so the modal call returns. Ui.F reads private fields by reflection, and
 * Ui.Temp gives a fresh folder for each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AttachedReportsTools.ChildsToParentLink;
using PluginInterfaces.PluginHost.ErrorList;
using PluginSdk.Diagnostics;
using PluginSdk.ErrorList;
using PluginSdk.Informations;
using PluginSdk.Persistance;
using PluginSdk.Tools;
using ReportPluginInstall;
using ReportPluginInstall.BuildInfo;
using ReportPluginInstall.WorkControlsInfo;
using Xunit;

namespace PluginSdkTests
{
	static class Ui
	{
		/// <summary>
		/// GetField returns null for a missing name, so a wrong field name fails here with a
		/// NullReferenceException.
		/// </summary>
		public static T F<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

		// Runs a modal call; each timer tick hands the top open form to the next step, then closes what is left.
		public static void Drive(Action show, params Action<Form>[] steps)
		{
			int i = 0, ticks = 0; Exception err = null;
			var t = new Timer { Interval = 150 };
			// Runs every 150 ms on the UI thread, even inside the modal loop that show starts.
			t.Tick += (s, e) =>
			{
				// The last visible form in OpenForms is the most recently opened one, which is the
				// dialog the step should get.
				var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible);
				// After 150 ticks (about 22 s), or once all steps are used while a form is still
				// open, all forms are closed newest first so show can return. One step is used per
				// tick in which a form is visible.
				if (++ticks > 150 || (f != null && i >= steps.Length)) { t.Stop(); foreach (var x in Application.OpenForms.Cast<Form>().Reverse().ToArray()) x.Close(); return; }
				if (f == null) return;
				var st = steps[i++];
				// BeginInvoke lets the tick handler return before the step runs, so a step that
				// opens another modal dialog does not block the timer. A failing step sets i past
				// the end, so the next tick closes everything; the error is thrown again once show
				// returns.
				f.BeginInvoke((MethodInvoker)(() => { try { st(f); } catch (Exception ex) { err = ex; i = steps.Length; } }));
			};
			t.Start();
			try { show(); } finally { t.Stop(); t.Dispose(); }
			if (err != null) throw err;
			Assert.True(ticks <= 150, "dialog steps timed out");
		}

		public static string Temp() { var d = Path.Combine(Path.GetTempPath(), "psdk" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); return d; }
	}

	public class ExceptionDialogTests
	{
		/// <summary>
		/// Throwing and catching gives the exception a stack trace, so its ToString is the full
		/// report.
		/// </summary>
		static Exception Thrown() { try { throw new InvalidOperationException("Файл отчета не найден"); } catch (Exception ex) { return ex; } }

		[Fact]
		public void Show_DisplaysMessageDetailsTogglesDetailsAndCopiesReport()
		{
			var ex = Thrown(); frmExceptionInfo seen = null; int fullHeight = 0;
			// Step one records the form and its full height and clicks Details; step two expects
			// the details pane collapsed and a shorter form, then copies; step three expects the
			// "copied" label.
			Ui.Drive(() => frmExceptionInfo.Show(ex, "Не удалось открыть отчет"),
				f => { seen = (frmExceptionInfo)f; fullHeight = f.Height; Ui.F<ToolStripButton>(f, "btnDetails").PerformClick(); },
				f => { Assert.True(Ui.F<SplitContainer>(f, "split").Panel2Collapsed); Assert.True(f.Height < fullHeight); Ui.F<ToolStripMenuItem>(f, "btnCopyToClipboard").PerformClick(); },
				f => Assert.True(Ui.F<ToolStripLabel>(f, "lCopied").Visible));
			Assert.Equal("Не удалось открыть отчет" + Environment.NewLine + ex.Message, seen.ExceptionMessage);
			Assert.Equal(ex.ToString(), seen.ExceptionDetails);
			Assert.Equal(ex.ToString(), Clipboard.GetText());
		}

		[Fact]
		public void SaveAs_WritesTheReportToTheChosenTxtFile()
		{
			var ex = Thrown(); var dir = Ui.Temp();
			Ui.Drive(() => frmExceptionInfo.Show(ex),
				f => Ui.F<ToolStripMenuItem>(f, "btnSaveAs").PerformClick(),
				d => { d.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = Path.Combine(dir, "report"); d.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick(); });
			Assert.Equal(ex.ToString(), File.ReadAllText(Path.Combine(dir, "report.txt")));
		}

		[Fact]
		public void ShowOnError_ShowsTheDialogOnlyWhenTheMethodThrows()
		{
			string msg = null; bool ran = false;
			Ui.Drive(() => frmExceptionInfo.ShowOnError(null, "Сохранение", () => { throw new IOException("Диск полон"); }),
				f => msg = ((frmExceptionInfo)f).ExceptionMessage);
			Assert.Equal("Сохранение" + Environment.NewLine + "Диск полон", msg);
			// Without a failure no dialog appears; this call is not driven and would block if one
			// did.
			frmExceptionInfo.ShowOnError(() => ran = true);
			Assert.True(ran);
		}

		[Fact]
		public void Show_WithoutException_ShowsNoDataText()
		{
			frmExceptionInfo seen = null;
			Ui.Drive(() => frmExceptionInfo.Show((Exception)null), f => seen = (frmExceptionInfo)f);
			Assert.Equal("[Нет данных]", seen.ExceptionMessage);
			Assert.Equal("[Нет данных]", seen.ExceptionDetails);
		}
	}

	public class InfoPanelTests
	{
		/// <summary>
		/// Flattens the text of a control and all of its descendants, depth first.
		/// </summary>
		static IEnumerable<string> Texts(Control c) { return new[] { c.Text }.Concat(c.Controls.Cast<Control>().SelectMany(Texts)); }

		[Fact]
		public void ShowInfo_ReusesOneBannerOnTopAndDisposeRemovesIt()
		{
			using (var host = new Form())
			{
				host.Controls.Add(new TextBox { Dock = DockStyle.Top });
				InfoPanel.ShowInfo(host, "Отчет сохранен", InfoLevel.Info);
				InfoPanel.ShowInfo(host, "Поле не заполнено", InfoLevel.Error);
				var panel = host.Controls.OfType<InfoPanel>().Single();
				Assert.Equal(InfoLevel.Error, panel.InfoLevel);
				Assert.Equal(DockStyle.Top, panel.Dock);
				// WinForms docks the last control in the collection first, so being last puts the
				// banner above the top-docked TextBox. The second ShowInfo reuses the same panel
				// and only changes its level and text.
				Assert.Same(panel, host.Controls[host.Controls.Count - 1]);
				Assert.Contains("Ошибка", Texts(panel));
				Assert.Contains("Поле не заполнено", Texts(panel));
				Assert.NotNull(panel.Controls.OfType<PictureBox>().Single().Image);
				InfoPanel.DisposeInfoPanel(host);
				Assert.Empty(host.Controls.OfType<InfoPanel>());
			}
		}

		[Fact]
		public void ShowInfo_RefusesNoControlAndUnknownLevel()
		{
			Assert.Throws<ArgumentNullException>(() => InfoPanel.ShowInfo(null, "m", "c", InfoLevel.Info));
			Assert.Throws<ArgumentException>(() => InfoPanel.ShowInfo(new Panel(), "m", (InfoLevel)7));
		}
	}

	public class PersistenceTests
	{
		/// <summary>
		/// The values hold &lt; and &amp; so that XML escaping is exercised.
		/// </summary>
		static KeyedList<ChildVariableData> List(params string[] ids)
		{
			var l = new KeyedList<ChildVariableData>();
			foreach (var id in ids) l.Add(new ChildVariableData { ReportNodeId = id, Value = "<" + id + "&>" });
			return l;
		}

		[Fact]
		public void XmlStorer_RoundTripsThroughStringAndStream()
		{
			string xml;
			XmlStorer<KeyedList<ChildVariableData>>.SaveTo(List("a", "b"), out xml);
			Assert.Equal("<b&>", XmlStorer<KeyedList<ChildVariableData>>.LoadFrom(xml)["b"].Value);
			var ms = new MemoryStream();
			XmlStorer<KeyedList<ChildVariableData>>.SaveTo(List("c"), ms);
			ms.Position = 0;
			Assert.True(XmlStorer<KeyedList<ChildVariableData>>.LoadFrom(ms).ContainsId("c"));
		}

		[Fact]
		public void XmlStorer_TryLoadFromBadXmlGivesNewInstanceWhileLoadFromThrows()
		{
			Assert.Empty(XmlStorer<KeyedList<ChildVariableData>>.TryLoadFrom("<broken"));
			Assert.Empty(XmlStorer<KeyedList<ChildVariableData>>.TryLoadFrom(new MemoryStream(Encoding.UTF8.GetBytes("x"))));
			// TryLoadFrom gives a new empty instance for bad text or a bad stream, while LoadFrom
			// lets the serializer's InvalidOperationException through.
			Assert.Throws<InvalidOperationException>(() => XmlStorer<KeyedList<ChildVariableData>>.LoadFrom("<broken"));
		}

		[Fact]
		public void XmlFileStorer_SavesOverExistingFileAndLoadsBack()
		{
			var file = Path.Combine(Ui.Temp(), "list.xml");
			XmlFileStorer.SaveToXmlFile(file, List("old"));
			XmlFileStorer.SaveToXmlFile(file, List("n1", "n2"));
			KeyedList<ChildVariableData> loaded;
			XmlFileStorer.LoadFromXmlFile(file, out loaded);
			Assert.Equal(new[] { "n1", "n2" }, loaded.Select(x => x.Id));
			// The second save replaces the first list, and no ".tmp" file is left beside the
			// target.
			Assert.False(File.Exists(file + ".tmp"));
			XmlFileStorer.LoadFromXmlFileOrCreateNew(file, out loaded);
			Assert.Equal(2, loaded.Count);
		}

		[Fact]
		public void XmlFileStorer_CreatesNewForMissingOrUnreadableFileAndLoadThrowsForMissing()
		{
			var dir = Ui.Temp(); KeyedList<ChildVariableData> loaded;
			XmlFileStorer.LoadFromXmlFileOrCreateNew(Path.Combine(dir, "none.xml"), out loaded);
			Assert.Empty(loaded);
			File.WriteAllText(Path.Combine(dir, "bad.xml"), "not xml");
			XmlFileStorer.LoadFromXmlFileOrCreateNew(Path.Combine(dir, "bad.xml"), out loaded);
			Assert.Empty(loaded);
			Assert.Throws<FileNotFoundException>(() => XmlFileStorer.LoadFromXmlFile(Path.Combine(dir, "none.xml"), out loaded));
		}
	}

	public class FileToolsTests
	{
		[Fact]
		public void CopyDirectory_CopiesTreeAndOverwritesAndSafelyRemoveDirectoryDeletesIt()
		{
			var from = Ui.Temp(); var to = Ui.Temp();
			Directory.CreateDirectory(Path.Combine(from, "sub"));
			File.WriteAllText(Path.Combine(from, "a.txt"), "new");
			File.WriteAllText(Path.Combine(from, "sub", "b.txt"), "b");
			File.WriteAllText(Path.Combine(to, "a.txt"), "old");
			File.WriteAllText(Path.Combine(to, "keep.txt"), "k");
			// The copy merges: files with the same name are overwritten, subfolders are copied and
			// extra files in the target stay. SafelyRemoveDirectory returns true after a removal
			// and false when the folder is already gone; copying from a missing folder throws.
			FileSystemTools.CopyDirectory(from, to);
			Assert.Equal("new", File.ReadAllText(Path.Combine(to, "a.txt")));
			Assert.Equal("b", File.ReadAllText(Path.Combine(to, "sub", "b.txt")));
			Assert.True(File.Exists(Path.Combine(to, "keep.txt")));
			Assert.True(FileSystemTools.SafelyRemoveDirectory(to));
			Assert.False(Directory.Exists(to));
			Assert.False(FileSystemTools.SafelyRemoveDirectory(to));
			Assert.Throws<Exception>(() => FileSystemTools.CopyDirectory(to, from));
		}

		[Fact]
		public void GetFreeNames_SkipTakenNamesAndCleanTheHint()
		{
			var dir = Ui.Temp();
			File.WriteAllText(Path.Combine(dir, "rep.txt"), "");
			File.WriteAllText(Path.Combine(dir, "rep1.txt"), "");
			Directory.CreateDirectory(Path.Combine(dir, "2020"));
			// "r/ep" loses the invalid character and becomes "rep"; "rep" and "rep1" are taken, so
			// the counter reaches 2. For folders the number is appended directly to a taken name.
			Assert.Equal("rep2.txt", FileSystemTools.GetFreeFileName(dir, "r/ep", ".txt"));
			Assert.Equal("20201", FileSystemTools.GetFreeDirectoryName(dir, "2020"));
			Assert.Throws<DirectoryNotFoundException>(() => FileSystemTools.GetFreeFileName(Path.Combine(dir, "no"), "x", null));
			Assert.Throws<Exception>(() => FileSystemTools.GetFreeDirectoryName(Path.Combine(dir, "no"), "x"));
		}

		[Fact]
		public void WriteStreamAsTempFile_KeepsNameAndContentAndMarksReadOnly()
		{
			var file = FileSystemTools.WriteStreamAsTempFile(new MemoryStream(Encoding.UTF8.GetBytes("данные")), "отчет.txt");
			Assert.Equal("отчет.txt", Path.GetFileName(file));
			Assert.Equal("данные", File.ReadAllText(file));
			// The file keeps the given name and content and is marked read-only; OpenFileReadonly
			// gives a stream that cannot write.
			Assert.True((File.GetAttributes(file) & FileAttributes.ReadOnly) != 0);
			using (var fs = FileSystemTools.OpenFileReadonly(file)) Assert.False(fs.CanWrite);
		}

		[Fact]
		public void TempDirectoryHolder_CreatesFolderAndDisposeRemovesItWithContent()
		{
			string path;
			using (var holder = new TempDirectoryHolder())
			{
				// ToString gives the held folder's path; disposing removes it along with nested
				// folders and files.
				path = holder.ToString();
				Assert.True(Directory.Exists(path));
				Directory.CreateDirectory(Path.Combine(path, "sub"));
				File.WriteAllText(Path.Combine(path, "sub", "f.txt"), "x");
			}
			Assert.False(Directory.Exists(path));
		}

		[Fact]
		public void CommonTools_GetUniqueNameAndDateVersionPrefix()
		{
			var taken = new[] { "a", "a1" };
			// The predicate reports taken names: "a" and "a1" are taken, so "a2" comes back, while
			// a free "b" is returned unchanged.
			Assert.Equal("a2", CommonTools.GetUniqueName("a", taken.Contains));
			Assert.Equal("b", CommonTools.GetUniqueName("b", taken.Contains));
			Assert.Throws<ArgumentNullException>(() => CommonTools.GetUniqueName("a", null));
			Assert.Equal("2020-01-31 v1.2.3", CommonTools.GetDateVersionPrefix(new DateTime(2020, 1, 31), new Version(1, 2, 3)));
			Assert.Equal("2020-01-31", CommonTools.GetDateVersionPrefix(new DateTime(2020, 1, 31)));
		}
	}

	public class KeyedListTests
	{
		[Fact]
		public void KeyedList_IndexesByIdAndRaisesEvents()
		{
			var l = new KeyedList<ChildVariableData>(); var log = new List<string>();
			l.ItemAdded += (s, e) => log.Add("+" + e.Item.Id);
			// A "?" would mean the item was already gone from the index when ItemRemoving fired;
			// Clear raises it for each remaining item too.
			l.ItemRemoving += (s, e) => log.Add("-" + e.Item.Id + (s.ContainsId(e.Item.Id) ? "" : "?"));
			var a = new ChildVariableData { ReportNodeId = "a" };
			l.Add(a); l.Add(new ChildVariableData { ReportNodeId = "b" });
			Assert.Same(a, l["a"]);
			Assert.True(l.RemoveById("a"));
			Assert.False(l.RemoveById("a"));
			l.Clear();
			Assert.False(l.ContainsId("b"));
			Assert.Equal(new[] { "+a", "+b", "-a", "-b" }, log);
		}

		[Fact]
		public void KeyedList_RefusesDuplicateIdsChangedIdsAndUnindexedMembers()
		{
			var l = new KeyedList<ChildVariableData>(); var a = new ChildVariableData { ReportNodeId = "a" };
			l.Add(a);
			Assert.Throws<Exception>(() => l.Add(new ChildVariableData { ReportNodeId = "a" }));
			Assert.Single(l);
			// Changing an item's key after adding it leaves the index inconsistent: the old key
			// throws a general Exception, the new key is unknown and throws KeyNotFoundException,
			// and positional Insert and RemoveAt are not supported.
			a.ReportNodeId = "z";
			Assert.Throws<Exception>(() => l["a"]);
			Assert.Throws<KeyNotFoundException>(() => l["z"]);
			Assert.Throws<NotImplementedException>(() => l.Insert(0, a));
			Assert.Throws<NotImplementedException>(() => l.RemoveAt(0));
		}
	}

	public class ValidationTests
	{
		/// <summary>
		/// Reads the icon text from the member's private ErrorProvider.
		/// </summary>
		static string IconText(ErrorListMemberBase m, Control c) { return Ui.F<ErrorProvider>(m, "_ep").GetError(c); }

		[Fact]
		public void ControlTextError_FollowsTheTextAndShowsTheIconOnlyWhenAsked()
		{
			var tb = new TextBox(); var err = new ControlTextError(tb, "^\\d+$", "Только цифры"); int changes = 0;
			err.FailedChanged += s => changes++;
			Assert.True(err.Failed);
			tb.Text = "12"; Assert.False(err.Failed);
			tb.Text = "1x"; Assert.True(err.Failed);
			// Empty text fails the pattern at start; "12" passes and "1x" fails again, so only two
			// state changes are counted.
			Assert.Equal(2, changes);
			Assert.Equal("", IconText(err, tb));
			err.DisplayOnSource = true;
			Assert.Equal("Только цифры", IconText(err, tb));
			// The icon stays empty until DisplayOnSource is set, and it clears as soon as the text
			// is valid.
			tb.Text = "7"; Assert.Equal("", IconText(err, tb));
		}

		[Fact]
		public void ControlTextEmptyError_CountsBlankTextAsEmpty()
		{
			// Whitespace-only text counts as empty, while " a" does not.
			var tb = new TextBox { Text = "  " }; var err = new ControlTextEmptyError(tb);
			Assert.True(err.Failed);
			Assert.Equal("Поле не заполнено", err.Description);
			tb.Text = " a"; Assert.False(err.Failed);
			tb.Text = ""; Assert.True(err.Failed);
		}

		[Fact]
		public void ControlsGroupError_RechecksOnTheBoundEvents()
		{
			var a = new CheckBox { Name = "a" }; var b = new CheckBox { Name = "b" }; Control fired = null;
			var p = new ControlsGroupErrorParams("Выберите вариант", ErrorLevel.Warning);
			p.AddBind(a, "CheckedChanged"); p.AddBind(b, "CheckedChanged");
			// The check gets the control whose bound event fired; present = true means the error
			// is present, here when neither box is checked.
			p.CheckMethod = (ControlsGroupError s, Control c, out bool present) => { fired = c; present = !a.Checked && !b.Checked; };
			var err = new ControlsGroupError(p);
			// Nothing is checked at construction time; RefreshState gives the first result.
			err.RefreshState();
			Assert.True(err.Failed);
			b.Checked = true; Assert.False(err.Failed); Assert.Same(b, fired);
			b.Checked = false; Assert.True(err.Failed);
			err.DisplayOnSource = true;
			Assert.Equal("Выберите вариант", IconText(err, a));
			a.Checked = true; Assert.False(err.Failed);
			Assert.Equal("", IconText(err, b));
			Assert.Equal(2, err.SourcesCount);
		}

		[Fact]
		public void ControlsGroupError_RefusesUnknownEventMissingCheckAndUnknowLevel()
		{
			var p = new ControlsGroupErrorParams("x");
			p.AddBind(new TextBox(), "NoSuchEvent");
			// A missing CheckMethod is reported before the unknown event name; once the method is
			// set, the bad name gives ArgumentException.
			Assert.Throws<ArgumentNullException>(() => new ControlsGroupError(p));
			p.CheckMethod = (ControlsGroupError s, Control c, out bool present) => present = false;
			Assert.Throws<ArgumentException>(() => new ControlsGroupError(p));
			Assert.Throws<ArgumentException>(() => new ControlsGroupError(new ControlsGroupErrorParams("x", ErrorLevel.Unknow)));
		}

		/// <summary>
		/// Counts the calls a member makes to its manager.
		/// </summary>
		class Manager : IErrorListManager
		{
			public int Unregistered, Changed;
			public bool RegisterMember(IErrorListMember m) { return true; }
			public bool UnregisterMember(IErrorListMember m) { Unregistered++; return true; }
			public void MemberStatusChanged(IErrorListMember m) { Changed++; }
			public void ActivateControl(Control c) { }
		}

		[Fact]
		public void DetachedMember_NoLongerReachesItsManager()
		{
			var tb = new TextBox(); var err = new ControlTextEmptyError(tb); var m = new Manager();
			err.AttachToManager(m);
			err.DetachFromManager();
			tb.Text = "a";
			err.DetachFromManager();
			// Detaching unregisters once. The text change after it reaches no manager, and a
			// second detach unregisters nothing more.
			Assert.Equal(new[] { 1, 0 }, new[] { m.Unregistered, m.Changed });
			Assert.False(err.ManagerAttached);
		}
	}

	public class ChildsVariablesTests
	{
		[Fact]
		public void GetDataListStr_AndGetDataList_RoundTripTheVariables()
		{
			var l = new KeyedList<ChildVariableData>();
			l.Add(new ChildVariableData { ReportNodeId = "n1", TemplateReportNodeId = "t1", ReportPluginId = "p", Value = "a < b & \"c\"" });
			var back = ChildsVariables.GetDataList(ChildsVariables.GetDataListStr(l));
			// Quotes, < and & must survive the text round trip.
			Assert.Equal("a < b & \"c\"", back["n1"].Value);
			Assert.Equal("t1", back["n1"].TemplateReportNodeId);
		}

		[Fact]
		public void EmptyOrBadDataGivesNullTextOrEmptyList()
		{
			// A null or empty list gives null text; null or unreadable text gives an empty list.
			Assert.Null(ChildsVariables.GetDataListStr(null));
			Assert.Null(ChildsVariables.GetDataListStr(new KeyedList<ChildVariableData>()));
			Assert.Empty(ChildsVariables.GetDataList(null));
			Assert.Empty(ChildsVariables.GetDataList("garbage"));
			Assert.True(ChildsVariables.IsChildsVariable(ChildsVariables.ChildsVariablePrefix + "x"));
			Assert.False(ChildsVariables.IsToParentVariable("toparent:x"));
		}
	}

	public class PluginPacketInfoTests
	{
		[Fact]
		public void SaveToDirectory_AndLoadFromDirectory_KeepBuildInfoAndWorkControls()
		{
			var dir = Ui.Temp(); var date = new DateTime(2021, 5, 6, 7, 8, 9);
			var p = new PluginPacketInfo { PluginId = "plg", Text = "Журнал", RequiredHostVersion = new Version(2, 1) };
			p.BuildInfo.BuildVersion = new Version(1, 0, 3); p.BuildInfo.BuildDate = date; p.BuildInfo.PublicationLevel = PublicationLevel.Internal;
			p.BuildInfo.CompatibleVersionList.AddRange(new[] { new Version(1, 0), new Version(1, 1) });
			p.WorkControls.WorkControls.Add(new ReportWorkControlInfo { TypeIdentifier = "wc", ClassName = "Wc.Control", AssemblyFileName = "Wc.dll" });
			p.SaveToDirectory(dir);
			var q = PluginPacketInfo.LoadFromDirectory(dir);
			Assert.True(File.Exists(Path.Combine(dir, "PacketDescriptor.xml")));
			Assert.Equal("Журнал", q.Text);
			Assert.Equal(new Version(2, 1), q.RequiredHostVersion);
			Assert.Equal(new Version(1, 0, 3), q.BuildInfo.BuildVersion);
			Assert.Equal(date, q.BuildInfo.BuildDate);
			Assert.Equal(PublicationLevel.Internal, q.BuildInfo.PublicationLevel);
			Assert.Equal(new[] { new Version(1, 0), new Version(1, 1) }, q.BuildInfo.CompatibleVersions);
			Assert.Equal("Wc.dll", q.WorkControls.WorkControls["wc"].AssemblyFileName);
		}

		[Fact]
		public void Descriptor_RulesForVersionsAndLevels()
		{
			var dir = Ui.Temp(); var p = new PluginPacketInfo();
			// Saving needs a BuildVersion; a host version that was not set loads back as null, and
			// a folder without a descriptor gives FileNotFoundException.
			Assert.Throws<InvalidOperationException>(() => p.SaveToDirectory(dir));
			p.BuildInfo.BuildVersion = new Version(1, 0);
			p.SaveToDirectory(dir);
			Assert.Null(PluginPacketInfo.LoadFromDirectory(dir).RequiredHostVersion);
			Assert.Throws<FileNotFoundException>(() => PluginPacketInfo.LoadFromDirectory(Ui.Temp()));
			// Empty entries between ';' are skipped, giving 2 versions. An unparsable entry throws
			// ArgumentException and keeps the previous list.
			p.BuildInfo.CompatibleVersionsStr = "1.0;;2.0;";
			Assert.Equal(2, p.BuildInfo.CompatibleVersions.Length);
			Assert.Throws<ArgumentException>(() => p.BuildInfo.CompatibleVersionsStr = "1.0;x");
			Assert.Equal(2, p.BuildInfo.CompatibleVersions.Length);
			// Levels are ordered Internal < Release <= Normal, and a new build info starts at
			// Normal or above.
			Assert.True(PublicationLevel.Internal < PublicationLevel.Release && PublicationLevel.Release <= PublicationLevel.Normal && PublicationLevel.Normal <= new ReportBuildInfo().PublicationLevel);
		}
	}
}
