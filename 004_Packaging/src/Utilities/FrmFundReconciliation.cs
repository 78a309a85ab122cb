/*
 * Lets the user pick where the fund reconciliation report goes: the printer, the screen or a file.
 * The constructor preselects the choice from the signed-in user's preferred printer destination.
 * The three radio buttons share one handler that enables the file box and its browse button only
 * while the file choice is checked. OK closes the dialog only when a file name is given for file
 * output. The caller then reads OutputTo and ReportFile.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Asks where the fund reconciliation report goes: the printer, the screen or a file.
    /// </summary>
    public class FrmFundReconciliation : Form
    {
        private RadioButton radioButtonPrintToPrinter;
        private RadioButton radioButtonPrintToScreen;
        private RadioButton radioButtonPrintToFile;
        private TextBox textBoxReportToFile;
        private Button buttonReportToFile;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonHelp;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmFundReconciliation"/> class.
        /// </summary>
        public FrmFundReconciliation()
        {
            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
            // Clears the placeholder key that InitializeComponent put in the file box, so it
            // starts empty.
            this.textBoxReportToFile.Text = string.Empty;

            // If the principal is not a SecurityAccess or has no preferences, this falls back to
            // Printer. Any value other than File or Screen also selects the printer.
            switch ((Thread.CurrentPrincipal as SecurityAccess)?.Preferences?.PrinterDestination ?? PrintingEnum.PrinterOutputOptions.Printer)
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

            // Syncs the file box and browse button with the preselected choice before the form is
            // shown.
            this.PrintTo_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets where the report goes.
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputTo
        {
            get
            {
                // File is checked first and screen second, so the getter returns Printer whenever
                // neither of those is checked.
                if (this.radioButtonPrintToFile.Checked)
                {
                    return PrintingEnum.PrinterOutputOptions.File;
                }

                return this.radioButtonPrintToScreen.Checked ? PrintingEnum.PrinterOutputOptions.Screen : PrintingEnum.PrinterOutputOptions.Printer;
            }
        }

        /// <summary>
        /// Gets the file the report is saved to when it goes to a file.
        /// </summary>
        public string ReportFile
        {
            get { return this.textBoxReportToFile.Text; }
        }

        /// <summary>
        /// All three radio buttons use this handler. It keeps the file controls usable only for
        /// file output.
        /// </summary>
        private void PrintTo_CheckedChanged(object sender, EventArgs e)
        {
            this.textBoxReportToFile.Enabled = this.radioButtonPrintToFile.Checked;
            this.buttonReportToFile.Enabled = this.radioButtonPrintToFile.Checked;
        }

        /// <summary>
        /// The dialog opens at the current file name. Cancelling leaves the text box unchanged.
        /// </summary>
        private void ButtonReportToFile_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.CheckPathExists = true;
                sfd.DefaultExt = "PDF";
                sfd.FileName = this.textBoxReportToFile.Text;
                sfd.Filter = ApplicationObjects.DataDictionary.GetText("*.L.ReportFileFilter(2)");
                sfd.OverwritePrompt = true;
                sfd.Title = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON");

                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxReportToFile.Text = sfd.FileName;
                }
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Only an empty or whitespace name is rejected here. DialogResult stays unset, so the
            // form stays open and focus returns to the file box.
            if (this.radioButtonPrintToFile.Checked && string.IsNullOrWhiteSpace(this.textBoxReportToFile.Text))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME(1)", new object[] { ApplicationObjects.DataDictionary.GetText("*.L.REPORT") }, MessageBoxButtons.OK);
                this.textBoxReportToFile.Focus();
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            Genlib.ShowHelp(this, "P");
        }

        /// <summary>
        /// The layout table's first column takes the spare width and the second holds the browse
        /// button beside the file box. The buttons flow right to left, so Help ends up rightmost.
        /// Cancel closes through its DialogResult, while OK closes only through ButtonOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonPrintToPrinter = new RadioButton();
            this.radioButtonPrintToScreen = new RadioButton();
            this.radioButtonPrintToFile = new RadioButton();
            this.textBoxReportToFile = new TextBox();
            this.buttonReportToFile = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonHelp = new Button();
            GroupBox groupBoxReportTo = new GroupBox();
            TableLayoutPanel layout = new TableLayoutPanel();
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            groupBoxReportTo.SuspendLayout();
            layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // layout
            // 
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.Controls.Add(this.radioButtonPrintToPrinter, 0, 0);
            layout.Controls.Add(this.radioButtonPrintToScreen, 0, 1);
            layout.Controls.Add(this.radioButtonPrintToFile, 0, 2);
            layout.Controls.Add(this.textBoxReportToFile, 0, 3);
            layout.Controls.Add(this.buttonReportToFile, 1, 3);
            layout.Dock = DockStyle.Fill;
            layout.RowCount = 4;
            // 
            // radioButtonPrintToPrinter
            // 
            this.radioButtonPrintToPrinter.AutoSize = true;
            this.radioButtonPrintToPrinter.Name = "radioButtonPrintToPrinter";
            this.radioButtonPrintToPrinter.Text = "*.L.PRINTTOPRINTER";
            this.radioButtonPrintToPrinter.CheckedChanged += this.PrintTo_CheckedChanged;
            // 
            // radioButtonPrintToScreen
            // 
            this.radioButtonPrintToScreen.AutoSize = true;
            this.radioButtonPrintToScreen.Name = "radioButtonPrintToScreen";
            this.radioButtonPrintToScreen.Text = "*.L.PRINTTOSCREEN";
            this.radioButtonPrintToScreen.CheckedChanged += this.PrintTo_CheckedChanged;
            // 
            // radioButtonPrintToFile
            // 
            this.radioButtonPrintToFile.AutoSize = true;
            this.radioButtonPrintToFile.Name = "radioButtonPrintToFile";
            this.radioButtonPrintToFile.Text = "*.L.PRINTTOFILE";
            this.radioButtonPrintToFile.CheckedChanged += this.PrintTo_CheckedChanged;
            // 
            // textBoxReportToFile
            // 
            this.textBoxReportToFile.Dock = DockStyle.Fill;
            this.textBoxReportToFile.Name = "textBoxReportToFile";
            this.textBoxReportToFile.Text = "*.L.REPORTFILE";
            // 
            // buttonReportToFile
            // 
            this.buttonReportToFile.AutoSize = true;
            this.buttonReportToFile.Name = "buttonReportToFile";
            this.buttonReportToFile.Text = "...";
            this.buttonReportToFile.Click += this.ButtonReportToFile_Click;
            // 
            // groupBoxReportTo
            // 
            groupBoxReportTo.Controls.Add(layout);
            groupBoxReportTo.Dock = DockStyle.Fill;
            groupBoxReportTo.Name = "groupBoxReportTo";
            groupBoxReportTo.Text = "*.L.REPORT_TO[:]";
            // 
            // buttons
            // 
            buttons.AutoSize = true;
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { this.buttonHelp, this.buttonCancel, this.buttonOK });
            this.buttonOK.MinimumSize = new Size(100, 28);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Text = "*.L.OKBUTTON";
            this.buttonOK.Click += this.ButtonOK_Click;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.MinimumSize = new Size(100, 28);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "*.L.CANCELBUTTON";
            this.buttonHelp.MinimumSize = new Size(100, 28);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Text = "*.L.HELPBUTTON";
            this.buttonHelp.Click += this.ButtonHelp_Click;
            // 
            // FrmFundReconciliation
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(420, 200);
            this.Controls.Add(groupBoxReportTo);
            this.Controls.Add(buttons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmFundReconciliation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "P.L.FUNDRECONCILIATION";
            this.HelpRequested += (s, e) => this.ButtonHelp_Click(s, e);
            layout.ResumeLayout(false);
            layout.PerformLayout();
            groupBoxReportTo.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
