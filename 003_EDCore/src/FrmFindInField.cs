/*
 * Implements a find dialog tied to one column of a GDBGrid, looking that column up again by its
 * header text on each action. FindFirst turns the typed text and the match mode picked in
 * gComboBox1 into a DataTable.Select filter, stores the matching rows in collection and selects
 * the first one in the grid. FindNext then steps through collection up or down from
 * collectionIndex, and calls FindFirst itself when no search has been made. Filter swaps the
 * grid's DataSource for a copied table holding only the matching rows of dt, and AllRecords puts
 * back a full copy of dt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    public partial class FrmFindInField : Form
    {
        /// <summary>
        /// Grid being searched; its DataSource is read on every search and replaced by Filter and
        /// AllRecords.
        /// </summary>
        private GDBGrid grid;
        /// <summary>
        /// Unfiltered source table that Filter and AllRecords rebuild the grid's contents from.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Rows matched by the last FindFirst; null until the first search runs.
        /// </summary>
        private DataRow[] collection;
        /// <summary>
        /// Position in collection of the row currently selected by FindNext.
        /// </summary>
        private int collectionIndex;
        /// <summary>
        /// Header text of the searched column, used to find that column again on each action.
        /// </summary>
        private string header;
        /// <summary>
        /// Set by FindFirst; lets an empty collection make one FindNext press a no-op before
        /// FindFirst is tried again.
        /// </summary>
        private bool searching;

        /// <summary>
        /// Not-found text, fetched once when the dialog is created.
        /// </summary>
        private string errorMessage = ApplicationObjects.DataDictionary.GetText("*.M.RECORD_NOT_FOUND");

        /// <summary>
        /// columnIndex is used only here, to read the header; after that the column is found
        /// through header.
        /// </summary>
        public FrmFindInField(GDBGrid grid, DataTable dt, int columnIndex)
        {
            InitializeComponent();
            this.grid = grid;
            this.dt = dt;
            header = this.grid.Columns[columnIndex].HeaderText;
            Text = string.Format("{0} {1}", ApplicationObjects.DataDictionary.GetText(Text), header);

            // Walks the control tree breadth-first from tableLayoutPanel1, so controls inside
            // groupBox1 are passed to InitField too.
            Queue<Control> queueOfControlsToInit = new Queue<Control>();
            queueOfControlsToInit.Enqueue(tableLayoutPanel1);
            while (queueOfControlsToInit.Count > 0)
            {
                foreach (Control c in queueOfControlsToInit.Dequeue().Controls)
                {
                    ApplicationObjects.DataDictionary.InitField(c, false, false);
                    if (c.Controls.Count > 0)
                        queueOfControlsToInit.Enqueue(c);
                }
            }

            // Presets the match mode to the second entry of the list.
            if (gComboBox1.Items.Count > 0)
                gComboBox1.SelectedIndex = 1;

            radioButtonDown.Checked = true;
        }

        /// <summary>
        /// Searches the table behind the grid and selects the first match in the searched column;
        /// resets collectionIndex to 0 whether or not anything was found.
        /// </summary>
        private void ButtonFindFirst_Click(object sender, EventArgs e)
        {
            if (grid.DataSource != null)
            {
                int newTableIndex = -1;
                DataGridViewColumn col = grid.Columns.Cast<DataGridViewColumn>().Where(a => a.HeaderText.Equals(header)).FirstOrDefault();
                string columnName = string.Format("[{0}]", col.DataPropertyName);
                string filterString = columnName;
                string searchTerm = "'";
                // Doubles single quotes so the text stays inside the quoted filter literal, e.g.
                // O'Brien becomes O''Brien.
                string findWhat = textBoxFindWhat.Text.Replace("'", "''");

                DataView dataView = new DataView(dt);
                dataView.RowFilter = string.Empty;
                dataView.Sort = columnName;

                if (dt.Columns[col.DataPropertyName].GetType() != typeof(string))
                {
                    filterString = "Convert(" + columnName + ", 'System.String')";
                }
                // Builds the comparison; e.g. Start of Field with column City and text San gives
                // "[City] like 'San%'" (or the Convert form), and Any Part of Field gives like
                // '%San%'. Any other value leaves no comparison in the filter.
                if (gComboBox1.SelectedValue.ToString() == "Match Whole Field")
                {
                    filterString = filterString + " = " + searchTerm + findWhat + searchTerm;
                }
                else if (gComboBox1.SelectedValue.ToString() == "Any Part of Field")
                {
                    filterString = filterString + " like " + searchTerm + "%" + findWhat + "%" + searchTerm;
                }
                else if (gComboBox1.SelectedValue.ToString() == "Start of Field")
                {
                    filterString = filterString + " like " + searchTerm + findWhat + "%" + searchTerm;
                }

                // Searches the table the grid is bound to, so the DataRows returned are the grid's
                // own rows; after Filter that table is a copy, not dt.
                DataTable searchTable = dt;
                if (grid.DataSource.GetType() == typeof(DataTable))
                {
                    searchTable = grid.DataSource as DataTable;
                }
                else if (grid.DataSource.GetType() == typeof(DataView))
                {
                    searchTable = (grid.DataSource as DataView).Table;
                }
                else
                {
                    searchTable = dt;
                }
                // Select returns the matching DataRow objects themselves, so they can be matched
                // to grid rows by reference below.
                collection = searchTable.Select(filterString);

                if (collection.Length != 0 && newTableIndex < grid.Rows.Count)
                {
                    grid.ClearSelection();
                    //get the preselected row from the gird.
                    foreach (DataGridViewRow r in grid.Rows)
                    {
                        // DataRow does not override Equals, so this matches the very row object
                        // bound to the grid row.
                        if ((r.DataBoundItem as DataRowView).Row.Equals(collection[0]))
                        {
                            grid.CurrentCell = grid[col.Index, r.Index];
                            grid[col.Index, r.Index].Selected = true;
                            break;
                        }
                    }
                    collectionIndex = 0;
                    searching = true;
                }
                else
                {
                    // On no match the current cell goes back to the top-left visible cell before
                    // the message is shown.
                    grid.ClearSelection();
                    grid.CurrentCell = grid[grid.FirstVisibleColumn, 0];
                    MessageBox.Show(errorMessage);
                    collectionIndex = 0;
                    searching = true;
                }
            }
        }

        /// <summary>
        /// Moves to the next or previous match in collection according to the direction buttons.
        /// </summary>
        private void ButtonFindNext_Click(object sender, EventArgs e)
        {
            // With no matches, the first press after a failed FindFirst only clears searching; the
            // press after that runs FindFirst again.
            if (collection == null || collection.Length == 0)
            {
                if (searching)
                {
                    searching = false;
                    return;
                }
                ButtonFindFirst_Click(null, null);
                return;
            }

            if (collection.Length != 0)
            {
                int newTableIndex = -1;

                DataTable searchTable = dt;
                if (grid.DataSource.GetType() == typeof(DataTable))
                {
                    searchTable = grid.DataSource as DataTable;
                }
                else if (grid.DataSource.GetType() == typeof(DataView))
                {
                    searchTable = (grid.DataSource as DataView).Table;
                }
                else
                {
                    searchTable = dt;
                }
                // Example with 3 matches: at index 2 going down, the index stays 2, newTableIndex
                // stays -1 and the not-found message is shown; going up from 2 moves to index 1.
                if (radioButtonDown.Checked)
                {
                    if (collectionIndex < collection.Length - 1)
                    {
                        newTableIndex = searchTable.Rows.IndexOf(collection[++collectionIndex]);
                    }
                    else
                    {
                        collectionIndex = collection.Length - 1;
                    }
                }
                else
                {
                    if (collectionIndex > 0)
                    {
                        newTableIndex = searchTable.Rows.IndexOf(collection[--collectionIndex]);
                    }
                    else
                    {
                        collectionIndex = 0;
                    }
                }

                // newTableIndex is only a bounds check here; the grid row is found by matching the
                // DataRow itself.
                if (newTableIndex != -1 && newTableIndex < grid.Rows.Count)
                {
                    DataGridViewColumn col = grid.Columns.Cast<DataGridViewColumn>().Where(a => a.HeaderText.Equals(header)).FirstOrDefault();
                    grid.ClearSelection();
                    //get the preselected row from the gird.
                    foreach (DataGridViewRow r in grid.Rows)
                    {
                        if ((r.DataBoundItem as DataRowView).Row.Equals(collection[collectionIndex]))
                        {
                            grid.CurrentCell = grid[col.Index, r.Index];
                            grid[col.Index, r.Index].Selected = true;
                            return;
                        }
                    }
                }
                else
                {
                    // Reached at either end of collection, so running past the last or first match
                    // reports not found.
                    grid.ClearSelection();
                    grid.CurrentCell = grid[grid.FirstVisibleColumn, 0];
                    MessageBox.Show(errorMessage);
                }

            }
            else
            {
                MessageBox.Show(errorMessage);
                searching = false;
            }
        }

        /// <summary>
        /// Shows only matching rows by binding the grid to a filtered copy of dt; needs non-empty
        /// search text.
        /// </summary>
        private void ButtonFilter_Click(object sender, EventArgs e)
        {
            if (textBoxFindWhat.Text == string.Empty)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                textBoxFindWhat.Focus();
                return;
            }

            if (grid.DataSource != null)
            {
                DataGridViewColumn col = grid.Columns.Cast<DataGridViewColumn>().Where(a => a.HeaderText.Equals(header)).FirstOrDefault();
                string columnName = string.Format("[{0}]", col.DataPropertyName);
                string filterString = columnName;
                string searchTerm = "'";
                string findWhat = textBoxFindWhat.Text.Replace("'", "''");

                // The view is built over dt, so each filter starts from all rows, not from an
                // earlier filtered result.
                DataView dataView = new DataView(dt);
                dataView.Sort = columnName;

                if (dt.Columns[col.DataPropertyName].GetType() != typeof(string))
                {
                    filterString = "Convert(" + columnName + ", 'System.String')";
                }
                if (gComboBox1.SelectedValue.ToString() == "Match Whole Field")
                {
                    filterString = filterString + " = " + searchTerm + findWhat + searchTerm;
                }
                else if (gComboBox1.SelectedValue.ToString() == "Any Part of Field")
                {
                    filterString = filterString + " like " + searchTerm + "%" + findWhat + "%" + searchTerm;
                }
                else if (gComboBox1.SelectedValue.ToString() == "Start of Field")
                {
                    filterString = filterString + " like " + searchTerm + findWhat + "%" + searchTerm;
                }

                dataView.RowFilter = filterString;
                // ToTable copies the matching rows into a new table, so later searches find rows
                // of that copy and dt stays unchanged.
                grid.DataSource = dataView.ToTable();
            }
        }

        /// <summary>
        /// Rebinds the grid to an unfiltered copy of dt, undoing Filter.
        /// </summary>
        private void ButtonAllRecords_Click(object sender, EventArgs e)
        {
            if (grid.DataSource != null)
            {
                DataView dataView = new DataView(dt);
                dataView.RowFilter = string.Empty;
                grid.DataSource = dataView.ToTable();
            }
        }

        /// <summary>
        /// F1 and the Help button open the same help topic.
        /// </summary>
        private void FrmFindInField_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Genlib.ShowHelp(this, "*", 21003);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            Genlib.ShowHelp(this, "*", 21003);
        }
    }
}
