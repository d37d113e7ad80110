// Stand-in for the update web service that UpdateManager calls (SOAP 1.1, namespace http://www.dramevan.kz/ApplicationUpdateService):
// HttpListener on 127.0.0.1:PORT answering GetUpdateVersion, GetUpdateInfo, GetFileList and GetFileUrl from an update folder
// ROOT/<application>/{version.txt, notes.txt, always.txt, files/...}, and serving each file deflated at /file/<id>.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public static class UpdateService
{
	static readonly XNamespace Ns = "http://www.dramevan.kz/ApplicationUpdateService", Soap = "http://schemas.xmlsoap.org/soap/envelope/";

	// Usage: mono UpdateService.exe PORT ROOT
	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]), args[1]);
		Console.WriteLine("UpdateService: http://127.0.0.1:{0}/ serving {1}", args[0], Path.GetFullPath(args[1]));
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

	// File ids are indexes into the sorted list of every file under ROOT.
	static string[] AllFiles(string root)
	{
		string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
		Array.Sort(files, StringComparer.Ordinal);
		return files;
	}

	static void Handle(HttpListenerContext c, string root)
	{
		try
		{
			if (c.Request.HttpMethod == "GET" && c.Request.Url.AbsolutePath.StartsWith("/file/"))
			{
				byte[] data = File.ReadAllBytes(AllFiles(root)[int.Parse(c.Request.Url.AbsolutePath.Substring(6))]);
				using (DeflateStream z = new DeflateStream(c.Response.OutputStream, CompressionMode.Compress)) z.Write(data, 0, data.Length);
				c.Response.Close();
				return;
			}
			XElement call = XDocument.Load(c.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
			string op = call.Name.LocalName, arg = call.Elements().Select(e => e.Value).FirstOrDefault() ?? "";
			object result = Answer(op, arg, root, c.Request.Url);
			Reply(c, 200, new XElement(Ns + (op + "Response"), result == null ? null : new XElement(Ns + (op + "Result"), result)));
		}
		catch (Exception ex)
		{
			Reply(c, 500, new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)));
		}
	}

	static object Answer(string op, string arg, string root, Uri url)
	{
		string app = Path.Combine(root, arg), version = Path.Combine(app, "version.txt"), notes = Path.Combine(app, "notes.txt");
		switch (op)
		{
			case "GetUpdateVersion": return File.Exists(version) ? File.ReadAllText(version).Trim() : "not found";
			case "GetUpdateInfo": return File.Exists(notes) ? File.ReadAllText(notes) : "";
			case "GetFileUrl": return "http://" + url.Authority + "/file/" + int.Parse(arg);
			case "GetFileList":
				string files = Path.Combine(app, "files") + Path.DirectorySeparatorChar, alwaysList = Path.Combine(app, "always.txt");
				string[] always = File.Exists(alwaysList) ? File.ReadAllLines(alwaysList) : new string[0], all = AllFiles(root);
				return Enumerable.Range(0, all.Length).Where(i => all[i].StartsWith(files)).Select(i =>
				{
					string rel = all[i].Substring(files.Length);
					return new XElement(Ns + "UpdateFileInfo",
						new XElement(Ns + "FileID", i),
						new XElement(Ns + "FileName", Path.GetFileName(rel)),
						new XElement(Ns + "Path", Path.GetDirectoryName(rel).Replace('/', '\\')),
						new XElement(Ns + "Hash", Crc32(File.ReadAllBytes(all[i])) + 1L),
						new XElement(Ns + "OverrideMode", always.Contains(rel) ? "Always" : "HashMismatch"));
				}).ToArray();
		}
		throw new NotSupportedException(op);
	}

	static uint Crc32(byte[] data)
	{
		uint crc = 0xFFFFFFFF;
		foreach (byte b in data)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		return ~crc;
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
