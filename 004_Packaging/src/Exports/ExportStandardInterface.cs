/*
 * Lets the user pick one of the module's exports, name the file it writes and optionally give a
 * password, then runs the export through a modal dialog that hosts the export's own options
 * control. Picking an export or typing a password asks the export for a default file name and puts
 * it in the path box, but only while the box still holds the previous default. RunCurrentExport
 * validates the screen, copies the password and path into the chosen export, and returns whether
 * the options dialog ended with OK. The exports array is also the combo box data source, and the
 * exports are disposed with this control.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    /// <summary>
    /// The export screen of a module: choose an export and the file it writes (or, with a password, the
    /// archive), then run it; the export's own options are asked in a dialog, which closes once it is written.
    /// </summary>
    public class ExportStandardInterface : UserControl
    {
        /// <summary>
        /// Doubles as the combo box data source; each element that implements IDisposable is
        /// disposed in Dispose.
        /// </summary>
        private readonly IExportOptions[] exports;
        /// <summary>
        /// Passed on to the help call of the options dialog.
        /// </summary>
        private readonly string module;
        /// <summary>
        /// The file name the selected export last proposed; Password_TextChanged compares the path
        /// box against it to tell whether the user has entered a path of their own.
        /// </summary>
        private string defaultExportFilename = string.Empty;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private GComboBox gComboBox1;
        private GroupBox groupBox1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button buttonFile;
        private TextBox textBoxExportTo;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label3;
        private TextBox textboxPassword;
        private Label label4;
        private TextBox textBoxVerifyPassword;

        /// <summary>
        /// Creates the screen
        /// </summary>
        /// <param name="exports">The exports offered; they are disposed with the screen</param>
        /// <param name="module">Identity code of the module the exports belong to</param>
        public ExportStandardInterface(IExportOptions[] exports, string module)
        {
            this.exports = exports;
            this.module = module;

            InitializeComponent();

            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // Binding a data source raises SelectedIndexChanged, so the handler hooked in
            // InitializeComponent is detached while binding and attached again afterwards; the
            // Load handler fills the fields for the first export instead.
            gComboBox1.SelectedIndexChanged -= ExportType_SelectedIndexChanged;
            gComboBox1.DataSource = exports;
            gComboBox1.DisplayMember = "Name";
            gComboBox1.ToolTipMember = "Name";
            gComboBox1.SelectedIndexChanged += ExportType_SelectedIndexChanged;
        }

        /// <summary>
        /// Runs the export chosen: asks its options and writes it
        /// </summary>
        /// <returns>True if the export was written</returns>
        public bool RunCurrentExport()
        {
            bool ret = false;
            if (ValidateScreen() && gComboBox1.SelectedItem is IExportOptions io)
            {
                // An export that takes no password gets an empty one, even if the disabled
                // password box still holds text.
                io.Password = io.AllowPassword ? textboxPassword.Text : string.Empty;
                io.ExportFile = textBoxExportTo.Text;
                ret = ShowExportOptions(io);
            }

            return ret;
        }

        /// <summary>
        /// Checks the export, its file and the password
        /// </summary>
        /// <returns>True if the export can run</returns>
        protected virtual bool ValidateScreen()
        {
            bool ret = false;
            string folder = null;
            try
            {
                // GetFullPath resolves a relative entry against the current directory before the
                // folder is taken; for a root such as "C:\" GetDirectoryName gives null, so the
                // entry is refused like an empty one.
                folder = string.IsNullOrWhiteSpace(textBoxExportTo.Text) ? null : Path.GetDirectoryName(Path.GetFullPath(textBoxExportTo.Text));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                // Not a path: the folder stays unknown and the message below is shown
            }

            // The checks run in order and only the first failure shows its message: an export must
            // be chosen; then the file's folder must exist and the path must not itself be an
            // existing folder ("C:\Out\list.csv" passes when C:\Out exists, "C:\Out" is refused);
            // then the two password boxes must match, and two empty boxes match, so no password is
            // required.
            if (gComboBox1.SelectedItem == null)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidExportType", MessageBoxButtons.OK);
            }
            else if (folder == null || !Directory.Exists(folder) || Directory.Exists(textBoxExportTo.Text))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_EXPORTFILENAME", MessageBoxButtons.OK);
                textBoxExportTo.Focus();
            }
            else if (textBoxVerifyPassword.Text != textboxPassword.Text)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.PASSWORD_VER", MessageBoxButtons.OK);
                textBoxVerifyPassword.Focus();
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Releases the screen and the exports
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            // Exports are disposed only on an explicit Dispose; those that don't implement
            // IDisposable are skipped.
            if (disposing)
            {
                foreach (IExportOptions export in exports)
                {
                    (export as IDisposable)?.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the options of an export in a dialog whose OK runs it; the export closes the dialog once it is written
        /// </summary>
        /// <returns>True if the export was written</returns>
        private bool ShowExportOptions(IExportOptions io)
        {
            // The options control comes from the export and may be null, in which case the dialog
            // holds only the button row.
            UserControl options = io.GetInterface();
            using (Form dialog = new Form())
            {
                TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 2 };
                Button okButton = new Button { Text = "*.L.OKBUTTON", AutoSize = true, MinimumSize = new Size(100, 28) };
                // Only Cancel carries a DialogResult, so the OK button leaves the dialog open and
                // ShowDialog returns OK only when something else, such as the export during Run,
                // sets that result.
                Button cancelButton = new Button { Text = "*.L.CANCELBUTTON", AutoSize = true, MinimumSize = new Size(100, 28), DialogResult = DialogResult.Cancel };
                Button helpButton = new Button { Text = "*.L.HELPBUTTON", AutoSize = true, MinimumSize = new Size(100, 28) };
                // Column 0 takes the spare width so the three buttons sit at the right, and row 0
                // takes the spare height for the options control, which spans all four columns.
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                layout.ColumnStyles.Add(new ColumnStyle());
                layout.ColumnStyles.Add(new ColumnStyle());
                layout.ColumnStyles.Add(new ColumnStyle());
                layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                layout.RowStyles.Add(new RowStyle());
                if (options != null)
                {
                    options.Dock = DockStyle.Fill;
                    layout.Controls.Add(options, 0, 0);
                    layout.SetColumnSpan(options, 4);
                }

                layout.Controls.Add(okButton, 1, 1);
                layout.Controls.Add(cancelButton, 2, 1);
                layout.Controls.Add(helpButton, 3, 1);
                dialog.Controls.Add(layout);
                dialog.Text = io.Name;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowInTaskbar = false;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.CancelButton = cancelButton;
                // The width is the options' minimum width but at least 480, and the height is
                // their minimum height plus 60 for the button row; options with a 300 by 200
                // minimum give a 480 by 260 client area, and no options give 480 by 60.
                dialog.ClientSize = new Size(Math.Max(options?.MinimumSize.Width ?? 0, 480), (options?.MinimumSize.Height ?? 0) + 60);
                ApplicationObjects.DataDictionary.InitField(okButton, false, false);
                ApplicationObjects.DataDictionary.InitField(cancelButton, false, false);
                ApplicationObjects.DataDictionary.InitField(helpButton, false, false);
                helpButton.Click += (s, e) => Genlib.ShowHelp(dialog, module);
                okButton.Click += (s, e) =>
                {
                    // OK stays disabled while Run executes, so a second click can't start the
                    // export again; the finally block re-enables it even when Run throws, unless
                    // the button has been disposed by then.
                    okButton.Enabled = false;
                    try
                    {
                        io.Run();
                    }
                    finally
                    {
                        if (!okButton.IsDisposed)
                        {
                            okButton.Enabled = true;
                        }
                    }
                };

                bool written = dialog.ShowDialog(this) == DialogResult.OK;

                // The options belong to the export, which shows them again next time
                layout.Controls.Remove(options);
                return written;
            }
        }

        private void ExportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on every selection change and once from Load; it clears the password on both
            // the export and the boxes, and enables the boxes only for exports that allow a
            // password.
            if (gComboBox1.SelectedItem is IExportOptions io)
            {
                io.Password = string.Empty;
                // The new export's default name replaces any path the user entered and becomes the
                // reference that Password_TextChanged compares against.
                defaultExportFilename = io.GetDefaultFileName();
                textBoxExportTo.Text = defaultExportFilename;
                textboxPassword.Text = string.Empty;
                textBoxVerifyPassword.Text = string.Empty;
                textboxPassword.Enabled = io.AllowPassword;
                textBoxVerifyPassword.Enabled = io.AllowPassword;
            }
        }

        private void Password_TextChanged(object sender, EventArgs e)
        {
            // The default file of a password protected export is an archive
            if (gComboBox1.SelectedItem is IExportOptions io && io.AllowPassword)
            {
                // The password is handed to the export before the default name is requested, so
                // the name can reflect whether a password is set.
                io.Password = textboxPassword.Text;
                string filename = io.GetDefaultFileName();
                // The path box is overwritten only while it still equals the previous default,
                // ignoring case, but the reference is updated either way; with "list.csv"
                // unchanged in the box, typing a password puts the export's new default there,
                // while a path the user entered stays.
                if (string.Equals(textBoxExportTo.Text, defaultExportFilename, StringComparison.OrdinalIgnoreCase))
                {
                    textBoxExportTo.Text = filename;
                }

                defaultExportFilename = filename;
            }
        }

        private void ButtonFile_Click(object sender, EventArgs e)
        {
            if (gComboBox1.SelectedItem is IExportOptions io)
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    // As in Password_TextChanged, the password is set before InitSaveDialog so the
                    // export prepares the dialog for the current password state.
                    io.Password = io.AllowPassword ? textboxPassword.Text : string.Empty;
                    io.InitSaveDialog(sfd);
                    sfd.AutoUpgradeEnabled = true;
                    sfd.CheckPathExists = true;
                    sfd.OverwritePrompt = true;
                    // Only the file name part of the current path is preset; its folder isn't
                    // passed to the dialog.
                    sfd.FileName = Path.GetFileName(textBoxExportTo.Text);
                    sfd.Title = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON");

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        textBoxExportTo.Text = sfd.FileName;
                    }
                }
            }
        }

        private void ExportStandardInterface_Load(object sender, EventArgs e)
        {
            // Fills the path and password boxes for the export selected after binding, the call
            // held back in the constructor.
            ExportType_SelectedIndexChanged(null, null);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            gComboBox1 = new GComboBox();
            groupBox1 = new GroupBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            buttonFile = new Button();
            textBoxExportTo = new TextBox();
            groupBox2 = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            label3 = new Label();
            textboxPassword = new TextBox();
            label4 = new Label();
            textBoxVerifyPassword = new TextBox();
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            groupBox2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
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
            label1.Dock = DockStyle.Fill;
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.TabIndex = 0;
            label1.Text = "*.L.EXPORT_TYPE[:]";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gComboBox1
            // 
            gComboBox1.Dock = DockStyle.Fill;
            gComboBox1.DrawMode = DrawMode.OwnerDrawFixed;
            gComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            gComboBox1.FormattingEnabled = true;
            gComboBox1.Margin = new Padding(2);
            gComboBox1.Name = "gComboBox1";
            gComboBox1.TabIndex = 1;
            gComboBox1.Tag = "*.L.EXPORT_TYPE";
            gComboBox1.SelectedIndexChanged += ExportType_SelectedIndexChanged;
            // 
            // groupBox1
            // 
            tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
            groupBox1.Controls.Add(tableLayoutPanel2);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(524, 52);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "*.L.EXPORTTOLABEL[:]";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(buttonFile, 0, 0);
            tableLayoutPanel2.Controls.Add(textBoxExportTo, 1, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.TabIndex = 0;
            // 
            // buttonFile
            // 
            buttonFile.AutoSize = true;
            buttonFile.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonFile.Dock = DockStyle.Fill;
            buttonFile.Margin = new Padding(0, 0, 3, 0);
            buttonFile.MinimumSize = new Size(100, 28);
            buttonFile.Name = "buttonFile";
            buttonFile.TabIndex = 0;
            buttonFile.Text = "*.L.EXPORTFILE(1)[...]";
            buttonFile.UseVisualStyleBackColor = true;
            buttonFile.Click += ButtonFile_Click;
            // 
            // textBoxExportTo
            // 
            textBoxExportTo.Dock = DockStyle.Fill;
            textBoxExportTo.Margin = new Padding(2);
            textBoxExportTo.Name = "textBoxExportTo";
            textBoxExportTo.TabIndex = 1;
            textBoxExportTo.Tag = "*.L.EXPORTFILE";
            // 
            // groupBox2
            // 
            tableLayoutPanel1.SetColumnSpan(groupBox2, 2);
            groupBox2.Controls.Add(tableLayoutPanel3);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(524, 52);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "*.L.ZipArchive[:]";
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 4;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.Controls.Add(label3, 0, 0);
            tableLayoutPanel3.Controls.Add(textboxPassword, 1, 0);
            tableLayoutPanel3.Controls.Add(label4, 2, 0);
            tableLayoutPanel3.Controls.Add(textBoxVerifyPassword, 3, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Margin = new Padding(2);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.TabIndex = 0;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Margin = new Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.TabIndex = 0;
            label3.Text = "*.F.PASSWORD[:]";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textboxPassword
            // 
            textboxPassword.Dock = DockStyle.Fill;
            textboxPassword.Margin = new Padding(2);
            textboxPassword.Name = "textboxPassword";
            textboxPassword.TabIndex = 1;
            textboxPassword.Tag = "*.F.PASSWORD";
            textboxPassword.UseSystemPasswordChar = true;
            textboxPassword.TextChanged += Password_TextChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Fill;
            label4.Margin = new Padding(2, 0, 2, 0);
            label4.Name = "label4";
            label4.TabIndex = 2;
            label4.Text = "*.L.VERIFYPASSWORD[:]";
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxVerifyPassword
            // 
            textBoxVerifyPassword.Dock = DockStyle.Fill;
            textBoxVerifyPassword.Margin = new Padding(2);
            textBoxVerifyPassword.Name = "textBoxVerifyPassword";
            textBoxVerifyPassword.TabIndex = 3;
            textBoxVerifyPassword.Tag = "*.L.VERIFYPASSWORD";
            textBoxVerifyPassword.UseSystemPasswordChar = true;
            // 
            // ExportStandardInterface
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(2);
            Name = "ExportStandardInterface";
            Padding = new Padding(0, 8, 0, 0);
            Size = new Size(530, 374);
            Load += ExportStandardInterface_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            groupBox2.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
        }
    }
}
