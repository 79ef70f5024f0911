/*
 * Supports the window tests. It writes settings, records and pages into a per-instance temporary
 * folder, reaches private fields, properties and methods by reflection, pumps the Windows Forms
 * message loop until a condition holds, and measures memory growth. A 50 ms timer answers message
 * boxes and file dialogs from Answers in order; this works because a modal dialog runs its own
 * message loop, which still delivers timer ticks. Test parallelization is off for the assembly,
 * since tests share the open-forms list, the current directory and environment variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ImmunizationRegistry.Tests
{
  // A settings file and records in a temporary folder, the forms' private members, the message
  // loop, and answers to the dialogs that the code opens (taken in order from Answers).
  public class Harness : IDisposable
  {
    public string strFolder = Path.Combine(Path.GetTempPath(), "irtest-" + Guid.NewGuid().ToString("N"));
    public Queue<string> Answers = new Queue<string>();
    public List<string> Shown = new List<string>();
    /// <summary>
    /// Holds the dialogs already given an answer. A clicked dialog can stay open for another tick,
    /// and this keeps it from taking a second answer.
    /// </summary>
    private List<Form> aAnswered = new List<Form>();
    private System.Windows.Forms.Timer timerAnswer = new System.Windows.Forms.Timer();

    public Harness()
    {
      Directory.CreateDirectory(strFolder);
      // Mono's file dialogs open at the desktop folder, and warn when it is missing.
      Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", strFolder);
      timerAnswer.Interval = 50;
      timerAnswer.Tick += delegate { AnswerDialogs(); };
      timerAnswer.Start();
    }

    public string File(string strName) { return Path.Combine(strFolder, strName); }
    public string Ini { get { return File("Immunization_Snd.ini"); } }
    public string Export { get { return File("export.txt"); } }

    // Writes the settings with these [ImmunizationInfo] lines, and the records file.
    public void Settings(string strInfo, params string[] aRecords)
    {
      // The settings point [Immunization Set] at section Set1, whose File is the export path and
      // whose Database is the records file written next.
      System.IO.File.WriteAllText(Ini, "[Interface]\nName=Test\nDescription=Test Registry\n\n[ImmunizationInfo]\n" + strInfo
        + "\n\n[Immunization Set]\nConnection=Set1\n\n[Set1]\nFile=" + Export + "\nDatabase=" + File("records.txt") + "\n");
      System.IO.File.WriteAllLines(File("records.txt"), aRecords);
    }

    public static string Record(string strID, string strName, DateTime dtBirth, string strVaccine, DateTime dtGiven)
    {
      // Six fields joined by |, with dates as MM/dd/yyyy and the time of dtGiven as HH:mm:ss.
      return strID + "|" + strName + "|" + dtBirth.ToString("MM/dd/yyyy") + "|" + strVaccine + "|" + dtGiven.ToString("MM/dd/yyyy") + "|" + dtGiven.ToString("HH:mm:ss");
    }

    public string Page(string strName, string strTitle, string strBody)
    {
      System.IO.File.WriteAllText(File(strName), "<html><head><title>" + strTitle + "</title></head><body><p>" + strBody + "</p></body></html>");
      return File(strName);
    }

    public frmMain OpenMain(string strIni = null)
    {
      // Only null falls back to the harness settings; an empty string is passed through, which the
      // fallback test relies on.
      frmMain fmMain = new frmMain(strIni ?? Ini);
      fmMain.Show();
      Application.DoEvents();
      return fmMain;
    }

    public FormBrowser OpenBrowser(string strURL)
    {
      FormBrowser fmBrowser = new FormBrowser();
      fmBrowser.UploadURL = strURL;
      fmBrowser.WindowName = "Test Registry";
      fmBrowser.Show();
      // Waits, up to Pump's default of 30 seconds, until the control reports a location.
      Pump(() => Get<string>(Get<object>(fmBrowser, "WebBrowser"), "LocationURL") != "");
      return fmBrowser;
    }

    public static T Get<T>(object obj, string strName)
    {
      // GetField with NonPublic does not return private fields declared on base types, so the loop
      // walks the hierarchy itself. At each level a field wins over a property, and DeclaredOnly
      // keeps the property lookup to that level.
      for (Type t = obj.GetType(); t != null; t = t.BaseType)
      {
        FieldInfo fi = t.GetField(strName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        // The cast unboxes value types, so T must be the exact field type, such as int for a
        // counter.
        if (fi != null) return (T)fi.GetValue(obj);
        PropertyInfo pi = t.GetProperty(strName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
        if (pi != null) return (T)pi.GetValue(obj, null);
      }
      throw new MissingMemberException(obj.GetType().Name, strName);
    }

    public static object Call(object obj, string strName, params object[] aArgs)
    {
      // No parameter types are given, so the name must identify a single method; protected
      // inherited members such as OnEnter are found too.
      MethodInfo mi = obj.GetType().GetMethod(strName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
      // Unwrapping TargetInvocationException lets a test see the exception that the method itself
      // threw.
      try { return mi.Invoke(obj, aArgs); }
      catch (TargetInvocationException e) { throw e.InnerException; }
    }

    public static void Click(object obj, string strHandler)
    {
      Call(obj, strHandler, obj, EventArgs.Empty);
    }

    public static void Pump(Func<bool> bDone, int nSeconds = 30)
    {
      DateTime dtEnd = DateTime.Now.AddSeconds(nSeconds);
      while (!bDone())
      {
        // The condition is tested before the deadline, so a condition that is already true returns
        // even after time is up; the 10 ms sleep keeps the loop from spinning.
        if (DateTime.Now > dtEnd) throw new TimeoutException();
        Application.DoEvents();
        Thread.Sleep(10);
      }
    }

    // Private memory gained over a third run of 5000 calls, after two runs have warmed up.
    public static long Leaked(Action act)
    {
      long[] aMemory = new long[3];
      for (int nRun = 0; nRun < 3; nRun++)
      {
        for (int i = 0; i < 5000; i++) act();
        Application.DoEvents();
        // Collecting, waiting for finalizers, then collecting again frees objects that only
        // finalizers released, so the reading counts what is still held.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        aMemory[nRun] = System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64;
      }
      // For example, readings of 80, 90 and 90.5 MB return 0.5 MB, which is under the tests'
      // one-MiB limit.
      return aMemory[2] - aMemory[1];
    }

    public static T Open<T>() where T : Form
    {
      return Application.OpenForms.Cast<Form>().OfType<T>().FirstOrDefault();
    }

    // Runs bAct on the open form T at each tick until it returns true.
    public void WhenOpen<T>(Func<T, bool> bAct) where T : Form
    {
      System.Windows.Forms.Timer timerWatch = new System.Windows.Forms.Timer();
      timerWatch.Interval = 50;
      timerWatch.Tick += delegate
      {
        T fmOpen = Open<T>();
        // A missing or hidden form, or a false result, leaves the timer running for the next tick.
        if (fmOpen != null && fmOpen.Visible && bAct(fmOpen)) timerWatch.Stop();
      };
      timerWatch.Start();
    }

    // Message boxes get the next answer's button; file dialogs get the next answer as the file name.
    private void AnswerDialogs()
    {
      // ToList takes a snapshot because clicking a dialog closes it and changes
      // Application.OpenForms.
      foreach (Form fmDialog in Application.OpenForms.Cast<Form>().ToList())
      {
        // With no answer queued, a dialog is left open and looked at again on a later tick.
        if (aAnswered.Contains(fmDialog) || !fmDialog.Visible || Answers.Count == 0) continue;
        List<Control> aControls = Descendants(fmDialog).ToList();
        Button buttonAnswer;
        if (fmDialog.GetType().Name == "MessageBoxForm")
        {
          Shown.Add(Get<string>(fmDialog, "msgbox_text"));
          string strAnswer = Answers.Dequeue();
          // The & is stripped because button text uses it to mark access keys; if no button text
          // matches, First throws.
          buttonAnswer = aControls.OfType<Button>().First(b => b.Text.Replace("&", "") == strAnswer);
        }
        else if (fmDialog.GetType().Name == "DialogForm")
        {
          // Matching the exact ComboBox type with the DropDown style picks the editable file-name
          // box over the dialog's other combo boxes.
          ComboBox cmbName = aControls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
          string strAnswer = Answers.Dequeue();
          buttonAnswer = aControls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save" || b.Text.Replace("&", "") == "Open");
          // Both BeginInvoke calls queue on the dialog's thread in order, so the name is filled in
          // before the Save or Open button is clicked.
          fmDialog.BeginInvoke(new MethodInvoker(delegate { cmbName.Text = strAnswer; }));
        }
        else continue;
        aAnswered.Add(fmDialog);
        fmDialog.BeginInvoke(new MethodInvoker(buttonAnswer.PerformClick));
      }
    }

    private static IEnumerable<Control> Descendants(Control ctlParent)
    {
      foreach (Control ctlChild in ctlParent.Controls)
      {
        yield return ctlChild;
        foreach (Control ctlDescendant in Descendants(ctlChild)) yield return ctlDescendant;
      }
    }

    public void Dispose()
    {
      timerAnswer.Stop();
      foreach (Form fmOpen in Application.OpenForms.Cast<Form>().ToList()) fmOpen.Dispose();
      Application.DoEvents();
      // A failed delete, such as a file still in use, is ignored so that cleanup does not fail the
      // test.
      try { Directory.Delete(strFolder, true); } catch { }
    }
  }
}
