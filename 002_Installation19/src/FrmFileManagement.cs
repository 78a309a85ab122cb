/*
 * Loads every row of tbl_A_Filenames into a DataTable and shows it in an editable grid. The user
 * can set a row's folder through a folder dialog, opened by the Browse button or by
 * double-clicking a cell of the FILEDIR column. On OK, changed rows are written back and the
 * window closes with DialogResult OK. The constructor builds the controls before loading, because
 * loading binds the table to the grid. A failed write is logged, reported to the user, and leaves
 * the window open with the edits still in place.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// File management: the folders (and default file names) the imports, exports and reports use, kept in tbl_A_Filenames.
    /// </summary>
    public class FrmFileManagement : Form
    {
        private DataGridView gridFiles;
        private Button buttonBrowse;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonHelp;
        /// <summary>
        /// In-memory copy of the table, bound to the grid; the browse and OK handlers edit and save
        /// this copy.
        /// </summary>
        private DataTable files;

        public FrmFileManagement()
        {
            // Must run before LoadFiles, which sets gridFiles.DataSource and reads its generated
            // columns.
            this.InitializeComponent();
            this.LoadFiles();
        }

        private void LoadFiles()
        {
            this.files = new DataTable("tbl_A_Filenames");
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT FILETITLE, FILEGROUP, FILEDIR, FILENAME FROM tbl_A_Filenames ORDER BY FILETITLE, FILEGROUP";
                    this.files.Load(cmd.ExecuteReader());
                }
            }

            // Each row is keyed by title plus group; both key columns are made read-only, so a
            // row's key stays the same from load to save.
            this.files.PrimaryKey = new[] { this.files.Columns["FILETITLE"], this.files.Columns["FILEGROUP"] };
            this.files.Columns["FILETITLE"].ReadOnly = true;
            this.files.Columns["FILEGROUP"].ReadOnly = true;
            ApplicationObjects.DataDictionary.PrepDataTable(this.files, GlobalModule.Instance.IdentityCode, "tbl_A_Filenames");
            this.gridFiles.DataSource = this.files;
            // Headers show each bound column's Caption rather than its raw column name.
            foreach (DataGridViewColumn column in this.gridFiles.Columns)
            {
                column.HeaderText = this.files.Columns[column.DataPropertyName].Caption;
            }
        }

        /// <summary>
        /// Lets the user pick the folder of the current row
        /// </summary>
        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            // With an empty grid there is no current row, and the handler returns without a
            // dialog; the double-click handler also lands here.
            DataRowView row = this.gridFiles.CurrentRow?.DataBoundItem as DataRowView;
            if (row == null)
            {
                return;
            }

            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The `as string` cast gives null for a DBNull folder, so an empty folder opens
                // the dialog at its own default.
                string current = row["FILEDIR"] as string;
                if (!string.IsNullOrEmpty(current) && Directory.Exists(current))
                {
                    // GetFullPath turns a relative folder into an absolute one, resolved against
                    // the process's current directory.
                    dialog.SelectedPath = Path.GetFullPath(current);
                }

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    row["FILEDIR"] = dialog.SelectedPath;
                    // Commits the row edit so that HasChanges sees the new folder when OK is
                    // pressed.
                    row.EndEdit();
                }
            }
        }

        /// <summary>
        /// Writes the changed folders and file names
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Pushes a cell still being typed into the table; without this the last value entered
            // would be missed by HasChanges.
            if (this.gridFiles.IsCurrentCellInEditMode || this.gridFiles.IsCurrentRowDirty)
            {
                this.Validate();
                this.gridFiles.EndEdit();
            }

            this.BindingContext[this.files].EndCurrentEdit();
            // When nothing changed, no connection is opened and the window simply closes with OK.
            if (this.files.HasChanges())
            {
                try
                {
                    using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        IDbDataAdapter adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                        this.files.InitializeDataAdapter(conn, adapter);
                        ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, this.files);
                    }
                }
                catch (Exception ex)
                {
                    // Returning here skips setting DialogResult, so the window stays open and the
                    // unsaved edits remain in the grid.
                    ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
                    ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Texts such as "*.L.OKBUTTON" are data-dictionary keys: the button panel goes through
        /// InitAllFields and the caption through GetText.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridFiles = new DataGridView();
            this.buttonBrowse = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonHelp = new Button();
            var buttons = new FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)this.gridFiles).BeginInit();
            this.SuspendLayout();
            // 
            // gridFiles
            // 
            this.gridFiles.AllowUserToAddRows = false;
            this.gridFiles.AllowUserToDeleteRows = false;
            this.gridFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.gridFiles.Dock = DockStyle.Fill;
            this.gridFiles.Name = "gridFiles";
            this.gridFiles.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && this.gridFiles.Columns[e.ColumnIndex].DataPropertyName == "FILEDIR")
                {
                    this.ButtonBrowse_Click(s, e);
                }
            };
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { this.buttonHelp, this.buttonCancel, this.buttonOK, this.buttonBrowse });
            this.buttonBrowse.MinimumSize = new Size(100, 28);
            this.buttonBrowse.AutoSize = true;
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Text = "B.L.BrowseFolder";
            this.buttonBrowse.Click += this.ButtonBrowse_Click;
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
            this.buttonHelp.Click += (s, e) => Genlib.ShowHelp(this, "B");
            // 
            // FrmFileManagement
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(720, 320);
            this.Controls.Add(this.gridFiles);
            this.Controls.Add(buttons);
            this.MinimizeBox = false;
            this.Name = "FrmFileManagement";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "B.L.FileManagementMenu";
            this.HelpRequested += (s, e) => Genlib.ShowHelp(this, "B");
            ((System.ComponentModel.ISupportInitialize)this.gridFiles).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            ApplicationObjects.DataDictionary.InitAllFields(buttons, false, false);
            this.Text = ApplicationObjects.DataDictionary.GetText(this.Text);
        }
    }
}
