/*
 * Checks that a report saved to disk can be read back through an HTTP service by
 * WebReportDataManager, and copied out again. The constructor writes a small report under a fresh
 * temp root, starts the service on a free loopback port and points a WebReportDataManager at it.
 * Each test then works only through that manager, and Dispose closes the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Services.Protocols;
using PluginInterfaces.Common;
using ReportContentManaging.Report;
using ReportContentManaging.Report.DataManager;
using ReportContentManaging.Report.ItemsTree;
using WebReportDataManaging;
using Xunit;

namespace Tests
{
	public class WebReportDataTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		readonly HttpListener service;
		readonly WebReportDataManager web;
		static Stream Str(string s) { return new MemoryStream(Encoding.UTF8.GetBytes(s)); }
		/// <summary>
		/// The callback stores the stream's full text, so this returns null if get never calls it.
		/// </summary>
		static string Read(Action<StreamHandleDelegate> get) { string r = null; get(s => r = new StreamReader(s).ReadToEnd()); return r; }

		public WebReportDataTests()
		{
			Directory.CreateDirectory(Path.Combine(root, "plg"));
			// The file is named 7.rpt inside a folder named after the plugin id, matching the
			// PluginId "plg" and ReportId 7 given to the web manager below.
			using (var rcm = new ReportContentManager(Path.Combine(root, "plg", "7.rpt")))
			{
				rcm.ReportSystemInfo.PluginId = "plg";
				rcm.GlobalVars["v"] = "значение";
				var node = new NodeItem("T", "Узел");
				rcm.NodeTree.Nodes.Add(node);
				node.AllocateStream("d");
				node.SetStreamData("d", Str("узел"));
				var deep = rcm.DataManager.AddChildDataManager("sub").AddChildDataManager("deep");
				deep.AllocateStreamData("s");
				deep.SetStreamData("s", Str("глубоко"));
			}
			// Port 0 lets the system choose a free port, which is read and released so the service
			// can bind to it.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			service = ReportDataService.Start(port, root);
			var p = new WebReportLoadParameters { WebServiceUrl = "http://127.0.0.1:" + port + "/DataManagerService.asmx", PluginId = "plg", ReportId = 7 };
			web = new WebReportDataManager(p.PluginId, p.ReportId, new WebReportDataManaging.DataManagerService.Service(p));
		}

		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own root, port and
		/// listener, closed here.
		/// </summary>
		public void Dispose() { service.Close(); }

		[Fact]
		public void WebReportDataManager_reads_report_and_children_over_service()
		{
			string copy = Path.Combine(root, "copy.rpt");
			using (var rcm = new ReportContentManager(web))
			{
				Assert.True(rcm.DataManager.IsReadonly);
				Assert.Equal("plg", rcm.ReportSystemInfo.PluginId);
				Assert.Equal("значение", rcm.GlobalVars["v"]);
				Assert.Equal("узел", Read(r => rcm.NodeTree.Nodes[0].GetStreamData("d", r)));
			}
			// The export also copies nested child managers, so reopening the copy below can reach
			// the "deep" stream.
			using (var ion = new IonicZipDataManager(copy))
				web.ExportTo(ion);
			using (var rcm = new ReportContentManager(copy, true))
			{
				Assert.Equal("Узел", rcm.NodeTree.Nodes[0].Description);
				Assert.Equal("глубоко", Read(r => rcm.DataManager.GetChildDataManager("sub").GetChildDataManager("deep").GetStreamData("s", r)));
			}
		}

		[Fact]
		public void WebReportDataManager_refuses_writes_and_unknown_ids()
		{
			// Assert.Throws matches the exact type, so writes must throw plain Exception, while
			// reading an unknown stream surfaces the service's SoapException.
			Assert.Throws<Exception>(() => web.SetStreamData("ReportSystemInfo", Str("x")));
			Assert.Throws<Exception>(() => web.GetChildDataManager("sub").AddChildDataManager("new"));
			Assert.False(web.StreamDataAllocated("none"));
			Assert.Throws<SoapException>(() => web.GetStreamData("none", s => { }));
			Assert.False(web.GetChildDataManager("sub").ChildDataManagerPresent("none"));
			Assert.Throws<Exception>(() => web.GetChildDataManager("none"));
		}
	}
}
