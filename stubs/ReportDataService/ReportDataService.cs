// Stand-in for the report-data web service that WebReportDataManaging calls through IDataManagerService (SOAP 1.1,
// namespace http://tempuri.org/): HttpListener on 127.0.0.1:PORT answering the five operations from report files
// ROOT/<pluginId>/<reportId>.rpt, opened read-only with ReportContentManaging's IonicZipDataManager; child sections get nonzero int ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using PluginInterfaces.Common;
using ReportContentManaging.Report.DataManager;

public static class ReportDataService
{
	static readonly XNamespace Ns = "http://tempuri.org/", Soap = "http://schemas.xmlsoap.org/soap/envelope/";
	// Child id N names the section Ids[N - 1]: "pluginId\0reportId\0child\0grandchild..."; 0 is the report's root.
	static readonly List<string> Ids = new List<string>();

	// Usage: mono ReportDataService.exe PORT ROOT
	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]), args[1]);
		Console.WriteLine("ReportDataService: http://127.0.0.1:{0}/ serving {1}", args[0], Path.GetFullPath(args[1]));
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(int port, string root)
	{
		root = Path.GetFullPath(root);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); } catch { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(c, root));
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Handle(HttpListenerContext c, string root)
	{
		try
		{
			XElement call = XDocument.Load(c.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
			string op = call.Name.LocalName, plugin = (string)call.Element(Ns + "pluginId"), report = (int)call.Element(Ns + "reportId") + "", section = plugin + "\0" + report;
			int id = (int)call.Element(Ns + "dataManagerId");
			lock (Ids) if (id != 0) section = Ids[id - 1].StartsWith(section + "\0") ? Ids[id - 1] : throw new ArgumentException("dataManagerId " + id);
			using (IonicZipDataManager file = new IonicZipDataManager(Path.Combine(root, plugin, report + ".rpt"), true))
			{
				DataManagerBase m = section.Split('\0').Skip(2).Aggregate((DataManagerBase)file, (p, name) => p.GetChildDataManager(name));
				object result = Answer(op, m, section, (string)call.Element(Ns + "streamId") ?? (string)call.Element(Ns + "identifier"));
				Reply(c, 200, new XElement(Ns + (op + "Response"), new XElement(Ns + (op + "Result"), result)));
			}
		}
		catch (Exception ex)
		{
			Reply(c, 500, new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message), new XElement("detail")));
		}
	}

	static object Answer(string op, DataManagerBase m, string section, string arg)
	{
		switch (op)
		{
			case "GetStreamData": byte[] data = null; m.GetStreamData(arg, s => { MemoryStream b = new MemoryStream(); s.CopyTo(b); data = b.ToArray(); }); return Convert.ToBase64String(data);
			case "StreamAllocated": return m.StreamDataAllocated(arg);
			case "GetChildDataManagerId":
				if (!m.ChildDataManagerPresent(arg)) return 0;
				lock (Ids)
				{
					if (!Ids.Contains(section + "\0" + arg)) Ids.Add(section + "\0" + arg);
					return Ids.IndexOf(section + "\0" + arg) + 1;
				}
		}
		Lister list = new Lister();
		m.ExportTo(list);
		if (op == "GetAllocatedStreamIds") return list.Streams.Select(s => new XElement(Ns + "string", s));
		if (op == "GetChildDataManagerIdentifiers") return list.Children.Select(s => new XElement(Ns + "string", s));
		throw new NotSupportedException(op);
	}

	// The stores list their streams and children only by exporting: this sink records the names of one level.
	class Lister : DataManagerBase
	{
		public readonly List<string> Streams = new List<string>(), Children = new List<string>();
		public override string DataLocation { get { return ""; } }
		public override bool IsReadonly { get { return false; } }
		public override void GetStreamData(string streamId, StreamHandleDelegate reader) { throw new NotSupportedException(); }
		public override void SetStreamData(string streamId, Stream readableStream) { }
		public override void AllocateStreamData(string streamId, string ext) { Streams.Add(streamId); }
		public override void RemoveStreamData(string streamId) { throw new NotSupportedException(); }
		public override bool StreamDataAllocated(string streamId) { return Streams.Contains(streamId); }
		public override void ExportTo(DataManagerBase dataManager) { throw new NotSupportedException(); }
		public override bool ChildDataManagerPresent(string dataManagerId) { return Children.Contains(dataManagerId); }
		public override DataManagerBase GetChildDataManager(string dataManagerId) { throw new NotSupportedException(); }
		public override DataManagerBase AddChildDataManager(string dataManagerId) { Children.Add(dataManagerId); return new Lister(); }
		public override void RemoveChildDataManager(string dataManagerId) { throw new NotSupportedException(); }
	}

	static void Reply(HttpListenerContext c, int status, XElement body)
	{
		XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
		byte[] data = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
		c.Response.StatusCode = status;
		c.Response.ContentType = "text/xml; charset=utf-8";
		c.Response.OutputStream.Write(data, 0, data.Length);
		c.Response.Close();
	}
}
