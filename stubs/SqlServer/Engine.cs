// Stand-in for SQL Server: translates the T-SQL forms the project sends into SQLite and writes the answers as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

class Engine
{
	public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	const string Fixed = "ilbfd"; // int, bigint, bit, float, datetime as INTN / BITN / FLTN / DATETIMN
	static readonly byte[] FixedType = { 0x26, 0x26, 0x68, 0x6D, 0x6F }, FixedSize = { 4, 8, 1, 8, 8 };
	static SqliteConnection Db;
	static readonly Regex Lex = new Regex(@"--[^\n]*|/\*[\s\S]*?\*/|'(?:[^']|'')*'|""[^""]*""|\[(?:[^\]]|\]\])*\]|\d+\.\d+(?:[eE][-+]?\d+)?|[\w@#$]+|<>|[<>!]=|\|\||\S");
	static readonly HashSet<string> Starts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "IF", "ELSE", "BEGIN", "END", "READTEXT", "UPDATETEXT", "CREATE", "DROP", "ALTER" };
	static readonly HashSet<string> Clauses = new HashSet<string> { "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "LIMIT", "UNION", "EXCEPT", "INTERSECT" };

	BinaryWriter W;
	Dictionary<string, object> Vars;
	int DoneToken;
	long Mark;

	public static void Open(string file)
	{
		SqliteFunction.RegisterFunction(typeof(DataLength));
		SqliteFunction.RegisterFunction(typeof(TypeName));
		SqliteFunction.RegisterFunction(typeof(TypeLength));
		Db = new SqliteConnection("Data Source=" + file);
		Db.Open();
		// sysobjects here lists only the SQLite tables, each with xtype 'U ', and syscolumns gives
		// the declared type text as xusertype and 0 as number, unlike SQL Server, where sysobjects
		// also holds views, procedures and other objects and xusertype is a numeric type id.
		new SqliteCommand("CREATE TEMP VIEW sysobjects AS SELECT rowid AS id, name, 'U ' AS xtype FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%';" +
			"CREATE TEMP VIEW syscolumns AS SELECT o.id AS id, p.name AS name, p.type AS xusertype, TYPE_LENGTH(p.type) AS length, 0 AS number, p.cid + 1 AS colid FROM sysobjects o, pragma_table_info(o.name) p", Db).ExecuteNonQuery();
	}

	public static void Run(BinaryWriter w, string sql, Dictionary<string, object> vars, bool rpc, string fail = null)
	{
		var e = new Engine { W = w, Vars = vars, DoneToken = rpc ? 0xFF : 0xFD };
		int status = 0;
		try
		{
			if (fail != null) throw new Exception(fail);
			var u = Split(sql);
			for (int i = 0; i < u.Count; ) i = e.Exec(u, i, true);
		}
		catch (Exception x)
		{
			w.Flush();
			w.BaseStream.SetLength(e.Mark); // drop a half-written answer
			w.BaseStream.Position = e.Mark;
			var m = new MemoryStream();
			var b = new BinaryWriter(m);
			// Every failure, whatever its cause, goes out as error number 50000 with state 1 and
			// class 16 and the exception's message, unlike SQL Server, which sends the number and
			// text of the actual error.
			b.Write(50000); b.Write((byte)1); b.Write((byte)16);
			string msg = Regex.Replace(x.Message, @"^SQLite error\s+", "");
			b.Write((ushort)msg.Length); b.Write(Encoding.Unicode.GetBytes(msg));
			Program.BV(b, "SqlServer"); Program.BV(b, ""); b.Write(1);
			w.Write((byte)0xAA); w.Write((ushort)m.Length); w.Write(m.ToArray());
			status = 2;
		}
		if (rpc) { w.Write((byte)0x79); w.Write(0); }
		Done(w, rpc ? 0xFE : 0xFD, status, 0, 0);
	}

	public static void Done(BinaryWriter w, int token, int status, int cmd, long count)
	{
		w.Write((byte)token); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count);
	}

	// Splits a batch into statements and the IF / ELSE / BEGIN / END words that steer them.
	static List<List<string>> Split(string sql)
	{
		var units = new List<List<string>>();
		List<string> cur = null;
		int depth = 0, cases = 0;
		string prev = "";
		foreach (Match m in Lex.Matches(sql))
		{
			string x = m.Value, u = x.ToUpperInvariant();
			if (x.StartsWith("--") || x.StartsWith("/*")) continue;
			if (x == ";" && depth == 0) { cur = null; continue; }
			bool inCase = cases > 0;
			if (u == "CASE") cases++; else if (u == "END" && cases > 0) cases--;
			bool start = depth == 0 && !inCase && Starts.Contains(u) && !(cur != null && (
				u == "SELECT" && (prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || cur[0].ToUpperInvariant() == "INSERT" && !cur.Any(t => t.ToUpperInvariant() == "VALUES"))
				|| u == "IF" && cur.Count == 2 && (cur[0].ToUpperInvariant() == "DROP" || cur[0].ToUpperInvariant() == "CREATE")));
			if (start || cur == null) units.Add(cur = new List<string>());
			cur.Add(x);
			depth += x == "(" ? 1 : x == ")" ? -1 : 0;
			prev = u;
		}
		return units;
	}

	int Exec(List<List<string>> u, int i, bool run)
	{
		var t = u[i];
		string k = t[0].ToUpperInvariant();
		if (k == "BEGIN" && t.Count == 1)
		{
			for (i++; !(u[i].Count == 1 && u[i][0].ToUpperInvariant() == "END"); ) i = Exec(u, i, run);
			return i + 1;
		}
		if (k == "IF")
		{
			bool c = run && Truth(t.Skip(1));
			i = Exec(u, i + 1, c);
			if (i < u.Count && u[i][0].ToUpperInvariant() == "ELSE") i = Exec(u, i + 1, run && !c);
			return i;
		}
		if (run) Statement(t);
		return i + 1;
	}

	bool Truth(IEnumerable<string> cond)
	{
		var t = new[] { "SELECT", "CASE", "WHEN" }.Concat(cond).Concat(new[] { "THEN", "1", "ELSE", "0", "END" }).ToList();
		bool r = false;
		Translate(t);
		Query(t, q => r = q.Read() && Convert.ToInt64(q.GetValue(0)) != 0);
		return r;
	}

	void Statement(List<string> t)
	{
		string k = t[0].ToUpperInvariant();
		if (k == "DECLARE")
		{
			for (int i = 1; i < t.Count; i++)
				if (t[i][0] == '@' && (i == 1 || t[i - 1] == ",")) Vars[t[i]] = DBNull.Value;
			return;
		}
		if (k == "READTEXT" || k == "UPDATETEXT") t = Text(t, k == "READTEXT");
		var assign = Translate(t);
		Mark = W.BaseStream.Length;
		int cmd = k == "SELECT" || k == "READTEXT" ? 0xC1 : k == "INSERT" ? 0xC3 : k == "DELETE" ? 0xC4 : k == "UPDATE" || k == "UPDATETEXT" ? 0xC5 : 0;
		Query(t, r =>
		{
			int n = r.FieldCount, count = r.RecordsAffected;
			if (n > 0)
			{
				var kinds = Enumerable.Range(0, n).Select(i => Kind(r.GetFieldType(i))).ToArray();
				var decl = Enumerable.Range(0, n).Select(i => r.GetDataTypeName(i) ?? "").ToArray();
				var rows = new List<object[]>();
				while (r.Read()) { var a = new object[n]; r.GetValues(a); rows.Add(a); }
				count = rows.Count;
				for (int i = 0; i < n; i++)
					if (kinds[i] == 'l' && decl[i].IndexOf("bigint", StringComparison.OrdinalIgnoreCase) < 0
						&& rows.All(a => a[i] is DBNull || (long)a[i] >= int.MinValue && (long)a[i] <= int.MaxValue)) kinds[i] = 'i';
				if (assign.Count > 0)
					for (int i = 0; i < assign.Count && rows.Count > 0; i++) Vars[assign[i]] = rows[rows.Count - 1][i];
				else
				{
					W.Write((byte)0x81); W.Write((ushort)n);
					for (int i = 0; i < n; i++)
					{
						W.Write(0); W.Write((ushort)1);
						switch (kinds[i])
						{
							case 'x': W.Write((byte)0xA5); W.Write((ushort)0xFFFF); break;
							case 's': W.Write((byte)0xE7); W.Write((ushort)0xFFFF); W.Write(Collation); break;
							default: W.Write(FixedType[Fixed.IndexOf(kinds[i])]); W.Write(FixedSize[Fixed.IndexOf(kinds[i])]); break;
						}
						Program.BV(W, r.GetName(i));
					}
					foreach (var a in rows)
					{
						W.Write((byte)0xD1);
						for (int i = 0; i < n; i++) Write(kinds[i], a[i]);
					}
				}
			}
			Done(W, DoneToken, 1 | (cmd != 0 ? 0x10 : 0), cmd, Math.Max(count, 0));
		});
	}

	static char Kind(Type t)
	{
		return t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(object) ? 'i' : t == typeof(long) ? 'l' : t == typeof(bool) ? 'b'
			: t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? 'f' : t == typeof(DateTime) ? 'd' : t == typeof(byte[]) ? 'x' : 's';
	}

	void Write(char kind, object v)
	{
		if (kind == 'x' || kind == 's')
		{
			if (v is DBNull) { W.Write(ulong.MaxValue); return; }
			var b = kind == 'x' ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
			W.Write((ulong)b.Length);
			if (b.Length > 0) { W.Write(b.Length); W.Write(b); }
			W.Write(0);
			return;
		}
		if (v is DBNull) { W.Write((byte)0); return; }
		W.Write(FixedSize[Fixed.IndexOf(kind)]);
		if (kind == 'i') W.Write(Convert.ToInt32(v));
		else if (kind == 'l') W.Write(Convert.ToInt64(v));
		else if (kind == 'b') W.Write(Convert.ToBoolean(v));
		else if (kind == 'f') W.Write(Convert.ToDouble(v));
		else { var d = (DateTime)v; W.Write((d.Date - new DateTime(1900, 1, 1)).Days); W.Write((int)(d.TimeOfDay.Ticks * 3 / 100000)); }
	}

	void Query(List<string> t, Action<SqliteDataReader> f)
	{
		using (var c = new SqliteCommand(string.Join(" ", t), Db))
		{
			foreach (var x in t.Distinct())
				if (x[0] == '@' && Vars.ContainsKey(x)) c.Parameters.AddWithValue(x, Vars[x]);
			using (var r = c.ExecuteReader()) f(r);
		}
	}

	// READTEXT t.col ptr offset size / UPDATETEXT t.col ptr offset delete [data]; TEXTPTR gives the rowid.
	static List<string> Text(List<string> t, bool read)
	{
		int j = 2;
		while (t[j] == ".") j += 2;
		string tb = string.Join("", t.GetRange(1, j - 3)), c = t[j - 1], p = t[j], o = t[j + 1], n = t[j + 2];
		string sql;
		if (read) sql = string.Format("SELECT substr({0}, {1} + 1, {2}) FROM {3} WHERE rowid = {4}", c, o, n, tb, p);
		else
		{
			bool on = o.ToUpperInvariant() == "NULL", dn = n.ToUpperInvariant() == "NULL";
			string off = on ? "length(" + c + ")" : o, del = on ? "0" : dn ? "length(" + c + ") - " + o : n;
			string data = t.Count > j + 3 ? string.Join(" ", t.Skip(j + 3)) : "''";
			sql = string.Format("UPDATE {0} SET {1} = CAST(substr({1}, 1, {2}) || {3} || substr({1}, {2} + {4} + 1) AS BLOB) WHERE rowid = {5}", tb, c, off, data, del, p);
		}
		return Split(sql)[0];
	}

	// Generic rewrites in place; returns the @variables a SELECT assigns, in column order.
	static List<string> Translate(List<string> t)
	{
		for (int i = 0; i < t.Count; i++)
		{
			string u = t[i].ToUpperInvariant();
			bool call = i + 1 < t.Count && t[i + 1] == "(";
			if (u == "MAX" && i > 0 && t[i - 1] == "(" && i + 1 < t.Count && t[i + 1] == ")") t[i] = "-1";
			else if (Regex.IsMatch(t[i], "^0[xX][0-9a-fA-F]*$")) t[i] = "x'" + t[i].Substring(2) + "'";
			else if (u == "N" && i + 1 < t.Count && t[i + 1][0] == '\'') t.RemoveAt(i--);
			else if (u == "TEXTPTR" && call) { t.RemoveRange(i, Close(t, i + 1) - i + 1); t.Insert(i, "rowid"); }
			else if (u == "OBJECT_ID" && call) { t.RemoveAt(i); t.InsertRange(i + 1, "SELECT id FROM sysobjects WHERE name =".Split(' ')); }
			else if (u == "TOP" && i > 0 && (t[i - 1].ToUpperInvariant() == "SELECT" || t[i - 1].ToUpperInvariant() == "DISTINCT"))
			{
				string n = t[i + (call ? 2 : 1)];
				t.RemoveRange(i, call ? 4 : 2);
				int e = i;
				for (int d = 0; e < t.Count && (d > 0 || t[e] != ")"); e++) d += t[e] == "(" ? 1 : t[e] == ")" ? -1 : 0;
				t.InsertRange(e, new[] { "LIMIT", n });
				i--;
			}
			else if (u == "CONVERT" && call)
			{
				int e = Close(t, i + 1), c = i + 2;
				for (int d = 0; d > 0 || t[c] != ","; c++) d += t[c] == "(" ? 1 : t[c] == ")" ? -1 : 0;
				var type = t.GetRange(i + 2, c - i - 2);
				var expr = t.GetRange(c + 1, e - c - 1);
				t.RemoveRange(i, e - i + 1);
				t.InsertRange(i, new[] { "CAST", "(" }.Concat(expr).Concat(new[] { "AS" }).Concat(type).Concat(new[] { ")" }));
			}
		}
		var assign = new List<string>();
		if (t[0].ToUpperInvariant() == "UPDATE") // SET [t].[col] = ... : SQLite takes the bare column
			for (int i = 2; i + 3 < t.Count && t[i].ToUpperInvariant() != "WHERE"; i++)
				if ((t[i - 1].ToUpperInvariant() == "SET" || t[i - 1] == ",") && t[i + 1] == "." && t[i + 3] == "=") t.RemoveRange(i, 2);
		if (t[0].ToUpperInvariant() != "SELECT") return assign;
		int s = t.Count > 1 && t[1].ToUpperInvariant() == "DISTINCT" ? 2 : 1;
		var o = t.GetRange(0, s);
		for (int i = s, d = 0, st = s; ; i++)
		{
			if (i < t.Count && (d > 0 || t[i] != "," && !Clauses.Contains(t[i].ToUpperInvariant())))
			{
				d += t[i] == "(" ? 1 : t[i] == ")" ? -1 : 0;
				continue;
			}
			var item = t.GetRange(st, i - st);
			if (item.Count > 2 && item[1] == "=" && (item[0][0] == '\'' || item[0][0] == '@'))
			{
				if (item[0][0] == '@') assign.Add(item[0]);
				else item.AddRange(new[] { "AS", "[" + item[0].Trim('\'') + "]" });
				item.RemoveRange(0, 2);
			}
			o.AddRange(item);
			if (i == t.Count || t[i] != ",") { o.AddRange(t.Skip(i)); break; }
			o.Add(",");
			st = i + 1;
		}
		t.Clear();
		t.AddRange(o);
		return assign;
	}

	static int Close(List<string> t, int i)
	{
		for (int d = 0; ; i++)
			if ((d += t[i] == "(" ? 1 : t[i] == ")" ? -1 : 0) == 0) return i;
	}
}

[SqliteFunction(Name = "DATALENGTH", Arguments = 1, FuncType = FunctionType.Scalar)]
class DataLength : SqliteFunction
{
	/// <summary>
	/// Text counts two bytes per character and any other non-binary value is measured by its string
	/// form, unlike SQL Server, where DATALENGTH of varchar counts one byte per character for
	/// single-byte collations and of an int gives 4.
	/// </summary>
	public override object Invoke(object[] a) { return a[0] is DBNull ? null : a[0] is byte[] ? ((byte[])a[0]).Length : (object)(2 * a[0].ToString().Length); }
}

[SqliteFunction(Name = "TYPE_NAME", Arguments = 1, FuncType = FunctionType.Scalar)]
class TypeName : SqliteFunction
{
	/// <summary>
	/// Takes a declared type's text, such as syscolumns.xusertype here, and returns its lower-case
	/// name before any '(', unlike SQL Server's TYPE_NAME, which takes a numeric type id.
	/// </summary>
	public override object Invoke(object[] a) { return a[0].ToString().Split('(')[0].Trim().ToLowerInvariant(); }
}

// syscolumns.length: bytes of a column's declared type, -1 for (max).
[SqliteFunction(Name = "TYPE_LENGTH", Arguments = 1, FuncType = FunctionType.Scalar)]
class TypeLength : SqliteFunction
{
	public override object Invoke(object[] a)
	{
		string t = a[0].ToString().ToLowerInvariant();
		var m = Regex.Match(t, @"\(\s*(-?\d+)");
		int n = m.Success ? int.Parse(m.Groups[1].Value) : t.Contains("bigint") || t.Contains("date") || t.Contains("float") ? 8 : t.Contains("bit") ? 1 : t.Contains("int") ? 4 : 16;
		return n > 0 && t.StartsWith("n") ? 2 * n : n;
	}
}
