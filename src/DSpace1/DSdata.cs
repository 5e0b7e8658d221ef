/*
 * Holds the program's shared state in static per-drive arrays indexed by drive number 1 to 26,
 * with slot 0 unused, and runs the work built around that state: a WMI watcher for volume events,
 * INI save and load, a timer that queues drives for refresh, and a background loop that reads
 * drive sizes. DrvTimer_Tick and other callers go through PlaceOnQueue, which writes drive numbers
 * into RefreshQueue. RunSubmitThread, started through SubmitWorker_DoWork, walks that queue on the
 * worker thread and reports each status through SubmitWorker.ReportProgress. Interval choices are
 * kept as strings and turned into tick counts through DrvTimer.Interval. LoadSections,
 * SaveSections and the placement helpers cast StatusFormRef, SettingsFormRef and IDformRef to
 * their form types, so those must be set first.
 */
namespace DSpace1
{

  using GMC = GMcode;  // instead of: using GMcode;

  #region == Additions to Microsoft namespace System.IO

  using System.IO;

  #endregion

  #region == Other Additions

  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Management;
  using System.Windows.Forms;

  #endregion

  public static class DSdata
  {

    #region == Some Module Global Variables and constants ==
    // - GLOBAL-PROGRAM DATA Storage Location
    // - Array Range: 1 to 26, Size = 27 slots (zero index is unused).
    // - Each Slot stores certain unique things via pre-set arrays that
    //    can also be loaded from and saved to an .ini type file.

    internal static BackgroundWorker SubmitWorker;

    /// <summary>
    /// Full path of the running executable; INIpath takes its folder part.
    /// </summary>
    internal static string AppLocalPath = Application.ExecutablePath;
    /// <summary>
    /// Element 0 is the program path, so the joined string built by SetSwitches begins with it.
    /// </summary>
    internal static string[] CmdLine = Environment.GetCommandLineArgs();
    /// <summary>
    /// A bare file name; INIpath joins it to the executable's folder, and SaveSections uses it when
    /// the save dialog is cancelled.
    /// </summary>
    internal static string AppINIpath = "DSpace.ini";
    /// <summary>
    /// Set by a /N command-line switch, or by INIpath when no file exists at the computed path.
    /// </summary>
    internal static bool NoINI = false;

    internal static System.ComponentModel.ComponentResourceManager DSdataResources = new System.ComponentModel.ComponentResourceManager(typeof(DSdata));

    /// <summary>
    /// A Windows Forms timer, so DrvTimer_Tick runs on the UI thread; its Interval in milliseconds
    /// is also the unit that SecsToTicks converts seconds into.
    /// </summary>
    public static Timer DrvTimer = new Timer();
    /// <summary>
    /// Checked each time a drive falls due: while false, the due drive's count is reset instead of
    /// the drive being queued.
    /// </summary>
    public static bool TimerEnabled = false;

    internal enum INIsections : int
    {
      NoSection, DisplaySection, IntervalsSection, TimerSection, TickingSection, EnabledSection, DrivesSection
    }

    #endregion

    #region == DriveAPI Interface Variables ==

    /// <summary>
    /// Highest index into BtnAlphas, which holds 14 blocks: the seven DrvStatusType values, plus
    /// seven more for a drive that is ticking.
    /// </summary>
    internal static int maxDrvImgBlockIndex = 13;

    #endregion

    #region == DriveAPI Implementation Variables ==
    /// <summary>
    /// Created by DriveWatcherInit; the Valid and Started flags below record which steps succeeded,
    /// so later calls skip any step that failed.
    /// </summary>
    internal static ManagementEventWatcher DriveWatcher = null;
    internal static bool DriveWatcherValid = false;
    internal static WqlEventQuery DrvQuery = null;
    internal static bool WqlEventQueryValid = false;
    /// <summary>
    /// Rebuilt into a WqlEventQuery by DriveWatcherInit, DriveWatcherStart and DiskEvQuery.
    /// </summary>
    internal static string WqlQueryString = "SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2";

    internal static bool DriveWatcherStarted = false;
    internal static DrvStatusChange[] DrvChanges = new DrvStatusChange[27];  //0 unused

    #endregion

    #region == Implementation Variables ==

    /// <summary>
    /// Held as object and cast at each use, so each one must hold the matching form type before any
    /// method here casts it.
    /// </summary>
    internal static object SettingsFormRef = null;
    internal static object StatusFormRef = null;
    internal static object IDformRef = null;

    /// <summary>
    /// Top-left corner of the status form after SetStatusFormDefaultLocation; its X is the line
    /// that other forms' right edges snap to.
    /// </summary>
    internal static Point SFpt = new Point(0, 0);

    //SET PreSets
    public static string[] IntervalsString = new string[] { "--new--", "0.25 sec", "0.5 sec", "1.0 sec", "1.5 sec", "2.0 sec", "2.5 sec", "3.0 sec", "3.5 sec", "4.0 sec", "4.5 sec", "5.0 sec", "8.0 sec", "13.0 sec", "21.0 sec", "34.0 sec", "55.0 sec" };
    /// <summary>
    /// Captured once at class load, when IntervalsString still holds only its 17 built-in entries
    /// (the placeholder plus 16 intervals), so SaveSections can tell how many were added later;
    /// static fields initialize in textual order, so the array already exists when this runs.
    /// </summary>
    public static int DefaultIntervalsStringArrayLength = IntervalsString.Length; 

    internal static byte[] DriveArrNumList = new byte[]
      {0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26};

    /// <summary>
    /// Index n holds the n-th letter with a colon (1 = A:); the submit loop builds DriveInfo
    /// objects from it, and SaveSections takes character [0] for the bare letter.
    /// </summary>
    internal static string[] DriveLetters = new string[]
      {"E:","A:","B:","C:","D:","E:","F:","G:","H:","I:","J:","K:","L:","M:"
      ,"N:","O:","P:","Q:","R:","S:","T:","U:","V:","W:","X:","Y:","Z:"};

    /// <summary>
    /// Bit set of forms to show, filled from the INI Display section through SetBit and read by
    /// SetFormsVisibility through BitsOn.
    /// </summary>
    internal static int FormOnOffPrefs = 0;
    internal static int prefStatusFormOn = 0x1;
    internal static int prefIDformOn = 0x2;
    internal static int prefSettingsFormOn = 0x4;

    public static ImageList icon16ImgRef = null;
    public static ImageList icon24ImgRef = null;

    /// <summary>
    /// One block for each index from 0 to maxDrvImgBlockIndex; IndicatorImage picks the block by
    /// status and the bitmap inside it by drive number.
    /// </summary>
    public static BitmapBlockArrayClass[] BtnAlphas = new BitmapBlockArrayClass[]
      {new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48),
       new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48),
       new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48),
       new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48),
       new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48),
       new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48),
       new BitmapBlockArrayClass(13,2,312,48),new BitmapBlockArrayClass(13,2,312,48)};

    /// <summary>
    /// Fallback image set that IndicatorImage returns from when the computed block index is out of
    /// range.
    /// </summary>
    public static BitmapBlockArrayClass BtnImages = new BitmapBlockArrayClass(13,2,24,24);

    public static int[] BtnBitmapEnumIndexes = new int[1+26]; //27 items, zero unused

    /// <summary>
    /// Mirrors of the forms' visibility; SaveSections writes them to the Display section.
    /// </summary>
    public static bool StatusFormVisible = false;
    public static bool SettingsFormVisible = false;
    public static bool IDFormVisible = false;
    #endregion

    #region == Implementation for DriveAPI ==

    /// <summary>
    /// Upper bound for every per-drive loop and for NoOK; the per-drive arrays are sized 1+26 to
    /// match.
    /// </summary>
    internal static byte MaxDrives = 26;
    //ARRAY: 1 = A:, 2 = B:...

    internal static DriveInfo[] DriveInfos = new DriveInfo[1+26];

    /// <summary>
    /// These arrays share one index, the drive number; RunSubmitThread on the worker thread and
    /// DrvTimer_Tick and PlaceOnQueue on the UI thread all update them.
    /// </summary>
    public static bool[] DriveEnabled = new bool[1+26]; 
    public static DrvStatusType[] DrvStatuses = new DrvStatusType[28];
    public static int[] TickCount = new int[1+26];
    public static int[] IntervalChoice = new int[1+26];
    /// <summary>
    /// Number of ticks between refreshes for a ticking drive; DrvTimer_Tick compares TickCount
    /// against it.
    /// </summary>
    public static int[] RefreshTicks = new int[1+26];
    public static bool[] Ticking = new bool[1+26];

    /// <summary>
    /// True from PlaceOnQueue until RemoveFromQueue, which keeps a drive from being queued twice.
    /// </summary>
    public static bool[] Queued = new bool[1+26];
    /// <summary>
    /// Slots 1 onward hold drive numbers in queue order; a 0 marks the end, and RunSubmitThread
    /// uses it to finish a pass.
    /// </summary>
    public static int[] RefreshQueue = new int[1+26];
    /// <summary>
    /// True once RunSubmitThread has built the drive's DriveInfo, so its next visit reads the
    /// sizes.
    /// </summary>
    public static bool[] Submitted = new bool[1+26];
    /// <summary>
    /// SuspendedList and ErrorList mark a drive by storing its own number there; DrvTimer_Tick
    /// clears the suspended mark once the drive is ready and skips drives that have an ErrorList
    /// entry.
    /// </summary>
    public static int[] SuspendedList = new int[1+26];
    public static int[] ErrorList = new int[1+26];
    public static bool[] UpdateList = new bool[1+26];
    /// <summary>
    /// Free space and total size in bytes; DriveWatcher_EventArrived stores AvailableFreeSpace,
    /// which respects per-user quotas, while RunSubmitThread stores TotalFreeSpace, so the value
    /// depends on which path wrote last.
    /// </summary>
    public static long[] DiskSpaces = new long[1+26];
    public static long[] DiskSizes = new long[1+26];

    public static string[] DiskLabels = new string[]
      {"","","","","","",""   ,"","","",""
      ,"","","","","",""   ,"","","","",""
      ,"","","","","",""};

    public static string[] DiskIDs = new string[]
      {"","","","","","",""   ,"","","",""
      ,"","","","","",""   ,"","","","",""
      ,"","","","","",""};

    /// <summary>
    /// Entries start null; InitializeDSdata fills every slot with a new ST80.
    /// </summary>
    public static GMC.ST80[] Descriptions = new GMC.ST80[1+26];
    #endregion

    #region == DSdata Implementation Variables ==
    internal static string[] SectionNames = new string[] {"","[Display]","[Intervals]","[Timer]","[Ticking]","[Enabled]","[Drives]"};

    internal static TextReader INIinput = null;
    internal static TextWriter INIoutput = null;
    /// <summary>
    /// True while either INIinput or INIoutput is open; SaveSections returns at once while it is
    /// set.
    /// </summary>
    internal static bool INIopen = false;
    internal static string INIname = "";
    internal static int UPDinUse = 0;
    /// <summary>
    /// Flags shared with RunSubmitThread: SubmitFinished ends its outer loop, SubmitStarted
    /// switches it between idle polling and queue passes, and SubmitCancel ends the current pass.
    /// </summary>
    internal static bool SubmitFinished = false;
    internal static bool SubmitStarted = false;
    internal static bool SubmitCancel = false;

    /// <summary>
    /// RemoveFromQueue sets this to the removed drive number, so that RunSubmitThread stays on the
    /// same slot once instead of moving on.
    /// </summary>
    internal static int crntSubmission = 0;
    /// <summary>
    /// Pixels kept clear above the bottom of the primary screen's working area when forms are
    /// placed.
    /// </summary>
    internal static int taskbarMargin = 40;

    /// <summary>
    /// Reference point for EdgeForm: it starts as SFpt, and its X switches to the screen's right
    /// edge when a form toggles there.
    /// </summary>
    internal static Point rtPt = new Point(0,0);  //edge or SFpt
    #endregion


    #region == Enumerations ==

    internal delegate void DiskIDEventHandler(object sender, DiskIDEventArgs e);

    internal delegate void UPDEventHandler(object sender, UPDEventArgs e);

    /// <summary>
    /// LoadSections compares these names with upper-cased INI keys, so Status, Settings and ID
    /// lines map to STATUS, SETTINGS and ID; SPLASH can match, but no branch acts on it.
    /// </summary>
    internal enum Visibility : int
    {
      SPLASH, STATUS, SETTINGS, ID
    }

    internal enum DrvStatusChange : int
    {
      DrvNoChange, DrvDeviceAdded, DrvDeviceRemoved
    }

    /// <summary>
    /// Where a form's right edge sits; EdgeForm toggles between isAtSFpt and isAtEdge for the
    /// right-hand buttons.
    /// </summary>
    internal enum FormRtPos : int
    {
      notAtSFptOrEdge, isAtSFpt, isAtEdge
    }
    
    /// <summary>
    /// IndicatorImage uses these numeric values as image block indexes, so they must stay
    /// contiguous from 0 to 6.
    /// </summary>
    public enum DrvStatusType : int
    {
      DrvDisabled = 0,
      DrvInactive = 1,
      DrvNotTimed = 2,
      DrvSuspended = 3,
      DrvQueued = 4,
      DrvUpdated = 5,
      DrvOnErrorList = 6
    }

    //_ __ ___ DIB: Drive Image Block Index Enumeration

    public enum DIB : int
    {
      DGY = 0,

      EGY = 1, EBK = 2, EBL = 3,
      EGR = 4, EYL = 5, ERD = 6
    }

    /// <summary>
    /// Passed to StatusFormClass.RefreshDriveInfo to say which path asked for the refresh.
    /// </summary>
    internal enum CallerLocation : int
    {
      FromSetSwitchesProc,
      FromWinProcEnableDisable,
      FromDriveBtnPanelClick,
      FromDLconMnuClick,
      FromNotificationMenuRefreshClick
    }
    #endregion

    #region == Events ==

    /// <summary>
    /// PlaceOnQueue invokes this directly, so a handler must be attached before any drive is
    /// queued; invoking an event that has no subscribers throws NullReferenceException.
    /// </summary>
    internal static event UPDEventHandler UPDEvent;

    /// <summary>
    /// DriveWatcher_EventArrived invokes this directly, so it likewise needs a subscriber before
    /// the watcher starts.
    /// </summary>
    internal static event DiskIDEventHandler DiskIDEvent;

    #endregion

    #region == Command line ==

    /// <summary>
    /// SetSwitches reads the command line: "/N" turns off the INI file,
    /// a single drive letter refreshes that drive.
    /// </summary>
    internal static void SetSwitches()
    {
      // All arguments, the program path included, are joined with single spaces and passed through
      // UpStr; tokens 1 to argCount are then taken from the joined string by Param.
      int argCount = CmdLine.Length;
      GMC.STRING cmdStr = new GMC.STRING();
      GMC.STRING param = new GMC.STRING();
      if (argCount > 0)
      {
        int k = 0;
        char sw = ' ';
        for (; k < argCount; k++)
        {
          if (k > 0)
            cmdStr.Add(" ");
          cmdStr.Add(CmdLine[k]);
        }
        k = 1;
        cmdStr.UpStr();
        for (; k <= argCount; k++)
        {
          param = cmdStr.Param(k, ' ', cmdStr);
          // A token whose param[1] is '/' is a switch, with param[2] as its letter; only N has an
          // effect.
          if (param[1] == '/')
          {
            sw = param[2];
            if (sw == 'N')
              NoINI = true;
          }
          else if (param.Len == 1)
          {
            // A one-character token is a drive letter: 'C' (67) minus 64 gives drive 3, and any
            // value outside 1 to MaxDrives is ignored; the refresh needs StatusFormRef to be set.
            int drvno = param[1] - 64;
            if (NoOK(drvno))
              ((StatusFormClass)StatusFormRef).RefreshDriveInfo(drvno, true, DSdata.CallerLocation.FromSetSwitchesProc);
          }
        }
      }
    }

    /// <summary>
    /// Runs the whole submit loop on the BackgroundWorker thread and returns only once
    /// SubmitFinished is true; the ReportProgress calls inside it need WorkerReportsProgress
    /// enabled on SubmitWorker.
    /// </summary>
    internal static void SubmitWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      RunSubmitThread();
    }

    #endregion

    #region == Drive watcher ==

    internal static void DriveWatcherInit()
    {
      // Each step sets its flag to true first and clears it if the constructor throws, so a failed
      // step keeps the later steps from running on it.
      DriveWatcherValid = true;
      try { DriveWatcher = new ManagementEventWatcher(); }
      catch { DriveWatcherValid = false; }

      if (DriveWatcherValid)
      {
        WqlEventQueryValid = true;
        try { DrvQuery = new WqlEventQuery(WqlQueryString); }
        catch { WqlEventQueryValid = false; }

        if (WqlEventQueryValid)
        {
          // The handler is attached only when both the watcher and the query were created.
          DriveWatcher.EventArrived += new EventArrivedEventHandler(DriveWatcher_EventArrived);
          DriveWatcher.Query = DrvQuery;
        }
      }
    }

    internal static void DriveWatcherStart()
    {
      // Starting needs a watcher from DriveWatcherInit; a query that failed there is tried once
      // more here before Start.
      if (!DriveWatcherStarted && DriveWatcherValid)
      {
        if (!WqlEventQueryValid)
        {
          WqlEventQueryValid = true;
          try { DrvQuery = new WqlEventQuery(WqlQueryString); }
          catch { WqlEventQueryValid = false; }

          if (WqlEventQueryValid)
            DriveWatcher.Query = DrvQuery;
        }

        // The flag is set before the call and cleared if Start throws, so DriveWatcherStop calls
        // Stop only on a watcher that did start.
        DriveWatcherStarted = true;
        try { DriveWatcher.Start(); }
        catch { DriveWatcherStarted = false; }
      }
    }

    internal static void DriveWatcherStop()
    {
      if (DriveWatcherStarted)
      {
        DriveWatcher.Stop();
        DriveWatcherStarted = false;
      }
    }

    /// <summary>
    /// A blocking one-shot wait: it installs the query, starts the watcher, blocks in
    /// WaitForNextEvent until one volume event arrives, then stops; DriveWatcher must already exist
    /// from DriveWatcherInit.
    /// </summary>
    public static void DiskEvQuery()
    {
      WqlEventQuery query = new WqlEventQuery(WqlQueryString);
      DriveWatcher.EventArrived += new EventArrivedEventHandler(DriveWatcher_EventArrived);
      DriveWatcher.Query = query;
      DriveWatcher.Start();
      DriveWatcher.WaitForNextEvent();
      DriveWatcher.Stop();
    }

    private static void DriveWatcher_EventArrived(object sender, EventArrivedEventArgs e)
    {
      // The event's DriveName property becomes a DriveInfo; events without that property are
      // ignored.
      PropertyData target = e.NewEvent.Properties["DriveName"];
      if (target != null)
      {
        DriveInfo di = new DriveInfo((string)target.Value);
        // Subtracting 64 maps the drive letter to its drive number, so 'A' gives 1.
        int drvno = GMC.BYTE(di.Name[0]) - 64;
        if (NoOK(drvno))
        {
          // Size, free space and label are cached for the drive before DiskIDEvent tells
          // listeners; the two empty strings fill the remaining DiskIDEventArgs fields.
          DiskSizes[drvno] = di.TotalSize;
          DiskSpaces[drvno] = di.AvailableFreeSpace;
          DiskLabels[drvno] = di.VolumeLabel;
          DiskIDEvent.Invoke(null, new DiskIDEventArgs(drvno, di.VolumeLabel, "", ""));
        }
      }
    }

    internal static void HandleDrvQuery()
    {
    }

    #endregion

    #region == INI files------------------------------------------------------- ==
    //_ __ ___ INI files 
    internal static string INIpath()
    {
      // returns the path of the .ini file next to the executable
      int ptr = AppLocalPath.LastIndexOf(Path.DirectorySeparatorChar);
      // The separator search keeps the executable's folder, and the INI name is joined to it with
      // a backslash; the path is returned whether or not the file exists.
      string result = AppLocalPath.Substring(0, ptr) + "\\" + AppINIpath;

      FileInfo defpath = null;
      bool found = true; //false on failure
      try
      { defpath = new FileInfo(result); }
      catch
      { found = false; }

      // If a FileInfo cannot be built or the file does not exist, NoINI is set.
      if (found)
        found = defpath.Exists;

      if (!found)
        NoINI = true;

      return result;
    } //INIpath end

    internal static int INIOpenForOutput(string fn)
    {
      int err = 0;
      // A StreamWriter on an existing path overwrites the file; the method returns 0 on success
      // and -1 if the file could not be opened.
      try { INIoutput = new StreamWriter(fn); }
      catch { err = -1; }

      INIopen = (err == 0);
      return err;
    } //OpenINIOutput end



    /// <summary>
    /// Call this only after a successful INIOpenForOutput; INIoutput is closed but keeps its
    /// reference.
    /// </summary>
    internal static void INICloseOutput()
    {
      INIoutput.Close();
      INIopen = false;
    }


    internal static int INIOpenForInput(string fn)
    {
      int err = 0;
      try { INIinput = new StreamReader(fn); }
      catch { err = -1; }

      INIopen = (err == 0);
      return err;
    } 


    internal static void INICloseInput()
    {
      INIinput.Close();
      INIopen = false;
    } /*INICloseInput */


    /// <summary>
    /// Returns the next line, or null with atEOF set at end of file; when nothing is open it
    /// returns an empty string and sets atEOF, so read loops stop.
    /// </summary>
    internal static string INIline(ref bool atEOF)
    {
      string result = "";
      if (INIopen)
      {
        result = INIinput.ReadLine();
        atEOF = (result == null);
      }
      else
        atEOF = true;

      return result;
    }
    #endregion

    internal static void SaveSections(string fn)
    {
      // An open INI stream means a load or save is under way, so nothing is written.
      if (INIopen)
        return;

      // determine if it exists
      FileInfo fi = new FileInfo(fn);
      bool exists = fi.Exists;

      // Only a missing file brings up the save dialog; an existing file is overwritten in place.
      if (exists == false)
      {
        // dialog to save the ini file to disk
        SaveFileDialog sfdlg = new SaveFileDialog();

        sfdlg.DefaultExt = ".ini";
        sfdlg.Filter = "Initialization 'INI' filetype (*.ini)|*.ini";
        sfdlg.FilterIndex = 0;

        sfdlg.InitialDirectory = System.Environment.CurrentDirectory;

        DialogResult vret = sfdlg.ShowDialog();
        if (vret
          == DialogResult.OK)
        { fn = sfdlg.FileName; }
        // a cancelled dialog saves to the initial directory
        else
          fn =
            sfdlg.InitialDirectory + "\\" + AppINIpath;
      }

      // all sections are self contained
      INIsections Section = INIsections.DisplaySection;
      // If the file fails to open, ferr stays at -1, so the section loop never runs and no close
      // is attempted.
      int ferr = INIOpenForOutput(fn);
      INIopen =
        (ferr == 0);
      if (INIopen)
        INIname = fn;

      int k = 1;  // exclude an empty section
      int j = 0;
      int i = 0;
      string s;

      // Writes sections 1 to 6 in SectionNames order, each as a header, its lines and a blank
      // line; LoadSections relies on that blank line to end each section.
      for (; ((ferr == 0) && (k < SectionNames.Length)); k++)
      {
        /* loop that writes out sections - indices are hardcoded*/

        Section = (INIsections)k;
        s = SectionNames[k]; //e.g. "[Display]"
        INIoutput.WriteLine(s); //section header

        if (Section ==
          INIsections.DisplaySection)
        {
          // Three lines of the form Name=True or Name=False, which the Display parser reads back
          // as two-part entries.
          s = "Status=" + StatusFormVisible +
            "\r\nSettings=" + SettingsFormVisible +
            "\r\nID=" + IDFormVisible;
          INIoutput.WriteLine(s);
          Point p = ((IDFormClass)IDformRef).Location;
          // The location lines end with an extra line break, so WriteLine leaves a blank line
          // after them, and LoadSections ends the Display section there.
          s = "IDForm.Location=(" + p.X + ","
            + p.Y + ")\r\n";
          p = ((SettingsFormClass)SettingsFormRef).Location;
          s += "SettingsForm.Location=(" + p.X + ","
            + p.Y + ")\r\n";
          //end with two LFs

          INIoutput.WriteLine(s);
        }

        else if (Section == INIsections.IntervalsSection)
        {
          /* only the intervals added beyond the defaults are written */
          i = IntervalsString.Length;
          // Custom intervals are inserted from index 1 upward, so they sit at the front: with 19
          // entries against the 17 defaults, j is 2 and entries 1 and 2 are written.
          j = i - DefaultIntervalsStringArrayLength;
          for (i = 1; ((ferr == 0) && (i <= j)); i++)
          { INIoutput.WriteLine(IntervalsString[i]); }
        }

        /* The Timer section holds the default interval of the control timer box
           and the interval chosen for each drive. */
        else if (Section == INIsections.TimerSection)
        {
          // Index 0 is the --new-- placeholder, so no Default line is written for it.
          j =
            ((SettingsFormClass)SettingsFormRef).DPControlTimerBox.SelectedIndex;
          if (j > 0)
          {
            s = "Default: " + IntervalsString[j];
            INIoutput.WriteLine(s);
          }
          j = 1;
          for (; j <= MaxDrives; j++)
          {
            // Each line reads like 'C 2.0 sec': the drive letter, a space, then the interval text,
            // which LoadSections parses back.
            i = IntervalChoice[j];
            if (i > 0)
            {
              s = (DriveLetters[j])[0]
                + " " + IntervalsString[i];
              INIoutput.WriteLine(s);
            }
          }
        }

        /* Ticking: letters of the drives that are ticking */
        else if (Section == INIsections.TickingSection)
        {
          j = 1;
          s = "";
          // Builds one line of letters separated by spaces, such as 'C D '; if no drive qualifies,
          // no line is written and the section stays empty.
          for (; j <= MaxDrives; j++)
          { if (Ticking[j]) s += (DriveLetters[j])[0] + " "; }
          if (s.Length > 0) INIoutput.WriteLine(s);
        }
        /* Enabled: letters of the drives that are enabled */
        else if (Section ==
          INIsections.EnabledSection)
        {
          j = 1; s = "";
          for (; j <= MaxDrives; j++)
          { if (DriveEnabled[j]) s += (DriveLetters[j])[0] + " "; }
          if (s.Length > 0) INIoutput.WriteLine(s);
        }
        else if (Section == INIsections.DrivesSection)
        {
          // Rows before firstKnownRow are not saved, and rows that give an empty string are
          // skipped.
          j = IDFormClass.firstKnownRow;
          i = ((IDFormClass)IDformRef).IDGridView.RowCount;
          for (; j < i; j++)
          {
            s = ((IDFormClass)IDformRef).GetIDrowString(j);
            if (s.Length > 0) INIoutput.WriteLine(s);
          }
        }

        INIoutput.WriteLine();  //another LF

      }//for loop that writes out sections
      if (ferr == 0)
        INICloseOutput();
    }


    internal static int INIsectionIndex(string s)
    {
      //  INIsectionIndex checks whether the line is a section header
      //  and returns its index (case-insensitive), zero if it is none

      int result = (int)INIsections.NoSection;
      int e = SectionNames.Length;
      bool found = false;
      // Only lines starting with '[' are considered; callers must pass a non-empty string, because
      // s[0] throws on an empty one.
      if (s[0] != '[')
        return result;
      string lstr = s.ToUpper();
      // Scans SectionNames from index 0; an exact case-insensitive match of the whole line,
      // brackets included, returns its index, so '[drives]' gives 6 while '[Drives] ' with a
      // trailing space gives 0.
      while ((result < e) && (!found))
      {
        found = (lstr == SectionNames[result].ToUpper());
        if (found == false) result++;
      }
      return found ? result : (int)INIsections.NoSection;
    } //function INIsectionIndex:Integer

    /// <summary>
    /// LoadSections reads the sections of the INI file
    /// from top to bottom till the eof is true
    /// </summary>
    /// <param name="fn">INI file name</param>
    internal static void LoadSections(string fn)
    {
      int err = 0;
      INIsections Section = INIsections.DisplaySection;

      // If the file cannot be opened, err stays at -1, so the loop, the close and the drive
      // refresh are all skipped.
      err = INIOpenForInput(fn);
      INIopen = (err == 0);
      bool atEOF = false;
      int CurSection = 0;

      string s = "";

      while ((err == 0) && (!atEOF))
      {
        s = INIline(ref atEOF);
        if ((s != null) && (s.Length > 0))
        {
          // A header switches CurSection; the matching branch below then consumes every following
          // line up to a blank line or end of file.
          int afterSectionLabel = INIsectionIndex(s);
          if (afterSectionLabel != 0)
          {
            CurSection = afterSectionLabel;
            Section = (INIsections)CurSection;
          }

          // After a section ends, CurSection is one past its header index, so it no longer equals
          // the 0 returned for a stray non-header line; every inner loop then reads nothing, and
          // such lines are skipped.
          if (CurSection > 0)
          {
            if (Section == INIsections.DisplaySection)
            {
              while ((!atEOF) && (CurSection == afterSectionLabel))
              {

                s = INIline(ref atEOF);
                if (s == null) 
                  CurSection += 1; //goto next
                else if (s.Length > 0)
                {
                  // 'IDForm.Location=(10,20)' splits into IDForm.Location, 10 and 20 and takes the
                  // location branch; 'Status=True' splits into two parts and takes the visibility
                  // branch.
                  string[] tmp =
                    s.Split( new char[]{ '=', '(', ',', ')' },
                    StringSplitOptions.RemoveEmptyEntries);
                  if (tmp.Length > 2)
                  {  //must be XY
                    int val = 0;

                    if (tmp[0] == "SettingsForm.Location")
                    {
                      if (int.TryParse(tmp[1], out val))
                        ((SettingsFormClass)SettingsFormRef).Left = val;
                      if (int.TryParse(tmp[2], out val))
                      {
                        ((SettingsFormClass)SettingsFormRef).Top = val;
                      }
                    }
                    else if (tmp[0] == "IDForm.Location")
                    {
                      if (int.TryParse(tmp[1], out val))
                        ((IDFormClass)IDformRef).Left = val;
                      if (int.TryParse(tmp[2], out val))
                      {

                        ((IDFormClass)IDformRef).Top = val;
                      }

                    }
                  }
                  else
                  {

                    for (Visibility Disp = Visibility.SPLASH;
                      (int)Disp <= (int)Visibility.ID;
                      Disp++)
                    {
                      if (tmp[0].ToUpper() == Disp.ToString())
                      {
                        bool showing = false;
                        bool.TryParse(tmp[1], out showing);

                        // These lines only set FormOnOffPrefs bits; SetFormsVisibility is what
                        // applies them to the forms.
                        if (Disp == Visibility.STATUS)
                          SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefStatusFormOn, showing);
                        else if (Disp == Visibility.SETTINGS)
                          SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefSettingsFormOn, showing);
                        else if (Disp == Visibility.ID)
                          SetBit(ref DSdata.FormOnOffPrefs, DSdata.prefIDformOn, showing);
                      }
                    }
                  }

                }
                else
                  CurSection += 1; //goto next
              }
            } // = DisplaySection

            else if (Section == INIsections.IntervalsSection)
            {
              // Each custom interval is inserted at the next position counting from 1, so the
              // intervals keep their file order ahead of the built-in ones.
              int intervalsfound = 0;
              while ((!atEOF) && (CurSection == afterSectionLabel))
              {
                s = INIline(ref atEOF);
                if (s == null)
                  CurSection += 1; //goto next
                else if (s.Length > 0)
                {
                  intervalsfound += 1;
                  AddInterval(intervalsfound, s);
                }
                else
                { CurSection += 1; }
              }
              // The timer boxes are refreshed once, after all intervals have been added.
              if (intervalsfound > 0)
                ((SettingsFormClass)SettingsFormRef).UpdateTimerBoxesAfterEdit();
            }
            else if (Section == INIsections.TimerSection)
            {
              /* The Timer section sets the interval of each drive
               * and optionally the DPControlTimerBox setting. */
              int id = 0;
              while ((!atEOF) && (CurSection == afterSectionLabel))
              {
                s = INIline(ref atEOF);
                if (s == null)
                  CurSection += 1; //goto next
                else if (s.Length > 0)
                {
                  // "Default: " must start the line; a shorter line, such as a drive's "C 5 sec",
                  // is a drive interval setting.
                  if (s.StartsWith("Default: "))
                  {
                    // Removes the nine characters of 'Default: ', leaving the interval text;
                    // AddIntervalIfValid returns that interval's index, adding it at 1 when it is
                    // new, or 0 for text worth zero ticks.
                    s = s.Remove(0, 9);

                    id =
                      AddIntervalIfValid(s);
                    ((SettingsFormClass)SettingsFormRef).DPControlTimerBox.SelectedIndex = id;
                  }
                  else if (s.IndexOf(" ") == 1)
                  {
                    //there is a drive interval setting

                    int drvno = (GMC.BYTE(s[0]) - 'A' + 1);

                    if (drvno > 0 && drvno <= MaxDrives)
                    {

                      s = s.Remove(0, 2);

                      id = AddIntervalIfValid(s);

                      // A recognized interval sets both the stored choice and the drive's timer
                      // box; otherwise only the box is set, to index 3, and IntervalChoice keeps
                      // its earlier value.
                      if (id > 0)
                      {
                        IntervalChoice[drvno] = id;
                        ((SettingsFormClass)SettingsFormRef).DPBasePanel.DPiTimerBox[drvno].SelectedIndex = id;
                      }
                      else
                        ((SettingsFormClass)SettingsFormRef).DPBasePanel.DPiTimerBox[drvno].SelectedIndex = 3;
                    }
                  }
                }
                else
                {
                  CurSection += 1; //goto next
                }
              }

            }
            else if (Section == INIsections.TickingSection)
            {
              /* Ticking Section: drive letters, or ranges like "C..M" */
              while ((!atEOF) && (CurSection == afterSectionLabel))
              {
                s = INIline(ref atEOF);
                if (s == null) CurSection += 1; //goto next
                else if (s.Length > 0)
                {
                  char[] delim = new char[] { ' ', ',', ':' };
                  string[] section = s.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                  int secLen = section.Length;
                  int i1 = 0, i2 = 0, k1 = 0, k2 = 0;
                  for (i2 = 0; i2 < secLen; i2++)
                  {
                    // 'C..M' gives k1 = 67 - 64 = 3 and, because '..' sits at index 1, k2 = 'M' -
                    // 64 = 13, so drives 3 to 13 are marked; a single letter gives k1 equal to k2.
                    k1 = GMC.BYTE(section[i2][0]);
                    if (k1 > 64) k1 -= 64;
                    k2 = k1;  //single drive

                    i1 = section[i2].Length;
                    /*only needed for things like "C..M" */
                    if (i1 >= 4 && section[i2].IndexOf("..") == 1)
                    {
                      k2 = GMC.BYTE(section[i2][3]);
                      if (k2 > 64) k2 -= 64;
                    }

                    // Both ends of a range are checked against NoOK.
                    if (NoOK(k1) && NoOK(k2))
                    {
                      // A reversed range such as 'M..C' marks nothing, because k1 starts above k2.
                      for (; k1 <= k2; k1++)
                        Ticking[k1] = true;
                    }
                  }
                }          //loop to next
                else
                { CurSection += 1; }

              }
            }
            else if (Section == INIsections.EnabledSection)
            {
              /* Enabled Section: drive letters, or ranges like "C..M" */
              while ((!atEOF) && (CurSection == afterSectionLabel))
              {
                s = INIline(ref atEOF);
                if (s == null) CurSection += 1; //goto next
                else if (s.Length > 0)
                {
                  // Parsed the same way as the Ticking section, except that each drive in range is
                  // also enabled and its settings panel switched on.
                  char[] delim = new char[] { ' ', ',', ':' };
                  string[] section = s.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                  int secLen = section.Length;
                  int i1 = 0, i2 = 0, k1 = 0, k2 = 0;
                  for (i1 = 0; i1 < secLen; i1++)
                  {
                    k1 = GMC.BYTE(section[i1][0]);
                    if (k1 > 64)
                      k1 -= 64;
                    k2 = k1;

                    i2 = section[i1].Length;

                    if (i2 >= 4 && section[i1].IndexOf("..") == 1)
                    {
                      k2 = GMC.BYTE(section[i1][3]);
                      if (k2 > 64)
                        k2 -= 64;
                    }

                    if (NoOK(k1) && NoOK(k2))
                    {
                      for (; k1 <= k2; k1++)
                      {
                        DriveEnabled[k1] = true;
                        ((SettingsFormClass)SettingsFormRef).SetPanelState(k1, true);
                      }
                    }
                  }

                }//loop to next
                else
                { CurSection += 1; }

              }
            }
            else if (Section == INIsections.DrivesSection)
            {
              // Each non-blank line fills the next grid row from firstKnownRow onward and makes it
              // visible; those rows must already exist in IDGridView.
              int row = IDFormClass.firstKnownRow;
              while ((!atEOF) && (CurSection == afterSectionLabel))
              {
                s = INIline(ref atEOF);
                if (s == null)
                  CurSection += 1; //goto next
                else if (s.Length > 0)
                {
                  ((IDFormClass)IDformRef).SetIDrowFromString(s, row);
                  ((IDFormClass)IDformRef).IDGridView.Rows[row].Visible = true;
                  row += 1;
                }
                else { CurSection += 1; }
              }
            }
          }
        }

        // This counter moves on every outer pass, but the next header overwrites it, so only
        // headers decide which branch runs.
        Section += 1;
      }  //END OF WHILE (error = 0)
      // Once the file is closed, every enabled drive is refreshed once through the status form.
      if (INIopen)
      {
        INICloseInput();

        //refresh the enabled drives
        for (int i = 1; i <= MaxDrives; i++ )
        {
          if (DriveEnabled[i])
          {
            ((StatusFormClass)StatusFormRef).RefreshDriveInfo(i, false, DSdata.CallerLocation.FromDLconMnuClick);
          }
        }
      }
    }

    #region == Implementation that converted as-is ==
    internal static void InitializeDSdata()
    {
      for (int k = 0 ; k < Descriptions.Length ; k++)
        { Descriptions[k] = new GMC.ST80(); }
    }

    public static int MaxIntervals()
    {
      // The count includes slot 0, so the last valid index is one less than this value.
      return IntervalsString.Length;
    }

    public static string GetIntervalString(int i)
    {
      string result = "";
      // Index 0, the --new-- placeholder, and out-of-range values give an empty string.
      if (i >= 1 & i < IntervalsString.Length)
        result += IntervalsString[i];
      return result;
    }

    internal static int IntervalStringIndex(ref string s)
    {
      // finds the index of the interval string with the same ticks

      int result = 1; 
      bool found = false;

      // Compares by tick count, not by text: with a 250 ms timer, '1 sec' gives 4 ticks, the scan
      // from 1 passes 0.25 and 0.5 sec (1 and 2 ticks) and matches index 3, and s becomes '1.0
      // sec'; text that StringToTicks cannot parse counts as 1 tick and matches the first entry
      // that also gives 1 tick.
      int x = StringToTicks(s);
      if( x <= 0 )
      {
        return 0;
      }

      while (result < IntervalsString.Length && found == false)
      {
        found = (StringToTicks(IntervalsString[result]) == x);
        if (found)
        {
          s = IntervalsString[result];
        }
        else
          result += 1;
      }

      if (found == false)
      {
        result = 0;
      }

      return result;
    }


    internal static void AddInterval(int posn, string s)
    {
       int x0 = IntervalsString.Length;
       /* expand by one and move the entries from posn up */
       System.Array.Resize(ref IntervalsString ,x0+1);

       // With 17 entries and posn 1, the array grows to 18 and entries 1 to 16 move to 2 to 17
       // before s takes slot 1; posn must lie between 0 and the old length, or ConstrainedCopy
       // throws.
       System.Array.ConstrainedCopy(IntervalsString, posn, IntervalsString, posn + 1, x0 - posn);
       // After s takes its slot, the control timer box is reloaded from the whole array,
       // placeholder included, so its item indexes stay equal to the IntervalsString indexes.
       IntervalsString[posn] = s;
       ((SettingsFormClass)SettingsFormRef).DPControlTimerBox.Items.Clear();
      ((SettingsFormClass)SettingsFormRef).DPControlTimerBox.Items.AddRange(DSdata.IntervalsString);
    }

    /// <summary>
    /// AddIntervalIfValid returns the index of the interval, adding it if it is new
    /// </summary>
    /// <param name="s"></param>
    internal static int AddIntervalIfValid(string s)
    {
      // Text worth zero ticks, such as '0 sec', returns 0 and leaves the list alone; otherwise an
      // existing match wins, and only new text is inserted at 1, which shifts every later index up
      // by one.
      int x1 = StringToTicks(s);     
      int result = 0;
      if (x1 > 0)
        {
          result = IntervalStringIndex(ref s);

          if (result <= 0)
          {
            AddInterval(1, s);
            ((SettingsFormClass)SettingsFormRef).UpdateTimerBoxesAfterEdit();
            result = 1;
          }

        }
 
      return result;
    }


      internal static int QueueNumber(int drvno)
      {
        int result = 0;

        // Returns the queue slot that holds drvno, or 0 if it is not found; the scan covers slots
        // 1 to MaxDrives - 1.
        for (int k = 1; (result == 0) && (k < MaxDrives); k++ )
        {
          if (RefreshQueue[k] == drvno)
            { 
              result = k;
            }
        }

        return result;
      }

      internal static void RemoveFromQueue(int k)
      {
          int tmpcnt = RefreshQueue.Length;
          int val = RefreshQueue[k];

            if (k < (tmpcnt))
            {

              try
              {
                // Shifts the later slots down by one: a queue of 3, 5, 0 with k = 1 becomes 5, 0,
                // and the final slot keeps its value.
                System.Array.Copy(RefreshQueue, k + 1, RefreshQueue, k, tmpcnt - k - 1);
              }
              catch
              {
                RefreshQueue[k] = 0;
              }
            }
 


          // val was read before the shift, so these flags belong to the removed drive, not to the
          // one that moved into slot k.
          Queued[val] = false;
          Submitted[val] = false;
          // the pass visits slot k again, where the next drive now sits
          crntSubmission = val;
          return;
      }

      internal static void RunSubmitThread()
      {
        int k = 0;
        while (SubmitFinished == false)
        {
          // Idle phase: polls slot 1 continuously until a drive appears there or SubmitFinished is
          // set.
          while (SubmitStarted == false && SubmitFinished == false)
          {
            if (RefreshQueue[1] != 0)
            {
              SubmitStarted = true;
              SubmitCancel = false;
            }
          }

          while (SubmitStarted && (SubmitFinished == false))
          {
             k = 1;
            int tmpcnt = RefreshQueue.Length;
            SubmitCancel = false;
            // Each pass walks the slots from 1; a drive is handled over two passes, first to build
            // its DriveInfo and then to read it.
            while (k < tmpcnt && SubmitCancel == false)
            {

              int drvno = RefreshQueue[k];
              // An empty slot ends the queue: the pass stops and SubmitStarted falls back to
              // false, which returns the loop to the idle phase.
              if (drvno == 0)
              {
                k = tmpcnt;
                SubmitCancel = true;
              }
              else if (Submitted[drvno])
              {
                // A ready drive has its size, free space and label read; if any read throws, the
                // entry stays queued and is retried on the next pass.
                if (DriveInfos[drvno].IsReady)
                {
                  bool readOK = true;
                  try
                  {
                    DiskSpaces[drvno] = DriveInfos[drvno].TotalFreeSpace;
                    DiskSizes[drvno] = DriveInfos[drvno].TotalSize;
                    DiskLabels[drvno] = DriveInfos[drvno].VolumeLabel;
                  }
                  catch
                  {
                    //Skip over unknown errors so not to disrupt the loops
                    readOK = false;
                  }

                  if (readOK)
                  {
                    UpdateList[drvno] = true;
                    RemoveFromQueue(k);
                    SubmitWorker.ReportProgress(drvno, DrvStatusType.DrvUpdated);

                  }
                }
                else
                {
                  //UNABLE TO READ DISKSPACE
                  RemoveFromQueue(k);
                  Submitted[drvno] = false;
                  // A drive that is not ready leaves the queue and is suspended; DrvTimer_Tick
                  // queues it again once IsReady turns true.
                  SuspendedList[drvno] = drvno;
                  DrvStatuses[drvno] = DrvStatusType.DrvSuspended;
                  SubmitWorker.ReportProgress(drvno, DrvStatusType.DrvSuspended);
                }
              }
              else
              {
                //NOT SUBMITTED YET!
                bool noIOproblem = true;
                SubmitCancel = false;
                try
                {
                  // Building the DriveInfo is the first visit: the drive stays in its slot with
                  // Submitted set, and the next pass reads it.
                  DriveInfos[drvno] = new DriveInfo(DriveLetters[drvno]);
                }
                catch
                {
                  noIOproblem = false;
                }

                if (noIOproblem)
                {
                  Submitted[drvno] = true;
                  SubmitWorker.ReportProgress(drvno, DrvStatusType.DrvQueued);
                }
                else
                {
                  RemoveFromQueue(k);
                  // A drive whose DriveInfo cannot be built goes on ErrorList, after which
                  // DrvTimer_Tick no longer ticks it.
                  ErrorList[drvno] = drvno;
                  DrvStatuses[drvno] = DrvStatusType.DrvOnErrorList;
                  SubmitWorker.ReportProgress(drvno, DrvStatusType.DrvOnErrorList);
                }
              }
              // Advance rule: a cancel ends the pass; after a removal crntSubmission is nonzero,
              // so it is cleared and k stays put to visit the drive that shifted into slot k;
              // otherwise k moves on.
              if (SubmitCancel)
                SubmitStarted = false;
              else if (crntSubmission != 0)
                crntSubmission = 0;

              else
                k++;
            }
          }
        }
      }

      public static void SetTimer(int milli)
      {
        // Changing the interval rescales SecsToTicks, so tick counts computed before the change
        // stand for different durations afterwards.
        DrvTimer.Interval = milli;
      }

      /// <summary>
      /// PlaceOnQueue adds the drive to the refresh queue
      /// </summary>
      internal static void PlaceOnQueue(int i)
      {
        // Queues only drives 1 to MaxDrives that are not already queued, taking the first empty
        // slot from 1 and raising UPDEvent with DrvQueued.
        if (NoOK(i)) //range(1-MaxDrives)
        {
          if (Queued[i])
            return;

          int slot = 1;
          UPDEventArgs thEvent;
          bool foundSlot = RefreshQueue[slot] == 0;
          while((slot < RefreshQueue.Length && !foundSlot))
          {
            slot++;
            if (RefreshQueue[slot] == 0)
              foundSlot = true;
          }


          if (foundSlot)
          {
            Queued[i] = true;
            RefreshQueue[slot] = i;  // add me
            // Submitted is cleared, so RunSubmitThread starts this drive with a new DriveInfo.
            Submitted[i] = false;

            DrvStatuses[i] = DrvStatusType.DrvQueued;

            thEvent = new UPDEventArgs(i, DrvStatusType.DrvQueued);
            UPDEvent.Invoke(null, thEvent);
          }
        }
      }


      /// <summary>
      /// DrvTimer_Tick queues the suspended drives that became ready
      /// and the ticking drives whose interval has passed
      /// </summary>
      internal static void DrvTimer_Tick(object sender, EventArgs e)
      {
        for (int i = 1; i <= MaxDrives; i++)
        {
          // Suspended drives are polled for readiness; DriveInfos[i] may still be null, and
          // IsReady is wrapped so that any exception counts as not ready.
          if (SuspendedList[i] != 0)
          {
            bool ready = !(DriveInfos[i] == null);

            try
            {
              if (ready)
                ready = DriveInfos[i].IsReady;
            }
            catch
            {
              ready = false;
            }

            if (ready)
            {
              SuspendedList[i] = 0; 
              PlaceOnQueue(i);
            }
          }
          else if (Ticking[i] && !Queued[i] && ErrorList[i] == 0)
          {
            // Drives that are already queued or on the error list do not count ticks. The count is
            // tested with GMC.MOD against RefreshTicks; a due drive is queued only while
            // TimerEnabled is set, and otherwise its count restarts at 0, while a count that
            // reaches RefreshTicks without being due wraps to 1.
            TickCount[i]++;

            if (GMC.MOD(TickCount[i], RefreshTicks[i]) == RefreshTicks[i])
            {
              if (TimerEnabled)
                PlaceOnQueue(i);
              else
                TickCount[i] = 0;
            }
            else if (TickCount[i] >= RefreshTicks[i])
              TickCount[i] = 1;

          } /*end tick code blk*/
        }

      }

      #region == Client User Panel: Drive Timer Controls ==

      public static void TimerOn()
      {
        DrvTimer.Enabled = true;
        DrvTimer.Start();
        // Each call attaches another Tick handler and TimerOff removes one, so the two calls must
        // alternate; two TimerOn calls in a row would run DrvTimer_Tick twice per tick.
        DrvTimer.Tick += new EventHandler( DrvTimer_Tick);
        ((StatusFormClass)StatusFormRef).SFbtnToggleTimer.BackgroundImage
          = DSpace1.CLK24GR;
      }

      public static void TimerOff()
      {
        // A new delegate for the same static method compares equal to the attached one, so this
        // removes the handler that TimerOn added.
        DrvTimer.Tick -= new EventHandler(DrvTimer_Tick);
        DrvTimer.Stop();
        DrvTimer.Enabled = false;
        ((StatusFormClass)StatusFormRef).SFbtnToggleTimer.BackgroundImage
          = DSpace1.CLK24GY;
      }

      #endregion
      #region = Integer Interval or Rate Conversion Function's =

      /// <summary>
      /// SecsToTicks returns a whole number of timer ticks for the float secs provided.
      /// </summary>
      /// <param name="secs"></param>
      /// <returns>INT</returns>
      public static int SecsToTicks(float secs)
      {
        int result = 0;

        // Ticks per second come from the timer period: a 250 ms Interval gives 4, so 1.5 s rounds
        // to 6 ticks and 0.3 s to 1.
        float freq = 1000.0F / (1.0F * DrvTimer.Interval);

        result = (int)Math.Round(secs * freq);

        return result;

      }

      /// <summary>
      /// StringToTicks finds ticks for a string "eg 5 min 1 sec"
      /// </summary>
      /// <param name="s"></param>
      /// <returns>INT</returns>

      public static int StringToTicks(string s)
      {
        int result = 1;

        string[] cmpr = { "hr", "min", "sec" };
        int ki = 0, x1 = 0, i = 0;
        float ft1 = 0, ft2 = 0, f1 = 1;
        bool itry = false, xi = false;

        // The text is split on single spaces: even positions are numbers and odd positions are
        // units, so '5 min 1 sec' adds 5 × 60 and 1 × 1 for 301 seconds. Units are found with
        // IndexOf, so 'mins' also matches. ki is never reset, so units must come in hr, min, sec
        // order, and two spaces in a row shift the even and odd positions.
        string[] section = s.Split(' ');
        int secLen = section.Length;
        for (i = 0; i < secLen; i++)
        {
          if (!GMC.Odd(i)) //IS NUMBER			
            itry = float.TryParse(section[i], out ft1);
          else // is a unit
          {
            xi = false;
            for (; ki <= 2 && !xi; ki++)
            {
              x1 = section[i].IndexOf(cmpr[ki]);
              if (x1 >= 0)
              {
                if (ki == 0)
                  f1 = 3600;  /*hr*/
                else if (ki == 1)
                  f1 = 60;  /*min*/
                else
                  f1 = 1.0f;    /*sec*/

                xi = true;	// flow control variable                                    
                ft2 += f1 * ft1;
              }
            }
          }
        }

        // A bare number has no unit, so ft2 stays 0 and the number counts as seconds, '5' giving 5
        // s; itry reflects only the last number parsed, and text with no number, such as --new--,
        // returns 1 tick.
        if (itry)
        {
          if (ft2 == 0 && ft1 != 0)
            ft2 = ft1;
          result = SecsToTicks(ft2);
        }
        else
          return result = 1;
        /*default result = 1*/
        return result;
      }

      public static int IntervalStringToTicks(int i)
      {
        int result = 1;
        // Any valid index, 0 included, is converted; an out-of-range index gives 1 tick.
        if ((i >= 0) && (i < IntervalsString.Length))
        {
          result = StringToTicks(IntervalsString[i]);
        }
        return result;
      }

      public static int IntervalToTicks(int i)
      {
        int result = 1;

        // Narrows the accepted index to 1..MaxDrives before passing it on; any other value gives 1
        // tick.
        if (NoOK(i))
        {
          result = IntervalStringToTicks(i);
        }
        return result;
      }

      #endregion
      #region == BMX helpers ==

      public static Bitmap IndicatorImage(int k, DrvStatusType dstat)
      {
        // selects the image for the drive status

        if (!(NoOK(k)))
        {
          return null;
        }

        // Status 0 to 6 is the block index, and a ticking drive adds 7, so a ticking drive at
        // DrvQueued (4) uses block 11; the result falls back to BtnImages only outside 0 to 13.
        int index = (int)dstat;

        Bitmap returnimg = BtnImages.BM1Darr[k];

        if (Ticking[k])
          index += 7;
        if (index >= 0 && index <= maxDrvImgBlockIndex)
          returnimg = BtnAlphas[index].BM1Darr[k];

        return returnimg;
      }
      #endregion
      #region == Helpers ==

      /// <summary>
      /// NoOK does the range check using MaxDrives;
      /// </summary>
      internal static bool NoOK(int i)
      {
        return (i > 0) && (i <= MaxDrives);
      }
      #endregion

      #endregion

    #region == Debug/devel section ==
    #region == Bit test subroutines ==
    internal static void SetBit(ref int v, int mask, bool TF)
    {
      if (TF)
        v |= mask;
      else
        v &= ~mask;
    }

    // True if all the chosen mask's bits are on
    internal static bool BitsOn(int v, int mask)
    {
      bool result = false;
      int test = 0;
      // With v = 0x5, mask 0x4 gives true, while mask 0x6 gives 0x4, which differs from the mask,
      // so false.
      test = v & mask;
      result = (test == mask);
      return result;
    }
    #endregion

    internal static void SetFormsVisibility()
    {
      // Applies the ID and Settings bits from FormOnOffPrefs; the status form's bit is not used
      // here.
      bool n = BitsOn(FormOnOffPrefs, prefIDformOn);
      ((IDFormClass)IDformRef).Visible = n;
      IDFormVisible = n;

      n = BitsOn(FormOnOffPrefs, prefSettingsFormOn);
      ((SettingsFormClass)SettingsFormRef).Visible = n;
      SettingsFormVisible = n;

    }
    /// <summary>
    /// Hides all three forms and clears their visibility mirrors, which SaveSections would then
    /// write as False.
    /// </summary>
    internal static void AllFormsOff()
    {
        ((IDFormClass)IDformRef).Visible = false;
        IDFormVisible = false;
      ((StatusFormClass)StatusFormRef).Visible = false;
        StatusFormVisible = false;
        ((SettingsFormClass)SettingsFormRef).Visible = false;
        SettingsFormVisible = false;
    }
    internal static void SetStatusFormDefaultLocation(Point pXY, int bottomMargin)
    {
      // initial settings: put the status form in the corner

      int tmp;

      // Example: a working area ending at 1920 by 1040, with the 40-pixel margin, caps the point
      // at (1920, 1000); a 300 by 200 form then goes to (1620, 800), and SFpt takes that top-left
      // corner. pXY is a copy, so the caller's point is unchanged.
      Rectangle screenRect = Screen.PrimaryScreen.WorkingArea;
      int maxX = screenRect.Right;
      // The bottom limit keeps taskbarMargin pixels clear of the working area's bottom edge.
      int maxY = Screen.PrimaryScreen.WorkingArea.Bottom - taskbarMargin;

      if (pXY.X > maxX)
        pXY.X = maxX;
      if (pXY.Y > maxY)
        pXY.Y = maxY;

      tmp = pXY.X -
      ((StatusFormClass)StatusFormRef).Width;

      int tmp2 = pXY.Y - ((StatusFormClass)StatusFormRef).Height;

      pXY.X = tmp;
      pXY.Y = tmp2;

      ((StatusFormClass)StatusFormRef).SetDesktopLocation(tmp, tmp2);

      SFpt = pXY;

    }


    internal static bool atSFpt(Form fm)
    {
      // Another form counts as at SFpt when its right edge lines up with SFpt.X, the status form's
      // left edge.
      return (fm.Right == SFpt.X);
    }

    /// <summary>returns
    /// TRUE if the form's right edge is past SFpt
    /// </summary>
    internal static bool PastSFpt(Form fm)
    {
      return (fm.Right > SFpt.X);
    }

    /// <summary>
    /// FormPos tells whether the form's right edge is at the screen edge or at SFpt
    /// </summary>
    internal static FormRtPos FormPos(Form fm)
    {
      int fmRight = fm.Right;
      FormRtPos rpos = FormRtPos.notAtSFptOrEdge;
      // The screen edge is tested first, so when SFpt.X equals the working area's right edge the
      // result is isAtEdge.
      if (fmRight == Screen.PrimaryScreen.WorkingArea.Right)
        rpos = FormRtPos.isAtEdge;
      else
        if (fmRight == SFpt.X)
          rpos = FormRtPos.isAtSFpt;

      return rpos;

    }

    /// <summary>
    /// EdgeForm moves a form to an edge of the screen by the button pressed
    /// </summary>
    /// <param name="fm"></param>
    internal static void EdgeForm(int btn, Form fm, ref FormRtPos frp)
    {
      int winTop = 0;
      // Buttons 1 to 3 move the form to the left edge, 4 and 5 to the top or bottom in the same
      // column, and 6 to 8 to the right reference; 0 and 9 do nothing.
      if (btn == 0 || btn == 9) { return; }

      // temporary variables
      int origTop = fm.Top;
      int origLeft = fm.Left;
      int origRight = fm.Right;
      int origBottom = fm.Bottom;

      int scrnLeft = Screen.PrimaryScreen.WorkingArea.Left;
      int scrnTop = Screen.PrimaryScreen.WorkingArea.Top;
      int scrnRight = Screen.PrimaryScreen.WorkingArea.Right;
      int scrnBottom = (Screen.PrimaryScreen.WorkingArea.Bottom) - taskbarMargin;

      bool rightType = false;

      // rtPt starts at SFpt on each call. For right-hand buttons its X flips with frp: a form at
      // SFpt goes to the screen's right edge, and one at the edge goes back to SFpt.X. When frp is
      // notAtSFptOrEdge, rtPt stays at SFpt, so buttons 6 to 8 still put the right edge at SFpt.X
      // and frp does not change.
      rtPt = SFpt;
      rightType = (btn >= 6 && btn <= 8);

      if (rightType)
      {
        if (frp == FormRtPos.isAtSFpt)
        {
          rtPt.X = scrnRight;

          frp = FormRtPos.isAtEdge;
        }
        else if (frp == FormRtPos.isAtEdge)
        {
          rtPt.X = SFpt.X;
          frp = FormRtPos.isAtSFpt;
        }
        else
          rightType = false;
      }
      else if (btn >= 1 && btn <= 3)
      {
        // A move to the left edge drops the right-side position, so the next right-hand press
        // aligns the form with SFpt.X.
        frp = FormRtPos.notAtSFptOrEdge;
      }

      if (btn == 1) // TOP-LEFT
      {
        origLeft = scrnLeft;
        origTop = scrnTop;
      }
      else if (btn == 2) // LEFT-CENTERED
        origLeft = scrnLeft;

      else if (btn == 3) // LEFT-BOTTOM
      {
          origLeft = scrnLeft;
          winTop = scrnBottom - fm.Height;
          origTop = winTop;
      }
      else if (btn == 4)  // TOP-CENTERED
        origTop = scrnTop;
      else if (btn == 5)  // BOTTOM-CENTERED
      {
        winTop = scrnBottom - fm.Height;
        origTop = winTop;
      }


      if (btn == 6)   // FAR-RIGHT TOP
      {
        origLeft = rtPt.X - fm.Width;
        origTop = scrnTop;
      }
      else if (btn == 7)  // TO SFpt HORIZONTAL
        origLeft = rtPt.X - fm.Width;
      else if (btn == 8) // BOTTOM-RIGHT
      {
          origLeft = rtPt.X - fm.Width;
          winTop = scrnBottom - fm.Height;
          origTop = winTop;
      }

      fm.Left = origLeft;
      fm.Top = origTop;

      origRight = fm.Right;
      origBottom = fm.Bottom;

      // Both tests use the position just set: a form whose right edge passes rtPt.X while its
      // bottom passes rtPt.Y is pulled left to end at rtPt.X, and its top is set so its bottom
      // meets the margin line, keeping it left of rtPt.X.
      if (origRight > rtPt.X && origBottom > rtPt.Y)
        fm.Left = rtPt.X - fm.Width;

      if (origBottom > rtPt.Y && origRight > rtPt.X)
        fm.Top = (scrnBottom - fm.Height);

      if (origLeft < 0) origLeft = 0;
      if (origTop < 0) origTop = 0;
    }

    internal static Point MaxPoint()
    {
      Point result;
      Rectangle scrnRect = Screen.PrimaryScreen.WorkingArea;
      // Bottom-right corner of the primary working area, without the taskbar margin that the
      // placement helpers subtract.
      result = new Point(scrnRect.Right, Screen.PrimaryScreen.WorkingArea.Bottom);

      return result;
    }

    #endregion
  }
}
