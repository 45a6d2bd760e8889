/*
 * A pulse carries a one-letter value in desc and a heading.
 */
namespace CircuitGame
{
	public class Pulse
	{
		public string desc;
		public PulseHeading.PulseHeadingValue head;
		public bool touch;

		public Pulse(string pdesc, PulseHeading.PulseHeadingValue phead)
		{
			desc = pdesc;
			head = phead;
		}
	}
}
