namespace DradaVia.ED.Gov
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A text box cell edited by the control its EditType names. Mono's DataGridViewTextBoxCell replaces
    /// (and disposes) whatever editing control the grid created with its own text box, so there the text box
    /// set-up is left out and the grid's control is kept.
    /// </summary>
    public class DataGridViewControlTextBoxCell : DataGridViewTextBoxCell
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Prepares the editing control the grid created for this cell.
        /// </summary>
        /// <param name="rowIndex">The row of the cell.</param>
        /// <param name="initialFormattedValue">The formatted value to edit.</param>
        /// <param name="dataGridViewCellStyle">The style of the cell.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            if (!IsMono || this.DataGridView?.EditingControl is DataGridViewTextBoxEditingControl)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            }
        }
    }
}
