/*
 * Builds the menu bar and tool bar of the entry tabs and hands them out through StudentMenu and
 * EntryToolbar. Close, Exit, View and Help items act at once through the GlobalModule singleton,
 * Genlib or a dialog. Delete, Print and the Save button instead raise MenuClicked carrying the
 * item's Name, so the owning tab does the work. File | Save reaches the tab only by clicking the
 * Save button. The View menu asks again whether NSLDS is available each time it opens.
 */
using System;
using System.Windows.Forms;
using Diagnostics = System.Diagnostics;

namespace DradaVia.ED.Gov.Global.Entry
{
    /// <summary>
    /// The menu bar and tool bar of the Global module's entry tabs. Save, Delete and Print are handled by the tab
    /// through MenuClicked; Close, Exit, the View and Help items are handled here.
    /// </summary>
    public class GlobalToolbars : UserControl
    {
        #region Designer Members

        private System.ComponentModel.IContainer components = null;
        private MenuStrip EntryMenuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem printToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem nSLDSToolStripMenuItem;
        private ToolStripMenuItem fAAAccessToCPSOnlineToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem HelpTopicsToolStripMenuItem;
        private ToolStripMenuItem howDoIToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem systemInformationToolStripMenuItem;
        private ToolStripMenuItem customerServiceToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStrip EntryToolStrip;
        private ToolStripButton closeStudent;
        private ToolStripButton saveButton;
        private ToolStripButton printButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton aboutButton;

        #endregion

        public GlobalToolbars()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so every menu and tool bar item already exists when
            // the data dictionary walks the control.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }

        /// <summary>
        /// Raised when a menu or tool bar item the tab handles is selected (Data: the item's name)
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> MenuClicked;

        /// <summary>
        /// The menu bar shown while the tab is active
        /// </summary>
        public MenuStrip StudentMenu
        {
            get { return this.EntryMenuStrip; }
        }

        /// <summary>
        /// The tool bar shown while the tab is active
        /// </summary>
        public ToolStrip EntryToolbar
        {
            get { return this.EntryToolStrip; }
        }

        /// <summary>
        /// Disposes the designer container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared by Delete, Print and the Save button. Data is the sender's Name, so Print arrives
        /// as "printToolStripMenuItem" from the menu but as "printButton" from the tool bar. A tab
        /// that compares names must accept both.
        /// </summary>
        private void UnhandledMenuItem_Clicked(object sender, EventArgs e)
        {
            var args = new SingleTypeCancelEventArgs<string>();
            args.Data = ((ToolStripItem)sender).Name;
            // Nothing here reads the event's cancel flag afterwards, so a handler's answer has no
            // effect on the tool bar.
            this.MenuClicked?.Invoke(sender, args);
        }

        /// <summary>
        /// File | Save saves as the Save button does
        /// </summary>
        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Raises the Save button's Click, so menu and button both send the single name
            // "saveButton" through MenuClicked.
            this.saveButton.PerformClick();
        }

        private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Also wired to the closeStudent button. The display returns to Home only when
            // CloseStudent returns true; otherwise the student stays open.
            if (GlobalModule.Instance.OpenStudentBar.CloseStudent())
            {
                GlobalModule.Instance.ParentApplication.SetDisplayMode(ApplicationEnum.DisplayMode.Home);
            }
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void NSLDSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks the module coded "A" to show NSLDS data for the module's current student.
            var ea = new CoordinateEventArgs();
            ea.DestinationIdentifierCode = "A";
            ea.Data = GlobalModule.Instance.CurrentStudent;
            ea.Hint = "DisplayNSLDS";
            GlobalModule.Instance.OnRequestCoordination(ref ea);
        }

        private void FAAAccessToCPSOnlineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var ea = new CoordinateEventArgs();
            ea.DestinationIdentifierCode = GlobalModule.Instance.IdentityCode;
            ea.Hint = "GetFAAURL";
            ea.Data = "FAAURL";
            // The handler's reply replaces Data. The shell opens it only when the request returns
            // true and Data is then a non-empty string.
            if (GlobalModule.Instance.OnRequestCoordination(ref ea) && !string.IsNullOrEmpty(ea.Data as string))
            {
                Genlib.OpenInShell(ea.Data.ToString());
            }
        }

        private void ViewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            var ea = new CoordinateEventArgs();
            ea.DestinationIdentifierCode = GlobalModule.Instance.IdentityCode;
            ea.Hint = "Has_NSLDS";
            GlobalModule.Instance.OnRequestCoordination(ref ea);
            // Short-circuit evaluation reads Data as a bool only when the request was handled. An
            // unhandled request leaves the item disabled.
            this.nSLDSToolStripMenuItem.Enabled = ea.Handled && (bool)ea.Data;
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

        private void SystemInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once its modal display ends.
            using (var frmSysInfo = new FrmSystemInfo())
            {
                frmSysInfo.ShowDialog(this);
            }
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Also wired to the aboutButton, so the menu item and the button show the same About
            // display.
            GlobalModule.Instance.ParentApplication.About();
        }

        private void InitializeComponent()
        {
            this.EntryMenuStrip = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.closeToolStripMenuItem = new ToolStripMenuItem();
            this.deleteToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.printToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator8 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.nSLDSToolStripMenuItem = new ToolStripMenuItem();
            this.fAAAccessToCPSOnlineToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.HelpTopicsToolStripMenuItem = new ToolStripMenuItem();
            this.howDoIToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.systemInformationToolStripMenuItem = new ToolStripMenuItem();
            this.customerServiceToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.EntryToolStrip = new ToolStrip();
            this.closeStudent = new ToolStripButton();
            this.saveButton = new ToolStripButton();
            this.printButton = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.aboutButton = new ToolStripButton();
            this.EntryMenuStrip.SuspendLayout();
            this.EntryToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // EntryMenuStrip
            // 
            this.EntryMenuStrip.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.viewToolStripMenuItem, this.helpToolStripMenuItem });
            this.EntryMenuStrip.Name = "EntryMenuStrip";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.saveToolStripMenuItem, this.closeToolStripMenuItem, this.deleteToolStripMenuItem, this.toolStripSeparator7,
                this.printToolStripMenuItem, this.toolStripSeparator8, this.exitToolStripMenuItem
            });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "*.L.FILEMENU";
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            this.saveToolStripMenuItem.Text = "*.L.FILESAVEMENU";
            this.saveToolStripMenuItem.Click += this.SaveToolStripMenuItem_Click;
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Text = "*.L.FILECLOSEMENU";
            this.closeToolStripMenuItem.Click += this.CloseToolStripMenuItem_Click;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Text = "*.L.FILEDELETEMENU";
            this.deleteToolStripMenuItem.Click += this.UnhandledMenuItem_Clicked;
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.P;
            this.printToolStripMenuItem.Text = "*.L.FILEPRINTMENU";
            this.printToolStripMenuItem.Click += this.UnhandledMenuItem_Clicked;
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "*.L.FILEXITMENU";
            this.exitToolStripMenuItem.Click += this.ExitToolStripMenuItem_Click;
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.nSLDSToolStripMenuItem, this.fAAAccessToCPSOnlineToolStripMenuItem });
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "*.L.VIEWMENU";
            this.viewToolStripMenuItem.DropDownOpening += this.ViewToolStripMenuItem_DropDownOpening;
            this.nSLDSToolStripMenuItem.Name = "nSLDSToolStripMenuItem";
            this.nSLDSToolStripMenuItem.Text = "*.L.ViewNSLDS";
            this.nSLDSToolStripMenuItem.Click += this.NSLDSToolStripMenuItem_Click;
            this.fAAAccessToCPSOnlineToolStripMenuItem.Name = "fAAAccessToCPSOnlineToolStripMenuItem";
            this.fAAAccessToCPSOnlineToolStripMenuItem.Text = "*.L.ViewFAAAccessToCPSOnline";
            this.fAAAccessToCPSOnlineToolStripMenuItem.Click += this.FAAAccessToCPSOnlineToolStripMenuItem_Click;
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.HelpTopicsToolStripMenuItem, this.howDoIToolStripMenuItem, this.toolStripSeparator4, this.systemInformationToolStripMenuItem,
                this.customerServiceToolStripMenuItem, this.toolStripSeparator5, this.aboutToolStripMenuItem
            });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "*.L.HELPMENU";
            this.HelpTopicsToolStripMenuItem.Name = "HelpTopicsToolStripMenuItem";
            this.HelpTopicsToolStripMenuItem.Text = "*.L.HELPTOPICSMENU";
            this.HelpTopicsToolStripMenuItem.Click += this.HelpTopicsToolStripMenuItem_Click;
            this.howDoIToolStripMenuItem.Name = "howDoIToolStripMenuItem";
            this.howDoIToolStripMenuItem.Text = "*.L.HELPHOWDOIMENU";
            this.howDoIToolStripMenuItem.Click += this.HowDoIToolStripMenuItem_Click;
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.systemInformationToolStripMenuItem.Name = "systemInformationToolStripMenuItem";
            this.systemInformationToolStripMenuItem.Text = "*.L.HELPSYSTEMINFORMATIONMENU";
            this.systemInformationToolStripMenuItem.Click += this.SystemInformationToolStripMenuItem_Click;
            this.customerServiceToolStripMenuItem.Name = "customerServiceToolStripMenuItem";
            this.customerServiceToolStripMenuItem.Text = "*.L.HELPCUSTOMERSERVICEMENU";
            this.customerServiceToolStripMenuItem.Click += this.CustomerServiceToolStripMenuItem_Click;
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "*.L.HELPABOUTMENU";
            this.aboutToolStripMenuItem.Click += this.AboutToolStripMenuItem_Click;
            // 
            // EntryToolStrip
            // 
            this.EntryToolStrip.Items.AddRange(new ToolStripItem[] { this.closeStudent, this.saveButton, this.printButton, this.toolStripSeparator1, this.aboutButton });
            this.EntryToolStrip.Name = "EntryToolStrip";
            this.closeStudent.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.closeStudent.Name = "closeStudent";
            this.closeStudent.Text = "*.L.FILECLOSEMENU(1)";
            this.closeStudent.Click += this.CloseToolStripMenuItem_Click;
            this.saveButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.saveButton.Name = "saveButton";
            this.saveButton.Text = "*.L.FILESAVEMENU(1)";
            this.saveButton.Click += this.UnhandledMenuItem_Clicked;
            this.printButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.printButton.Name = "printButton";
            this.printButton.Text = "*.L.FILEPRINTMENU(1)";
            this.printButton.Click += this.UnhandledMenuItem_Clicked;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.aboutButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.aboutButton.Name = "aboutButton";
            this.aboutButton.Text = "*.L.HELPABOUTMENU(1)";
            this.aboutButton.Click += this.AboutToolStripMenuItem_Click;
            // 
            // GlobalToolbars
            // 
            this.Controls.Add(this.EntryToolStrip);
            this.Controls.Add(this.EntryMenuStrip);
            this.Name = "GlobalToolbars";
            this.EntryMenuStrip.ResumeLayout(false);
            this.EntryMenuStrip.PerformLayout();
            this.EntryToolStrip.ResumeLayout(false);
            this.EntryToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
