/*
 * Supplies a shared menu bar and toolbar for student screens: a host takes the two strips through
 * StudentMenu and WebToolbar, sets CurrentStudent and the two URLs, and may remove, disable or
 * show items by their Name. Items this control does not act on itself, namely save, print, the
 * Process item and the hidden list items, are forwarded through MenuClicked carrying the clicked
 * item's Name. Close, exit, help, about, the NSLDS view and the two web links are handled here,
 * mostly through the ApplicationProcessingModule singleton. Opening the View menu sends a
 * coordination request to decide whether the NSLDS item is enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using DataConv = System.Convert;




namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
	public class AppsToolbars : System.Windows.Forms.UserControl
	{
		#region Designer Members

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip WebMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem nSLDSToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cODAcceptedStudentIDToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fAAAccessToCPSOnlineToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem HelpTopicsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem howDoIToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem systemInformationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem customerServiceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem iFAPWebSiteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolStrip WebToolStrip;
		private System.Windows.Forms.ToolStripButton aboutButton;
		private System.Windows.Forms.ToolStripMenuItem processToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem processActivateTransaction;
		private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton printButton;
		private System.Windows.Forms.ToolStripButton saveButton;
		private System.Windows.Forms.ToolStripButton closeStudent;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem ListChangesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem FAAInformationToolStripMenuItem;

		#endregion

		public AppsToolbars()
		{
			InitializeComponent();
			// Runs after InitializeComponent so that every designer-created item already exists
			// when the control is passed to InitAllFields.
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
		}

		#region Control Events

		/// <summary>
		/// Raised when a menu's item is selected by the user
		/// </summary>
		public event EventHandler<SingleTypeCancelEventArgs<string>> MenuClicked;

		#endregion

		#region Properties

		/// <summary>
		/// The NSLDS item opens its dialog for this student's OriginalSSN; FAFSAEntryComponent sets
		/// it when the toolbar is built and whenever the student changes.
		/// </summary>
		public IStudent CurrentStudent { get; set; }
		/// <summary>
		/// The MenuStrip used by the Student
		/// </summary>
		public MenuStrip StudentMenu
		{
			get { return WebMenuStrip; }
		}

		/// <summary>
		/// Returns the Student toolstrip
		/// </summary>
		public ToolStrip WebToolbar
		{
			get { return WebToolStrip; }
		}

		#region // IFAP URL Properties

		/// <summary>
		/// Both URLs default to empty, and their click handlers return without opening anything
		/// until a host sets a non-empty value.
		/// </summary>
		private string faaMainURL = string.Empty;
		public string FAAMainURL
		{
			get { return faaMainURL; }
			set { faaMainURL = value; }
		}
		private string faaAccessURL = string.Empty;
		public string FAAAccessURL
		{
			get { return faaAccessURL; }
			set { faaAccessURL = value; }
		}
		#endregion
		#endregion

		#region Internal Methods
		/// <summary>
		/// Save, print, the Process item and the hidden list items all use this handler, from the
		/// menu and from the buttons. Data holds the clicked item's Name, so a subscriber receives
		/// "saveButton" and "saveToolStripMenuItem" as different values for the same action. If
		/// nothing subscribes, the click does nothing.
		/// </summary>
		private void UnhandledMenuItem_Clicked(object sender, EventArgs e)
		{
			SingleTypeCancelEventArgs<string> args = new SingleTypeCancelEventArgs<string>();
			args.Data = (sender as ToolStripItem).Name;
			MenuClicked?.Invoke(sender, args);
		}
		#endregion
		/// <summary>
		/// The File close item and the closeStudent toolbar button both use this handler; the
		/// display mode switches only when CloseStudent returns true.
		/// </summary>
		private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (ApplicationProcessingModule.Instance.OpenStudentBar.CloseStudent())
			{
				ApplicationProcessingModule.Instance.ParentApplication.SetDisplayMode(ApplicationEnum.DisplayMode.StudentSelectedMode);
			}
		}

		private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

	
		/// <summary>
		/// The dialog is shown modally and disposed when it closes.
		/// </summary>
		private void NSLDSToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (FrmNSLDSView nslds = new FrmNSLDSView(CurrentStudent.OriginalSSN))
			{
				nslds.ShowDialog();
			}
		}

		private void HelpTopicsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
			Genlib.ShowHelpTopic(this, "exp");
		}

		private void HowDoIToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
			Genlib.ShowHelp(this, "how");
		}

		private void CustomerServiceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Genlib.ShowHelp(this, "exp", 34004);
		}

		private void IFAPWebSiteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(faaMainURL))
			{
				//as the FAFSA tab opens it: a relative address is a page beside the settings, and under Mono a computer without a browser throws
				FAFSAEntryUI.OpenInBrowser(faaMainURL);
			}
		}

		private void FAAAccessToCPSOnlineToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(faaAccessURL))
			{
				FAFSAEntryUI.OpenInBrowser(faaAccessURL);
			}
		}

		private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ApplicationProcessingModule.Instance.ParentApplication.About();
		}

		private void SystemInformationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (FrmSystemInfo systemInfo = new FrmSystemInfo())
			{
				systemInfo.ShowDialog(this);
			}
		}

		/// <summary>
		/// The query is repeated each time View opens, so the NSLDS item tracks the current
		/// student; an unhandled request leaves the item's last enabled state in place. Indexing
		/// [0] relies on the item still being in the strip, and InitToolbars in FAFSAEntryComponent
		/// does not remove it.
		/// </summary>
		private void ViewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{

			//Is there NSLDS Data for this student?
			CoordinateEventArgs arg = new CoordinateEventArgs();
			arg.DestinationIdentifierCode = "B";
			arg.Hint = "Has_NSLDS";
			ApplicationProcessingModule.Instance.OnRequestCoordination(ref arg);
			if (arg.Handled)
				StudentMenu.Items.FindItems("nSLDSToolStripMenuItem", true)[0].Enabled = Convert.ToBoolean(arg.Data);
		}

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The menu strip sits at the top and is 24 pixels high, and the toolbar is placed at y 24
		/// directly below it. Save and print carry Ctrl+S and Ctrl+P shortcuts. The two list items
		/// under View start hidden, and the COD item has no click handler.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppsToolbars));
			this.WebMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.processToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.processActivateTransaction = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nSLDSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cODAcceptedStudentIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fAAAccessToCPSOnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ListChangesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FAAInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.howDoIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.systemInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.customerServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.iFAPWebSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.WebToolStrip = new System.Windows.Forms.ToolStrip();
			this.closeStudent = new System.Windows.Forms.ToolStripButton();
			this.saveButton = new System.Windows.Forms.ToolStripButton();
			this.printButton = new System.Windows.Forms.ToolStripButton();
			this.aboutButton = new System.Windows.Forms.ToolStripButton();
			this.WebMenuStrip.SuspendLayout();
			this.WebToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// WebMenuStrip
			// 
			this.WebMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.WebMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.processToolStripMenuItem,
			this.viewToolStripMenuItem,
			this.helpToolStripMenuItem});
			this.WebMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.WebMenuStrip.Name = "WebMenuStrip";
			this.WebMenuStrip.Size = new System.Drawing.Size(685, 24);
			this.WebMenuStrip.TabIndex = 2;
			this.WebMenuStrip.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.saveToolStripMenuItem,
			this.closeToolStripMenuItem,
			this.toolStripSeparator8,
			this.printToolStripMenuItem,
			this.toolStripSeparator1,
			this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(91, 20);
			this.fileToolStripMenuItem.Text = "*.L.FILEMENU";
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
			this.saveToolStripMenuItem.Text = "*.L.FILESAVEMENU";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
			this.closeToolStripMenuItem.Text = "*.L.FILECLOSEMENU";
			this.closeToolStripMenuItem.Click += new System.EventHandler(this.CloseToolStripMenuItem_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(217, 6);
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			this.printToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.printToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
			this.printToolStripMenuItem.Text = "*.L.FILEPRINTMENU";
			this.printToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(217, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
			this.exitToolStripMenuItem.Text = "*.L.FILEXITMENU";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
			// 
			// processToolStripMenuItem
			// 
			this.processToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.processActivateTransaction});
			this.processToolStripMenuItem.Name = "processToolStripMenuItem";
			this.processToolStripMenuItem.Size = new System.Drawing.Size(119, 20);
			this.processToolStripMenuItem.Text = "*.L.PROCESSMENU";
			// 
			// processActivateTransaction
			// 
			this.processActivateTransaction.Name = "processActivateTransaction";
			this.processActivateTransaction.Size = new System.Drawing.Size(199, 22);
			this.processActivateTransaction.Text = "A.L.ActivateTransaction";
			this.processActivateTransaction.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.nSLDSToolStripMenuItem,
			this.cODAcceptedStudentIDToolStripMenuItem,
			this.fAAAccessToCPSOnlineToolStripMenuItem,
			this.ListChangesToolStripMenuItem,
			this.FAAInformationToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(97, 20);
			this.viewToolStripMenuItem.Text = "*.L.VIEWMENU";
			this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.ViewToolStripMenuItem_DropDownOpening);
			// 
			// nSLDSToolStripMenuItem
			// 
			this.nSLDSToolStripMenuItem.Name = "nSLDSToolStripMenuItem";
			this.nSLDSToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
			this.nSLDSToolStripMenuItem.Text = "*.L.ViewNSLDS";
			this.nSLDSToolStripMenuItem.Click += new System.EventHandler(this.NSLDSToolStripMenuItem_Click);
			// 
			// cODAcceptedStudentIDToolStripMenuItem
			// 
			this.cODAcceptedStudentIDToolStripMenuItem.Name = "cODAcceptedStudentIDToolStripMenuItem";
			this.cODAcceptedStudentIDToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
			this.cODAcceptedStudentIDToolStripMenuItem.Text = "B.L.ViewCODAcceptedStudentID";
			// 
			// fAAAccessToCPSOnlineToolStripMenuItem
			// 
			this.fAAAccessToCPSOnlineToolStripMenuItem.Name = "fAAAccessToCPSOnlineToolStripMenuItem";
			this.fAAAccessToCPSOnlineToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
			this.fAAAccessToCPSOnlineToolStripMenuItem.Text = "*.L.ViewFAAAccessToCPSOnline";
			this.fAAAccessToCPSOnlineToolStripMenuItem.Click += new System.EventHandler(this.FAAAccessToCPSOnlineToolStripMenuItem_Click);
			// 
			// ListChangesToolStripMenuItem
			// 
			this.ListChangesToolStripMenuItem.Name = "ListChangesToolStripMenuItem";
			this.ListChangesToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
			this.ListChangesToolStripMenuItem.Tag = "*.L.ListChanges";
			this.ListChangesToolStripMenuItem.Text = "*.L.ListChanges";
			this.ListChangesToolStripMenuItem.Visible = false;
			this.ListChangesToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// FAAInformationToolStripMenuItem
			// 
			this.FAAInformationToolStripMenuItem.Name = "FAAInformationToolStripMenuItem";
			this.FAAInformationToolStripMenuItem.Size = new System.Drawing.Size(245, 22);
			this.FAAInformationToolStripMenuItem.Tag = "A.L.FAAInformation";
			this.FAAInformationToolStripMenuItem.Text = "A.L.FAAInformation";
			this.FAAInformationToolStripMenuItem.Visible = false;
			this.FAAInformationToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.HelpTopicsToolStripMenuItem,
			this.howDoIToolStripMenuItem,
			this.toolStripSeparator4,
			this.systemInformationToolStripMenuItem,
			this.customerServiceToolStripMenuItem,
			this.iFAPWebSiteToolStripMenuItem,
			this.toolStripSeparator5,
			this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(98, 20);
			this.helpToolStripMenuItem.Text = "*.L.HELPMENU";
			// 
			// HelpTopicsToolStripMenuItem
			// 
			this.HelpTopicsToolStripMenuItem.Name = "HelpTopicsToolStripMenuItem";
			this.HelpTopicsToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
			this.HelpTopicsToolStripMenuItem.Text = "*.L.HELPTOPICSMENU";
			this.HelpTopicsToolStripMenuItem.Click += new System.EventHandler(this.HelpTopicsToolStripMenuItem_Click);
			// 
			// howDoIToolStripMenuItem
			// 
			this.howDoIToolStripMenuItem.Name = "howDoIToolStripMenuItem";
			this.howDoIToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
			this.howDoIToolStripMenuItem.Text = "*.L.HELPHOWDOIMENU";
			this.howDoIToolStripMenuItem.Click += new System.EventHandler(this.HowDoIToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(274, 6);
			// 
			// systemInformationToolStripMenuItem
			// 
			this.systemInformationToolStripMenuItem.Name = "systemInformationToolStripMenuItem";
			this.systemInformationToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
			this.systemInformationToolStripMenuItem.Text = "*.L.HELPSYSTEMINFORMATIONMENU";
			this.systemInformationToolStripMenuItem.Click += new System.EventHandler(this.SystemInformationToolStripMenuItem_Click);
			// 
			// customerServiceToolStripMenuItem
			// 
			this.customerServiceToolStripMenuItem.Name = "customerServiceToolStripMenuItem";
			this.customerServiceToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
			this.customerServiceToolStripMenuItem.Text = "*.L.HELPCUSTOMERSERVICEMENU";
			this.customerServiceToolStripMenuItem.Click += new System.EventHandler(this.CustomerServiceToolStripMenuItem_Click);
			// 
			// iFAPWebSiteToolStripMenuItem
			// 
			this.iFAPWebSiteToolStripMenuItem.Name = "iFAPWebSiteToolStripMenuItem";
			this.iFAPWebSiteToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
			this.iFAPWebSiteToolStripMenuItem.Text = "*.L.IFAPWebSite";
			this.iFAPWebSiteToolStripMenuItem.Click += new System.EventHandler(this.IFAPWebSiteToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(274, 6);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
			this.aboutToolStripMenuItem.Text = "*.L.HELPABOUTMENU";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
			// 
			// WebToolStrip
			// 
			this.WebToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.WebToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.closeStudent,
			this.saveButton,
			this.printButton,
			this.aboutButton});
			this.WebToolStrip.Location = new System.Drawing.Point(0, 24);
			this.WebToolStrip.Name = "WebToolStrip";
			this.WebToolStrip.Size = new System.Drawing.Size(685, 27);
			this.WebToolStrip.TabIndex = 3;
			this.WebToolStrip.Text = "toolStrip1";
			// 
			// closeStudent
			// 
			this.closeStudent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.closeStudent.Image = ((System.Drawing.Image)(resources.GetObject("closeStudent.Image")));
			this.closeStudent.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.closeStudent.Name = "closeStudent";
			this.closeStudent.Size = new System.Drawing.Size(24, 24);
			this.closeStudent.Text = "*.L.FILECLOSEMENU(1)";
			this.closeStudent.Click += new System.EventHandler(this.CloseToolStripMenuItem_Click);
			// 
			// saveButton
			// 
			this.saveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveButton.Image = ((System.Drawing.Image)(resources.GetObject("saveButton.Image")));
			this.saveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(24, 24);
			this.saveButton.Text = "*.L.FILESAVEMENU(1)";
			this.saveButton.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// printButton
			// 
			this.printButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.printButton.Image = ((System.Drawing.Image)(resources.GetObject("printButton.Image")));
			this.printButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.printButton.Name = "printButton";
			this.printButton.Size = new System.Drawing.Size(24, 24);
			this.printButton.Text = "*.L.FILEPRINTMENU(1)";
			this.printButton.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// aboutButton
			// 
			this.aboutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.aboutButton.Image = ((System.Drawing.Image)(resources.GetObject("aboutButton.Image")));
			this.aboutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.aboutButton.Name = "aboutButton";
			this.aboutButton.Size = new System.Drawing.Size(24, 24);
			this.aboutButton.Text = "*.L.HELPABOUTMENU(1)";
			this.aboutButton.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
			// 
			// AppsToolbars
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.WebToolStrip);
			this.Controls.Add(this.WebMenuStrip);
			this.Name = "AppsToolbars";
			this.Size = new System.Drawing.Size(685, 150);
			this.WebMenuStrip.ResumeLayout(false);
			this.WebMenuStrip.PerformLayout();
			this.WebToolStrip.ResumeLayout(false);
			this.WebToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
