namespace DradaVia.ED.Gov
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Display settings kept on the columns of a table and applied by the grids that show it (<see cref="GDBGrid"/>).
    /// </summary>
    public static class DataColumnDisplayExtensions
    {
        /// <summary>
        /// Sets how the grid column showing this column sizes itself.
        /// </summary>
        /// <param name="column">The table column.</param>
        /// <param name="mode">The size mode of the grid column.</param>
        public static void AutoSizeMode(this DataColumn column, DataGridViewAutoSizeColumnMode mode)
        {
            column.ExtendedProperties["AutoSizeMode"] = mode;
        }

        /// <summary>
        /// Sets the data dictionary item, caption, grid column type and display format of a column.
        /// </summary>
        /// <param name="column">The table column.</param>
        /// <param name="dictionaryItem">The data dictionary item of the field.</param>
        /// <param name="caption">The caption of the column.</param>
        /// <param name="gridColumnType">The type of grid column showing the column.</param>
        /// <param name="format">The display format.</param>
        public static void DisplayOptions(this DataColumn column, string dictionaryItem, string caption, Type gridColumnType, GridEnum.StandardFormat format)
        {
            column.ExtendedProperties["DictionaryItem"] = dictionaryItem;
            column.Caption = caption;

            if (gridColumnType != null)
            {
                column.ExtendedProperties["DictionaryControlType"] = gridColumnType;
            }

            column.ExtendedProperties["StandardFormatType"] = format;
        }
    }
}
