/*
 * Hosts a MultipleEntry: the entry's own control fills the middle panel, and the group below
 * chooses where the edit report goes (printer, screen, or a file with an optional password).
 * Buttons open the selection criteria, run, close or show help. Run validates the report choice,
 * copies OutputTo, ReportFile and ReportPassword into the entry, then hands control to the entry's
 * Process, whose result RunEntry returns. The form holds no student data of its own; Filter reads
 * and writes the entry's filter. When the window closes, a lock the entry still holds is released.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Window of a multiple entry: the fields to change, the selection criteria of the students, where the edit
    /// report goes, and Run, which locks the tables, shows the students and saves the changes.
    /// </summary>
    public class FrmMultipleEntry : Form
    {
        private MultipleEntry entry;
        private Panel panelEntry;
        private GroupBox groupBoxReport;
        private RadioButton radioButtonPrintToPrinter;
        private RadioButton radioButtonPrintToScreen;
        private RadioButton radioButtonPrintToFile;
        private Button buttonReportToFile;
        private TextBox textBoxReportToFile;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Label labelVerifyPassword;
        private TextBox textBoxVerifyPassword;
        private Button buttonSelectionCriteria;
        private Button buttonRun;
        private Button buttonClose;
        private Button buttonHelp;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmMultipleEntry"/> class.
        /// </summary>
        /// <param name="entry">The multiple entry shown.</param>
        public FrmMultipleEntry(MultipleEntry entry)
        {
            // A null entry is rejected before any control is built, since the help, selection and
            // run handlers all use it.
            this.entry = entry ?? throw new ArgumentNullException(nameof(entry));

            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // The caption is set after InitAllFields, to the entry's own name.
            this.Text = entry.Name;

            // The entry supplies its own editing control, which is docked to fill panelEntry.
            Control view = entry.GetInterface();
            view.Dock = DockStyle.Fill;
            this.panelEntry.Controls.Add(view);

            // Any OutputTo other than File or Screen selects the printer option.
            switch (entry.OutputTo)
            {
                case PrintingEnum.PrinterOutputOptions.File:
                    this.radioButtonPrintToFile.Checked = true;
                    break;
                case PrintingEnum.PrinterOutputOptions.Screen:
                    this.radioButtonPrintToScreen.Checked = true;
                    break;
                default:
                    this.radioButtonPrintToPrinter.Checked = true;
                    break;
            }

            // Brings the file controls in line with the option just chosen: with Printer or Screen
            // they start disabled.
            this.PrintTo_CheckedChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the multiple entry shown.
        /// </summary>
        public MultipleEntry Entry
        {
            get { return this.entry; }
        }

        /// <summary>
        /// Gets or sets the students the multiple entry changes, like the records of a query; all students when null.
        /// </summary>
        public System.Data.DataTable Filter
        {
            // Passes straight through to the entry, so a filter set before or after showing the
            // window is the one Process sees.
            get { return this.entry.Filter; }
            set { this.entry.Filter = value; }
        }

        /// <summary>
        /// Checks where the edit report goes, hands it to the multiple entry and runs it.
        /// </summary>
        /// <returns>True if the multiple entry ran.</returns>
        public bool RunEntry()
        {
            // File output needs a file name; on failure RunEntry returns false without touching
            // the entry's settings.
            if (this.radioButtonPrintToFile.Checked && string.IsNullOrEmpty(this.textBoxReportToFile.Text))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME(1)", new object[] { ApplicationObjects.DataDictionary.GetText("*.L.REPORT") }, MessageBoxButtons.OK);
                return false;
            }

            // The password and its verification must match exactly, with a case-sensitive
            // comparison; two empty boxes match, so a file report without a password passes.
            if (this.radioButtonPrintToFile.Checked && this.textBoxPassword.Text != this.textBoxVerifyPassword.Text)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.PASSWORD_VER", MessageBoxButtons.OK);
                return false;
            }

            // Printer is the fallback when neither the File nor the Screen option is checked.
            this.entry.OutputTo = this.radioButtonPrintToFile.Checked ? PrintingEnum.PrinterOutputOptions.File
                : this.radioButtonPrintToScreen.Checked ? PrintingEnum.PrinterOutputOptions.Screen : PrintingEnum.PrinterOutputOptions.Printer;
            // For screen or printer output, the file name and password are set to empty strings so
            // that values typed earlier do not carry over into the entry.
            this.entry.ReportFile = this.radioButtonPrintToFile.Checked ? this.textBoxReportToFile.Text : string.Empty;
            this.entry.ReportPassword = this.radioButtonPrintToFile.Checked ? this.textBoxPassword.Text : string.Empty;

            // ButtonRun_Click ignores this result; callers of RunEntry can use it.
            return this.entry.Process();
        }

        /// <summary>
        /// Releases the locks the multiple entry may hold when the window closes.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // OnFormClosed runs however the window closes (Close button, Esc, the caption's X), so
            // a lock taken during Run is released on every close path.
            if (this.entry.IsLocked)
            {
                this.entry.Unlock();
            }

            base.OnFormClosed(e);
        }

        /// <summary>
        /// One handler serves all three option buttons: the file name, its button and both password
        /// boxes are enabled only for File.
        /// </summary>
        private void PrintTo_CheckedChanged(object sender, EventArgs e)
        {
            bool file = this.radioButtonPrintToFile.Checked;
            this.buttonReportToFile.Enabled = file;
            this.textBoxReportToFile.Enabled = file;
            this.textBoxPassword.Enabled = file;
            this.textBoxVerifyPassword.Enabled = file;
        }

        private void ButtonReportToFile_Click(object sender, EventArgs e)
        {
            // When the user types a name without an extension, ".PDF" is added; choosing an
            // existing file asks before overwriting.
            using (var sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.CheckPathExists = true;
                sfd.DefaultExt = "PDF";
                sfd.FileName = this.textBoxReportToFile.Text;
                sfd.Filter = ApplicationObjects.DataDictionary.GetText("*.L.ReportFileFilter(2)");
                sfd.OverwritePrompt = true;
                sfd.Title = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON");
                if (!string.IsNullOrEmpty(this.textBoxReportToFile.Text))
                {
                    // Starts the dialog in the folder of the current name; a relative name is
                    // resolved against the current directory.
                    sfd.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(this.textBoxReportToFile.Text));
                }

                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxReportToFile.Text = sfd.FileName;
                }
            }
        }

        private void ButtonRun_Click(object sender, EventArgs e)
        {
            // The wait cursor is restored in finally, even if RunEntry throws.
            this.Cursor = Cursors.WaitCursor;
            try
            {
                this.RunEntry();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The report table has four columns, and the file-name box spans the last three; the Close
        /// button carries DialogResult Cancel, so it ends a modal showing.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelEntry = new Panel();
            this.groupBoxReport = new GroupBox();
            this.radioButtonPrintToPrinter = new RadioButton();
            this.radioButtonPrintToScreen = new RadioButton();
            this.radioButtonPrintToFile = new RadioButton();
            this.buttonReportToFile = new Button();
            this.textBoxReportToFile = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.labelVerifyPassword = new Label();
            this.textBoxVerifyPassword = new TextBox();
            this.buttonSelectionCriteria = new Button();
            this.buttonRun = new Button();
            this.buttonClose = new Button();
            this.buttonHelp = new Button();
            var report = new TableLayoutPanel();
            var buttons = new FlowLayoutPanel();
            this.groupBoxReport.SuspendLayout();
            report.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelEntry
            // 
            this.panelEntry.Dock = DockStyle.Fill;
            this.panelEntry.Padding = new Padding(4);
            // 
            // report
            // 
            report.ColumnCount = 4;
            report.ColumnStyles.Add(new ColumnStyle());
            report.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            report.ColumnStyles.Add(new ColumnStyle());
            report.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            report.Controls.Add(this.radioButtonPrintToPrinter, 0, 0);
            report.Controls.Add(this.radioButtonPrintToScreen, 1, 0);
            report.Controls.Add(this.radioButtonPrintToFile, 2, 0);
            report.Controls.Add(this.buttonReportToFile, 0, 1);
            report.Controls.Add(this.textBoxReportToFile, 1, 1);
            report.SetColumnSpan(this.textBoxReportToFile, 3);
            report.Controls.Add(this.labelPassword, 0, 2);
            report.Controls.Add(this.textBoxPassword, 1, 2);
            report.Controls.Add(this.labelVerifyPassword, 2, 2);
            report.Controls.Add(this.textBoxVerifyPassword, 3, 2);
            report.Dock = DockStyle.Fill;
            report.RowCount = 3;
            report.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            report.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            report.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // groupBoxReport
            // 
            this.groupBoxReport.Height = 112;
            this.groupBoxReport.Controls.Add(report);
            this.groupBoxReport.Dock = DockStyle.Bottom;
            this.groupBoxReport.Name = "groupBoxReport";
            this.groupBoxReport.Text = "*.L.REPORT_TO[:]";
            // 
            // radioButtonPrintToPrinter
            // 
            this.radioButtonPrintToPrinter.AutoSize = true;
            this.radioButtonPrintToPrinter.Name = "radioButtonPrintToPrinter";
            this.radioButtonPrintToPrinter.Text = "*.L.PRINTTOPRINTER";
            this.radioButtonPrintToPrinter.CheckedChanged += new EventHandler(this.PrintTo_CheckedChanged);
            // 
            // radioButtonPrintToScreen
            // 
            this.radioButtonPrintToScreen.AutoSize = true;
            this.radioButtonPrintToScreen.Name = "radioButtonPrintToScreen";
            this.radioButtonPrintToScreen.Text = "*.L.PRINTTOSCREEN";
            this.radioButtonPrintToScreen.CheckedChanged += new EventHandler(this.PrintTo_CheckedChanged);
            // 
            // radioButtonPrintToFile
            // 
            this.radioButtonPrintToFile.AutoSize = true;
            this.radioButtonPrintToFile.Name = "radioButtonPrintToFile";
            this.radioButtonPrintToFile.Text = "*.L.PRINTTOFILE";
            this.radioButtonPrintToFile.CheckedChanged += new EventHandler(this.PrintTo_CheckedChanged);
            // 
            // buttonReportToFile
            // 
            this.buttonReportToFile.AutoSize = true;
            this.buttonReportToFile.MinimumSize = new Size(100, 28);
            this.buttonReportToFile.Name = "buttonReportToFile";
            this.buttonReportToFile.Text = "*.L.REPORTFILE(1)[...]";
            this.buttonReportToFile.Click += new EventHandler(this.ButtonReportToFile_Click);
            // 
            // textBoxReportToFile
            // 
            this.textBoxReportToFile.Dock = DockStyle.Fill;
            this.textBoxReportToFile.Name = "textBoxReportToFile";
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Dock = DockStyle.Fill;
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Text = "*.F.PASSWORD[:]";
            this.labelPassword.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Dock = DockStyle.Fill;
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // labelVerifyPassword
            // 
            this.labelVerifyPassword.AutoSize = true;
            this.labelVerifyPassword.Dock = DockStyle.Fill;
            this.labelVerifyPassword.Name = "labelVerifyPassword";
            this.labelVerifyPassword.Text = "*.L.VERIFYPASSWORD[:]";
            this.labelVerifyPassword.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxVerifyPassword
            // 
            this.textBoxVerifyPassword.Dock = DockStyle.Fill;
            this.textBoxVerifyPassword.Name = "textBoxVerifyPassword";
            this.textBoxVerifyPassword.UseSystemPasswordChar = true;
            // 
            // buttons
            // 
            buttons.AutoSize = true;
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { this.buttonHelp, this.buttonClose, this.buttonRun, this.buttonSelectionCriteria });
            this.buttonSelectionCriteria.AutoSize = true;
            this.buttonSelectionCriteria.MinimumSize = new Size(100, 28);
            this.buttonSelectionCriteria.Name = "buttonSelectionCriteria";
            this.buttonSelectionCriteria.Text = "*.L.SELECTIONCRITERIABUTTON[...]";
            this.buttonSelectionCriteria.Click += (s, e) => this.entry.ShowSelectionCriteria();
            this.buttonRun.AutoSize = true;
            this.buttonRun.MinimumSize = new Size(100, 28);
            this.buttonRun.Name = "buttonRun";
            this.buttonRun.Text = "*.L.RUNBUTTON";
            this.buttonRun.Click += new EventHandler(this.ButtonRun_Click);
            this.buttonClose.AutoSize = true;
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.MinimumSize = new Size(100, 28);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Text = "*.L.CloseButton";
            this.buttonHelp.AutoSize = true;
            this.buttonHelp.MinimumSize = new Size(100, 28);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Text = "*.L.HELPBUTTON";
            this.buttonHelp.Click += (s, e) => this.entry.DisplayHelp();
            // 
            // FrmMultipleEntry
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(680, 600);
            this.Controls.Add(this.panelEntry);
            this.Controls.Add(this.groupBoxReport);
            this.Controls.Add(buttons);
            this.HelpRequested += (s, e) => this.entry.DisplayHelp();
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            report.ResumeLayout(false);
            report.PerformLayout();
            this.groupBoxReport.ResumeLayout(false);
            this.groupBoxReport.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
