/*
 * Checks FileAssociater and ESSOInstallHelper against the live HKEY_CLASSES_ROOT hive, so the
 * tests need rights to write there and leave the .h3a and .h3b keys behind. Value reads a key's
 * default value, or null when the key is absent; Set overwrites it.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using InstallActions;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class InstallActionsTests
	{
		static string Value(string key) { using (var k = Registry.ClassesRoot.OpenSubKey(key)) return k == null ? null : (string)k.GetValue(""); }
		static void Set(string key, string value) { using (var k = Registry.ClassesRoot.CreateSubKey(key)) k.SetValue("", value); }

		[Fact]
		public void AssociateFile_writes_extension_command_and_icon()
		{
			FileAssociater.AssociateFile("/opt/app/App.exe", ".h3a", "H3.TestA", "Тест", 2);
			Assert.Equal("H3.TestA", Value(".h3a"));
			Assert.Equal("Тест", Value("H3.TestA"));
			// The command quotes both the program path and the %1 argument; the icon entry is the
			// path, a comma, and the icon index.
			Assert.Equal("\"/opt/app/App.exe\" \"%1\"", Value(@"H3.TestA\shell\Open\command"));
			Assert.Equal("/opt/app/App.exe,2", Value(@"H3.TestA\DefaultIcon"));
		}

		[Fact]
		public void AssociateFileIfNeed_repairs_taken_extension_and_changed_command()
		{
			FileAssociater.AssociateFile("/opt/app/App.exe", ".h3b", "H3.TestB", "Тест", 1);
			// Both the extension's ProgID and the open command are overwritten, and
			// AssociateFileIfNeed must restore each of them.
			Set(".h3b", "Other.Prog");
			Set(@"H3.TestB\shell\Open\command", "other %1");
			FileAssociater.AssociateFileIfNeed("/opt/app/App.exe", ".h3b", "H3.TestB", "Тест", 1);
			Assert.Equal("H3.TestB", Value(".h3b"));
			Assert.Equal("\"/opt/app/App.exe\" \"%1\"", Value(@"H3.TestB\shell\Open\command"));
		}

		[Fact]
		public void Install_without_TARGETDIR_throws()
		{
			// An InstallContext with no parameters lacks TARGETDIR, and the error message names
			// it.
			var h = new ESSOInstallHelper { Context = new InstallContext() };
			var ex = Assert.Throws<Exception>(() => h.Install(new Hashtable()));
			Assert.Contains("TARGETDIR", ex.Message);
		}
	}
}
