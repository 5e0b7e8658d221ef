/*
 * Carries one drive's number together with its volume label, disk ID and description, held in
 * fixed-size GMcode types, and exposes each text both as that type and as a plain string.
 */
using System;
using System.Windows.Forms;

using System.Management;

namespace DSpace1
{
/// <summary>
/// Each instance keeps the values it was constructed with.
/// </summary>
public class DiskIDEventArgs
 {	private int driveNumber;
	private GMcode.ST24 volumeLabel;
	private GMcode.ST12 diskID;
	private GMcode.ST80 description;

	/// <summary>
	/// Fills newly created holders through Set instead of storing the passed-in objects themselves.
	/// </summary>
	public DiskIDEventArgs(int drvNo, GMcode.ST24 vLbl, GMcode.ST12 dskID, GMcode.ST80 desc)
	 {	driveNumber = drvNo;

		volumeLabel = new GMcode.ST24();
		volumeLabel.Set(vLbl);
		diskID = new GMcode.ST12();
		diskID.Set(dskID);
		description = new GMcode.ST80();
		description.Set(desc);
	 }
	/// <summary>
	/// This overload builds each holder directly from its text.
	/// </summary>
	public DiskIDEventArgs(int drvNo, string vLbl, string dskID, string desc)
	 {	driveNumber = drvNo;

		volumeLabel = new GMcode.ST24(vLbl);
		diskID = new GMcode.ST12(dskID);
		description = new GMcode.ST80(desc);
	 }
// Properties

	public int DriveNumber
	  {	get { return driveNumber; }
		set { driveNumber = value; }
	  }
	
	public GMcode.ST24 VolumeLabel
	  {	get { return volumeLabel; }
		set { volumeLabel = value; }
	  }
	/// <summary>
	/// The String properties read through ToString and write through Set on the object currently
	/// held, so they need that field to be non-null.
	/// </summary>
	public String VolumeLabelString
	  {	get { return volumeLabel.ToString(); }
		set { volumeLabel.Set(value); }
	  }

	public GMcode.ST12 DiskID
	 {	get { return diskID; }
		set { diskID = value; }
	 }
	public String DiskIDString
	 {	get { return diskID.ToString(); }
		set { diskID.Set(value); }
	 }
	
	public GMcode.ST80 Description
	 {	get { return description; }
		set { description = value; }
	 }
	public String DescriptionString
	 {	get { return description.ToString(); }
		set { description.Set(value); }
	 }
}
}
