/*
 * Drives the whole program through NotificationIcon, one user action per test. Each test body runs
 * on App's single UI thread. Tests that start the program first call App.Folder and then
 * App.Start, so DSpace.ini and the drive folders such as C: are read from that test's own
 * directory. Actions are tray clicks, button clicks, or protected handlers called by reflection.
 * The assertions read DSdata's shared static state (statuses, Ticking, intervals, indicator
 * images) and the grids of the three forms. As the assertions show, drive C is index and grid row
 * 3, D is 4 and E is 5.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace DSpace1.Tests
{
  /// <summary>
  /// One test for each thing the program does, through NotificationIcon as Main starts it.
  /// </summary>
  public class JobTests
  {
    /// <summary>
    /// The image now on the drive's indicator button. Image does not override Equals, so comparing
    /// it with Block is a comparison of the same Bitmap object, not of pixels.
    /// </summary>
    private static Image Indicator(int drive)
    {
      return DSdata.BtnImages.BtnArray[drive].BackgroundImage;
    }

    // the image that SetIndicator gives a status block (0-6), plus 7 for a ticking drive
    private static Image Block(int block, int drive)
    {
      // BtnAlphas holds one block array per status, each cut into one image per drive, so
      // BM1Darr[drive] is that drive's copy of the block.
      return DSdata.BtnAlphas[block].BM1Darr[drive];
    }

    [Fact]
    public void Start_ShowsStatusFormWithSplashAndRefreshesTheDriveGiven()
    {
      App.Run(() =>
      {
        App.Folder("C");
        NotificationIcon app = App.Start("C");

        Assert.True(app.StatusForm.Visible);
        // The grid has 27 rows. Row 3, drive C, is visible only because the argument "C" asks for
        // that drive at start.
        Assert.Equal(27, app.StatusForm.DLdataGrid.RowCount);
        Assert.True(app.StatusForm.SplashPanel.Visible);
        Assert.False(app.SettingsForm.Visible);
        Assert.False(app.IDForm.Visible);
        Assert.True(app.StatusForm.DLdataGrid.Rows[3].Visible);
        // Checks the showForm argument on a second instance apart from the one NotificationIcon
        // owns; using disposes it.
        using (SettingsFormClass hidden = new SettingsFormClass(false))
          Assert.False(hidden.Visible);

        // A click on the splash panel dismisses it.
        App.Click(app.StatusForm.SplashPanel);
        Assert.False(app.StatusForm.SplashPanel.Visible);
      });
    }

    [Fact]
    public void DriveList_RefreshShowsReadyDrivesAndCheckSetsTheirPanels()
    {
      App.Run(() =>
      {
        App.Folder("CD");
        NotificationIcon app = App.Start();
        DataGridView grid = app.StatusForm.DLdataGrid;

        // Only the folders C: and D: exist, so the refresh shows rows 3 and 4 and leaves row 5 (E)
        // hidden.
        App.Tray(app, "Refresh Drive Data");

        // Sizes come from the file system that holds the drive folder. This assertion holds only
        // when the temp folder lies on the volume mounted at /.
        System.IO.DriveInfo fs = new System.IO.DriveInfo("/");
        Assert.True(grid.Rows[3].Visible);
        Assert.True(grid.Rows[4].Visible);
        Assert.False(grid.Rows[5].Visible);
        Assert.Equal("C:", grid.Rows[3].Cells[1].Value);
        Assert.Equal(GMcode.KMGTPEstring(fs.TotalSize), grid.Rows[4].Cells[3].Value);
        // Block 4 is also what the left-click test shows for a drive left DrvUpdated.
        Assert.Equal(Block(4, 3), Indicator(3));

        // The letter cell is blanked by hand, and StatusFormCrntRowIndx is set to pick row 4 for
        // the context menu. The single-row refresh must then write "D:" back.
        grid.Rows[4].Cells[1].Value = "";
        app.StatusForm.StatusFormCrntRowIndx = 4;
        app.StatusForm.DLconMnuRefresh.PerformClick();
        Assert.Equal("D:", grid.Rows[4].Cells[1].Value);

        // Check Drive List ticks the settings checkbox of each drive found (3 and 4) and leaves A
        // (1) and E (5) clear.
        App.Tray(app, "Check Drive List");
        CheckBox[] boxes = app.SettingsForm.DPBasePanel.DPiChkBox;
        Assert.True(boxes[3].Checked && boxes[4].Checked);
        Assert.False(boxes[1].Checked || boxes[5].Checked);
      });
    }

    [Fact]
    public void DriveIndicators_LeftClickReadsOrKeepsDisabledRightClickTogglesTimer()
    {
      App.Run(() =>
      {
        App.Folder("C");
        NotificationIcon app = App.Start();
        Button c = DSdata.BtnImages.BtnArray[3];
        Button e = DSdata.BtnImages.BtnArray[5];

        // C: has a folder, so a left click reads it and leaves it DrvUpdated with block 4.
        App.Click(c);
        Assert.Equal(DSdata.DrvStatusType.DrvUpdated, DSdata.DrvStatuses[3]);
        Assert.Equal(Block(4, 3), Indicator(3));

        // E: has no folder, so the click leaves it DrvDisabled and its grid row hidden.
        App.Click(e);
        Assert.Equal(DSdata.DrvStatusType.DrvDisabled, DSdata.DrvStatuses[5]);
        Assert.False(app.StatusForm.DLdataGrid.Rows[5].Visible);

        // A right mouse-down flips Ticking for the drive even though it is disabled. Its indicator
        // then takes index 7: block 0, which the untouched A and D show in the timed-refresh test,
        // plus the ticking offset. A second right press clears the flag.
        App.Call(e, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
        Assert.True(DSdata.Ticking[5]);
        Assert.Equal(Block(7, 5), Indicator(5));
        App.Call(e, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
        Assert.False(DSdata.Ticking[5]);
      });
    }

    [Fact]
    public void NumberFormat_FormatPanelPicksUnitRadixPanelPicksBase()
    {
      App.Run(() =>
      {
        App.Folder("C");
        NotificationIcon app = App.Start();
        App.Tray(app, "Refresh Drive Data");
        DataGridViewCellCollection row = app.StatusForm.DLdataGrid.Rows[3].Cells;

        // Both panels choose by the x of the click. On the format panel, x 100 picks GB, x 10
        // bytes and x 230 Auto. On the radix panel, x 40 picks base 2 and x 10 goes back. The
        // unit's case follows the radix: lower-case "gb" before, upper-case "GB" under Radix2Yx10.
        App.Click(app.StatusForm.FormatControlPanel, MouseButtons.Left, 100, 10);
        Assert.Equal(GMcode.NumericFormatClass.NFtype.GBformat, GMcode.NumericFormatClass.NFT);
        // Columns 2 and 3 both take the new format at once.
        Assert.EndsWith(" gb", (string)row[2].Value);
        Assert.EndsWith(" gb", (string)row[3].Value);

        App.Click(app.StatusForm.RadixControlPanel, MouseButtons.Left, 40, 10);
        Assert.Equal(GMcode.NumericFormatClass.NFradix.Radix2Yx10, GMcode.NumericFormatClass.NFR);
        Assert.EndsWith(" GB", (string)row[3].Value);
        App.Click(app.StatusForm.RadixControlPanel, MouseButtons.Left, 10, 10);
        Assert.EndsWith(" gb", (string)row[3].Value);

        App.Click(app.StatusForm.FormatControlPanel, MouseButtons.Left, 10, 10);
        Assert.EndsWith(" b", (string)row[3].Value);
        App.Click(app.StatusForm.FormatControlPanel, MouseButtons.Left, 230, 10);
        Assert.Equal(GMcode.NumericFormatClass.NFtype.AutoFormat, GMcode.NumericFormatClass.NFT);
      });
    }

    [Fact]
    public void TimedRefresh_QueuesAndUpdatesOnlyTheTickingDrive()
    {
      App.Run(() =>
      {
        App.Folder("CD");
        NotificationIcon app = App.Start();
        // Through the context menu on row 3, C's timer is switched on and its interval set, so
        // only C ticks.
        app.StatusForm.StatusFormCrntRowIndx = 3;
        app.StatusForm.DLconMnuTimedTimerOn.PerformClick();
        app.SettingsForm.DPBasePanel.DPiTimerBox[3].SelectedIndex = 1;  // 0.25 sec, one tick
        Image queuedImage = null;
        int queuedDrive = 0;
        // App.Start clears UPDEvent, so this is the only handler. It captures the indicator at the
        // moment C is queued, which allows that image to be checked after the update has replaced
        // it.
        DSdata.UPDEvent += (s, e) => { queuedDrive = e.Index; queuedImage = Indicator(3); };

        App.Click(app.StatusForm.SFbtnToggleTimer);
        Assert.True(DSdata.DrvTimer.Enabled);
        // Pump turns the message loop until DrvTimer has queued C, the update has finished and
        // Queued[3] is cleared, or ten seconds pass.
        Assert.True(App.Pump(() => queuedImage != null && DSdata.DrvStatuses[3] == DSdata.DrvStatusType.DrvUpdated && !DSdata.Queued[3]));

        Assert.Equal(3, queuedDrive);
        // While queued, C shows block 5 plus the ticking offset; once updated, block 4 plus the
        // offset. D and A, not ticking, keep block 0.
        Assert.Equal(Block(5 + 7, 3), queuedImage);
        Assert.Equal(Block(4 + 7, 3), Indicator(3));
        Assert.Equal(Block(0, 4), Indicator(4));
        Assert.Equal(Block(0, 1), Indicator(1));
        // The menu clears C's Ticking flag, and a second click on the toggle button stops
        // DrvTimer.
        app.StatusForm.DLconMnuTimedTimerOff.PerformClick();
        Assert.False(DSdata.Ticking[3]);
        App.Click(app.StatusForm.SFbtnToggleTimer);
        Assert.False(DSdata.DrvTimer.Enabled);

        // The second UPDEventArgs is built only so that fields shared between instances would show
        // up as changed values in the first.
        UPDEventArgs first = new UPDEventArgs(3, DSdata.DrvStatusType.DrvQueued);
        new UPDEventArgs(4, DSdata.DrvStatusType.DrvUpdated);
        Assert.Equal(3, first.Index);
        Assert.Equal(DSdata.DrvStatusType.DrvQueued, first.Status);
      });
    }

    [Fact]
    public void SettingsForm_PanelsIntervalBoxArrowsAndPad()
    {
      App.Run(() =>
      {
        App.Folder("");
        NotificationIcon app = App.Start();
        SettingsFormClass sf = app.SettingsForm;
        ComboBox global = sf.DPControlTimerBox;
        // SetPanelState(3, true) enables C's panel; afterwards the global box reads index 3.
        sf.SetPanelState(3, true);
        Assert.Equal(3, global.SelectedIndex);
        // From index 1 the decrement leaves C's box at 1. Index 0 is the "--new--" slot that the
        // interval tests show, so 1 is the floor.
        sf.DPBasePanel.DPiTimerBox[3].SelectedIndex = 1;
        App.Click(sf.DPBasePanel.DPiTimeDecBtn[3]);
        Assert.Equal(1, sf.DPBasePanel.DPiTimerBox[3].SelectedIndex);

        // Each arrow steps the global box by one entry: 5 up to 6, then down twice to 4.
        global.SelectedIndex = 5;
        App.Click(sf.DPControlTimerIncBtn);
        Assert.Equal(6, global.SelectedIndex);
        App.Click(sf.DPControlTimerDecBtn);
        App.Click(sf.DPControlTimerDecBtn);
        Assert.Equal(4, global.SelectedIndex);
        Assert.Same(sf.DPControlPanel, sf.DPControlTimerIncBtn.Parent);

        // A right click on the interval panel copies the global choice, 4, to C, whose panel is
        // enabled, together with its tick count. D's choice stays 0.
        App.MouseClick(sf.DPSetIntervalPanel, MouseButtons.Right);
        Assert.Equal(4, sf.DPBasePanel.DPiTimerBox[3].SelectedIndex);
        Assert.Equal(4, DSdata.IntervalChoice[3]);
        Assert.Equal(DSdata.IntervalStringToTicks(4), DSdata.RefreshTicks[3]);
        Assert.Equal(0, DSdata.IntervalChoice[4]);

        // At index 0 a click makes the box editable. Typing "7 sec" and pressing Enter inserts it
        // at index 1 of the list that the drive boxes share, as drive 9's box shows. C's choice
        // moves from 4 to 5 because the later entries shift down one.
        global.SelectedIndex = 0;
        App.Click(global);
        Assert.Equal(ComboBoxStyle.DropDown, global.DropDownStyle);
        global.Text = "7 sec";
        App.Call(global, "OnKeyPress", new KeyPressEventArgs('\r'));
        Assert.Equal("7 sec", global.SelectedItem);
        Assert.Equal("7 sec", sf.DPBasePanel.DPiTimerBox[9].Items[1]);
        Assert.Equal(5, DSdata.IntervalChoice[3]);

        // RelocBtn is the settings form's nine-button pad. Holding button 1 repeats moves until
        // the form reaches the working area's top-left corner, so Pump waits on the location
        // before the button is released.
        NineBtnCtrl.Btn9Panel pad = (NineBtnCtrl.Btn9Panel)App.Field(sf, "RelocBtn");
        Rectangle screen = Screen.PrimaryScreen.WorkingArea;
        App.Call(pad.Btn9Arr[1], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        Assert.True(App.Pump(() => sf.Location == screen.Location));
        App.Call(pad.Btn9Arr[1], "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));

        // Button 9 toggles move mode. The border becomes Sizable, yet a width change is undone and
        // the size kept. A second click restores Fixed3D.
        App.Click(pad.Btn9Arr[9]);
        Assert.True(sf.SettingsFormMoving);
        Assert.Equal(FormBorderStyle.Sizable, sf.FormBorderStyle);
        Size moving = sf.Size;
        sf.Width += 40;
        Assert.Equal(moving, sf.Size);
        App.Click(pad.Btn9Arr[9]);
        Assert.Equal(FormBorderStyle.Fixed3D, sf.FormBorderStyle);
      });
    }

    [Fact]
    public void IDForm_ShowsTheDiskIDFileAndKeepsKnownDisksInTheIni()
    {
      App.Run(() =>
      {
        App.Folder("C", "");
        // The ID is the file name before the dot. The description follows "ID: ", padded to 36
        // characters, and the form shows it trimmed.
        File.WriteAllText(Path.Combine(App.Dir, "C:", "ID123456.DSK"), "00000000 01-01-26 00:00:00 ID123456.DSK ID: " + "My test disk".PadRight(36));
        NotificationIcon app = App.Start();

        App.Tray(app, "Refresh Drive Data");
        App.Click(app.StatusForm.SFbtnIDform);
        Assert.True(app.IDForm.Visible);
        DataGridViewCellCollection row = app.IDForm.IDGridView.Rows[3].Cells;
        Assert.True(app.IDForm.IDGridView.Rows[3].Visible);
        Assert.Equal("ID123456", row[2].Value);
        Assert.Equal("My test disk", row[3].Value);
        // The saved file gives the restart a known-disk row 28 (firstKnownRow) holding the same ID
        // and description, shown beside drive row 3, which is read again from C:.
        DSdata.SaveSections(DSdata.INIname);
        app = App.Start();
        Assert.Equal("ID123456", app.IDForm.IDGridView.Rows[3].Cells[2].Value);
        DataGridViewRow known = app.IDForm.IDGridView.Rows[28];
        Assert.True(known.Visible);
        Assert.Equal("ID123456", known.Cells[2].Value);
        Assert.Equal("My test disk", known.Cells[3].Value);
      });
    }

    [Fact]
    public void SaveAndExit_WritesEverySectionAndTheNextStartRestoresThem()
    {
      App.Run(() =>
      {
        // The INI adds one interval and gives C a "5 sec" timer, which the start must match to a
        // list entry and select in C's box.
        App.Folder("CD", "[Intervals]\n5 sec\n\n[Timer]\nC 5 sec\n\n");
        string ini = Path.Combine(App.Dir, "DSpace.ini");
        NotificationIcon app = App.Start();
        Assert.Equal("5 sec", app.SettingsForm.DPBasePanel.DPiTimerBox[3].SelectedItem);
        Assert.Equal("5 sec", DSdata.IntervalsString[DSdata.IntervalChoice[3]]);

        App.Tray(app, "Refresh Drive Data");
        // A right press makes C tick; the restart must bring that back.
        App.Call(DSdata.BtnImages.BtnArray[3], "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
        app.SettingsForm.Location = new Point(10, 20);
        // Exit writes every name in DSdata.SectionNames into DSpace.ini.
        App.Tray(app, "Exit");
        string saved = File.ReadAllText(ini);
        foreach (string section in DSdata.SectionNames)
          Assert.Contains(section, saved);

        app = App.Start();
        // D comes back enabled because the refresh found its folder; E never was.
        Assert.True(DSdata.DriveEnabled[3] && DSdata.DriveEnabled[4]);
        Assert.False(DSdata.DriveEnabled[5]);
        Assert.True(DSdata.Ticking[3]);
        Assert.False(DSdata.Ticking[4]);
        Assert.Equal("5 sec", app.SettingsForm.DPBasePanel.DPiTimerBox[3].SelectedItem);
        Assert.Equal(new Point(10, 20), app.SettingsForm.Location);
        // While the file is held open with no sharing, SaveSections cannot open it. INIopen stays
        // false and nothing is thrown, or App.Run would fail the test.
        using (new FileStream(ini, FileMode.Open, FileAccess.Read, FileShare.None))
          DSdata.SaveSections(ini);
        Assert.False(DSdata.INIopen);

        // The Save/Exit panel acts by where it is hit, and a move to the same point comes before
        // each click. At y 20 it exits without writing, so the emptied file stays empty. At y 5 it
        // saves first.
        File.WriteAllText(ini, "");
        App.Call(app.StatusForm.SaveExitPanel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 20, 0));
        App.Click(app.StatusForm.SaveExitPanel, MouseButtons.Left, 5, 20);
        Assert.True(app.StatusForm.IsDisposed);
        Assert.Equal("", File.ReadAllText(ini));

        app = App.Start();
        App.Call(app.StatusForm.SaveExitPanel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0));
        App.Click(app.StatusForm.SaveExitPanel, MouseButtons.Left, 5, 5);
        Assert.StartsWith("[Display]", File.ReadAllText(ini));

        // With no DSpace.ini in the folder, Exit asks where to save. App.SaveAs types chosen.ini
        // into the dialog, and no DSpace.ini is made.
        App.Folder("C");
        app = App.Start();
        string chosen = Path.Combine(App.Dir, "chosen.ini");
        App.SaveAs(chosen);
        App.Tray(app, "Exit");
        Assert.StartsWith("[Display]", File.ReadAllText(chosen));
        Assert.False(File.Exists(Path.Combine(App.Dir, "DSpace.ini")));
      });
    }

    [Fact]
    public void ShowAndHide_TrayIconClickHidesStatusFormWithItsSatellitesAndShowsItAgain()
    {
      App.Run(() =>
      {
        App.Folder("");
        NotificationIcon app = App.Start();
        // After a double click on the icon and the Settings item, both satellite forms are shown.
        // A single click hides all three, and the next brings the status form back.
        App.Call(app, "IconDoubleClick", null, EventArgs.Empty);
        App.Tray(app, "Settings");
        Assert.True(app.SettingsForm.Visible && app.IDForm.Visible);

        App.Call(app, "IconClick", null, EventArgs.Empty);
        Assert.False(app.StatusForm.Visible || app.SettingsForm.Visible || app.IDForm.Visible);
        App.Call(app, "IconClick", null, EventArgs.Empty);
        Assert.True(app.StatusForm.Visible);

        // The Show/Hide menu item toggles the status form the same way.
        App.Tray(app, "Show/Hide");
        Assert.False(app.StatusForm.Visible);
        App.Tray(app, "Show/Hide");
        Assert.True(app.StatusForm.Visible);
      });
    }

    [Fact]
    public void DeviceChange_VolumeArrivalEnablesAndRemovalSuspendsTheDrivesInTheMask()
    {
      App.Run(() =>
      {
        App.Folder("C");
        NotificationIcon app = App.Start();
        // The volume record is marshalled into unmanaged memory as the lParam of a device message.
        // The finally block frees it even when an assertion fails.
        StatusFormClass.DEV_BROADCAST_VOLUME volume = new StatusFormClass.DEV_BROADCAST_VOLUME();
        volume.dbcv_size = Marshal.SizeOf(volume);
        volume.dbcv_devicetype = 2;        // DBT_DEVTYP_VOLUME
        // Bit n of the mask is letter A+n, while the program's index for C is 3.
        volume.dbcv_unitmask = 1 << 2;     // C:
        IntPtr lParam = Marshal.AllocHGlobal(volume.dbcv_size);
        Marshal.StructureToPtr(volume, lParam, false);
        try
        {
          // 0x0219 is WM_DEVICECHANGE and 0x8000 is DBT_DEVICEARRIVAL. C is read and shown, and D,
          // outside the mask, stays DrvDisabled.
          App.Call(app.StatusForm, "WndProc", Message.Create(app.StatusForm.Handle, 0x0219, (IntPtr)0x8000, lParam));
          Assert.Equal(DSdata.DrvStatusType.DrvUpdated, DSdata.DrvStatuses[3]);
          Assert.True(app.StatusForm.DLdataGrid.Rows[3].Visible);
          Assert.Equal(DSdata.DrvStatusType.DrvDisabled, DSdata.DrvStatuses[4]);

          // 0x8004 is DBT_DEVICEREMOVECOMPLETE. C becomes DrvSuspended and shows block 3.
          App.Call(app.StatusForm, "WndProc", Message.Create(app.StatusForm.Handle, 0x0219, (IntPtr)0x8004, lParam));
          Assert.Equal(DSdata.DrvStatusType.DrvSuspended, DSdata.DrvStatuses[3]);
          Assert.Equal(Block(3, 3), Indicator(3));

          // As with UPDEventArgs, a second instance is built to show that the first keeps its own
          // values.
          DiskIDEventArgs first = new DiskIDEventArgs(3, "DISK1", "ID111111", "first disk");
          new DiskIDEventArgs(4, "DISK2", "ID222222", "second disk");
          Assert.Equal(3, first.DriveNumber);
          Assert.Equal("ID111111", first.DiskIDString);
          Assert.Equal("first disk", first.DescriptionString);
        }
        finally
        {
          Marshal.FreeHGlobal(lParam);
        }
      });
    }

    [Fact]
    public void NineBtnCtrl_HeldButtonRepeatsClickWithItsDirectionInEachLayout()
    {
      App.Run(() =>
      {
        // A bare pad in no form, so Enable is called by hand.
        NineBtnCtrl.Btn9Panel pad = new NineBtnCtrl.Btn9Panel();
        pad.Enable();
        System.Collections.Generic.List<Point> moves = new System.Collections.Generic.List<Point>();
        pad.Click += (s, e) => moves.Add(new Point(pad.Dx, pad.Dy));
        // Holding button 1 raises Click again and again, each with Dx -1 and Dy 1. After mouse-up,
        // a further 0.2 seconds of pumping must add no click.
        App.Call(pad.Btn9Arr[1], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        Assert.True(App.Pump(() => moves.Count >= 3));
        App.Call(pad.Btn9Arr[1], "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
        Assert.All(moves, m => Assert.Equal(new Point(-1, 1), m));
        int count = moves.Count;
        App.Pump(() => moves.Count > count, 0.2);
        Assert.Equal(count, moves.Count);

        // The horizontal pad keeps only buttons 2 and 7, side by side within its width, and a hit
        // at (45, 10) lands on 7. The vertical pad keeps 4 above 5, and the full pad all eight.
        NineBtnCtrl.Btn9Panel across = new NineBtnCtrl.HorizPanel();
        Assert.Equal(new[] { 2, 7 }, Active(across));
        Assert.True(across.BtnRect[2].Right <= across.BtnRect[7].Left && across.BtnRect[7].Right <= across.Width);
        Assert.Equal(7, across.RepBtnNo(45, 10));

        NineBtnCtrl.Btn9Panel upDown = new NineBtnCtrl.VertPanel();
        Assert.Equal(new[] { 4, 5 }, Active(upDown));
        Assert.True(upDown.BtnRect[4].Bottom <= upDown.BtnRect[5].Top && upDown.BtnRect[5].Bottom <= upDown.Height);
        Assert.Equal(8, Active(pad).Length);

        // Disposing the pad disposes its buttons too, as button 0 shows.
        pad.Dispose();
        Assert.True(pad.Btn9Arr[0].IsDisposed);
      });
    }

    /// <summary>
    /// The numbers 1 to 8 whose Active flag is set; button 0 is never counted.
    /// </summary>
    private static int[] Active(NineBtnCtrl.Btn9Panel pad)
    {
      return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Range(1, 8), j => pad.Active[j]));
    }
  }
}
