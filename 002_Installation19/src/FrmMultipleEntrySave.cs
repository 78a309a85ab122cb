/*
 * Shows a multiple entry's students in a grid. The first five columns (the pick checkbox, the
 * three name parts and the SSN) are fixed and frozen, and the caller adds the field columns
 * through GetDataGridView. Save commits any open cell edit, raises SaveChanges with all rows, and
 * sets DialogResult OK unless a handler cancelled, in which case the window stays open. Select All
 * and Deselect All write the pick cell of every row. After each data binding, a field column's Tag
 * is copied to those of its cells that have no Tag of their own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Window listing the students of a multiple entry with their new values: the user picks the students to
    /// change and saves; the multiple entry saves the rows through <see cref="SaveChanges"/>.
    /// The first five columns are the pick, the last, first and middle name and the SSN; the multiple entry adds a
    /// column per field changed.
    /// </summary>
    public class FrmMultipleEntrySave : Form
    {
        /// <summary>
        /// The Help button; the multiple entry shows its help.
        /// </summary>
        public Button buttonHelp;

        private DataGridView dataGridView1;
        /// <summary>
        /// Added first, so it is column 0, which SetSelected writes by index.
        /// </summary>
        private DataGridViewCheckBoxColumn columnSelected;
        private DataGridViewTextBoxColumn columnNameL;
        private DataGridViewTextBoxColumn columnNameF;
        private DataGridViewTextBoxColumn columnNameM;
        private DataGridViewTextBoxColumn columnSSN;
        private Button buttonSelectAll;
        private Button buttonDeselectAll;
        private Button buttonSave;
        private Button buttonCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmMultipleEntrySave"/> class.
        /// </summary>
        /// <param name="title">The caption of the window.</param>
        public FrmMultipleEntrySave(string title)
        {
            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
            this.Text = title;
        }

        /// <summary>
        /// Raised with the rows of the grid when the user saves; cancel it to keep the window open.
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<DataGridViewRowCollection>> SaveChanges;

        /// <summary>
        /// Gets the grid of the students.
        /// </summary>
        /// <returns>The grid.</returns>
        public DataGridView GetDataGridView()
        {
            // Returns the grid itself, so the caller can add field columns and set its data
            // source.
            return this.dataGridView1;
        }

        /// <summary>
        /// Saves the rows: raises <see cref="SaveChanges"/> and closes the window unless the save is cancelled.
        /// </summary>
        /// <returns>True if the rows were saved.</returns>
        public bool Save()
        {
            // With EditOnEnter a checkbox may still be in edit; committing it here makes sure
            // handlers see the last click.
            this.dataGridView1.EndEdit();

            // All rows are passed, including unpicked ones, so handlers must check the Selected
            // cell themselves.
            SingleTypeCancelEventArgs<DataGridViewRowCollection> args = new SingleTypeCancelEventArgs<DataGridViewRowCollection> { Data = this.dataGridView1.Rows };
            this.SaveChanges?.Invoke(this, args);

            if (!args.Cancel)
            {
                // Setting DialogResult closes the window when it is shown modally.
                this.DialogResult = DialogResult.OK;
            }

            return !args.Cancel;
        }

        /// <summary>
        /// Gives the cells of each field column the column's table.field (its Tag), which the save reads from the cells.
        /// </summary>
        private void DataGridView1_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // Only cells without their own Tag get the column's Tag; columns without a
                    // Tag, such as the five fixed ones, are left alone.
                    if (cell.OwningColumn.Tag != null && cell.Tag == null)
                    {
                        cell.Tag = cell.OwningColumn.Tag;
                    }
                }
            }
        }

        private void SetSelected(bool selected)
        {
            // Ends any open edit first, so that an editing checkbox does not keep its old value
            // over the new one.
            this.dataGridView1.EndEdit();
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                row.Cells[0].Value = selected;
            }
        }

        /// <summary>
        /// AutoGenerateColumns is off, so only the declared columns and those the caller adds
        /// appear; the Help button gets no handler here and is public for the caller to wire.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridView();
            this.columnSelected = new DataGridViewCheckBoxColumn();
            this.columnNameL = new DataGridViewTextBoxColumn();
            this.columnNameF = new DataGridViewTextBoxColumn();
            this.columnNameM = new DataGridViewTextBoxColumn();
            this.columnSSN = new DataGridViewTextBoxColumn();
            this.buttonSelectAll = new Button();
            this.buttonDeselectAll = new Button();
            this.buttonSave = new Button();
            this.buttonCancel = new Button();
            this.buttonHelp = new Button();
            var buttons = new FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)this.dataGridView1).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.columnSelected, this.columnNameL, this.columnNameF, this.columnNameM, this.columnSSN });
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.DataGridView1_DataBindingComplete);
            // 
            // columnSelected
            // 
            this.columnSelected.DataPropertyName = "Selected";
            this.columnSelected.Frozen = true;
            this.columnSelected.HeaderText = "*.L.SELECTBUTTON";
            this.columnSelected.Name = "Selected";
            this.columnSelected.Width = 60;
            // 
            // columnNameL
            // 
            this.columnNameL.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.columnNameL.DataPropertyName = "NAMEL";
            this.columnNameL.Frozen = true;
            this.columnNameL.HeaderText = "B.F.NAMEL";
            this.columnNameL.Name = "NAMEL";
            this.columnNameL.ReadOnly = true;
            // 
            // columnNameF
            // 
            this.columnNameF.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.columnNameF.DataPropertyName = "NAMEF";
            this.columnNameF.Frozen = true;
            this.columnNameF.HeaderText = "B.F.NAMEF";
            this.columnNameF.Name = "NAMEF";
            this.columnNameF.ReadOnly = true;
            // 
            // columnNameM
            // 
            this.columnNameM.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.columnNameM.DataPropertyName = "NAMEM";
            this.columnNameM.Frozen = true;
            this.columnNameM.HeaderText = "B.F.NAMEM";
            this.columnNameM.Name = "NAMEM";
            this.columnNameM.ReadOnly = true;
            // 
            // columnSSN
            // 
            this.columnSSN.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.columnSSN.DataPropertyName = "SSNORIG";
            this.columnSSN.Frozen = true;
            this.columnSSN.HeaderText = "B.F.SSNORIG";
            this.columnSSN.Name = "SSNORIG";
            this.columnSSN.ReadOnly = true;
            // 
            // buttons
            // 
            buttons.AutoSize = true;
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { this.buttonHelp, this.buttonCancel, this.buttonSave, this.buttonDeselectAll, this.buttonSelectAll });
            this.buttonSelectAll.AutoSize = true;
            this.buttonSelectAll.MinimumSize = new Size(100, 28);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Text = "*.L.SELECTALLBUTTON";
            this.buttonSelectAll.Click += (s, e) => this.SetSelected(true);
            this.buttonDeselectAll.AutoSize = true;
            this.buttonDeselectAll.MinimumSize = new Size(100, 28);
            this.buttonDeselectAll.Name = "buttonDeselectAll";
            this.buttonDeselectAll.Text = "*.L.DESELECTALLBUTTON";
            this.buttonDeselectAll.Click += (s, e) => this.SetSelected(false);
            this.buttonSave.AutoSize = true;
            this.buttonSave.MinimumSize = new Size(100, 28);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Text = "*.L.SAVEBUTTON";
            this.buttonSave.Click += (s, e) => this.Save();
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.MinimumSize = new Size(100, 28);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "*.L.CANCELBUTTON";
            this.buttonHelp.AutoSize = true;
            this.buttonHelp.MinimumSize = new Size(100, 28);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Text = "*.L.HELPBUTTON";
            // 
            // FrmMultipleEntrySave
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(900, 560);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(buttons);
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)this.dataGridView1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
