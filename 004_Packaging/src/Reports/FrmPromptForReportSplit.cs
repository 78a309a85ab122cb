/*
 * A modal dialog that asks for the path of the zip file that receives a split report's parts,
 * either typed in or picked with a save dialog. OK closes it with DialogResult.OK only when the
 * path names a file in an existing folder, and Enter runs the same check; Cancel and Escape close
 * it with Cancel. Callers read the chosen path from Filename afterwards.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the zip file that receives the parts of a report that was split.
    /// </summary>
    public class FrmPromptForReportSplit : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrmPromptForReportSplit" /> class.
        /// </summary>
        public FrmPromptForReportSplit()
        {
            this.InitializeComponent();

            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }

        /// <summary>
        /// Gets or sets the zip file the parts of the report are saved to.
        /// </summary>
        /// <value>
        /// The file name.
        /// </value>
        public string Filename
        {
            // Reading trims surrounding spaces; writing stores the value as given.
            get { return this.textBoxFilename.Text.Trim(); }
            set { this.textBoxFilename.Text = value; }
        }

        /// <summary>
        /// Lets the user choose the zip file.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ButtonSaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                // With AddExtension and DefaultExt set, a name entered without an extension gets
                // ".zip" appended.
                sfd.AddExtension = true;
                sfd.CheckPathExists = true;
                sfd.DefaultExt = "zip";
                sfd.Filter = ApplicationObjects.DataDictionary.GetText("P.L.ReportSplitFilter(2)");
                sfd.OverwritePrompt = true;
                sfd.Title = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON");
                // When a path is already entered, the save dialog opens in its folder with its
                // name preset.
                if (!string.IsNullOrEmpty(this.Filename))
                {
                    sfd.FileName = Path.GetFileName(this.Filename);
                    sfd.InitialDirectory = Path.GetDirectoryName(this.Filename);
                }

                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    this.Filename = sfd.FileName;
                }
            }
        }

        /// <summary>
        /// Closes the form once a file in an existing folder is named.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            string folder = null;
            try
            {
                // A relative entry resolves against the current directory.
                folder = string.IsNullOrEmpty(this.Filename) ? null : Path.GetDirectoryName(Path.GetFullPath(this.Filename));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                // Not a path: the folder stays unknown and the message below is shown
            }

            // "C:\Reports\term.zip" passes when C:\Reports exists; "C:\Reports\" is refused
            // because its file name part is empty, and a root such as "C:\" is refused because it
            // has no folder.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || string.IsNullOrEmpty(Path.GetFileName(this.Filename)))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_FILENAME(1)", new object[] { ApplicationObjects.DataDictionary.GetText("*.L.REPORT") }, MessageBoxButtons.OK);
                this.textBoxFilename.Focus();
                return;
            }

            // This is the only place DialogResult.OK is set; the message branch returns with the
            // form still open.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelMessage;
        private TextBox textBoxFilename;
        private Button buttonSaveAs;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel is added to the right-to-left flow panel first, so it sits at the right edge with
        /// OK to its left.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelMessage = new Label();
            this.textBoxFilename = new TextBox();
            this.buttonSaveAs = new Button();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.labelMessage, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxFilename, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonSaveAs, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 2);
            this.tableLayoutPanel1.SetColumnSpan(this.labelMessage, 2);
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelMessage
            // 
            this.labelMessage.Dock = DockStyle.Fill;
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "P.L.ReportSplitSave";
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxFilename
            // 
            this.textBoxFilename.Dock = DockStyle.Fill;
            this.textBoxFilename.Name = "textBoxFilename";
            this.textBoxFilename.TabIndex = 1;
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.AutoSize = true;
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.TabIndex = 2;
            this.buttonSaveAs.Text = "*.L.SAVEASBUTTON";
            this.buttonSaveAs.UseVisualStyleBackColor = true;
            this.buttonSaveAs.Click += new EventHandler(this.ButtonSaveAs_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.buttonCancel);
            this.flowLayoutPanel1.Controls.Add(this.buttonOK);
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "*.L.OKBUTTON";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "*.L.CANCELBUTTON";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FrmPromptForReportSplit
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(440, 130);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPromptForReportSplit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "*.M.SplitReport";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
