using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Microsoft.Win32;
using TALVEREL.Unmanaged.Prototypes;
using TALVEREL.Unmanaged.Structures;

namespace ImmunizationRegistry {
   /// <summary>
   /// Summary description for frmMain.
   /// </summary>
   public class frmMain : System.Windows.Forms.Form {
		// Interface thread messages
		private const int WM_INTERFACE_TERM = 1025;
		private const int WM_INTERFACE_END_SESSION = 1026;
		// Interface progress messages
		private const int MSG_REPORT_LIMIT = 1114;
		private const int MSG_TOTAL = 1119;
		private const int MSG_STARTED = 1122;
		private const int MSG_ENDED = 1123;
		private const int MSG_PASSED = 1126;
		private const int MSG_FAILED = 1127;
		private const int MSG_PARTIAL = 1128;
		// Threading variables
		private TALVEREL.Unmanaged.Structures.UpdateProgressCallBack myUpdateProgress;
		// Standard Variables
		private string	strConfigFileName;
		private	string	strUploadURL;
		private	string	strUploadExecution;
		private string	strInterfaceDescription;
		private	string	strInterfaceName;
		private	string	strExportFile;
		private int		nTotal;
		private	int		nProcessed;
		private int		nSuccessful;
		private int		nUnsuccessful;
		private int		nPartial;
		private float	fStatus;
		private bool	bRunning;
		private bool	bCancelled;
		private DateTime cDateAfter;
		private DateTime cTimeAfter;
		private DateTime cTimeStarted;
		private DateTime cTimeEnded;
		private System.Windows.Forms.NumericUpDown txtMaxAge;
		private System.Windows.Forms.DateTimePicker dtpDateAfter;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button buttonCancel;
		private System.Threading.Thread threadExecution;
		private System.Windows.Forms.Button buttonExport;
		private System.Windows.Forms.TextBox textExportFile;
		private System.Windows.Forms.Button buttonBrowse;
		private int nThreadID;
		private System.Drawing.Color clrFocus;
		private System.Drawing.Color clrLostFocus;
		private System.Windows.Forms.StatusBarPanel sbpStatus;
		private System.Windows.Forms.StatusBarPanel sbpProgress;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelMaxAge;
		private System.Windows.Forms.Label labelDateAfter;
		private System.Windows.Forms.Label labelMonths;
		private System.Windows.Forms.Label labelExportFile;
		private System.Windows.Forms.Button buttonUpload;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.ImageList imageList;
		private System.Drawing.Color clrError;
		private System.Windows.Forms.DateTimePicker dtpTimeAfter;
		private System.Windows.Forms.Label labelExportDate;
      // Add Case Variables Here
      //{tag_orb_insert_start,200} Do not remove or modify this tag until Insertion is complete.
      private System.Int32 nIndex;
      //{tag_orb_insert_end,200}
	  
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The components container owns the image list and disposes it along with the
				// form.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.buttonExport = new System.Windows.Forms.Button();
			this.txtMaxAge = new System.Windows.Forms.NumericUpDown();
			this.dtpDateAfter = new System.Windows.Forms.DateTimePicker();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.sbpStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpProgress = new System.Windows.Forms.StatusBarPanel();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textExportFile = new System.Windows.Forms.TextBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.labelMaxAge = new System.Windows.Forms.Label();
			this.labelDateAfter = new System.Windows.Forms.Label();
			this.labelMonths = new System.Windows.Forms.Label();
			this.labelExportFile = new System.Windows.Forms.Label();
			this.buttonUpload = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.dtpTimeAfter = new System.Windows.Forms.DateTimePicker();
			this.labelExportDate = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxAge)).BeginInit();
			this.statusBar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonExport
			// 
			this.buttonExport.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonExport.Location = new System.Drawing.Point(8, 160);
			this.buttonExport.Name = "buttonExport";
			this.buttonExport.Size = new System.Drawing.Size(64, 20);
			this.buttonExport.TabIndex = 0;
			this.buttonExport.Text = "Export";
			this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
			// 
			// txtMaxAge
			// 
			this.txtMaxAge.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtMaxAge.Location = new System.Drawing.Point(160, 8);
			this.txtMaxAge.Maximum = new decimal(new int[] {2700, 0, 0, 0});
			this.txtMaxAge.Name = "txtMaxAge";
			this.txtMaxAge.Size = new System.Drawing.Size(48, 20);
			this.txtMaxAge.TabIndex = 3;
			// 
			// dtpDateAfter
			// 
			this.dtpDateAfter.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpDateAfter.Location = new System.Drawing.Point(160, 64);
			this.dtpDateAfter.Name = "dtpDateAfter";
			this.dtpDateAfter.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.dtpDateAfter.Size = new System.Drawing.Size(96, 20);
			this.dtpDateAfter.TabIndex = 4;
			// 
			// statusBar
			// 
			this.statusBar.Controls.Add(this.progressBar);
			this.statusBar.Location = new System.Drawing.Point(0, 197);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {this.sbpStatus, this.sbpProgress});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(488, 22);
			this.statusBar.TabIndex = 5;
			this.statusBar.Text = "statusBar";
			this.statusBar.Resize += new System.EventHandler(this.statusBar_Resize);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(252, 2);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(222, 20);
			this.progressBar.TabIndex = 9;
			// 
			// sbpStatus
			// 
			this.sbpStatus.MinWidth = 250;
			this.sbpStatus.Text = "Ready.";
			this.sbpStatus.Width = 250;
			// 
			// sbpProgress
			// 
			this.sbpProgress.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpProgress.Width = 222;
			// 
			// buttonCancel
			// 
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonCancel.Location = new System.Drawing.Point(168, 160);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(64, 20);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "E&xit";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// textExportFile
			// 
			this.textExportFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textExportFile.Location = new System.Drawing.Point(8, 128);
			this.textExportFile.Name = "textExportFile";
			this.textExportFile.ReadOnly = true;
			this.textExportFile.Size = new System.Drawing.Size(392, 20);
			this.textExportFile.TabIndex = 7;
			this.textExportFile.Text = "";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonBrowse.Location = new System.Drawing.Point(408, 128);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(64, 20);
			this.buttonBrowse.TabIndex = 8;
			this.buttonBrowse.Text = "&Browse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// labelMaxAge
			// 
			this.labelMaxAge.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelMaxAge.Location = new System.Drawing.Point(8, 8);
			this.labelMaxAge.Name = "labelMaxAge";
			this.labelMaxAge.Size = new System.Drawing.Size(152, 16);
			this.labelMaxAge.TabIndex = 9;
			this.labelMaxAge.Text = "Maximum Patient Age:";
			// 
			// labelDateAfter
			// 
			this.labelDateAfter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelDateAfter.Location = new System.Drawing.Point(8, 64);
			this.labelDateAfter.Name = "labelDateAfter";
			this.labelDateAfter.Size = new System.Drawing.Size(136, 16);
			this.labelDateAfter.TabIndex = 9;
			this.labelDateAfter.Text = "Immunizations After:";
			// 
			// labelMonths
			// 
			this.labelMonths.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelMonths.Location = new System.Drawing.Point(216, 8);
			this.labelMonths.Name = "labelMonths";
			this.labelMonths.Size = new System.Drawing.Size(56, 16);
			this.labelMonths.TabIndex = 9;
			this.labelMonths.Text = "Months";
			// 
			// labelExportFile
			// 
			this.labelExportFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelExportFile.Location = new System.Drawing.Point(8, 104);
			this.labelExportFile.Name = "labelExportFile";
			this.labelExportFile.Size = new System.Drawing.Size(136, 16);
			this.labelExportFile.TabIndex = 9;
			this.labelExportFile.Text = "Export File Name:";
			// 
			// buttonUpload
			// 
			this.buttonUpload.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonUpload.Location = new System.Drawing.Point(88, 160);
			this.buttonUpload.Name = "buttonUpload";
			this.buttonUpload.Size = new System.Drawing.Size(64, 20);
			this.buttonUpload.TabIndex = 0;
			this.buttonUpload.Text = "&Upload";
			this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// dtpTimeAfter
			// 
			this.dtpTimeAfter.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpTimeAfter.Location = new System.Drawing.Point(264, 64);
			this.dtpTimeAfter.Name = "dtpTimeAfter";
			this.dtpTimeAfter.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.dtpTimeAfter.ShowUpDown = true;
			this.dtpTimeAfter.Size = new System.Drawing.Size(96, 20);
			this.dtpTimeAfter.TabIndex = 4;
			// 
			// labelExportDate
			// 
			this.labelExportDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelExportDate.Location = new System.Drawing.Point(8, 40);
			this.labelExportDate.Name = "labelExportDate";
			this.labelExportDate.Size = new System.Drawing.Size(472, 16);
			this.labelExportDate.TabIndex = 10;
			this.labelExportDate.Text = "Last Export run  Friday, December 9, 2005 at 11:01:34 AM";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 219);
			this.Controls.Add(this.labelExportDate);
			this.Controls.Add(this.labelMaxAge);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.textExportFile);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.dtpDateAfter);
			this.Controls.Add(this.txtMaxAge);
			this.Controls.Add(this.buttonExport);
			this.Controls.Add(this.labelDateAfter);
			this.Controls.Add(this.labelMonths);
			this.Controls.Add(this.labelExportFile);
			this.Controls.Add(this.buttonUpload);
			this.Controls.Add(this.dtpTimeAfter);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PPConnect - Immunization Registry Export";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			((System.ComponentModel.ISupportInitialize)(this.txtMaxAge)).EndInit();
			this.statusBar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).EndInit();
			this.ResumeLayout(false);

		}
      #endregion

		/// <summary>
		/// Ready uses 6 while the other states use 1 to 3, so these values are not a contiguous
		/// range.
		/// </summary>
		public enum ProcessIcon {
			Ready = 6,
			Connected = 1,
			Processing = 2,
			ShuttingDown = 3
		}
		
      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      /// <param name = args></param>
		[STAThread]
		static void Main(string[] args) {
			// A single command-line argument is taken as the ini path. Any other count falls back
			// to the default lookup.
			if (args.Length == 1)
				Application.Run(new frmMain(args[0]));
			else
				Application.Run(new frmMain(""));
		}

      /// <summary>
      /// Initialize the Form
      /// </summary>
      /// <returns></returns>
      /// <param name = iniFile></param>
		public frmMain(string iniFile) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		
			//
			// Standard Local Variables
			System.Text.StringBuilder	sbValue	 = new StringBuilder(256);
				
         //******************************
			// Define Local Variables	
			//******************************
			//{tag_orb_insert_start,188} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,188}
			//******************************
			// Set Default Variables
			//******************************
			bRunning = false;
			nTotal = 0;
			nProcessed = 0;
			nPartial = 0;
			nSuccessful = 0;
			nUnsuccessful = 0;
			//{tag_orb_insert_start,189} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,189}
				
			if (iniFile != "")
				strConfigFileName = iniFile;
			else
				strConfigFileName = Directory.GetCurrentDirectory() + "\\Immunization_Snd.ini";
				
			// If neither the given path nor the current-directory ini exists, this fixed path is
			// used whether or not it exists. Reads from a missing file return the "" defaults.
			if (!File.Exists(strConfigFileName)) {
				strConfigFileName = "C:\\Interface\\Immunizations\\Immunization_Snd.ini";
			}
			
			// Each value read through the 256-character buffer is limited to 255 characters.
			Kernel32.GetPrivateProfileString("ImmunizationInfo", "UploadSite", "", sbValue, 256, strConfigFileName);
			strUploadURL = sbValue.ToString();
			Kernel32.GetPrivateProfileString("ImmunizationInfo", "Execute", "", sbValue, 256, strConfigFileName);
			strUploadExecution = sbValue.ToString();
			Kernel32.GetPrivateProfileString("Interface", "Name", "", sbValue, 256, strConfigFileName);
			strInterfaceName = sbValue.ToString();
			Kernel32.GetPrivateProfileString("Interface", "Description", "", sbValue, 256, strConfigFileName);
			strInterfaceDescription = sbValue.ToString();
			clrFocus = Color.White;
			clrLostFocus = Color.LemonChiffon;
			clrError = Color.LightPink;
			
			// Read File Name
			Kernel32.GetPrivateProfileString("Immunization Set", "Connection", "", sbValue, 256, strConfigFileName);
			// The file name is found in two steps. Connection names a section, and File is read
			// from that section. The buffer's text is taken before the call reuses it.
			Kernel32.GetPrivateProfileString(sbValue.ToString(), "File", "", sbValue, 256, strConfigFileName);
			textExportFile.Text = sbValue.ToString();
		}
      /// <summary>
      /// Initialize the Form
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void frmMain_Load(object sender, System.EventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
         System.Text.StringBuilder	sbValue = new StringBuilder(256);
			string strMessage = "";
			tvbPerror lpPerror = new tvbPerror();

			Cursor = Cursors.AppStarting;
			//******************************
			// Define Local Variables	
			//******************************
			//{tag_orb_insert_start,183} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,183}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,184} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,184}
					
			// Open Database 
			SetIcon(ProcessIcon.Processing);
			InstallDialog.PP_ShowProgressBar("Opening Database", 158, 0, 0, 0, 0);
			// The database is opened once per form and closed in frmMain_Closing.
			InterfaceEngine.OpenDLLDatabase(ref lpPerror);
			InstallDialog.PP_HideProgressBar();
			
			Kernel32.GetPrivateProfileString("ImmunizationInfo", "MaxAge", "", sbValue, 256, strConfigFileName);
			// An empty read leaves the builder empty, so Append yields just "24", the default
			// maximum age.
			if (sbValue.ToString() == "")
				sbValue.Append("24");
			txtMaxAge.Text = sbValue.ToString();
			
			Kernel32.GetPrivateProfileString("ImmunizationInfo", "AfterDate", "", sbValue, 256, strConfigFileName);
			// With no stored date, the picker defaults to 12/31/1849, the earliest date the export
			// check allows, and the label reports that nothing was exported before.
			if (sbValue.ToString() == "")
				sbValue.Append(DateTime.Now.ToString("12/31/1849"));
			else
				strMessage = "Last exported on "+DateTime.Parse(sbValue.ToString()).ToString("D");
			dtpDateAfter.Value = DateTime.Parse(sbValue.ToString());
			
			Kernel32.GetPrivateProfileString("ImmunizationInfo", "AfterTime", "", sbValue, 256, strConfigFileName);
			if (sbValue.ToString() == "")
				sbValue.Append("12:00:00 AM");
			else
				if (strMessage != "")
					strMessage = strMessage+" at "+ DateTime.Parse(sbValue.ToString()).ToString("h:mm:ss tt");
			dtpTimeAfter.Value = DateTime.Parse(sbValue.ToString());
			
			if (strMessage == "")
				strMessage = "No immunizations have been previously exported.";
			labelExportDate.Text = strMessage;
			
			AssignControlAttributes(this);
			
			// The progress bar is placed by hand over the second status panel. statusBar_Resize
			// repeats this layout.
			progressBar.Top = 2;
			progressBar.Left = sbpStatus.Width+2;
			progressBar.Width = sbpProgress.Width-2;
			progressBar.Height = statusBar.Height-2;
			progressBar.Visible = false;
			SetIcon(ProcessIcon.Ready);

			// Upload stays enabled when either a URL or an external program is configured.
			if ((strUploadURL == "")&&(strUploadExecution == ""))
				buttonUpload.Enabled = false;
				
			Cursor = Cursors.Default;
		}

      /// <summary>
      /// Terminate the Form
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			//******************************
			//{tag_orb_insert_start,193} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,193}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,194} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,194}
						
			SetIcon(ProcessIcon.ShuttingDown);
			InterfaceEngine.CloseDLLDatabase();
		}

      /// <summary>
      /// Export button clicked
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void buttonExport_Click(object sender, System.EventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			//******************************
			bool bContinue = true;
			bool bNotInFuture;
			bool bNotTooEarly;
			string strExportDate;
			//{tag_orb_insert_start,198} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,198}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,199} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,199}
						
			if (!bRunning) {
				// Check Date;
				bNotInFuture = dtpDateAfter.Value.CompareTo(DateTime.Now) <= 0;
				bNotTooEarly = dtpDateAfter.Value.CompareTo(new DateTime(1849, 12, 31)) >= 0;
				if (bNotTooEarly && bNotInFuture) {
					strExportFile = textExportFile.Text;
					strExportDate = string.Format("{0:yyyyMMdd}", DateTime.Now);
					// The token %Y%m%d in the chosen name is replaced by today's date as eight
					// digits yyyyMMdd, so each day writes a separate file.
					strExportFile = strExportFile.Replace("%Y%m%d", strExportDate);
					// Check File - if it exists, ask about replacing
					if (File.Exists(strExportFile)) {
						bContinue = false;
						if (MessageBox.Show("File '"+strExportFile+"' already exists.  File will be overwritten.\r\n"
							+"Continue?", "File exists", MessageBoxButtons.OKCancel) == DialogResult.OK) {
							// The file is checked again after deleting it, and the export goes
							// ahead only if it is really gone.
							try {
								File.Delete(strExportFile);
							} catch {
							}
							if (!File.Exists(strExportFile))
								bContinue = true;
							else
								MessageBox.Show("Unable to delete file '"+strExportFile+"'.\r\n"
									+"Please choose a different file name.");
						}
					}
					if (bContinue) {
						Cursor = Cursors.AppStarting;
						bCancelled = false;
						SetIcon(ProcessIcon.Connected);
						// The export runs on its own thread, so the UI stays responsive and Cancel
						// can be handled.
						threadExecution = new System.Threading.Thread(new System.Threading.ThreadStart(StartInterface));
						threadExecution.Start();
					}
				} else {
					if (!bNotTooEarly)
						MessageBox.Show("Immunization After Date must be no earlier than 12/31/1849");
				}
			} else
				MessageBox.Show("Cannot export while currently processing.");
		}
      /// <summary>
      /// The Exit button was clicked
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void buttonCancel_Click(object sender, System.EventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			short nAttempts = 0;
			//{tag_orb_insert_start,195} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,195}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,196} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,196}
						
			if (bRunning) {
				// Set Cancelled flag				
				bCancelled = true;
				sbpStatus.Text = "Cancelling Export.";
				// Cancel first asks the engine to end its session. It then waits up to ten polls
				// of 500 ms, about 5 seconds, and only then posts the hard terminate message.
				User32.PostThreadMessage(nThreadID, WM_INTERFACE_END_SESSION, 0, 0);
				Cursor = Cursors.WaitCursor;
				// Give interface time to shutdown nicely
				while ((bRunning)&&(nAttempts < 10)) {
					// DoEvents around the sleep lets the callback's MSG_ENDED be handled, so
					// bRunning can clear during the wait.
					Application.DoEvents();
					System.Threading.Thread.Sleep(500);
					Application.DoEvents();
					nAttempts++;
				}
				if (bRunning) {
					User32.PostThreadMessage(nThreadID, WM_INTERFACE_TERM, 0, 0);
					// After a forced terminate the flag is cleared here, because no MSG_ENDED is
					// counted on to do it.
					bRunning = false;
				}
				sbpStatus.Text = "Export cancelled.";
				// Remove the Export File
				if (File.Exists(strExportFile)) {
					try {
						File.Delete(strExportFile);
					} catch {
						MessageBox.Show("Unable to delete cancelled export file '"+strExportFile+"'.");
					}
				}
				progressBar.Visible = false;
				buttonCancel.Text = "E&xit";
				SetIcon(ProcessIcon.Ready);
				Cursor = Cursors.Default;
			} else
				Close();
		}
      /// <summary>
      /// The Browse button was clicked
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void buttonBrowse_Click(object sender, System.EventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			//{tag_orb_insert_start,201} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,201}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,202} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,202}
						
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.DefaultExt = ".txt";
			saveFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			saveFileDialog.FilterIndex = 0;
			saveFileDialog.InitialDirectory = Path.GetDirectoryName(textExportFile.Text);
			saveFileDialog.FileName = Path.GetFileName(textExportFile.Text);
			saveFileDialog.OverwritePrompt = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
				textExportFile.Text = saveFileDialog.FileName;
		}

      /// <summary>
      /// Upload button was clicked
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void buttonUpload_Click(object sender, System.EventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			//{tag_orb_insert_start,200} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,200}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,201} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,201}
						
			if (strUploadURL != "") {
				// A configured URL takes precedence over the external program.
				UploadFiles("");
			} else {
				System.Diagnostics.Process.Start(strUploadExecution);
			}
		}

      /// <summary>
      /// Executed when the form is resized
      /// </summary>
      /// <returns></returns>
      /// <param name = sender></param>
      /// <param name = e></param>
		private void statusBar_Resize(object sender, System.EventArgs e) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			//{tag_orb_insert_start,210} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,210}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,211} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,211}
						
			progressBar.Top = 2;
			progressBar.Left = sbpStatus.Width+2;
			progressBar.Width = sbpProgress.Width-2;
			progressBar.Height = statusBar.Height-2;
		}
      /// <summary>
      /// Used to start and configure the interface thead
      /// </summary>
      /// <returns></returns>
		public void StartInterface() {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			System.Text.StringBuilder	sbConnection = new StringBuilder(256);
			StInterfaceInfo		tvInterface = new StInterfaceInfo();
			StInterfaceSet		tvSet;
			IntPtr lpSet;
			//{tag_orb_insert_start,198} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,198}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,199} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,199}
						
			nThreadID = AppDomain.GetCurrentThreadId();
			// The delegate is held in a field because native code keeps calling it. A delegate
			// held only by a local could be collected while native code still uses it.
			myUpdateProgress = new UpdateProgressCallBack(this.UpdateProgress);
			tvInterface.pUpdateParent = myUpdateProgress;
			// The engine is configured for a single set. The progress callback is enabled by
			// bGetProgress being 1.
			tvInterface.uShutdownTime = 200;
			tvInterface.liNumberSets = 1;
			tvInterface.szConfigFile = strConfigFileName;
			tvInterface.bGetProgress = 1;
			tvSet = new StInterfaceSet();
			// The set structure is copied into unmanaged memory, and the engine receives only the
			// pointer to it.
			lpSet = Marshal.AllocCoTaskMem(Marshal.SizeOf(tvSet));
			Marshal.StructureToPtr(tvSet, lpSet, false);
			tvInterface.pstSet = lpSet;

			// Save File Name
			// The window's fields are read on the window's thread, not the engine's.
			Invoke(new MethodInvoker(delegate {
				Kernel32.WritePrivateProfileString("ImmunizationInfo", "MaxAge", txtMaxAge.Text, strConfigFileName);
				// The filters are saved before the engine starts, so the engine reads them from the
				// same ini file.
				Kernel32.WritePrivateProfileString("ImmunizationInfo", "AfterDate", dtpDateAfter.Value.ToString("MM/dd/yyyy"), strConfigFileName);
				// The time is stored in 24-hour form so it parses back on load whatever the UI
				// culture's AM/PM setting.
				Kernel32.WritePrivateProfileString("ImmunizationInfo", "AfterTime", DateTime.Parse(dtpTimeAfter.Text).ToString("HH:mm:ss"), strConfigFileName);
				// The file name is written under the section named by Connection, the same two-step
				// lookup the constructor reads from.
				Kernel32.GetPrivateProfileString("Immunization Set", "Connection", "", sbConnection, 256, strConfigFileName);
				Kernel32.WritePrivateProfileString(sbConnection.ToString(), "File", textExportFile.Text, strConfigFileName);
			}));
			// Run interface
			InterfaceEngine.StartStandardInterface(ref tvInterface);
			Marshal.FreeCoTaskMem(lpSet);
		}
      /// <summary>
      /// Used to display information from the interface thread
      /// </summary>
      /// <returns></returns>
      /// <param name = liMessage></param>
      /// <param name = strMessage></param>
		public void UpdateProgress(int liMessage, string strMessage) {
			// The engine calls from its own thread, and the window is only updated on its own.
			if (InvokeRequired) {
				Invoke(myUpdateProgress, new object[] {liMessage, strMessage});
				return;
			}
			//
			// Standard Local Variables
			// Default Local Variables
			StReportInfo tvReport = new StReportInfo();
			
			//******************************
			// Define Local Variables	
			string	strEndDate;
			string	strEndTime;
			//{tag_orb_insert_start,194} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,194}
			//******************************
			// Set Default Variables
			//******************************
			try {
				//{tag_orb_insert_start,195} Do not remove or modify this tag until Insertion is complete.
				//{tag_orb_insert_end,195}
				// A null message skips parsing, so tvReport keeps its default fields. MSG_TOTAL
				// would then have no comment to convert, and the catch below would swallow that.
				if (strMessage != null)
					GetReportInfo(strMessage, ref tvReport);
				//{tag_orb_insert_start,196} Do not remove or modify this tag until Insertion is complete.
				//{tag_orb_insert_end,196}
				switch (liMessage) {
					case MSG_PASSED:
						nProcessed++;
						nSuccessful++;
						progressBar.PerformStep();
						// This is float division, so a zero nTotal gives infinity or NaN rather
						// than an exception. For example, 37 processed of 50 gives 0.74, shown as
						// 74%.
						fStatus = Convert.ToSingle(nProcessed) / Convert.ToSingle(nTotal);
						sbpStatus.Text = "Processing "+Convert.ToString(nProcessed)+" of "+Convert.ToString(nTotal)+"\r\nProgress - "+Convert.ToString((int)(fStatus*100))+"%";
						break;
					case MSG_FAILED:
						nProcessed++;
						nUnsuccessful++;
						progressBar.PerformStep();
						fStatus = Convert.ToSingle(nProcessed) / Convert.ToSingle(nTotal);
						sbpStatus.Text = "Processing "+Convert.ToString(nProcessed)+" of "+Convert.ToString(nTotal)+"\r\nProgress - "+Convert.ToString((int)(fStatus*100))+"%";
						break;
					case MSG_PARTIAL:
						nProcessed++;
						nPartial++;
						progressBar.PerformStep();
						fStatus = Convert.ToSingle(nProcessed) / Convert.ToSingle(nTotal);
						sbpStatus.Text = "Processing "+Convert.ToString(nProcessed)+" of "+Convert.ToString(nTotal)+"\r\nProgress - "+Convert.ToString((int)(fStatus*100))+"%";
						break;
					case MSG_STARTED:
						//{tag_orb_insert_start,198} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,198}
						bRunning = true;
						buttonCancel.Text = "&Cancel";
						nTotal = 0;
						nProcessed = 0;
						nPartial = 0;
						nSuccessful = 0;
						nUnsuccessful = 0;
						//{tag_orb_insert_start,199} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,199}
						cTimeStarted = System.DateTime.Now;
						cTimeEnded = System.DateTime.Now;
						
						//{tag_orb_insert_start,200} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,200}
						sbpStatus.Text = "Initializing";
						Cursor = Cursors.AppStarting;
						break;
					case MSG_ENDED:
						//{tag_orb_insert_start,201} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,201}
						if (bRunning) {
							bRunning = false;
							//{tag_orb_insert_start,202} Do not remove or modify this tag until Insertion is complete.
							//{tag_orb_insert_end,202}
							strEndDate = cTimeStarted.ToString("MM/dd/yyyy");
							strEndTime = cTimeStarted.ToString("HH:mm:ss");
							//{tag_orb_insert_start,203} Do not remove or modify this tag until Insertion is complete.
							//{tag_orb_insert_end,203}
							Kernel32.WritePrivateProfileString("ImmunizationInfo", "AfterDate", strEndDate, strConfigFileName);
							Kernel32.WritePrivateProfileString("ImmunizationInfo", "AfterTime", strEndTime, strConfigFileName);
							dtpDateAfter.Value = DateTime.Parse(strEndDate);
							dtpTimeAfter.Value = DateTime.Parse(strEndTime);
							
							if (!bCancelled) {
								// A run with no successful records leaves no export file behind.
								// DoEvents first lets pending UI work finish, and any failure to
								// delete is ignored.
								if (nSuccessful == 0) {
									Application.DoEvents();
									if (File.Exists(strExportFile)) {
										try {
											File.Delete(strExportFile);
										} catch {
										}
									}
								}
								//{tag_orb_insert_start,204} Do not remove or modify this tag until Insertion is complete.
								//{tag_orb_insert_end,204}
								if (nSuccessful == 1)
									sbpStatus.Text = "Export Complete. "+Convert.ToString(nSuccessful)+" record exported.";
								else
									sbpStatus.Text = "Export Complete. "+Convert.ToString(nSuccessful)+" records exported.";
									
							} 
							//{tag_orb_insert_start,205} Do not remove or modify this tag until Insertion is complete.
							//{tag_orb_insert_end,205}
						}
						//{tag_orb_insert_start,206} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,206}
						buttonCancel.Text = "E&xit";
						Cursor = Cursors.Default;
						
						progressBar.Visible = false;
						// The upload prompt appears only for a finished, uncancelled run that
						// exported at least one record.
						if (!bCancelled) {
							if (nSuccessful > 0) {
								// Set Screen Dates and times
								labelExportDate.Text = "Last exported on "+cTimeStarted.ToString("D")+" at "+cTimeStarted.ToString("h:mm:ss tt");
								//{tag_orb_insert_start,207} Do not remove or modify this tag until Insertion is complete.
								//{tag_orb_insert_end,207}
								if (MessageBox.Show(Convert.ToString(nSuccessful)+" records have been exported.\r\n"
									+"Do you want to upload the file '"+strExportFile+"'?", "Export Complete", MessageBoxButtons.YesNo) == DialogResult.Yes) {
									UploadFiles(textExportFile.Text);
								}
							}
						}
						break;
					case MSG_TOTAL:
						// The total comes from the comment field of the report. A non-numeric
						// comment throws, and the outer catch ends handling of this message.
						nTotal = Convert.ToInt32(tvReport.szComment);
						progressBar.Visible = true;
						progressBar.Minimum = 0;
						// The bar maximum goes through UInt16, so it only accepts totals from 0 to
						// 65535.
						progressBar.Maximum = Convert.ToUInt16(tvReport.szComment);
						progressBar.Value = 0;
						progressBar.Step = 1;
						progressBar.Text = "Test";
                  
                  SetIcon(ProcessIcon.Processing);
						//{tag_orb_insert_start,170} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,170}
						break;
					default:
						//{tag_orb_insert_start,173} Do not remove or modify this tag until Insertion is complete.
						//{tag_orb_insert_end,173}
						break;
				}
				if (bRunning) {
					// Only messages above MSG_REPORT_LIMIT can refresh the text, and only when
					// progress has moved more than one point past the last shown value. For
					// example, at 0.74 shown, 0.745 does not refresh but 0.76 does.
					if ((liMessage > MSG_REPORT_LIMIT)&&(nTotal > 0)&&(fStatus+0.01 < Convert.ToSingle(nProcessed) / Convert.ToSingle(nTotal))) {
						fStatus = Convert.ToSingle(nProcessed) / Convert.ToSingle(nTotal);
						sbpStatus.Text = "Processing "+Convert.ToString(nProcessed)+" of "+Convert.ToString(nTotal)+"\r\nProgress - "+Convert.ToString((int)(fStatus*100))+"%";
					} 
				}
			} catch {
				//{tag_orb_insert_start,197} Do not remove or modify this tag until Insertion is complete.
				//{tag_orb_insert_end,197}
			}
			//{tag_orb_insert_start,198} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,198}
		}

      /// <summary>
      /// Pulls out report information
      /// </summary>
      /// <returns></returns>
      /// <param name = strReportInfo></param>
      /// <param name = stReportInfo></param>
		public void GetReportInfo(string strReportInfo, ref StReportInfo stReportInfo) {
			//
			// Standard Local Variables
			// Default Local Variables
			string	strSeparator;
			
			//******************************
			// Define Local Variables	
			int			nCounter  = 0;
			int			nStart    = 0;
			int			nEnd      = 0;
			// The separator is the control character with code 29, so it cannot clash with normal
			// text in the fields.
			char	chSeparator = Convert.ToChar(29);
			//{tag_orb_insert_start,195} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,195}
			//******************************
			// Set Default Variables
			strSeparator = Convert.ToString(chSeparator);
			// The whole raw string is kept in szInfo even when no field can be split out.
			stReportInfo.szInfo = strReportInfo;
			//{tag_orb_insert_start,196} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,196}
			try {
				// The report string is a run of fields split by character code 29, read in order
				// as time, sequence, degree, module, status, action, comment and info type. At
				// most nine fields are taken, and the ninth is skipped.
				while ((stReportInfo.szInfo.IndexOf(strSeparator) > 0)&&(nCounter < 9)) {
					// If the last field has no separator after it, IndexOf returns -1 and
					// Substring throws. The empty catch ends parsing there and keeps the fields
					// already filled.
					nEnd = stReportInfo.szInfo.IndexOf(strSeparator, nStart);
					switch (nCounter) {
						case 0:
							stReportInfo.szTime = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 1:
							stReportInfo.szSequence = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 2:
							stReportInfo.szDegree = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 3:
							stReportInfo.szModule = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 4:
							stReportInfo.szStatus = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 5:
							stReportInfo.szAction = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 6:
							stReportInfo.szComment = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 7:
							stReportInfo.szInfoType = stReportInfo.szInfo.Substring(nStart, nEnd-nStart);
							break;
						case 8:
							break;
						default:
							//{tag_orb_insert_start,197} Do not remove or modify this tag until Insertion is complete.
							//{tag_orb_insert_end,197}
							break;
					}
					// The next field starts one character past the separator just found.
					nStart = nEnd+1;
					nCounter++;
				}
			} catch {
				//{tag_orb_insert_start,198} Do not remove or modify this tag until Insertion is complete.
				//{tag_orb_insert_end,198}
			}
		}
		
		public void UploadFiles(string strFileName) {
			//
			// Standard Local Variables
			// Default Local Variables
			
			//******************************
			// Define Local Variables	
			//{tag_orb_insert_start,200} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,200}
			//******************************
			// Set Default Variables
			//******************************
			//{tag_orb_insert_start,201} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,201}
						
			Cursor = Cursors.WaitCursor;
         SetIcon(ProcessIcon.Processing);
			FormBrowser	fmBrowser = new FormBrowser();
			
			fmBrowser.WindowName = strInterfaceDescription;
			// When a URL is configured, the browser is pointed at it and its address is locked.
			if (strUploadURL != "") {
				fmBrowser.UploadURL = strUploadURL;
				fmBrowser.LockAddress = true;
            }
			fmBrowser.ShowDialog();
			SetIcon(ProcessIcon.Ready);
			Cursor = Cursors.Default;
		}

      /// <summary>
      /// Use to set the status bar icon
      /// added with FormsGen 3.0
      /// </summary>
      /// <returns></returns>
      /// <param name = piIndex></param>
      public void SetIcon(ProcessIcon piIndex) {
			//{tag_orb_insert_start,75} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,75}
			Bitmap myBitmap = new Bitmap(imageList.Images[(int)piIndex]);
			System.Drawing.Icon iconPrevious = sbpStatus.Icon;
			sbpStatus.Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
			// The bitmap only makes the icon, and the icon replaced gives its handle back.
			myBitmap.Dispose();
			if (iconPrevious != null)
				User32.DestroyIcon(iconPrevious.Handle);
			//{tag_orb_insert_start,76} Do not remove or modify this tag until Insertion is complete.
			//{tag_orb_insert_end,76}
		}

		/// <summary>
		/// Assign the background colors for data entry controls
		/// and the enter/leave events
		/// </summary>
		/// <param name="currentControl"></param>
		private void AssignControlAttributes(Control currentControl)
		{
			foreach (Control cControl in currentControl.Controls)
			{
				// Containers are searched recursively, so nested input controls also get the
				// colors and handlers.
				if (cControl.Controls.Count > 0)
					AssignControlAttributes(cControl);
					
				// The match is on the exact type name, so subclasses of these controls are not
				// colored.
				switch(cControl.GetType().ToString())
				{
					// Each matched control gets its Enter and Leave handlers once, when the form
					// loads.
					case "System.Windows.Forms.TextBox":
					case "System.Windows.Forms.ComboBox":
					case "System.Windows.Forms.DateTimePicker":
						cControl.BackColor = clrLostFocus;
						cControl.Enter += new EventHandler(Control_Enter);
						cControl.Leave += new EventHandler(Control_Leave);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Changes the color of the control when entered
		/// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
		private void Control_Enter(object sender, EventArgs e)
		{
         ((Control)sender).BackColor = clrFocus;
		}

		/// <summary>
		/// Changes the color of the control when left
		/// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
		private void Control_Leave(object sender, EventArgs e)
		{
         ((Control)sender).BackColor = clrLostFocus;
		}
	}
}
