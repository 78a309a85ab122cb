namespace DradaVia.ED.Gov
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A check box that edits a yes/no value of a grid cell.
    /// </summary>
    public class DataGridViewCheckBoxEditingControl : CheckBox, IDataGridViewEditingControl
    {
        /// <inheritdoc/>
        public DataGridView EditingControlDataGridView { get; set; }

        /// <summary>
        /// Gets or sets the checked state as the text True or False.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get { return this.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            set { this.Checked = value is bool state ? state : string.Equals(Convert.ToString(value), bool.TrueString, StringComparison.OrdinalIgnoreCase); }
        }

        /// <inheritdoc/>
        public int EditingControlRowIndex { get; set; }

        /// <inheritdoc/>
        public bool EditingControlValueChanged { get; set; }

        /// <inheritdoc/>
        public Cursor EditingPanelCursor => Cursors.Default;

        /// <inheritdoc/>
        public bool RepositionEditingControlOnValueChange => false;

        /// <inheritdoc/>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.BackColor = dataGridViewCellStyle.BackColor.A < 255 ? Color.FromArgb(255, dataGridViewCellStyle.BackColor) : dataGridViewCellStyle.BackColor;
            this.CheckAlign = ContentAlignment.MiddleCenter;
        }

        /// <inheritdoc/>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            return (keyData & Keys.KeyCode) == Keys.Space || !dataGridViewWantsInputKey;
        }

        /// <inheritdoc/>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.Checked ? bool.TrueString : bool.FalseString;
        }

        /// <inheritdoc/>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            this.EditingControlValueChanged = false;
        }

        /// <summary>
        /// Tells the grid that the cell value changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);

            if (this.EditingControlDataGridView != null && this.Focused)
            {
                this.EditingControlValueChanged = true;
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }
    }
}
