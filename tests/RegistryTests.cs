/*
 * Calls the program's registry and folder helpers against the real current-user hive and temp
 * folder, then reads the results back through .NET. Each test works under a fresh GUID-named path
 * so runs never share keys or folders.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

public unsafe class RegistryTests
{
	[Fact]
	public void WriteRegistryStringCreatesTheKeyAndValue()
	{
		// Everything is written below this unique root so the finally block can delete the whole
		// tree, even when an assertion fails.
		string root = @"Software\ProgramTests\" + Guid.NewGuid().ToString("N");
		try
		{
			fixed (char* key = root + @"\Mail\Settings", name = "Folder", data = "Inbox/2026")
			{
				// 0x80000001 is the current-user root, which is why the value is read back through
				// Registry.CurrentUser below.
				Assert.Equal(1, Module1.WriteRegistryString(Native.New<CRegistry>(), (HKEY__*)0x80000001u, key, name, data));
			}
			using (RegistryKey written = Registry.CurrentUser.OpenSubKey(root + @"\Mail\Settings"))
			{
				Assert.Equal("Inbox/2026", written.GetValue("Folder"));
			}
			HKEY__* parent;
			CRegistry* registry = Native.New<CRegistry>();
			// A value name of 16384 characters is one past the registry's 16383-character limit.
			fixed (char* key = root, child = "Child", name = new string('n', 16384), data = "x")
			{
				Assert.Equal(0, Module1.RegCreateKeyExW((HKEY__*)0x80000001u, key, 0u, null, 0u, 983103u, null, &parent, null));
				Assert.Equal(0, Module1.WriteRegistryString(registry, parent, child, name, data));
			}
			// After the write, the handle stored in the object's first field is not a key that can
			// be closed, so RegCloseKey returns 6.
			Assert.Equal(6, Module1.RegCloseKey(*(int*)registry));
			Assert.Equal(0, Module1.RegCloseKey(parent));
		}
		finally
		{
			Registry.CurrentUser.DeleteSubKeyTree(root, false);
		}
	}

	[Fact]
	public void CreateDirectoryReportsExistingAndMissingParents()
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		fixed (char* folder = path, orphan = Path.Combine(path + "-missing", "child"))
		{
			// The first call creates the folder, the second finds it already there, and the third
			// fails because its parent folder does not exist.
			Assert.NotEqual(0, Module1.CreateDirectory(folder, null));
			Assert.True(Directory.Exists(path));
			Assert.Equal(0, Module1.CreateDirectory(folder, null));
			Assert.Equal(183u, Module1.GetLastError());
			Assert.Equal(0, Module1.CreateDirectory(orphan, null));
			Assert.Equal(3u, Module1.GetLastError());
		}
		Directory.Delete(path);
	}
}
