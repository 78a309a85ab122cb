/*
 * A user control that lets the user pick one of several import option objects, choose where its
 * input comes from and where its report goes, and then run it. The combo box drives the screen:
 * each change of selection resets the input and report fields, shows or hides the two group boxes
 * from the option's flags, and swaps the option's own control into the last row of the main table.
 * The file buttons and RunCurrentImport all write FileType and ImportFile onto the selected option
 * object, so whichever ran last wins. RunCurrentImport validates first, copies the choices onto
 * the option and then calls its Run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    public class ImportStandardInterface : UserControl
    {
        private string module;
        private string defaultImportFilename;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private GComboBox gComboBox1;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel2;
        private RadioButton radioButtonOpenNewFile;
        private RadioButton radioButtonOpenArchivedFile;
        private TableLayoutPanel tableLayoutPanel3;
        private Button buttonFile;
        private TableLayoutPanel tableLayoutPanel6;
        private RadioButton radioButtonPrintToScreen;
        private RadioButton radioButtonPrintToPrinter;
        private RadioButton radioButtonPrintToFile;
        private TableLayoutPanel tableLayoutPanel4;
        private Button buttonReportToFile;
        private TextBox textBoxReportToFile;
        private TextBox textBoxImportFrom;
        private TableLayoutPanel tableLayoutPanel5;
        private Label label3;
        private TextBox textBoxVerifyPassword;
        private Label label4;
        private TextBox textboxPassword;

        /// <summary>
        /// The selection handler, wired up in InitializeComponent, is detached while the data
        /// source and default text are set so that binding does not trigger it during construction.
        /// It is attached again afterwards, and the Load handler calls it once explicitly.
        /// </summary>
        public ImportStandardInterface(IImportOptions[] imports, string module, string defaultimport, string defaultimportfilename)
        {
            this.module = module;

            InitializeComponent();

            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // Set up Import combo box
            gComboBox1.SelectedIndexChanged -= new EventHandler(ImportType_SelectedIndexChanged);
            gComboBox1.DataSource = imports;
            gComboBox1.DisplayMember = "Name";
            gComboBox1.ToolTipMember = "Name";
            if (!string.IsNullOrEmpty(defaultimport))
            {
                gComboBox1.Text = defaultimport;
            }
            gComboBox1.SelectedIndexChanged += new EventHandler(ImportType_SelectedIndexChanged);

            // Set up report options

            switch ((Thread.CurrentPrincipal as SecurityAccess).Preferences?.PrinterDestination ?? PrintingEnum.PrinterOutputOptions.Printer)
            {
                // A null Preferences falls back to Printer, and any destination other than File or
                // Screen also ends in the default branch. Checking a button here raises
                // PrintTo_CheckChanged, which enables or disables the report file and password
                // controls to match.
                case PrintingEnum.PrinterOutputOptions.File:
                    radioButtonPrintToFile.Checked = true;
                    break;
                case PrintingEnum.PrinterOutputOptions.Screen:
                    radioButtonPrintToScreen.Checked = true;
                    break;
                default:
                    radioButtonPrintToPrinter.Checked = true;
                    break;

        }

            // Kept for the Load handler, which applies it only if the file exists and the selected
            // import accepts it.
            defaultImportFilename = defaultimportfilename;
        }

        /// <summary>
        /// Returns false without touching the option object when validation fails or nothing is
        /// selected. Otherwise it returns true once Run has returned.
        /// </summary>
        public bool RunCurrentImport()
        {
            var ret = false;
            if (ValidateScreen() && gComboBox1.SelectedItem != null)
            {
                var io = gComboBox1.SelectedItem as IImportOptions;
                io.FileType = radioButtonOpenArchivedFile.Checked ? ImportEnums.FileType.Archive : ImportEnums.FileType.NewFile;

                if (radioButtonPrintToPrinter.Checked)
                    io.OutputTo = PrintingEnum.PrinterOutputOptions.Printer;
                else if (radioButtonPrintToScreen.Checked)
                    io.OutputTo = PrintingEnum.PrinterOutputOptions.Screen;
                else if (radioButtonPrintToFile.Checked)
                {
                    io.OutputTo = PrintingEnum.PrinterOutputOptions.File;

                    // ReportFile is only assigned for file output; for other destinations the
                    // option keeps whatever ReportFile it already held.
                    io.ReportFile = textBoxReportToFile.Text;
                }
                else
                    io.OutputTo = PrintingEnum.PrinterOutputOptions.None;

                io.FileType = radioButtonOpenNewFile.Checked ? ImportEnums.FileType.NewFile : ImportEnums.FileType.Archive;
                io.ImportFile = textBoxImportFrom.Text;

                // The password is passed for every destination, even when its box is disabled.
                // ValidateScreen has already required it to equal the verify box.
                io.ReportPassword = textboxPassword.Text;

                io.Run();

                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// Checks run in order and only the first failure shows a message. An import path is
        /// accepted if it exists on disk or starts with "[". For example, "[x]" passes without any
        /// file check, while "C:\in.txt" must exist. The report file is required only when the
        /// report group is visible and file output is chosen.
        /// </summary>
        protected virtual bool ValidateScreen()
        {
            var ret = false;
            if (gComboBox1.SelectedItem == null)
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidImportType", MessageBoxButtons.OK);
            else if (groupBox1.Visible && (string.IsNullOrEmpty(textBoxImportFrom.Text) || (!textBoxImportFrom.Text.StartsWith("[") && !File.Exists(textBoxImportFrom.Text))))
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME", MessageBoxButtons.OK);
            else if (groupBox2.Visible &&
                     radioButtonPrintToFile.Checked &&
                     string.IsNullOrEmpty(textBoxReportToFile.Text))
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME(1)", new object[] { ApplicationObjects.DataDictionary.GetText("*.L.REPORT") },
                 MessageBoxButtons.OK);
            else if (textBoxVerifyPassword.Text != textboxPassword.Text)
                ApplicationObjects.DataDictionary.MessageBox("*.M.PASSWORD_VER", MessageBoxButtons.OK);
            else
                ret = true;

            return ret;
        }
        /// <summary>
        /// The handler is invoked by hand because it was detached while the initial selection was
        /// bound. The default file name then overrides the option's DefaultFileName, but only if
        /// VerifyFile accepts it.
        /// </summary>
        private void ImportStandardInterface_Load(object sender, EventArgs e)
        {
            ImportType_SelectedIndexChanged(null, null);

            if (gComboBox1.SelectedItem is IImportOptions io &&
                !string.IsNullOrEmpty(defaultImportFilename) &&
                File.Exists(defaultImportFilename) &&
                io.VerifyFile(defaultImportFilename))
            {
                textBoxImportFrom.Text = defaultImportFilename;
                io.FileType = ImportEnums.FileType.NewFile;
                io.ImportFile = defaultImportFilename;
            }
        }
        /// <summary>
        /// Runs on every change of import type and resets the input and report fields for the new
        /// option. Checking the new-file button can raise ImportFrom_CheckedChanged, which also
        /// writes textBoxImportFrom.
        /// </summary>
        private void ImportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var io = gComboBox1.SelectedItem as IImportOptions;
            if (io != null)
            {
                groupBox1.Visible = io.AllowImportFrom;
                groupBox2.Visible = io.AllowReportTo;
                if (io.AllowImportFrom)
                    textBoxImportFrom.Text = io.DefaultFileName;

                radioButtonOpenNewFile.Checked = true;
                radioButtonOpenArchivedFile.Visible = io.AllowArchive;
                // Both radio buttons share one visibility, so an option without archive support
                // sees no choice and stays on new file.
                radioButtonOpenNewFile.Visible = io.AllowArchive;

                textBoxReportToFile.Text = string.Empty;

                // The last row (RowCount - 1, row 3 of 4) holds the per-import control. The
                // previous option's control is removed before the new one is added, so only one is
                // ever present there.
                var ctl = tableLayoutPanel1.GetControlFromPosition(0, tableLayoutPanel1.RowCount - 1);
                if (ctl != null)
                    tableLayoutPanel1.Controls.Remove(ctl);

                ctl = io.GetInterface();
                if (ctl != null)
                {
                    tableLayoutPanel1.Controls.Add(ctl, 0, tableLayoutPanel1.RowCount - 1);
                    // Spans both columns of the main table so the per-import control gets the full
                    // width.
                    tableLayoutPanel1.SetColumnSpan(ctl, tableLayoutPanel1.ColumnCount);
                    ctl.Dock = DockStyle.Fill;
                }
            }
        }
        /// <summary>
        /// The new-file radio button decides between a standard open dialog and the archive viewer.
        /// On OK, each path writes both the text box and the option's FileType and ImportFile.
        /// </summary>
        private void ButtonFile_Click(object sender, EventArgs e)
        {
            if (gComboBox1.SelectedItem is IImportOptions io)
            {
                if (radioButtonOpenNewFile.Checked)
                    using (var ofd = new OpenFileDialog())
                    {
                        ofd.AddExtension = true;
                        ofd.AutoUpgradeEnabled = true;
                        ofd.CheckFileExists = true;
                        ofd.DefaultExt = io.DefaultExtension;
                        // Only the file-name part of DefaultFileName is used. The starting folder
                        // comes from the path already in the text box.
                        ofd.FileName = Path.GetFileName(io.DefaultFileName);
                        ofd.Filter = io.FileFilter;
                        ofd.Multiselect = false;
                        ofd.ShowReadOnly = false;
                        ofd.Title = "Open";
                        if (!string.IsNullOrEmpty(textBoxImportFrom.Text))
                            ofd.InitialDirectory = Path.GetDirectoryName(textBoxImportFrom.Text);

                        if (ofd.ShowDialog() == DialogResult.OK)
                        {
                            textBoxImportFrom.Text = ofd.FileName;
                            io.FileType = ImportEnums.FileType.NewFile;
                            io.ImportFile = ofd.FileName;
                        }
                    }
                else
                    using (var frm = new FrmImportArchiveViewer())
                    {
                        // The viewer is given the option's message class and this control's module
                        // so it can list the matching archives.
                        frm.MessageClass = io.MessageClass;
                        frm.ModuleID = module;

                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            textBoxImportFrom.Text = frm.ArchiveFile;
                            io.FileType = ImportEnums.FileType.Archive;
                            io.ImportFile = frm.ArchiveFile;
                        }
                    }
            }
        }
        /// <summary>
        /// The chosen path fills the read-only report text box, since typing into that box is
        /// blocked.
        /// </summary>
        private void ButtonReportToFile_Click(object sender, EventArgs e)
        {
            using (var sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.AutoUpgradeEnabled = true;
                sfd.CheckPathExists = true;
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
        /// <summary>
        /// Each switch raises this for both buttons, once as one unchecks and once as the other
        /// checks. The result depends only on the final state, so the text box ends the same either
        /// way. Choosing archive clears the path so one must be picked through the viewer.
        /// </summary>
        private void ImportFrom_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonOpenArchivedFile.Checked)
                textBoxImportFrom.Text = string.Empty;
            else if (gComboBox1.SelectedItem is IImportOptions io)
                textBoxImportFrom.Text = io.DefaultFileName;
            else
                textBoxImportFrom.Text = string.Empty;
        }
        /// <summary>
        /// Password boxes are enabled only for file output, and only if the selected import allows
        /// a password or nothing is selected. This runs only when a print radio button changes, not
        /// when the import type changes.
        /// </summary>
        private void PrintTo_CheckChanged(object sender, EventArgs e)
        {
            buttonReportToFile.Enabled = radioButtonPrintToFile.Checked;
            textBoxReportToFile.Enabled = radioButtonPrintToFile.Checked;
            var io = gComboBox1.SelectedItem as IImportOptions;
            textBoxVerifyPassword.Enabled = radioButtonPrintToFile.Checked && (io == null || io.AllowReportPassword);
            textboxPassword.Enabled = radioButtonPrintToFile.Checked && (io == null || io.AllowReportPassword);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// The main table has four rows; the fourth takes the remaining height and is the slot that
        /// ImportType_SelectedIndexChanged fills.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            groupBox1 = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            radioButtonOpenNewFile = new RadioButton();
            radioButtonOpenArchivedFile = new RadioButton();
            tableLayoutPanel3 = new TableLayoutPanel();
            buttonFile = new Button();
            textBoxImportFrom = new TextBox();
            groupBox2 = new GroupBox();
            tableLayoutPanel6 = new TableLayoutPanel();
            tableLayoutPanel5 = new TableLayoutPanel();
            label3 = new Label();
            textBoxVerifyPassword = new TextBox();
            label4 = new Label();
            textboxPassword = new TextBox();
            radioButtonPrintToScreen = new RadioButton();
            radioButtonPrintToPrinter = new RadioButton();
            radioButtonPrintToFile = new RadioButton();
            tableLayoutPanel4 = new TableLayoutPanel();
            buttonReportToFile = new Button();
            textBoxReportToFile = new TextBox();
            gComboBox1 = new GComboBox();
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            groupBox2.SuspendLayout();
            tableLayoutPanel6.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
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
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 8);
            tableLayoutPanel1.Margin = new Padding(2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(530, 366);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(2, 0);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(108, 13);
            label1.TabIndex = 0;
            label1.Text = "*.L.IMPORT_TYPE[:]";
            // 
            // groupBox1
            // 
            tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
            groupBox1.Controls.Add(tableLayoutPanel2);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Location = new Point(3, 28);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(524, 74);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "*.L.IMPORTFROMLABEL[:]";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 4;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(radioButtonOpenNewFile, 1, 0);
            tableLayoutPanel2.Controls.Add(radioButtonOpenArchivedFile, 2, 0);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 0, 1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(3, 16);
            tableLayoutPanel2.Margin = new Padding(2);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(518, 55);
            tableLayoutPanel2.TabIndex = 0;
            // 
            // radioButtonOpenNewFile
            // 
            radioButtonOpenNewFile.AutoSize = true;
            radioButtonOpenNewFile.Checked = true;
            radioButtonOpenNewFile.Location = new Point(123, 2);
            radioButtonOpenNewFile.Margin = new Padding(2);
            radioButtonOpenNewFile.Name = "radioButtonOpenNewFile";
            radioButtonOpenNewFile.Size = new Size(119, 17);
            radioButtonOpenNewFile.TabIndex = 0;
            radioButtonOpenNewFile.TabStop = true;
            radioButtonOpenNewFile.Text = "*.L.OPENNEWFILE";
            radioButtonOpenNewFile.UseVisualStyleBackColor = true;
            radioButtonOpenNewFile.CheckedChanged += ImportFrom_CheckedChanged;
            // 
            // radioButtonOpenArchivedFile
            // 
            radioButtonOpenArchivedFile.AutoSize = true;
            radioButtonOpenArchivedFile.Location = new Point(246, 2);
            radioButtonOpenArchivedFile.Margin = new Padding(2);
            radioButtonOpenArchivedFile.Name = "radioButtonOpenArchivedFile";
            radioButtonOpenArchivedFile.Size = new Size(148, 17);
            radioButtonOpenArchivedFile.TabIndex = 1;
            radioButtonOpenArchivedFile.Text = "*.L.OPENARCHIVEDFILE";
            radioButtonOpenArchivedFile.UseVisualStyleBackColor = true;
            radioButtonOpenArchivedFile.CheckedChanged += ImportFrom_CheckedChanged;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel2.SetColumnSpan(tableLayoutPanel3, 4);
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(buttonFile, 0, 0);
            tableLayoutPanel3.Controls.Add(textBoxImportFrom, 1, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(3, 24);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Size = new Size(512, 28);
            tableLayoutPanel3.TabIndex = 9;
            // 
            // buttonFile
            // 
            buttonFile.AutoSize = true;
            buttonFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonFile.Dock = DockStyle.Top;
            buttonFile.Location = new Point(0, 0);
            buttonFile.Margin = new Padding(0, 0, 3, 0);
            buttonFile.MinimumSize = new Size(100, 28);
            buttonFile.Name = "buttonFile";
            buttonFile.Size = new Size(100, 28);
            buttonFile.TabIndex = 0;
            buttonFile.Tag = "*.L.IMPORTFILE(1)[...]";
            buttonFile.Text = "#File#";
            buttonFile.UseVisualStyleBackColor = true;
            buttonFile.Click += ButtonFile_Click;
            // 
            // textBoxImportFrom
            // 
            textBoxImportFrom.Dock = DockStyle.Fill;
            textBoxImportFrom.Location = new Point(105, 2);
            textBoxImportFrom.Margin = new Padding(2);
            textBoxImportFrom.Name = "textBoxImportFrom";
            textBoxImportFrom.Size = new Size(405, 20);
            textBoxImportFrom.TabIndex = 1;
            textBoxImportFrom.Tag = "*.L.IMPORTFILE";
            // 
            // groupBox2
            // 
            tableLayoutPanel1.SetColumnSpan(groupBox2, 2);
            groupBox2.Controls.Add(tableLayoutPanel6);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Location = new Point(3, 108);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(524, 97);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "*.L.REPORT_TO[:]";
            // 
            // tableLayoutPanel6
            // 
            tableLayoutPanel6.ColumnCount = 5;
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel6.Controls.Add(tableLayoutPanel5, 0, 2);
            tableLayoutPanel6.Controls.Add(radioButtonPrintToScreen, 3, 0);
            tableLayoutPanel6.Controls.Add(radioButtonPrintToPrinter, 1, 0);
            tableLayoutPanel6.Controls.Add(radioButtonPrintToFile, 2, 0);
            tableLayoutPanel6.Controls.Add(tableLayoutPanel4, 0, 1);
            tableLayoutPanel6.Dock = DockStyle.Fill;
            tableLayoutPanel6.Location = new Point(3, 16);
            tableLayoutPanel6.Name = "tableLayoutPanel6";
            tableLayoutPanel6.RowCount = 3;
            tableLayoutPanel6.RowStyles.Add(new RowStyle());
            tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel6.RowStyles.Add(new RowStyle());
            tableLayoutPanel6.Size = new Size(518, 78);
            tableLayoutPanel6.TabIndex = 0;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.ColumnCount = 4;
            tableLayoutPanel6.SetColumnSpan(tableLayoutPanel5, 6);
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15F));
            tableLayoutPanel5.Controls.Add(label3, 0, 0);
            tableLayoutPanel5.Controls.Add(textBoxVerifyPassword, 0, 0);
            tableLayoutPanel5.Controls.Add(label4, 0, 0);
            tableLayoutPanel5.Controls.Add(textboxPassword, 0, 0);
            tableLayoutPanel5.Dock = DockStyle.Fill;
            tableLayoutPanel5.Location = new Point(2, 53);
            tableLayoutPanel5.Margin = new Padding(2);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 1;
            tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel5.Size = new Size(514, 23);
            tableLayoutPanel5.TabIndex = 4;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Location = new Point(240, 0);
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new Size(133, 23);
            label3.TabIndex = 2;
            label3.Text = "*.L.VERIFYPASSWORD[:]";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxVerifyPassword
            // 
            textBoxVerifyPassword.Dock = DockStyle.Fill;
            textBoxVerifyPassword.Enabled = false;
            textBoxVerifyPassword.Location = new Point(377, 2);
            textBoxVerifyPassword.Margin = new Padding(2);
            textBoxVerifyPassword.Name = "textBoxVerifyPassword";
            textBoxVerifyPassword.Size = new Size(135, 20);
            textBoxVerifyPassword.TabIndex = 3;
            textBoxVerifyPassword.Tag = "*.L.VERIFYPASSWORD";
            textBoxVerifyPassword.UseSystemPasswordChar = true;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Fill;
            label4.Location = new Point(2, 0);
            label4.Margin = new Padding(2, 0, 2, 0);
            label4.Name = "label4";
            label4.Size = new Size(95, 23);
            label4.TabIndex = 0;
            label4.Text = "*.F.PASSWORD[:]";
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textboxPassword
            // 
            textboxPassword.Dock = DockStyle.Fill;
            textboxPassword.Enabled = false;
            textboxPassword.Location = new Point(101, 2);
            textboxPassword.Margin = new Padding(2);
            textboxPassword.Name = "textboxPassword";
            textboxPassword.Size = new Size(135, 20);
            textboxPassword.TabIndex = 1;
            textboxPassword.Tag = "*.F.PASSWORD";
            textboxPassword.UseSystemPasswordChar = true;
            // 
            // radioButtonPrintToScreen
            // 
            radioButtonPrintToScreen.AutoSize = true;
            radioButtonPrintToScreen.Location = new Point(322, 3);
            radioButtonPrintToScreen.Name = "radioButtonPrintToScreen";
            radioButtonPrintToScreen.Size = new Size(133, 17);
            radioButtonPrintToScreen.TabIndex = 2;
            radioButtonPrintToScreen.TabStop = true;
            radioButtonPrintToScreen.Text = "*.L.PRINTTOSCREEN";
            radioButtonPrintToScreen.UseVisualStyleBackColor = true;
            radioButtonPrintToScreen.CheckedChanged += PrintTo_CheckChanged;
            // 
            // radioButtonPrintToPrinter
            // 
            radioButtonPrintToPrinter.AutoSize = true;
            radioButtonPrintToPrinter.Location = new Point(62, 3);
            radioButtonPrintToPrinter.Name = "radioButtonPrintToPrinter";
            radioButtonPrintToPrinter.Size = new Size(137, 17);
            radioButtonPrintToPrinter.TabIndex = 0;
            radioButtonPrintToPrinter.TabStop = true;
            radioButtonPrintToPrinter.Text = "*.L.PRINTTOPRINTER";
            radioButtonPrintToPrinter.UseVisualStyleBackColor = true;
            radioButtonPrintToPrinter.CheckedChanged += PrintTo_CheckChanged;
            // 
            // radioButtonPrintToFile
            // 
            radioButtonPrintToFile.AutoSize = true;
            radioButtonPrintToFile.Location = new Point(205, 3);
            radioButtonPrintToFile.Name = "radioButtonPrintToFile";
            radioButtonPrintToFile.Size = new Size(111, 17);
            radioButtonPrintToFile.TabIndex = 1;
            radioButtonPrintToFile.TabStop = true;
            radioButtonPrintToFile.Text = "*.L.PRINTTOFILE";
            radioButtonPrintToFile.UseVisualStyleBackColor = false;
            radioButtonPrintToFile.CheckedChanged += PrintTo_CheckChanged;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel6.SetColumnSpan(tableLayoutPanel4, 5);
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Controls.Add(buttonReportToFile, 0, 0);
            tableLayoutPanel4.Controls.Add(textBoxReportToFile, 1, 0);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Location = new Point(0, 23);
            tableLayoutPanel4.Margin = new Padding(0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Size = new Size(518, 28);
            tableLayoutPanel4.TabIndex = 3;
            // 
            // buttonReportToFile
            // 
            buttonReportToFile.AutoSize = true;
            buttonReportToFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonReportToFile.Dock = DockStyle.Fill;
            buttonReportToFile.Enabled = false;
            buttonReportToFile.Location = new Point(0, 0);
            buttonReportToFile.Margin = new Padding(0, 0, 3, 0);
            buttonReportToFile.MinimumSize = new Size(100, 28);
            buttonReportToFile.Name = "buttonReportToFile";
            buttonReportToFile.Size = new Size(100, 28);
            buttonReportToFile.TabIndex = 0;
            buttonReportToFile.Tag = "*.L.REPORTFILE(1)[...]";
            buttonReportToFile.Text = "#File#";
            buttonReportToFile.UseVisualStyleBackColor = true;
            buttonReportToFile.Click += ButtonReportToFile_Click;
            // 
            // textBoxReportToFile
            // 
            textBoxReportToFile.BackColor = SystemColors.Window;
            textBoxReportToFile.Dock = DockStyle.Fill;
            textBoxReportToFile.Location = new Point(105, 2);
            textBoxReportToFile.Margin = new Padding(2);
            textBoxReportToFile.Name = "textBoxReportToFile";
            textBoxReportToFile.ReadOnly = true;
            textBoxReportToFile.Size = new Size(411, 20);
            textBoxReportToFile.TabIndex = 1;
            textBoxReportToFile.Text = "*.L.REPORTFILE";
            // 
            // gComboBox1
            // 
            gComboBox1.BackColor = SystemColors.Window;
            gComboBox1.Changed = false;
            gComboBox1.ChangedColor = Color.FromArgb(0, 255, 255);
            gComboBox1.Dock = DockStyle.Fill;
            gComboBox1.DrawMode = DrawMode.OwnerDrawFixed;
            gComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            gComboBox1.FormattingEnabled = true;
            gComboBox1.Increment = 0;
            gComboBox1.InitialValue = null;
            gComboBox1.IsAllState = false;
            gComboBox1.IsDirty = false;
            gComboBox1.IsIncremental = false;
            gComboBox1.IsState = false;
            gComboBox1.IsYesNo = false;
            gComboBox1.Location = new Point(114, 2);
            gComboBox1.Margin = new Padding(2);
            gComboBox1.Max = 0;
            gComboBox1.MaxDropDownItems = 5;
            gComboBox1.Min = 0;
            gComboBox1.Name = "gComboBox1";
            gComboBox1.Pad = 0;
            gComboBox1.Required = false;
            gComboBox1.RequiredColor = Color.FromArgb(255, 255, 128);
            gComboBox1.Size = new Size(414, 21);
            gComboBox1.TabIndex = 1;
            gComboBox1.Tag = "*.L.IMPORT_TYPE";
            gComboBox1.ToolTipMember = "";
            gComboBox1.Zero = false;
            gComboBox1.SelectedIndexChanged += ImportType_SelectedIndexChanged;
            // 
            // ImportStandardInterface
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(2);
            Name = "ImportStandardInterface";
            Padding = new Padding(0, 8, 0, 0);
            Size = new Size(530, 374);
            Load += ImportStandardInterface_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            groupBox2.ResumeLayout(false);
            tableLayoutPanel6.ResumeLayout(false);
            tableLayoutPanel6.PerformLayout();
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel5.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            ResumeLayout(false);
        }
    }
}
