/*
 * Runs the puzzle board: the player drags parts around a 10 by 10 cell drop area, then a timer
 * steps pulses across a 12 by 10 grid and lets each part react to the pulses on its cells. Part
 * definitions are read once from data/part-list.txt at load. A mission file chosen through the
 * Mission Select dialog supplies the placed parts, a mission part added first to CList, and a
 * script keyed on that mission part's state. Each tick calls movePulses, then parseComponents,
 * then repaints. The script can end the run with a win or loss, show a message or swap the side
 * image, and dragging is refused while the timer runs.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace CircuitGame
{
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picMain;
		private System.Windows.Forms.PictureBox refBackground;
		private System.Windows.Forms.PictureBox refLocked;
		private System.Windows.Forms.PictureBox refPulseR;
		private System.Windows.Forms.PictureBox refPulseB;
		private System.Windows.Forms.PictureBox refPulseG;
		private System.Windows.Forms.PictureBox refPulseK;
		private System.Windows.Forms.PictureBox refPulseP;
		private System.Windows.Forms.PictureBox picBack;
		private System.Windows.Forms.Timer runTimer;
		private System.Windows.Forms.Button cmdStart;
		private System.Windows.Forms.Button cmdStop;
		private System.Windows.Forms.PictureBox picHelp;
		private System.Windows.Forms.Button cmdLevelSelect;
		private System.Windows.Forms.PictureBox refPulseASPLOSION;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Part definitions read from data/part-list.txt, looked up by name when a mission is
		/// loaded.
		/// </summary>
		private ArrayList RCList = new ArrayList();
		/// <summary>
		/// Parts on the board; loadMission puts the mission part at index 0, and both hit-testing
		/// and the simulation walk this list in order.
		/// </summary>
		private ArrayList CList = new ArrayList();

		/// <summary>
		/// Drag target: the cell where the selected part's origin would land, clamped by MouseMove.
		/// </summary>
		private int mx = 0;
		private int my = 0;
		/// <summary>
		/// Pixel offset of the grab point from the selected part's top-left corner, so a part
		/// dragged by a lower or later block keeps that block under the pointer.
		/// </summary>
		private int mxp = 0;
		private int myp = 0;
		/// <summary>
		/// Part being dragged, or null; while set, Paint draws it at mx, my instead of at its own
		/// position.
		/// </summary>
		private Component sel = null;
		private RefComponent missionRef = null;
		private Component missionPart = null;
		/// <summary>
		/// Pulses by cell; a part at x, y with block offset bx, by owns column x + bx + 1 and row y
		/// + by, so for parts in cells 0 to 9 columns 0 and 11 lie outside the drop area.
		/// </summary>
		private Pulse[,] grid = new Pulse[12, 10];

		/// <summary>
		/// Mission script, one entry per index: the mission-part state that triggers it, the
		/// command word and its optional argument (null when absent).
		/// </summary>
		private int[] missionState;
		private string[] missionCmd;
		private string[] missionArg;
		private string startPic = "";
		/// <summary>
		/// One shared pulse placed wherever two pulses collide; Paint recognizes it by its
		/// description.
		/// </summary>
		private Pulse asplosion = new Pulse("OHNOES", PulseHeading.PulseHeadingValue.North);

		/// <summary>
		/// Mission name read by cmdLevelSelect_Click after the selection dialog closes.
		/// </summary>
		public string loadMissionValue;

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.picMain = new System.Windows.Forms.PictureBox();
			this.refBackground = new System.Windows.Forms.PictureBox();
			this.refLocked = new System.Windows.Forms.PictureBox();
			this.cmdStart = new System.Windows.Forms.Button();
			this.cmdStop = new System.Windows.Forms.Button();
			this.refPulseR = new System.Windows.Forms.PictureBox();
			this.refPulseB = new System.Windows.Forms.PictureBox();
			this.refPulseG = new System.Windows.Forms.PictureBox();
			this.refPulseK = new System.Windows.Forms.PictureBox();
			this.refPulseP = new System.Windows.Forms.PictureBox();
			this.picBack = new System.Windows.Forms.PictureBox();
			this.runTimer = new System.Windows.Forms.Timer(this.components);
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.cmdLevelSelect = new System.Windows.Forms.Button();
			this.refPulseASPLOSION = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// picMain
			// 
			this.picMain.Location = new System.Drawing.Point(200, 0);
			this.picMain.Name = "picMain";
			this.picMain.Size = new System.Drawing.Size(600, 600);
			this.picMain.TabIndex = 0;
			this.picMain.TabStop = false;
			this.picMain.Paint += new System.Windows.Forms.PaintEventHandler(this.picMain_Paint);
			this.picMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picMain_MouseUp);
			this.picMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picMain_MouseMove);
			this.picMain.MouseLeave += new System.EventHandler(this.picMain_MouseLeave);
			this.picMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picMain_MouseDown);
			// 
			// refBackground
			// 
			this.refBackground.Image = ((System.Drawing.Image)(resources.GetObject("refBackground.Image")));
			this.refBackground.Location = new System.Drawing.Point(616, 56);
			this.refBackground.Name = "refBackground";
			this.refBackground.Size = new System.Drawing.Size(48, 48);
			this.refBackground.TabIndex = 1;
			this.refBackground.TabStop = false;
			this.refBackground.Visible = false;
			// 
			// refLocked
			// 
			this.refLocked.Image = ((System.Drawing.Image)(resources.GetObject("refLocked.Image")));
			this.refLocked.Location = new System.Drawing.Point(640, 136);
			this.refLocked.Name = "refLocked";
			this.refLocked.Size = new System.Drawing.Size(48, 48);
			this.refLocked.TabIndex = 2;
			this.refLocked.TabStop = false;
			this.refLocked.Visible = false;
			// 
			// cmdStart
			// 
			this.cmdStart.Enabled = false;
			this.cmdStart.Location = new System.Drawing.Point(16, 528);
			this.cmdStart.Name = "cmdStart";
			this.cmdStart.Size = new System.Drawing.Size(72, 24);
			this.cmdStart.TabIndex = 4;
			this.cmdStart.Text = "Start";
			this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
			// 
			// cmdStop
			// 
			this.cmdStop.Enabled = false;
			this.cmdStop.Location = new System.Drawing.Point(104, 528);
			this.cmdStop.Name = "cmdStop";
			this.cmdStop.Size = new System.Drawing.Size(72, 24);
			this.cmdStop.TabIndex = 5;
			this.cmdStop.Text = "Stop";
			this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
			// 
			// refPulseR
			// 
			this.refPulseR.Image = ((System.Drawing.Image)(resources.GetObject("refPulseR.Image")));
			this.refPulseR.Location = new System.Drawing.Point(616, 352);
			this.refPulseR.Name = "refPulseR";
			this.refPulseR.Size = new System.Drawing.Size(48, 48);
			this.refPulseR.TabIndex = 6;
			this.refPulseR.TabStop = false;
			this.refPulseR.Visible = false;
			// 
			// refPulseB
			// 
			this.refPulseB.Image = ((System.Drawing.Image)(resources.GetObject("refPulseB.Image")));
			this.refPulseB.Location = new System.Drawing.Point(680, 352);
			this.refPulseB.Name = "refPulseB";
			this.refPulseB.Size = new System.Drawing.Size(48, 48);
			this.refPulseB.TabIndex = 7;
			this.refPulseB.TabStop = false;
			this.refPulseB.Visible = false;
			// 
			// refPulseG
			// 
			this.refPulseG.Image = ((System.Drawing.Image)(resources.GetObject("refPulseG.Image")));
			this.refPulseG.Location = new System.Drawing.Point(616, 416);
			this.refPulseG.Name = "refPulseG";
			this.refPulseG.Size = new System.Drawing.Size(48, 48);
			this.refPulseG.TabIndex = 8;
			this.refPulseG.TabStop = false;
			this.refPulseG.Visible = false;
			// 
			// refPulseK
			// 
			this.refPulseK.Image = ((System.Drawing.Image)(resources.GetObject("refPulseK.Image")));
			this.refPulseK.Location = new System.Drawing.Point(680, 408);
			this.refPulseK.Name = "refPulseK";
			this.refPulseK.Size = new System.Drawing.Size(48, 48);
			this.refPulseK.TabIndex = 9;
			this.refPulseK.TabStop = false;
			this.refPulseK.Visible = false;
			// 
			// refPulseP
			// 
			this.refPulseP.Image = ((System.Drawing.Image)(resources.GetObject("refPulseP.Image")));
			this.refPulseP.Location = new System.Drawing.Point(616, 472);
			this.refPulseP.Name = "refPulseP";
			this.refPulseP.Size = new System.Drawing.Size(48, 48);
			this.refPulseP.TabIndex = 10;
			this.refPulseP.TabStop = false;
			this.refPulseP.Visible = false;
			// 
			// picBack
			// 
			this.picBack.Location = new System.Drawing.Point(0, 0);
			this.picBack.Name = "picBack";
			this.picBack.Size = new System.Drawing.Size(200, 600);
			this.picBack.TabIndex = 11;
			this.picBack.TabStop = false;
			// 
			// runTimer
			// 
			this.runTimer.Interval = 300;
			this.runTimer.Tick += new System.EventHandler(this.runTimer_Tick);
			// 
			// picHelp
			// 
			this.picHelp.Image = ((System.Drawing.Image)(resources.GetObject("picHelp.Image")));
			this.picHelp.Location = new System.Drawing.Point(792, 0);
			this.picHelp.Name = "picHelp";
			this.picHelp.Size = new System.Drawing.Size(200, 600);
			this.picHelp.TabIndex = 12;
			this.picHelp.TabStop = false;
			// 
			// cmdLevelSelect
			// 
			this.cmdLevelSelect.Location = new System.Drawing.Point(16, 560);
			this.cmdLevelSelect.Name = "cmdLevelSelect";
			this.cmdLevelSelect.Size = new System.Drawing.Size(160, 24);
			this.cmdLevelSelect.TabIndex = 13;
			this.cmdLevelSelect.Text = "Mission Select";
			this.cmdLevelSelect.Click += new System.EventHandler(this.cmdLevelSelect_Click);
			// 
			// refPulseASPLOSION
			// 
			this.refPulseASPLOSION.Image = ((System.Drawing.Image)(resources.GetObject("refPulseASPLOSION.Image")));
			this.refPulseASPLOSION.Location = new System.Drawing.Point(688, 304);
			this.refPulseASPLOSION.Name = "refPulseASPLOSION";
			this.refPulseASPLOSION.Size = new System.Drawing.Size(16, 16);
			this.refPulseASPLOSION.TabIndex = 14;
			this.refPulseASPLOSION.TabStop = false;
			this.refPulseASPLOSION.Visible = false;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(193)), ((System.Byte)(193)), ((System.Byte)(193)));
			this.ClientSize = new System.Drawing.Size(992, 597);
			this.Controls.Add(this.refPulseASPLOSION);
			this.Controls.Add(this.cmdLevelSelect);
			this.Controls.Add(this.refPulseP);
			this.Controls.Add(this.refPulseK);
			this.Controls.Add(this.refPulseG);
			this.Controls.Add(this.refPulseB);
			this.Controls.Add(this.refPulseR);
			this.Controls.Add(this.cmdStop);
			this.Controls.Add(this.cmdStart);
			this.Controls.Add(this.refLocked);
			this.Controls.Add(this.refBackground);
			this.Controls.Add(this.picMain);
			this.Controls.Add(this.picBack);
			this.Controls.Add(this.picHelp);
			this.Name = "frmMain";
			this.Text = "ruckingenur: puzzle";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmMain());
		}

		private void picMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Background goes first, then pulses, then parts, so parts are drawn over any pulse on
			// their cells.
			e.Graphics.DrawImage(refBackground.Image, 0, 0);
			// Only columns 1 to 10 are drawn, the ones placed parts can occupy.
			for(int ix=1;ix<11;ix++)
			{
				for(int iy=0;iy<10;iy++)
				{
					if(grid[ix, iy] != null)
					{
						Image image = this.refPulseK.Image;
						// Moves the origin to the cell centre; for ix = 1, iy = 0 that is (75,
						// 75), the middle of the cell a part at 0, 0 is drawn in. The rotation
						// below then turns the sprite about that centre, clockwise on screen.
						e.Graphics.TranslateTransform(25 + (ix * 50), 75 + (iy * 50));
						switch(grid[ix, iy].head)
						{
							case PulseHeading.PulseHeadingValue.North:
								e.Graphics.RotateTransform(0);
								break;
							case PulseHeading.PulseHeadingValue.South:
								e.Graphics.RotateTransform(180);
								break;
							case PulseHeading.PulseHeadingValue.East:
								e.Graphics.RotateTransform(90);
								break;
							case PulseHeading.PulseHeadingValue.West:
								e.Graphics.RotateTransform(270);
								break;
						}
						switch(grid[ix, iy].desc)
						{
							case "R":
								image = this.refPulseR.Image;
								break;
							case "G":
								image = this.refPulseG.Image;
								break;
							case "B":
								image = this.refPulseB.Image;
								break;
							case "K":
								image = this.refPulseK.Image;
								break;
							case "P":
								image = this.refPulseP.Image;
								break;
							case "OHNOES":
								image = this.refPulseASPLOSION.Image;
								break;
						}
						// Magenta pixels are made transparent; the 20 by 20 sprite is centred on
						// the origin.
						ImageAttributes imgat = new ImageAttributes();
						imgat.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));
						Rectangle r = new Rectangle(-10, -10, 20, 20);
						e.Graphics.DrawImage(image, r, 0, 0, 20, 20, GraphicsUnit.Pixel, imgat);

						// Reverses the rotation and, below, the translation, so the next cell
						// starts from the untransformed Graphics; these must stay paired with the
						// calls above.
						switch(grid[ix, iy].head)
						{
							case PulseHeading.PulseHeadingValue.North:
								e.Graphics.RotateTransform(0);
								break;
							case PulseHeading.PulseHeadingValue.South:
								e.Graphics.RotateTransform(-180);
								break;
							case PulseHeading.PulseHeadingValue.East:
								e.Graphics.RotateTransform(-90);
								break;
							case PulseHeading.PulseHeadingValue.West:
								e.Graphics.RotateTransform(-270);
								break;
						}

						// An explosion is shown for one paint only and is then removed from the
						// grid.
						if(grid[ix, iy].desc == "OHNOES")
							grid[ix, iy] = null;

						e.Graphics.TranslateTransform(-(25 + (ix * 50)), -(75 + (iy * 50)));
					}
				}
			}
			// The dragged part is skipped here and drawn once at its prospective cell, without its
			// lock icon.
			for(int i=0;i<CList.Count;i++)
			{
				if(sel != (Component)CList[i])
					drawPart(e.Graphics, (Component)CList[i]);
			}
			if(sel != null)
			{
				Component c = new Component(sel.r, mx, my, false);
				drawPart(e.Graphics, c);
			}
		}

		/// <summary>
		/// Draws a part's image with its top-left at ((x + 1) * 50, (y + 1) * 50), so a part at 0,
		/// 0 starts at pixel 50; the 20 by 20 lock icon sits on its top-left corner when the part
		/// is locked and drawLock is set.
		/// </summary>
		private void drawPart(Graphics g, Component c)
		{
			ImageAttributes imgat = new ImageAttributes();
			imgat.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));
			Rectangle r = new Rectangle((c.x + 1) * 50, (c.y + 1) * 50, c.r.image.Width, c.r.image.Height);
			g.DrawImage(c.r.image, r, 0, 0, c.r.image.Width, c.r.image.Height, GraphicsUnit.Pixel, imgat);
			if(c.locked && c.drawLock)
			{
				r = new Rectangle((c.x + 1) * 50, (c.y + 1) * 50, 20, 20);
				g.DrawImage(refLocked.Image, r, 0, 0, 20, 20, GraphicsUnit.Pixel, imgat);
			}
		}

		private void picMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Parts cannot be picked up while the simulation runs or with the right button.
			if(this.runTimer.Enabled)
				return;
			if(e.Button == MouseButtons.Right)
				return;
			// Only presses inside the 500 by 500 pixel drop area, cells 0 to 9, are handled.
			if(e.X > 50 && e.Y > 50 && e.X < 550 && e.Y < 550)
			{
				mx = (e.X - 50) / 50;
				my = (e.Y - 50) / 50;
				sel = getComponentAt(mx, my);
				if(sel != null)
				{
					if(sel.locked)
					{
						sel = null;
					}
					else
					{
						// Converts the clicked cell into the part's origin: a part at x = 2 with a
						// block at offset 1, clicked at X = 230, gives cell 3 and mxp = 80, so mx
						// = 3 - 80 / 50 = 2.
						mxp = e.X - ((sel.x * 50) + 50);
						myp = e.Y - ((sel.y * 50) + 50);
						mx = ((e.X - 50) / 50) - (mxp / 50);
						my = ((e.Y - 50) / 50) - (myp / 50);
					}
				}
				this.picMain.Refresh();
			}
		}

		private void picMain_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(sel != null)
			{
				// Outside the drop area the last valid position is kept.
				if(e.X > 50 && e.Y > 50 && e.X < 550 && e.Y < 550)
				{
					mx = ((e.X - 50) / 50) - (mxp / 50);
					my = ((e.Y - 50) / 50) - (myp / 50);
					if(mx < 0) mx = 0;
					if(my < 0) my = 0;
					// Clamps the origin so the part's last column stays at most 9; a part 2 cells
					// wide dragged to mx = 9 is pulled back to 8.
					if(mx + getComponentWidth(sel) > 9)
						mx = 10 - getComponentWidth(sel);
					if(my + getComponentHeight(sel) > 9)
						my = 10 - getComponentHeight(sel);
					this.picMain.Refresh();
				}
			}
		}

		private void picMain_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(sel != null)
			{
				// The drop is accepted only if every block at the new origin is empty or covered
				// by the dragged part itself; otherwise the part stays where it was.
				bool good = true;
				for(int i=0;i<sel.r.numblocks;i++)
				{
					object o = getComponentAt(mx + sel.r.blocks[i].X, my + sel.r.blocks[i].Y);
					if(o != null && o != sel)
						good = false;
				}
				if(good)
				{
					sel.x = mx;
					sel.y = my;
				}
			}
			// The drag ends whether or not the drop was accepted.
			sel = null;
			this.picMain.Refresh();
		}

		private void picMain_MouseLeave(object sender, System.EventArgs e)
		{
			// Leaving the picture box cancels the drag without moving the part.
			sel = null;
			this.picMain.Refresh();
		}

		/// <summary>
		/// Returns the first part in CList with a block on the given cell, or null; the mission
		/// part at -1, -1 is included in the search.
		/// </summary>
		private Component getComponentAt(int x, int y)
		{
			for(int i=0;i<CList.Count;i++)
			{
				for(int j=0;j<((Component)CList[i]).r.numblocks;j++)
				{
					if(x == ((Component)CList[i]).x + ((Component)CList[i]).r.blocks[j].X && y == ((Component)CList[i]).y + ((Component)CList[i]).r.blocks[j].Y)
						return (Component)CList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Width in cells is the largest block X offset plus one; blocks at offsets 0 and 2 give 3,
		/// and a part with no blocks gives 0.
		/// </summary>
		private int getComponentWidth(Component c)
		{
			int big = 0;
			for(int i=0;i<c.r.numblocks;i++)
			{
				if(big < c.r.blocks[i].X + 1)
					big = c.r.blocks[i].X + 1;
			}
			return big;
		}
		
		/// <summary>
		/// Same measure as getComponentWidth, taken over the Y offsets.
		/// </summary>
		private int getComponentHeight(Component c)
		{
			int big = 0;
			for(int i=0;i<c.r.numblocks;i++)
			{
				if(big < c.r.blocks[i].Y + 1)
					big = c.r.blocks[i].Y + 1;
			}
			return big;
		}

		/// <summary>
		/// Builds the string matched against a part's rules: each block's pulse description in
		/// block order, with X for an empty cell, so two blocks holding R and nothing give RX.
		/// </summary>
		private string getInputString(Component c)
		{
			string ret = "";
			for(int i=0;i<c.r.numblocks;i++)
			{
				Pulse p = grid[c.x + c.r.blocks[i].X + 1, c.y + c.r.blocks[i].Y];
				if(p == null)
					ret += "X";
				else
					ret += p.desc;
			}
			return ret;
		}

		/// <summary>
		/// Reads data/part-list.txt relative to the working directory: a count on the first line,
		/// then one line per part, each handed to RefComponent; int.Parse throws if the count line
		/// is not a number.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// clear grid
			for(int i=0;i<12;i++)
			{
				for(int j=0;j<10;j++)
				{
					grid[i, j] = null;
				}
			}

			// load parts
			FileStream fs = new FileStream("data/part-list.txt", FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs);
			int count = int.Parse(sr.ReadLine());
			for(int i=0;i<count;i++)
			{
				RCList.Add(new RefComponent(sr.ReadLine()));
			}
			sr.Close();
			fs.Close();
		}

		/// <summary>
		/// Advances every pulse one cell in its heading into a fresh grid, which then replaces
		/// grid.
		/// </summary>
		private void movePulses()
		{
			Pulse[,] next = new Pulse[12, 10];
			// clear grid
			for(int i=0;i<12;i++)
			{
				for(int j=0;j<10;j++)
				{
					next[i, j] = null;
				}
			}

			for(int ix=0;ix<12;ix++)
			{
				for(int iy=0;iy<10;iy++)
				{
					int x = 999, y = 999;
					if(grid[ix, iy] != null)
					{
						switch(grid[ix, iy].head)
						{
							case PulseHeading.PulseHeadingValue.North:
								x = ix;
								y = iy - 1;
								break;
							case PulseHeading.PulseHeadingValue.South:
								x = ix;
								y = iy + 1;
								break;
							case PulseHeading.PulseHeadingValue.East:
								x = ix + 1;
								y = iy;
								break;
							case PulseHeading.PulseHeadingValue.West:
								x = ix - 1;
								y = iy;
								break;
						}
						// Pulses leaving the 12 by 10 grid are dropped.
						if(x < 0 || x > 11 || y < 0 || y > 9)
						{
							grid[ix, iy] = null;
						}
						else
						{
							// A second pulse arriving at an occupied cell turns it into the shared
							// explosion; pulses at (3,4) heading East and (5,4) heading West both
							// land on (4,4) and collide.
							if(next[x, y] == null)
								next[x, y] = grid[ix, iy];
							else
								next[x, y] = asplosion;
							
							grid[ix, iy] = null;
						}
					}
				}
			}
			grid = next;
		}

		/// <summary>
		/// Lets each part consume the pulses on its cells and emit new ones, then runs the mission
		/// script entries keyed on the mission part's state.
		/// </summary>
		private void parseComponents()
		{
			for(int i=0;i<CList.Count;i++)
			{
				Component c = (Component)CList[i];
				// Inputs are read before the cells are cleared, so a part with no matching rule
				// absorbs its pulses.
				string s = getInputString(c);
				for(int b=0;b<c.r.numblocks;b++)
				{
					grid[c.x + c.r.blocks[b].X + 1, c.y + c.r.blocks[b].Y] = null;
				}
				// The first rule whose inputs match and whose start state is -1 (any state) or
				// equals the part's state fires: it writes one output per block and moves the part
				// to the rule's end state, and setting j to 9999 stops the scan.
				for(int j=0;j<c.r.code.Length;j++)
				{
					if(c.r.code[j].inputsMatch(s))
					{
						if(c.r.code[j].startState == -1 || c.state == c.r.code[j].startState)
						{
							for(int b=0;b<c.r.numblocks;b++)
							{
								grid[c.x + c.r.blocks[b].X + 1, c.y + c.r.blocks[b].Y] = c.r.code[j].getOutput(b, s);
							}
							c.state = c.r.code[j].endState;
							j = 9999;
						}
					}
				}
			}

			// The script is checked on every tick, so an entry runs again on each tick in which
			// the mission part is still in its trigger state.
			for(int i=0;i<missionState.Length;i++)
			{
				if(missionState[i] == missionPart.state)
				{
					switch(missionCmd[i].ToLower())
					{
						// Win and lose stop the timer, restore the mission's starting background,
						// clear the pulses and enable Start again.
						case "win":
							this.runTimer.Enabled = false;
							MessageBox.Show("You win! =)");
							picBack.Image = Image.FromFile("gfx/missions/" + startPic);
							this.picBack.Refresh();
							for(int x=0;x<12;x++)
							{
								for(int y=0;y<10;y++)
								{
									grid[x, y] = null;
								}
							}
							this.picMain.Refresh();
							this.cmdStart.Enabled = true;
							this.cmdStop.Enabled = false;
							break;
						case "lose":
							this.runTimer.Enabled = false;
							MessageBox.Show("You lose. =(");
							picBack.Image = Image.FromFile("gfx/missions/" + startPic);
							this.picBack.Refresh();
							for(int x=0;x<12;x++)
							{
								for(int y=0;y<10;y++)
								{
									grid[x, y] = null;
								}
							}
							this.picMain.Refresh();
							this.cmdStart.Enabled = true;
							this.cmdStop.Enabled = false;
							break;
						case "msg":
							// The timer is paused so no tick runs while the modal message is open.
							this.runTimer.Enabled = false;
							MessageBox.Show(missionArg[i]);
							this.runTimer.Enabled = true;
							break;
						case "img":
							// The previous background image is disposed only after the new one is
							// assigned.
							Image shown = picBack.Image;
							picBack.Image = Image.FromFile("gfx/missions/" + missionArg[i]);
							shown.Dispose();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Linear search by part name; on no match it reports the name in a message box and returns
		/// null.
		/// </summary>
		private RefComponent getRCByName(string partName)
		{
			for(int i=0;i<RCList.Count;i++)
			{
				if(((RefComponent)RCList[i]).partName == partName) return (RefComponent)RCList[i];
			}
			MessageBox.Show("Error: Part " + partName + " not found. Program will probably crash. =(");
			return null;
		}

		/// <summary>
		/// Replaces the board with the named mission; the mission part comes first in CList at -1,
		/// -1, locked so it cannot be dragged, and with no lock icon drawn.
		/// </summary>
		private void loadMission(string mission)
		{
			this.CList.Clear();
			this.missionRef = new RefComponent("mission-" + mission);
			this.missionPart = new Component(missionRef, -1, -1, true);
			this.missionPart.drawLock = false;
			this.CList.Add(this.missionPart);
			// Mission file layout: background image name; a part count, then lines of name, x, y
			// with an optional fourth field locked; a script count, then lines of state, command
			// with an optional argument. Fields are split on commas and trimmed of spaces, and
			// int.Parse accepts the surrounding spaces itself.
			FileStream fs = new FileStream("data/missions/mission-" + mission + ".txt", FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs);
			this.startPic = sr.ReadLine();
			picBack.Image = Image.FromFile("gfx/missions/" + startPic);
			int value = int.Parse(sr.ReadLine());
			char[] delim = {','};
			char[] trim = {' '};
			for(int i=0;i<value;i++)
			{
				string s = sr.ReadLine();
				string[] a = s.Split(delim);
				// The locked flag is case-insensitive; any other fourth field leaves the part
				// movable.
				if(a.Length > 3 && a[3].ToLower().Trim(trim) == "locked")
					this.CList.Add(new Component(getRCByName(a[0].Trim(trim)), int.Parse(a[1]), int.Parse(a[2]), true));
				else
					this.CList.Add(new Component(getRCByName(a[0].Trim(trim)), int.Parse(a[1]), int.Parse(a[2]), false));
			}
			value = int.Parse(sr.ReadLine());
			missionState = new int[value];
			missionCmd = new string[value];
			missionArg = new string[value];
			for(int i=0;i<value;i++)
			{
				string s = sr.ReadLine();
				string[] a = s.Split(delim);
				missionState[i] = int.Parse(a[0]);
				missionCmd[i] = a[1].Trim(trim);
				if(a.Length > 2)
					missionArg[i] = a[2].Trim(trim);
			}
			sr.Close();
			fs.Close();
			this.picMain.Refresh();
		}

		/// <summary>
		/// Resets the board for a run: clears pulses, sets every part's state to 0 and drops any
		/// drag. It reads missionPart, so it needs a loaded mission; Start is enabled only after
		/// Mission Select, a win, a loss or Stop.
		/// </summary>
		private void cmdStart_Click(object sender, System.EventArgs e)
		{
			for(int i=0;i<12;i++)
			{
				for(int j=0;j<10;j++)
				{
					grid[i, j] = null;
				}
			}
			for(int i=0;i<CList.Count;i++)
			{
				((Component)CList[i]).state = 0;
			}
			sel = null;
			this.picMain.Refresh();
			this.missionPart.state = 0;
			this.runTimer.Enabled = true;
			this.cmdStart.Enabled = false;
			this.cmdStop.Enabled = true;
		}

		/// <summary>
		/// Aborts a run, restoring the starting background and clearing pulses; part states stay as
		/// they are until the next Start resets them.
		/// </summary>
		private void cmdStop_Click(object sender, System.EventArgs e)
		{
			picBack.Image = Image.FromFile("gfx/missions/" + startPic);
			this.picBack.Refresh();
			for(int i=0;i<12;i++)
			{
				for(int j=0;j<10;j++)
				{
					grid[i, j] = null;
				}
			}
			this.picMain.Refresh();
			this.runTimer.Enabled = false;
			this.cmdStart.Enabled = true;
			this.cmdStop.Enabled = false;
		}

		/// <summary>
		/// One simulation step every 300 ms: pulses move first, so parts react to what arrived this
		/// tick, and outputs written now move off on the next tick.
		/// </summary>
		private void runTimer_Tick(object sender, System.EventArgs e)
		{
			movePulses();
			parseComponents();
			this.picMain.Refresh();
		}

		/// <summary>
		/// Shows the mission picker modally, then loads whatever name loadMissionValue holds once
		/// it closes.
		/// </summary>
		private void cmdLevelSelect_Click(object sender, System.EventArgs e)
		{
			MissionSelect ms = new MissionSelect();
			ms.callback = this;
			ms.ShowDialog(this);
			loadMission(loadMissionValue);
			this.cmdStart.Enabled = true;
		}
	}
}
