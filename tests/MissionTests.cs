/*
 * Each test opens the main window, chooses a mission through its dialog, and then drags parts,
 * starts and stops, or ticks the run timer by calling the form's private handlers. It then checks
 * the parts list, the pulse grid, the mission arrays, the buttons and the left picture. Run wraps
 * Start and the ticking in a Dialogs, so message boxes are closed as they appear and their texts
 * are recorded in order.
 */
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using CircuitGame;
using Xunit;

namespace CircuitGame.Tests
{
	public class MissionTests
	{
		static Component Part(frmMain form, int index)
		{
			return (Component)((ArrayList)Game.Field(form, "CList"))[index];
		}

		/// <summary>
		/// The tests tell the shown picture apart by this single colour, the top-left pixel of
		/// picBack's image.
		/// </summary>
		static Color LeftPicture(frmMain form)
		{
			return ((Bitmap)((PictureBox)Game.Field(form, "picBack")).Image).GetPixel(0, 0);
		}

		static bool Running(frmMain form)
		{
			return ((Timer)Game.Field(form, "runTimer")).Enabled;
		}

		/// <summary>Presses Start and ticks until a command ends the run.</summary>
		static Dialogs Run(frmMain form)
		{
			// The Dialogs exists before Start, so boxes raised by the click itself are also
			// answered. The loop stops once runTimer is off, or after 100 ticks, so a run that
			// never ends cannot hang the test.
			Dialogs dialogs = new Dialogs(form);
			Game.Call(form, "cmdStart_Click");
			for (int tick = 0; tick < 100 && Running(form); tick++)
				Game.Call(form, "runTimer_Tick");
			dialogs.Dispose();
			return dialogs;
		}

		[Fact]
		public void MissionSelectLoadsTheChosenMission()
		{
			using (frmMain form = Game.Open())
			{
				Game.Choose(form, "twins");

				Assert.Equal(3, ((ArrayList)Game.Field(form, "CList")).Count);
				Assert.Equal("mission-twins", Part(form, 0).r.partName);
				Assert.Equal(20, Part(form, 0).r.numblocks);
				Assert.Equal("toggle", Part(form, 1).r.partName);
				Assert.Equal(new Point(2, 8), new Point(Part(form, 1).x, Part(form, 1).y));
				Assert.True(Part(form, 1).locked);
				Assert.Equal("splitter", Part(form, 2).r.partName);
				Assert.Equal(new Point(6, 1), new Point(Part(form, 2).x, Part(form, 2).y));
				Assert.False(Part(form, 2).locked);
				// These are parallel arrays read at the same index: entry 0 pairs state 1 with img
				// and twins-run.png, while win and lose carry no argument.
				Assert.Equal(new[] { 1, 3, 4 }, (int[])Game.Field(form, "missionState"));
				Assert.Equal(new[] { "img", "win", "lose" }, (string[])Game.Field(form, "missionCmd"));
				Assert.Equal(new[] { "twins-run.png", null, null }, (string[])Game.Field(form, "missionArg"));
				Assert.Equal(Color.FromArgb(0x40, 0xa0, 0x60), LeftPicture(form));
				Assert.True(((Button)Game.Field(form, "cmdStart")).Enabled);
			}
		}

		[Fact]
		public void DragMovesUnlockedPartsOntoFreeCellsOnly()
		{
			using (frmMain form = Game.Open())
			{
				Game.Choose(form, "turn");
				Component toggle = Part(form, 1), turn = Part(form, 2);

				// Cell (4,5) maps to pixel (275,325), and the turn part moves to the free cell
				// (6,2).
				Game.Drag(form, 4, 5, 6, 2);
				Assert.Equal(new Point(6, 2), new Point(turn.x, turn.y));

				// The toggle stays at (4,7) when dragged.
				Game.Drag(form, 4, 7, 7, 7);
				Assert.Equal(new Point(4, 7), new Point(toggle.x, toggle.y));

				// Cell (4,7) is held by the toggle, so the move is refused.
				Game.Drag(form, 6, 2, 4, 7);
				Assert.Equal(new Point(6, 2), new Point(turn.x, turn.y));

				// While the run timer is on, drags leave parts where they are.
				Game.Call(form, "cmdStart_Click");
				Game.Drag(form, 6, 2, 1, 1);
				Assert.Equal(new Point(6, 2), new Point(turn.x, turn.y));
				Game.Call(form, "cmdStop_Click");
			}
		}

		[Fact]
		public void RunAsLoadedShowsTheMessageThenLoses()
		{
			using (frmMain form = Game.Open())
			{
				Game.Choose(form, "turn");

				Dialogs dialogs = Run(form);

				// Both boxes appear in order, and ShownWhileRunning stays false: each one came up
				// while runTimer was off.
				Assert.Equal(new[] { "Send the red pulse to the right port of the third row", "You lose. =(" }, dialogs.Texts);
				Assert.False(dialogs.ShownWhileRunning);
				Assert.True(((Button)Game.Field(form, "cmdStart")).Enabled);
			}
		}

		[Fact]
		public void RunWinsOnceThePartIsMovedAndChangesThePicture()
		{
			using (frmMain form = Game.Open())
			{
				Game.Choose(form, "twins");
				Game.Drag(form, 6, 1, 2, 3);

				Game.Call(form, "cmdStart_Click");
				Game.Call(form, "runTimer_Tick");
				Assert.Equal(Color.FromArgb(0xa0, 0x60, 0x40), LeftPicture(form));
				Game.Call(form, "cmdStop_Click");

				Dialogs dialogs = Run(form);

				Assert.Equal(new[] { "You win! =)" }, dialogs.Texts);
				Assert.Equal(Color.FromArgb(0x40, 0xa0, 0x60), LeftPicture(form));
			}
		}

		[Fact]
		public void StopClearsThePulsesAndEnablesStart()
		{
			using (frmMain form = Game.Open())
			{
				Game.Choose(form, "twins");
				Game.Call(form, "cmdStart_Click");
				for (int tick = 0; tick < 4; tick++)
					Game.Call(form, "runTimer_Tick");
				Assert.Contains(((Pulse[,])Game.Field(form, "grid")).Cast<Pulse>(), p => p != null);

				Game.Call(form, "cmdStop_Click");

				Assert.All(((Pulse[,])Game.Field(form, "grid")).Cast<Pulse>(), p => Assert.Null(p));
				Assert.False(Running(form));
				Assert.True(((Button)Game.Field(form, "cmdStart")).Enabled);
				Assert.False(((Button)Game.Field(form, "cmdStop")).Enabled);
				Assert.Equal(Color.FromArgb(0x40, 0xa0, 0x60), LeftPicture(form));
			}
		}

		[Fact]
		public void PulsesStepAlongTheirHeadingsAndMergeWhenTheyMeet()
		{
			using (frmMain form = Game.Open())
			{
				Pulse[,] grid = (Pulse[,])Game.Field(form, "grid");
				// R moving east and G moving west both land on (3,5) and merge into OHNOES. P
				// steps into (6,0), which B, heading north from row 0, leaves.
				grid[2, 5] = new Pulse("R", PulseHeading.PulseHeadingValue.East);
				grid[4, 5] = new Pulse("G", PulseHeading.PulseHeadingValue.West);
				grid[5, 0] = new Pulse("P", PulseHeading.PulseHeadingValue.East);
				grid[6, 0] = new Pulse("B", PulseHeading.PulseHeadingValue.North);
				grid[7, 7] = new Pulse("K", PulseHeading.PulseHeadingValue.South);

				Game.Call(form, "movePulses");

				// The field is read again, so the checks see whatever array movePulses leaves in
				// it.
				grid = (Pulse[,])Game.Field(form, "grid");
				Assert.Equal("OHNOES", grid[3, 5].desc);
				Assert.Equal("K", grid[7, 8].desc);
				Assert.Equal("P", grid[6, 0].desc);
				Assert.Equal(3, grid.Cast<Pulse>().Count(p => p != null));
			}
		}
	}
}
