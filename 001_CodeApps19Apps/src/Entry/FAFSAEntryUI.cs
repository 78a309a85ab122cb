/*
 * Shows the open student's formatted SSN and an address in read-only boxes, with two buttons that
 * pass stored addresses to Genlib.OpenInShell. The address setters turn null into empty and enable
 * their button only for a non-empty value. LoadAutomationDialog copies the stored fields into the
 * boxes and buttons, so set OriginalSSN and the addresses before calling it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
	/// <summary>
	/// The FAFSA tab: FAA Access to CPS Online for the open student. The site is opened in the system's
	/// web browser at the address Global hands over; the tab shows that address and the student's SSN.
	/// </summary>
	public class FAFSAEntryUI : UserControl
	{
		#region Fields
		/// <summary>
		/// These fields never hold null, because each setter turns null into empty, so the Length
		/// checks below need no null test.
		/// </summary>
		private string originalSSN = string.Empty;
		private string faaMainURL = string.Empty;
		private string faaAccessURL = string.Empty;

		private TableLayoutPanel tableLayoutPanel1;
		private Label labelTitle;
		private Label labelAddress;
		private TextBox textBoxAddress;
		private Label labelSSN;
		private TextBox textBoxSSN;
		private Label labelBrowser;
		private FlowLayoutPanel flowLayoutPanelButtons;
		private Button buttonOpenFAAAccess;
		private Button buttonOpenFAAMain;
		#endregion

		/// <summary>
		/// Creates the tab
		/// </summary>
		public FAFSAEntryUI()
		{
			InitializeComponent();
			// Must follow InitializeComponent, since the controls it creates are what this call
			// receives through this.
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
		}

		#region Properties
		/// <summary>
		/// Original SSN of the open student, empty when none is open
		/// </summary>
		public string OriginalSSN
		{
			get { return originalSSN; }
			set { originalSSN = value ?? string.Empty; }
		}

		/// <summary>
		/// Address of the FAA main (IFAP) site
		/// </summary>
		public string FAAMainURL
		{
			get { return faaMainURL; }
			set
			{
				faaMainURL = value ?? string.Empty;
				// Setting null stores "" and disables the button.
				buttonOpenFAAMain.Enabled = faaMainURL.Length > 0;
			}
		}

		/// <summary>
		/// Address of FAA Access to CPS Online
		/// </summary>
		public string FAAAccessURL
		{
			get { return faaAccessURL; }
			set
			{
				faaAccessURL = value ?? string.Empty;
				// Unlike FAAMainURL, this setter also refreshes the address box at once.
				textBoxAddress.Text = faaAccessURL;
				buttonOpenFAAAccess.Enabled = faaAccessURL.Length > 0;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Shows the site's address and the open student, ready to open the site
		/// </summary>
		public void LoadAutomationDialog()
		{
			textBoxAddress.Text = faaAccessURL;
			// An empty SSN leaves the box empty instead of calling Genlib.FormatSSN.
			textBoxSSN.Text = originalSSN.Length > 0 ? Genlib.FormatSSN(originalSSN) : string.Empty;
			buttonOpenFAAAccess.Enabled = faaAccessURL.Length > 0;
			buttonOpenFAAMain.Enabled = faaMainURL.Length > 0;
		}

		/// <summary>
		/// Opens an address in the system's web browser; a computer without one gets a message
		/// </summary>
		/// <param name="url">The address from the settings</param>
		internal static void OpenInBrowser(string url)
		{
			// A failure is logged and not rethrown, so it never leaves the click handler.
			try
			{
				Genlib.OpenInShell(url);
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Application);
			}
		}

		private void ButtonOpenFAAAccess_Click(object sender, EventArgs e)
		{
			OpenInBrowser(faaAccessURL);
		}

		private void ButtonOpenFAAMain_Click(object sender, EventArgs e)
		{
			OpenInBrowser(faaMainURL);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Both buttons start disabled until a URL setter or LoadAutomationDialog enables them.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.labelTitle = new Label();
			this.labelAddress = new Label();
			this.textBoxAddress = new TextBox();
			this.labelSSN = new Label();
			this.textBoxSSN = new TextBox();
			this.labelBrowser = new Label();
			this.flowLayoutPanelButtons = new FlowLayoutPanel();
			this.buttonOpenFAAAccess = new Button();
			this.buttonOpenFAAMain = new Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.labelTitle, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelAddress, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.textBoxAddress, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelSSN, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.textBoxSSN, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.labelBrowser, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanelButtons, 0, 4);
			this.tableLayoutPanel1.SetColumnSpan(this.labelTitle, 2);
			this.tableLayoutPanel1.SetColumnSpan(this.labelBrowser, 2);
			this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanelButtons, 2);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new Padding(12);
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			// 
			// labelTitle
			// 
			this.labelTitle.AutoSize = true;
			this.labelTitle.Font = new Font(this.Font, FontStyle.Bold);
			this.labelTitle.Margin = new Padding(3, 0, 3, 12);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Text = "*.L.ViewFAAAccessToCPSOnline";
			// 
			// labelAddress
			// 
			this.labelAddress.Anchor = AnchorStyles.Left;
			this.labelAddress.AutoSize = true;
			this.labelAddress.Name = "labelAddress";
			this.labelAddress.Text = "A.L.FAAAccessAddress";
			// 
			// textBoxAddress
			// 
			this.textBoxAddress.Dock = DockStyle.Fill;
			this.textBoxAddress.Name = "textBoxAddress";
			this.textBoxAddress.ReadOnly = true;
			// 
			// labelSSN
			// 
			this.labelSSN.Anchor = AnchorStyles.Left;
			this.labelSSN.AutoSize = true;
			this.labelSSN.Name = "labelSSN";
			this.labelSSN.Text = "A.F.NSLDS_SSNORIG";
			// 
			// textBoxSSN
			// 
			this.textBoxSSN.Name = "textBoxSSN";
			this.textBoxSSN.ReadOnly = true;
			this.textBoxSSN.MinimumSize = new Size(120, 0);
			// 
			// labelBrowser
			// 
			this.labelBrowser.AutoSize = true;
			this.labelBrowser.Margin = new Padding(3, 12, 3, 6);
			this.labelBrowser.Name = "labelBrowser";
			this.labelBrowser.Text = "A.L.FAAAccessBrowser";
			// 
			// flowLayoutPanelButtons
			// 
			this.flowLayoutPanelButtons.AutoSize = true;
			this.flowLayoutPanelButtons.Controls.Add(this.buttonOpenFAAAccess);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonOpenFAAMain);
			this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
			// 
			// buttonOpenFAAAccess
			// 
			this.buttonOpenFAAAccess.AutoSize = true;
			this.buttonOpenFAAAccess.Enabled = false;
			this.buttonOpenFAAAccess.MinimumSize = new Size(160, 28);
			this.buttonOpenFAAAccess.Name = "buttonOpenFAAAccess";
			this.buttonOpenFAAAccess.Text = "A.L.OpenFAAAccess";
			this.buttonOpenFAAAccess.Click += new EventHandler(this.ButtonOpenFAAAccess_Click);
			// 
			// buttonOpenFAAMain
			// 
			this.buttonOpenFAAMain.AutoSize = true;
			this.buttonOpenFAAMain.Enabled = false;
			this.buttonOpenFAAMain.MinimumSize = new Size(160, 28);
			this.buttonOpenFAAMain.Name = "buttonOpenFAAMain";
			this.buttonOpenFAAMain.Text = "*.L.IFAPWebSite";
			this.buttonOpenFAAMain.Click += new EventHandler(this.ButtonOpenFAAMain_Click);
			// 
			// FAFSAEntryUI
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "FAFSAEntryUI";
			this.Size = new Size(685, 400);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanelButtons.ResumeLayout(false);
			this.flowLayoutPanelButtons.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
