using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSpace1.Tests
{
  /// <summary>
  /// Runs each test on one UI thread, as the program runs, and starts the program afresh in a
  /// folder of its own: the drive folders and DSpace.ini of a test live there.
  /// </summary>
  internal static class App
  {
    private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    private static NotificationIcon current;
    internal static string Dir;

    static App()
    {
      Thread ui = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
      ui.IsBackground = true;
      ui.SetApartmentState(ApartmentState.STA);
      ui.Start();
    }

    internal static void Run(Action body)
    {
      Exception failure = null;
      using (ManualResetEventSlim done = new ManualResetEventSlim())
      {
        work.Add(() => { try { body(); } catch (Exception e) { failure = e; } done.Set(); });
        done.Wait();
      }
      if (failure != null)
        ExceptionDispatchInfo.Capture(failure).Throw();
    }

    /// <summary>
    /// A new folder with the named drive folders (a drive "C" is the folder C:) and, if given, a
    /// DSpace.ini; nothing is started.
    /// </summary>
    internal static void Folder(string drives, string ini = null)
    {
      if (Dir != null)
        Directory.Delete(Dir, true);
      Dir = Path.Combine(Path.GetTempPath(), "dspace-" + Guid.NewGuid().ToString("N"));
      foreach (char d in drives)
        Directory.CreateDirectory(Path.Combine(Dir, d + ":"));
      Directory.CreateDirectory(Dir);
      if (ini != null)
        File.WriteAllText(Path.Combine(Dir, "DSpace.ini"), ini);
      Environment.CurrentDirectory = Dir;
    }

    /// <summary>
    /// Ends the last start, clears the program's static state and starts NotificationIcon as Main
    /// does, with DSpace1.exe taken to be in the test's folder.
    /// </summary>
    internal static NotificationIcon Start(params string[] args)
    {
      if (current != null)
      {
        DSdata.SubmitFinished = true;
        DSdata.DrvTimer.Stop();
        Pump(() => !DSdata.SubmitWorker.IsBusy);
        current.StatusForm.Dispose();
        current.SettingsForm.Dispose();
        current.IDForm.Dispose();
      }
      typeof(DSdata).TypeInitializer.Invoke(null, null);
      typeof(DSdata).GetField("UPDEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      DSdata.AppLocalPath = Path.Combine(Dir, "DSpace1.exe");
      string[] cmd = new string[args.Length + 1];
      cmd[0] = "DSpace1.exe";
      args.CopyTo(cmd, 1);
      DSdata.CmdLine = cmd;
      current = new NotificationIcon();
      return current;
    }

    /// <summary>
    /// Raises a control's Click with the MouseEventArgs that Windows Forms hands it.
    /// </summary>
    internal static void Click(Control c, MouseButtons button = MouseButtons.Left, int x = 0, int y = 0)
    {
      Call(c, "OnClick", new MouseEventArgs(button, 1, x, y, 0));
    }

    internal static void MouseClick(Control c, MouseButtons button = MouseButtons.Left, int x = 0, int y = 0)
    {
      Call(c, "OnMouseClick", new MouseEventArgs(button, 1, x, y, 0));
    }

    /// <summary>
    /// The tray menu's item with that text, clicked.
    /// </summary>
    internal static void Tray(NotificationIcon app, string text)
    {
      ContextMenu menu = (ContextMenu)Field(app, "notificationMenu");
      foreach (MenuItem mi in menu.MenuItems)
        if (mi.Text == text)
          mi.PerformClick();
    }

    /// <summary>
    /// Answers the next Save As dialog as a user does: the path typed as the file name, then Save.
    /// </summary>
    internal static void SaveAs(string path)
    {
      System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
      answer.Interval = 100;
      answer.Tick += (s, e) =>
      {
        Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
        if (dialog.Text != "Save As")
          return;
        answer.Dispose();
        Control fileName = null;
        foreach (Control c in dialog.Controls)
          if (c.GetType() == typeof(ComboBox))
            fileName = c;  // the last box is the file name, the one before it the file type
        fileName.Text = path;
        foreach (Control c in dialog.Controls)
          if (c.Text == "Save")
            ((Button)c).PerformClick();
      };
      answer.Start();
    }

    internal static object Field(object target, string name)
    {
      return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    internal static object Call(object target, string method, params object[] args)
    {
      for (Type t = target.GetType(); t != null; t = t.BaseType)
        foreach (MethodInfo m in t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
          if (m.Name == method && m.GetParameters().Length == args.Length)
            return m.Invoke(target, args);
      throw new MissingMethodException(target.GetType().Name, method);
    }

    /// <summary>
    /// Runs the message loop until the condition holds, for at most ten seconds.
    /// </summary>
    internal static bool Pump(Func<bool> until, double seconds = 10)
    {
      DateTime end = DateTime.Now.AddSeconds(seconds);
      while (!until() && DateTime.Now < end)
      {
        Application.DoEvents();
        Thread.Sleep(5);
      }
      return until();
    }
  }
}
