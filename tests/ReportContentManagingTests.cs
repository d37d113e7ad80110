/*
 * Exercises the report content library end to end with xUnit. A report file is written through
 * ReportContentManager, closed and reopened to check that global variables, node order, node
 * streams and icons persist and that read-only mode is honoured. Other tests cover node templates
 * and schema lookup, the rule that one node cannot join two trees, and how the WinForms tree view
 * follows a live NodeTree. They also cover the two zip-backed data managers and their child
 * stores, folder packing, order-independent stream hashing, and the compiling, signing and tamper
 * detection of compiled reports. Each test works on fresh GUID-named temporary paths.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PluginInterfaces.Common;
using ReportContentManaging.CompiledReport;
using ReportContentManaging.Exceptions;
using ReportContentManaging.Report;
using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Report.DataManager.Helpers;
using ReportContentManaging.Report.ItemsTree;
using ReportContentManaging.Tools;
using Xunit;

namespace Tests
{
	public class ReportContentManagingTests
	{
		/// <summary>
		/// An empty extension gives a bare unique name, which some tests use as a directory path.
		/// </summary>
		static string Tmp(string ext = ".rep") { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext); }
		/// <summary>
		/// UTF-8 bytes in a MemoryStream at position 0, so Cyrillic test text round-trips byte for
		/// byte.
		/// </summary>
		static Stream Str(string s) { return new MemoryStream(Encoding.UTF8.GetBytes(s)); }
		/// <summary>
		/// Adapts the callback-style GetStreamData APIs: the handler reads the whole stream into r,
		/// which is returned once the call finishes, and stays null if the handler never runs.
		/// </summary>
		static string Read(Action<StreamHandleDelegate> get) { string r = null; get(s => r = new StreamReader(s).ReadToEnd()); return r; }
		/// <summary>
		/// A solid 16x16 fill means any single pixel proves which colour an icon came back with.
		/// </summary>
		static Bitmap Pic(Color c) { var b = new Bitmap(16, 16); using (var g = Graphics.FromImage(b)) g.Clear(c); return b; }

		[Fact]
		public void ReportContentManager_saves_and_reopens_content()
		{
			// changed keeps only the last ValueChanged event, since each one overwrites it.
			string file = Tmp(), changed = null;
			using (var rcm = new ReportContentManager(file))
			{
				rcm.ReportSystemInfo.PluginId = "plg";
				rcm.GlobalVars.ValueChanged += (s, e) => changed = e.Name + "=" + e.Value;
				// The dotted name is used later to check prefix filtering against the plain name
				// q.
				rcm.GlobalVars["p.a"] = "1";
				rcm.GlobalVars["q"] = "2";
				NodeItem a = new NodeItem("T", "A"), b = new NodeItem("T", "B", Pic(Color.Red)), x = new NodeItem("T", "X");
				rcm.NodeTree.Nodes.Add(a);
				a.ChildNodes.Add(b);
				a.ChildNodes.Add(x);
				// A stream must be allocated on the node before SetStreamData can fill it.
				b.AllocateStream("data");
				b.SetStreamData("data", Str("привет"));
				x.AllocateStream("d");
				// The global id is taken while x is still in the tree, so the data manager can be
				// asked about it after removal.
				string lost = x.GetGlobalStreamId("d");
				x.Remove();
				// Removing a node frees the streams it had allocated.
				Assert.False(rcm.DataManager.StreamDataAllocated(lost));
				// Moves B to index 0 of the root list. After reopening, the roots are B then A,
				// and A has no children left because X was removed.
				b.MoveTo(rcm.NodeTree.Nodes, 0);
			}
			// Both assignments fired the handler, and the second one overwrote the first.
			Assert.Equal("q=2", changed);
			using (var rcm = new ReportContentManager(file))
			{
				// The single-argument constructor opens the file writable.
				Assert.False(rcm.DataManager.IsReadonly);
				Assert.Equal(new[] { "p.a" }, rcm.GlobalVars.GetNamesWithNonEmptyValue("p."));
				NodeItem b = rcm.NodeTree.Nodes[0];
				Assert.Equal("B", b.Description);
				Assert.Empty(rcm.NodeTree.Nodes[1].ChildNodes);
				Assert.Equal("привет", Read(r => b.GetStreamData("data", r)));
				// Colours are compared by ARGB value, because Color equality also compares names
				// and a pixel read back is never a named colour.
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)b.Icon).GetPixel(1, 1).ToArgb());
				Assert.False(rcm.NodeTree.HasLostStreams);
			}
			// Passing true opens the same file read-only, and the plugin id saved in the first
			// session is still there.
			using (var rcm = new ReportContentManager(file, true))
				Assert.True(rcm.DataManager.IsReadonly && rcm.ReportSystemInfo.PluginId == "plg");
		}

		[Fact]
		public void NodeItem_from_template_schema_and_readonly_streams()
		{
			using (var rcm = new ReportContentManager(Tmp()))
			{
				// IsTemplate marks the node that InsertFromTemplate copies.
				var tpl = new NodeItem("row", "Строка") { IsTemplate = true };
				rcm.NodeTree.Nodes.Add(tpl);
				tpl.AllocateStream("s");
				tpl.SetStreamData("s", Str("tpl"));
				// The copy lands at index 0, ahead of the template, and records the template's Id
				// in TemplateNodeId.
				NodeItem row = tpl.InsertFromTemplate();
				Assert.Equal(0, row.Index);
				Assert.Equal(tpl.Id, row.TemplateNodeId);
				// A separate schema tree holds a node with the template's Id. GetSchemaNodeItem
				// resolves the row through TemplateNodeId to that schema node.
				var schema = new NodeTree();
				schema.Nodes.Add(new NodeItem("row") { Id = tpl.Id, IsTemplate = true });
				Assert.Same(schema.Nodes[0], NodeTree.GetSchemaNodeItem(row, schema));
				// Reads fall through to the template's stream data, so the row sees "tpl"; writes
				// throw InvalidOperationException.
				var ro = new ReadOnlyNodeDataManager(row);
				Assert.Equal("tpl", Read(r => ro.GetStreamData("s", r)));
				Assert.Throws<InvalidOperationException>(() => ro.SetStreamData("s", Str("x")));
				// Same TemplateNodeId but a different type name from the schema node, which makes
				// the lookup throw. Assert.Throws requires exactly Exception, not a subtype.
				var other = new NodeItem("cell") { TemplateNodeId = tpl.Id };
				Assert.Throws<Exception>(() => NodeTree.GetSchemaNodeItem(other, schema));
			}
		}

		[Fact]
		public void NodeItemCollection_refuses_item_of_another_tree_and_keeps_both_id_tables()
		{
			NodeTree a = new NodeTree(), b = new NodeTree();
			var item = new NodeItem("T", "A");
			a.Nodes.Add(item);
			item.ChildNodes.Add(new NodeItem("T", "A1"));
			// The item already belongs to tree a, so adding it to b throws, and neither tree's id
			// table changes.
			Assert.Throws<Exception>(() => b.Nodes.Add(item));
			Assert.Same(item, a.GetNodeById(item.Id));
			Assert.NotNull(a.GetNodeById(item.ChildNodes[0].Id));
			Assert.Null(b.GetNodeById(item.Id));
		}

		[Fact]
		public void NodeTreeViewControl_follows_tree_and_raises_events()
		{
			var tree = new NodeTree();
			NodeItem a = new NodeItem("T", "A"), b = new NodeItem("T", "B");
			tree.Nodes.Add(a);
			// The form is shown so the control's TreeView is created inside a live window.
			using (var form = new Form())
			{
				var ctl = new NodeTreeViewControl { Dock = DockStyle.Fill };
				form.Controls.Add(ctl);
				form.Show();
				string log = "";
				ctl.NodeRegistered += (s, e) => log += "+" + e.Node.Description;
				ctl.NodeUnregistering += (s, e) => log += "-" + e.Node.Description;
				ctl.NodeSelected += (s, e) => log += "*" + e.Node.Description;
				// Assigning the tree registers the existing node A (+A) and starts following later
				// changes.
				ctl.NodeTree = tree;
				// The first child control is the inner TreeView whose nodes the asserts inspect.
				var tv = (TreeView)ctl.Controls[0];
				a.ChildNodes.Add(b);
				// A rename and a new icon update the view node's Text and put the image into the
				// ImageList under its key.
				b.Description = "Б";
				b.Icon = Pic(Color.Blue);
				Assert.Equal("Б", tv.Nodes[0].Nodes[0].Text);
				Assert.True(tv.ImageList.Images.ContainsKey(tv.Nodes[0].Nodes[0].ImageKey));
				var sub = new NodeTree();
				sub.Nodes.Add(new NodeItem("T", "S"));
				// Attaching a sub-tree shows its nodes under b (+S); detaching raises -S and
				// empties b's view children.
				ctl.AttachNodeTreeToItem(sub, b);
				Assert.Equal("S", tv.Nodes[0].Nodes[0].Nodes[0].Text);
				ctl.DetachNodeTreeFromItem(b);
				Assert.Empty(tv.Nodes[0].Nodes[0].Nodes);
				ctl.SelectedItem = b;
				// Events arrive in call order, and the selection reports the renamed description.
				Assert.Equal("+A+B+S-S*Б", log);
			}
		}

		[Fact]
		public void NodeTreeViewControl_shows_node_added_to_attached_tree_under_its_item()
		{
			var tree = new NodeTree();
			NodeItem a = new NodeItem("T", "Раздел 2");
			tree.Nodes.Add(a);
			var sub = new NodeTree();
			sub.Nodes.Add(new NodeItem("T", "A"));
			// The control is built without a form, and it still mirrors tree changes.
			using (var ctl = new NodeTreeViewControl { NodeTree = tree })
			{
				ctl.AttachNodeTreeToItem(sub, a);
				// Nodes added to the attached tree after the attach appear under the item. Nodes
				// added to the main tree stay at top level.
				sub.Nodes.Add(new NodeItem("T", "Вложенный C"));
				tree.Nodes.Add(new NodeItem("T", "Раздел 3"));
				var tv = (TreeView)ctl.Controls[0];
				Assert.Equal(new[] { "Раздел 2", "Раздел 3" }, tv.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "A", "Вложенный C" }, tv.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
			}
		}

		[Fact]
		public void NodeTreeViewControl_removes_child_item_from_view()
		{
			var tree = new NodeTree();
			NodeItem a = new NodeItem("T", "A"), b = new NodeItem("T", "B");
			tree.Nodes.Add(a);
			a.ChildNodes.Add(b);
			using (var ctl = new NodeTreeViewControl { NodeTree = tree })
			{
				// Removing a child from the model removes its view node too.
				b.Remove();
				Assert.Empty(((TreeView)ctl.Controls[0]).Nodes[0].Nodes);
			}
		}

		[Fact]
		public void Stores_keep_streams_children_and_export()
		{
			string f1 = Tmp(), f2 = Tmp();
			using (var ion = new IonicZipDataManager(f1))
			{
				// The second argument becomes the entry extension, stored as img.png inside the
				// zip.
				ion.AllocateStreamData("img", "png");
				ion.SetStreamData("img", Str("png!"));
				// A stream id containing a space still round-trips.
				ion.AllocateStreamData("my img", "png");
				ion.SetStreamData("my img", Str("space"));
				Assert.Equal("space", Read(r => ion.GetStreamData("my img", r)));
				// A child manager's entries live under a folder named after its id, for example
				// ch/x.xml.
				var child = ion.AddChildDataManager("ch");
				child.AllocateStreamData("x", "xml");
				child.SetStreamData("x", Str("<a/>"));
				// ExportTo copies streams and children into the other manager; disposing it writes
				// the file.
				using (var std = new StdZipDataManager(f2))
					ion.ExportTo(std);
			}
			// Ionic.Zip opens the file directly to check the raw entry names.
			using (var z = Ionic.Zip.ZipFile.Read(f1))
				Assert.True(z.ContainsEntry("img.png") && z.ContainsEntry("ch/x.xml"));
			using (var std = new StdZipDataManager(f2, true))
			{
				Assert.Equal("png!", Read(r => std.GetStreamData("img", r)));
				Assert.Equal("<a/>", Read(r => std.GetChildDataManager("ch").GetStreamData("x", r)));
			}
			// Round-trips text through CompressedStreams using one MemoryStream as the target and
			// the source.
			var ms = new MemoryStream();
			CompressedStreams.WriteStream(Str("сжато"), ms, true);
			Assert.Equal("сжато", Read(r => CompressedStreams.ReadStream(ms, r)));
		}

		[Fact]
		public void IonicZip_reopens_second_level_child()
		{
			string f = Tmp();
			using (var m = new IonicZipDataManager(f))
			{
				// Two nested levels of children check that reopening resolves child paths below
				// the first level.
				var c = m.AddChildDataManager("a").AddChildDataManager("b");
				c.AllocateStreamData("s", "xml");
				c.SetStreamData("s", Str("deep"));
			}
			using (var m = new IonicZipDataManager(f, true))
				Assert.Equal("deep", Read(r => m.GetChildDataManager("a").GetChildDataManager("b").GetStreamData("s", r)));
		}

		[Fact]
		public void Children_with_same_folder_hint_keep_own_streams()
		{
			// Runs the same scenario against both zip managers through a factory that takes the
			// path and a read-only flag.
			foreach (Func<string, bool, DataManagerBase> open in new Func<string, bool, DataManagerBase>[] { (f, ro) => new IonicZipDataManager(f, ro), (f, ro) => new StdZipDataManager(f, ro) })
			{
				string f = Tmp();
				var m = open(f, false);
				// "ab" and "a/b" are the two ids with the same folder hint. Each child must still
				// keep its own stream.
				foreach (var id in new[] { "ab", "a/b" })
				{
					var c = m.AddChildDataManager(id);
					c.AllocateStreamData("s");
					c.SetStreamData("s", Str(id));
				}
				((IDisposable)m).Dispose();
				m = open(f, true);
				// Reading "ab" must return its own data, not the "a/b" data written after it.
				Assert.Equal("ab", Read(r => m.GetChildDataManager("ab").GetStreamData("s", r)));
				((IDisposable)m).Dispose();
			}
		}

		[Fact]
		public void PacketManager_packs_and_extracts_folder()
		{
			// outDir is only a path; extraction has to create the folder itself.
			string dir = Directory.CreateDirectory(Tmp("")).FullName, pkt = Tmp(".zip"), outDir = Tmp("");
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			// A nested folder and a Cyrillic file name check that relative paths and names survive
			// packing.
			File.WriteAllText(Path.Combine(dir, "sub", "отчет.txt"), "B");
			PacketManager.MakePacketFromFolder(pkt, dir);
			PacketManager.ExtractPacketToFolder(pkt, outDir);
			Assert.Equal("B", File.ReadAllText(Path.Combine(outDir, "sub", "отчет.txt")));
		}

		[Fact]
		public void DataIntegrity_hashes_streams_and_roundtrips_xml()
		{
			DataIntegrity d = new DataIntegrity(), e = new DataIntegrity();
			d.HashData(Str("a"));
			d.HashData(Str("b"));
			e.HashData(Str("b"));
			// Hashing {a, b} differs from hashing {b} alone, so every stream contributes.
			Assert.NotEqual(d.DataHash, e.DataHash);
			// e now holds b then a, while d holds a then b. The equal result below shows that call
			// order does not change the combined hash.
			e.HashData(Str("a"));
			var ms = new MemoryStream();
			d.SaveTo(ms);
			// Rewinds so LoadFrom reads the XML written by SaveTo.
			ms.Position = 0;
			Assert.Equal(e.DataHash, DataIntegrity.LoadFrom(ms).DataHash);
		}

		[Fact]
		public void CompiledReport_signs_opens_checks_and_unsigns()
		{
			string rep = Tmp(), key = TestKeys.Valid(), byFile = Tmp(".crp"), byBytes = Tmp(".crp");
			using (var rcm = new ReportContentManager(rep))
			{
				rcm.ReportSystemInfo.PluginId = "plg";
				// Saves the content to disk before compiling, because compilation reads the
				// report.
				rcm.SaveAll();
				var info = new ReportCompilationInfo { ContentManager = rcm, Description = "Отчет", CertificateFile = key, CertificatePassword = TestKeys.Password };
				CompiledReportManager.CompileReport(byFile, info);
				// The second compile takes the key from bytes, with the file path left empty.
				info.CertificateFile = "";
				info.CertificateData = File.ReadAllBytes(key);
				CompiledReportManager.CompileReport(byBytes, info);
			}
			// Both packets, signed from a key file and from key bytes, must open with the same
			// description and signer.
			foreach (var pkt in new[] { byFile, byBytes })
				using (var crm = new CompiledReportManager(pkt))
				{
					Assert.Equal("Отчет", crm.ReportInfo.ReportDescription);
					Assert.Contains("CN=Test Org", crm.ReportInfo.ReportSigner.SingerInfoString);
					// UnsignedReportFile yields a report file that ReportContentManager can open
					// read-only.
					using (var r = new ReportContentManager(crm.UnsignedReportFile, true))
						Assert.Equal("plg", r.ReportSystemInfo.PluginId);
					Assert.Contains("CN=Test Org", crm.SignerCertificate.SubjectDN.ToString());
				}
			using (var z = Ionic.Zip.ZipFile.Read(byFile))
			{
				// Replacing the signed content with junk makes the constructor fail, wrapping
				// CompiledReportContentCorruptedException.
				z.UpdateEntry("SignedReport.rpt", new byte[] { 1, 2, 3 });
				z.Save();
			}
			var ex = Assert.Throws<CannotOpenCompiledReportException>(() => new CompiledReportManager(byFile));
			Assert.IsType<CompiledReportContentCorruptedException>(ex.InnerException);
			// Changes the signer text in ReportInfo.xml and recomputes ReportHash.xml over the
			// forged info plus the original signed report, so the hash check still passes.
			using (var z = Ionic.Zip.ZipFile.Read(byBytes))
			{
				var info = new MemoryStream();
				var signed = new MemoryStream();
				z["ReportInfo.xml"].Extract(info);
				z["SignedReport.rpt"].Extract(signed);
				var forged = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(info.ToArray()).Replace("CN=Test Org", "CN=Other Org"));
				var hash = new DataIntegrity();
				hash.HashData(new MemoryStream(forged));
				signed.Position = 0;
				hash.HashData(signed);
				var hashXml = new MemoryStream();
				hash.SaveTo(hashXml);
				z.UpdateEntry("ReportInfo.xml", forged);
				z.UpdateEntry("ReportHash.xml", hashXml.ToArray());
				z.Save();
			}
			// With a matching hash the packet opens, and the forged signer is caught only when
			// UnsignedReportFile is read.
			using (var crm = new CompiledReportManager(byBytes))
				Assert.Throws<CompiledReportContentCorruptedException>(() => crm.UnsignedReportFile);
		}
	}
}
