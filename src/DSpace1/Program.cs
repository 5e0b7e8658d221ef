/*
 * Runs a tray-resident app. Main holds a named mutex so that only one instance starts, builds one
 * NotificationIcon and runs a message loop with no main form. The constructor builds the tray menu
 * and creates the status, settings and ID forms, handing their references to DSdata. It then fills
 * the drive grid, loads INI sections when present and wires the click handlers. Menu and icon
 * handlers toggle the forms and keep DSdata's visibility flags in step with them. The refresh and
 * drive-list handlers walk drive indexes from 1 upward, updating DSdata's per-drive arrays and the
 * grid. Format and radix clicks change the static NumericFormatClass mode and then re-run the
 * refresh.
 */
using System;
using System.Threading;

using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.Management;
using LanlaTia = DSpace1.GMcode;


namespace DSpace1
{
    public sealed class NotificationIcon
    {
        /// <summary>
        /// Tray icon shown by Main; Main disposes it once Application.Run returns, which takes it
        /// out of the tray.
        /// </summary>
        private NotifyIcon notifyIcon;
        private ContextMenu notificationMenu;

        internal StatusFormClass StatusForm;
        internal SettingsFormClass SettingsForm;
        internal IDFormClass IDForm;
        /// <summary>
        /// Guards notifyIconClosing, which disposes StatusForm only while this is true.
        /// </summary>
        internal bool StatusFormIsValid;
        /// <summary>
        /// Entries line up by index with the first three errorMsgType values.
        /// </summary>
        internal string[] errorMessages = new string[] { "NoError", "Memory allocation failed", "Drive is not ready" };
        
        /// <summary>
        /// Used as drive probe codes in menuCheckDriveListClick, where zero means the drive is
        /// usable.
        /// </summary>
        internal enum errorMsgType: int { eMsgNoError = 0, eMsgMemAllocFailure, eMsgDrvNotReady, eMsgDrvError };
        /// <summary>
        /// Lets SplashOn skip its work while the splash is already up; SplashOff resets it.
        /// </summary>
        internal bool ShowingSplash;
        /// <summary>
        /// True from the context menu's Popup event until its Collapse event.
        /// </summary>
        internal bool popupIsUp;
        /// <summary>
        /// menuShowHideStatusClick accepts a MenuItem sender only if its text is exactly
        /// "Show/Hide", so entry 2 must keep that text.
        /// </summary>
        private string[] menustring = { "Refresh Drive Data", "Check Drive List", "Show/Hide", "Settings","Exit" };
        /// <summary>
        /// Static so it survives between the MouseDown and Click events of one press; IconClick
        /// reads it to ignore right clicks.
        /// </summary>
        internal static bool rtBtn;
        /// <summary>
        /// Shared drive-name holder that PanelNo sets and CellToDrvN returns, so callers get this
        /// same instance each time.
        /// </summary>
        internal LanlaTia.ST2 DrvN = new LanlaTia.ST2();


        /// <summary>
        /// Order matters: StatusForm must exist before SplashOff and initStatusForm touch its
        /// controls, and the settings and ID forms are placed using StatusForm's width.
        /// InitializeDSdata runs before the INI is read, so loaded values override the defaults.
        /// </summary>
        public NotificationIcon()
        {
            // Hooked first, so notifyIconClosing runs on every exit path, including the
            // Application.Exit inside initStatusForm.
            Application.ApplicationExit += new EventHandler(this.notifyIconClosing);

            notifyIcon = new NotifyIcon();
            notificationMenu = new ContextMenu(InitializeMenu());
            
            notificationMenu.Popup += new EventHandler(notificationMenu_Popup);
            notificationMenu.Collapse += new EventHandler(notificationMenu_Collapse);
            notifyIcon.DoubleClick += new EventHandler(this.IconDoubleClick);
            notifyIcon.Click += new EventHandler(this.IconClick);
            notifyIcon.MouseDown += new MouseEventHandler(this.IconMouseDown);

            // Put the icon in the system tray and allow it react to mouse clicks.			
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationIcon));
            notifyIcon.Icon = (System.Drawing.Icon)resources.GetObject("CQ24logo");
            notifyIcon.ContextMenu = notificationMenu;
            SignalHeader.closeNow = false;
            // we init form
            
            this.StatusForm = new StatusFormClass();
            DSdata.StatusFormRef = StatusForm;
            // Puts the splash panel in a hidden, back-most state before the grid rows are added.
            SplashOff();
            
            
            // A new expression never yields null, so this is true whenever construction gets this
            // far.
            this.StatusFormIsValid = (StatusForm != null);
            initStatusForm();
            this.StatusForm.DLconMnuEXIT.Click += new EventHandler(this.menuExitClick);
            this.StatusForm.SplashPanel.Click += new EventHandler(this.SplashPanel_Click);

            SplashOn();
            StatusForm.Show();
            DSdata.StatusFormVisible = true;
            // The form is repositioned after Show, and the resulting location is stored in SFpt.
            DSdata.SetStatusFormDefaultLocation(DSdata.MaxPoint(), DSdata.taskbarMargin);
            DSdata.SFpt = StatusForm.Location;
            this.SettingsForm = new SettingsFormClass(false);
            DSdata.SettingsFormRef = this.SettingsForm;
            DSdata.SettingsFormVisible = false;
            // Default mode is AutoFormat with Radix10Yx3; the radix image is re-chosen from this
            // state, replacing the index 0 image set in initStatusForm.
            LanlaTia.NumericFormatClass.NFT=LanlaTia.NumericFormatClass.NFtype.AutoFormat;
            LanlaTia.NumericFormatClass.NFR=LanlaTia.NumericFormatClass.NFradix.Radix10Yx3;
            this.StatusForm.RadixControlPanel.BackgroundImage=this.StatusForm.img64x32x3res.Images[LanlaTia.NumericFormatClass.CrntRtImgIndx()];
            
            // Places the form just left of the status form, bottom-aligned with the working area.
            // For example, right edge 1920, status width 300 and settings width 250 give Left =
            // 1370.
            this.SettingsForm.Left = MaxPoint().X - this.StatusForm.Width - SettingsForm.Width;
            this.SettingsForm.Top = MaxPoint().Y - this.SettingsForm.Height;
            this.SettingsForm.Visible = false;
            
            this.IDForm = new IDFormClass(false);
            DSdata.IDformRef = IDForm;
            // Also placed just left of the status form, but bottom-aligned with the status form's
            // own bottom edge.
            this.IDForm.Left = MaxPoint().X - this.StatusForm.Width - IDForm.Width;
            this.IDForm.Top = StatusForm.Bottom - IDForm.Height;

            DSdata.InitializeDSdata();
            this.StatusForm.FormatControlPanel.Click += new EventHandler(this.StatusFormFormatControlPanelClick);
            this.StatusForm.RadixControlPanel.Click += new EventHandler(this.StatusFormRadixControlPanelClick);
            // Each DSdata.UPDEvent is routed to the status form's UI_UPDate.
            DSdata.UPDEvent += new DSdata.UPDEventHandler(this.StatusForm.UI_UPDate);
            DSdata.SettingsFormVisible = false;
            DSdata.IDFormVisible = false;

            DSdata.SetSwitches();
            DSdata.INIname = DSdata.INIpath();
            // Without an INI file, the forms keep the positions and visibility set above.
            if (!DSdata.NoINI)
            {
                DSdata.LoadSections(DSdata.INIname);
                DSdata.SetFormsVisibility();
                // The single | evaluates both PastSFpt calls even when the first is true.
                if (DSdata.PastSFpt(SettingsForm) | DSdata.PastSFpt(IDForm))
                {
                    StatusForm.BringToFront();
                }
            }
            SettingsForm.RtPos = DSdata.FormPos(SettingsForm);
            IDForm.RtPos = DSdata.FormPos(IDForm);
            // Simulates a left click on the settings form's timer panel; the handler receives a
            // null sender.
            SettingsForm.DPTimerOnOffPanel_MouseClick(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }


        /// <summary>
        /// Builds five items in menustring order, each bound to its handler.
        /// </summary>
        MenuItem[] InitializeMenu()
        {
           MenuItem[] menuItems =
            {
               new MenuItem(menustring[0], new EventHandler(menuRefreshClick)),
               new MenuItem(menustring[1], new EventHandler(menuCheckDriveListClick)),               
               new MenuItem(menustring[2], new EventHandler(menuShowHideStatusClick)),
               new MenuItem(menustring[3], new EventHandler(menuSettingsClick)),
               new MenuItem(menustring[4], new EventHandler(menuExitClick))
            };
            
            return menuItems;
        }

        #region SplashPanel

        void SplashPanel_Click(object sender, EventArgs e)
        {
            SplashOff();
        }

        /// <summary>
        /// Enables the panel as well as showing it, so that SplashPanel_Click can dismiss it.
        /// </summary>
        internal void SplashOn(){
            if (!ShowingSplash)
            {
                StatusForm.SplashPanel.BringToFront();
                StatusForm.SplashPanel.Enabled = true;
                StatusForm.SplashPanel.BackgroundImage = DSpace1.DS_SPLASH;
                StatusForm.SplashPanel.Visible = true;
                ShowingSplash = true;
            }
        }

        /// <summary>
        /// Clears the background image and sends the panel back, so the grid underneath is
        /// reachable again.
        /// </summary>
        internal void SplashOff(){
            this.StatusForm.SplashPanel.Visible = false;
            this.StatusForm.SplashPanel.Enabled = false;
            this.StatusForm.SplashPanel.BackgroundImage = null;
            this.StatusForm.SplashPanel.SendToBack();
            this.ShowingSplash = false;
        }

        #endregion
        #region initStatusForm
        /// <summary>
        /// Adds MaxDrives + 1 rows, indexes 0 to MaxDrives, so each row index equals the drive
        /// index used by DSdata arrays. Each row gets its drive letter, an empty cell 1, and "0" in
        /// cells 2 and 3, and starts hidden. If Rows.Add throws, the loop stops and the application
        /// is asked to exit.
        /// </summary>
        internal void initStatusForm()
        {
            int i = 0;
            int errorfound = 0;
            for (i = 0; ((i <= DSdata.MaxDrives) & (errorfound == 0)); i++)
            {
                try
                {
                    StatusForm.DLdataGrid.Rows.Add();
                }
                catch
                {
                    errorfound = 1;
                }
                if (errorfound == 0)
                {
                    StatusForm.DLdataGrid.Rows[i].Cells[0].Value = DSdata.DriveLetters[i];
                    StatusForm.DLdataGrid.Rows[i].Cells[1].Value = "";
                    StatusForm.DLdataGrid.Rows[i].Cells[2].Value = "0";
                    StatusForm.DLdataGrid.Rows[i].Cells[3].Value = "0";
                    StatusForm.DLdataGrid.Rows[i].Visible = false;
                }
            }
            if (errorfound != 0) Application.Exit();
            this.StatusForm.FormatControlPanel.BackgroundImage = StatusForm.img192x32x16res.Images[7];
            this.StatusForm.RadixControlPanel.BackgroundImage = StatusForm.img64x32x3res.Images[0];
        }
        #endregion
        #region static void Main(string[] args)


        /// <summary>
        /// STAThread is required for WinForms and its tray icon.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            
            Application.EnableVisualStyles();   
            Application.SetCompatibleTextRenderingDefault(false);
            bool createdNew;
            // The mutex is named "DSpace1" and requested as initially owned. If another process
            // already holds that name, createdNew is false and Main returns without building any
            // UI.
            using (var m = new Mutex(true, "DSpace1", out createdNew))
            {
                if (createdNew)
                {
                    NotificationIcon MyNotificationIcon = new NotificationIcon();
                    MyNotificationIcon.notifyIcon.Visible = true;
                    // Runs with no main form until Application.Exit is called, for example by
                    // menuExitClick.
                    Application.Run();
                    MyNotificationIcon.notifyIcon.Dispose();
                }
            } 
        }


        #endregion

        #region change button background image

        /// <summary>
        /// k selects an image block; a ticking drive is shifted 7 blocks up, to a second image set.
        /// Only that drive's bitmap is copied into BtnImages before Splice and a repaint.
        /// </summary>
        internal void ChangeBtn(int k, int drvno)
        {
            if (DSdata.Ticking[drvno])
            {
                k += 7;
            }
            DSdata.BtnImages.BM1Darr[drvno] = DSdata.BtnAlphas[k].BM1Darr[drvno];
            DSdata.BtnImages.Splice();
            StatusForm.DriveBtnPanel.Invalidate();
        }

        /// <summary>
        /// e must be MouseEventArgs or the cast throws. Items at 0 or below are ignored. The index
        /// cycles as (current + 1) mod (maxDrvImgBlockIndex + 1); for example, with a maximum of 6
        /// and a current value of 6, the next is 0.
        /// </summary>
        internal void DrvBtnClick(object sender, System.EventArgs e)
        {
            
            MouseEventArgs mea = (MouseEventArgs)e;
            int x, y, item, newbmindex;
            Point pt01;
            pt01 = mea.Location;
            x = pt01.X;
            y = mea.Location.Y;
            item = DSdata.BtnImages.ClickItem2d(x, y);
            if (item > 0)
            {

            newbmindex = DSdata.BtnBitmapEnumIndexes[item];
            newbmindex++;
            newbmindex %= DSdata.maxDrvImgBlockIndex+1;
            ChangeBtn(newbmindex, item);
            DSdata.BtnBitmapEnumIndexes[item] = newbmindex;
            }
        }
        #endregion 
        #region menu events
        private void notificationMenu_Popup(object sender, EventArgs e)
        {
            this.popupIsUp = true;
        }

        private void notificationMenu_Collapse(object sender, EventArgs e)
        {
            this.popupIsUp = false;
        }

        /// <summary>
        /// Walks rows 1 to RowCount - 1, skipping row 0. A drive with a nonzero DriveArrNumList
        /// entry is refreshed, and its row is hidden and marked disabled if the refresh fails. A
        /// zero entry is hidden and disabled directly. Every row's indicator is then updated. The
        /// format and radix handlers call this method to redraw values.
        /// </summary>
        private void menuRefreshClick(object sender, EventArgs e)
        {
            int maxcellno=0;
            int i = 1;
            maxcellno = StatusForm.DLdataGrid.RowCount - 1;
            for (i = 1; i <= maxcellno; i++)
            {
                if (DSdata.DriveArrNumList[i] != 0)
                {
                    if (!StatusForm.RefreshDriveInfo(i, true, DSdata.CallerLocation.FromNotificationMenuRefreshClick))
                    {
                        StatusForm.DLdataGrid.Rows[i].Visible = false;
                        DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
                    }
                }
                else
                {
                    StatusForm.DLdataGrid.Rows[i].Visible = false;
                    DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
                }
                StatusForm.SetIndicator(i);

            }
        }

        /// <summary>
        /// Probes drives 1 to MaxDrives with DriveInfo. A ready drive is listed under its own index
        /// and has its error and suspended entries cleared. A not-ready drive stays inactive if it
        /// was listed before, and otherwise becomes disabled with cleared entries. Any other code
        /// disables the drive and records its index in ErrorList.
        /// </summary>
        private void menuCheckDriveListClick(object sender, EventArgs e)
        {
            int errorfound = 0;
            byte i = 1;
            byte readycount = 0;
            for (i = 1; (i <= DSdata.MaxDrives); i++)
            {
                errorfound = 0;
                try
                {
                    DriveInfo d = new DriveInfo(DSdata.DriveLetters[i]);
                    if (d == null)
                    {
                        errorfound = (int)errorMsgType.eMsgDrvError;
                    }
                    else if (!(d.IsReady))
                    {
                        errorfound = (int)errorMsgType.eMsgDrvNotReady;
                    }
                }
                catch
                {
                    DSdata.DriveArrNumList[i] = 0;
                }

                // The settings panel shows the drive as usable only when the probe found no error.
                SettingsForm.SetPanelState(i, (errorfound == 0)); 

                if (errorfound == 0)
                {
                    DSdata.DriveArrNumList[i] = i;
                    readycount++;
                    DSdata.ErrorList[i] = 0;
                    DSdata.SuspendedList[i] = 0;
                }
                else if (errorfound == (int)errorMsgType.eMsgDrvNotReady)
                {
                    errorfound = 0;
                    if (DSdata.DriveArrNumList[i] != 0)
                    {
                        DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvInactive;
                    }
                    else
                    {
                        DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
                        DSdata.SuspendedList[i] = 0;
                        DSdata.ErrorList[i] = 0;
                    }


                }
                else
                {
                    DSdata.DrvStatuses[i] = DSdata.DrvStatusType.DrvDisabled;
                    DSdata.ErrorList[i] = i;
                }
            StatusForm.SetIndicator(i);
            }
        }

        /// <summary>
        /// Reads the form's actual Visible state. If shown, every form is turned off; otherwise the
        /// form is moved to its default spot and shown.
        /// </summary>
        internal void ToggleStatusForm()
        {
            DSdata.StatusFormVisible = StatusForm.Visible;
            if (DSdata.StatusFormVisible)
            {
                DSdata.AllFormsOff();
            }
            else
            {
                DSdata.SetStatusFormDefaultLocation(DSdata.MaxPoint(), DSdata.taskbarMargin);
                DSdata.StatusFormVisible = true;
                StatusForm.Show();
            }
        }
        
        /// <summary>
        /// Senders are filtered: a DataGridViewCell is ignored, and a MenuItem counts only with the
        /// text "Show/Hide". Any other type proceeds. GetType on a null sender throws.
        /// </summary>
        private void menuShowHideStatusClick(object sender, EventArgs e)
        {
            bool proceed = true;
            if (sender.GetType() == typeof(DataGridViewCell))
            {
                proceed = false;
            }
            else
                if (sender.GetType() == typeof(MenuItem))
                {
                    MenuItem mi = (MenuItem)sender;
                    if (mi.Text != "Show/Hide") proceed = false;
                }
                else proceed = true;
            if (proceed)
            {
                DSdata.StatusFormVisible = StatusForm.Visible;

                if (DSdata.StatusFormVisible)
                {
                    DSdata.StatusFormVisible = false;
                    StatusForm.Hide();
                }
                else
                {
                    DSdata.SetStatusFormDefaultLocation(DSdata.MaxPoint(), DSdata.taskbarMargin);

                    DSdata.StatusFormVisible = true;
                    StatusForm.Show();
                }
            }
        }

        /// <summary>
        /// Goes by the form's own Visible property and leaves DSdata.SettingsFormVisible unchanged,
        /// unlike menuShowHideSettings.
        /// </summary>
        private void menuSettingsClick(object sender, EventArgs e)
        {
            if (!SettingsForm.Visible)
            {
                SettingsForm.BringToFront();
                SettingsForm.Show();
            }
            else
            {
                SettingsForm.Hide();
            }
        }

        /// <summary>
        /// Hides the forms and updates the status flag before SaveSections writes the INI.
        /// Application.Exit then raises ApplicationExit, which runs notifyIconClosing.
        /// </summary>
        private void menuExitClick(object sender, EventArgs e)
        {
            if (SettingsForm.Visible) SettingsForm.Hide();
            if (IDForm.Visible) IDForm.Hide();

            if (DSdata.StatusFormVisible)
            {
                this.StatusForm.Hide();
                DSdata.StatusFormVisible = false;
            }
            DSdata.SaveSections(DSdata.INIname);

            Application.Exit();
        }

        private void notifyIconClosing(object sender, EventArgs e)
        {
            if (StatusFormIsValid)
            {
                StatusForm.Visible = false;
                StatusForm.Dispose();
            }
        }
             /// <summary>
             /// MouseDown fires before Click, so IconClick can see which button started the click.
             /// </summary>
             private void IconMouseDown(object sender, MouseEventArgs e)
        {
            rtBtn=((e.Button & MouseButtons.Right) == MouseButtons.Right);
        }

           private void IconMouseClick(object sender, MouseEventArgs e)
        {
            rtBtn=((e.Button & MouseButtons.Right) == MouseButtons.Right);
        }

       /// <summary>
       /// A right click only clears rtBtn, leaving the context menu to show. A left click on a
       /// hidden status form shows it and lets SetFormsVisibility restore the subforms. A left
       /// click on a shown form hides all three forms and clears their flags. rtBtn is cleared at
       /// the end in every case.
       /// </summary>
       private void IconClick(object sender, EventArgs e)
        {
            if (this.popupIsUp)
            {
                int i = 1;
                for (i = 1; i <= DSdata.MaxDrives; i++)
                {
                }
                StatusForm.Invalidate();
            }
            DSdata.StatusFormVisible = StatusForm.Visible;
            if (rtBtn)
            {
                rtBtn = false;
            }
            else
            {
                if (!DSdata.StatusFormVisible)
                {
                    StatusForm.Show();
                    DSdata.StatusFormVisible = true;
                    DSdata.SetFormsVisibility();
                }
                else
                {
                    StatusForm.Hide();
                    DSdata.StatusFormVisible = false;
                    IDForm.Hide();
                    DSdata.IDFormVisible = false;
                    SettingsForm.Hide();
                    DSdata.SettingsFormVisible = false;
                }

            }
            rtBtn = false;
        }

        /// <summary>
        /// Acts only while the status form is shown: it sets the prefIDformOn bit in FormOnOffPrefs
        /// and reapplies visibility from the preferences.
        /// </summary>
        private void IconDoubleClick(object sender, EventArgs e)
        {
            if (DSdata.StatusFormVisible)
            {
                DSdata.SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefIDformOn, true);                 
                DSdata.SetFormsVisibility();
            }
        }
        #endregion
        #region menuShowIDs()
        /// <summary>
        /// Toggles by the DSdata flag rather than IDForm.Visible, so that flag must stay in step
        /// with the form.
        /// </summary>
        internal void menuShowHideIDs()
        {
            if (DSdata.IDFormVisible)
            {
                IDForm.Hide();
                DSdata.IDFormVisible = false;
            }
            else
            {
                IDForm.BringToFront();
                IDForm.Show();
                DSdata.IDFormVisible = true;
            }
        }

        

        
        /// <summary>
        /// Toggles by the DSdata flag rather than the form's Visible property.
        /// </summary>
        internal void menuShowHideSettings()
        {
            if (DSdata.SettingsFormVisible)
            {
                SettingsForm.Hide();
                DSdata.SettingsFormVisible = false;
            }
            else
            {
                SettingsForm.BringToFront();
                SettingsForm.Show();
                DSdata.SettingsFormVisible = true;
            }
        }
        #endregion
        #region StatusFormFormatControlPanelClick, StatusFormRadixControlPanelClick

        /// <summary>
        /// Maps the click's x coordinate to an action. From 224 to 265 selects AutoFormat and sets
        /// mpx to 7. From 276 upward sets the radix (310 and above gives Radix2Yx10) and sets mpx
        /// to 8, which skips the format branch. Anything lower divides by 32: x = 100 gives slot 3,
        /// and 266 to 275 give 8, which is also skipped.
        /// </summary>
        private void StatusFormFormatControlPanelClick(object sender, EventArgs e)
        {
            MouseEventArgs mea = (MouseEventArgs)e;
            System.Windows.Forms.Panel fcp;
            
            
            fcp = (System.Windows.Forms.Panel)sender;
            int mpx;
            
            mpx = mea.Location.X;
            
            if ((mpx > 223) & (mpx <= 265))
            {
                LanlaTia.NumericFormatClass.NFT = LanlaTia.NumericFormatClass.NFtype.AutoFormat;
                mpx = 7;
            }
            else
            {
                if (mpx >= 276)
                {
                    if (mpx >= 310)
                    {
                        LanlaTia.NumericFormatClass.NFR = LanlaTia.NumericFormatClass.NFradix.Radix2Yx10;
                    }
                    else
                    {
                        LanlaTia.NumericFormatClass.NFR = LanlaTia.NumericFormatClass.NFradix.Radix10Yx3;
                    }
                    mpx = 8;
                }
                else
                {
                    mpx /= 32;
                }
            }
            if (mpx <= 7)
            {
                LanlaTia.NumericFormatClass.NFT = (LanlaTia.NumericFormatClass.NFtype)mpx;
                mpx = LanlaTia.NumericFormatClass.CrntLftImgIndx();
                this.StatusForm.FormatControlPanel.BackgroundImage = this.StatusForm.img192x32x16res.Images[mpx];
            }
            menuRefreshClick(sender, e);
        }
        /// <summary>
        /// An x above 32 selects radix value 1, otherwise 0. Both panel images are then re-read
        /// from the current state before the refresh.
        /// </summary>
        private void StatusFormRadixControlPanelClick(object sender, EventArgs e)
        {
            MouseEventArgs mea = (MouseEventArgs)e;
            // have to interpret mouseclick coordinates according to mouse position
            int mpx;
            mpx = mea.Location.X;
            if (mpx > 32)
            {
                mpx = 1;

            }
            else
            {
                mpx = 0;

            }
            LanlaTia.NumericFormatClass.NFR = (LanlaTia.NumericFormatClass.NFradix)mpx;

            mpx = LanlaTia.NumericFormatClass.CrntRtImgIndx();
            this.StatusForm.RadixControlPanel.BackgroundImage = this.StatusForm.img64x32x3res.Images[mpx];
            mpx = LanlaTia.NumericFormatClass.CrntLftImgIndx();
            this.StatusForm.FormatControlPanel.BackgroundImage = this.StatusForm.img192x32x16res.Images[mpx];
            menuRefreshClick(sender,e);
        }
        #endregion

        #region locating the DrvN, PanelNo routines


        /// <summary>
        /// Scans drive indexes 1 to MaxDrives for a letter where DrvN.Pos returns 1. If none
        /// matches, DrvN is cleared.
        /// </summary>
        internal LanlaTia.ST2 CellToDrvN()
        {
            int ind = 1;
            bool found = false;
            while ((!found) & (ind <= DSdata.MaxDrives))
            {
                found = DrvN.Pos(DSdata.DriveLetters[ind]) == 1;
                if (!found) ind++;
            }
            if (!found) DrvN.Clear();
            return DrvN;
        }

        /// <summary>
        /// Walks displayed rows from the first one until it finds a row that is both displayed and
        /// selected, for at most Rows.Count steps. It returns that row's index and copies cell 1's
        /// text into DrvN. GetNextRow returns -1 past the last row, and indexing with -1 throws,
        /// which the catch turns into 0.
        /// </summary>
        internal int PanelNo(ToolStripMenuItem mi)
        {
            int result = 0;
            int i = 1;
            int rowCount = 0;
            int rownum=0;
            bool sfound = false;
            bool proceed = true;
            System.Windows.Forms.DataGridView dgv = StatusForm.DLdataGrid;
            System.Windows.Forms.DataGridViewRow dgvr=null;
            
            try
            {
                rowCount = dgv.Rows.Count;

                // grab the first visible line
                rownum = dgv.Rows.GetFirstRow(System.Windows.Forms.DataGridViewElementStates.Displayed);
                dgvr = dgv.Rows[rownum];
                proceed = (dgvr != null);
            }
            catch {return 0;}

            for (; ((!sfound) & (proceed) & (i <= rowCount)) ; i++)
            {
                // get first visible line
                if (dgvr.Displayed && dgvr.Selected)
                {
                    System.Windows.Forms.DataGridViewCell dgvcell = dgvr.Cells[1]; // Drive Letter
                    sfound = true;
                    result = dgvr.Index;
                }
                else
                {
                    // drive not found or selected, grab next visible line
                    try
                    {
                        rownum = dgv.Rows.GetNextRow(dgvr.Index, System.Windows.Forms.DataGridViewElementStates.Displayed);
                        dgvr = dgv.Rows[rownum];
                        proceed = (dgvr != null);
                    }
                    catch
                    {
                        return 0;
                    }
                }
            } // end of for i<rowCount;
            // at this point, have sfound and dgvr and result; if !sfound, then result=0;
            if (sfound) DrvN.Set(dgvr.Cells[1].Value.ToString());
            return result;
        }

        #endregion
        #region SetPopupLocation()
        /// <summary>
        /// Treats pXY as the form's bottom-right corner, clamped to the working area with
        /// DSdata.taskbarMargin pixels kept clear at the bottom.
        /// </summary>
        internal void SetPopupLocation(Point pXY)
        {
            int px; 
            int py; 
            int X;
            int Y;
            System.Drawing.Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            px = wa.Right;
            py = Screen.PrimaryScreen.WorkingArea.Bottom - DSdata.taskbarMargin;
            if (pXY.X > px) pXY.X = px;
            if (pXY.Y > py) pXY.Y = py;
            // Worked example: with a working area of 0,0,1920,1040, a margin of 10 and pXY of
            // (2000,1100), the point clamps to (1920,1030). A 300x200 form is then placed at
            // (1620,830), and that point is stored in SFpt.
            X = pXY.X - StatusForm.Width;
            Y = pXY.Y - StatusForm.Height;
            pXY.X = X;
            pXY.Y = Y;

            StatusForm.SetDesktopLocation(X, Y);
            DSdata.SFpt = pXY;
        }
        #endregion
        #region MaxPoint()
        /// <summary>
        /// Bottom-right corner of the primary screen's working area, which excludes the taskbar.
        /// Unlike SetPopupLocation, no margin is subtracted.
        /// </summary>
        internal Point MaxPoint()
        {
            Point p;
            System.Drawing.Rectangle wa = Screen.PrimaryScreen.WorkingArea;
            p = new Point(wa.Right, Screen.PrimaryScreen.WorkingArea.Bottom);
            return p;
        }
        #endregion
    }
}
