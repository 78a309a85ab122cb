#pragma warning disable 1591
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace DradaVia.ED.Gov.Packaging{
	/// <summary>
	/// Summary description for PackagingToolbars.
	/// </summary>
	public partial class PackagingToolbars : System.Windows.Forms.UserControl {
		private System.ComponentModel.IContainer components;
		private MenuStrip EntryMenuStrip;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem saveToolStripMenuItem;
		private ToolStripMenuItem closeToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem exitToolStripMenuItem;
		private ToolStripMenuItem processToolStripMenuItem;
		private ToolStripMenuItem processPackageToolStripMenuItem;
		private ToolStripMenuItem processUnpackageToolStripMenuItem;
		private ToolStripMenuItem processRepackageToolStripMenuItem;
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
		private System.Windows.Forms.ToolStripButton closeStudent;
		private System.Windows.Forms.ToolStripButton saveButton;
		private System.Windows.Forms.ToolStripButton printButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton packageToolStripButton;
		private System.Windows.Forms.ToolStripButton unpackageToolStripButton;
		private System.Windows.Forms.ToolStripButton repackageToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton aboutButton;

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackagingToolbars));
			this.EntryMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.processToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.processPackageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.processUnpackageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.processRepackageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nSLDSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fAAAccessToCPSOnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.howDoIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.systemInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.customerServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EntryToolStrip = new System.Windows.Forms.ToolStrip();
			this.closeStudent = new System.Windows.Forms.ToolStripButton();
			this.saveButton = new System.Windows.Forms.ToolStripButton();
			this.printButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.packageToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.unpackageToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.repackageToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutButton = new System.Windows.Forms.ToolStripButton();
			this.EntryMenuStrip.SuspendLayout();
			this.EntryToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// EntryMenuStrip
			// 
			this.EntryMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.EntryMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.processToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.EntryMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.EntryMenuStrip.Name = "EntryMenuStrip";
			this.EntryMenuStrip.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
			this.EntryMenuStrip.Size = new System.Drawing.Size(710, 28);
			this.EntryMenuStrip.TabIndex = 2;
			this.EntryMenuStrip.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator7,
            this.printToolStripMenuItem,
            this.toolStripSeparator8,
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(108, 24);
			this.fileToolStripMenuItem.Text = "*.L.FILEMENU";
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
			this.saveToolStripMenuItem.Text = "*.L.FILESAVEMENU";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
			this.closeToolStripMenuItem.Text = "*.L.FILECLOSEMENU";
			this.closeToolStripMenuItem.Click += new System.EventHandler(this.CloseToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
			this.deleteToolStripMenuItem.Text = "*.L.FILEDELETEMENU";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(258, 6);
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			this.printToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.printToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
			this.printToolStripMenuItem.Text = "*.L.FILEPRINTMENU";
			this.printToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(258, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
			this.exitToolStripMenuItem.Text = "*.L.FILEXITMENU";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
			// 
			// processToolStripMenuItem
			// 
			this.processToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.processPackageToolStripMenuItem,
            this.processUnpackageToolStripMenuItem,
            this.processRepackageToolStripMenuItem});
			this.processToolStripMenuItem.Name = "processToolStripMenuItem";
			this.processToolStripMenuItem.Size = new System.Drawing.Size(143, 24);
			this.processToolStripMenuItem.Text = "*.L.PROCESSMENU";
			// 
			// processPackageToolStripMenuItem
			// 
			this.processPackageToolStripMenuItem.Name = "processPackageToolStripMenuItem";
			this.processPackageToolStripMenuItem.Size = new System.Drawing.Size(181, 26);
			this.processPackageToolStripMenuItem.Text = "P.L.Package";
			this.processPackageToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// processUnpackageToolStripMenuItem
			// 
			this.processUnpackageToolStripMenuItem.Name = "processUnpackageToolStripMenuItem";
			this.processUnpackageToolStripMenuItem.Size = new System.Drawing.Size(181, 26);
			this.processUnpackageToolStripMenuItem.Text = "P.L.Unpackage";
			this.processUnpackageToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// processRepackageToolStripMenuItem
			// 
			this.processRepackageToolStripMenuItem.Name = "processRepackageToolStripMenuItem";
			this.processRepackageToolStripMenuItem.Size = new System.Drawing.Size(181, 26);
			this.processRepackageToolStripMenuItem.Text = "P.L.Repackage";
			this.processRepackageToolStripMenuItem.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nSLDSToolStripMenuItem,
            this.fAAAccessToCPSOnlineToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(117, 24);
			this.viewToolStripMenuItem.Text = "*.L.VIEWMENU";
			this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.ViewToolStripMenuItem_DropDownOpening);
			// 
			// nSLDSToolStripMenuItem
			// 
			this.nSLDSToolStripMenuItem.Name = "nSLDSToolStripMenuItem";
			this.nSLDSToolStripMenuItem.Size = new System.Drawing.Size(291, 26);
			this.nSLDSToolStripMenuItem.Text = "*.L.ViewNSLDS";
			this.nSLDSToolStripMenuItem.Click += new System.EventHandler(this.NSLDSToolStripMenuItem_Click);
			// 
			// fAAAccessToCPSOnlineToolStripMenuItem
			// 
			this.fAAAccessToCPSOnlineToolStripMenuItem.Name = "fAAAccessToCPSOnlineToolStripMenuItem";
			this.fAAAccessToCPSOnlineToolStripMenuItem.Size = new System.Drawing.Size(291, 26);
			this.fAAAccessToCPSOnlineToolStripMenuItem.Text = "*.L.ViewFAAAccessToCPSOnline";
			this.fAAAccessToCPSOnlineToolStripMenuItem.Click += new System.EventHandler(this.FAAAccessToCPSOnlineToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HelpTopicsToolStripMenuItem,
            this.howDoIToolStripMenuItem,
            this.toolStripSeparator4,
            this.systemInformationToolStripMenuItem,
            this.customerServiceToolStripMenuItem,
            this.toolStripSeparator5,
            this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(116, 24);
			this.helpToolStripMenuItem.Text = "*.L.HELPMENU";
			// 
			// HelpTopicsToolStripMenuItem
			// 
			this.HelpTopicsToolStripMenuItem.Name = "HelpTopicsToolStripMenuItem";
			this.HelpTopicsToolStripMenuItem.Size = new System.Drawing.Size(331, 26);
			this.HelpTopicsToolStripMenuItem.Text = "*.L.HELPTOPICSMENU";
			this.HelpTopicsToolStripMenuItem.Click += new System.EventHandler(this.HelpTopicsToolStripMenuItem_Click);
			// 
			// howDoIToolStripMenuItem
			// 
			this.howDoIToolStripMenuItem.Name = "howDoIToolStripMenuItem";
			this.howDoIToolStripMenuItem.Size = new System.Drawing.Size(331, 26);
			this.howDoIToolStripMenuItem.Text = "*.L.HELPHOWDOIMENU";
			this.howDoIToolStripMenuItem.Click += new System.EventHandler(this.HowDoIToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(328, 6);
			// 
			// systemInformationToolStripMenuItem
			// 
			this.systemInformationToolStripMenuItem.Name = "systemInformationToolStripMenuItem";
			this.systemInformationToolStripMenuItem.Size = new System.Drawing.Size(331, 26);
			this.systemInformationToolStripMenuItem.Text = "*.L.HELPSYSTEMINFORMATIONMENU";
			this.systemInformationToolStripMenuItem.Click += new System.EventHandler(this.SystemInformationToolStripMenuItem_Click);
			// 
			// customerServiceToolStripMenuItem
			// 
			this.customerServiceToolStripMenuItem.Name = "customerServiceToolStripMenuItem";
			this.customerServiceToolStripMenuItem.Size = new System.Drawing.Size(331, 26);
			this.customerServiceToolStripMenuItem.Text = "*.L.HELPCUSTOMERSERVICEMENU";
			this.customerServiceToolStripMenuItem.Click += new System.EventHandler(this.CustomerServiceToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(328, 6);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(331, 26);
			this.aboutToolStripMenuItem.Text = "*.L.HELPABOUTMENU";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
			// 
			// EntryToolStrip
			// 
			this.EntryToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.EntryToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeStudent,
            this.saveButton,
            this.printButton,
            this.toolStripSeparator3,
            this.packageToolStripButton,
            this.unpackageToolStripButton,
            this.repackageToolStripButton,
            this.toolStripSeparator1,
            this.aboutButton});
			this.EntryToolStrip.Location = new System.Drawing.Point(0, 28);
			this.EntryToolStrip.Name = "EntryToolStrip";
			this.EntryToolStrip.Size = new System.Drawing.Size(710, 27);
			this.EntryToolStrip.TabIndex = 3;
			this.EntryToolStrip.Text = "toolStrip1";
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
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
			// 
			// packageToolStripButton
			// 
			this.packageToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.packageToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("packageToolStripButton.Image")));
			this.packageToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.packageToolStripButton.Name = "packageToolStripButton";
			this.packageToolStripButton.Size = new System.Drawing.Size(24, 24);
			this.packageToolStripButton.Text = "P.L.Package(1)";
			this.packageToolStripButton.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// unpackageToolStripButton
			// 
			this.unpackageToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.unpackageToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("unpackageToolStripButton.Image")));
			this.unpackageToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.unpackageToolStripButton.Name = "unpackageToolStripButton";
			this.unpackageToolStripButton.Size = new System.Drawing.Size(24, 24);
			this.unpackageToolStripButton.Text = "P.L.Unpackage(1)";
			this.unpackageToolStripButton.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// repackageToolStripButton
			// 
			this.repackageToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.repackageToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("repackageToolStripButton.Image")));
			this.repackageToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.repackageToolStripButton.Name = "repackageToolStripButton";
			this.repackageToolStripButton.Size = new System.Drawing.Size(24, 24);
			this.repackageToolStripButton.Text = "P.L.Repackage(1)";
			this.repackageToolStripButton.Click += new System.EventHandler(this.UnhandledMenuItem_Clicked);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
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
			// PackagingToolbars
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.EntryToolStrip);
			this.Controls.Add(this.EntryMenuStrip);
			this.Name = "PackagingToolbars";
			this.Size = new System.Drawing.Size(710, 83);
			this.EntryMenuStrip.ResumeLayout(false);
			this.EntryMenuStrip.PerformLayout();
			this.EntryToolStrip.ResumeLayout(false);
			this.EntryToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
#pragma warning restore 1591
