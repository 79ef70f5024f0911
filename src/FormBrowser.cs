/*
 * Hosts a web browser ActiveX control in a window with an address box, toolbar, menus and a status
 * bar. Load and the Go, Enter, Home and Open actions all put an address into cmbAddress and call
 * WBNavigate. From there the control's events drive the window: BeforeNavigate2 shows the busy
 * state, ProgressChange fills the progress bar, and DocumentComplete records the page in history
 * and restores the ready state. Back and forward history lives in AddressStack, with
 * nCurrentAddress as its position; WBBack, WBForward, DocumentComplete and EnableNavigateButtons
 * all share these two fields. Status icons are made from imageListStatus bitmaps, and each
 * replaced icon handle is destroyed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TALVEREL.Unmanaged.Prototypes;

namespace ImmunizationRegistry
{
	public partial class FormBrowser : System.Windows.Forms.Form
  {
    /// <summary>
    /// The browser control; its status, navigation, progress, completion and lock-icon events are
    /// wired in InitializeComponent.
    /// </summary>
    private AxSHDocVw.AxWebBrowser WebBrowser;
    /// <summary>
    /// Start and home address: Load copies it into the address box, and WBHome reads it again on
    /// each call.
    /// </summary>
    private string strUploadURL;
    /// <summary>
    /// Window name: the title at Load, the suffix of each page title, and part of the Open dialog
    /// title.
    /// </summary>
    private string strName;
    /// <summary>
    /// URLs pushed by DocumentComplete, oldest at the bottom. It is created in Load before the
    /// first WBNavigate, because EnableNavigateButtons reads its Count.
    /// </summary>
    private Stack AddressStack = null;
    /// <summary>
    /// Position in AddressStack counted from the bottom, so 0 is the oldest page and Count - 1 is
    /// the top.
    /// </summary>
    private int nCurrentAddress;
    private bool bLockAddress;
    /// <summary>
    /// Set by WBBack and WBForward so that the next DocumentComplete moves within the history
    /// instead of pushing; DocumentComplete clears it again.
    /// </summary>
    private bool bNavigateAction;
    private System.Windows.Forms.Label labelAddress;
    private System.Windows.Forms.Button buttonGo;
    private System.Windows.Forms.ToolBar toolBar;
    private System.Windows.Forms.ToolBarButton tbbBack;
    private System.Windows.Forms.ToolBarButton tbbForward;
    private System.Windows.Forms.ToolBarButton tbbStop;
    private System.Windows.Forms.ToolBarButton tbbRefresh;
    private System.Windows.Forms.ToolBarButton tbbHome;
    private System.Windows.Forms.ToolBarButton tbbSeparator1;
    private System.Windows.Forms.ToolBarButton tbbPrint;
    private System.Windows.Forms.ComboBox cmbAddress;
    private System.Windows.Forms.ToolBarButton tbbFind;
    private System.Windows.Forms.ToolBarButton tbbSeparator2;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.MainMenu mainMenu;
    private System.Windows.Forms.MenuItem menuItemSeparator2;
    /// <summary>
    /// Command group passed to IOleCommandTarget.Exec in WBFind, together with an id from
    /// MiscCommandTarget.
    /// </summary>
    private Guid cmdGuid = new Guid("ED016940-BD5B-11CF-BA4E-00C04FD70816");
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.MenuItem menuItemSeparator1;
    private System.Windows.Forms.MenuItem menuItemFind;
    private System.Windows.Forms.MenuItem menuItemFile;
    private System.Windows.Forms.MenuItem menuItemPageSetup;
    private System.Windows.Forms.MenuItem menuItemPrint;
    private System.Windows.Forms.MenuItem menuItemPrintPreview;
    private System.Windows.Forms.MenuItem menuItemClose;
    private System.Windows.Forms.MenuItem menuItemOpen;
    private System.Windows.Forms.MenuItem menuItemEdit;
    private System.Windows.Forms.MenuItem menuItemProperties;
    private System.Windows.Forms.MenuItem menuItemSaveAs;
    private System.Windows.Forms.MenuItem menuItemCut;
    private System.Windows.Forms.MenuItem menuItemCopy;
    private System.Windows.Forms.MenuItem menuItemPaste;
    private System.Windows.Forms.MenuItem menuItemSelectAll;
    private System.Windows.Forms.MenuItem menuItemSeparator3;
    private System.Windows.Forms.MenuItem menuItemSeparator4;
    private System.Windows.Forms.MenuItem menuItemView;
    private System.Windows.Forms.MenuItem menuItemGoTo;
    private System.Windows.Forms.MenuItem menuItemBack;
    private System.Windows.Forms.MenuItem menuItemForward;
    private System.Windows.Forms.MenuItem menuItemHome;
    private System.Windows.Forms.MenuItem menuItemStop;
    private System.Windows.Forms.MenuItem menuItemRefresh;
    private System.Windows.Forms.MenuItem menuItemSeparator5;
    private System.Windows.Forms.MenuItem menuItemFullScreen;
    private System.Windows.Forms.StatusBar statusBar;
    private System.Windows.Forms.ProgressBar progressBar;
    private System.Windows.Forms.StatusBarPanel sbpStatus;
    private System.Windows.Forms.StatusBarPanel sbpProgress;
    private System.Windows.Forms.StatusBarPanel sbpSecure;
    private System.Windows.Forms.ImageList imageListStatus;
    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.PictureBox pbDownloading;
    private System.Windows.Forms.PictureBox pbLogo;

    /// <summary>
    /// Command ids within the cmdGuid group; only Find is sent in this class.
    /// </summary>
    private enum MiscCommandTarget
    {
      Find = 1,
      ViewSource = 2,
      Options = 3
    }

    /// <summary>
    /// SetIcon casts these values to image indexes in imageListStatus, so Ready is image 0 and
    /// ShuttingDown is image 3.
    /// </summary>
    public enum ProcessIcon
    {
      Ready,
      Connected,
      Processing,
      ShuttingDown
    }

 		/// <summary>
 		/// Sets defaults that the UploadURL, WindowName and LockAddress setters may replace before
 		/// Load reads them.
 		/// </summary>
 		public FormBrowser()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

			strUploadURL = "http://home.example";
			strName = "PPConnect, Immunization Registry";
      bLockAddress = false;
    }

	  /// <summary>
	  /// Clean up any resources being used.
	  /// </summary>
	  protected override void Dispose(bool disposing)
	  {
	    // components owns the image lists created with it in InitializeComponent, so disposing it
	    // releases them.
	    if (disposing)
	    {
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
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormBrowser));
      this.WebBrowser = new AxSHDocVw.AxWebBrowser();
      this.labelAddress = new System.Windows.Forms.Label();
      this.buttonGo = new System.Windows.Forms.Button();
      this.toolBar = new System.Windows.Forms.ToolBar();
      this.tbbBack = new System.Windows.Forms.ToolBarButton();
      this.tbbForward = new System.Windows.Forms.ToolBarButton();
      this.tbbStop = new System.Windows.Forms.ToolBarButton();
      this.tbbRefresh = new System.Windows.Forms.ToolBarButton();
      this.tbbHome = new System.Windows.Forms.ToolBarButton();
      this.tbbSeparator1 = new System.Windows.Forms.ToolBarButton();
      this.tbbFind = new System.Windows.Forms.ToolBarButton();
      this.tbbPrint = new System.Windows.Forms.ToolBarButton();
      this.tbbSeparator2 = new System.Windows.Forms.ToolBarButton();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.imageListStatus = new System.Windows.Forms.ImageList(this.components);
      this.cmbAddress = new System.Windows.Forms.ComboBox();
      this.mainMenu = new System.Windows.Forms.MainMenu();
      this.menuItemFile = new System.Windows.Forms.MenuItem();
      this.menuItemOpen = new System.Windows.Forms.MenuItem();
      this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
      this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
      this.menuItemPageSetup = new System.Windows.Forms.MenuItem();
      this.menuItemPrint = new System.Windows.Forms.MenuItem();
      this.menuItemPrintPreview = new System.Windows.Forms.MenuItem();
      this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
      this.menuItemProperties = new System.Windows.Forms.MenuItem();
      this.menuItemClose = new System.Windows.Forms.MenuItem();
      this.menuItemEdit = new System.Windows.Forms.MenuItem();
      this.menuItemCut = new System.Windows.Forms.MenuItem();
      this.menuItemCopy = new System.Windows.Forms.MenuItem();
      this.menuItemPaste = new System.Windows.Forms.MenuItem();
      this.menuItemSeparator3 = new System.Windows.Forms.MenuItem();
      this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
      this.menuItemSeparator4 = new System.Windows.Forms.MenuItem();
      this.menuItemFind = new System.Windows.Forms.MenuItem();
      this.menuItemView = new System.Windows.Forms.MenuItem();
      this.menuItemGoTo = new System.Windows.Forms.MenuItem();
      this.menuItemBack = new System.Windows.Forms.MenuItem();
      this.menuItemForward = new System.Windows.Forms.MenuItem();
      this.menuItemHome = new System.Windows.Forms.MenuItem();
      this.menuItemStop = new System.Windows.Forms.MenuItem();
      this.menuItemRefresh = new System.Windows.Forms.MenuItem();
      this.menuItemSeparator5 = new System.Windows.Forms.MenuItem();
      this.menuItemFullScreen = new System.Windows.Forms.MenuItem();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.statusBar = new System.Windows.Forms.StatusBar();
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.sbpStatus = new System.Windows.Forms.StatusBarPanel();
      this.sbpProgress = new System.Windows.Forms.StatusBarPanel();
      this.sbpSecure = new System.Windows.Forms.StatusBarPanel();
      this.pbDownloading = new System.Windows.Forms.PictureBox();
      this.pbLogo = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.WebBrowser)).BeginInit();
      this.statusBar.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbpSecure)).BeginInit();
      this.SuspendLayout();
      // 
      // WebBrowser
      // 
      this.WebBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.WebBrowser.Enabled = true;
      this.WebBrowser.Location = new System.Drawing.Point(0, 56);
      this.WebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("WebBrowser.OcxState")));
      this.WebBrowser.Size = new System.Drawing.Size(792, 472);
      this.WebBrowser.TabIndex = 0;
      this.WebBrowser.StatusTextChange += new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler(this.WebBrowser_StatusTextChange);
      this.WebBrowser.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.WebBrowser_BeforeNavigate2);
      this.WebBrowser.ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(this.WebBrowser_ProgressChange);
      this.WebBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.WebBrowser_DocumentComplete);
      this.WebBrowser.SetSecureLockIcon += new AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEventHandler(this.WebBrowser_SetSecureLockIcon);
      // 
      // labelAddress
      // 
      this.labelAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.labelAddress.Location = new System.Drawing.Point(8, 32);
      this.labelAddress.Name = "labelAddress";
      this.labelAddress.Size = new System.Drawing.Size(64, 16);
      this.labelAddress.TabIndex = 2;
      this.labelAddress.Text = "Address:";
      // 
      // buttonGo
      // 
      this.buttonGo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.buttonGo.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.buttonGo.Location = new System.Drawing.Point(752, 32);
      this.buttonGo.Name = "buttonGo";
      this.buttonGo.Size = new System.Drawing.Size(32, 20);
      this.buttonGo.TabIndex = 3;
      this.buttonGo.Text = "&Go";
      this.buttonGo.Click += new System.EventHandler(this.buttonGo_Click);
      // 
      // toolBar
      // 
      this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
      this.toolBar.AutoSize = false;
      this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                this.tbbBack,
                                                                                this.tbbForward,
                                                                                this.tbbStop,
                                                                                this.tbbRefresh,
                                                                                this.tbbHome,
                                                                                this.tbbSeparator1,
                                                                                this.tbbFind,
                                                                                this.tbbPrint,
                                                                                this.tbbSeparator2});
      this.toolBar.DropDownArrows = true;
      this.toolBar.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.toolBar.ImageList = this.imageList;
      this.toolBar.Location = new System.Drawing.Point(0, 0);
      this.toolBar.Name = "toolBar";
      this.toolBar.ShowToolTips = true;
      this.toolBar.Size = new System.Drawing.Size(792, 28);
      this.toolBar.TabIndex = 0;
      this.toolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
      this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
      // 
      // tbbBack
      // 
      this.tbbBack.Enabled = false;
      this.tbbBack.ImageIndex = 4;
      this.tbbBack.Tag = "Back";
      this.tbbBack.Text = "Back";
      this.tbbBack.ToolTipText = "Back";
      // 
      // tbbForward
      // 
      this.tbbForward.Enabled = false;
      this.tbbForward.ImageIndex = 5;
      this.tbbForward.Tag = "Forward";
      this.tbbForward.Text = "Forward";
      this.tbbForward.ToolTipText = "Forward";
      // 
      // tbbStop
      // 
      this.tbbStop.ImageIndex = 6;
      this.tbbStop.Tag = "Stop";
      this.tbbStop.Text = "Stop";
      this.tbbStop.ToolTipText = "Stop";
      // 
      // tbbRefresh
      // 
      this.tbbRefresh.ImageIndex = 7;
      this.tbbRefresh.Tag = "Refresh";
      this.tbbRefresh.Text = "Refresh";
      this.tbbRefresh.ToolTipText = "Refresh";
      // 
      // tbbHome
      // 
      this.tbbHome.ImageIndex = 8;
      this.tbbHome.Tag = "Home";
      this.tbbHome.Text = "Home";
      this.tbbHome.ToolTipText = "Home";
      // 
      // tbbSeparator1
      // 
      this.tbbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // tbbFind
      // 
      this.tbbFind.ImageIndex = 9;
      this.tbbFind.Tag = "Find";
      this.tbbFind.Text = "Find";
      this.tbbFind.ToolTipText = "Find";
      // 
      // tbbPrint
      // 
      this.tbbPrint.ImageIndex = 10;
      this.tbbPrint.Tag = "Print";
      this.tbbPrint.Text = "Print";
      this.tbbPrint.ToolTipText = "Print";
      // 
      // tbbSeparator2
      // 
      this.tbbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.imageList.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // imageListStatus
      // 
      this.imageListStatus.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.imageListStatus.ImageSize = new System.Drawing.Size(16, 16);
      this.imageListStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStatus.ImageStream")));
      this.imageListStatus.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // cmbAddress
      // 
      this.cmbAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cmbAddress.Location = new System.Drawing.Point(80, 32);
      this.cmbAddress.Name = "cmbAddress";
      this.cmbAddress.Size = new System.Drawing.Size(672, 21);
      this.cmbAddress.TabIndex = 4;
      this.cmbAddress.Text = "cmbAddress";
      this.cmbAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbAddress_KeyDown);
      this.cmbAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmbAddress_KeyPress);
      this.cmbAddress.Leave += new System.EventHandler(this.cmbAddress_Leave);
      this.cmbAddress.Enter += new System.EventHandler(this.cmbAddress_Enter);
      // 
      // mainMenu
      // 
      this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                             this.menuItemFile,
                                                                             this.menuItemEdit,
                                                                             this.menuItemView});
      // 
      // menuItemFile
      // 
      this.menuItemFile.Index = 0;
      this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.menuItemOpen,
                                                                                  this.menuItemSaveAs,
                                                                                  this.menuItemSeparator1,
                                                                                  this.menuItemPageSetup,
                                                                                  this.menuItemPrint,
                                                                                  this.menuItemPrintPreview,
                                                                                  this.menuItemSeparator2,
                                                                                  this.menuItemProperties,
                                                                                  this.menuItemClose});
      this.menuItemFile.Text = "&File";
      // 
      // menuItemOpen
      // 
      this.menuItemOpen.Index = 0;
      this.menuItemOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
      this.menuItemOpen.Text = "&Open";
      this.menuItemOpen.Visible = false;
      this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
      // 
      // menuItemSaveAs
      // 
      this.menuItemSaveAs.Index = 1;
      this.menuItemSaveAs.Text = "Save &As";
      this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
      // 
      // menuItemSeparator1
      // 
      this.menuItemSeparator1.Index = 2;
      this.menuItemSeparator1.Text = "-";
      // 
      // menuItemPageSetup
      // 
      this.menuItemPageSetup.Index = 3;
      this.menuItemPageSetup.Text = "Page Set&up";
      this.menuItemPageSetup.Click += new System.EventHandler(this.menuItemPageSetup_Click);
      // 
      // menuItemPrint
      // 
      this.menuItemPrint.Index = 4;
      this.menuItemPrint.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
      this.menuItemPrint.Text = "&Print";
      this.menuItemPrint.Click += new System.EventHandler(this.menuItemPrint_Click);
      // 
      // menuItemPrintPreview
      // 
      this.menuItemPrintPreview.Index = 5;
      this.menuItemPrintPreview.Text = "Print Pre&view";
      this.menuItemPrintPreview.Click += new System.EventHandler(this.menuItemPrintPreview_Click);
      // 
      // menuItemSeparator2
      // 
      this.menuItemSeparator2.Index = 6;
      this.menuItemSeparator2.Text = "-";
      // 
      // menuItemProperties
      // 
      this.menuItemProperties.Index = 7;
      this.menuItemProperties.Text = "P&roperties";
      this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
      // 
      // menuItemClose
      // 
      this.menuItemClose.Index = 8;
      this.menuItemClose.Text = "&Close";
      this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
      // 
      // menuItemEdit
      // 
      this.menuItemEdit.Index = 1;
      this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.menuItemCut,
                                                                                  this.menuItemCopy,
                                                                                  this.menuItemPaste,
                                                                                  this.menuItemSeparator3,
                                                                                  this.menuItemSelectAll,
                                                                                  this.menuItemSeparator4,
                                                                                  this.menuItemFind});
      this.menuItemEdit.Text = "&Edit";
      // 
      // menuItemCut
      // 
      this.menuItemCut.Index = 0;
      this.menuItemCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
      this.menuItemCut.Text = "Cu&t";
      this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
      // 
      // menuItemCopy
      // 
      this.menuItemCopy.Index = 1;
      this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
      this.menuItemCopy.Text = "&Copy";
      this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
      // 
      // menuItemPaste
      // 
      this.menuItemPaste.Index = 2;
      this.menuItemPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
      this.menuItemPaste.Text = "&Paste";
      this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
      // 
      // menuItemSeparator3
      // 
      this.menuItemSeparator3.Index = 3;
      this.menuItemSeparator3.Text = "-";
      // 
      // menuItemSelectAll
      // 
      this.menuItemSelectAll.Index = 4;
      this.menuItemSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
      this.menuItemSelectAll.Text = "Select &All";
      this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
      // 
      // menuItemSeparator4
      // 
      this.menuItemSeparator4.Index = 5;
      this.menuItemSeparator4.Text = "-";
      // 
      // menuItemFind
      // 
      this.menuItemFind.Index = 6;
      this.menuItemFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
      this.menuItemFind.Text = "&Find (on This Page)...";
      this.menuItemFind.Click += new System.EventHandler(this.menuItemFind_Click);
      // 
      // menuItemView
      // 
      this.menuItemView.Index = 2;
      this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.menuItemGoTo,
                                                                                  this.menuItemStop,
                                                                                  this.menuItemRefresh,
                                                                                  this.menuItemSeparator5,
                                                                                  this.menuItemFullScreen});
      this.menuItemView.Text = "&View";
      // 
      // menuItemGoTo
      // 
      this.menuItemGoTo.Index = 0;
      this.menuItemGoTo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                  this.menuItemBack,
                                                                                  this.menuItemForward,
                                                                                  this.menuItemHome});
      this.menuItemGoTo.Text = "G&o To";
      // 
      // menuItemBack
      // 
      this.menuItemBack.Index = 0;
      this.menuItemBack.Shortcut = System.Windows.Forms.Shortcut.AltBksp;
      this.menuItemBack.Text = "&Back";
      this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
      // 
      // menuItemForward
      // 
      this.menuItemForward.Index = 1;
      this.menuItemForward.Text = "&Forward";
      this.menuItemForward.Click += new System.EventHandler(this.menuItemForward_Click);
      // 
      // menuItemHome
      // 
      this.menuItemHome.Index = 2;
      this.menuItemHome.Text = "&Home";
      this.menuItemHome.Click += new System.EventHandler(this.menuItemHome_Click);
      // 
      // menuItemStop
      // 
      this.menuItemStop.Index = 1;
      this.menuItemStop.Text = "Sto&p";
      this.menuItemStop.Click += new System.EventHandler(this.menuItemStop_Click);
      // 
      // menuItemRefresh
      // 
      this.menuItemRefresh.Index = 2;
      this.menuItemRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
      this.menuItemRefresh.Text = "&Refresh";
      this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
      // 
      // menuItemSeparator5
      // 
      this.menuItemSeparator5.Index = 3;
      this.menuItemSeparator5.Text = "-";
      // 
      // menuItemFullScreen
      // 
      this.menuItemFullScreen.Index = 4;
      this.menuItemFullScreen.Text = "&Full Screen";
      this.menuItemFullScreen.Click += new System.EventHandler(this.menuItemFullScreen_Click);
      // 
      // statusBar
      // 
      this.statusBar.Controls.Add(this.progressBar);
      this.statusBar.Location = new System.Drawing.Point(0, 530);
      this.statusBar.Name = "statusBar";
      this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                                                 this.sbpStatus,
                                                                                 this.sbpProgress,
                                                                                 this.sbpSecure});
      this.statusBar.ShowPanels = true;
      this.statusBar.Size = new System.Drawing.Size(792, 20);
      this.statusBar.TabIndex = 5;
      this.statusBar.Text = "statusBar";
      // 
      // progressBar
      // 
      this.progressBar.Location = new System.Drawing.Point(488, 560);
      this.progressBar.Name = "progressBar";
      this.progressBar.Size = new System.Drawing.Size(192, 8);
      this.progressBar.TabIndex = 6;
      // 
      // sbpStatus
      // 
      this.sbpStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
      this.sbpStatus.Text = "sbpStatus";
      this.sbpStatus.Width = 556;
      // 
      // sbpProgress
      // 
      this.sbpProgress.Width = 200;
      // 
      // sbpSecure
      // 
      this.sbpSecure.MinWidth = 20;
      this.sbpSecure.Width = 20;
      // 
      // pbDownloading
      // 
      this.pbDownloading.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.pbDownloading.Image = ((System.Drawing.Image)(resources.GetObject("pbDownloading.Image")));
      this.pbDownloading.Location = new System.Drawing.Point(752, 2);
      this.pbDownloading.Name = "pbDownloading";
      this.pbDownloading.Size = new System.Drawing.Size(32, 24);
      this.pbDownloading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbDownloading.TabIndex = 6;
      this.pbDownloading.TabStop = false;
      // 
      // pbLogo
      // 
      this.pbLogo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.pbLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbLogo.Image")));
      this.pbLogo.Location = new System.Drawing.Point(752, 2);
      this.pbLogo.Name = "pbLogo";
      this.pbLogo.Size = new System.Drawing.Size(32, 24);
      this.pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbLogo.TabIndex = 7;
      this.pbLogo.TabStop = false;
      // 
      // FormBrowser
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(792, 550);
      this.Controls.Add(this.pbLogo);
      this.Controls.Add(this.pbDownloading);
      this.Controls.Add(this.statusBar);
      this.Controls.Add(this.cmbAddress);
      this.Controls.Add(this.toolBar);
      this.Controls.Add(this.buttonGo);
      this.Controls.Add(this.labelAddress);
      this.Controls.Add(this.WebBrowser);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu;
      this.Name = "FormBrowser";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "FormBrowser";
      this.Resize += new System.EventHandler(this.FormBrowser_Resize);
      this.Load += new System.EventHandler(this.FormBrowser_Load);
      ((System.ComponentModel.ISupportInitialize)(this.WebBrowser)).EndInit();
      this.statusBar.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.sbpStatus)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sbpSecure)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// The order matters here: the history stack must exist before WBNavigate, and the progress bar
    /// is placed before the first page can show it.
    /// </summary>
    private void FormBrowser_Load(object sender, System.EventArgs e)
    {
      AddressStack = new Stack();

      // set up the dfeault icon
      SetIcon(ProcessIcon.Processing);

      cmbAddress.Text = strUploadURL;
      this.Text = strName;

      if (bLockAddress)
      {
        cmbAddress.Enabled = false;
        buttonGo.Enabled = false;
      }

      // position the progress bar in the status bar
      progressBar.Top = 2;
      // The designer location of the progress bar is overridden so it sits over the second panel.
      // With the designer widths 556 and 200 and a status bar 20 high, the bar gets Left 558,
      // Width 198 and Height 18.
      progressBar.Left = sbpStatus.Width + 2;
      progressBar.Width = sbpProgress.Width - 2;
      progressBar.Height = statusBar.Height - 2;

      // make sure it's on top and correct
      progressBar.BringToFront();

      // set up the pictures
      pbLogo.Visible = true;
      // Both picture boxes sit at the same spot, so only one is shown at a time; navigation events
      // swap them.
      pbDownloading.Visible = false;

      pbDownloading.BringToFront();

      // Loads whatever is now in the address box, which is strUploadURL.
      WBNavigate();
    }

    private void buttonGo_Click(object sender, System.EventArgs e)
    {
      WBNavigate();
    }

    /// <summary>
    /// Dispatches on the button Text, not its Tag, so changing a caption breaks its action.
    /// Separators match no case, and any exception from an action is silently dropped.
    /// </summary>
    private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
    {
      try
      {
        switch (e.Button.Text)
        {
          case "Back":
            WBBack();
            break;
          case "Forward":
            WBForward();
            break;
          case "Stop":
            WBStop();
            break;
          case "Refresh":
            WBRefresh();
            break;
          case "Home":
            WBHome();
            break;
          case "Find":
            WBFind();
            break;
          case "Print":
            WBPrint();
            break;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Puts the window into the busy state; DocumentComplete undoes each of these steps.
    /// </summary>
    private void WebBrowser_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
    {
      // show the user that we are busy
      progressBar.Visible = true;

      // set the icon to indicate that we are busy
      SetIcon(ProcessIcon.Processing);

      // show the pbDownloading picture box
      pbDownloading.Visible = true;
      pbLogo.Visible = false;

      // make sure that the "plane picturebox" is on top
      pbDownloading.BringToFront();

      // Taking focus away from the address box raises its Leave event, which closes the dropdown
      // that Enter opened.
      WebBrowser.Focus();
    }

    /// <summary>
    /// Finishes a load: sets the title, records history, refreshes the Back and Forward buttons and
    /// restores the ready icons.
    /// </summary>
    private void WebBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
    {
      this.Text = WebBrowser.LocationName + " - " + strName;

      // FindStringExact returns -1 when no item matches, so each URL is added to the dropdown only
      // once.
      if (cmbAddress.FindStringExact(WebBrowser.LocationURL) == -1) cmbAddress.Items.Add(WebBrowser.LocationURL);

      // places entries into address bar dropdown
      if (cmbAddress.Text != WebBrowser.LocationURL && !bNavigateAction)
      {
        while (AddressStack.Count > 0 && AddressStack.Count - 1 > nCurrentAddress) AddressStack.Pop();

        // Reached only when the address box differs from the loaded URL and the load did not come
        // from Back or Forward. The pops above drop forward entries first. Example: with [A,B,C]
        // and position 0 after two Backs, loading D pops C and B, leaving [A,D] at position 1.
        AddressStack.Push(WebBrowser.LocationURL);
        nCurrentAddress = AddressStack.Count - 1;
      }

      // Enable navigation
      cmbAddress.Text = WebBrowser.LocationURL;
      // Moves the caret to the start and clears any selection in the newly set text.
      cmbAddress.Select(0, 0);
      // Runs after the push so that the button state reflects the new stack size.
      EnableNavigateButtons();

      // hide the progress bar again
      progressBar.Visible = false;

      // switch back to the normal icon
      SetIcon(ProcessIcon.Ready);
      // Cleared only after the history check above, so a Back or Forward load never pushes.
      bNavigateAction = false;
      // show the talverel logo again
      pbLogo.Visible = true;
      pbDownloading.Visible = false;

      // reset the cursor to default if it has been changed
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }

    /// <summary>
    /// Panel 0 is sbpStatus, which also carries the process icon.
    /// </summary>
    private void WebBrowser_StatusTextChange(object sender,AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent e)
    {
      // print the message in the status bar
      statusBar.Panels[0].Text = e.text;
    }

    /// <summary>
    /// Enter navigates to the typed text; a failure to navigate is ignored here.
    /// </summary>
    private void cmbAddress_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case (Keys.Enter):
          try{WBNavigate();}catch{}
          break;
        default:
          break;
      }
    }

    private void cmbAddress_Leave(object sender, System.EventArgs e)
    {
      // Closes the dropdown that cmbAddress_Enter opened.
      cmbAddress.DroppedDown = false;
    }

    private void cmbAddress_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
      // Ignore control chars such as delete, backspace, enter
      if(! Char.IsControl(e.KeyChar))
      {
        // Takes the text left of the caret plus the new key. Example: with "examp" and the caret
        // at 5, typing l gives "exampl"; text to the right of the caret is dropped.
        string strPartialMatch = cmbAddress.Text.Substring(0, cmbAddress.SelectionStart) + e.KeyChar;
        int index = cmbAddress.FindStringExact(strPartialMatch);
      }
    }

    //***************************************************
    // Find method
    //***************************************************
    public void WBFind()
    {
      TALVEREL.Unmanaged.Prototypes.ComImport.IOleCommandTarget cmdTarget;
      object nothing = new object();
      try
      {
        // Document is the loaded page. A missing page or an unsupported command makes the call
        // fail, and the message box below reports the error.
        cmdTarget = (TALVEREL.Unmanaged.Prototypes.ComImport.IOleCommandTarget)WebBrowser.Document;
        cmdTarget.Exec(ref cmdGuid, (uint)MiscCommandTarget.Find, 0,ref nothing, ref nothing);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }

    //***************************************************
    // Navigate methods
    //***************************************************
    public void WBNavigate()
    {
      // Navigate takes its four optional arguments by reference, so one boxed 0 serves as the
      // value for each.
      object nothing = 0;
      //set cursor to hour glass
      System.Windows.Forms.Cursor.Current = Cursors.AppStarting;
      // Navigation is asynchronous, so the button refresh below still sees the old history.
      WebBrowser.Navigate(cmbAddress.Text,ref nothing,ref nothing,ref nothing,ref nothing);
      // Navigate is asynchronous, so the new URL is pushed later in DocumentComplete, after the
      // entries above the current index are dropped.
      EnableNavigateButtons();
    }

    //***************************************************
    // Open method
    //***************************************************
    public void WBOpen()
    {
      try
      {
        // Each pair is a label and its pattern; "*.jpg;*.jpeg" lets one entry match two
        // extensions.
        openFileDialog.Filter =
          "HTML Files (*.htm)|*.htm|HTML Files (*.html)|*.html|TextFiles(*.txt)|*.txt|"
          + "Gif Files (*.gif)|*.gif|JPEG Files (*.jpg)|*.jpg;*.jpeg|"
          + "PNG Files (*.png)|*.png|Art Files (*.art)|*.art|"
          + "AU Fles (*.au)|*.au|AIFF Files (*.aif)|*.aif;*.aiff|"
          + "XBM Files (*.xbm)|*.xbm|"
          +"All Files (*.*)|*.*";
        openFileDialog.Title = strName + " - Open File";
        // A cancelled dialog loads nothing, though FileName still holds the file chosen before.
        if ((openFileDialog.ShowDialog() == DialogResult.OK) && (openFileDialog.FileName != ""))
        {
          // A local path goes through the address box and loads just like a typed URL.
          cmbAddress.Text = openFileDialog.FileName;
          WBNavigate();
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }

    //***************************************************
    // Go to custom defined home page
    //***************************************************
    public void WBHome()
    {
      cmbAddress.Text = strUploadURL;
      WBNavigate();
    }

    //***************************************************
    // Back
    //***************************************************
    public void WBBack()
    {
      // Moves the position before the control goes back, and the flag stops DocumentComplete from
      // pushing this page again. EnableNavigateButtons disables Back at position 0.
      nCurrentAddress--;
      bNavigateAction = true;
      WebBrowser.GoBack();
    }

    //***************************************************
    // Forward
    //***************************************************
    public void WBForward()
    {
      // Mirrors WBBack; Forward is disabled when the position is already the top of the stack.
      nCurrentAddress++;
      bNavigateAction = true;
      WebBrowser.GoForward();
    }

    //***************************************************
    // Refresh
    //***************************************************
    public void WBRefresh()
    {
      WebBrowser.Refresh();
    }

    //***************************************************
    // Stop
    //***************************************************
    public void WBStop()
    {
      WebBrowser.Stop();
    }

    //***************************************************
    // Menu items
    //***************************************************
    private void menuItemFind_Click(object sender, System.EventArgs e)
    {
      WBFind();
    }

    private void menuItemOpen_Click(object sender, System.EventArgs e)
    {
      WBOpen();
    }

    //***************************************************
    // Enable navigate buttons
    //***************************************************
    private void EnableNavigateButtons()
    {
      // Clamps the position into the stack. Example: Count 1 and position -1 gives 1, then 0. With
      // an empty stack the result is -1, and both buttons are disabled.
      if (nCurrentAddress < 0) nCurrentAddress = 1;
      if (nCurrentAddress > AddressStack.Count - 1) nCurrentAddress = AddressStack.Count - 1;

      if (nCurrentAddress > 0)
      {
        menuItemBack.Enabled = true;
        // Buttons 0 and 1 are tbbBack and tbbForward, by their order in the toolbar AddRange.
        toolBar.Buttons[0].Enabled = true;
      }
      else
      {
        menuItemBack.Enabled = false;
        toolBar.Buttons[0].Enabled = false;
      }
      if (nCurrentAddress < AddressStack.Count - 1)
      {
        menuItemForward.Enabled = true;
        toolBar.Buttons[1].Enabled = true;
      }
      else
      {
        menuItemForward.Enabled = false;
        toolBar.Buttons[1].Enabled = false;
      }
    }

    private void menuItemPrint_Click(object sender, System.EventArgs e)
    {
      WBPrint();
    }

    private void menuItemClose_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// The checked state is the only record of full screen; each click flips it and applies the
    /// matching control and window settings.
    /// </summary>
    private void menuItemFullScreen_Click(object sender, System.EventArgs e)
    {
      // toggle the checked property
      menuItemFullScreen.Checked = !menuItemFullScreen.Checked;

      if (menuItemFullScreen.Checked)
      {
        WebBrowser.FullScreen = true;

        WebBrowser.StatusBar = false;

        // maximize the parent form
        this.WindowState = FormWindowState.Maximized;
      }
      else
      {
        WebBrowser.FullScreen = false;
        WebBrowser.StatusBar = true;

        this.WindowState = FormWindowState.Normal;
      }
    }

    private void menuItemRefresh_Click(object sender, System.EventArgs e)
    {
      WBRefresh();
    }

    private void menuItemStop_Click(object sender, System.EventArgs e)
    {
      WBStop();
    }

    private void menuItemBack_Click(object sender, System.EventArgs e)
    {
      WBBack();
    }

    private void menuItemForward_Click(object sender, System.EventArgs e)
    {
      WBForward();	
    }

    private void menuItemHome_Click(object sender, System.EventArgs e)
    {
      WBHome();	
    }

    private void WebBrowser_ProgressChange(object sender, AxSHDocVw.DWebBrowserEvents2_ProgressChangeEvent e)
    {
      // A negative maximum is skipped. A progress value outside 0 to the maximum is also not
      // assigned, because ProgressBar.Value throws outside its range.
      if (e.progressMax < 0) return;
      progressBar.Maximum = e.progressMax;
      if (e.progress >= 0 && e.progress <= e.progressMax) progressBar.Value = e.progress;
    }

    /// <summary>
    /// sbpStatus springs with the window width, so the progress bar is placed again using the same
    /// arithmetic as Load.
    /// </summary>
    private void FormBrowser_Resize(object sender, System.EventArgs e)
    {
      // position the progress bar in the status bar
      progressBar.Top = 2;
      progressBar.Left = sbpStatus.Width + 2;
      progressBar.Width = sbpProgress.Width - 2;
      progressBar.Height = statusBar.Height - 2;
    }

    private void WebBrowser_SetSecureLockIcon(object sender, AxSHDocVw.DWebBrowserEvents2_SetSecureLockIconEvent e)
    {
      // Any failure, such as an image index past the end of imageListStatus, is swallowed so the
      // lock indicator never interrupts navigation.
      try
      {
        Bitmap myBitmap = null;
        // Read before the switch, because each case replaces the panel icon.
        System.Drawing.Icon iconPrevious = statusBar.Panels[2].Icon;
        switch (e.secureLockIcon)
        {
          // The case values follow the SECURELOCK names in the comments. Each case shows an image
          // from imageListStatus in the third status panel. The encrypted states (3 to 6) share
          // image 9 and differ only in tooltip text. A value outside 0 to 6 leaves the previous
          // icon and tooltip in place.
          case 0:
            //SECURELOCK_NOSECURITY 
            myBitmap = new Bitmap(imageListStatus.Images[8]);
            // The icon wraps a handle made from a new bitmap on every security change, and the
            // icon it replaces is released after the switch.
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "No Security";
            break;
          case 1:
            //SECURELOCK_MIXED 
            myBitmap = new Bitmap(imageListStatus.Images[13]);
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "Mixed Security";
            break;
          case 2:
            //SECURELOCK_UNKNOWN
            myBitmap = new Bitmap(imageListStatus.Images[14]);
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "Unknown Security";
            break;
          case 3:
            //SECURELOCK_SECUREUNKNOWNBIT
            myBitmap = new Bitmap(imageListStatus.Images[9]);
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "40Bit Security";
            break;
          case 4:
            //SECURELOCK_SET_SECUREBIT
            myBitmap = new Bitmap(imageListStatus.Images[9]);
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "56Bit Security";
            break;
          case 5:
            //SECURELOCK_FORTEZZA
            myBitmap = new Bitmap(imageListStatus.Images[9]);
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "Fortezza Security";
            break;
          case 6:
            //SECURELOCK_128BIT
            myBitmap = new Bitmap(imageListStatus.Images[9]);
            statusBar.Panels[2].Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
            statusBar.Panels[2].ToolTipText = "128Bit Security";
            break;
        }
        // The bitmap only makes the icon, and the icon replaced gives its handle back.
        if (myBitmap != null)
        {
          myBitmap.Dispose();
          // Runs only when a case set a new icon, so an unknown value never destroys the icon
          // still on show.
          if (iconPrevious != null) User32.DestroyIcon(iconPrevious.Handle);
        }
      }
      catch{}
    }

    #region change icon
    /// <summary>
    /// Used for the status panel's process icon; the first call finds no previous icon, so nothing
    /// is destroyed.
    /// </summary>
    public void SetIcon(ProcessIcon piIndex)
    {
      // The enum value is the image index; an index past the list's end throws, and this method
      // does not catch it.
      Bitmap myBitmap = new Bitmap(imageListStatus.Images[(int)piIndex]);
      System.Drawing.Icon iconPrevious = sbpStatus.Icon;
      sbpStatus.Icon = System.Drawing.Icon.FromHandle(myBitmap.GetHicon());
      // The bitmap only makes the icon, and the icon replaced gives its handle back.
      myBitmap.Dispose();
      if (iconPrevious != null) User32.DestroyIcon(iconPrevious.Handle);
    }
    #endregion

    /// <summary>
    /// Opening the dropdown on focus shows the addresses gathered by DocumentComplete.
    /// </summary>
    private void cmbAddress_Enter(object sender, System.EventArgs e)
    {
      // make sure the dropdown shows on getting focus
      cmbAddress.DroppedDown = true;
    }

    public string UploadURL
    {
      set{
        // An empty string keeps the current address; null is not filtered.
        if(value != "") strUploadURL = value;
      }
      get{
        return strUploadURL;
      }
    }

    public string WindowName
    {
      set{
        strName = value;
      }
      get{
        return strName;
      }
    }

    public bool LockAddress
    {
      set{
        // Read only in Load, so setting it after the form has loaded changes nothing.
        bLockAddress = value;
      }
      get{
        return bLockAddress;
      }
    }
  }
}
