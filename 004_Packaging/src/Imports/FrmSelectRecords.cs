using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    /// <summary>
    /// Lets the user tick the rows of a table to take (the prior-year setting records to copy); every row starts ticked.
    /// </summary>
    public class FrmSelectRecords : Form
    {
        /// <summary>
        /// Name of the tick column added to the shown copy of the rows
        /// </summary>
        private const string SelectColumn = "SelectRecord";

        private readonly DataTable records;
        private readonly DataTable shown;
        private DataGridView grid;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSelectRecords"/> class.
        /// </summary>
        /// <param name="records">The rows to choose from; column captions are the headers.</param>
        public FrmSelectRecords(DataTable records)
        {
            this.records = records;
            // The tick column goes on a copy so the caller's table is left as it was.
            // GetSelectedRecords matches rows by index, so both tables must keep the same row
            // order.
            this.shown = records.Copy();
            // Adding the column with DefaultValue true fills the rows already copied, so every row
            // starts ticked.
            this.shown.Columns.Add(new DataColumn(SelectColumn, typeof(bool)) { DefaultValue = true });
            this.shown.Columns[SelectColumn].SetOrdinal(0);

            this.InitializeComponent();
            // With no data dictionary, the texts stay the keys set in InitializeComponent.
            ApplicationObjects.DataDictionary?.InitAllFields(this, false, false);
            this.Text = ApplicationObjects.DataDictionary?.GetText("*.L.SELECTRECORDSBUTTON") ?? this.Text;

            // The tick column is the only one not made read-only below, and it stays in view while
            // scrolling.
            this.grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = SelectColumn, DataPropertyName = SelectColumn, HeaderText = string.Empty, Width = 30, Frozen = true });
            foreach (DataColumn column in records.Columns)
            {
                DataGridViewColumn gridcolumn = column.DataType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                gridcolumn.Name = column.ColumnName;
                gridcolumn.DataPropertyName = column.ColumnName;
                gridcolumn.HeaderText = column.Caption;
                gridcolumn.ReadOnly = true;
                gridcolumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                this.grid.Columns.Add(gridcolumn);
            }

            // AutoGenerateColumns is off, so only the columns added above are shown, bound through
            // DataPropertyName.
            this.grid.DataSource = this.shown;
        }

        /// <summary>
        /// Hides columns of the rows by their position in the table.
        /// </summary>
        /// <param name="start">Position of the first column hidden</param>
        /// <param name="end">Position of the last column hidden; -1 hides through the last column</param>
        public void HideColumn(int start, int end = -1)
        {
            // Positions count only the given table's columns, not the tick column. With 5 columns,
            // HideColumn(2) hides 2 to 4, and HideColumn(2, 10) is held to 4 as well.
            int last = end < 0 ? this.records.Columns.Count - 1 : Math.Min(end, this.records.Columns.Count - 1);
            for (int i = Math.Max(start, 0); i <= last; i++)
            {
                this.grid.Columns[this.records.Columns[i].ColumnName].Visible = false;
            }
        }

        /// <summary>
        /// Shows the column of a field.
        /// </summary>
        /// <param name="fieldName">The column name in the table</param>
        public void ShowColumn(string fieldName)
        {
            // Names not in the table are ignored.
            if (this.records.Columns.Contains(fieldName))
            {
                this.grid.Columns[this.records.Columns[fieldName].ColumnName].Visible = true;
            }
        }

        /// <summary>
        /// Gets the ticked rows.
        /// </summary>
        /// <returns>A table like the one given holding the ticked rows, or null if none is ticked</returns>
        public DataTable GetSelectedRecords()
        {
            // Commits the edit still open in the grid, so the last tick clicked is counted.
            this.grid.EndEdit();
            this.BindingContext[this.shown].EndCurrentEdit();

            DataTable selected = this.records.Clone();
            for (int i = 0; i < this.shown.Rows.Count; i++)
            {
                // Any value but true, such as DBNull, counts as not ticked.
                if (true.Equals(this.shown.Rows[i][SelectColumn]))
                {
                    // Rows come from the original table, so the result has no tick column.
                    selected.ImportRow(this.records.Rows[i]);
                }
            }

            return selected.Rows.Count == 0 ? null : selected;
        }

        private void InitializeComponent()
        {
            this.grid = new DataGridView();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)this.grid).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AutoGenerateColumns = false;
            this.grid.Dock = DockStyle.Fill;
            this.grid.EditMode = DataGridViewEditMode.EditOnEnter;
            this.grid.Name = "grid";
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { this.buttonCancel, this.buttonOK });
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.MinimumSize = new Size(100, 28);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Text = "*.L.OKBUTTON";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.MinimumSize = new Size(100, 28);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "*.L.CANCELBUTTON";
            // 
            // FrmSelectRecords
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(560, 400);
            this.Controls.Add(this.grid);
            this.Controls.Add(buttons);
            this.MinimizeBox = false;
            this.Name = "FrmSelectRecords";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "*.L.SELECTRECORDSBUTTON";
            ((System.ComponentModel.ISupportInitialize)this.grid).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
