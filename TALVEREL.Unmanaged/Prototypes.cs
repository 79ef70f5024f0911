/*
 * Declares the platform-invoke entry points and the one COM interface that the application and its
 * tests call. They cover INI profile reads and writes, thread messaging and icon release from
 * Windows system libraries, the interface engine's open, close and run calls, and the install
 * dialog's progress bar. Each class only groups static extern declarations by the native library
 * they bind, and none holds state. The engine's run call takes its settings through a structure
 * from the Structures namespace, whose field layout must match the native one.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using TALVEREL.Unmanaged.Structures;

namespace TALVEREL.Unmanaged.Prototypes
{
  //***************************************************
  // Profile (ini) functions
  //***************************************************
  public class Kernel32
  {
    /// <summary>
    /// CharSet.Ansi binds the ANSI export, and nSize is the StringBuilder's capacity in characters.
    /// When the section or key is absent, strDefault is copied instead, and the tests' Setting
    /// helper relies on this with an empty default.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    public static extern int GetPrivateProfileString(string strSection, string strKey, string strDefault, StringBuilder sbReturned, int nSize, string strFileName);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    public static extern int WritePrivateProfileString(string strSection, string strKey, string strValue, string strFileName);
  }

  //***************************************************
  // Thread messages
  //***************************************************
  public class User32
  {
    [DllImport("user32.dll")]
    public static extern int PostThreadMessage(int nThreadID, int nMsg, int wParam, int lParam);

    [DllImport("user32.dll")]
    public static extern bool DestroyIcon(IntPtr hIcon);
  }

  //***************************************************
  // Interface engine
  //***************************************************
  public class InterfaceEngine
  {
    [DllImport("InterfaceEngine.dll")]
    public static extern int OpenDLLDatabase(ref tvbPerror lpPerror);

    [DllImport("InterfaceEngine.dll")]
    public static extern int CloseDLLDatabase();

    /// <summary>
    /// The structure is passed by reference, so its callback delegate and config string are
    /// marshalled for the call. The test that calls this directly has collected its callbacks by
    /// the time it returns.
    /// </summary>
    [DllImport("InterfaceEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int StartStandardInterface(ref StInterfaceInfo stInterface);
  }

  //***************************************************
  // Install dialog progress window
  //***************************************************
  public class InstallDialog
  {
    [DllImport("InstallDialog.dll", CharSet = CharSet.Ansi)]
    public static extern void PP_ShowProgressBar(string strTitle, int nRange, int nLeft, int nTop, int nWidth, int nHeight);

    [DllImport("InstallDialog.dll")]
    public static extern void PP_HideProgressBar();
  }

  //***************************************************
  // COM interfaces
  //***************************************************
  public class ComImport
  {
    // QueryStatus comes first so Exec keeps its slot in the COM vtable.
    [System.Runtime.InteropServices.ComImport, Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
      void QueryStatus(ref Guid pguidCmdGroup, uint cCmds, IntPtr prgCmds, IntPtr pCmdText);
      void Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut);
    }
  }
}
