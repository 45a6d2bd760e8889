/*
 * Holds one part placed on the board: its definition, its grid cell, its lock flags, and the state
 * number its rules advance.
 */
using System.Windows.Forms;

namespace CircuitGame
{
	public class Component
	{
		public int state;
		public int x;
		public int y;
		public bool locked;
		public bool drawLock = true;
		
		public RefComponent r;
		
		public Component(RefComponent refc, int px, int py, bool plocked)
		{
			r = refc;
			x = px;
			y = py;
			locked = plocked;
			state = 0;
		}
	}
}
