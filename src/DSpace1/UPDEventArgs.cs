/*
 * Carries a drive index and its status. Both properties have private setters, so the values stay
 * fixed once the constructor has run.
 */
using System;
using System.Windows.Forms;
using System.Management;


namespace DSpace1
{
 public class UPDEventArgs
 { 	private int index;
	private DSdata.DrvStatusType drvstat;

	public UPDEventArgs(int indx, DSdata.DrvStatusType status)
	 {	index = indx;
		drvstat = status;
	 }

 // Properties

	public int Index
	 {	
		get { return index;}
		private set { index = value;}
	 }

	public DSdata.DrvStatusType Status
	 {	
		get { return drvstat; }
		private set { drvstat = value; }
	 }
 }
}
