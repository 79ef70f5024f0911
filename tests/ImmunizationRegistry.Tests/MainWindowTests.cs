using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ImmunizationRegistry.Tests
{
  public class MainWindowTests : IDisposable
  {
    private Harness h = new Harness();

    public void Dispose() { h.Dispose(); }

    [Fact]
    public void Start_ShowsTheSettings()
    {
      h.Settings("UploadSite=" + h.File("upload.html") + "\nMaxAge=30\nAfterDate=03/04/2025\nAfterTime=13:05:06");
      frmMain fmMain = h.OpenMain();

      Assert.Equal("30", Harness.Get<NumericUpDown>(fmMain, "txtMaxAge").Text);
      Assert.Equal("Last exported on " + new DateTime(2025, 3, 4).ToString("D") + " at 1:05:06 PM", Harness.Get<Label>(fmMain, "labelExportDate").Text);
      Assert.Equal(h.Export, Harness.Get<TextBox>(fmMain, "textExportFile").Text);
      Assert.True(Harness.Get<Button>(fmMain, "buttonUpload").Enabled);
    }
  }
}
