using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CircuitGame;

namespace CircuitGame.Tests
{
	/// <summary>
	/// Opens the main window as Main does, from the repository root where data/ and gfx/ lie,
	/// reaches its private members and plays the player's mouse.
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

		public static void Call(frmMain form, string handler, object e = null)
		{
			MethodInfo method = typeof(frmMain).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
			method.Invoke(form, method.GetParameters().Length == 0 ? null : new object[] { null, e ?? EventArgs.Empty });
		}

		/// <summary>Chooses a mission through the Mission Select dialog, as its button does.</summary>
		public static void Choose(frmMain form, string mission)
		{
			using (new Dialogs(form, dialog =>
			{
				((ListBox)Field(dialog, "lstMissions")).SelectedItem = mission;
				((Button)Field(dialog, "cmdSelect")).PerformClick();
			}))
				Call(form, "cmdLevelSelect_Click");
		}

		/// <summary>Drags with the left button from one board cell to another.</summary>
		public static void Drag(frmMain form, int fromX, int fromY, int toX, int toY)
		{
			Call(form, "picMain_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, fromX * 50 + 75, fromY * 50 + 75, 0));
			Call(form, "picMain_MouseMove", new MouseEventArgs(MouseButtons.Left, 0, toX * 50 + 75, toY * 50 + 75, 0));
			Call(form, "picMain_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, toX * 50 + 75, toY * 50 + 75, 0));
		}
	}

	/// <summary>
	/// Answers the modal forms that open while it lives: a timer of the UI thread runs inside
	/// their modal loop. Message boxes are read and closed; other forms go to the answer given.
	/// </summary>
	class Dialogs : IDisposable
	{
		public List<string> Texts = new List<string>();
		public bool ShownWhileRunning;
		Timer timer = new Timer();

		public Dialogs(frmMain main, Action<Form> answer = null)
		{
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (f == main || !f.Visible)
						continue;
					if (answer != null && f is MissionSelect)
					{
						answer(f);
						continue;
					}
					Texts.Add((string)Game.Field(f, "msgbox_text"));
					ShownWhileRunning |= ((Timer)Game.Field(main, "runTimer")).Enabled;
					f.Close();
				}
			};
			timer.Start();
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
