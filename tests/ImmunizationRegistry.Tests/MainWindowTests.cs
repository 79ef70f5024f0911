/*
 * Exercises the main export window against settings and records written by the harness, calling
 * its handlers and reading its fields by reflection, and reading the INI file back through the
 * Windows profile API. Export runs on the form's threadExecution thread, so the Export helper
 * clicks the button and pumps messages until that thread ends. Prompts raised along the way are
 * answered from the harness queue and recorded in Shown. The tests cover settings and their
 * defaults, record selection, date and overwrite checks, cancelling, uploading, closing, field
 * colours, report parsing and progress counting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TALVEREL.Unmanaged.Prototypes;
using TALVEREL.Unmanaged.Structures;
using Xunit;

namespace ImmunizationRegistry.Tests
{
  public class MainWindowTests : IDisposable
  {
    private Harness h = new Harness();
    /// <summary>
    /// One instant serves the whole test, so record dates built from it keep fixed distances from
    /// the age and date limits.
    /// </summary>
    private DateTime dtNow = DateTime.Now;

    public void Dispose() { h.Dispose(); }

    private string Status(frmMain fmMain) { return Harness.Get<StatusBarPanel>(fmMain, "sbpStatus").Text; }

    private string Setting(string strSection, string strKey)
    {
      StringBuilder sbValue = new StringBuilder(256);
      // The empty default makes a missing key read back as an empty string; 256 characters bounds
      // the value.
      Kernel32.GetPrivateProfileString(strSection, strKey, "", sbValue, 256, h.Ini);
      return sbValue.ToString();
    }

    private void Export(frmMain fmMain)
    {
      Harness.Click(fmMain, "buttonExport_Click");
      Thread threadExport = Harness.Get<Thread>(fmMain, "threadExecution");
      // A null thread means no export was started, as when a check refuses it, so there is nothing
      // to wait for.
      if (threadExport != null) Harness.Pump(() => !threadExport.IsAlive);
    }

    [Fact]
    public void Start_ShowsTheSettings()
    {
      h.Settings("UploadSite=" + h.File("upload.html") + "\nMaxAge=30\nAfterDate=03/04/2025\nAfterTime=13:05:06");
      frmMain fmMain = h.OpenMain();

      Assert.Equal("30", Harness.Get<NumericUpDown>(fmMain, "txtMaxAge").Text);
      // 13:05:06 shows as 1:05:06 PM, and the date uses the current culture's long date pattern.
      Assert.Equal("Last exported on " + new DateTime(2025, 3, 4).ToString("D") + " at 1:05:06 PM", Harness.Get<Label>(fmMain, "labelExportDate").Text);
      Assert.Equal(h.Export, Harness.Get<TextBox>(fmMain, "textExportFile").Text);
      Assert.True(Harness.Get<Button>(fmMain, "buttonUpload").Enabled);
      Assert.NotNull(Harness.Get<StatusBarPanel>(fmMain, "sbpStatus").Icon);
      Assert.True(Harness.Leaked(() => fmMain.SetIcon(frmMain.ProcessIcon.Ready)) < 1 << 20);
    }

    [Fact]
    public void Start_FallsBackToDefaults()
    {
      h.Settings("");
      string strFolder = Directory.GetCurrentDirectory();
      // The expected export path comes from the harness settings file, which the empty config name
      // reaches only through the current directory; that directory is restored in finally.
      Directory.SetCurrentDirectory(h.strFolder);
      frmMain fmMain;
      try { fmMain = h.OpenMain(""); }
      finally { Directory.SetCurrentDirectory(strFolder); }

      Assert.Equal(h.Export, Harness.Get<TextBox>(fmMain, "textExportFile").Text);
      Assert.Equal("24", Harness.Get<NumericUpDown>(fmMain, "txtMaxAge").Text);
      // The defaults are a MaxAge of 24 and the earliest date that the date check accepts.
      Assert.Equal(new DateTime(1849, 12, 31), Harness.Get<DateTimePicker>(fmMain, "dtpDateAfter").Value);
      Assert.Equal("No immunizations have been previously exported.", Harness.Get<Label>(fmMain, "labelExportDate").Text);
      Assert.False(Harness.Get<Button>(fmMain, "buttonUpload").Enabled);
      // A settings file that does not exist makes the form use its fixed default path.
      Assert.Equal("C:\\Interface\\Immunizations\\Immunization_Snd.ini", Harness.Get<string>(new frmMain(h.File("missing.ini")), "strConfigFileName"));
    }

    [Fact]
    public void Export_WritesTheSelectedRecordsAndOffersTheUpload()
    {
      // With MaxAge 24 and an after date ten days back, record 4 (born 25 months ago) and record 5
      // (given 11 days ago) are left out, so nTotal is 4. Record 3 has no vaccine and fails, while
      // record 6, at exactly 24 months, passes. The file holds records 1, 2 and 6 while the status
      // counts 2.
      h.Settings("UploadSite=" + h.Page("upload.html", "Upload", "Send the file") + "\nMaxAge=24\nAfterDate=" + dtNow.AddDays(-10).ToString("MM/dd/yyyy") + "\nAfterTime=08:00:00",
        Harness.Record("1", "Passed, One", dtNow.AddMonths(-6), "08", dtNow.AddDays(-2)),
        Harness.Record("2", "", dtNow.AddMonths(-7), "10", dtNow.AddDays(-3)),
        Harness.Record("3", "Failed, Three", dtNow.AddMonths(-8), "", dtNow.AddDays(-4)),
        Harness.Record("4", "Too Old, Four", dtNow.AddMonths(-25), "08", dtNow.AddDays(-2)),
        Harness.Record("5", "Too Early, Five", dtNow.AddMonths(-6), "08", dtNow.AddDays(-11)),
        Harness.Record("6", "Passed, Six", dtNow.AddMonths(-24), "21", dtNow.AddDays(-1)));
      frmMain fmMain = h.OpenMain();
      string strBrowser = null;
      // Yes answers the completion prompt that offers the upload, and that opens the browser.
      h.Answers.Enqueue("Yes");
      h.WhenOpen<FormBrowser>(fmBrowser =>
      {
        // Retries on later ticks until the browser has a location, then records the title, the
        // lock state and the thread check before closing it.
        if (Harness.Get<AxSHDocVw.AxWebBrowser>(fmBrowser, "WebBrowser").LocationURL == "") return false;
        // The prompt and the browser belong to the window's thread, not the engine's.
        strBrowser = fmBrowser.Text + "|" + fmBrowser.LockAddress + "|" + fmBrowser.InvokeRequired;
        fmBrowser.Close();
        return true;
      });

      Export(fmMain);

      Assert.Equal("Export Complete. 2 records exported.", Status(fmMain));
      Assert.Equal(4, Harness.Get<int>(fmMain, "nTotal"));
      Assert.Equal(new[] { "1", "2", "6" }, File.ReadAllLines(h.Export).Select(strLine => strLine.Split('|')[0]));
      Assert.Equal("24", Setting("ImmunizationInfo", "MaxAge"));
      Assert.Equal(DateTime.Now.ToString("MM/dd/yyyy"), Setting("ImmunizationInfo", "AfterDate"));
      // AfterTime is rewritten to the export time, so it must lie within a minute of now.
      Assert.True(DateTime.Now - DateTime.Parse(Setting("ImmunizationInfo", "AfterTime")) < TimeSpan.FromMinutes(1));
      Assert.Equal(h.Export, Setting("Set1", "File"));
      Assert.StartsWith("2 records have been exported.", h.Shown.Single());
      Assert.Equal("Upload - Test Registry|True|False", strBrowser);
    }

    [Fact]
    public void Export_WithNothingPassed_LeavesNoFile()
    {
      h.Settings("MaxAge=24", Harness.Record("3", "Failed, Three", dtNow.AddMonths(-8), "", dtNow.AddDays(-4)));
      frmMain fmMain = h.OpenMain();

      Export(fmMain);

      Assert.Equal("Export Complete. 0 records exported.", Status(fmMain));
      Assert.False(File.Exists(h.Export));
      Assert.Empty(h.Shown);
    }

    [Fact]
    public void Export_ChecksTheDate()
    {
      h.Settings("MaxAge=24");
      frmMain fmMain = h.OpenMain();
      DateTimePicker dtpDateAfter = Harness.Get<DateTimePicker>(fmMain, "dtpDateAfter");

      h.Answers.Enqueue("OK");
      // A date one day before the earliest allowed date raises the message. The future date on the
      // second try shows none, and neither try starts the thread.
      dtpDateAfter.Value = new DateTime(1849, 12, 30);
      Export(fmMain);
      dtpDateAfter.Value = DateTime.Now.AddDays(2);
      Export(fmMain);

      Assert.Equal(new[] { "Immunization After Date must be no earlier than 12/31/1849" }, h.Shown);
      Assert.Null(Harness.Get<Thread>(fmMain, "threadExecution"));
      Assert.Equal("Ready.", Status(fmMain));
    }

    [Fact]
    public void Export_AsksBeforeOverwriting()
    {
      h.Settings("MaxAge=24", Harness.Record("1", "Passed, One", dtNow.AddMonths(-6), "08", dtNow.AddDays(-2)));
      File.WriteAllText(h.Export, "earlier export");
      frmMain fmMain = h.OpenMain();

      // Cancel on the overwrite question leaves the earlier file untouched.
      h.Answers.Enqueue("Cancel");
      Export(fmMain);
      Assert.Equal("earlier export", File.ReadAllText(h.Export));

      // OK accepts the overwrite and No declines the upload, so Shown then holds two overwrite
      // questions and one completion prompt.
      h.Answers.Enqueue("OK");
      h.Answers.Enqueue("No");
      Export(fmMain);
      Assert.StartsWith("1|", File.ReadAllText(h.Export));
      Assert.StartsWith("File '" + h.Export + "' already exists.", h.Shown[0]);
      Assert.Equal(3, h.Shown.Count);

      // A file that cannot be deleted (made immutable here) is reported, and nothing is exported.
      Func<string, int> Chattr = strFlag =>
      {
        // Setting the flag needs enough permission, so the exit code is asserted; the file has to
        // become undeletable for the rest of the test to mean anything.
        System.Diagnostics.Process procChattr = System.Diagnostics.Process.Start("chattr", strFlag + " " + h.Export);
        procChattr.WaitForExit();
        return procChattr.ExitCode;
      };
      Thread threadEarlier = Harness.Get<Thread>(fmMain, "threadExecution");
      Assert.Equal(0, Chattr("+i"));
      try
      {
        // The answers go to the overwrite question and then to the report that the file could not
        // be deleted, which lands at Shown index 4.
        h.Answers.Enqueue("OK");
        h.Answers.Enqueue("OK");
        Export(fmMain);
      }
      finally { Chattr("-i"); }
      Assert.Equal("Unable to delete file '" + h.Export + "'.\r\nPlease choose a different file name.", h.Shown[4]);
      // The same thread object shows that no new export was started.
      Assert.Same(threadEarlier, Harness.Get<Thread>(fmMain, "threadExecution"));
    }

    [Fact]
    public void Cancel_EndsTheEngineSessionAndDeletesTheFile()
    {
      string strRecord = Harness.Record("1", "Passed, One", dtNow.AddMonths(-6), "08", dtNow.AddDays(-2));
      // 200000 records keep the engine busy long enough to cancel it mid-run; the test waits for
      // the first processed record before clicking Cancel.
      h.Settings("MaxAge=24", Enumerable.Repeat(strRecord, 200000).ToArray());
      frmMain fmMain = h.OpenMain();

      Harness.Click(fmMain, "buttonExport_Click");
      Harness.Pump(() => Harness.Get<int>(fmMain, "nProcessed") > 0);
      Harness.Click(fmMain, "buttonCancel_Click");
      Thread threadExport = Harness.Get<Thread>(fmMain, "threadExecution");
      Harness.Pump(() => !threadExport.IsAlive, 5);

      Assert.Equal("Export cancelled.", Status(fmMain));
      Assert.False(File.Exists(h.Export));
      // Fewer processed records than written shows that the run stopped early; AfterDate is still
      // set to today after the cancel.
      Assert.True(Harness.Get<int>(fmMain, "nProcessed") < 200000);
      Assert.False(Harness.Get<bool>(fmMain, "bRunning"));
      Assert.Equal(DateTime.Now.ToString("MM/dd/yyyy"), Setting("ImmunizationInfo", "AfterDate"));
      Assert.Empty(h.Shown);
    }

    [Fact]
    public void Browse_PicksTheExportFile()
    {
      h.Settings("MaxAge=24");
      frmMain fmMain = h.OpenMain();

      h.Answers.Enqueue(h.File("picked.txt"));
      // The queued path is typed into the file dialog that this button opens.
      Harness.Click(fmMain, "buttonBrowse_Click");

      Assert.Equal(h.File("picked.txt"), Harness.Get<TextBox>(fmMain, "textExportFile").Text);
    }

    [Fact]
    public void Upload_OpensTheSiteInTheLockedBrowser()
    {
      string strSite = h.Page("upload.html", "Upload", "Send the file");
      h.Settings("UploadSite=" + strSite);
      frmMain fmMain = h.OpenMain();
      string strBrowser = null;
      h.WhenOpen<FormBrowser>(fmBrowser =>
      {
        AxSHDocVw.AxWebBrowser WebBrowser = Harness.Get<AxSHDocVw.AxWebBrowser>(fmBrowser, "WebBrowser");
        if (WebBrowser.LocationURL == "") return false;
        strBrowser = WebBrowser.LocationURL + "|" + Harness.Get<ComboBox>(fmBrowser, "cmbAddress").Enabled + "|" + Harness.Get<Button>(fmBrowser, "buttonGo").Enabled;
        fmBrowser.Close();
        return true;
      });

      // The assertion right after the click needs the watcher to have run, so the browser is shown
      // and closed while the click is still in progress.
      Harness.Click(fmMain, "buttonUpload_Click");

      Assert.Equal(new Uri(strSite).AbsoluteUri + "|False|False", strBrowser);
    }

    [Fact]
    public void Upload_WithoutASite_StartsTheProgram()
    {
      // The script writes a marker file, which is how the test sees that the Execute program
      // started.
      File.WriteAllText(h.File("upload.sh"), "#!/bin/sh\necho started > \"" + h.File("started.txt") + "\"\n");
      System.Diagnostics.Process.Start("chmod", "+x " + h.File("upload.sh")).WaitForExit();
      h.Settings("Execute=" + h.File("upload.sh"));
      frmMain fmMain = h.OpenMain();

      Harness.Click(fmMain, "buttonUpload_Click");

      Harness.Pump(() => File.Exists(h.File("started.txt")), 10);
    }

    [Fact]
    public void Exit_ClosesTheWindowAndTheDatabase()
    {
      h.Settings("MaxAge=24", Harness.Record("1", "Passed, One", dtNow.AddMonths(-6), "08", dtNow.AddDays(-2)));
      frmMain fmMain = h.OpenMain();

      // With no export running, Cancel closes the window.
      Harness.Click(fmMain, "buttonCancel_Click");
      Application.DoEvents();
      Assert.True(fmMain.IsDisposed);

      // With the database closed the engine selects nothing from a record that would pass.
      List<int> aMessages = new List<int>();
      StInterfaceInfo stInterface = new StInterfaceInfo();
      stInterface.pUpdateParent = (liMessage, strMessage) => aMessages.Add(liMessage);
      stInterface.szConfigFile = h.Ini;
      stInterface.bGetProgress = 1;
      InterfaceEngine.StartStandardInterface(ref stInterface);
      // Only the codes the progress test treats as start, total and end arrive, with none of the
      // per-record codes 1126 to 1128 that UpdateProgress counts.
      Assert.Equal(new[] { 1122, 1119, 1123 }, aMessages);
    }

    [Fact]
    public void Fields_TurnWhiteOnFocusAndLemonChiffonWhenLeft()
    {
      h.Settings("MaxAge=24");
      frmMain fmMain = h.OpenMain();
      TextBox textExportFile = Harness.Get<TextBox>(fmMain, "textExportFile");

      // OnEnter and OnLeave are protected, so reflection raises the Enter and Leave events
      // directly.
      Harness.Call(textExportFile, "OnEnter", EventArgs.Empty);
      Assert.Equal(System.Drawing.Color.White, textExportFile.BackColor);
      Harness.Call(textExportFile, "OnLeave", EventArgs.Empty);
      Assert.Equal(System.Drawing.Color.LemonChiffon, textExportFile.BackColor);
    }

    [Fact]
    public void GetReportInfo_SplitsTheFieldsAndKeepsThemWithoutAFinalSeparator()
    {
      h.Settings("");
      frmMain fmMain = new frmMain(h.Ini);
      StReportInfo stReport = new StReportInfo();
      char chSeparator = (char)29;

      // Eight fields plus a final separator fill the eight named fields in order; the empty piece
      // after the last separator fills nothing.
      fmMain.GetReportInfo(string.Join(chSeparator.ToString(), "10:00:00", "7", "Info", "Module", "Passed", "Export", "1001", "Record", ""), ref stReport);
      Assert.Equal(new[] { "10:00:00", "7", "Info", "Module", "Passed", "Export", "1001", "Record" },
        new[] { stReport.szTime, stReport.szSequence, stReport.szDegree, stReport.szModule, stReport.szStatus, stReport.szAction, stReport.szComment, stReport.szInfoType });

      // An empty field keeps the fields after it in their places.
      stReport = new StReportInfo();
      fmMain.GetReportInfo(string.Join(chSeparator.ToString(), "10:00:00", "", "Info", "Module", "Passed", "Export", "1001", "Record", ""), ref stReport);
      Assert.Equal(new[] { "10:00:00", "", "Info", "1001" }, new[] { stReport.szTime, stReport.szSequence, stReport.szDegree, stReport.szComment });

      stReport = new StReportInfo();
      // With only three fields, the rest stay null and szInfo keeps the whole input string.
      fmMain.GetReportInfo("10:00:00" + chSeparator + "7" + chSeparator + "Info", ref stReport);
      Assert.Equal("7", stReport.szSequence);
      Assert.Null(stReport.szDegree);
      Assert.Equal("10:00:00" + chSeparator + "7" + chSeparator + "Info", stReport.szInfo);
    }

    [Fact]
    public void UpdateProgress_CountsEachOutcomeAndReportsTheEnd()
    {
      h.Settings("MaxAge=24");
      frmMain fmMain = h.OpenMain();
      string strSep = ((char)29).ToString();
      // Builds a report whose seventh field, the comment, carries the value under test, such as
      // the record total.
      Func<string, string> Report = strComment => string.Join(strSep, "10:00:00", "1", "Info", "Module", "Status", "Export", strComment, "Record", "");

      fmMain.UpdateProgress(1122, Report("Started"));
      Assert.Equal("Initializing", Status(fmMain));
      // The comment of 1119 sets the total to 4, and each of the three per-record codes adds one
      // processed record and one to a different outcome counter.
      fmMain.UpdateProgress(1119, Report("4"));
      fmMain.UpdateProgress(1126, Report("1"));
      // 1 of 4 gives 25%, and 3 of 4 gives 75%.
      Assert.Equal("Processing 1 of 4\r\nProgress - 25%", Status(fmMain));
      fmMain.UpdateProgress(1127, Report("2"));
      fmMain.UpdateProgress(1128, Report("3"));
      Assert.Equal("Processing 3 of 4\r\nProgress - 75%", Status(fmMain));
      Assert.Equal(new[] { 3, 1, 1, 1 }, new[] { "nProcessed", "nSuccessful", "nUnsuccessful", "nPartial" }.Select(strName => Harness.Get<int>(fmMain, strName)));
      h.Answers.Enqueue("No");
      fmMain.UpdateProgress(1123, Report("Ended"));
      // One successful record gives the singular "record"; No declines the upload prompt.
      Assert.Equal("Export Complete. 1 record exported.", Status(fmMain));
      Assert.False(Harness.Get<bool>(fmMain, "bRunning"));

      // A cancelled run ends with no status and no prompt.
      fmMain.UpdateProgress(1122, Report("Started"));
      fmMain.UpdateProgress(1126, Report("1"));
      Harness.Get<StatusBarPanel>(fmMain, "sbpStatus").Text = "Cancelling Export.";
      // Setting bCancelled directly puts the run in the cancelled state. Ending it then keeps the
      // status text and adds no prompt, so Shown holds only the earlier one.
      typeof(frmMain).GetField("bCancelled", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(fmMain, true);
      fmMain.UpdateProgress(1123, Report("Ended"));
      Assert.Equal("Cancelling Export.", Status(fmMain));
      Assert.Single(h.Shown);
    }
  }
}
