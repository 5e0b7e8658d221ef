/*
 * Runs a WinForms window for per-drive timer settings, where each drive row 1..MaxDrives has a
 * checkbox, an indicator panel, an interval combobox and decrement/increment buttons, all kept in
 * step with the static DSdata arrays (DriveEnabled, Ticking, IntervalChoice, RefreshTicks,
 * TickCount). Four control panels pick a TimerEffect mode that decides what a left-click on a
 * drive indicator does, and a right-click on a control panel applies its action to every checked
 * drive at once. Typing a new interval into the global combobox inserts it into
 * DSdata.IntervalsString and shifts every drive box to match. Construction builds the controls,
 * then SettingsFormInit loads state from DSdata before wiring handlers. The nine-button RelocBtn
 * pushes the window toward screen edges, and its center button toggles a titled, taskbar-visible
 * frame.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DSpace1
{
  public class SettingsFormClass : Form
  {
    private IContainer components;  // needed for settings in InitializeComponent

    /// <summary>
    /// Current screen position of the form, filled by DSdata.FormPos and passed by ref to
    /// DSdata.EdgeForm in MoveBoxClick.
    /// </summary>
    internal DSdata.FormRtPos RtPos;

    /// <summary>
    /// Mode chosen with the control panels; it starts at NotAffectingTimers (enum value 0) and
    /// decides both the hover preview and the click action on drive indicators.
    /// </summary>
    internal SettingsFormClass.TimerEffectStates TimerEffect;

    /// <summary>
    /// Starts true; each click on DPTimerOnOffPanel flips it and copies it into
    /// DSdata.TimerEnabled.
    /// </summary>
    internal bool GlobalTimerToggleState = true;

    /// <summary>
    /// Set by an indicator click so the following MouseLeave keeps the image the click drew;
    /// cleared on MouseEnter and MouseLeave.
    /// </summary>
    internal bool PanelClicked;

    /// <summary>
    /// Mode for which borders were last drawn. Because TimerEffect starts at NotAffectingTimers,
    /// the first SetDPControlPanelBorders call always redraws.
    /// </summary>
    private TimerEffectStates oldTimerEffect = TimerEffectStates.EnablingDisablingTimers;
    private Image panelImage;

    /// <summary>
    /// Toggled by CenterBoxClick; true means the titled, sizable frame is shown.
    /// </summary>
    internal bool SettingsFormMoving;

    /// <summary>
    /// Size that the resize handlers restore; captured at ResizeBegin and at the end of
    /// SetFormMoveState.
    /// </summary>
    internal Size SettingsFormSize = new Size(0, 0);

    /// <summary>
    /// While false, Resize and ResizeEnd put the size back to SettingsFormSize, so dragging an edge
    /// does not change it; SetFormMoveState holds it true during its own frame change.
    /// </summary>
    internal bool MovingChanged;

    private NineBtnCtrl.Btn9Panel RelocBtn;
    private ImageList imageList1;
    internal Panel SettingsPanel;
    internal DPBasePanelClass DPBasePanel;
    internal Button SettFrmCloseBtn;
    internal Button DPControlTimerDecBtn;
    internal Button DPControlTimerIncBtn;
    internal Panel DPAllTicksOnPanel;
    internal Panel DPAllTicksOffPanel;
    internal Panel DPSetIntervalPanel;
    internal Panel DPTimerOnOffPanel;
    internal ComboBox DPControlTimerBox;
    internal Panel DPControlPanel;

    public SettingsFormClass()
    {
      InitializeComponent();
      SettingsFormInit();
    }

    /// <summary>
    /// Sets Visible before the controls are built, then runs the same setup as the default
    /// constructor.
    /// </summary>
    public SettingsFormClass(bool showForm)
    {
      Visible = showForm;
      InitializeComponent();
      SettingsFormInit();
    }

    /// <summary>
    /// Order matters: rows are filled from DSdata before installHandlers runs, so setting
    /// SelectedIndex here does not raise DPiTimerBox_SelectedIndexChanged. Btn9Arr[9] gets
    /// CenterBoxClick, and SetFormMoveState(false) applies the fixed, untitled frame.
    /// </summary>
    internal void SettingsFormInit()
    {
      FormClosing += SettingsForm_FormClosing;
      SettFrmCloseBtn.Click += SettingsFormHide;
      SetPanelsFromDSdata();
      SetDPControlPanelBorders();
      installHandlers();
      RelocBtn.Btn9Arr[9].Enabled = true;
      RelocBtn.Btn9Arr[9].Click += CenterBoxClick;
      SetFormMoveState(false);    // sets form moveable or not, and does others
      RelocBtn.Enable();
      RelocBtn.Btn9Arr[9].FlatAppearance.CheckedBackColor = Color.Red;
      MovingChanged = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    // installs all the handlers
    internal void installHandlers()
    {
      // Every row's controls share one handler per event; each handler recovers the drive number
      // by searching for the sender with the DPi*No lookups.
      for (int k = 1; k <= DSdata.MaxDrives; k++)
      {
        DPBasePanel.DPiChkBox[k].Click += DPiChkBoxClick;
        DPBasePanel.DPiTimeDecBtn[k].Click += DPiTimeDecBtnClick;
        DPBasePanel.DPiTimeIncBtn[k].Click += DPiTimeIncBtnClick;
        DPBasePanel.DPiIconPanel[k].MouseEnter += DPiIconPanelMouseEnter;
        DPBasePanel.DPiIconPanel[k].MouseLeave += DPiIconPanelMouseLeave;
        DPBasePanel.DPiIconPanel[k].Click += DPiIconPanelClick;
        DPBasePanel.DPiTimerBox[k].SelectedIndexChanged += DPiTimerBox_SelectedIndexChanged;   // combobox selection changed
      }
      DPControlTimerDecBtn.Click += DPControlTimerDecBtnClick;
      DPControlTimerIncBtn.Click += DPControlTimerIncBtnClick;
      RelocBtn.Enable();
      RelocBtn.Click += MoveBoxClick;
      DPTimerOnOffPanel.MouseClick += DPTimerOnOffPanel_MouseClick;
      DPSetIntervalPanel.MouseClick += DPSetIntervalPanel_MouseClick;
      DPAllTicksOnPanel.MouseClick += DPAllTicksOnPanel_MouseClick;
      DPAllTicksOffPanel.MouseClick += DPAllTicksOffPanel_MouseClick;
      DPControlTimerBox.Click += DPControlTimerBox_Click;
      DPControlTimerBox.KeyPress += DPControlTimerBox_KeyPress;
      // Stays true until SetFormMoveState or SettingsFormInit clears it, so size snap-back is off
      // until setup ends.
      MovingChanged = true;
      ResizeBegin += SettingsForm_ResizeBegin;
      Resize += SettingsForm_Resize;
      ResizeEnd += SettingsForm_ResizeEnd;
      MouseLeave += SettingsForm_MouseLeave;
    }

    /// <summary>
    /// A user close (title bar button or system menu) is cancelled and routed through the Close
    /// button, which only hides, so the same form object can be shown again; other close reasons go
    /// through.
    /// </summary>
    private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (e.CloseReason == CloseReason.UserClosing)
      {
        e.Cancel = true;
        SettFrmCloseBtn.PerformClick();   // forces the close button operation
      }
    }

    /// <summary>
    /// Leaving the form redraws every indicator from DSdata.Ticking, undoing any hover preview set
    /// by DPiIconPanelMouseEnter.
    /// </summary>
    private void SettingsForm_MouseLeave(object sender, EventArgs e)
    {
      for (int i = 1; i <= DSdata.MaxDrives; i++)
      {
        setDrivePanelDPicon(i, DSdata.Ticking[i]);
      }
    }

    /// <summary>
    /// Hides rather than closes, and clears the prefSettingsFormOn bit in DSdata.FormOnOffPrefs so
    /// the off state is recorded.
    /// </summary>
    internal void SettingsFormHide(object sender, EventArgs e)
    {
      Hide();
      DSdata.SettingsFormVisible = false;
      DSdata.SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefSettingsFormOn, false);
    }

    /// <summary>
    /// Each row mirrors DSdata.DriveEnabled: disabled rows are greyed with the D arrow images and a
    /// blank indicator, and enabled rows get the TGY indicator and E images. An enabled drive with
    /// IntervalChoice 0 gets entry 3, written back. For example, IntervalChoice[2] = 0 becomes 3,
    /// the box shows GetIntervalString(3) and RefreshTicks[2] = IntervalStringToTicks(3). Entry 0
    /// of every drive box is blanked because it is not an interval.
    /// </summary>
    internal void SetPanelsFromDSdata()
    {
      for (int i = 1; i <= DSdata.MaxDrives; i++)
      {
        bool checkThisState = DSdata.DriveEnabled[i];
        DPBasePanel.DPiChkBox[i].Checked = checkThisState;
        if (!checkThisState)
        {
          DPBasePanel.DrivePanels[i].Enabled = false;
          DPBasePanel.DPiIconPanel[i].BackgroundImage = null;
          DPBasePanel.DPiTimeDecBtn[i].Image = DSpace1.AR4D;
          DPBasePanel.DPiTimeIncBtn[i].Image = DSpace1.AR5D;
        }
        else
        {
          DPBasePanel.DrivePanels[i].Enabled = true;
          DPBasePanel.DPiIconPanel[i].BackgroundImage = DSpace1.TGY;
          DPBasePanel.DPiTimeDecBtn[i].Image = DSpace1.AR4E;
          DPBasePanel.DPiTimeIncBtn[i].Image = DSpace1.AR5E;
          int timersIndex = DSdata.IntervalChoice[i];
          if (timersIndex == 0)
          {
            timersIndex = 3;
            DSdata.IntervalChoice[i] = timersIndex;
          }
          DPBasePanel.DPiTimerBox[i].Text = DSdata.GetIntervalString(timersIndex);
          DPBasePanel.DPiTimerBox[i].SelectedIndex = timersIndex;
          DSdata.RefreshTicks[i] = DSdata.IntervalStringToTicks(timersIndex);
        }
        DPBasePanel.DPiTimerBox[i].Items[0] = "";
      }
      int index = DPControlTimerBox.SelectedIndex;
      // This applies the same fallback to the global box: index 0 is not an interval and -1 is
      // none, so entry 3 is used.
      if (index <= 0)
      {
        index = 3;
        DPControlTimerBox.SelectedIndex = index;
      }
    }

    /// <summary>
    /// Called after DPControlTimerBox_KeyPress inserts a new interval at entry 1, which moves every
    /// older entry up by one. Each drive box is reloaded and its old index incremented so it still
    /// names the same interval; for example, index 4 becomes 5. Rows with no real choice (index 0
    /// or -1) stay unselected.
    /// </summary>
    internal void UpdateTimerBoxesAfterEdit()
    {
      for (int i = 1; i <= DSdata.MaxDrives; i++)
      {
        int oldOne = DPBasePanel.DPiTimerBox[i].SelectedIndex;
        DPBasePanel.DPiTimerBox[i].Items.Clear();
        DPBasePanel.DPiTimerBox[i].Items.AddRange(DSdata.IntervalsString);
        DPBasePanel.DPiTimerBox[i].Items[0] = "";
        if (oldOne > 0)
        {
          oldOne++;
          DPBasePanel.DPiTimerBox[i].SelectedIndex = oldOne;
          DSdata.IntervalChoice[i] = oldOne;
          DSdata.RefreshTicks[i] = DSdata.IntervalStringToTicks(oldOne);
        }
      }
    }

    // standard drive operations, clicking on the Indicator.
    // how depends on the global timer stuff
    private void DPiIconPanelClick(object sender, EventArgs e)
    {
      // Action depends on TimerEffect. SettingIntervals copies the global box index to this drive
      // and returns without redrawing. TurningTimersOn/Off set Ticking only for checked drives.
      // Any other mode toggles Ticking regardless of the checkbox. The indicator and the status
      // form's indicator are then updated, and PanelClicked keeps MouseLeave from overwriting the
      // result.
      int k = DPiIconPanelNo(sender as Panel);
      int index;
      if (NoOK(k))
      {
        bool ticking = DSdata.Ticking[k];
        if (TimerEffect == TimerEffectStates.SettingIntervals)
        {
          index = DPControlTimerBox.SelectedIndex;
          DPBasePanel.DPiTimerBox[k].SelectedIndex = index;
          DSdata.IntervalChoice[k] = index;
          DSdata.RefreshTicks[k] = DSdata.IntervalStringToTicks(index);
          return;
        }
        else if (TimerEffect == TimerEffectStates.TurningTimersOn)
        {
          if (DPBasePanel.DPiChkBox[k].Checked)
          {
            DSdata.Ticking[k] = true;
          }
        }
        else if (TimerEffect == TimerEffectStates.TurningTimersOff)
        {
          if (DPBasePanel.DPiChkBox[k].Checked)
          {
            DSdata.Ticking[k] = false;
          }
        }
        else
        {
          DSdata.Ticking[k] = !ticking;
          if (DSdata.Ticking[k])
          {
            setDrivePanelDPicon(k, true);
          }
          else
          {
            setDrivePanelDPicon(k, false);
          }
        }
        setDrivePanelDPicon(k, DSdata.Ticking[k]);
        ((StatusFormClass)DSdata.StatusFormRef).SetIndicator(k);
        PanelClicked = true;
      }
    }

    // sets the DPicon to its image, may be different for different cases
    private void DPiIconPanelMouseEnter(object sender, EventArgs e)
    {
      // Shows a preview of the current mode: TGR for turning on, TRD for turning off, TYL for
      // intervals, and TGY or blank in enable/disable mode depending on DSdata.TimerEnabled. In
      // NotAffectingTimers only the real state is drawn.
      PanelClicked = false;
      int k = DPiIconPanelNo(sender as Panel);
      if (NoOK(k))
      {
        setDrivePanelDPicon(k, DSdata.Ticking[k]);
        panelImage = DPBasePanel.DPiIconPanel[k].BackgroundImage;
        if (TimerEffect == TimerEffectStates.TurningTimersOn)
        {
          DPBasePanel.DPiIconPanel[k].BackgroundImage = DSpace1.TGR;
          return;
        }
        if (TimerEffect == TimerEffectStates.TurningTimersOff)
        {
          DPBasePanel.DPiIconPanel[k].BackgroundImage = DSpace1.TRD;
          return;
        }
        if (TimerEffect == TimerEffectStates.EnablingDisablingTimers)
        {
          if (DSdata.TimerEnabled)
          {
            DPBasePanel.DPiIconPanel[k].BackgroundImage = DSpace1.TGY;
            return;
          }
          DPBasePanel.DPiIconPanel[k].BackgroundImage = null;
          return;
        }
        else
        {
          if (TimerEffect == TimerEffectStates.SettingIntervals)
          {
            DPBasePanel.DPiIconPanel[k].BackgroundImage = DSpace1.TYL;
            return;
          }
          return;
        }
      }
      panelImage = null;
    }

    // back to original
    private void DPiIconPanelMouseLeave(object sender, EventArgs e)
    {
      // Restores the real state unless a click just drew it.
      int k = DPiIconPanelNo(sender as Panel);
      if (NoOK(k) && !PanelClicked)
      {
        setDrivePanelDPicon(k, DSdata.Ticking[k]);
      }
      PanelClicked = false;
    }

    /// <summary>
    /// Enables or greys the row and writes DSdata.DriveEnabled through SetPanelState.
    /// </summary>
    internal void DPiChkBoxClick(object sender, EventArgs e)
    {
      int k = DPiChkBoxNo(sender as CheckBox);
      if (NoOK(k))
      {
        bool checkThisState = DPBasePanel.DPiChkBox[k].Checked;
        SetPanelState(k, checkThisState);
      }
    }

    /// <summary>
    /// Also fires when code sets SelectedIndex (buttons, indicator clicks, bulk interval set), so
    /// those paths write IntervalChoice and RefreshTicks twice with the same values.
    /// </summary>
    internal void DPiTimerBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      int k = DPiTimerBoxNo(sender as ComboBox);
      if (NoOK(k))
      {
        int index = DPBasePanel.DPiTimerBox[k].SelectedIndex;
        if (index < DSdata.IntervalsString.Length)
        {
          DSdata.RefreshTicks[k] = DSdata.IntervalStringToTicks(index);
          DSdata.IntervalChoice[k] = index;
        }
      }
    }

    /// <summary>
    /// DPiBtnNo numbers the buttons 1..2*MaxDrives, and GMcode.MOD reduces that number to a drive
    /// index; 0 means the sender was not found.
    /// </summary>
    private void DPiTimeDecBtnClick(object sender, EventArgs e)
    {
      int k = GMcode.MOD(DPiBtnNo(sender as Button), DSdata.MaxDrives);
      if (k != 0)
      {
        int i = DPBasePanel.DPiTimerBox[k].SelectedIndex;
        // Entry 0 is the blank placeholder, so the lowest interval is entry 1.
        if (i > 1)
        {
          i--;
          DPBasePanel.DPiTimerBox[k].SelectedIndex = i;
          DSdata.IntervalChoice[k] = i;
          DSdata.RefreshTicks[k] = DSdata.IntervalStringToTicks(i);
        }
      }
    }

    private void DPiTimeIncBtnClick(object sender, EventArgs e)
    {
      int k = GMcode.MOD(DPiBtnNo(sender as Button), DSdata.MaxDrives);
      if (k > 0)
      {
        int i = DPBasePanel.DPiTimerBox[k].SelectedIndex;
        // Upper bound is the last item of the box, so the newest list length after an edit is
        // respected.
        if (i < DPBasePanel.DPiTimerBox[k].Items.Count - 1)
        {
          i++;
          DPBasePanel.DPiTimerBox[k].SelectedIndex = i;
          DSdata.IntervalChoice[k] = i;
          DSdata.RefreshTicks[k] = DSdata.IntervalStringToTicks(i);
        }
      }
    }

    // sets borders based on prevailing case
    internal void SetDPControlPanelBorders()
    {
      // Redraws only when the mode changed since the last call, or always in NotAffectingTimers.
      // The panel matching the mode gets a single border and the other three none, which marks the
      // active mode; in NotAffectingTimers all four are borderless.
      if (!(TimerEffect == oldTimerEffect) | TimerEffect == TimerEffectStates.NotAffectingTimers)
      {
        if (TimerEffect == TimerEffectStates.EnablingDisablingTimers)
        {
          DPTimerOnOffPanel.BorderStyle = BorderStyle.FixedSingle;
        }
        else
        {
          DPTimerOnOffPanel.BorderStyle = BorderStyle.None;
        }
        if (TimerEffect == TimerEffectStates.SettingIntervals)
        {
          DPSetIntervalPanel.BorderStyle = BorderStyle.FixedSingle;
        }
        else
        {
          DPSetIntervalPanel.BorderStyle = BorderStyle.None;
        }
        if (TimerEffect == TimerEffectStates.TurningTimersOn)
        {
          DPAllTicksOnPanel.BorderStyle = BorderStyle.FixedSingle;
        }
        else
        {
          DPAllTicksOnPanel.BorderStyle = BorderStyle.None;
        }
        if (TimerEffect == TimerEffectStates.TurningTimersOff)
        {
          DPAllTicksOffPanel.BorderStyle = BorderStyle.FixedSingle;
        }
        else
        {
          DPAllTicksOffPanel.BorderStyle = BorderStyle.None;
        }
      }
      oldTimerEffect = TimerEffect;
    }

    // global timer operations
    internal void DPTimerOnOffPanel_MouseClick(object sender, MouseEventArgs e)
    {
      // Any click selects EnablingDisablingTimers and flips the global timer flag and panel image.
      // A right-click also applies the new state to every checked drive: on sets Ticking, resets
      // TickCount to 0 and draws TGY; off clears Ticking and the indicator. Each change is pushed
      // to the status form.
      int k = 1;
      TimerEffect = TimerEffectStates.EnablingDisablingTimers;
      if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
      {
        GlobalTimerToggleState = !GlobalTimerToggleState;
        DSdata.TimerEnabled = GlobalTimerToggleState;
        if (GlobalTimerToggleState)
        {
          DPTimerOnOffPanel.BackgroundImage = DSpace1.TGY;
          while (k <= DSdata.MaxDrives)
          {
            if (DPBasePanel.DPiChkBox[k].Checked)
            {
              DPBasePanel.DPiIconPanel[k].BackgroundImage = DSpace1.TGY;
              DSdata.Ticking[k] = true;
              DSdata.TickCount[k] = 0;
              ((StatusFormClass)DSdata.StatusFormRef).SetIndicator(k);
            }
            k++;
          }
        }
        else
        {
          DPTimerOnOffPanel.BackgroundImage = null;
          while (k <= DSdata.MaxDrives)
          {
            if (DPBasePanel.DPiChkBox[k].Checked)
            {
              DSdata.Ticking[k] = false;
              DPBasePanel.DPiIconPanel[k].BackgroundImage = null;
              ((StatusFormClass)DSdata.StatusFormRef).SetIndicator(k);
            }
            k++;
          }
        }
      }
      else
      {
        GlobalTimerToggleState = !GlobalTimerToggleState;
        if (GlobalTimerToggleState)
        {
          DPTimerOnOffPanel.BackgroundImage = DSpace1.TGY;
        }
        else
        {
          DPTimerOnOffPanel.BackgroundImage = null;
        }
        DSdata.TimerEnabled = GlobalTimerToggleState;
      }
      SetDPControlPanelBorders();
    }

    /// <summary>
    /// A right-click copies the global interval to every checked drive and marks it enabled; entry
    /// 0 is skipped as the placeholder. Enabled drives with a positive DrvStatuses also get
    /// TickCount set one below RefreshTicks; for example, 10 ticks gives TickCount 9. A left-click
    /// only selects SettingIntervals mode.
    /// </summary>
    internal void DPSetIntervalPanel_MouseClick(object sender, MouseEventArgs e)
    {
      if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
      {
        int index = DPControlTimerBox.SelectedIndex;
        if (index == 0)
        {
          return;
        }
        int ticks = DSdata.IntervalStringToTicks(index);
        for (int i = 1; i <= DSdata.MaxDrives; i++)
        {
          if (DPBasePanel.DPiChkBox[i].Checked)
          {
            DPBasePanel.DPiTimerBox[i].SelectedIndex = index;
            DSdata.IntervalChoice[i] = index;
            DSdata.RefreshTicks[i] = DSdata.IntervalStringToTicks(index);
            DSdata.DriveEnabled[i] = true;
          }
          if ((int)DSdata.DrvStatuses[i] > 0 && DSdata.DriveEnabled[i])
          {
            DSdata.RefreshTicks[i] = ticks;
            DSdata.TickCount[i] = DSdata.RefreshTicks[i] - 1;
          }
        }
        return;
      }
      TimerEffect = TimerEffectStates.SettingIntervals;
      SetDPControlPanelBorders();
    }

    /// <summary>
    /// A right-click starts ticking on every checked drive, and SetPanelState then draws TGY
    /// because Ticking is now true. A left-click selects TurningTimersOn mode.
    /// </summary>
    internal void DPAllTicksOnPanel_MouseClick(object sender, MouseEventArgs e)
    {
      if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
      {
        for (int i = 1; i <= DSdata.MaxDrives; i++)
        {
          if (DPBasePanel.DPiChkBox[i].Checked)
          {
            DSdata.Ticking[i] = true;
            ((StatusFormClass)DSdata.StatusFormRef).SetIndicator(i);
            SetPanelState(i, true);
          }
        }
        return;
      }
      TimerEffect = TimerEffectStates.TurningTimersOn;
      SetDPControlPanelBorders();
    }

    /// <summary>
    /// A right-click stops every checked drive; SetPanelState clears the indicator only when
    /// DSdata.TimerEnabled is true and otherwise leaves it as it was. A left-click selects
    /// TurningTimersOff mode.
    /// </summary>
    internal void DPAllTicksOffPanel_MouseClick(object sender, MouseEventArgs e)
    {
      if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
      {
        for (int i = 1; i <= DSdata.MaxDrives; i++)
        {
          if (DPBasePanel.DPiChkBox[i].Checked)
          {
            DSdata.Ticking[i] = false;
            ((StatusFormClass)DSdata.StatusFormRef).SetIndicator(i);
            SetPanelState(i, true);
          }
        }
        return;
      }
      TimerEffect = TimerEffectStates.TurningTimersOff;
      SetDPControlPanelBorders();
    }

    // points to DPControlTimerBox to assign to all, by right-clicking on SetIntervalPanel
    // 1) cannot do right-click on the combobox
    // 2) can do CheckIntervalPanel Right-Click on DS16 main
    internal void DPControlTimerBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Enter commits typed text only if DSdata.StringToTicks gives a positive count. The text is
      // written into slot 0, the array grows by one, and every slot is copied up one place, so the
      // text lands in slot 1 and slot 0 becomes "--new--". For example, [p, A, B] plus "C" becomes
      // [--new--, C, A, B]. The box then returns to list mode with the new entry selected, and the
      // drive boxes are shifted.
      if (e.KeyChar == '\r')
      {
        string text = DPControlTimerBox.Text;
        int ticks = 0;
        if (text.Length > 0)
        {
          ticks = DSdata.StringToTicks(text);
        }
        if (ticks > 0)
        {
          DSdata.IntervalsString[0] = text;
          int count = DSdata.IntervalsString.Length;
          Array.Resize(ref DSdata.IntervalsString, count + 1);
          Array.ConstrainedCopy(DSdata.IntervalsString, 0, DSdata.IntervalsString, 1, count);
          DSdata.IntervalsString[0] = "--new--";
          DPControlTimerBox.Items.Clear();
          DPControlTimerBox.Items.AddRange(DSdata.IntervalsString);
          DPControlTimerBox.DropDownStyle = ComboBoxStyle.DropDownList;
          DPControlTimerBox.SelectedIndex = 1;
          UpdateTimerBoxesAfterEdit();
        }
      }
    }

    /// <summary>
    /// Choosing entry 0 in list mode switches the box to an editable DropDown with empty text so a
    /// new interval can be typed. Clicks while it is already editable do nothing.
    /// </summary>
    internal void DPControlTimerBox_Click(object sender, EventArgs e)
    {
      int selectedIndex = DPControlTimerBox.SelectedIndex;
      if (selectedIndex >= 0 & selectedIndex < DSdata.IntervalsString.Length)
      {
        if (DPControlTimerBox.DropDownStyle == ComboBoxStyle.DropDown)
        {
          return;
        }
        if (selectedIndex == 0)
        {
          DPControlTimerBox.DropDownStyle = ComboBoxStyle.DropDown;
          DPControlTimerBox.BeginUpdate();
          DPControlTimerBox.SelectedIndex = 0;
          DPControlTimerBox.Items[0] = "";
          DPControlTimerBox.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Can step down to entry 0, unlike the per-drive buttons; reaching 0 this way does not open
    /// editing, which only DPControlTimerBox_Click does.
    /// </summary>
    private void DPControlTimerDecBtnClick(object sender, EventArgs e)
    {
      int selectedIndex = DPControlTimerBox.SelectedIndex;
      if (selectedIndex > 0)
      {
        selectedIndex--;
        DPControlTimerBox.SelectedIndex = selectedIndex;
      }
    }

    private void DPControlTimerIncBtnClick(object sender, EventArgs e)
    {
      int selectedIndex = DPControlTimerBox.SelectedIndex;
      if (selectedIndex < DPControlTimerBox.Items.Count - 1)
      {
        selectedIndex++;
        DPControlTimerBox.SelectedIndex = selectedIndex;
      }
    }

    /// <summary>
    /// Valid drive numbers are 1..MaxDrives; the lookup methods return 0 for no match, which fails
    /// here.
    /// </summary>
    internal bool NoOK(int i)
    {
      return i > 0 & i <= DSdata.MaxDrives;
    }

    // finds drive number for check boxes
    internal int DPiChkBoxNo(CheckBox cb)
    {
      int k = 1;
      int result = 0;
      bool match = false;
      while (k <= DSdata.MaxDrives && !match)
      {
        match = object.ReferenceEquals(cb, DPBasePanel.DPiChkBox[k]);
        if (match)
        {
          result = k;
        }
        k++;
      }
      return result;
    }

    // finds drive number for icon panels(indicators)
    internal int DPiIconPanelNo(Panel pa)
    {
      int k = 1;
      int result = 0;
      bool match = false;
      while (k <= DSdata.MaxDrives && !match)
      {
        match = object.ReferenceEquals(pa, DPBasePanel.DPiIconPanel[k]);
        if (match)
        {
          result = k;
        }
        k++;
      }
      return result;
    }

    // finds drive number for panel timer boxes
    internal int DPiTimerBoxNo(ComboBox cb)
    {
      int k = 1;
      int result = 0;
      bool match = false;
      while (k <= DSdata.MaxDrives && !match)
      {
        match = object.ReferenceEquals(cb, DPBasePanel.DPiTimerBox[k]);
        if (match)
        {
          result = k;
        }
        k++;
      }
      return result;
    }

    // finds drive number for increment - decrement buttons.
    // one function for all, by hiding the difference in the button
    // return value, when it exists, is lobbed by a GMcode.MOD function
    internal int DPiBtnNo(Button btn)
    {
      int k = 1;
      int buttonCount = DSdata.MaxDrives * 2;
      int result = 0;
      bool match = false;
      while (k <= buttonCount && !match)
      {
        if (k <= DSdata.MaxDrives)
        {
          match = object.ReferenceEquals(btn, DPBasePanel.DPiTimeDecBtn[k]);
        }
        else
        {
          match = object.ReferenceEquals(btn, DPBasePanel.DPiTimeIncBtn[k - DSdata.MaxDrives]);
        }
        if (match)
        {
          result = k;
        }
        k++;
      }
      return result;
    }

    // toggles panel. can only do it when drive exists, to the DT_Reserved drives
    internal void SetPanelState(int i, bool state)
    {
      if (NoOK(i))
      {
        DPBasePanel.DPiChkBox[i].Checked = state;
        if (!state)
        {
          DPBasePanel.DrivePanels[i].Enabled = false;
          DPBasePanel.DPiIconPanel[i].BackgroundImage = null;
          DPBasePanel.DPiTimeDecBtn[i].Image = DSpace1.AR4D;
          DPBasePanel.DPiTimeIncBtn[i].Image = DSpace1.AR5D;
          DPBasePanel.DPiIconPanel[i].BackgroundImage = null;
          DSdata.DriveEnabled[i] = false;
        }
        else
        {
          DPBasePanel.DrivePanels[i].Enabled = true;
          if (DSdata.Ticking[i])
          {
            DPBasePanel.DPiIconPanel[i].BackgroundImage = DSpace1.TGY;
          }
          else if (DSdata.TimerEnabled)
          {
            DPBasePanel.DPiIconPanel[i].BackgroundImage = null;
          }
          DPBasePanel.DPiTimeDecBtn[i].Image = DSpace1.AR4E;
          DPBasePanel.DPiTimeIncBtn[i].Image = DSpace1.AR5E;
          DSdata.DriveEnabled[i] = true;
        }
      }
    }

    // variations on icons
    internal void setDrivePanelDPicon(int k, bool isTicking)
    {
      if (NoOK(k))
      {
        if (isTicking)
        {
          DPBasePanel.DPiIconPanel[k].BackgroundImage = DSpace1.TGY;
          return;
        }
        DPBasePanel.DPiIconPanel[k].BackgroundImage = null;
      }
    }

    // resizing funcs
    private void SettingsForm_ResizeBegin(object sender, EventArgs e)
    {
      // Captures the size that Resize and ResizeEnd will restore.
      SettingsFormSize = Size;
    }

    private void SettingsForm_Resize(object sender, EventArgs e)
    {
      if (!MovingChanged)
      {
        Width = SettingsFormSize.Width;
        Height = SettingsFormSize.Height;
      }
    }

    private void SettingsForm_ResizeEnd(object sender, EventArgs e)
    {
      if (!MovingChanged)
      {
        Width = SettingsFormSize.Width;
        Height = SettingsFormSize.Height;
      }
    }

    // sends form in the direction indicated by which btn was clicked.
    private void MoveBoxClick(object sender, EventArgs e)
    {
      // RelocBtn.ClickButton tells which of the nine buttons was pressed; EdgeForm receives the
      // current position by ref.
      RelocBtn.BtnDown = false;
      int btnNo = RelocBtn.ClickButton;
      RtPos = DSdata.FormPos(this); // init with curr location

      DSdata.EdgeForm(btnNo, this, ref RtPos);  // move windows with box until hit edge
    }

    // Sets or releases form for moving and resizing, depending on whether CenterBoxClick has just
    // been selected, or has been turned off.
    internal void SetFormMoveState(bool toMove)
    {
      // A frame change alters the title bar and border height, which shifts where DPControlPanel
      // lands on screen. The panel's screen Y is read before and after the change, and Top is
      // moved by the difference so the panel stays put; for example, if it moves from 100 to 122,
      // Top drops by 22. The form is hidden during the change, and MovingChanged stops the resize
      // handlers from undoing the new size.
      Point pt0 = new Point(0, 0);
      // The form is shown again at the end only if it was showing before.
      bool shown = Visible;
      MovingChanged = true;
      int deltaY;
      int deltaY1;
      int deltaY2;
      if (toMove)
      {
        Point pt1 = PointToScreen(pt0);  // current screen position of Settings (absolute)
        pt1 = DPControlPanel.PointToScreen(pt0);  // offset of DPControlPanel from above
        deltaY1 = pt1.Y;
        Visible = false;
        ControlBox = true;
        MaximizeBox = true;
        MinimizeBox = true;
        FormBorderStyle = FormBorderStyle.Sizable;
        ShowInTaskbar = true;

        // Form title adjustment (must hide before inserting title)
        Text = "Timer Settings";  // provides handle
        // Red colors on RelocBtn mark the movable state; the else branch restores slate gray.
        RelocBtn.Btn9BackColor = Color.Red;
        RelocBtn.Btn9Arr[9].FlatAppearance.MouseOverBackColor = Color.Red;
        RelocBtn.Btn9Arr[9].FlatAppearance.CheckedBackColor = Color.Red;
        RelocBtn.Btn9Arr[9].BackColor = Color.Red;

        pt1 = PointToScreen(pt0);
        pt1 = DPControlPanel.PointToScreen(pt0);
        deltaY = pt1.Y;
        Top -= deltaY - deltaY1;
        Visible = shown;
      }
      else
      {
        Point pt1 = PointToScreen(pt0);
        pt1 = DPControlPanel.PointToScreen(pt0);
        deltaY1 = pt1.Y;
        Visible = false;
        // remove title and controlbox
        Text = "";  // kills handle
        ControlBox = false;
        MaximizeBox = false;   //both these are required
        MinimizeBox = false;
        ShowInTaskbar = false;
        
        FormBorderStyle = FormBorderStyle.Fixed3D;

        // reset relocBtn properties
        RelocBtn.Btn9BackColor = Color.SlateGray;
        RelocBtn.Btn9Arr[9].BackColor = Color.SlateGray;
        RelocBtn.Btn9Arr[9].FlatAppearance.MouseOverBackColor = Color.LightBlue;
        RelocBtn.Btn9Arr[9].FlatAppearance.CheckedBackColor = Color.SlateGray;
        Point pt2 = PointToScreen(pt0);
        pt2 = DPControlPanel.PointToScreen(pt0);
        deltaY2 = pt2.Y;
        Top -= deltaY2 - deltaY1;
        Visible = shown;
      }
      // The size after the frame change is the one that the resize handlers keep.
      SettingsFormSize = Size;
      MovingChanged = false;
    }

    /// <summary>
    /// Each click flips between the fixed frame and the titled, sizable one.
    /// </summary>
    private void CenterBoxClick(object sender, EventArgs e)
    {
      SettingsFormMoving = !SettingsFormMoving;
      SetFormMoveState(SettingsFormMoving);
    }

    /// <summary>
    /// Builds the control tree and layout. DPControlTimerBox is filled from DSdata.IntervalsString
    /// as it stands at construction; later edits reload it in DPControlTimerBox_KeyPress.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsFormClass));
      AutoScaleMode = AutoScaleMode.Font;
      Name = "SettingsForm";
      RelocBtn = new NineBtnCtrl.Btn9Panel();
      imageList1 = new ImageList(components);
      DPBasePanel = new DPBasePanelClass();
      SettingsPanel = new Panel();
      DPControlPanel = new Panel();
      DPAllTicksOffPanel = new Panel();
      DPAllTicksOnPanel = new Panel();
      DPSetIntervalPanel = new Panel();
      DPTimerOnOffPanel = new Panel();
      DPControlTimerDecBtn = new Button();
      DPControlTimerIncBtn = new Button();
      DPControlTimerBox = new ComboBox();
      SettFrmCloseBtn = new Button();
      SettingsPanel.SuspendLayout();
      DPControlPanel.SuspendLayout();
      DPBasePanel.SuspendLayout();
      SuspendLayout();

      // imageList1
      imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
      imageList1.TransparentColor = Color.Transparent;
      imageList1.Images.SetKeyName(0, "DS16ICOS.bmp");

      // SettingsPanel
      SettingsPanel.Controls.Add(DPControlPanel);
      SettingsPanel.Controls.Add(DPBasePanel);
      SettingsPanel.Location = new Point(0, 0);
      SettingsPanel.Name = "SettingsPanel";
      SettingsPanel.Size = new Size(600, 392);
      SettingsPanel.TabIndex = 1;

      // DPControlPanel
      DPControlPanel.BorderStyle = BorderStyle.FixedSingle;
      DPControlPanel.Controls.Add(DPAllTicksOffPanel);
      DPControlPanel.Controls.Add(DPAllTicksOnPanel);
      DPControlPanel.Controls.Add(DPSetIntervalPanel);
      DPControlPanel.Controls.Add(DPTimerOnOffPanel);
      DPControlPanel.Controls.Add(DPControlTimerDecBtn);
      DPControlPanel.Controls.Add(DPControlTimerIncBtn);
      DPControlPanel.Controls.Add(DPControlTimerBox);
      DPControlPanel.Location = new Point(5, 3);
      DPControlPanel.Margin = new Padding(0);
      DPControlPanel.Name = "DPControlPanel";
      DPControlPanel.Size = new Size(235, 36);
      DPControlPanel.TabIndex = 3;

      // DPAllTicksOffPanel
      DPAllTicksOffPanel.BackgroundImage = DSpace1.TRD;
      DPAllTicksOffPanel.BackgroundImageLayout = ImageLayout.Center;
      DPAllTicksOffPanel.BorderStyle = BorderStyle.FixedSingle;
      DPAllTicksOffPanel.Location = new Point(94, 3);
      DPAllTicksOffPanel.Margin = new Padding(0);
      DPAllTicksOffPanel.Name = "DPAllTicksOffPanel";
      DPAllTicksOffPanel.Size = new Size(28, 28);
      DPAllTicksOffPanel.TabIndex = 8;

      // DPAllTicksOnPanel
      DPAllTicksOnPanel.BackgroundImage = DSpace1.TGR;
      DPAllTicksOnPanel.BackgroundImageLayout = ImageLayout.Center;
      DPAllTicksOnPanel.BorderStyle = BorderStyle.FixedSingle;
      DPAllTicksOnPanel.Location = new Point(64, 3);
      DPAllTicksOnPanel.Margin = new Padding(0);
      DPAllTicksOnPanel.Name = "DPAllTicksOnPanel";
      DPAllTicksOnPanel.Size = new Size(28, 28);
      DPAllTicksOnPanel.TabIndex = 7;

      // DPSetIntervalPanel
      DPSetIntervalPanel.BackgroundImageLayout = ImageLayout.Center;
      DPSetIntervalPanel.BackgroundImage = DSpace1.TYL;
      DPSetIntervalPanel.BorderStyle = BorderStyle.FixedSingle;
      DPSetIntervalPanel.Location = new Point(34, 3);
      DPSetIntervalPanel.Margin = new Padding(0);
      DPSetIntervalPanel.Name = "DPSetIntervalPanel";
      DPSetIntervalPanel.Size = new Size(28, 28);
      DPSetIntervalPanel.TabIndex = 6;

      // DPTimerOnOffPanel
      DPTimerOnOffPanel.BackgroundImage = DSpace1.TGY;
      DPTimerOnOffPanel.BackgroundImageLayout = ImageLayout.Center;
      DPTimerOnOffPanel.BorderStyle = BorderStyle.FixedSingle;
      DPTimerOnOffPanel.Location = new Point(4, 3);
      DPTimerOnOffPanel.Margin = new Padding(0);
      DPTimerOnOffPanel.Name = "DPTimerOnOffPanel";
      DPTimerOnOffPanel.Size = new Size(28, 28);
      DPTimerOnOffPanel.TabIndex = 0;

      // DPControlTimerDecBtn
      DPControlTimerDecBtn.FlatAppearance.BorderSize = 0;
      DPControlTimerDecBtn.FlatStyle = FlatStyle.Flat;
      DPControlTimerDecBtn.Image = (Image)resources.GetObject("DPControlTimerDecBtn.Image");
      DPControlTimerDecBtn.Location = new Point(214, 1);
      DPControlTimerDecBtn.Margin = new Padding(0);
      DPControlTimerDecBtn.Name = "DPControlTimerDecBtn";
      DPControlTimerDecBtn.Size = new Size(16, 16);
      DPControlTimerDecBtn.TabIndex = 5;
      DPControlTimerDecBtn.UseVisualStyleBackColor = true;

      // DPControlTimerIncBtn
      DPControlTimerIncBtn.FlatAppearance.BorderSize = 0;
      DPControlTimerIncBtn.FlatStyle = FlatStyle.Flat;
      DPControlTimerIncBtn.Image = (Image)resources.GetObject("DPControlTimerIncBtn.Image");
      DPControlTimerIncBtn.Location = new Point(214, 16);
      DPControlTimerIncBtn.Margin = new Padding(0);
      DPControlTimerIncBtn.Name = "DPControlTimerIncBtn";
      DPControlTimerIncBtn.Size = new Size(16, 16);
      DPControlTimerIncBtn.TabIndex = 5;
      DPControlTimerIncBtn.UseVisualStyleBackColor = true;

      // DPControlTimerBox
      DPControlTimerBox.DropDownStyle = ComboBoxStyle.DropDownList;
      DPControlTimerBox.FormattingEnabled = true;
      DPControlTimerBox.Items.AddRange(DSdata.IntervalsString);
      DPControlTimerBox.Location = new Point(128, 7);
      DPControlTimerBox.Name = "DPControlTimerBox";
      DPControlTimerBox.Size = new Size(80, 21);
      DPControlTimerBox.TabIndex = 3;

      // RelocBtn
      RelocBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      RelocBtn.Btn9BackColor = Color.DarkSlateGray;
      RelocBtn.BtnBackColor = Color.SlateGray;
      RelocBtn.BtnBordColor = Color.Black;
      RelocBtn.BtnChkdColor = Color.LightCyan;
      RelocBtn.BtnDownColor = Color.Lime;
      RelocBtn.BtnOverColor = Color.LightBlue;
      RelocBtn.Location = new Point(554, 348);
      RelocBtn.Name = "RelocBtn";
      RelocBtn.PanelSize = new Size(32, 32);
      RelocBtn.RepeatDelay = 10;
      RelocBtn.Size = new Size(32, 32);
      RelocBtn.TabIndex = 2;

      // SettFrmCloseBtn
      SettFrmCloseBtn.Location = new Point(470, 354);
      SettFrmCloseBtn.Margin = new Padding(0);
      SettFrmCloseBtn.Name = "SettFrmCloseBtn";
      SettFrmCloseBtn.Size = new Size(75, 23);
      SettFrmCloseBtn.TabIndex = 29;
      SettFrmCloseBtn.Text = "Close";
      SettFrmCloseBtn.UseVisualStyleBackColor = true;

      // SettingsForm
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = SystemColors.Control;
      ClientSize = new Size(590, 382);
      ControlBox = false;
      Controls.Add(SettingsPanel);
      ForeColor = SystemColors.ControlText;
      FormBorderStyle = FormBorderStyle.Fixed3D;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SettingsForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      SizeGripStyle = SizeGripStyle.Hide;
      StartPosition = FormStartPosition.CenterParent;
      SettingsPanel.Controls.Add(DPControlPanel);
      Controls.Add(SettFrmCloseBtn);
      SettFrmCloseBtn.BringToFront();
      SettingsPanel.Controls.Add(RelocBtn);
      RelocBtn.BringToFront();
      SettingsPanel.Controls.Add(DPBasePanel);
      SettingsPanel.ResumeLayout(false);
      DPControlPanel.ResumeLayout(false);
      DPBasePanel.ResumeLayout(false);
      ResumeLayout(false);
    }

    /// <summary>
    /// Modes for clicks on drive indicators. NotAffectingTimers and EnablingDisablingTimers both
    /// toggle the drive's Ticking on click; they differ in hover preview and in which control panel
    /// gets a border.
    /// </summary>
    public enum TimerEffectStates
    {
      NotAffectingTimers,
      EnablingDisablingTimers,
      TurningTimersOff,
      TurningTimersOn,
      SettingIntervals
    }
  }

}
