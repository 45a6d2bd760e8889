/*
 * Tests TuringRow alone, without a form: how inputsMatch compares a pattern with the inputs one
 * character at a time, and how getOutput reads its output slots.
 */
using CircuitGame;
using Xunit;

namespace CircuitGame.Tests
{
	public class TuringRowTests
	{
		[Fact]
		public void InputsMatchColoursEmptyCellsAndWildcards()
		{
			// A letter matches only itself, X matches only X, and a string of another length
			// fails.
			TuringRow exact = new TuringRow(0, "RGX", "XXX", 0);
			Assert.True(exact.inputsMatch("RGX"));
			Assert.False(exact.inputsMatch("RBX"));
			Assert.False(exact.inputsMatch("RGK"));
			Assert.False(exact.inputsMatch("RG"));

			TuringRow d = new TuringRow(0, "D", "X", 0);
			Assert.True(d.inputsMatch("B"));
			Assert.False(d.inputsMatch("K"));
			Assert.False(d.inputsMatch("X"));

			TuringRow s = new TuringRow(0, "S", "X", 0);
			Assert.True(s.inputsMatch("K"));
			Assert.False(s.inputsMatch("P"));
			Assert.False(s.inputsMatch("X"));

			TuringRow any = new TuringRow(0, "*", "X", 0);
			Assert.True(any.inputsMatch("X"));
			Assert.True(any.inputsMatch("P"));
		}

		[Fact]
		public void GetOutputReadsPackedSlotsAndCopiesInputColours()
		{
			// Output slots are packed with no fixed width: X takes one character and the rest take
			// two. Slot 0 (X) gives null, slot 1 (Pu) gives P heading north, slot 2 (Dd) gives G,
			// the second input, heading south, and slot 3 (Sl) gives K, the first input, heading
			// west.
			TuringRow row = new TuringRow(0, "**", "XPuDdSl", 0);

			Assert.Null(row.getOutput(0, "KG"));

			Pulse p = row.getOutput(1, "KG");
			Assert.Equal("P", p.desc);
			Assert.Equal(PulseHeading.PulseHeadingValue.North, p.head);

			Pulse d = row.getOutput(2, "KG");
			Assert.Equal("G", d.desc);
			Assert.Equal(PulseHeading.PulseHeadingValue.South, d.head);

			Pulse s = row.getOutput(3, "KG");
			Assert.Equal("K", s.desc);
			Assert.Equal(PulseHeading.PulseHeadingValue.West, s.head);
		}
	}
}
