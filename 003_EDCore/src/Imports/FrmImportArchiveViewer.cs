/*
 * Shows a dialog that lists an import's archived files and lets the user pick one. The list is
 * loaded on Load from ImportFileArchive for MessageClass and ModuleID, so both must be set before
 * the form is shown. Picking a row with OK or a double-click stores its hidden ArchiveFile value
 * and closes with DialogResult.OK. Cancel leaves ArchiveFile empty.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Lists the archived files of an import so that one can be imported again.
    /// </summary>
    public class FrmImportArchiveViewer : Form
    {
        private TableLayoutPanel tableLayoutPanel1;
        private DataGridView dataGridView1;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// Creates the form
        /// </summary>
        public FrmImportArchiveViewer()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the controls it works on already exist.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }

        /// <summary>
        /// Class of the import whose files are listed
        /// </summary>
        public string MessageClass { get; set; }

        /// <summary>
        /// Identity code of the module of the import
        /// </summary>
        public string ModuleID { get; set; }

        /// <summary>
        /// The archived file picked
        /// </summary>
        public string ArchiveFile { get; private set; } = string.Empty;

        private void FrmImportArchiveViewer_Load(object sender, EventArgs e)
        {
            dataGridView1.DataSource = new ImportFileArchive().GetArchivedFiles(MessageClass, ModuleID);
            dataGridView1.Columns["FileName"].HeaderText = ApplicationObjects.DataDictionary.GetText("*.L.IMPORTFILE");
            dataGridView1.Columns["ArchiveDate"].HeaderText = ApplicationObjects.DataDictionary.GetText("*.L.ARCHIVEDATE");
            dataGridView1.Columns["LastImported"].HeaderText = ApplicationObjects.DataDictionary.GetText("*.L.LASTIMPORTDATE");
            dataGridView1.Columns["ArchiveFile"].Visible = false;
            dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            // With no archived files there is nothing to pick, so OK stays disabled.
            buttonOK.Enabled = dataGridView1.Rows.Count > 0;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Without a current bound row nothing is picked and the dialog stays open.
            if (dataGridView1.CurrentRow?.DataBoundItem is DataRowView row)
            {
                ArchiveFile = (string)row["ArchiveFile"];
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void DataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is the column header, so double-clicking it picks nothing.
            if (e.RowIndex >= 0)
            {
                ButtonOK_Click(sender, e);
            }
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            dataGridView1 = new DataGridView();
            buttonOK = new Button();
            buttonCancel = new Button();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.Controls.Add(dataGridView1, 0, 0);
            tableLayoutPanel1.Controls.Add(buttonOK, 1, 1);
            tableLayoutPanel1.Controls.Add(buttonCancel, 2, 1);
            tableLayoutPanel1.SetColumnSpan(dataGridView1, 3);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new Padding(4);
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.TabIndex = 0;
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.MultiSelect = false;
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.TabIndex = 0;
            dataGridView1.CellDoubleClick += DataGridView1_CellDoubleClick;
            // 
            // buttonOK
            // 
            buttonOK.AutoSize = true;
            buttonOK.MinimumSize = new Size(100, 28);
            buttonOK.Name = "buttonOK";
            buttonOK.TabIndex = 1;
            buttonOK.Text = "*.L.OKBUTTON";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += ButtonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.AutoSize = true;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "*.L.CANCELBUTTON";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FrmImportArchiveViewer
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(560, 320);
            Controls.Add(tableLayoutPanel1);
            MinimizeBox = false;
            Name = "FrmImportArchiveViewer";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "*.L.OPENARCHIVEDFILE";
            Load += FrmImportArchiveViewer_Load;
            tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }
    }
}
