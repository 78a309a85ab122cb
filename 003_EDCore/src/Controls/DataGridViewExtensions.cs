namespace DradaVia.ED.Gov
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// Keyboard and display helpers for data grids.
    /// </summary>
    public static class DataGridViewExtensions
    {
        private const int ResizeStep = 10;

        /// <summary>
        /// Turns on or off resizing from the keyboard: Ctrl+Shift+Right/Left widens or narrows the current column,
        /// Ctrl+Shift+Down/Up heightens or lowers the current row.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="enable">True to turn the keys on.</param>
        public static void EnableResizeHotKeys(this DataGridView grid, bool enable)
        {
            grid.KeyDown -= ResizeHotKeys_KeyDown;

            if (enable)
            {
                grid.KeyDown += ResizeHotKeys_KeyDown;
            }
        }

        /// <summary>
        /// Turns on or off the numbering of the rows in the row headers.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="display">True to show the row numbers.</param>
        public static void DisplayRowNumbers(this DataGridView grid, bool display)
        {
            grid.RowPostPaint -= RowNumbers_RowPostPaint;

            if (display)
            {
                grid.RowPostPaint += RowNumbers_RowPostPaint;
            }

            grid.Invalidate();
        }

        private static void ResizeHotKeys_KeyDown(object sender, KeyEventArgs e)
        {
            var grid = (DataGridView)sender;

            if (!e.Control || !e.Shift || grid.CurrentCell == null)
            {
                return;
            }

            DataGridViewColumn column = grid.CurrentCell.OwningColumn;
            DataGridViewRow row = grid.CurrentCell.OwningRow;

            switch (e.KeyCode)
            {
                case Keys.Right:
                    column.Width += ResizeStep;
                    break;
                case Keys.Left:
                    column.Width = Math.Max(column.MinimumWidth, column.Width - ResizeStep);
                    break;
                case Keys.Down:
                    row.Height += ResizeStep;
                    break;
                case Keys.Up:
                    row.Height = Math.Max(row.MinimumHeight, row.Height - ResizeStep);
                    break;
                default:
                    return;
            }

            e.Handled = true;
        }

        private static void RowNumbers_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            var grid = (DataGridView)sender;

            if (!grid.RowHeadersVisible)
            {
                return;
            }

            var bounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height);
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(CultureInfo.CurrentCulture), grid.RowHeadersDefaultCellStyle.Font ?? grid.Font, bounds, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
