using System.IO;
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

		/// <summary>
		/// Part file layout: block count, one "x, y" line per block, rule count, then one
		/// "startState, inputs, outputs, endState" line per rule.
		/// </summary>
		public RefComponent(string name)
		{
			this.partName = name;
			FileStream fs = new FileStream("data/parts/" + name + ".txt", FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs);
			char[] delim = {','};
			char[] trim = {' '};
			this.numblocks = int.Parse(sr.ReadLine());
			this.blocks = new Point[numblocks];
			for(int i=0;i<numblocks;i++)
			{
				string[] a = sr.ReadLine().Split(delim);
				this.blocks[i] = new Point(int.Parse(a[0]), int.Parse(a[1]));
			}
			int value = int.Parse(sr.ReadLine());
			this.code = new TuringRow[value];
			for(int i=0;i<value;i++)
			{
				string[] a = sr.ReadLine().Split(delim);
				this.code[i] = new TuringRow(int.Parse(a[0]), a[1].Trim(trim), a[2].Trim(trim), int.Parse(a[3]));
			}
			sr.Close();
			fs.Close();
			this.image = Image.FromFile("gfx/parts/" + name + ".png");
		}
	}
}
