// Stand-in for BrendanGrant.Helpers.FileAssociation: file-extension and ProgID entries under HKEY_CLASSES_ROOT.
using System;
using System.Linq;
using Microsoft.Win32;

namespace BrendanGrant.Helpers.FileAssociation
{
	/// <summary>
	/// Only None exists in this stub. The library's PerceivedTypes also lists kinds such as Text,
	/// Image and Audio.
	/// </summary>
	public enum PerceivedTypes { None }

	public class ProgramVerb
	{
		public ProgramVerb(string name, string command) { Name = name; Command = command; }
		public string Name { get; private set; }
		public string Command { get; private set; }
	}

	public class ProgramIcon
	{
		public ProgramIcon(string path, int index) { Path = path; Index = index; }
		public string Path { get; private set; }
		public int Index { get; private set; }
	}

	public abstract class ClassesRootKey
	{
		protected readonly string name;
		protected ClassesRootKey(string name) { this.name = name; }
		protected RegistryKey Open(string sub = "") { return Registry.ClassesRoot.CreateSubKey(name + sub); }
		protected string Read(string sub) { using (var k = Registry.ClassesRoot.OpenSubKey(name + sub)) return k == null ? null : k.GetValue("") as string; }
		public bool Exists { get { using (var k = Registry.ClassesRoot.OpenSubKey(name)) return k != null; } }
		public void Delete() { Registry.ClassesRoot.DeleteSubKeyTree(name); }
	}

	// HKCR\<extension>: its default value names the ProgID.
	public class FileAssociationInfo : ClassesRootKey
	{
		public FileAssociationInfo(string extension) : base(extension) { }
		public string ProgID { get { return Read(""); } }
		public void Create(string progId) { using (var k = Open()) k.SetValue("", progId); }
		public PerceivedTypes PerceivedType
		{
			set { using (var k = Open()) if (value == PerceivedTypes.None) k.DeleteValue("PerceivedType", false); else k.SetValue("PerceivedType", value.ToString().ToLower()); }
		}
	}

	// HKCR\<ProgID>: description, DefaultIcon "path,index" and shell\<verb>\command.
	public class ProgramAssociationInfo : ClassesRootKey
	{
		public ProgramAssociationInfo(string progId) : base(progId) { }

		public ProgramVerb[] Verbs
		{
			get
			{
				using (var k = Registry.ClassesRoot.OpenSubKey(name + "\\shell"))
					return k == null ? new ProgramVerb[0] : k.GetSubKeyNames().Select(v => new ProgramVerb(v, Read("\\shell\\" + v + "\\command"))).ToArray();
			}
		}

		public ProgramIcon DefaultIcon
		{
			get
			{
				var s = Read("\\DefaultIcon");
				if (s == null) return null;
				var i = s.LastIndexOf(',');
				return i < 0 ? new ProgramIcon(s, 0) : new ProgramIcon(s.Substring(0, i), int.Parse(s.Substring(i + 1)));
			}
			set { using (var k = Open("\\DefaultIcon")) k.SetValue("", value.Path + "," + value.Index); }
		}

		public void Create(string description, ProgramVerb verb)
		{
			using (var k = Open()) k.SetValue("", description);
			using (var k = Open("\\shell\\" + verb.Name + "\\command")) k.SetValue("", verb.Command);
		}
	}
}
