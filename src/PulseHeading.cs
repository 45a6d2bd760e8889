/*
 * Converts the one-letter direction codes u, d, l and r into the headings used to move and rotate
 * pulses.
 */
namespace CircuitGame
{
	public class PulseHeading
	{
		public enum PulseHeadingValue{North, South, East, West};
		public static PulseHeading.PulseHeadingValue strToHeading(string str)
		{
			switch(str)
			{
				case "u":
					return PulseHeading.PulseHeadingValue.North;
				case "d":
					return PulseHeading.PulseHeadingValue.South;
				case "l":
					return PulseHeading.PulseHeadingValue.West;
				case "r":
					return PulseHeading.PulseHeadingValue.East;
			}
			// Any other string, null included, yields North.
			return PulseHeading.PulseHeadingValue.North;
		}
	}
}
