using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Builds a list of SSNs for a report: typed in, read from a file of SSNs (one per line)
    /// or both, and optionally written back as such a file.
    /// </summary>
    public class FrmSSNFile : Form
    {
        private string fieldId;
        private DataGridView grid;
        private Button buttonOpen;
        private Button buttonSave;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSSNFile"/> class.
        /// </summary>
        /// <param name="captionid">The item whose alternate caption is the caption of the window.</param>
        /// <param name="fieldid">The field item of the SSNs: the column heading and the check of each entry.</param>
        public FrmSSNFile(string captionid, string fieldid)
        {
            fieldId = fieldid;

            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            Text = Convert.ToString(ApplicationObjects.DataDictionary.GetItemPart(captionid, DataDictionaryEnum.DataPart.AltCaption));
            // When the item has no alternate caption, its plain text is used.
            if (string.IsNullOrEmpty(Text))
            {
                Text = ApplicationObjects.DataDictionary.GetText(captionid);
            }

            // an unbound list: Mono's grid bound to a table puts what is typed on a new row into the row after it
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "SSNORIG", HeaderText = ApplicationObjects.DataDictionary.GetText(fieldid), MaxInputLength = 11 });
        }

        /// <summary>
        /// Gets the SSNs entered (column SSNORIG, nine digits each, no repeats); null until the user accepts.
        /// </summary>
        public DataTable EnteredValues { get; private set; }

        /// <summary>
        /// Gets the file the SSNs were last read from or written to.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Reads a file of SSNs, one per line; blank lines are skipped.
        /// </summary>
        /// <param name="filename">The file to read.</param>
        /// <returns>The SSNs as written in the file.</returns>
        private static string[] ReadSSNFile(string filename)
        {
            // Lines are only trimmed here. Their format is checked later, in AcceptEntries.
            return File.ReadAllLines(filename).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        /// <summary>
        /// Adds the SSNs of a file to the list.
        /// </summary>
        /// <param name="filename">The file to read.</param>
        public void LoadFile(string filename)
        {
            foreach (string ssn in ReadSSNFile(filename))
            {
                // The rows are added after the ones already listed, not in place of them.
                grid.Rows.Add(ssn);
            }

            FileName = filename;
        }

        /// <summary>
        /// Checks every SSN of the list and, when all are valid, keeps them as <see cref="EnteredValues"/>.
        /// </summary>
        /// <returns>True if every SSN is valid.</returns>
        public bool AcceptEntries()
        {
            // Commits the cell being edited, so its value is checked and kept too.
            grid.EndEdit();

            Regex expression = ApplicationObjects.DataDictionary.GetItemPart(fieldId, DataDictionaryEnum.DataPart.ValidationExpression) as Regex;
            DataTable values = new DataTable("SSNFile");
            values.Columns.Add("SSNORIG", typeof(string));
            // The primary key is what lets Rows.Find find duplicates.
            values.PrimaryKey = new[] { values.Columns["SSNORIG"] };

            foreach (DataGridViewRow row in grid.Rows)
            {
                // An empty cell has a null value, which converts to an empty string and is skipped
                // below.
                string ssn = Convert.ToString(row.Cells["SSNORIG"].Value).Trim();
                if (row.IsNewRow || ssn.Length == 0)
                {
                    continue;
                }

                // The field's validation expression is used when the dictionary has one as a
                // Regex. Otherwise Genlib.IsValidSSN decides. The check runs on the value as
                // typed, dashes included.
                if (!(expression?.IsMatch(ssn) ?? Genlib.IsValidSSN(ssn)))
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_SSN_FILE", MessageBoxButtons.OK);
                    SelectEntry(row);
                    // On failure, EnteredValues keeps whatever it held before.
                    return false;
                }

                // Dashes are removed before the duplicate check, so the same digits written with
                // and without dashes count once.
                ssn = ssn.Replace("-", string.Empty);
                if (values.Rows.Find(ssn) == null)
                {
                    values.Rows.Add(ssn);
                }
            }

            // Leaves every row Unchanged for whoever reads the table.
            values.AcceptChanges();
            EnteredValues = values;
            return true;
        }

        private void SelectEntry(DataGridViewRow row)
        {
            grid.CurrentCell = row.Cells[0];
        }

        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.CheckFileExists = true;
                ofd.DefaultExt = "txt";
                ofd.Filter = ApplicationObjects.DataDictionary.GetText("*.L.TextFileFilter");
                ofd.Title = Text;
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    LoadFile(ofd.FileName);
                }
            }
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // Saving checks the list first and writes EnteredValues, so the file holds digits
            // only, without dashes or repeats.
            if (!AcceptEntries())
            {
                return;
            }

            using (var sfd = new SaveFileDialog())
            {
                sfd.AddExtension = true;
                sfd.DefaultExt = "txt";
                // Without a previous file, the dialog starts with an empty name.
                sfd.FileName = FileName ?? string.Empty;
                sfd.Filter = ApplicationObjects.DataDictionary.GetText("*.L.TextFileFilter");
                sfd.OverwritePrompt = true;
                sfd.Title = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON");
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    File.WriteAllLines(sfd.FileName, EnteredValues.Rows.Cast<DataRow>().Select(r => r["SSNORIG"].ToString()));
                    FileName = sfd.FileName;
                }
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            if (AcceptEntries())
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// No AcceptButton is set, so Enter is never turned into OK. Accepting goes through
        /// ButtonOK_Click and its check.
        /// </summary>
        private void InitializeComponent()
        {
            grid = new DataGridView();
            buttonOpen = new Button();
            buttonSave = new Button();
            buttonOK = new Button();
            buttonCancel = new Button();
            var buttons = new FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)grid).BeginInit();
            SuspendLayout();
            // 
            // grid
            // 
            grid.AllowUserToAddRows = true;
            grid.AllowUserToDeleteRows = true;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            grid.Dock = DockStyle.Fill;
            grid.Name = "grid";
            grid.RowHeadersWidth = 30;
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK, buttonSave, buttonOpen });
            buttonOpen.MinimumSize = new Size(100, 28);
            buttonOpen.AutoSize = true;
            buttonOpen.Name = "buttonOpen";
            buttonOpen.Text = "*.L.OPENSSNFILE[...]";
            buttonOpen.Click += ButtonOpen_Click;
            buttonSave.MinimumSize = new Size(100, 28);
            buttonSave.AutoSize = true;
            buttonSave.Name = "buttonSave";
            buttonSave.Text = "*.L.SAVEASBUTTON[...]";
            buttonSave.Click += ButtonSave_Click;
            buttonOK.MinimumSize = new Size(100, 28);
            buttonOK.AutoSize = true;
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "*.L.OKBUTTON";
            buttonOK.Click += ButtonOK_Click;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.AutoSize = true;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "*.L.CANCELBUTTON";
            // 
            // FrmSSNFile
            // 
            CancelButton = buttonCancel;
            ClientSize = new Size(360, 420);
            Controls.Add(grid);
            Controls.Add(buttons);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
