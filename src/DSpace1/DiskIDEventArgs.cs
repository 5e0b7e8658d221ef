using System;
using System.Windows.Forms;

using System.Management;

namespace DSpace1
{
/// <summary>
/// Static fields and properties mean the values read are those of the latest construction or set,
/// shared by all instances.
/// </summary>
public class DiskIDEventArgs
 {	private static int driveNumber;
	private static GMcode.ST24 volumeLabel;
	private static GMcode.ST12 diskID;
	private static GMcode.ST80 description;

	public DiskIDEventArgs(int drvNo, GMcode.ST24 vLbl, GMcode.ST12 dskID, GMcode.ST80 desc)
	 {	driveNumber = drvNo;

		// Copies each incoming value into a fresh object through Set, so later changes to the
		// caller's objects are not seen here.
		volumeLabel = new GMcode.ST24();
		volumeLabel.Set(vLbl);
		diskID = new GMcode.ST12();
		diskID.Set(dskID);
		description = new GMcode.ST80();
		description.Set(desc);
	 }
	public DiskIDEventArgs(int drvNo, string vLbl, string dskID, string desc)
	 {	driveNumber = drvNo;

		volumeLabel = new GMcode.ST24(vLbl);
		diskID = new GMcode.ST12(dskID);
		description = new GMcode.ST80(desc);
	 }
// Properties

	public static int DriveNumber
	  {	get { return driveNumber; }
		set { driveNumber = value; }
	  }
	
	public static GMcode.ST24 VolumeLabel
	  {	get { return volumeLabel; }
		set { volumeLabel = value; }
	  }
	public static String VolumeLabelString
	  {	get { return volumeLabel.ToString(); }
		// Writes through Set into the object already stored. A property must have been filled by a
		// constructor or a setter first, or there is nothing to write into.
		set { volumeLabel.Set(value.ToString()); }
	  }

	public static GMcode.ST12 DiskID
	 {	get { return diskID; }
		set { diskID = value; }
	 }
	public static String DiskIDString
	 {	get { return diskID.ToString(); }
		set { diskID.Set(value.ToString()); }
	 }
	
	public static GMcode.ST80 Description
	 {	get { return description; }
		set { description = value; }
	 }
	public static String DescriptionString
	 {	get { return description.ToString(); }
		set { description.Set(value.ToString()); }
	 }
}
}
