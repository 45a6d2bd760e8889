using System;
using System.IO;
using System.Reflection;
using CircuitGame;

namespace CircuitGame.Tests
{
	/// <summary>
	/// Opens the main window as Main does, from the repository root where data/ and gfx/ lie,
	/// and reaches its private members.
	/// </summary>
	static class Game
	{
		public static frmMain Open()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "data/part-list.txt")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
			Environment.CurrentDirectory = dir;
			frmMain form = new frmMain();
			form.Show();
			return form;
		}

		public static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
		}
	}
}
