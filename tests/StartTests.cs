/*
 * Checks that opening the main window fills RCList with the part templates in file order: three of
 * them, with their names, block offsets, code rows and image size. Test parallelization is off for
 * the assembly because every test moves the process's current directory and opens its own forms.
 */
using System.Collections;
using System.Drawing;
using CircuitGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CircuitGame.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainWindowLoadsEveryPartTemplate()
		{
			using (frmMain form = Game.Open())
			{
				ArrayList parts = (ArrayList)Game.Field(form, "RCList");
				Assert.Equal(3, parts.Count);

				RefComponent turn = (RefComponent)parts[0];
				Assert.Equal("turn-right", turn.partName);
				Assert.Equal(new[] { new Point(0, 0) }, turn.blocks);
				Assert.Equal("Sr", turn.code[0].outputVals);

				RefComponent splitter = (RefComponent)parts[1];
				Assert.Equal("splitter", splitter.partName);
				Assert.Equal(2, splitter.numblocks);
				Assert.Equal(new[] { new Point(0, 0), new Point(0, 1) }, splitter.blocks);
				Assert.Equal("XD", splitter.code[1].inputVals);
				Assert.Equal("DrDr", splitter.code[1].outputVals);
				Assert.Equal(-1, splitter.code[1].startState);
				// The image is 50 by 100, one 50-pixel cell per block: the splitter's two blocks
				// stack vertically.
				Assert.Equal(new Size(50, 100), splitter.image.Size);

				RefComponent toggle = (RefComponent)parts[2];
				Assert.Equal("toggle", toggle.partName);
				Assert.Equal(2, toggle.code.Length);
				Assert.Equal(1, toggle.code[1].startState);
				Assert.Equal(0, toggle.code[1].endState);
			}
		}
	}
}
