using System.Drawing;

namespace CircuitGame
{
	/// <summary>
	/// A part template: its cell blocks, its rule table and its picture.
	/// </summary>
	public class RefComponent
	{
		public int numblocks;
		public Point[] blocks;
		public TuringRow[] code;
		public Image image;
		public string partName;
	}
}
