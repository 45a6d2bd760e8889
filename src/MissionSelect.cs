/*
 * Lists mission names from data/mission-list.txt, whose first line gives the count and whose
 * following lines are one name each. Closing the form, by the Select button or otherwise, writes
 * the selected name into the callback form's loadMissionValue. The callback field must be assigned
 * before the form closes, because the Closing handler reads it without a check.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace CircuitGame
{
	public class MissionSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstMissions;
		private System.Windows.Forms.Button cmdSelect;

		private System.ComponentModel.Container components = null;

		public frmMain callback = null;

		public MissionSelect()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if( components != null )
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lstMissions = new System.Windows.Forms.ListBox();
			this.cmdSelect = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstMissions
			// 
			this.lstMissions.Location = new System.Drawing.Point(8, 8);
			this.lstMissions.Name = "lstMissions";
			this.lstMissions.Size = new System.Drawing.Size(320, 381);
			this.lstMissions.TabIndex = 0;
			// 
			// cmdSelect
			// 
			this.cmdSelect.Location = new System.Drawing.Point(8, 392);
			this.cmdSelect.Name = "cmdSelect";
			this.cmdSelect.Size = new System.Drawing.Size(320, 24);
			this.cmdSelect.TabIndex = 1;
			this.cmdSelect.Text = "Select Mission";
			this.cmdSelect.Click += new System.EventHandler(this.cmdSelect_Click);
			// 
			// MissionSelect
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 421);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmdSelect,
																		  this.lstMissions});
			this.Name = "MissionSelect";
			this.Text = "ruckingenur: puzzle";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MissionSelect_Closing);
			this.Load += new System.EventHandler(this.MissionSelect_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void MissionSelect_Load(object sender, System.EventArgs e)
		{
			lstMissions.Items.Clear();
			System.IO.FileStream fs = new System.IO.FileStream("data/mission-list.txt", System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader ss = new System.IO.StreamReader(fs);
		
			int numMissions = Int32.Parse(ss.ReadLine());

			for(int i = 0; i < numMissions; i++)
			{
				lstMissions.Items.Add(ss.ReadLine());
			}
			ss.Close();
			fs.Close();
			// Preselects the first entry so SelectedItem already has a value when the form closes.
			lstMissions.SelectedIndex = 0;	
		}

		private void setCallback(frmMain form)
		{
			callback = form;
		}

		private void cmdSelect_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void MissionSelect_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A null SelectedItem casts to a null string.
			callback.loadMissionValue = (string)lstMissions.SelectedItem;			
		}
	}
}
