// Stand-in for SQL Server: a TDS 7.4 server on 127.0.0.1 (no encryption) that hands each SQL batch and RPC to SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
	static readonly object Gate = new object();

	static void Main(string[] args)
	{
		Engine.Open(args[1]);
		var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
		listener.Start();
		Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + args[0] + ", database " + args[1]);
		for (;;)
		{
			var client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		using (var s = client.GetStream())
			try
			{
				for (;;)
				{
					int type;
					var d = Read(s, out type);
					if (d == null) return;
					var ms = new MemoryStream();
					var w = new BinaryWriter(ms);
					if (type == 0x12) // pre-login: version 11.0, encryption not supported, no instance, no MARS
						w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2, 0, 0 });
					else if (type == 0x10) // login7: any login is accepted
					{
						Tok(w, 0xE3, b => { b.Write((byte)1); BV(b, "master"); BV(b, ""); });
						Tok(w, 0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(Engine.Collation); b.Write((byte)0); });
						Tok(w, 0xAD, b => { b.Write((byte)1); b.Write(new byte[] { 0x74, 0, 0, 4 }); BV(b, "SqlServer"); b.Write(new byte[] { 11, 0, 0, 0 }); });
						Tok(w, 0xE3, b => { b.Write((byte)4); BV(b, "4096"); BV(b, ""); });
						Engine.Done(w, 0xFD, 0, 0, 0);
					}
					else if (type == 1 || type == 3)
						lock (Gate)
							try { Request(w, d, type == 3); }
							catch (Exception x) { ms.SetLength(0); Engine.Run(w, null, null, false, x.Message); } // an RPC it cannot read
					else if (type == 6) // attention
						Engine.Done(w, 0xFD, 0x20, 0, 0);
					else // transaction manager requests and the rest
						Engine.Run(w, null, null, false, "TDS request type " + type + " not supported");
					Send(s, ms.ToArray());
				}
			}
			catch (Exception) { } // the client went away
	}

	static void Request(BinaryWriter w, byte[] d, bool rpc)
	{
		int p = BitConverter.ToInt32(d, 0); // skip ALL_HEADERS
		var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (!rpc)
		{
			Engine.Run(w, Encoding.Unicode.GetString(d, p, d.Length - p), vars, false);
			return;
		}
		int n = BitConverter.ToUInt16(d, p);
		string proc = n == 0xFFFF ? "#" + BitConverter.ToUInt16(d, p + 2) : Encoding.Unicode.GetString(d, p + 2, n * 2);
		p += (n == 0xFFFF ? 4 : 2 + n * 2) + 2;
		var values = new List<object>();
		while (p < d.Length && d[p] != 0xFF && d[p] != 0x80)
		{
			n = d[p++];
			string name = Encoding.Unicode.GetString(d, p, n * 2);
			p += n * 2 + 1;
			object v = Value(d, ref p);
			if (values.Count >= 2) vars[name] = v;
			values.Add(v);
		}
		// Only sp_executesql, by name or as #10, is run; any other procedure is answered with an
		// error instead of being executed, and no output parameter values are ever sent back,
		// unlike SQL Server.
		bool known = proc == "#10" || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
		Engine.Run(w, known ? values[0] as string : null, vars, true, known ? null : "Procedure not supported: " + proc);
	}

	// One RPC parameter value (TYPE_INFO + data) as a .NET value, DBNull for NULL.
	static object Value(byte[] d, ref int p)
	{
		int t = d[p++];
		if (t == 0xA5 || t == 0xAD || t == 0xA7 || t == 0xAF || t == 0xE7 || t == 0xEF)
		{
			int max = BitConverter.ToUInt16(d, p);
			p += t == 0xA5 || t == 0xAD ? 2 : 7;
			var m = new MemoryStream();
			if (max == 0xFFFF)
			{
				p += 8;
				if (BitConverter.ToUInt64(d, p - 8) == ulong.MaxValue) return DBNull.Value;
				for (int k; (k = BitConverter.ToInt32(d, p)) > 0; p += k) m.Write(d, p += 4, k);
				p += 4;
			}
			else
			{
				int k = BitConverter.ToUInt16(d, p);
				p += 2;
				if (k == 0xFFFF) return DBNull.Value;
				m.Write(d, p, k);
				p += k;
			}
			var b = m.ToArray();
			// Text of these two types is decoded with Encoding.Default, and the collation skipped
			// above plays no part, unlike SQL Server, which uses the collation's code page.
			return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : t == 0xA7 || t == 0xAF ? (object)Encoding.Default.GetString(b) : b;
		}
		p++; // maxlen
		int prec = t == 0x6A || t == 0x6C ? d[p++] : 0, scale = t == 0x6A || t == 0x6C ? d[p++] : 0;
		int len = d[p++];
		int at = p;
		p += len;
		if (len == 0) return DBNull.Value;
		switch (t)
		{
			case 0x26: return len == 1 ? d[at] : len == 2 ? BitConverter.ToInt16(d, at) : len == 4 ? BitConverter.ToInt32(d, at) : (object)BitConverter.ToInt64(d, at);
			case 0x68: return d[at] != 0;
			case 0x6D: return len == 4 ? BitConverter.ToSingle(d, at) : BitConverter.ToDouble(d, at);
			case 0x24: var g = new byte[16]; Array.Copy(d, at, g, 0, 16); return new Guid(g);
			case 0x6F: return len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, at)).AddMinutes(BitConverter.ToUInt16(d, at + 2))
				: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, at)).AddTicks(BitConverter.ToUInt32(d, at + 4) * 100000L / 3);
			case 0x6A: case 0x6C: var m = new byte[16]; Array.Copy(d, at + 1, m, 0, len - 1);
				return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), d[at] == 0, (byte)scale);
		}
		throw new NotSupportedException("Parameter type 0x" + t.ToString("X2") + " not supported");
	}

	static byte[] Read(Stream s, out int type)
	{
		var ms = new MemoryStream();
		var h = new byte[8];
		do
		{
			if (!Fill(s, h)) { type = 0; return null; }
			var b = new byte[(h[2] << 8 | h[3]) - 8];
			if (!Fill(s, b)) { type = 0; return null; }
			ms.Write(b, 0, b.Length);
		} while ((h[1] & 1) == 0);
		type = h[0];
		return ms.ToArray();
	}

	static bool Fill(Stream s, byte[] b)
	{
		for (int n = 0, k; n < b.Length; n += k)
			if ((k = s.Read(b, n, b.Length - n)) <= 0) return false;
		return true;
	}

	static void Send(Stream s, byte[] d)
	{
		for (int o = 0, id = 1; ; o += 4088, id++)
		{
			int n = Math.Min(4088, d.Length - o);
			bool last = o + n >= d.Length;
			s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0 }, 0, 8);
			s.Write(d, o, n);
			if (last) return;
		}
	}

	static void Tok(BinaryWriter w, int token, Action<BinaryWriter> body)
	{
		var m = new MemoryStream();
		body(new BinaryWriter(m));
		w.Write((byte)token);
		w.Write((ushort)m.Length);
		w.Write(m.ToArray());
	}

	public static void BV(BinaryWriter w, string s)
	{
		w.Write((byte)s.Length);
		w.Write(Encoding.Unicode.GetBytes(s));
	}
}
