/*
 * Defines the managed mirrors of the interface engine's data: the progress callback signature, the
 * sequential start structure handed to StartStandardInterface, and a plain report record that
 * frmMain.GetReportInfo fills from one separated report string.
 */
using System;
using System.Runtime.InteropServices;

namespace TALVEREL.Unmanaged.Structures
{
  //***************************************************
  // Progress callback from the interface engine
  //***************************************************
  [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
  public delegate void UpdateProgressCallBack(int liMessage, string strMessage);

  //***************************************************
  // Interface start information
  //***************************************************
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
  public struct StInterfaceInfo
  {
    /// <summary>
    /// Marshalled as a native function pointer, so the delegate object must stay reachable for as
    /// long as the engine may call it.
    /// </summary>
    public UpdateProgressCallBack pUpdateParent;
    public uint uShutdownTime;
    public int liNumberSets;
    /// <summary>
    /// Marshalled as an ANSI character pointer because of the struct's CharSet.
    /// </summary>
    public string szConfigFile;
    public int bGetProgress;
    public IntPtr pstSet;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct StInterfaceSet
  {
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct tvbPerror
  {
  }

  //***************************************************
  // Report string fields
  //***************************************************
  public struct StReportInfo
  {
    public string szTime;
    public string szSequence;
    public string szDegree;
    public string szModule;
    public string szStatus;
    public string szAction;
    public string szComment;
    public string szInfoType;
    public string szInfo;
  }
}
