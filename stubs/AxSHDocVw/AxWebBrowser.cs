// Stand-in for AxSHDocVw, the Windows Forms wrapper of Internet Explorer's ActiveX WebBrowser
// control, which has no host here. A plain renderer: it loads http(s) and file URLs and local
// paths, shows the page's text with the markup removed in a read-only view, raises the
// control's events in IE's order after Navigate has returned, keeps its own travel log, and
// carries out Find, print, print preview, page setup, save as, properties and the clipboard
// commands on that view.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TALVEREL.Unmanaged.Prototypes;

namespace SHDocVw
{
  public enum OLECMDID
  {
    OLECMDID_SAVEAS = 4,
    OLECMDID_PRINT = 6,
    OLECMDID_PRINTPREVIEW = 7,
    OLECMDID_PAGESETUP = 8,
    OLECMDID_PROPERTIES = 10,
    OLECMDID_CUT = 11,
    OLECMDID_COPY = 12,
    OLECMDID_PASTE = 13,
    OLECMDID_SELECTALL = 17
  }

  public enum OLECMDEXECOPT
  {
    OLECMDEXECOPT_DODEFAULT = 0,
    OLECMDEXECOPT_PROMPTUSER = 1
  }
}

namespace AxSHDocVw
{
  public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
  public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
  public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
  public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
  public delegate void DWebBrowserEvents2_SetSecureLockIconEventHandler(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e);

  public class DWebBrowserEvents2_StatusTextChangeEvent
  {
    public string text;
    public DWebBrowserEvents2_StatusTextChangeEvent(string text) { this.text = text; }
  }

  /// <summary>
  /// Carries only the page and the address. The real event also has flags, target frame, post data,
  /// headers and a cancel field, so a handler here cannot cancel the navigation.
  /// </summary>
  public class DWebBrowserEvents2_BeforeNavigate2Event
  {
    public object pDisp;
    public object uRL;
    public DWebBrowserEvents2_BeforeNavigate2Event(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
  }

  public class DWebBrowserEvents2_ProgressChangeEvent
  {
    public int progress;
    public int progressMax;
    public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax) { this.progress = progress; this.progressMax = progressMax; }
  }

  public class DWebBrowserEvents2_DocumentCompleteEvent
  {
    public object pDisp;
    public object uRL;
    public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
  }

  public class DWebBrowserEvents2_SetSecureLockIconEvent
  {
    public int secureLockIcon;
    public DWebBrowserEvents2_SetSecureLockIconEvent(int secureLockIcon) { this.secureLockIcon = secureLockIcon; }
  }

  public class AxWebBrowser : Control, ISupportInitialize
  {
    private TextBox textView;
    private PrintDocument printDocument;
    private PageDocument pageDocument;
    private List<string> aHistory = new List<string>();
    private int nHistory = -1;
    private int nLoad;
    private int nPrintChar;
    private string strURL = "";
    private string strTitle = "";
    private string strSource = "";
    private string strType = "";

    public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
    public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
    public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
    public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
    public event DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIcon;

    public AxWebBrowser()
    {
      textView = new TextBox();
      textView.Multiline = true;
      textView.ReadOnly = true;
      textView.HideSelection = false;
      textView.ScrollBars = ScrollBars.Vertical;
      textView.Dock = DockStyle.Fill;
      Controls.Add(textView);
      printDocument = new PrintDocument();
      printDocument.BeginPrint += new PrintEventHandler(printDocument_BeginPrint);
      printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
    }

    public void BeginInit() { }
    public void EndInit() { }

    public AxHost.State OcxState { get; set; }
    public bool FullScreen { get; set; }
    public bool StatusBar { get; set; }
    public string LocationURL { get { return strURL; } }
    public string LocationName { get { return strTitle != "" ? strTitle : strURL; } }
    /// <summary>
    /// Gives this stub's own command target, which carries out only Find, where the real control
    /// gives the loaded page's HTML document object.
    /// </summary>
    public object Document { get { return pageDocument; } }

    //***************************************************
    // Navigation
    //***************************************************
    public void Navigate(string URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
    {
      // Flags, target frame, post data and headers are all ignored here, so every load is a plain
      // GET into this control, unlike the real control, which honours them.
      Load(URL, -1);
    }

    public void GoBack()
    {
      // With no earlier entry this silently does nothing, where the real control throws a
      // COMException.
      if (nHistory > 0) Load(aHistory[nHistory - 1], nHistory - 1);
    }

    public void GoForward()
    {
      // With no later entry this silently does nothing, where the real control throws a
      // COMException.
      if (nHistory < aHistory.Count - 1) Load(aHistory[nHistory + 1], nHistory + 1);
    }

    // Hides Control.Refresh, which WinForms calls to repaint, as the ActiveX wrapper does.
    public new void Refresh()
    {
      if (nHistory >= 0) Load(aHistory[nHistory], nHistory);
    }

    public void Stop()
    {
      // A load not yet complete is dropped when it comes back.
      nLoad++;
    }

    // nEntry is the travel log entry being revisited, or -1 for a new page.
    private void Load(string strAddress, int nEntry)
    {
      string strLocation = AbsoluteURL(strAddress);
      int nThisLoad = ++nLoad;

      if (BeforeNavigate2 != null) BeforeNavigate2(this, new DWebBrowserEvents2_BeforeNavigate2Event(this, strLocation));
      if (!IsHandleCreated) CreateHandle();
      BeginInvoke(new MethodInvoker(delegate
      {
        if (nThisLoad != nLoad) return;
        if (StatusTextChange != null) StatusTextChange(this, new DWebBrowserEvents2_StatusTextChangeEvent("Opening page " + strLocation + "..."));
        if (ProgressChange != null) ProgressChange(this, new DWebBrowserEvents2_ProgressChangeEvent(0, 100));
        ThreadPool.QueueUserWorkItem(delegate
        {
          string strPage, strPageType = "";
          try
          {
            using (WebClient wcPage = new WebClient())
            {
              wcPage.Encoding = Encoding.UTF8;
              strPage = wcPage.DownloadString(strLocation);
              if (wcPage.ResponseHeaders != null) strPageType = wcPage.ResponseHeaders["Content-Type"];
            }
          }
          catch (Exception e)
          {
            strPage = "<html><head><title>Cannot display the page</title></head><body>" + WebUtility.HtmlEncode(e.Message) + "</body></html>";
          }
          BeginInvoke(new MethodInvoker(delegate { Complete(nThisLoad, nEntry, strLocation, strPage, strPageType); }));
        });
      }));
    }

    private void Complete(int nThisLoad, int nEntry, string strLocation, string strPage, string strPageType)
    {
      Match mTitle = Regex.Match(strPage, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

      if (nThisLoad != nLoad) return;
      if (nEntry < 0)
      {
        aHistory.RemoveRange(nHistory + 1, aHistory.Count - nHistory - 1);
        aHistory.Add(strLocation);
        nEntry = aHistory.Count - 1;
      }
      nHistory = nEntry;
      strURL = strLocation;
      strSource = strPage;
      strTitle = mTitle.Success ? WebUtility.HtmlDecode(mTitle.Groups[1].Value).Trim() : "";
      // A file has no content type of its own: its markup tells.
      strType = !string.IsNullOrEmpty(strPageType) && !strLocation.StartsWith("file:") ? strPageType : (Regex.IsMatch(strPage, "<html", RegexOptions.IgnoreCase) ? "text/html" : "text/plain");
      textView.Text = PageText(strPage);
      pageDocument = new PageDocument(this);

      if (SetSecureLockIcon != null) SetSecureLockIcon(this, new DWebBrowserEvents2_SetSecureLockIconEvent(strLocation.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? 6 : 0));
      if (ProgressChange != null) ProgressChange(this, new DWebBrowserEvents2_ProgressChangeEvent(100, 100));
      if (StatusTextChange != null) StatusTextChange(this, new DWebBrowserEvents2_StatusTextChangeEvent("Done"));
      if (DocumentComplete != null) DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(this, strLocation));
    }

    // A URL stays as it is; a path becomes its file:/// URL; anything else is taken as a web address.
    private static string AbsoluteURL(string strAddress)
    {
      strAddress = strAddress.Trim();
      if (Regex.IsMatch(strAddress, "^[a-zA-Z][a-zA-Z0-9+.-]+:")) return new Uri(strAddress).AbsoluteUri;
      if (File.Exists(strAddress) || Directory.Exists(strAddress)) return new Uri(Path.GetFullPath(strAddress)).AbsoluteUri;
      return new Uri("http://" + strAddress).AbsoluteUri;
    }

    // The page's text: scripts, styles and tags removed, line breaks kept at block ends.
    private static string PageText(string strPage)
    {
      string strText = Regex.Replace(strPage, "<(script|style)[^>]*>.*?</\\1>|<title[^>]*>.*?</title>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      strText = Regex.Replace(strText, "<(br|/p|/div|/tr|/li|/h[1-6]|/table|/form)[^>]*>", "\n", RegexOptions.IgnoreCase);
      strText = Regex.Replace(strText, "<[^>]*>", "");
      strText = WebUtility.HtmlDecode(strText);
      strText = Regex.Replace(strText, "[ \t]*\r?\n[ \t\r\n]*", "\n").Trim();
      return strText.Replace("\n", "\r\n");
    }

    //***************************************************
    // Commands
    //***************************************************
    public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
    {
      switch (cmdID)
      {
        case SHDocVw.OLECMDID.OLECMDID_PRINT:
          if (cmdexecopt == SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER)
          {
            using (PrintDialog dlgPrint = new PrintDialog())
            {
              dlgPrint.Document = printDocument;
              if (dlgPrint.ShowDialog(this) != DialogResult.OK) break;
            }
          }
          printDocument.PrintController = new StandardPrintController();
          printDocument.Print();
          break;
        case SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW:
          using (PrintPreviewDialog dlgPreview = new PrintPreviewDialog())
          {
            printDocument.PrintController = new StandardPrintController();
            dlgPreview.Document = printDocument;
            dlgPreview.ShowDialog(this);
          }
          break;
        case SHDocVw.OLECMDID.OLECMDID_PAGESETUP:
          using (PageSetupDialog dlgSetup = new PageSetupDialog())
          {
            dlgSetup.Document = printDocument;
            dlgSetup.ShowDialog(this);
          }
          break;
        case SHDocVw.OLECMDID.OLECMDID_SAVEAS:
          using (SaveFileDialog dlgSave = new SaveFileDialog())
          {
            dlgSave.Filter = "Web Page (*.htm;*.html)|*.htm;*.html|All Files (*.*)|*.*";
            dlgSave.FileName = Path.GetFileName(new Uri(strURL).LocalPath);
            if (dlgSave.ShowDialog(this) == DialogResult.OK) File.WriteAllText(dlgSave.FileName, strSource);
          }
          break;
        case SHDocVw.OLECMDID.OLECMDID_PROPERTIES:
          MessageBox.Show(this, "Address: " + strURL + "\r\nType: " + strType + "\r\nSize: " + Encoding.UTF8.GetByteCount(strSource) + " bytes", "Properties");
          break;
        case SHDocVw.OLECMDID.OLECMDID_CUT:
          textView.Cut();
          break;
        case SHDocVw.OLECMDID.OLECMDID_COPY:
          textView.Copy();
          break;
        case SHDocVw.OLECMDID.OLECMDID_PASTE:
          textView.Paste();
          break;
        case SHDocVw.OLECMDID.OLECMDID_SELECTALL:
          textView.SelectAll();
          break;
      }
    }

    private void printDocument_BeginPrint(object sender, PrintEventArgs e)
    {
      nPrintChar = 0;
    }

    // Prints the view's text within the margins, as much as fits on each page.
    private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
    {
      string strRest = textView.Text.Substring(nPrintChar);
      // The margins are in hundredths of an inch; the page is drawn in points.
      RectangleF rcPage = new RectangleF(e.MarginBounds.Left * 0.72f, e.MarginBounds.Top * 0.72f, e.MarginBounds.Width * 0.72f, e.MarginBounds.Height * 0.72f);
      int nChars, nLines;

      e.Graphics.PageUnit = GraphicsUnit.Point;
      e.Graphics.MeasureString(strRest, textView.Font, rcPage.Size, StringFormat.GenericTypographic, out nChars, out nLines);
      e.Graphics.DrawString(strRest, textView.Font, Brushes.Black, rcPage, StringFormat.GenericTypographic);
      nPrintChar += nChars;
      e.HasMorePages = nPrintChar < textView.TextLength;
    }

    //***************************************************
    // Find on this page
    //***************************************************
    private void FindNext(string strFind)
    {
      int nStart = textView.SelectionStart + textView.SelectionLength;
      int nFound = strFind == "" ? -1 : textView.Text.IndexOf(strFind, Math.Min(nStart, textView.TextLength), StringComparison.OrdinalIgnoreCase);

      if (nFound < 0 && strFind != "") nFound = textView.Text.IndexOf(strFind, StringComparison.OrdinalIgnoreCase);
      if (nFound < 0)
      {
        MessageBox.Show(this, "Cannot find \"" + strFind + "\".", "Find");
        return;
      }
      textView.Select(nFound, strFind.Length);
      textView.ScrollToCaret();
    }

    private void ShowFind()
    {
      Form frmFind = new Form();
      TextBox textFind = new TextBox();
      Button buttonFind = new Button();

      frmFind.Text = "Find";
      frmFind.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      frmFind.ClientSize = new Size(320, 40);
      frmFind.StartPosition = FormStartPosition.CenterParent;
      textFind.SetBounds(8, 10, 216, 20);
      buttonFind.SetBounds(232, 8, 80, 24);
      buttonFind.Text = "Find Next";
      buttonFind.Click += delegate { FindNext(textFind.Text); };
      frmFind.AcceptButton = buttonFind;
      frmFind.Controls.Add(textFind);
      frmFind.Controls.Add(buttonFind);
      frmFind.Show(FindForm());
    }

    // The loaded page as a command target: command 1 of the MSHTML group is Find.
    private class PageDocument : ComImport.IOleCommandTarget
    {
      private static readonly Guid cmdGroup = new Guid("ED016940-BD5B-11CF-BA4E-00C04FD70816");
      private AxWebBrowser wbOwner;

      public PageDocument(AxWebBrowser wbOwner) { this.wbOwner = wbOwner; }

      public void QueryStatus(ref Guid pguidCmdGroup, uint cCmds, IntPtr prgCmds, IntPtr pCmdText)
      {
        // Always throws in this stub, where the MSHTML document reports the status of each command
        // asked about.
        throw new NotSupportedException();
      }

      public void Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut)
      {
        if (pguidCmdGroup != cmdGroup || nCmdID != 1) throw new NotSupportedException("Command " + nCmdID + " is not supported.");
        wbOwner.ShowFind();
      }
    }
  }
}
