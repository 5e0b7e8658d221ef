// Stand-in for the Windows drive letters A: to Z:, which this machine lacks (see README).
// Compiled only where $(OS) is not Windows_NT; inside namespace DSpace1 it is found before
// System.IO.DriveInfo. Drive "X:" is the folder named X: in the working directory, made by the
// user or linked to any folder or mount; its space and size are those of the file system that
// holds that folder, read through System.IO.DriveInfo. A letter with no folder is not ready.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DSpace1
{
  internal class DriveInfo
  {
    private readonly string folder;

    internal DriveInfo(string driveName)
    {
      folder = driveName[0] + ":";
      Name = folder + "\\";
    }

    internal string Name { get; private set; }

    internal bool IsReady
    {
      get { return Directory.Exists(folder); }
    }

    internal long TotalFreeSpace
    {
      get { return Volume().TotalFreeSpace; }
    }

    internal long AvailableFreeSpace
    {
      get { return Volume().AvailableFreeSpace; }
    }

    internal long TotalSize
    {
      get { return Volume().TotalSize; }
    }

    // the name of the folder that the link points to
    internal string VolumeLabel
    {
      get { return Path.GetFileName(RealPath()); }
    }

    // the mounted file system whose mount point is the longest prefix of the folder's real path
    private System.IO.DriveInfo Volume()
    {
      string path = RealPath() + "/";
      System.IO.DriveInfo best = null;
      string bestMount = "";
      foreach (System.IO.DriveInfo d in System.IO.DriveInfo.GetDrives())
      {
        string mount = d.Name.TrimEnd('/') + "/";
        if (path.StartsWith(mount, StringComparison.Ordinal) && mount.Length > bestMount.Length)
        {
          best = d;
          bestMount = mount;
        }
      }
      if (best == null)
        throw new IOException("The device is not ready.");
      return best;
    }

    private string RealPath()
    {
      IntPtr p = realpath(Path.GetFullPath(folder), IntPtr.Zero);
      if (p == IntPtr.Zero)
        throw new IOException("The device is not ready.");
      string path = Marshal.PtrToStringAnsi(p);
      free(p);
      return path;
    }

    [DllImport("libc")]
    private static extern IntPtr realpath(string path, IntPtr resolved);

    [DllImport("libc")]
    private static extern void free(IntPtr p);
  }
}
