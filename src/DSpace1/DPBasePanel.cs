/*
 * Builds a grid of per-drive rows inside one panel. Each row is a bordered sub-panel holding a
 * drive letter label, an icon panel, an interval drop-down and a pair of small buttons, with a
 * checkbox laid over it on the outer panel. The constructor first sizes the control arrays in
 * InitializeComponent. Then initDrivePanels creates one control of each kind for every drive index
 * from 1 to DSdata.MaxDrives, sets their fixed offsets within the row, and places the rows in
 * columns of nine, using modd to decide when a column is full.
 */
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

namespace DSpace1
{	internal class DPBasePanelClass : System.Windows.Forms.Panel
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// These per-drive arrays are indexed from 1 to DSdata.MaxDrives. InitializeComponent sizes
		/// each one at 27, so a larger bound makes an allocation throw, which initDrivePanels
		/// catches before abandoning all setup.
		/// </summary>
		internal System.Windows.Forms.CheckBox[] DPiChkBox;
		internal System.Windows.Forms.Panel[] DrivePanels;
		internal System.Windows.Forms.Button[] DPiTimeIncBtn;
		internal System.Windows.Forms.Button[] DPiTimeDecBtn;
		internal System.Windows.Forms.Label[] DPiDriveLabel;
		internal System.Windows.Forms.ComboBox[] DPiTimerBox;
		internal System.Windows.Forms.Panel[] DPiIconPanel;

		#region Windows Form Designer generated code

		//Panel overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{	
			if (disposing && components != null) 
				components.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region ..ConstructorsAndDestructors...............................................................................
		// ``````````````````````````````````````````````````````````````````````````````````````````````````````````````````
		//		Constructor...
		// ``````````````````````````````````````````````````````````````````````````````````````````````````````````````````
		internal DPBasePanelClass()
		{
			// InitializeComponent must run first because it creates the arrays that
			// initDrivePanels fills. In the other order the first store would fail and be caught,
			// and no rows would be built.
			InitializeComponent();
			initDrivePanels();
		}
  #endregion

  #region ..methods...................................................................................................
  // ``````````````````````````````````````````````````````````````````````````````````````````````````````````````````
	// -------------------------------------------------------------------
	internal void initDPchkbox(int x, int y, int i)
	{
		// Expects DPiChkBox[i] to be created and already added to this panel; x and y are in this
		// panel's coordinates, not the row sub-panel's.
		DPiChkBox[i].Location = new System.Drawing.Point(x, y);
		DPiChkBox[i].Margin = new System.Windows.Forms.Padding(0);
		DPiChkBox[i].Name = "DPiChkBox[" + i.ToString() + "]";
		DPiChkBox[i].Size = new System.Drawing.Size(14, 18);
		DPiChkBox[i].TabIndex = 0;
		DPiChkBox[i].Text = "";
		DPiChkBox[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		DPiChkBox[i].UseVisualStyleBackColor = false;
		// The checkbox is a sibling of the row panels and is added after them, so bringing it to
		// the front keeps it drawn over the row it sits on.
		DPiChkBox[i].BringToFront();
	}

	// -------------------------------------------------------------------
	internal void initDrivePanels()
	{	SuspendLayout();
		// Every loop starts at 1, so index 0 of each array is never filled here.
		int i = 1;
		// Set to 1 by any failed allocation. Every later loop tests it, so one failure leaves all
		// remaining creation, setup and placement undone.
		int errorfound = 0;
		int col = 2;
		int row = 2;

		// Each allocation loop advances i only on success. A throw, such as i beyond the array
		// length, sets errorfound and ends the loop.
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	try
			{	DrivePanels[i] = new Panel();
				++i;
			}
			catch
			{ errorfound = 1;
			}		
		}
		i = 1;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	try
			{	DPiDriveLabel[i] = new Label();
				++i;
			}
			catch
			{ errorfound = 1;
			}		
		}
		i = 1;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	try
			{	DPiIconPanel[i] = new Panel();
				++i;
			}
			catch
			{ errorfound = 1;
			}		
		}
		i = 1;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	try
			{	DPiTimerBox[i] = new ComboBox();
				++i;
			}
			catch
			{ errorfound = 1;
			}		
		}
		i = 1;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	try
			{	DPiTimeDecBtn[i] = new Button();
				++i;
			}
			catch
			{ errorfound = 1;
			}		
		}

		i = 1;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	try
			{	DPiTimeIncBtn[i] = new Button();
				++i;
			}
			catch
			{ errorfound = 1;
			}		
		}
		i = 1;
		col = 2;
		row = 2;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))	// init Drive number labels
		{
			// Positions in these setup loops are relative to the row sub-panel, so every drive
			// gets the same offsets. The label text is the drive letter stored at the same index.
			DPiDriveLabel[i].Location = new System.Drawing.Point(8, 11);
			DPiDriveLabel[i].Margin = new System.Windows.Forms.Padding(0);
			DPiDriveLabel[i].Name = "DPiDriveLabel[" + i.ToString() + "]";
			DPiDriveLabel[i].Size = new System.Drawing.Size(20, 20);
			DPiDriveLabel[i].TabIndex = 0;

			DPiDriveLabel[i].Text = DSdata.DriveLetters[i];
			++i;
			if (modd(i,9)==9)
			{	col += 193; row = 2;
			}
			else
			{	row += 37;
			}
		}
		i = 1;
		col = 2;
		row = 2;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))	// init icon panels
		{
			DPiIconPanel[i].BackgroundImageLayout = ImageLayout.Center;
			DPiIconPanel[i].BackgroundImage = DSpace1.TGY;
			DPiIconPanel[i].BorderStyle = BorderStyle.FixedSingle;
			DPiIconPanel[i].Location = new System.Drawing.Point(28, 3);
			DPiIconPanel[i].Margin = new System.Windows.Forms.Padding(0);
			DPiIconPanel[i].Name = "DPiIconPanel[" + i.ToString() + "]";
			DPiIconPanel[i].Size = new System.Drawing.Size(28, 28);
			DPiIconPanel[i].TabIndex = 0;
			++i;
			if (modd(i,9)==9)
			{	col += 193; row = 2;
			}
			else
			{	row += 37;
			}
		}

		i = 1;
		col = 2;
		row = 2;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))		// init timer boxes
		{
			DPiTimerBox[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			DPiTimerBox[i].FormattingEnabled = true;
			// Each box receives the full interval list in its own item collection. Its TabIndex is
			// the drive number, while the other controls use 0.
			DPiTimerBox[i].Items.AddRange(DSdata.IntervalsString);
			DPiTimerBox[i].Location = new System.Drawing.Point(84, 7);
			DPiTimerBox[i].Name = "DPiTimerBox["+ i.ToString() +"]";
			DPiTimerBox[i].Size = new System.Drawing.Size(80, 21);
			DPiTimerBox[i].TabIndex = i;
			++i;
			if (modd(i,9)==9)
			{	col += 193; row = 2;
			}
			else
			{	row += 37;
			}
		}		
		i = 1;
		col = 2;
		row = 2;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))		// init timer decrement buttons
		{
			DPiTimeDecBtn[i].FlatAppearance.BorderSize = 0;
			DPiTimeDecBtn[i].FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			DPiTimeDecBtn[i].Image = DSpace1.AR4E;
			// The decrement and increment buttons are stacked one above the other at x 170, at the
			// right end of the 192-pixel-wide row.
			DPiTimeDecBtn[i].Location = new System.Drawing.Point(170, 1);
			DPiTimeDecBtn[i].Margin = new System.Windows.Forms.Padding(0);
			DPiTimeDecBtn[i].Name = "DPiTimeDecBtn[" + i.ToString() + "]";
			DPiTimeDecBtn[i].Size = new System.Drawing.Size(16, 16);
			DPiTimeDecBtn[i].TabIndex = 0;
			DPiTimeDecBtn[i].UseVisualStyleBackColor = true;
			++i;
			if (modd(i,9)==9)
			{	col += 193; row = 2;
			}
			else
			{	row += 37;
			}
		}
		i = 1;
		col = 2;
		row = 2;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))		// init timer increment buttons
		{
			DPiTimeIncBtn[i].FlatAppearance.BorderSize = 0;
			DPiTimeIncBtn[i].FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			DPiTimeIncBtn[i].Image = DSpace1.AR5E;
			DPiTimeIncBtn[i].Location = new System.Drawing.Point(170, 16);
			DPiTimeIncBtn[i].Margin = new System.Windows.Forms.Padding(0);
			DPiTimeIncBtn[i].Name = "DPiTimeIncBtn[" + i.ToString() + "]";
			DPiTimeIncBtn[i].Size = new System.Drawing.Size(16, 16);
			DPiTimeIncBtn[i].TabIndex = 0;
			DPiTimeIncBtn[i].UseVisualStyleBackColor = true;
			++i;
			if (modd(i,9)==9)
			{	col += 193; row = 2;
			}
			else
			{	row += 37;
			}
		}
		i = 1;
		col = 2;
		row = 2;
		while ((errorfound == 0) && (i <= DSdata.MaxDrives))
		{	if (errorfound == 0)
			{	DrivePanels[i].SuspendLayout();
				// Each row panel joins this panel and is brought to the front before its child
				// controls are added to it.
				this.Controls.Add(DrivePanels[i]);
				DrivePanels[i].BringToFront();

				DrivePanels[i].BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				// The top edge sits 2 pixels below the slot. Drive 1 lands at (2, 4), drive 2 at
				// (2, 41) and drive 9 at (2, 300); drive 10 starts the second column at (195, 4).
				DrivePanels[i].Location = new System.Drawing.Point(col, row + 2);
				DrivePanels[i].Margin = new System.Windows.Forms.Padding(0);
				DrivePanels[i].Name = "DrivePanels[" + i.ToString() + "]";
				DrivePanels[i].Size = new System.Drawing.Size(192, 36);
				DrivePanels[i].TabIndex = 0;

				DrivePanels[i].Controls.Add(DPiDriveLabel[i]);
				DrivePanels[i].Controls.Add(DPiIconPanel[i]);
				DrivePanels[i].Controls.Add(DPiTimerBox[i]);
				DrivePanels[i].Controls.Add(DPiTimeDecBtn[i]);
				DrivePanels[i].Controls.Add(DPiTimeIncBtn[i]);
				DPiDriveLabel[i].BringToFront();

				// The checkbox goes on this panel, not on the row panel. Using col + 66 and row +
				// 10 puts it between the icon panel, which ends at x 56, and the timer box at x
				// 84, and 8 pixels below the row's top edge.
				DPiChkBox[i] = new CheckBox();
				this.Controls.Add(DPiChkBox[i]);
				initDPchkbox(col + 66, row + 10, i);

				DrivePanels[i].ResumeLayout();
			}
			// The column break is tested before i advances. modd(i, 9) is 9 exactly when i is a
			// positive multiple of 9, so drives 9 and 18 each end a column of nine. Rows step 37
			// pixels, a 36-pixel panel plus 1, and columns step 193 pixels.
			if (modd(i,9)==9)
			{	col += 193; row = 2;
			}
			else
			{	row += 37;
			}
			++i;
		}		// init Drive panels
		// This pairs with the SuspendLayout at the top; passing false skips an immediate layout
		// pass.
		ResumeLayout(false);

	}

	// -------------------------------------------------------------------
	public int modd(int x, int m)
	{
		// Reduces x by repeated subtraction into the range 1..m instead of 0..m-1, so modd(9, 9)
		// is 9, modd(10, 9) is 1 and modd(18, 9) is 9. Zero returns 0, and any x not above m,
		// negatives included, comes back unchanged.
		if (x==0)
		{	return 0; 
		}
		while (x > m)
		{	x -= m;
		}
		return x;
	}
	#endregion

	#region ..Initializations..........................................................................................
	// ``````````````````````````````````````````````````````````````````````````````````````````````````````````````````
	//		Windows Form Designer generated code
	// ``````````````````````````````````````````````````````````````````````````````````````````````````````````````````
 private void InitializeComponent() 
	{
		DPiChkBox = new CheckBox[27];
		DPiChkBox[0] = new System.Windows.Forms.CheckBox();

		DrivePanels = new Panel[27];
		DrivePanels[0] = new System.Windows.Forms.Panel();

		DPiDriveLabel = new Label[27];

		DPiIconPanel = new Panel[27];

		DPiTimerBox = new ComboBox[27];

		DPiTimeDecBtn = new Button[27];

		DPiTimeIncBtn = new Button[27];

		this.Size = new System.Drawing.Size(586, 340);
		this.Location = new System.Drawing.Point(4, 41);
	}
#endregion

}	// end of basepanel class
}	// end of namespace
