/*
 * Runs the browser window's File and Edit menu commands and printing through the embedded web
 * control's command execution, and keeps the File Open shortcut working while that menu item is
 * hidden. Every command goes through WBExec, which turns a failing command into a message box
 * instead of letting the exception leave the handler.
 */
using System;
using System.Windows.Forms;

namespace ImmunizationRegistry
{
  public partial class FormBrowser
  {
    //***************************************************
    // Browser command method
    //***************************************************
    private void WBExec(SHDocVw.OLECMDID nCommand, SHDocVw.OLECMDEXECOPT nOption)
    {
      // ExecWB takes its input and output arguments by reference, so one null local serves as
      // both, and nothing is read back from it afterwards.
      object nothing = null;
      try
      {
        // The command is handed to the browser, which shows its own dialog where it has one.
        WebBrowser.ExecWB(nCommand, nOption, ref nothing, ref nothing);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }

    //***************************************************
    // Print method
    //***************************************************
    public void WBPrint()
    {
      // Unlike the menu commands below, printing asks for the print dialog explicitly rather than
      // leaving that choice to the control's default.
      WBExec(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER);
    }

    //***************************************************
    // Shortcut of the hidden File > Open item
    //***************************************************
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Windows still takes the shortcut of a hidden menu item; Mono does not.
      if (keyData == (Keys)menuItemOpen.Shortcut && !menuItemOpen.Visible)
      {
        // The Shortcut value is cast to Keys, so only the exact combination, modifiers included,
        // reaches here. Returning true marks the key as handled, so the base class does not
        // process it further.
        WBOpen();
        return true;
      }
      // Any other key, or the shortcut while the item is visible, takes the normal route, which
      // includes the menu's own shortcuts.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    //***************************************************
    // File and Edit menu items
    //***************************************************
    private void menuItemSaveAs_Click(object sender, System.EventArgs e)
    {
      // DODEFAULT leaves it to the control whether a dialog appears; the tests answer the Save As
      // file dialog that opens here.
      WBExec(SHDocVw.OLECMDID.OLECMDID_SAVEAS, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemPageSetup_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_PAGESETUP, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemPrintPreview_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemProperties_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_PROPERTIES, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemCut_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_CUT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemCopy_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_COPY, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemPaste_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_PASTE, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }

    private void menuItemSelectAll_Click(object sender, System.EventArgs e)
    {
      WBExec(SHDocVw.OLECMDID.OLECMDID_SELECTALL, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
    }
  }
}
