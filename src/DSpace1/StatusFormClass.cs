/*
 * Shows one grid row per drive slot, where the row index equals the drive index and slot 0 is
 * never used. Each row lists the volume label, free space and size, and a 13×2 strip of 24-pixel
 * buttons shows each drive's status colour and timer flag. Drive state lives in the static DSdata
 * arrays. RefreshDriveInfo and the SubmitWorker's progress reports write to those arrays and then
 * call SetIndicator to swap a button's image. Windows volume arrival and removal messages pass
 * from WndProc through DeviceNotifyEvent to EnableDisable, which walks the drive-letter bitmask.
 * Helpers also convert hex and base-36 text, pack and unpack DOS-style date-times, and read and
 * write the 80-byte ID*.DSK record in a drive's root.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LanlaTia = DSpace1.GMcode;

namespace DSpace1
{
	internal class StatusFormClass : Form
	{
		/// <summary>
		/// ImgBlockName reads this string three characters at a time.
		/// </summary>
		internal LanlaTia.ST24 bitmapNamePart = new LanlaTia.ST24("DGYEGYEBKEBLEGREYLERD");
		
		/// <summary>
		/// Win32 WM_DEVICECHANGE message, event codes and broadcast device types that WndProc
		/// compares against.
		/// </summary>
		const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
		const int DBT_DEVTYP_HANDLE = 0x00000006;
		const int BROADCAST_QUERY_DENY = 0x424D5144;
		const int WM_DEVICECHANGE = 0x0219;
		const int DBT_DEVICEARRIVAL = 0x8000;
		const int DBT_DEVICEQUERYREMOVE = 0x8001;
		const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		const int DBT_DEVTYP_VOLUME = 0x00000002;


		private IContainer components;
		internal ToolStripMenuItem DLconMnuRefresh;
		internal ToolStripMenuItem DLconMnuTimed;
		internal ToolStripMenuItem DLconMnuEXIT;
		internal ContextMenuStrip DLconMnu;
		internal DataGridView DLdataGrid;
		internal ToolStripMenuItem DLconMnuTimedTimerOff;
		internal ToolStripMenuItem DLconMnuTimedTimerOn;
		internal ToolStripMenuItem DLconMnuTimedInterval;

		private DataGridViewTextBoxColumn Column4;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column1;


		internal Panel StatusPanel;
		private Bitmap DriveBtnImage;
		private static int TIinUse = 0;

		internal Panel SplashPanel;
		internal Panel SaveExitPanel;
		internal ImageList SFbtnImgs;
		internal ImageList img192x32x16res;
		internal Button SFbtnToggleTimer;
		internal Button SFbtnIDform;
		internal Button SFbtnSettForm;
		internal Panel StatusFormBtnPanel;
		internal Panel DriveBtnPanel;
		internal ImageList img64x32x3res;
		internal Panel RadixControlPanel;
		internal Panel FormatControlPanel;
		internal ImageList img16x16x20res;

		/// <summary>
		/// Place values 36^5 down to 36^0 for six-digit base-36 strings, where digits are 0-9
		/// followed by A-Z.
		/// </summary>
		internal uint[] AZ09scale = new uint[] { 60466176, 1679616, 46656, 1296, 36, 1 };

		internal int MoX = 0;
		internal int MoY = 0;
		internal int StatusFormCrntRowIndx = 0;
		static bool rBtn = false;
		/// <summary>
		/// Two rows of six unpacked time fields, in the order seconds, minutes, hours, day, month
		/// and years since 1980; TimeString uses only row 0.
		/// </summary>
		internal byte[,] Tarr = new byte[2, 6];

		internal bool SaveINIonExit = false;

		/// <summary>
		/// Order matters here: InitDrvImgBlocks needs the panels that InitializeComponent creates,
		/// and it must build DSdata.BtnImages before the next line reads ImageBitmap and before
		/// InitDriveBtnPanelHandlers calls initBtnArr. DeviceNotifyEvent is subscribed here so that
		/// WndProc's direct invocation has a handler.
		/// </summary>
		internal StatusFormClass()
		{
			InitializeComponent();
			this.FormClosing += new FormClosingEventHandler(StatusForm_FormClosing);
			InitDrvImgBlocks();
			this.DriveBtnPanel.BackgroundImage = DSdata.BtnImages.ImageBitmap;
			DSdata.SetTimer(250);
			SubmitWorkerInit();
			InitDriveBtnPanelHandlers();
			this.DeviceNotifyEvent += new DeviceNotifyEventHandler(Win32DeviceNotification);
			this.SaveExitPanel.Click += new EventHandler(SaveExitPanel_Click);
			this.SaveExitPanel.MouseEnter += new EventHandler(SaveExitPanel_MouseEnter);
			this.SaveExitPanel.MouseLeave += new EventHandler(SaveExitPanel_MouseLeave);
			this.SaveExitPanel.MouseMove += new MouseEventHandler(SaveExitPanel_MouseMove);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(StatusFormClass));
			this.StatusPanel = new Panel();
			this.SaveExitPanel = new Panel();
			this.DLdataGrid = new DataGridView();
			this.Column1 = new DataGridViewTextBoxColumn();
			this.Column2 = new DataGridViewTextBoxColumn();
			this.Column3 = new DataGridViewTextBoxColumn();
			this.Column4 = new DataGridViewTextBoxColumn();
			this.DLconMnu = new ContextMenuStrip(this.components);
			this.DLconMnuRefresh = new ToolStripMenuItem();
			this.DLconMnuTimed = new ToolStripMenuItem();
			this.DLconMnuTimedInterval = new ToolStripMenuItem();
			this.DLconMnuTimedTimerOn = new ToolStripMenuItem();
			this.DLconMnuTimedTimerOff = new ToolStripMenuItem();
			this.DLconMnuEXIT = new ToolStripMenuItem();
			this.img16x16x20res = new ImageList(this.components);
			this.FormatControlPanel = new Panel();
			this.RadixControlPanel = new Panel();
			this.img64x32x3res = new ImageList(this.components);
			this.DriveBtnPanel = new Panel();
			this.StatusFormBtnPanel = new Panel();
			this.SFbtnSettForm = new Button();
			this.SFbtnImgs = new ImageList(this.components);
			this.SFbtnIDform = new Button();
			this.SFbtnToggleTimer = new Button();
			this.img192x32x16res = new ImageList(this.components);
			this.SplashPanel = new Panel();
			this.StatusPanel.SuspendLayout();
			((ISupportInitialize)(this.DLdataGrid)).BeginInit();
			this.DLconMnu.SuspendLayout();
			this.StatusFormBtnPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// StatusPanel
			// 
			this.StatusPanel.Controls.Add(this.DLdataGrid);
			this.StatusPanel.Location = new Point(2, 38);
			this.StatusPanel.Margin = new Padding(0);
			this.StatusPanel.MinimumSize = new Size(390, 384);
			this.StatusPanel.Name = "StatusPanel";
			this.StatusPanel.Size = new Size(390, 384);
			this.StatusPanel.TabIndex = 1;
			// 
			// DLdataGrid
			// 
			this.DLdataGrid.AllowUserToAddRows = false;
			this.DLdataGrid.AllowUserToDeleteRows = false;
			this.DLdataGrid.AllowUserToResizeColumns = false;
			this.DLdataGrid.AllowUserToResizeRows = false;
			this.DLdataGrid.BackgroundColor = Color.LightGray;
			this.DLdataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = Color.LightGray;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = Color.Black;
			dataGridViewCellStyle1.SelectionBackColor = Color.RoyalBlue;
			dataGridViewCellStyle1.SelectionForeColor = Color.White;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
			this.DLdataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.DLdataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.DLdataGrid.Columns.AddRange(new DataGridViewColumn[] {
				this.Column1,
				this.Column2,
				this.Column3,
				this.Column4});
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = Color.LightGray;
			dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = Color.RoyalBlue;
			dataGridViewCellStyle2.SelectionForeColor = Color.White;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			this.DLdataGrid.DefaultCellStyle = dataGridViewCellStyle2;
			this.DLdataGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.DLdataGrid.EnableHeadersVisualStyles = false;
			this.DLdataGrid.GridColor = Color.DarkGray;
			this.DLdataGrid.Location = new Point(4, 2);
			this.DLdataGrid.Margin = new Padding(0);
			this.DLdataGrid.MultiSelect = false;
			this.DLdataGrid.Name = "DLdataGrid";
			this.DLdataGrid.ReadOnly = true;
			this.DLdataGrid.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = Color.LightGray;
			dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = Color.Black;
			dataGridViewCellStyle3.SelectionBackColor = Color.RoyalBlue;
			dataGridViewCellStyle3.SelectionForeColor = Color.White;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
			this.DLdataGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.DLdataGrid.RowHeadersVisible = false;
			this.DLdataGrid.RowHeadersWidth = 4;
			dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle4.BackColor = Color.LightGray;
			dataGridViewCellStyle4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle4.ForeColor = Color.Black;
			dataGridViewCellStyle4.SelectionBackColor = Color.RoyalBlue;
			dataGridViewCellStyle4.SelectionForeColor = Color.White;
			dataGridViewCellStyle4.WrapMode = DataGridViewTriState.False;
			this.DLdataGrid.RowsDefaultCellStyle = dataGridViewCellStyle4;
			this.DLdataGrid.RowTemplate.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			this.DLdataGrid.RowTemplate.DefaultCellStyle.BackColor = Color.LightGray;
			this.DLdataGrid.RowTemplate.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.DLdataGrid.RowTemplate.DefaultCellStyle.ForeColor = Color.Black;
			this.DLdataGrid.RowTemplate.DefaultCellStyle.SelectionBackColor = Color.RoyalBlue;
			this.DLdataGrid.RowTemplate.DefaultCellStyle.SelectionForeColor = Color.White;
			this.DLdataGrid.RowTemplate.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
			this.DLdataGrid.ScrollBars = ScrollBars.Vertical;
			this.DLdataGrid.ShowCellErrors = false;
			this.DLdataGrid.ShowCellToolTips = false;
			this.DLdataGrid.ShowEditingIcon = false;
			this.DLdataGrid.ShowRowErrors = false;
			this.DLdataGrid.Size = new Size(384, 380);
			this.DLdataGrid.TabIndex = 1;
			this.DLdataGrid.MouseDown += new MouseEventHandler(this.DLdataGridMouseDown);
			this.DLdataGrid.Click += new EventHandler(this.DLdataGridClick);
			this.DLdataGrid.CellContentClick += new DataGridViewCellEventHandler(this.DLdataGridCellContentClick);
			// 
			// Column1
			// 
			this.Column1.HeaderText = "Drive";
			this.Column1.MinimumWidth = 24;
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.Resizable = DataGridViewTriState.False;
			this.Column1.Width = 40;
			// 
			// Column2
			// 
			this.Column2.HeaderText = "Name";
			this.Column2.MinimumWidth = 12;
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Width = 80;
			// 
			// Column3
			// 
			this.Column3.HeaderText = "Free";
			this.Column3.MinimumWidth = 12;
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.Resizable = DataGridViewTriState.False;
			// 
			// Column4
			// 
			this.Column4.HeaderText = "Size";
			this.Column4.MinimumWidth = 12;
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.Resizable = DataGridViewTriState.True;
			// 
			// DLconMnu
			// 
			this.DLconMnu.Items.AddRange(new ToolStripItem[] {
				this.DLconMnuRefresh,
				this.DLconMnuTimed,
				this.DLconMnuEXIT});
			this.DLconMnu.Name = "DLconMnu";
			this.DLconMnu.Size = new Size(134, 70);
			// 
			// DLconMnuRefresh
			// 
			this.DLconMnuRefresh.Name = "DLconMnuRefresh";
			this.DLconMnuRefresh.Size = new Size(133, 22);
			this.DLconMnuRefresh.Text = "Refresh";
			this.DLconMnuRefresh.Click += new EventHandler(this.DLconMnuRefreshClick);
			// 
			// DLconMnuTimed
			// 
			this.DLconMnuTimed.DropDownItems.AddRange(new ToolStripItem[] {
				this.DLconMnuTimedInterval,
				this.DLconMnuTimedTimerOn,
				this.DLconMnuTimedTimerOff});
			this.DLconMnuTimed.Name = "DLconMnuTimed";
			this.DLconMnuTimed.Size = new Size(133, 22);
			this.DLconMnuTimed.Text = "Timed";
			// 
			// DLconMnuTimedInterval
			// 
			this.DLconMnuTimedInterval.Name = "DLconMnuTimedInterval";
			this.DLconMnuTimedInterval.Size = new Size(132, 22);
			this.DLconMnuTimedInterval.Text = "Interval";
			this.DLconMnuTimedInterval.Click += new EventHandler(this.DLconIntervalClick);
			// 
			// DLconMnuTimedTimerOn
			// 
			this.DLconMnuTimedTimerOn.Name = "DLconMnuTimedTimerOn";
			this.DLconMnuTimedTimerOn.Size = new Size(132, 22);
			this.DLconMnuTimedTimerOn.Text = "On";
			this.DLconMnuTimedTimerOn.Click += new EventHandler(this.DLconTimerOnClick);
			// 
			// DLconMnuTimedTimerOff
			// 
			this.DLconMnuTimedTimerOff.Name = "DLconMnuTimedTimerOff";
			this.DLconMnuTimedTimerOff.Size = new Size(132, 22);
			this.DLconMnuTimedTimerOff.Text = "Off";
			this.DLconMnuTimedTimerOff.Click += new EventHandler(this.DLconTimerOffClick);
			// 
			// DLconMnuEXIT
			// 
			this.DLconMnuEXIT.Name = "DLconMnuEXIT";
			this.DLconMnuEXIT.Size = new Size(133, 22);
			this.DLconMnuEXIT.Text = "EXIT";
			this.DLconMnuEXIT.Click += new EventHandler(this.DLconMnuEXITClick);
			// 
			// img16x16x20res
			// 
			this.img16x16x20res.ImageStream = ((ImageListStreamer)(resources.GetObject("img16x16x20res.ImageStream")));
			this.img16x16x20res.TransparentColor = Color.Transparent;
			this.img16x16x20res.Images.SetKeyName(0, "DS16ICOS.bmp");
			// 
			// FormatControlPanel
			// 
			this.FormatControlPanel.BackColor = Color.LightGray;
			this.FormatControlPanel.BackgroundImageLayout = ImageLayout.Stretch;
			this.FormatControlPanel.Location = new Point(6, 4);
			this.FormatControlPanel.Margin = new Padding(0);
			this.FormatControlPanel.MinimumSize = new Size(266, 32);
			this.FormatControlPanel.Name = "FormatControlPanel";
			this.FormatControlPanel.Size = new Size(266, 32);
			this.FormatControlPanel.TabIndex = 2;
			// 
			// RadixControlPanel
			// 
			this.RadixControlPanel.Location = new Point(282, 4);
			this.RadixControlPanel.Margin = new Padding(0);
			this.RadixControlPanel.Name = "RadixControlPanel";
			this.RadixControlPanel.Size = new Size(64, 32);
			this.RadixControlPanel.TabIndex = 3;
			// 
			// img64x32x3res
			// 
			this.img64x32x3res.ImageStream = ((ImageListStreamer)(resources.GetObject("img64x32x3res.ImageStream")));
			this.img64x32x3res.TransparentColor = Color.Transparent;
			this.img64x32x3res.Images.SetKeyName(0, "DFORMAT-R00.bmp");
			this.img64x32x3res.Images.SetKeyName(1, "DFORMAT-R01.bmp");
			this.img64x32x3res.Images.SetKeyName(2, "DFORMAT-R02.bmp");
			// 
			// SaveExitPanel
			// 
			this.SaveExitPanel.Location = new Point(364, 438);
			this.SaveExitPanel.Margin = new Padding(0);
			this.SaveExitPanel.Name = "SaveExitPanel";
			this.SaveExitPanel.Size = new Size(32, 32);
			this.SaveExitPanel.BackgroundImage = DSpace1.EXSV0;
			this.SaveExitPanel.TabIndex = 0;
			// 
			// DriveBtnPanel
			// 
			this.DriveBtnPanel.BackColor = Color.LightGray;
			this.DriveBtnPanel.BackgroundImage = DSpace1.DGY;
			this.DriveBtnPanel.BackgroundImageLayout = ImageLayout.None;
			this.DriveBtnPanel.Location = new Point(44, 430);
			this.DriveBtnPanel.Margin = new Padding(0);
			this.DriveBtnPanel.Name = "DriveBtnPanel";
			this.DriveBtnPanel.Size = new Size(312, 48);
			this.DriveBtnPanel.TabIndex = 4;
			// 
			// StatusFormBtnPanel
			// 
			this.StatusFormBtnPanel.Controls.Add(this.SFbtnSettForm);
			this.StatusFormBtnPanel.Controls.Add(this.SFbtnIDform);
			this.StatusFormBtnPanel.Controls.Add(this.SFbtnToggleTimer);
			this.StatusFormBtnPanel.Location = new Point(4, 430);
			this.StatusFormBtnPanel.Margin = new Padding(0);
			this.StatusFormBtnPanel.Name = "StatusFormBtnPanel";
			this.StatusFormBtnPanel.Size = new Size(32, 48);
			this.StatusFormBtnPanel.TabIndex = 2;
			// 
			// SFbtnSettForm
			// 
			this.SFbtnSettForm.FlatAppearance.BorderSize = 0;
			this.SFbtnSettForm.FlatStyle = FlatStyle.Flat;
			this.SFbtnSettForm.ImageIndex = 5;
			this.SFbtnSettForm.ImageList = this.SFbtnImgs;
			this.SFbtnSettForm.Location = new Point(16, 32);
			this.SFbtnSettForm.Margin = new Padding(0);
			this.SFbtnSettForm.Name = "SFbtnSettForm";
			this.SFbtnSettForm.Size = new Size(16, 16);
			this.SFbtnSettForm.TabIndex = 3;
			this.SFbtnSettForm.UseVisualStyleBackColor = true;
			this.SFbtnSettForm.Click += new EventHandler(this.SFbtnSettFormClick);
			// 
			// SFbtnImgs
			// 
			this.SFbtnImgs.ImageStream = ((ImageListStreamer)(resources.GetObject("SFbtnImgs.ImageStream")));
			this.SFbtnImgs.TransparentColor = Color.Transparent;
			this.SFbtnImgs.Images.SetKeyName(0, "DP16TMR1.bmp");
			this.SFbtnImgs.Images.SetKeyName(1, "DP16TMR2.bmp");
			this.SFbtnImgs.Images.SetKeyName(2, "DP16ARW1.bmp");
			this.SFbtnImgs.Images.SetKeyName(3, "DP16ARW2.bmp");
			this.SFbtnImgs.Images.SetKeyName(4, "DP16ID.bmp");
			this.SFbtnImgs.Images.SetKeyName(5, "DP16SETT.bmp");
			// 
			// SFbtnIDform
			// 
			this.SFbtnIDform.FlatAppearance.BorderSize = 0;
			this.SFbtnIDform.FlatStyle = FlatStyle.Flat;
			this.SFbtnIDform.ImageIndex = 4;
			this.SFbtnIDform.ImageList = this.SFbtnImgs;
			this.SFbtnIDform.Location = new Point(0, 32);
			this.SFbtnIDform.Margin = new Padding(0);
			this.SFbtnIDform.Name = "SFbtnIDform";
			this.SFbtnIDform.Size = new Size(16, 16);
			this.SFbtnIDform.TabIndex = 2;
			this.SFbtnIDform.UseVisualStyleBackColor = true;
			this.SFbtnIDform.Click += new EventHandler(this.SFbtnIDformClick);
			// 
			// SFbtnToggleTimer
			// 
			this.SFbtnToggleTimer.BackgroundImageLayout = ImageLayout.None;
			this.SFbtnToggleTimer.FlatAppearance.BorderSize = 0;
			this.SFbtnToggleTimer.FlatStyle = FlatStyle.Flat;
			this.SFbtnToggleTimer.BackgroundImage = DSpace1.CLK24GY;
			this.SFbtnToggleTimer.Location = new Point(4, 4);
			this.SFbtnToggleTimer.Margin = new Padding(0);
			this.SFbtnToggleTimer.Name = "SFbtnToggleTimer";
			this.SFbtnToggleTimer.Size = new Size(24, 24);
			this.SFbtnToggleTimer.TabIndex = 0;
			this.SFbtnToggleTimer.TextAlign = ContentAlignment.TopLeft;
			this.SFbtnToggleTimer.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.SFbtnToggleTimer.UseVisualStyleBackColor = true;
			this.SFbtnToggleTimer.Click += new EventHandler(this.SFbtnToggleTimerClick);
			// 
			// img192x32x16res
			// 
			this.img192x32x16res.ImageStream = ((ImageListStreamer)(resources.GetObject("img192x32x16res.ImageStream")));
			this.img192x32x16res.TransparentColor = Color.Transparent;
			this.img192x32x16res.Images.SetKeyName(0, "DFORMAT-F00.bmp");
			this.img192x32x16res.Images.SetKeyName(1, "DFORMAT-F01.bmp");
			this.img192x32x16res.Images.SetKeyName(2, "DFORMAT-F02.bmp");
			this.img192x32x16res.Images.SetKeyName(3, "DFORMAT-F03.bmp");
			this.img192x32x16res.Images.SetKeyName(4, "DFORMAT-F04.bmp");
			this.img192x32x16res.Images.SetKeyName(5, "DFORMAT-F05.bmp");
			this.img192x32x16res.Images.SetKeyName(6, "DFORMAT-F06.bmp");
			this.img192x32x16res.Images.SetKeyName(7, "DFORMAT-F07.bmp");
			this.img192x32x16res.Images.SetKeyName(8, "DFORMAT-F08.bmp");
			this.img192x32x16res.Images.SetKeyName(9, "DFORMAT-F09.bmp");
			this.img192x32x16res.Images.SetKeyName(10, "DFORMAT-F10.bmp");
			this.img192x32x16res.Images.SetKeyName(11, "DFORMAT-F11.bmp");
			this.img192x32x16res.Images.SetKeyName(12, "DFORMAT-F12.bmp");
			this.img192x32x16res.Images.SetKeyName(13, "DFORMAT-F13.bmp");
			this.img192x32x16res.Images.SetKeyName(14, "DFORMAT-F14.bmp");
			this.img192x32x16res.Images.SetKeyName(15, "DFORMAT-F15.bmp");
			// 
			// SplashPanel
			// 
			this.SplashPanel.BackgroundImageLayout = ImageLayout.Center;
			this.SplashPanel.Enabled = false;
			this.SplashPanel.Location = new Point(0, 0);
			this.SplashPanel.Margin = new Padding(0);
			this.SplashPanel.Name = "SplashPanel";
			this.SplashPanel.Size = new Size(398, 480);
			this.SplashPanel.TabIndex = 6;
			this.SplashPanel.Visible = false;
			// 
			// StatusFormClass
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.LightGray;
			this.ClientSize = new Size(398, 480);
			this.ControlBox = false;
			this.Controls.Add(this.SaveExitPanel);
			this.Controls.Add(this.StatusFormBtnPanel);
			this.Controls.Add(this.DriveBtnPanel);
			this.Controls.Add(this.FormatControlPanel);
			this.Controls.Add(this.StatusPanel);
			this.Controls.Add(this.RadixControlPanel);
			this.Controls.Add(this.SplashPanel);
			this.ForeColor = SystemColors.ControlText;
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(408, 490);
			this.Name = "StatusFormClass";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.Manual;
			this.StatusPanel.ResumeLayout(false);
			((ISupportInitialize)(this.DLdataGrid)).EndInit();
			this.DLconMnu.ResumeLayout(false);
			this.StatusFormBtnPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		internal void StatusForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			DSdata.TimerOff();
			DSdata.SubmitFinished = true;
		}

		/// <summary>
		/// The worker starts at once; its DoWork lives in DSdata, while progress is handled on this
		/// form.
		/// </summary>
		internal void SubmitWorkerInit()
		{
			DSdata.SubmitWorker = new BackgroundWorker();
			DSdata.SubmitWorker.WorkerReportsProgress = true;
			DSdata.SubmitWorker.DoWork += new DoWorkEventHandler(DSdata.SubmitWorker_DoWork);
			DSdata.SubmitWorker.ProgressChanged += new ProgressChangedEventHandler(SubmitWorker_ProgressChanged);
			DSdata.SubmitWorker.RunWorkerAsync();
		}

		/// <summary>
		/// The worker sends the drive index as ProgressPercentage and a DrvStatusType as UserState.
		/// An index above MaxDrives is ignored, and the row is shown only when the status value is
		/// numerically 2 or more.
		/// </summary>
		internal void SubmitWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			DSdata.DrvStatusType dstat = (DSdata.DrvStatusType)e.UserState;
			int i = e.ProgressPercentage;
			if (i <= DSdata.MaxDrives)
			{
				DSdata.DrvStatuses[i] = dstat;
				DLdataGrid.Rows[i].Visible = (int)DSdata.DrvStatuses[i] >= 2;
				UpdateUI(i, dstat);
			}
		}

		/// <summary>
		/// Only DrvUpdated copies the label, free space and size from the DSdata arrays into the
		/// row and clears the drive's UpdateList flag. Every other listed status just redraws the
		/// indicator, and statuses not listed do nothing.
		/// </summary>
		internal void UpdateUI(int i, DSdata.DrvStatusType dstat)
		{
			switch (dstat)
			{
				case DSdata.DrvStatusType.DrvUpdated:
					DLdataGrid.Rows[i].Cells[1].Value = DSdata.DiskLabels[i];
					DLdataGrid.Rows[i].Cells[2].Value = LanlaTia.KMGTPEstring(DSdata.DiskSpaces[i]);
					DLdataGrid.Rows[i].Cells[3].Value = LanlaTia.KMGTPEstring(DSdata.DiskSizes[i]);
					DLdataGrid.Rows[i].Visible = true;
					DSdata.UpdateList[i] = false;
					DSdata.DrvStatuses[i] = dstat;
					SetIndicator(i);
					break;
				case DSdata.DrvStatusType.DrvQueued:
				case DSdata.DrvStatusType.DrvSuspended:
				case DSdata.DrvStatusType.DrvOnErrorList:
				case DSdata.DrvStatusType.DrvNotTimed:
				case DSdata.DrvStatusType.DrvInactive:
				case DSdata.DrvStatusType.DrvDisabled:
					SetIndicator(i);
					break;
			}
		}

		internal void UI_UPDate(object sender, UPDEventArgs e)
		{
			UpdateUI(e.Index, e.Status);
		}

		/// <summary>
		/// Returns the three-character slice starting at k*3+1, so k=0 starts at position 1 and k=2
		/// starts at position 7.
		/// </summary>
		internal string ImgBlockName(int k)
		{
			k = k * 3 + 1;
			string ss = bitmapNamePart.Copy(bitmapNamePart, k, 3).ToString();
			return ss;
		}

		/// <summary>
		/// When NoOK(i) holds, looks up the block for the status, moves to its ticking variant by
		/// adding 7, and copies the drive's cell from that block into DriveBtnImage at the cell's
		/// x,y.
		/// </summary>
		internal void LoadBtnDisplayBlock(int i, DSdata.DrvStatusType dstat)
		{
			int st = (int)dstat;
			int j = 0;
			int x = 0;
			int y = 0;
			if (DSdata.NoOK(i))
			{
				j = DSdata.BtnBitmapEnumIndexes[st];
				if (DSdata.Ticking[i])
				{
					j += 7;
				}
				DSdata.BtnImages.IndexToXY(DSdata.BtnImages, i, ref x, ref y);
				DSdata.BtnImages.PutBitmap(DSdata.BtnAlphas[j].BM1Darr[i], DriveBtnImage, x, y);
			}
		}

		/// <summary>
		/// Blocks 0-6 are the plain indicator images and 7-13 their ticking variants, which is why
		/// SetIndicator adds 7. The loop reads every entry up to maxDrvImgBlockIndex, and only
		/// entries 0-13 are assigned.
		/// </summary>
		internal void InitDrvImgBlocks()
		{
			Bitmap[] blocks = new Bitmap[DSdata.maxDrvImgBlockIndex + 1];
			blocks[0] = DSpace1.DGY;
			blocks[1] = DSpace1.EGY;
			blocks[2] = DSpace1.EBK;
			blocks[3] = DSpace1.EBL;
			blocks[4] = DSpace1.EGR;
			blocks[5] = DSpace1.EYL;
			blocks[6] = DSpace1.ERD;
			blocks[7] = DSpace1.DGYT;
			blocks[8] = DSpace1.EGYT;
			blocks[9] = DSpace1.EBKT;
			blocks[10] = DSpace1.EBLT;
			blocks[11] = DSpace1.EGRT;
			blocks[12] = DSpace1.EYLT;
			blocks[13] = DSpace1.ERDT;
			for (int i = 0; i <= DSdata.maxDrvImgBlockIndex; i++)
			{
				// A 13×2 grid of 24×24 cells gives 312×48 pixels, the same size as DriveBtnPanel
				// and DriveBtnImage.
				DSdata.BtnAlphas[i] = new BitmapBlockArrayClass(13, 2, 24, 24);
				DSdata.BtnAlphas[i].LoadImageBlock(blocks[i]);
				DSdata.BtnAlphas[i].importBitmapToBitmapImage(blocks[i]);
				DSdata.BtnAlphas[i].LoadFromArr = true;
			}
			DriveBtnImage = new Bitmap(312, 48);
			DSdata.BtnImages = new BitmapBlockArrayClass(13, 2, 24, 24);
			DSdata.BtnImages.LoadImageBlock(DSdata.BtnAlphas[0].ImageBitmap);
			// The live image set starts as a copy of block 0's cells 1 through 26, so every button
			// begins in the first block's look.
			DSdata.BtnImages.Transfer(DSdata.BtnAlphas[0], DSdata.BtnImages, 1, 26);
			DSdata.BtnImages.Splice(1);
			DSdata.BtnImages.StoreToImage = true;
			DSdata.BtnImages.StoreToArr = false;
		}

		/// <summary>
		/// TIinUse makes a nested call return without copying anything; the skipped call is not
		/// queued.
		/// </summary>
		internal void TransferImage(int imgNo, int indx)
		{
			if (TIinUse == 0)
			{
				TIinUse++;
				DSdata.BtnImages.BM1Darr[indx] = DSdata.BtnAlphas[imgNo].BM1Darr[indx];
				DSdata.BtnImages.Splice();
				TIinUse--;
			}
		}

		/// <summary>
		/// Uses the row last recorded by DLdataGridClick as the drive index. If the refresh fails,
		/// the row is hidden and the drive forced to DrvDisabled.
		/// </summary>
		private void DLconMnuRefreshClick(object sender, EventArgs e)
		{
			Int32 w = StatusFormCrntRowIndx;
			
			if (!RefreshDriveInfo(w, true, DSdata.CallerLocation.FromDLconMnuClick))
			{
				DLdataGrid.Rows[w].Visible = false;
				DSdata.DrvStatuses[w] = DSdata.DrvStatusType.DrvDisabled;
			}
				
			SetIndicator(w);
		}

		private void DLconIntervalClick(object sender, EventArgs e)
		{
			SFbtnSettForm.PerformClick();
		}

		/// <summary>
		/// Turns off ticking for the selected drive, removes the timer icon on the settings form,
		/// and keeps the On and Off menu checks mutually exclusive.
		/// </summary>
		private void DLconTimerOffClick(object sender, EventArgs e)
		{
			int w = StatusFormCrntRowIndx;
			DSdata.Ticking[w] = false;
			SettingsFormClass settingsForm = (SettingsFormClass)DSdata.SettingsFormRef;
			settingsForm.DPBasePanel.DPiIconPanel[w].BackgroundImage = null;
			this.DLconMnuTimedTimerOff.Checked = true;
			this.DLconMnuTimedTimerOn.Checked = false;
			this.SetIndicator(w);
		}

		private void DLconTimerOnClick(object sender, EventArgs e)
		{
			int w = StatusFormCrntRowIndx;
			DSdata.Ticking[w] = true;
			SettingsFormClass settingsForm = (SettingsFormClass)DSdata.SettingsFormRef;
			settingsForm.DPBasePanel.DPiIconPanel[w].BackgroundImage = DSpace1.TGY;
			this.DLconMnuTimedTimerOn.Checked = true;
			this.DLconMnuTimedTimerOff.Checked = false;
			this.SetIndicator(w);
		}

		/// <summary>
		/// The left shift moves the low bits up, and the masked top bits wrap to the bottom. For
		/// example ROL(0x12345678, 8) gives 0x34567812; with bits 0 the mask is zero and the input
		/// comes back unchanged.
		/// </summary>
		public UInt32 ROL(UInt32 inp, int bits)
		{
			UInt32 y;
			bits %= 32;
			y = (inp << bits) | ((inp & ~(UInt32.MaxValue >> bits)) >> 32 - bits);
			return y;
		}

		/// <summary>
		/// Mirror of ROL: ROR(0x12345678, 8) gives 0x78123456 because the low byte 0x78 moves to
		/// the top.
		/// </summary>
		public UInt32 ROR(UInt32 inp, int bits)
		{
			UInt32 y;
			bits %= 32;
			y = (inp >> bits) | ((inp & ~(UInt32.MaxValue << bits)) << 32 - bits);
			return y;
		}

		/// <summary>
		/// Values 0-9 map to '0'-'9' (offset 48), and 10-15 map to 'A'-'F' (offset 55, so 10
		/// becomes 65, 'A').
		/// </summary>
		public string HexDigit(byte b)
		{
			string ss;
			char c;
			if (b < 10)
			{
				c = (char)(b + 48);
			}
			else
			{
				c = (char)(b + 55);
			}
			ss = c.ToString();
			return ss;
		}

		public LanlaTia.ST2 HexChar(byte b)
		{
			char c;
			LanlaTia.ST2 st = new LanlaTia.ST2();
			if (b < 10)
			{
				c = (char)(b + 48);
			}
			else
			{
				c = (char)(b + 55);
			}
			st.Set(c.ToString());
			return st;
		}

		/// <summary>
		/// Splits the byte into its high and low nibbles: 0xAF gives "A" then "F", so "AF".
		/// </summary>
		public string Hex2(byte b)
		{
			string ss, tt;
			byte bq, br;

			bq = (byte)(b / 16);
			br = (byte)(b % 16);

			tt = HexDigit(bq);
			ss = tt + HexDigit(br);

			return ss;
		}

		/// <summary>
		/// Rotating right by 8*i brings byte i into the low 8 bits. Each byte's two digits are
		/// prepended, so the most significant byte ends up first: 0x1A2B3C4D gives "1A2B3C4D".
		/// </summary>
		public string Hex8(Int32 v)
		{
			string ss = "";
			byte b;
			for (byte i = 0; i <= 3; i++)
			{
				b = (byte)(ROR((UInt32)v, 8 * i) & 255);
				ss = HexDigit((byte)(b / 16)) + HexDigit((byte)(b % 16)) + ss;
			}
			return ss;
		}

		/// <summary>
		/// Same byte order as Hex8, but it builds the result as an ST8.
		/// </summary>
		public LanlaTia.ST8 BigHex(UInt32 v)
		{
			LanlaTia.ST8 st = new LanlaTia.ST8();
			byte b;
			for (byte i = 0; i <= 3; i++)
			{
				b = (byte)(ROR(v, 8 * i) & 255);
				st.Set(HexChar((byte)(b / 16)) + HexChar((byte)(b % 16)) + st);
			}
			return st;
		}

		/// <summary>
		/// Builds the 80-character ID record: eight hex digits of the base-36 value, a space, the
		/// 17-character TimeString, then " ID", the six-character id and ".DSK", padded to 40.
		/// After that come " ID: " and the description, padded to 80.
		/// </summary>
		internal LanlaTia.STRING IDfileData(LanlaTia.ST8 id, LanlaTia.ST40 desc)
		{
			LanlaTia.STRING ss = new LanlaTia.STRING();
			LanlaTia.ST12 s = new LanlaTia.ST12();
			int b = 1;
			s.Add(id);
			// A six-character id is used as it is. Eight or more characters lose a leading "ID"
			// and anything from ".DSK" onward, and any other length is replaced by "000000".
			if (id.Len != 6) 
			{
				if (id.Len >= 8)
				{
					   if (s.Pos("ID") == 1)
						 {
							 s.Delete(1, 2);
						 }
					   b = s.Pos(".DSK");
					   if (b > 0)
						 {
							 s.Len = (byte)(b - 1);
						 }
				}
				else
				{
					s.Clear();
					s.Add("000000");
				}
			}
			// The id is read as a base-36 number whose value doubles as a packed time, so the hex
			// and time fields both come from the id.
			UInt32 t = Time10((LanlaTia.ST8)s);
			ss.Set(BigHex(t));
			ss.AddChar(' ');
			ss.Add(TimeString(t));
			ss.Add(" ID");
			ss.Add(s);
			ss.Add(".DSK");
			ss.Pad(ref ss, "2 ", 40);
			ss.Add(" ID: ");
			ss.Add(desc);
			ss.Pad(ref ss, "2 ", 80);
			return ss;
		}

		/// <summary>
		/// Packs a DOS-style date-time: years since 1980 in bits 25-31, month in 21-24, day in
		/// 16-20, hour in 11-15, minute in 5-10, and seconds halved in 0-4. Thirty seconds is
		/// stored as 15, and odd seconds lose their last second.
		/// </summary>
		internal uint PakTime(int mo, int day, int yr, int hr, int min, int sec)
		{
			uint tw = (uint)(((yr - 1980) << 25) + (mo << 21) + (day << 16) + (hr << 11) + (min << 5) + (sec >> 1));
			return tw;
		}

		/// <summary>
		/// Reverses PakTime into row index of tarr. Seconds are doubled back, so a stored 15
		/// becomes 30.
		/// </summary>
		internal void LoadTarr(uint time, ref byte[,] tarr, int index)
		{
			tarr[index, 0] = (byte)((time & 0x1F) << 1);
			tarr[index, 1] = (byte)(((time >> 5) & 0x3F));
			tarr[index, 2] = (byte)(((time >> 11) & 0x1F));
			tarr[index, 3] = (byte)(((time >> 16) & 0x1F));
			tarr[index, 4] = (byte)(((time >> 21) & 0x0F));
			tarr[index, 5] = (byte)(((time >> 25) & 0xFF));
		}

		/// <summary>
		/// Produces "MM-DD-YY HH:MM:SS", 17 characters; the year is (offset + 1980) mod 100.
		/// </summary>
		internal LanlaTia.ST24 TimeString(UInt32 time)
		{
			LanlaTia.ST24 ss = new LanlaTia.ST24();
			LoadTarr(time, ref Tarr, 0);
			ss.Set(ss.TwoStr(Tarr[0, 4]) + "-" + ss.TwoStr(Tarr[0, 3]) + "-" + ss.TwoStr((byte)((Tarr[0, 5] + 1980) % 100)) + " " +
												ss.TwoStr(Tarr[0, 2]) + ":" + ss.TwoStr(Tarr[0, 1]) + ":" + ss.TwoStr(Tarr[0, 0]));

			return ss;
		}

		/// <summary>
		/// Packs the current local time, or returns 0 when the year is before 1980 and cannot be
		/// stored in the 7-bit year field.
		/// </summary>
		internal UInt32 SysDTime()
		{
			DateTime dd = DateTime.Now;

			bool br = true;
			int yr = 0;
			int mo = 0;
			int d = 0;
			int h = 0;
			int n = 0;
			int s = 0;
			uint packed = 0;
			if (br)
			{
				yr = dd.Year;
				mo = dd.Month;
				d = dd.Day;
				h = dd.Hour;
				n = dd.Minute;
				s = dd.Second;
				if (yr < 1980)
				{
					br = false;
				}
			}
			if (br)
			{
				packed = PakTime(mo, d, yr, h, n, s);
			}
			return packed;
		}

		/// <summary>
		/// Returns 0 for a null FileInfo, a failed creation-time read, or a year before 1980;
		/// otherwise it returns the packed creation time.
		/// </summary>
		internal UInt32 TimeFunc(FileInfo fi)
		{
			if (fi == null)
			{
				return 0;
			}
			DateTime dd = new DateTime();
			bool br = true;
			try
			{
				dd = File.GetCreationTime(fi.FullName);
			}
			catch
			{
				br = false;
			}
			int yr = 0;
			int mo = 0;
			int d = 0;
			int h = 0;
			int n = 0;
			int s = 0;
			uint packed = 0;
			if (br)
			{
				yr = dd.Year;
				mo = dd.Month;
				d = dd.Day;
				h = dd.Hour;
				n = dd.Minute;
				s = dd.Second;
				if (yr < 1980)
				{
					br = false;
				}
			}
			if (br)
			{
				packed = PakTime(mo, d, yr, h, n, s);
			}
			return packed;
		}

		/// <summary>
		/// Fills positions 1-6 most significant first and stops once the remainder reaches 0,
		/// leaving the rest as '0'. For example 36 gives "000010": four zero digits, then 1 × 36,
		/// then remainder 0.
		/// </summary>
		internal LanlaTia.ST8 Time36(uint valong)
		{
			int i = 1;
			LanlaTia.ST8 ss = new LanlaTia.ST8("000000");
			ushort digit = 0;
			while (i < 7 & valong != 0)
			{
				digit = (ushort)(valong / AZ09scale[i - 1]);
				if (digit > 9)
				{
					ss[(ushort)i] = (byte)(digit + 55);
				}
				else
				{
					ss[(ushort)i] = (byte)(digit + 48);
				}
				if (digit > 0)
				{
					valong -= (uint)(digit * AZ09scale[i - 1]);
				}
				i++;
			}
			return ss;
		}

		/// <summary>
		/// Walks from the last character to the first, multiplying each digit by AZ09scale[k-1].
		/// For "000010", the '1' at position 5 gives 1 × 36 = 36, which reverses Time36. Characters
		/// below 'A' are treated as decimal digits.
		/// </summary>
		internal uint Time10(LanlaTia.ST8 s)
		{
			ushort i = 0;
			byte k = s.Len;
			uint x = 0;
			while (k > 0)
			{
				i = LanlaTia.BYTE(s[k]);
				if (i < 65)
				{
					i -= 48;
				}
				else
				{
					i -= 55;
				}
				x = i * AZ09scale[k - 1] + x;
				k--;
			}
			return x;
		}

		/// <summary>
		/// Reads at most the first 80 bytes into positions 1-80 of the string buffer. Len is the
		/// count actually read, so a short file gives a shorter result, and a failed open returns
		/// an empty string.
		/// </summary>
		internal LanlaTia.ST80 IDDescriptionfromFile(FileInfo fi)
		{
			LanlaTia.ST80 ss = new LanlaTia.ST80();
			bool br = true;
			Stream str = null;

			try
			{
				str = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
			}
			catch
			{
				br = false;
			}
			if (br && str.CanRead)
			{
				byte[] b = new byte[80];
				int n = 0;
				try
				{
					n = str.Read(b, 0, 80);
				}
				catch
				{
					br = false;
				}
				if (br)
				{
					Array.Copy(b, 0, ss.B, 1, 80);
					ss.Len = (byte)n;
				}
			}
			if (str != null)
			{
				str.Close();
			}
			return ss;
		}

		/// <summary>
		/// Writes bytes 1-80 of IDdata to the diskID file in IDpath and truncates the file to 80
		/// bytes. It returns -1 if the file cannot be opened for writing, otherwise 0.
		/// </summary>
		internal int IDDescriptionToFile(LanlaTia.ST12 diskID, LanlaTia.STRING IDpath, LanlaTia.ST80 IDdata)
		{
			int err = 0;
			string fileName = "";
			FileAttributes attributes = FileAttributes.Normal;
			FileStream fs = null;
			IDpath.Slash();
			IDpath.Add(diskID);
			fileName = IDpath.ToString();
			bool br = File.Exists(fileName);
			if (br)
			{
				// An existing file is set to Normal first so that read-only, hidden or system
				// attributes do not block the write.
				try
				{
					attributes = File.GetAttributes(fileName);
					File.SetAttributes(fileName, FileAttributes.Normal);
				}
				catch
				{
					br = false;
				}
			}
			try
			{
				fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
			}
			catch
			{
				err = -1;
			}
			if (err == 0)
			{
				try
				{
					if (fs.CanWrite)
					{
						fs.Seek(0, SeekOrigin.Begin);
						fs.Write(IDdata.B, 1, 80);
						fs.SetLength(80);
					}
				}
				finally
				{
					fs.Close();
				}
				// After a successful write the file is marked read-only, hidden and system.
				attributes = (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);
				// These are the 17 characters where IDfileData places TimeString. When they parse
				// as a date, both file timestamps are set to that date.
				string timeText = IDdata.Substring(10, 17);
				DateTime recordTime;
				bool parsed = DateTime.TryParse(timeText, out recordTime);
				if (parsed)
				{
					File.SetLastWriteTime(fileName, recordTime);
					File.SetCreationTime(fileName, recordTime);
				}
				br = true;
			}
			// On a failed open, the attributes saved at the start are put back, provided they were
			// read successfully.
			if(br){
				File.SetAttributes(fileName, attributes);
			}
			return err;
		}

		/// <summary>
		/// Looks in the drive root for a *.DSK file whose name begins with "ID" and stops at the
		/// first match. diskID gets the name up to the first '.', and descr gets the file's first
		/// 80 bytes. Returns false when no such file exists.
		/// </summary>
		internal bool CheckForID(int i, ref LanlaTia.ST24 diskID, ref LanlaTia.ST80 descr)
		{
			bool br = false;
			if (diskID == null)
			{
				if(diskID != null){
					diskID.Clear();
				}
				else {
					diskID = new LanlaTia.ST24();
				}
			}
			if (descr != null)
			{
				descr.Clear();
			}
			else
			{
				descr = new LanlaTia.ST80();
			}
			string ss = DSdata.DriveLetters[i] + "\\";
			DirectoryInfo di = new DirectoryInfo(ss);
			FileInfo[] fi = di.GetFiles("*.DSK", SearchOption.TopDirectoryOnly);
			int l = fi.Length;
			if (l > 0)
			{
				int q = 0;
				int r = 0;
				bool fnd = false;
				while (q < l & !fnd)
				{
					r = fi[q].Name.IndexOf("ID");
					if (r == 0)
					{
						diskID.Set(fi[q].Name);
						fnd = true;
						br = true;
						diskID.Set(diskID.Param(1, '.', diskID));
						descr.Set(IDDescriptionfromFile(fi[q]));
					}
					q++;
				}
			}
			return br;
		}

		/// <summary>
		/// Reads free space, size and label for drive i and updates its grid row and DSdata
		/// entries. Returns true only when the drive exists and is ready.
		/// </summary>
		internal bool RefreshDriveInfo(int i, bool forceRefresh, DSdata.CallerLocation callSrc)
		{
			bool br = false;
			// Slot 0 is unused, and indexes above MaxDrives have no row.
			if (i == 0 | i > DSdata.MaxDrives)
			{
				return br;
			}
			DriveInfo dd = null;
			LanlaTia.ST24 s = null;
			LanlaTia.ST80 ss = null;
			DSdata.Submitted[i] = true;
			br = true;
			try
			{
				dd = new DriveInfo(DSdata.DriveLetters[i]);
			}
			catch
			{
				br = false;
			}
			if (br)
			{
				if(dd.IsReady){
					DSdata.DiskSpaces[i] = dd.TotalFreeSpace;
					DSdata.DiskSizes[i] = dd.TotalSize;
					// The ID file is read again only when the label has changed or forceRefresh is
					// set. This keeps ordinary timed refreshes from rescanning the root.
					if (DSdata.DiskLabels[i] != dd.VolumeLabel | forceRefresh)
					{
						DSdata.DiskLabels[i] = dd.VolumeLabel;
						if(CheckForID(i, ref s, ref ss)){
							DSdata.DiskIDs[i] = s.ToString();
							DSdata.DiskLabels[i] = dd.VolumeLabel;
							// The description is taken only from a full 80-byte record: 36
							// characters starting at 45, with padding removed.
							if(ss.Len == 80)
							{
								ss.Set(ss.SubSTRING(45, 36));
								ss.UnPad();
								DSdata.Descriptions[i].Set(ss);
							}
							else
							{
								DSdata.Descriptions[i].Clear();
							}
						}
						((IDFormClass)DSdata.IDformRef).SetIDrow(i);
					}
					DLdataGrid.Rows[i].Cells[1].Value = dd.VolumeLabel;
					DLdataGrid.Rows[i].Cells[2].Value = LanlaTia.KMGTPEstring(dd.TotalFreeSpace);
					DLdataGrid.Rows[i].Cells[3].Value = LanlaTia.KMGTPEstring(dd.TotalSize);
					DLdataGrid.Rows[i].Visible = true;
					DSdata.UpdateList[i] = true;
					DSdata.DriveEnabled[i] = true;
					DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvUpdated;
				}
				else
				{
					DLdataGrid.Rows[i].Visible = false;
					DLdataGrid.Rows[i].Cells[1].Value = "Not Ready";
					DSdata.SuspendedList[i] = 1;
					DSdata.RefreshQueue[i] = 0;
					DSdata.UpdateList[i] = false;
					br = false;
					// A drive that is not ready becomes DrvDisabled when the refresh came from
					// device enable or disable or from the notification-menu refresh. From every
					// other caller it becomes DrvSuspended, so a later click can retry it.
					if(callSrc == DSdata.CallerLocation.FromWinProcEnableDisable ||
							callSrc == DSdata.CallerLocation.FromNotificationMenuRefreshClick){
						DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
					}
					else
					{
						DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvSuspended;
					}

				}
				SetIndicator(i);
			}
			else
			{
				// The DriveInfo constructor failed, so the drive is disabled and taken off the
				// queue and update lists.
				DSdata.SuspendedList[i] = 1;
				DSdata.RefreshQueue[i] = 0;
				DSdata.UpdateList[i] = false;
				DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
				DLdataGrid.Rows[i].Visible = false;
				SetIndicator(i);
			}
			return br;
		}

		/// <summary>
		/// Maps the status to a block: Disabled to DGY, Inactive to EGY, NotTimed to EBK,
		/// OnErrorList to ERD, Queued to EYL, Suspended to EBL and Updated to EGR. Any other status
		/// keeps block 0.
		/// </summary>
		internal void SetIndicator(int i)
		{
			if(DSdata.NoOK(i)){
				DSdata.DrvStatusType x = DSdata.DrvStatuses[i];
				int j = 0;
				switch (x)
				{
					case DSdata.DrvStatusType.DrvDisabled:
						j = (int)DSdata.DIB.DGY;
						break;
					case DSdata.DrvStatusType.DrvInactive:
						j = (int)DSdata.DIB.EGY;
						break;
					case DSdata.DrvStatusType.DrvNotTimed:
						j = (int)DSdata.DIB.EBK;
						break;
					case DSdata.DrvStatusType.DrvOnErrorList:
						j = (int)DSdata.DIB.ERD;
						break;
					case DSdata.DrvStatusType.DrvQueued:
						j = (int)DSdata.DIB.EYL;
						break;
					case DSdata.DrvStatusType.DrvSuspended:
						j = (int)DSdata.DIB.EBL;
						break;
					case DSdata.DrvStatusType.DrvUpdated:
						j = (int)DSdata.DIB.EGR;
						break;
				}
				// Ticking drives use the matching ticking block, seven places later.
				if (DSdata.Ticking[i])
				{
					j = j + 7;
				}
				
				// The three locks are always taken in this order. Any other code that locks the
				// same objects should use the same order to avoid deadlock.
				lock(DriveBtnPanel)
				{
					lock(DSdata.BtnImages)
					{
						lock(DSdata.BtnAlphas.SyncRoot)
						{
							DSdata.BtnImages.BtnArray[i].BackgroundImage = DSdata.BtnAlphas[j][i];
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds buttons 1 to MaxDrives to the panel, wires their mouse handlers and draws each
		/// initial indicator. Nothing is added if initBtnArr left Btnarrvalid false.
		/// </summary>
		internal void InitDriveBtnPanelHandlers()
		{
			DSdata.BtnImages.initBtnArr();
			if (DSdata.BtnImages.Btnarrvalid)
			{
				for (int i = 1; i <= DSdata.MaxDrives; i++)
				{
					this.DriveBtnPanel.Controls.Add(DSdata.BtnImages.BtnArray[i]);
					DSdata.BtnImages.BtnArray[i].MouseDown += new MouseEventHandler(DriveBtnPanel_MouseDown);
					DSdata.BtnImages.BtnArray[i].Click += new EventHandler(DriveBtnPanel_Click);
					SetIndicator(i);
				}
			}
		}

		/// <summary>
		/// Finds the slot by reference, starting at 1. It returns 0, the unused slot, when the
		/// button is not in the array or is a subclass of Button.
		/// </summary>
		internal int IndicatorNo(Button bref)
		{
			int i = 1;
			bool found = false;
			if(bref.GetType() == typeof(Button))
			{
				while(!found & i < DSdata.BtnImages.BtnArray.Length)
				{
					if(ReferenceEquals(DSdata.BtnImages.BtnArray[i], bref))
					{
						found = true;
					}
					else
					{
						i++;
					}
				}
			}
			if(!found)
			{
				i = 0;
			}


			return i;
		}

		/// <summary>
		/// A right press records rBtn and raises Click itself, so DriveBtnPanel_Click runs with
		/// rBtn true.
		/// </summary>
		private void DriveBtnPanel_MouseDown(object sender, MouseEventArgs e)
		{
			rBtn = ((e.Button & MouseButtons.Right) == MouseButtons.Right);
			if(rBtn)
			{
				((Button)sender).PerformClick();
			}
		}

		internal void DriveBtnPanel_Click(object sender, System.EventArgs e)
		{
			DriveBtnPanel.PointToClient(Cursor.Position);
			int i = IndicatorNo((Button)sender);

			bool enOK = false;

			bool result = false;
			if (DSdata.NoOK(i))
			{
				DSdata.DrvStatusType x = DSdata.DrvStatuses[i];
				enOK = DSdata.DriveEnabled[i];
				result = enOK;
				// A right click only toggles the drive's timer flag and mirrors it on the settings
				// form.
				if (rBtn)
				{
					bool timerNotTicking = !DSdata.Ticking[i];
					DSdata.Ticking[i] = timerNotTicking;
					((SettingsFormClass)(DSdata.SettingsFormRef)).SetPanelState(i, timerNotTicking);
				}
				else
				{

					// A left click on a disabled, suspended or error drive tries a forced refresh.
					// Inactive and updated drives become disabled, queued drives stay shown, and
					// not-timed drives are left as they are.
					if (x == DSdata.DrvStatusType.DrvDisabled | x == DSdata.DrvStatusType.DrvSuspended | x == DSdata.DrvStatusType.DrvOnErrorList)
					{
						result = RefreshDriveInfo(i, true, DSdata.CallerLocation.FromDriveBtnPanelClick);
						DSdata.DriveEnabled[i] = result;
						enOK = result;
						if (result)
						{
							DSdata.DriveArrNumList[i] = (byte)i;
						}
						else
						{
							DSdata.DriveArrNumList[i] = 0;
							DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
						}
					}
					else if (x == DSdata.DrvStatusType.DrvInactive)
					{
						DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
						enOK = false;
					}
					else if (x == DSdata.DrvStatusType.DrvNotTimed)
					{
					}
					else if (x == DSdata.DrvStatusType.DrvQueued)
					{
						enOK = true;
					}
					else if (x == DSdata.DrvStatusType.DrvUpdated)
					{
						DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
						enOK = false;
					}
				}
				// DriveEnabled is recomputed from the final status, so any status other than
				// DrvDisabled counts as enabled.
				x = DSdata.DrvStatuses[i];
				DSdata.DriveEnabled[i] = x != DSdata.DrvStatusType.DrvDisabled;

				DLdataGrid.Rows[i].Visible = enOK;
				
				SetIndicator(i);
			}
			// Cleared so that the next left click, whose MouseDown does not raise Click, is not
			// treated as a right click.
			rBtn = false;
		}

		/// <summary>
		/// Flips DSdata.TimerEnabled and starts or stops the timer to match.
		/// </summary>
		private void SFbtnToggleTimerClick(object sender, System.EventArgs e)
		{
			DSdata.TimerEnabled = !DSdata.TimerEnabled;
			if (DSdata.TimerEnabled)
			{
				DSdata.TimerOn();
				return;
			}
			DSdata.TimerOff();
		}

		private void SFbtnWidenClick(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The current row index is also the drive index that the context-menu handlers act on.
		/// </summary>
		internal void DLdataGridClick(object sender, System.EventArgs e)
		{
			if (DLdataGrid.CurrentRow != null)
			{
				StatusFormCrntRowIndx = DLdataGrid.CurrentRow.Index;
			}
		}

		/// <summary>
		/// MouseDown fires before CellContentClick, so MoX and MoY hold the press point. The menu
		/// opens there, relative to the grid.
		/// </summary>
		internal void DLdataGridCellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			Control oc = (Control)sender;
			Point pt = new Point(MoX, MoY);
			DLconMnu.Show(oc, pt);
		}

		internal void DLdataGridMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MoX = e.X;
			MoY = e.Y;
		}

		internal void DLconMnuEXITClick(object sender, System.EventArgs e)
		{
			SignalHeader.closeNow = true;
			Close();
		}

		/// <summary>
		/// Hides or shows the ID form and stores its visibility bit in FormOnOffPrefs.
		/// </summary>
		private void SFbtnIDformClick(object sender, EventArgs e)
		{
			if(DSdata.IDFormVisible){
				((IDFormClass)DSdata.IDformRef).Hide();
				DSdata.IDFormVisible = false;
				DSdata.SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefIDformOn, false);
			}
			else
			{
				((IDFormClass)DSdata.IDformRef).BringToFront();
				((IDFormClass)DSdata.IDformRef).Show();
				DSdata.IDFormVisible = true;
				DSdata.SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefIDformOn, true);
			}

		}

		/// <summary>
		/// Same toggle as SFbtnIDformClick, for the settings form and its own preference bit.
		/// </summary>
		private void SFbtnSettFormClick(object sender, EventArgs e)
		{
			if(DSdata.SettingsFormVisible){
				((SettingsFormClass)DSdata.SettingsFormRef).Hide();
				DSdata.SettingsFormVisible = false;
				DSdata.SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefSettingsFormOn, false);
			}
			else
			{
				((SettingsFormClass)DSdata.SettingsFormRef).BringToFront();
				((SettingsFormClass)DSdata.SettingsFormRef).Show();
				DSdata.SettingsFormVisible = true;
				DSdata.SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefSettingsFormOn, true);
			}
		}

		/// <summary>
		/// Saves the INI sections only when the last pointer position was over the top half of the
		/// panel.
		/// </summary>
		private void SaveExitPanel_Click(object sender, EventArgs e)
		{
			if(SaveINIonExit){
				DSdata.SaveSections(DSdata.INIname);
			}
			Application.Exit();
		}

		/// <summary>
		/// The 32-pixel panel is split in two: y below 16 means save and exit (EXSV2), the lower
		/// half means exit only (EXSV1).
		/// </summary>
		private void SaveExitPanel_MouseMove(object sender, MouseEventArgs e)
		{
			SaveINIonExit = (e.Y < 16);
			if (SaveINIonExit)
			{
				SaveExitPanel.BackgroundImage = DSpace1.EXSV2;
			}
			else
			{
				SaveExitPanel.BackgroundImage = DSpace1.EXSV1;
			}
		}

		/// <summary>
		/// MouseEnter carries no coordinates, so the cursor position is converted to panel space to
		/// pick the half.
		/// </summary>
		private void SaveExitPanel_MouseEnter(object sender, EventArgs e)
		{
			Point pt = SaveExitPanel.PointToClient(Cursor.Position);
			SaveINIonExit = (pt.Y < 16);
			if(SaveINIonExit){
				SaveExitPanel.BackgroundImage = DSpace1.EXSV2;
			}
			else
			{
				SaveExitPanel.BackgroundImage = DSpace1.EXSV1;
			}
		}

		/// <summary>
		/// Leaving the panel restores the idle image and cancels saving.
		/// </summary>
		private void SaveExitPanel_MouseLeave(object sender, EventArgs e)
		{
			SaveExitPanel.BackgroundImage = DSpace1.EXSV0;
			SaveINIonExit = false;
		}

		/// <summary>
		/// Bit 0 of the mask maps to slot 1, bit 1 to slot 2, and so on. A mask of 8 (bit 3)
		/// reaches slot 4 after three shifts of m. Enabling queues the drive and refreshes it,
		/// disabling suspends it, and each affected slot is redrawn.
		/// </summary>
		internal void EnableDisable(int mask, bool enable)
		{
			int i = 1;
			int m = 1;
			while(i <= DSdata.MaxDrives){
				if ((mask & m) != 0)
				{
					if (enable)
					{
						DSdata.PlaceOnQueue(i);
						if (!RefreshDriveInfo(i, true, DSdata.CallerLocation.FromWinProcEnableDisable))
						{
							DLdataGrid.Rows[i].Visible = false;
							DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
						}
					}
					else
					{
						DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvSuspended;
					}
					SetIndicator(i);
				}
				i++;
				m <<= 1;
			}
		}

		/// <summary>
		/// Carries a drive-letter unit mask together with whether the volumes arrived or were
		/// removed.
		/// </summary>
		public class DeviceNotifyEventArgs
		{
			// Enumerate values for Arrival and Removal events.
			public enum DeviceState
			{
				NoChange = 0, // No change event.
				Arrival = 1, // A device has been inserted and is now available.
				Removal = 2, // Device has been removed.
			};
			// Member variables.
			private int mask;
			private DeviceState state;

			public DeviceNotifyEventArgs(int bitmask, DeviceState status)
			{
				mask = bitmask;
				state = status;
			}

			public DeviceState State
			{
				get { return state; }
				set { state = value; }
			}

			public bool Arrived
			{
				get { return state == DeviceState.Arrival; }
			}

			public bool Removed
			{
				get { return state == DeviceState.Removal; }
			}

			public int Bitmask
			{
				get { return mask; }
				set { mask = value; }
			}

		}

		public struct DEV_BROADCAST_HANDLE
		{
			public Int32 dbch_size;
			public Int32 dbch_devicetype;
			public Int32 dbch_reserved;
			public IntPtr dbch_handle;
			public IntPtr dbch_hdevnotify;
			public Guid dbch_eventguid;
			public Int64 dbch_nameoffset;
			public byte dbch_data;
			public byte dbch_data1;
		}

		/// <summary>
		/// Mirrors the Win32 volume broadcast layout: size, device type, reserved, unit mask and
		/// flags. PtrToStructure fills it from the message's LParam.
		/// </summary>
		public struct DEV_BROADCAST_VOLUME
		{
			public Int32 dbcv_size;
			public Int32 dbcv_devicetype;
			public Int32 dbcv_reserved;
			public Int32 dbcv_unitmask;
			public Int16 dbcv_flags;
		}

		internal delegate void DeviceNotifyEventHandler(object sender, DeviceNotifyEventArgs e);
		internal event DeviceNotifyEventHandler DeviceNotifyEvent;

		/// <summary>
		/// Arrival enables and Removal disables every slot in the mask; NoChange is ignored.
		/// </summary>
		internal void Win32DeviceNotification(object sender, DeviceNotifyEventArgs e)
		{
			switch (e.State)
			{
				case DeviceNotifyEventArgs.DeviceState.NoChange:
					break;
				case DeviceNotifyEventArgs.DeviceState.Arrival:
				case DeviceNotifyEventArgs.DeviceState.Removal:
					EnableDisable(e.Bitmask, e.State == DeviceNotifyEventArgs.DeviceState.Arrival);
					break;
			}

		}

		/// <summary>
		/// Only device arrival and remove-complete messages for volumes are turned into
		/// DeviceNotifyEvent calls.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			StatusFormClass.DEV_BROADCAST_VOLUME db;
			Int32 devType = 0;
			// enable and disable devices on arrival or removal
			if (m.Msg == WM_DEVICECHANGE)
			{
				Int32 wp = m.WParam.ToInt32();
				if (wp == DBT_DEVICEARRIVAL)
				{
					// The device type follows the 4-byte size field, so it is read first to
					// confirm the payload is a volume broadcast before it is marshalled.
					devType = System.Runtime.InteropServices.Marshal.ReadInt32(m.LParam, 4);
					if (devType == DBT_DEVTYP_VOLUME)
					{
						db = (StatusFormClass.DEV_BROADCAST_VOLUME)System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam,
																												typeof(StatusFormClass.DEV_BROADCAST_VOLUME));
						this.DeviceNotifyEvent(null, new DeviceNotifyEventArgs(db.dbcv_unitmask, DeviceNotifyEventArgs.DeviceState.Arrival));
					}
				}
				else if (wp == DBT_DEVICEREMOVECOMPLETE)
				{
					devType = System.Runtime.InteropServices.Marshal.ReadInt32(m.LParam, 4);
					if (devType == DBT_DEVTYP_VOLUME)
					{
						devType = System.Runtime.InteropServices.Marshal.ReadInt32(m.LParam, 4);
						if (devType == DBT_DEVTYP_VOLUME)
						{
							db = (StatusFormClass.DEV_BROADCAST_VOLUME)System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam,
																													typeof(StatusFormClass.DEV_BROADCAST_VOLUME));
							this.DeviceNotifyEvent(null, new DeviceNotifyEventArgs(db.dbcv_unitmask, DeviceNotifyEventArgs.DeviceState.Removal));
						}
					}
				}
			}
			// Every message, including handled device changes, still goes to the base handler.
			base.WndProc(ref m);
		}
	}
}
