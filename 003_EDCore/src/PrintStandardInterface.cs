/*
 * A print screen that lets the user pick a report, its students and its destination, then hands
 * those choices to the chosen IReportOptions and runs it. The constructor binds the reports to the
 * combo box and calls ReportType_SelectedIndexChanged once. That handler resets the options panel
 * and the destination buttons, then calls PrintTo_CheckChanged and SingleMultiple_CheckedChanged,
 * and the latter calls SSNFile_CheckedChanged. Each step ends by raising EnableSelectionCriteria,
 * so the host always hears the latest state. currentReport and ssnsEntered are shared by all
 * handlers. RunCurrentReport validates the screen, copies the destination to the report, checks
 * the SSN file and the report's options, and only then calls Run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The print screen of a module: lists its reports, lets the user choose one student (by SSN) or several
    /// (by selection criteria or a file of SSNs) as the report allows, and where the report goes.
    /// </summary>
    public class PrintStandardInterface : UserControl
    {
        private string module;
        /// <summary>
        /// Never null once the constructor has run; every report in it is disposed together with
        /// this control.
        /// </summary>
        private IReportOptions[] reports;
        /// <summary>
        /// The combo box selection as IReportOptions; null when no report is selected, for instance
        /// when the list is empty.
        /// </summary>
        private IReportOptions currentReport;
        /// <summary>
        /// True after BuildSSNFile succeeded: the SSN text box then holds a label rather than a
        /// path, so file-existence checks and ValidateSSNFile are skipped.
        /// </summary>
        private bool ssnsEntered;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private GComboBox gComboBox1;
        private GroupBox groupBox1;
        private TableLayoutPanel tableLayoutPanel2;
        private RadioButton radioButtonSingle;
        private RadioButton radioButtonMultiple;
        private RadioButton radioButtonSelectionCriteria;
        private RadioButton radioButtonSSNFile;
        private TableLayoutPanel tableLayoutPanel7;
        private TableLayoutPanel tableLayoutPanel3;
        private TextBox textBoxSSNFile;
        private Button buttonSSNFile;
        private Button buttonBuildSSNFile;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel6;
        private RadioButton radioButtonPrintToPrinter;
        private RadioButton radioButtonPrintToScreen;
        private RadioButton radioButtonPrintToFile;
        private RadioButton radioButtonPrintToEmail;
        private TableLayoutPanel tableLayoutPanel4;
        private Button buttonReportToFile;
        private TextBox textBoxReportToFile;
        private TableLayoutPanel tableLayoutPanel5;
        private Label label3;
        private TextBox textBoxVerifyPassword;
        private Label label4;
        private TextBox textboxPassword;
        private Panel panelOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintStandardInterface"/> class.
        /// </summary>
        /// <param name="reports">The reports offered.</param>
        /// <param name="module">The identity code of the module printing.</param>
        /// <param name="defaultreport">The name of the report selected first; the first report when empty.</param>
        public PrintStandardInterface(IReportOptions[] reports, string module, string defaultreport)
        {
            this.module = module;
            // A null list becomes an empty array, so binding the combo box and the dispose loop
            // need no null checks.
            this.reports = reports ?? new IReportOptions[0];

            InitializeComponent();

            // Runs after InitializeComponent so that all the controls it is given already exist.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // Set up the report combo box
            gComboBox1.SelectedIndexChanged -= ReportType_SelectedIndexChanged;
            // The selection handler is attached only after the data source and the default report
            // are set, so this setup does not run it; it is called once explicitly below.
            gComboBox1.DataSource = this.reports;
            gComboBox1.DisplayMember = "Name";
            gComboBox1.ToolTipMember = "Name";
            if (!string.IsNullOrEmpty(defaultreport))
            {
                // The name match ignores case, so "roster" selects "Roster"; when no name matches,
                // the item the binding already selected is kept.
                gComboBox1.SelectedItem = this.reports.FirstOrDefault(r => string.Equals(r.Name, defaultreport, StringComparison.OrdinalIgnoreCase)) ?? gComboBox1.SelectedItem;
            }
            gComboBox1.SelectedIndexChanged += ReportType_SelectedIndexChanged;

            // A direct call with a null sender sets the screen up for the initial report; with no
            // reports both group boxes end up disabled.
            ReportType_SelectedIndexChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the current report starts or stops taking selection criteria.
        /// </summary>
        public event EventHandler<SelectionCritieraEnableEventArgs> EnableSelectionCriteria;

        /// <summary>
        /// Gets the identity code of the module printing.
        /// </summary>
        public string Module
        {
            get { return module; }
        }

        /// <summary>
        /// Gets the report selected.
        /// </summary>
        public IReportOptions CurrentReport
        {
            get { return currentReport; }
        }

        /// <summary>
        /// Lets the user give the selection criteria of the current report, when it prints several students chosen by criteria.
        /// </summary>
        public void ShowSelectionCritiera()
        {
            // The criteria open only when the report allows them and both Multiple and Selection
            // criteria are checked.
            if (IsSelectionCriteriaEnabled())
            {
                currentReport.ShowSelectionCriteria();
            }
        }

        /// <summary>
        /// Checks the screen and the report's options, hands the destination to the report and runs it.
        /// </summary>
        /// <returns>True if the report ran.</returns>
        public bool RunCurrentReport()
        {
            var ret = false;
            if (ValidateScreen())
            {
                IReportOptions ro = currentReport;

                ro.OutputTo = GetOutputTo();
                // The file and password are cleared unless printing to file, so an earlier file
                // choice is not passed to a report sent elsewhere.
                ro.ReportFile = radioButtonPrintToFile.Checked ? textBoxReportToFile.Text : string.Empty;
                ro.ReportPassword = radioButtonPrintToFile.Checked ? textboxPassword.Text : string.Empty;

                // A file chosen from disk is checked by the report again here; a built SSN list is
                // not, because the text box then holds a label. Returning false skips
                // ValidateOptions and Run.
                if (radioButtonMultiple.Checked && radioButtonSSNFile.Checked && !string.IsNullOrEmpty(textBoxSSNFile.Text) && !ssnsEntered && !ro.ValidateSSNFile(textBoxSSNFile.Text))
                {
                    return false;
                }

                if (ro.ValidateOptions())
                {
                    // The wait cursor is reset in finally, even if Run throws.
                    UseWaitCursor = true;
                    try
                    {
                        ret = ro.Run();
                    }
                    finally
                    {
                        UseWaitCursor = false;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Checks the choices of the screen.
        /// </summary>
        /// <returns>True if the report can run.</returns>
        protected virtual bool ValidateScreen()
        {
            var ret = false;
            // The checks run in order and only the first failure is shown. Example: Multiple with
            // SSN file chosen and an empty file box shows INVALID_FILENAME and returns false
            // before the destination is checked.
            if (currentReport == null)
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidReportType", MessageBoxButtons.OK);
            else if (!radioButtonSingle.Checked && !radioButtonMultiple.Checked)
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK);
            else if (radioButtonMultiple.Checked && radioButtonSSNFile.Checked && !ssnsEntered &&
                     (string.IsNullOrEmpty(textBoxSSNFile.Text) || !File.Exists(textBoxSSNFile.Text)))
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME(1)", new object[] { ApplicationObjects.DataDictionary.GetText("*.F.SSNORIGNOTES(1)") },
                 MessageBoxButtons.OK);
            else if (GetOutputTo() == PrintingEnum.PrinterOutputOptions.None)
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK);
            else if (radioButtonPrintToFile.Checked && string.IsNullOrEmpty(textBoxReportToFile.Text))
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME(1)", new object[] { ApplicationObjects.DataDictionary.GetText("*.L.REPORT") },
                 MessageBoxButtons.OK);
            else if (radioButtonPrintToFile.Checked && textBoxVerifyPassword.Text != textboxPassword.Text)
                ApplicationObjects.DataDictionary.MessageBox("*.M.PASSWORD_VER", MessageBoxButtons.OK);
            else
                ret = true;

            return ret;
        }

        /// <summary>
        /// Raises <see cref="EnableSelectionCriteria"/> for the current choices.
        /// </summary>
        protected virtual void OnEnableSelectionCriteria()
        {
            EnableSelectionCriteria?.Invoke(this, new SelectionCritieraEnableEventArgs(IsSelectionCriteriaEnabled()));
        }

        /// <summary>
        /// Tells the host whether selection criteria can be given once the screen shows.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Raises made during construction happen before any host could subscribe, so the state
            // is sent again when the control loads.
            OnEnableSelectionCriteria();
        }

        /// <summary>
        /// Releases the screen and the reports it offers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The report's own options control is removed from the panel before the reports
                // are disposed.
                panelOptions.Controls.Clear();
                foreach (IReportOptions ro in reports)
                    ro.Dispose();
            }
            base.Dispose(disposing);
        }

        private bool IsSelectionCriteriaEnabled()
        {
            return currentReport != null && currentReport.AllowSelectionCriteria && radioButtonMultiple.Checked && radioButtonSelectionCriteria.Checked;
        }

        private PrintingEnum.PrinterOutputOptions GetOutputTo()
        {
            // The first checked button in a fixed order wins; None means no destination is
            // checked, and ValidateScreen rejects that.
            if (radioButtonPrintToPrinter.Checked)
                return PrintingEnum.PrinterOutputOptions.Printer;
            else if (radioButtonPrintToScreen.Checked)
                return PrintingEnum.PrinterOutputOptions.Screen;
            else if (radioButtonPrintToFile.Checked)
                return PrintingEnum.PrinterOutputOptions.File;
            else if (radioButtonPrintToEmail.Checked)
                return PrintingEnum.PrinterOutputOptions.Email;
            else
                return PrintingEnum.PrinterOutputOptions.None;
        }

        private void ReportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            currentReport = gComboBox1.SelectedItem as IReportOptions;

            // The previous report's options control is removed before the new report's control is
            // added.
            panelOptions.Controls.Clear();
            if (currentReport == null)
            {
                // With no report, nothing can be chosen; the host is still told that selection
                // criteria are off.
                groupBox1.Enabled = false;
                groupBox2.Enabled = false;
                OnEnableSelectionCriteria();
                return;
            }

            groupBox1.Enabled = true;
            groupBox2.Enabled = true;

            // Students: one by SSN, or several by selection criteria or a file of SSNs
            radioButtonSingle.Enabled = currentReport.AllowSingle;
            radioButtonMultiple.Enabled = currentReport.AllowMultiple;
            // The SSN choice is reset so that a file or built list from the previous report is not
            // reused.
            ssnsEntered = false;
            textBoxSSNFile.Text = string.Empty;

            // The report's own options
            var ctl = currentReport.GetInterface();
            if (ctl != null)
            {
                ctl.Dock = DockStyle.Fill;
                panelOptions.Controls.Add(ctl);
            }

            // Destinations the report allows; the user's usual destination first
            PrintingEnum.PrinterOutputOptions allowed = currentReport.OutputOptions;
            // OutputOptions is tested as a set of flags, one button per destination; the email
            // button is also hidden when email is not allowed.
            radioButtonPrintToPrinter.Enabled = allowed.HasFlag(PrintingEnum.PrinterOutputOptions.Printer);
            radioButtonPrintToScreen.Enabled = allowed.HasFlag(PrintingEnum.PrinterOutputOptions.Screen);
            radioButtonPrintToFile.Enabled = allowed.HasFlag(PrintingEnum.PrinterOutputOptions.File);
            radioButtonPrintToEmail.Enabled = allowed.HasFlag(PrintingEnum.PrinterOutputOptions.Email);
            radioButtonPrintToEmail.Visible = radioButtonPrintToEmail.Enabled;

            // The user's preferred destination comes from the current principal; Printer is used
            // when the principal is not SecurityAccess or has no preferences.
            PrintingEnum.PrinterOutputOptions preferred = (Thread.CurrentPrincipal as SecurityAccess)?.Preferences?.PrinterDestination ?? PrintingEnum.PrinterOutputOptions.Printer;
            // Candidates in order: preferred, currently checked, then Printer, Screen, File,
            // Email; the first enabled one wins. Example: preferred Screen, report allows only
            // File, so File is chosen. When none is enabled the result is null.
            RadioButton destination = new[] { PrintTo(preferred), PrintTo(GetOutputTo()), radioButtonPrintToPrinter, radioButtonPrintToScreen, radioButtonPrintToFile, radioButtonPrintToEmail }
                .FirstOrDefault(r => r != null && r.Enabled);
            // Every button is set explicitly, so all are unchecked when no destination is enabled.
            foreach (RadioButton r in new[] { radioButtonPrintToPrinter, radioButtonPrintToScreen, radioButtonPrintToFile, radioButtonPrintToEmail })
                r.Checked = r == destination;
            // Set here because the direct handler call below passes a null sender and does not set
            // OutputTo.
            currentReport.OutputTo = GetOutputTo();
            PrintTo_CheckChanged(null, EventArgs.Empty);

            // Single is preferred when the report allows it; otherwise Multiple is checked only if
            // allowed.
            if (currentReport.AllowSingle)
                radioButtonSingle.Checked = true;
            else
                radioButtonMultiple.Checked = currentReport.AllowMultiple;

            if (currentReport.AllowSelectionCriteria)
                radioButtonSelectionCriteria.Checked = true;
            else
                radioButtonSSNFile.Checked = currentReport.AllowSSN;

            // Called directly because setting Checked raises CheckedChanged only when the value
            // actually changes.
            SingleMultiple_CheckedChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Maps one destination to its button; None or a combined value maps to null, which the
        /// candidate search skips.
        /// </summary>
        private RadioButton PrintTo(PrintingEnum.PrinterOutputOptions output)
        {
            switch (output)
            {
                case PrintingEnum.PrinterOutputOptions.Printer:
                    return radioButtonPrintToPrinter;
                case PrintingEnum.PrinterOutputOptions.Screen:
                    return radioButtonPrintToScreen;
                case PrintingEnum.PrinterOutputOptions.File:
                    return radioButtonPrintToFile;
                case PrintingEnum.PrinterOutputOptions.Email:
                    return radioButtonPrintToEmail;
                default:
                    return null;
            }
        }

        private void SingleMultiple_CheckedChanged(object sender, EventArgs e)
        {
            // Switching a radio button raises CheckedChanged for both the button being unchecked
            // and the one being checked; ignoring the unchecked one handles each switch once.
            // Direct calls with a null sender always pass.
            if (sender is RadioButton rb && !rb.Checked)
                return;

            bool multiple = radioButtonMultiple.Checked;
            // The sub-choices are enabled only under Multiple, and then only as far as the report
            // allows them.
            radioButtonSelectionCriteria.Enabled = multiple && currentReport != null && currentReport.AllowSelectionCriteria;
            radioButtonSSNFile.Enabled = multiple && currentReport != null && currentReport.AllowSSN;
            SSNFile_CheckedChanged(null, EventArgs.Empty);

            // The report is told whether one student or several are chosen only when one of the
            // two is checked.
            if (currentReport != null && (radioButtonSingle.Checked || radioButtonMultiple.Checked))
                currentReport.OnSingleMultipleChange(radioButtonSingle.Checked);

            OnEnableSelectionCriteria();
        }

        private void SSNFile_CheckedChanged(object sender, EventArgs e)
        {
            // The SSN file controls need Multiple, plus SSN file both enabled and checked.
            bool ssnfile = radioButtonMultiple.Checked && radioButtonSSNFile.Enabled && radioButtonSSNFile.Checked;
            textBoxSSNFile.Enabled = ssnfile;
            buttonSSNFile.Enabled = ssnfile;
            buttonBuildSSNFile.Enabled = ssnfile;

            OnEnableSelectionCriteria();
        }

        private void ButtonSSNFile_Click(object sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.AutoUpgradeEnabled = true;
                ofd.CheckFileExists = true;
                ofd.DefaultExt = "txt";
                ofd.Filter = ApplicationObjects.DataDictionary.GetText("*.L.TextFileFilter");
                ofd.Multiselect = false;
                ofd.Title = ApplicationObjects.DataDictionary.GetText("*.F.SSNORIGNOTES(1)");
                // The dialog opens in the folder of the last chosen file, but not when the box
                // holds the built-list label, which is not a path.
                if (!string.IsNullOrEmpty(textBoxSSNFile.Text) && !ssnsEntered)
                    ofd.InitialDirectory = Path.GetDirectoryName(textBoxSSNFile.Text);

                // The file is taken only if the report accepts it; ssnsEntered is then cleared
                // because the box now holds a real path.
                if (ofd.ShowDialog() == DialogResult.OK && currentReport != null && currentReport.ValidateSSNFile(ofd.FileName))
                {
                    ssnsEntered = false;
                    textBoxSSNFile.Text = ofd.FileName;
                }
            }
        }

        private void ButtonBuildSSNFile_Click(object sender, EventArgs e)
        {
            // When the report builds its SSN list, the box shows a label and ssnsEntered makes
            // validation skip the file check.
            if (currentReport != null && currentReport.BuildSSNFile())
            {
                ssnsEntered = true;
                textBoxSSNFile.Text = ApplicationObjects.DataDictionary.GetText("*.L.SSNsEntered");
            }
        }

        private void ButtonReportToFile_Click(object sender, EventArgs e)
        {
            using (var sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.AutoUpgradeEnabled = true;
                sfd.CheckPathExists = true;
                // With AddExtension, a name typed without an extension gets .PDF.
                sfd.DefaultExt = "PDF";
                sfd.FileName = textBoxReportToFile.Text;
                sfd.Filter = ApplicationObjects.DataDictionary.GetText("*.L.ReportFileFilter(2)");
                sfd.OverwritePrompt = true;
                sfd.Title = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON");

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    textBoxReportToFile.Text = sfd.FileName;
                }
            }
        }

        private void PrintTo_CheckChanged(object sender, EventArgs e)
        {
            if (sender is RadioButton rb && !rb.Checked)
                return;

            // The file name and password controls are enabled only while printing to file.
            buttonReportToFile.Enabled = radioButtonPrintToFile.Checked;
            textBoxReportToFile.Enabled = radioButtonPrintToFile.Checked;
            textBoxVerifyPassword.Enabled = radioButtonPrintToFile.Checked;
            textboxPassword.Enabled = radioButtonPrintToFile.Checked;

            // A null sender marks the direct call from ReportType_SelectedIndexChanged, which sets
            // OutputTo itself.
            if (sender != null && currentReport != null)
                currentReport.OutputTo = GetOutputTo();
        }

        /// <summary>
        /// Builds the layout: a report row, the students group (132 px), the destination group (112
        /// px) and the options panel filling the rest.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            gComboBox1 = new GComboBox();
            groupBox1 = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            radioButtonSingle = new RadioButton();
            radioButtonMultiple = new RadioButton();
            radioButtonSelectionCriteria = new RadioButton();
            radioButtonSSNFile = new RadioButton();
            tableLayoutPanel7 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            buttonSSNFile = new Button();
            textBoxSSNFile = new TextBox();
            buttonBuildSSNFile = new Button();
            groupBox2 = new GroupBox();
            tableLayoutPanel6 = new TableLayoutPanel();
            radioButtonPrintToPrinter = new RadioButton();
            radioButtonPrintToScreen = new RadioButton();
            radioButtonPrintToFile = new RadioButton();
            radioButtonPrintToEmail = new RadioButton();
            tableLayoutPanel4 = new TableLayoutPanel();
            buttonReportToFile = new Button();
            textBoxReportToFile = new TextBox();
            tableLayoutPanel5 = new TableLayoutPanel();
            label4 = new Label();
            textboxPassword = new TextBox();
            label3 = new Label();
            textBoxVerifyPassword = new TextBox();
            panelOptions = new Panel();
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel7.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            groupBox2.SuspendLayout();
            tableLayoutPanel6.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoScroll = true;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(gComboBox1, 1, 0);
            tableLayoutPanel1.Controls.Add(groupBox1, 0, 1);
            tableLayoutPanel1.Controls.Add(groupBox2, 0, 2);
            tableLayoutPanel1.Controls.Add(panelOptions, 0, 3);
            tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
            tableLayoutPanel1.SetColumnSpan(groupBox2, 2);
            tableLayoutPanel1.SetColumnSpan(panelOptions, 2);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Margin = new Padding(2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 132F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 112F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(530, 420);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.TabIndex = 0;
            label1.Text = "*.L.REPORT_TYPE[:]";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gComboBox1
            // 
            gComboBox1.BackColor = SystemColors.Window;
            gComboBox1.Dock = DockStyle.Fill;
            gComboBox1.DrawMode = DrawMode.OwnerDrawFixed;
            gComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            gComboBox1.FormattingEnabled = true;
            gComboBox1.Margin = new Padding(2);
            gComboBox1.MaxDropDownItems = 10;
            gComboBox1.Name = "gComboBox1";
            gComboBox1.TabIndex = 1;
            gComboBox1.Tag = "*.L.REPORT_TYPE";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(tableLayoutPanel2);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Name = "groupBox1";
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "*.L.PRINTFOR[:]";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(radioButtonSingle, 0, 0);
            tableLayoutPanel2.Controls.Add(radioButtonMultiple, 0, 1);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel7, 1, 2);
            tableLayoutPanel2.SetColumnSpan(radioButtonSingle, 2);
            tableLayoutPanel2.SetColumnSpan(radioButtonMultiple, 2);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 3;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.TabIndex = 0;
            // 
            // radioButtonSingle
            // 
            radioButtonSingle.AutoSize = true;
            radioButtonSingle.Name = "radioButtonSingle";
            radioButtonSingle.TabIndex = 0;
            radioButtonSingle.TabStop = true;
            radioButtonSingle.Text = "*.L.SINGLESTUDENT";
            radioButtonSingle.UseVisualStyleBackColor = true;
            radioButtonSingle.CheckedChanged += SingleMultiple_CheckedChanged;
            // 
            // radioButtonMultiple
            // 
            radioButtonMultiple.AutoSize = true;
            radioButtonMultiple.Name = "radioButtonMultiple";
            radioButtonMultiple.TabIndex = 1;
            radioButtonMultiple.TabStop = true;
            radioButtonMultiple.Text = "*.L.MULTIPLESTUDENTS";
            radioButtonMultiple.UseVisualStyleBackColor = true;
            radioButtonMultiple.CheckedChanged += SingleMultiple_CheckedChanged;
            // 
            // tableLayoutPanel7
            // 
            tableLayoutPanel7.ColumnCount = 2;
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel7.Controls.Add(radioButtonSelectionCriteria, 0, 0);
            tableLayoutPanel7.Controls.Add(radioButtonSSNFile, 0, 1);
            tableLayoutPanel7.Controls.Add(tableLayoutPanel3, 1, 1);
            tableLayoutPanel7.SetColumnSpan(radioButtonSelectionCriteria, 2);
            tableLayoutPanel7.Dock = DockStyle.Fill;
            tableLayoutPanel7.Margin = new Padding(0);
            tableLayoutPanel7.Name = "tableLayoutPanel7";
            tableLayoutPanel7.RowCount = 2;
            tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel7.TabIndex = 2;
            // 
            // radioButtonSelectionCriteria
            // 
            radioButtonSelectionCriteria.AutoSize = true;
            radioButtonSelectionCriteria.Name = "radioButtonSelectionCriteria";
            radioButtonSelectionCriteria.TabIndex = 0;
            radioButtonSelectionCriteria.TabStop = true;
            radioButtonSelectionCriteria.Text = "*.L.SELECTIONCRITERIABUTTON";
            radioButtonSelectionCriteria.UseVisualStyleBackColor = true;
            radioButtonSelectionCriteria.CheckedChanged += SSNFile_CheckedChanged;
            // 
            // radioButtonSSNFile
            // 
            radioButtonSSNFile.AutoSize = true;
            radioButtonSSNFile.Name = "radioButtonSSNFile";
            radioButtonSSNFile.TabIndex = 1;
            radioButtonSSNFile.TabStop = true;
            radioButtonSSNFile.Text = "*.F.SSNORIGNOTES(1)";
            radioButtonSSNFile.UseVisualStyleBackColor = true;
            radioButtonSSNFile.CheckedChanged += SSNFile_CheckedChanged;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 3;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.Controls.Add(textBoxSSNFile, 0, 0);
            tableLayoutPanel3.Controls.Add(buttonSSNFile, 1, 0);
            tableLayoutPanel3.Controls.Add(buttonBuildSSNFile, 2, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Margin = new Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.TabIndex = 2;
            // 
            // textBoxSSNFile
            // 
            textBoxSSNFile.BackColor = SystemColors.Window;
            textBoxSSNFile.Dock = DockStyle.Fill;
            textBoxSSNFile.Enabled = false;
            textBoxSSNFile.Margin = new Padding(2);
            textBoxSSNFile.Name = "textBoxSSNFile";
            textBoxSSNFile.ReadOnly = true;
            textBoxSSNFile.TabIndex = 0;
            // 
            // buttonSSNFile
            // 
            buttonSSNFile.AutoSize = true;
            buttonSSNFile.Enabled = false;
            buttonSSNFile.MinimumSize = new Size(100, 28);
            buttonSSNFile.Name = "buttonSSNFile";
            buttonSSNFile.TabIndex = 1;
            buttonSSNFile.Text = "*.L.OPENSSNFILE[...]";
            buttonSSNFile.UseVisualStyleBackColor = true;
            buttonSSNFile.Click += ButtonSSNFile_Click;
            // 
            // buttonBuildSSNFile
            // 
            buttonBuildSSNFile.AutoSize = true;
            buttonBuildSSNFile.Enabled = false;
            buttonBuildSSNFile.MinimumSize = new Size(100, 28);
            buttonBuildSSNFile.Name = "buttonBuildSSNFile";
            buttonBuildSSNFile.TabIndex = 2;
            buttonBuildSSNFile.Text = "*.L.BUILDSSNFILE[...]";
            buttonBuildSSNFile.UseVisualStyleBackColor = true;
            buttonBuildSSNFile.Click += ButtonBuildSSNFile_Click;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(tableLayoutPanel6);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Name = "groupBox2";
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "*.L.REPORT_TO[:]";
            // 
            // tableLayoutPanel6
            // 
            tableLayoutPanel6.ColumnCount = 5;
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel6.Controls.Add(radioButtonPrintToPrinter, 0, 0);
            tableLayoutPanel6.Controls.Add(radioButtonPrintToScreen, 1, 0);
            tableLayoutPanel6.Controls.Add(radioButtonPrintToFile, 2, 0);
            tableLayoutPanel6.Controls.Add(radioButtonPrintToEmail, 3, 0);
            tableLayoutPanel6.Controls.Add(tableLayoutPanel4, 0, 1);
            tableLayoutPanel6.Controls.Add(tableLayoutPanel5, 0, 2);
            tableLayoutPanel6.SetColumnSpan(tableLayoutPanel4, 5);
            tableLayoutPanel6.SetColumnSpan(tableLayoutPanel5, 5);
            tableLayoutPanel6.Dock = DockStyle.Fill;
            tableLayoutPanel6.Name = "tableLayoutPanel6";
            tableLayoutPanel6.RowCount = 3;
            tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel6.TabIndex = 0;
            // 
            // radioButtonPrintToPrinter
            // 
            radioButtonPrintToPrinter.AutoSize = true;
            radioButtonPrintToPrinter.Name = "radioButtonPrintToPrinter";
            radioButtonPrintToPrinter.TabIndex = 0;
            radioButtonPrintToPrinter.TabStop = true;
            radioButtonPrintToPrinter.Text = "*.L.PRINTTOPRINTER";
            radioButtonPrintToPrinter.UseVisualStyleBackColor = true;
            radioButtonPrintToPrinter.CheckedChanged += PrintTo_CheckChanged;
            // 
            // radioButtonPrintToScreen
            // 
            radioButtonPrintToScreen.AutoSize = true;
            radioButtonPrintToScreen.Name = "radioButtonPrintToScreen";
            radioButtonPrintToScreen.TabIndex = 1;
            radioButtonPrintToScreen.TabStop = true;
            radioButtonPrintToScreen.Text = "*.L.PRINTTOSCREEN";
            radioButtonPrintToScreen.UseVisualStyleBackColor = true;
            radioButtonPrintToScreen.CheckedChanged += PrintTo_CheckChanged;
            // 
            // radioButtonPrintToFile
            // 
            radioButtonPrintToFile.AutoSize = true;
            radioButtonPrintToFile.Name = "radioButtonPrintToFile";
            radioButtonPrintToFile.TabIndex = 2;
            radioButtonPrintToFile.TabStop = true;
            radioButtonPrintToFile.Text = "*.L.PRINTTOFILE";
            radioButtonPrintToFile.UseVisualStyleBackColor = true;
            radioButtonPrintToFile.CheckedChanged += PrintTo_CheckChanged;
            // 
            // radioButtonPrintToEmail
            // 
            radioButtonPrintToEmail.AutoSize = true;
            radioButtonPrintToEmail.Name = "radioButtonPrintToEmail";
            radioButtonPrintToEmail.TabIndex = 3;
            radioButtonPrintToEmail.TabStop = true;
            radioButtonPrintToEmail.Text = "*.L.PRINTTOEMAIL";
            radioButtonPrintToEmail.UseVisualStyleBackColor = true;
            radioButtonPrintToEmail.Visible = false;
            radioButtonPrintToEmail.CheckedChanged += PrintTo_CheckChanged;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Controls.Add(buttonReportToFile, 0, 0);
            tableLayoutPanel4.Controls.Add(textBoxReportToFile, 1, 0);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Margin = new Padding(0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.TabIndex = 4;
            // 
            // buttonReportToFile
            // 
            buttonReportToFile.AutoSize = true;
            buttonReportToFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonReportToFile.Enabled = false;
            buttonReportToFile.Margin = new Padding(0, 0, 3, 0);
            buttonReportToFile.MinimumSize = new Size(100, 28);
            buttonReportToFile.Name = "buttonReportToFile";
            buttonReportToFile.TabIndex = 0;
            buttonReportToFile.Text = "*.L.REPORTFILE(1)[...]";
            buttonReportToFile.UseVisualStyleBackColor = true;
            buttonReportToFile.Click += ButtonReportToFile_Click;
            // 
            // textBoxReportToFile
            // 
            textBoxReportToFile.BackColor = SystemColors.Window;
            textBoxReportToFile.Dock = DockStyle.Fill;
            textBoxReportToFile.Enabled = false;
            textBoxReportToFile.Margin = new Padding(2);
            textBoxReportToFile.Name = "textBoxReportToFile";
            textBoxReportToFile.TabIndex = 1;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.ColumnCount = 4;
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel5.Controls.Add(label4, 0, 0);
            tableLayoutPanel5.Controls.Add(textboxPassword, 1, 0);
            tableLayoutPanel5.Controls.Add(label3, 2, 0);
            tableLayoutPanel5.Controls.Add(textBoxVerifyPassword, 3, 0);
            tableLayoutPanel5.Dock = DockStyle.Fill;
            tableLayoutPanel5.Margin = new Padding(0);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 1;
            tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel5.TabIndex = 5;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Fill;
            label4.Margin = new Padding(2, 0, 2, 0);
            label4.Name = "label4";
            label4.TabIndex = 0;
            label4.Text = "*.F.PASSWORD[:]";
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textboxPassword
            // 
            textboxPassword.Dock = DockStyle.Fill;
            textboxPassword.Enabled = false;
            textboxPassword.Margin = new Padding(2);
            textboxPassword.Name = "textboxPassword";
            textboxPassword.TabIndex = 1;
            textboxPassword.Tag = "*.F.PASSWORD";
            textboxPassword.UseSystemPasswordChar = true;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.TabIndex = 2;
            label3.Text = "*.L.VERIFYPASSWORD[:]";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxVerifyPassword
            // 
            textBoxVerifyPassword.Dock = DockStyle.Fill;
            textBoxVerifyPassword.Enabled = false;
            textBoxVerifyPassword.Margin = new Padding(2);
            textBoxVerifyPassword.Name = "textBoxVerifyPassword";
            textBoxVerifyPassword.TabIndex = 3;
            textBoxVerifyPassword.Tag = "*.L.VERIFYPASSWORD";
            textBoxVerifyPassword.UseSystemPasswordChar = true;
            // 
            // panelOptions
            // 
            panelOptions.AutoScroll = true;
            panelOptions.Dock = DockStyle.Fill;
            panelOptions.MinimumSize = new Size(0, 120);
            panelOptions.Name = "panelOptions";
            panelOptions.TabIndex = 4;
            // 
            // PrintStandardInterface
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(2);
            Name = "PrintStandardInterface";
            Padding = new Padding(0, 8, 0, 0);
            Size = new Size(530, 428);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel7.ResumeLayout(false);
            tableLayoutPanel7.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            tableLayoutPanel6.ResumeLayout(false);
            tableLayoutPanel6.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel5.PerformLayout();
            ResumeLayout(false);
        }
    }
}
