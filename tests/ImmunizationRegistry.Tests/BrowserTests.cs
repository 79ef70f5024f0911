/*
 * Drives the browser window through its private handlers and checks the results in the embedded
 * web control, the address box, the toolbar, the menus and the status bar. Each test opens pages
 * that the harness writes into its temporary folder. Where a load must finish before checking, the
 * action is wrapped in Load, which waits for DocumentComplete and then compares the resulting
 * location. Dialogs opened by commands are answered from the harness queue, and Dispose tears the
 * forms and folder down after each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImmunizationRegistry.Tests
{
  public class BrowserTests : IDisposable
  {
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder and answer
    /// queue.
    /// </summary>
    private Harness h = new Harness();

    public void Dispose() { h.Dispose(); }

    private static AxSHDocVw.AxWebBrowser Browser(FormBrowser fmBrowser) { return Harness.Get<AxSHDocVw.AxWebBrowser>(fmBrowser, "WebBrowser"); }
    private static TextBox View(FormBrowser fmBrowser) { return Harness.Get<TextBox>(Browser(fmBrowser), "textView"); }
    /// <summary>
    /// Converts a file path to the file URI form that the control reports as LocationURL, so the
    /// two compare as strings.
    /// </summary>
    private static string Url(string strPath) { return new Uri(strPath).AbsoluteUri; }

    // Runs the command, then waits until the page at strPath has loaded.
    private static void Load(FormBrowser fmBrowser, string strPath, Action actCommand)
    {
      bool bComplete = false;
      // The handler only sets a flag. Subscribing before the command runs means a load that
      // completes during the command itself is not missed.
      AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler evComplete = delegate { bComplete = true; };
      Browser(fmBrowser).DocumentComplete += evComplete;
      actCommand();
      Harness.Pump(() => bComplete, 10);
      // Unsubscribing stops this handler from firing on later loads in the same test; Pump has
      // already thrown a TimeoutException if the page took over ten seconds.
      Browser(fmBrowser).DocumentComplete -= evComplete;
      Assert.Equal(Url(strPath), Browser(fmBrowser).LocationURL);
    }

    private static void Toolbar(FormBrowser fmBrowser, string strButton)
    {
      ToolBar toolBar = Harness.Get<ToolBar>(fmBrowser, "toolBar");
      ToolBarButton tbbButton = toolBar.Buttons.Cast<ToolBarButton>().First(b => b.Text == strButton);
      // Calls the form's click handler directly with the matching button instead of clicking the
      // control. The lookup by Text must find a button, or First throws.
      Harness.Call(fmBrowser, "toolBar_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(tbbButton));
    }

    private static bool[] BackForward(FormBrowser fmBrowser)
    {
      ToolBar toolBar = Harness.Get<ToolBar>(fmBrowser, "toolBar");
      // The order is toolbar Back, toolbar Forward, menu Back, menu Forward; the tests treat
      // toolbar buttons 0 and 1 as Back and Forward.
      return new[] { toolBar.Buttons[0].Enabled, toolBar.Buttons[1].Enabled,
        Harness.Get<MenuItem>(fmBrowser, "menuItemBack").Enabled, Harness.Get<MenuItem>(fmBrowser, "menuItemForward").Enabled };
    }

    [Fact]
    public void Open_ShowsTheHomePage()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("home.html", "Home Page", "Welcome"));
      fmBrowser.UploadURL = "";

      // The title is the page title, a dash, and the WindowName that the harness set.
      Assert.Equal("Home Page - Test Registry", fmBrowser.Text);
      Assert.Equal(Url(h.File("home.html")), Harness.Get<ComboBox>(fmBrowser, "cmbAddress").Text);
      Assert.Contains(Url(h.File("home.html")), Harness.Get<ComboBox>(fmBrowser, "cmbAddress").Items.Cast<string>());
      Assert.Equal("Done", Harness.Get<StatusBarPanel>(fmBrowser, "sbpStatus").Text);
      Assert.Equal("No Security", Harness.Get<StatusBarPanel>(fmBrowser, "sbpSecure").ToolTipText);
      Assert.NotNull(Harness.Get<StatusBarPanel>(fmBrowser, "sbpSecure").Icon);
      Assert.NotNull(Harness.Get<StatusBarPanel>(fmBrowser, "sbpStatus").Icon);
      Assert.True(Harness.Get<PictureBox>(fmBrowser, "pbLogo").Visible);
      Assert.False(Harness.Get<PictureBox>(fmBrowser, "pbDownloading").Visible);
      Assert.Equal("Welcome", View(fmBrowser).Text);
      Assert.Equal(h.File("home.html"), fmBrowser.UploadURL);

      // Each new status or lock icon releases the one it replaces.
      Assert.True(Harness.Leaked(() => Harness.Call(fmBrowser, "WebBrowser_SetSecureLockIcon", null, new AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEvent(0))) < 1 << 20);
      // The limit is one MiB (1 << 20 bytes) gained over 5000 calls, which is about 210 bytes per
      // call.
      Assert.True(Harness.Leaked(() => fmBrowser.SetIcon(FormBrowser.ProcessIcon.Ready)) < 1 << 20);
    }

    [Fact]
    public void Go_NavigatesToTheTypedAddressUnlessLocked()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("home.html", "Home", "Welcome"));
      ComboBox cmbAddress = Harness.Get<ComboBox>(fmBrowser, "cmbAddress");

      cmbAddress.Text = h.Page("two.html", "Two", "Second");
      Load(fmBrowser, h.File("two.html"), () => Harness.Click(fmBrowser, "buttonGo_Click"));
      cmbAddress.Text = h.Page("three.html", "Three", "Third");
      Load(fmBrowser, h.File("three.html"), () => Harness.Call(fmBrowser, "cmbAddress_KeyDown", cmbAddress, new KeyEventArgs(Keys.Enter)));
      Assert.Equal("Three - Test Registry", fmBrowser.Text);

      // Built by hand because OpenBrowser does not set LockAddress before Show; the harness still
      // disposes it through the open-forms list.
      FormBrowser fmLocked = new FormBrowser();
      fmLocked.LockAddress = true;
      fmLocked.UploadURL = h.File("home.html");
      fmLocked.Show();
      Assert.False(Harness.Get<ComboBox>(fmLocked, "cmbAddress").Enabled);
      Assert.False(Harness.Get<Button>(fmLocked, "buttonGo").Enabled);
    }

    [Fact]
    public void History_BackForwardAndHome()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("a.html", "A", "Page A"));
      ComboBox cmbAddress = Harness.Get<ComboBox>(fmBrowser, "cmbAddress");
      Assert.Equal(new[] { false, false, false, false }, BackForward(fmBrowser));
      foreach (string strPage in new[] { "b.html", "c.html" })
      {
        cmbAddress.Text = h.Page(strPage, strPage, strPage);
        Load(fmBrowser, h.File(strPage), () => Harness.Click(fmBrowser, "buttonGo_Click"));
      }
      // After loading a, then b, then c, only Back is enabled, in both the toolbar and the menu.
      Assert.Equal(new[] { true, false, true, false }, BackForward(fmBrowser));

      Load(fmBrowser, h.File("b.html"), () => Toolbar(fmBrowser, "Back"));
      Load(fmBrowser, h.File("a.html"), () => Harness.Click(fmBrowser, "menuItemBack_Click"));
      Assert.Equal(new[] { false, true, false, true }, BackForward(fmBrowser));
      Load(fmBrowser, h.File("b.html"), () => Toolbar(fmBrowser, "Forward"));
      Assert.Equal(new[] { true, true, true, true }, BackForward(fmBrowser));

      // A new page after Back drops the forward entries.
      cmbAddress.Text = h.Page("d.html", "D", "Page D");
      Load(fmBrowser, h.File("d.html"), () => Harness.Click(fmBrowser, "buttonGo_Click"));
      Assert.Equal(new[] { true, false, true, false }, BackForward(fmBrowser));
      // Stack enumeration starts at the top, so the current page d comes first, and c, dropped by
      // the new navigation, is absent.
      Assert.Equal(new[] { "d.html", "b.html", "a.html" }, Harness.Get<Stack>(fmBrowser, "AddressStack").Cast<string>().Select(s => Path.GetFileName(new Uri(s).LocalPath)));
      Load(fmBrowser, h.File("b.html"), () => Harness.Click(fmBrowser, "menuItemBack_Click"));
      Load(fmBrowser, h.File("d.html"), () => Harness.Click(fmBrowser, "menuItemForward_Click"));

      // Home returns to the start page a. The menu's Home then reloads that same page, and Load
      // still waits for its DocumentComplete.
      Load(fmBrowser, h.File("a.html"), () => Toolbar(fmBrowser, "Home"));
      Load(fmBrowser, h.File("a.html"), () => Harness.Click(fmBrowser, "menuItemHome_Click"));
    }

    [Fact]
    public void RefreshReloadsAndStopDropsTheLoad()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("a.html", "A", "First text"));

      // Rewriting the same file changes the content behind an unchanged URL, so only a real reload
      // shows the new text.
      h.Page("a.html", "A", "Changed text");
      Load(fmBrowser, h.File("a.html"), () => Toolbar(fmBrowser, "Refresh"));
      Assert.Equal("Changed text", View(fmBrowser).Text);

      Harness.Get<ComboBox>(fmBrowser, "cmbAddress").Text = h.Page("b.html", "B", "Page B");
      Harness.Click(fmBrowser, "buttonGo_Click");
      Harness.Click(fmBrowser, "menuItemStop_Click");
      // About 300 ms of message pumping gives a load that Stop did not drop time to land; the
      // location and text must still be a's.
      for (int i = 0; i < 30; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
      Assert.Equal(Url(h.File("a.html")), Browser(fmBrowser).LocationURL);
      Assert.Equal("Changed text", View(fmBrowser).Text);
    }

    [Fact]
    public void Find_SelectsTheTextOnThePage()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("a.html", "A", "Upload the immunization file"));

      Toolbar(fmBrowser, "Find");
      Form fmFind = Application.OpenForms.Cast<Form>().First(f => f.Text == "Find");
      fmFind.Controls.OfType<TextBox>().Single().Text = "immunization";
      fmFind.Controls.OfType<Button>().Single().PerformClick();

      Assert.Equal("immunization", View(fmBrowser).SelectedText);
      // "Upload the " is 11 characters long, so the found word starts at index 11.
      Assert.Equal(11, View(fmBrowser).SelectionStart);
    }

    [Fact]
    public void PageCommands_ReachThePage()
    {
      string strPage = h.Page("a.html", "A", "Upload the immunization file");
      FormBrowser fmBrowser = h.OpenBrowser(strPage);

      Harness.Click(fmBrowser, "menuItemSelectAll_Click");
      Assert.Equal(View(fmBrowser).Text, View(fmBrowser).SelectedText);

      // The queued path answers the Save As file dialog, and the saved copy must match the source
      // text.
      h.Answers.Enqueue(h.File("saved.html"));
      Harness.Click(fmBrowser, "menuItemSaveAs_Click");
      Assert.Equal(File.ReadAllText(strPage), File.ReadAllText(h.File("saved.html")));

      h.Answers.Enqueue("OK");
      Harness.Click(fmBrowser, "menuItemProperties_Click");
      // Single also shows that Properties opened exactly one message box, which the queued OK
      // answered.
      Assert.StartsWith("Address: " + Url(strPage), h.Shown.Single());
    }

    [Fact]
    public void Open_LoadsALocalFile()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("a.html", "A", "Page A"));

      h.Answers.Enqueue(h.Page("local.html", "Local", "Local page"));
      // Ctrl+O goes through ProcessCmdKey, and the file name queued above answers the dialog that
      // the open command shows.
      Message msg = new Message();
      Load(fmBrowser, h.File("local.html"), () => Harness.Call(fmBrowser, "ProcessCmdKey", msg, Keys.Control | Keys.O));

      Assert.Equal("Local page", View(fmBrowser).Text);
    }

    [Fact]
    public void FullScreen_Toggles()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("a.html", "A", "Page A"));

      Harness.Click(fmBrowser, "menuItemFullScreen_Click");
      Assert.True(Harness.Get<MenuItem>(fmBrowser, "menuItemFullScreen").Checked);
      // Full screen hides the control's status bar; the second click must restore it and clear the
      // check.
      Assert.False(Browser(fmBrowser).StatusBar);
      Harness.Click(fmBrowser, "menuItemFullScreen_Click");
      Assert.False(Harness.Get<MenuItem>(fmBrowser, "menuItemFullScreen").Checked);
      Assert.True(Browser(fmBrowser).StatusBar);
    }

    [Fact]
    public void Close_ClosesTheBrowser()
    {
      FormBrowser fmBrowser = h.OpenBrowser(h.Page("a.html", "A", "Page A"));

      Harness.Click(fmBrowser, "menuItemClose_Click");
      // One pass of DoEvents lets any queued close work run before disposal is checked.
      Application.DoEvents();

      Assert.True(fmBrowser.IsDisposed);
    }
  }
}
