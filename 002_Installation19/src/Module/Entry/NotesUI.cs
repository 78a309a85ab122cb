/*
 * Shows one student's notes in a grid bound to a DataTable read from TBL_A_NOTEPAD, and writes the
 * edits back. Rows loaded from the database keep IDs of 0 or more, while rows made here get
 * negative IDs from the table's auto-increment; that difference is how TakeNewRows tells an
 * offered empty note from a stored one. Loading appends an empty note in place of the grid's own
 * new row. Saving ends open edits, turns typed empty notes into added rows and deletes blank
 * notes. It then pushes the table through a data adapter, copies each new identity into its row,
 * updates the student's HAS_NOTE flag and reloads.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Entry
{
    public partial class NotesUI : UserControl
    {
        /// <summary>
        /// allowedit sets whether the grid takes input. AllowUserToAddRows is turned off again by
        /// OfferNewRow at each load.
        /// </summary>
        public NotesUI(bool allowedit)
        {
            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this);
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.AllowUserToAddRows = allowedit;
            this.dataGridView1.AllowUserToDeleteRows = allowedit;
            this.dataGridView1.ReadOnly = !allowedit;
            this.dataGridView1.CellBeginEdit += this.DataGridView_CellBeginEdit;
        }

        /// <summary>
        /// Returns true when the caller should stay: the user cancels, or answers Yes and the save
        /// fails. An answer of No, or having no changes at all, returns false, and any edits stay
        /// unsaved in the table.
        /// </summary>
        public bool CheckForChanges()
        {
            bool canclose = false;

            // Open cell edits are pushed into the row first so that HasChanges sees them.
            if (dataGridView1.IsCurrentCellInEditMode || dataGridView1.IsCurrentRowDirty)
            {
                Validate();
                dataGridView1.EndEdit();
            }

            var data = dataGridView1.DataSource as DataTable;
            EndRowEdits(data);
            if (data?.HasChanges() == true)
            {
                switch (ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        canclose = !Save();
                        break;

                    case DialogResult.No:
                        break;

                    case DialogResult.Cancel:
                        canclose = true;
                        break;
                }
            }

            return canclose;
        }

        /// <summary>
        /// Counts the table's current rows, the offered empty note included; returns 0 when nothing
        /// is bound.
        /// </summary>
        public int GetNumNotes()
        {
            int numrows = 0;
            var data = dataGridView1.DataSource as DataTable;

            if (data != null)
            {
                numrows = data.DefaultView.Count;
            }

            return numrows;
        }

        public bool DeleteAll()
        {
            bool success = true;
            var data = dataGridView1.DataSource as DataTable;

            if (data != null)
            {
                // Unsaved edits are discarded first, so every row, the offered empty note too, is
                // deleted from its loaded state. Save then detaches the deleted new rows and
                // removes the stored ones.
                data.RejectChanges();
                foreach (DataRow row in data.Rows)
                {
                    row.Delete();
                }

                success = Save();
                if (success)
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_DELETED");
                }
            }
            return success;
        }

        public bool Save()
        {
            if (dataGridView1.IsCurrentCellInEditMode || dataGridView1.IsCurrentRowDirty)
            {
                Validate();
                dataGridView1.EndEdit();
            }
            var data = dataGridView1.DataSource as DataTable;
            // TakeNewRows must run first. An untouched offered note left in the table is blank, so
            // ValidateData would mark it Deleted, and the adapter would then see a deleted row for
            // a note that was never stored.
            this.TakeNewRows(data);
            if (data != null && ValidateData(data))
            {
                try
                {
                    using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        // Worked case for the HAS_NOTE update below. No stored notes and 2 typed
                        // ones give olddatarows 0 and originalrows 2, so the flag is written true.
                        // Three stored notes, all deleted, give 3 and 0, so the flag is written
                        // false. Any other mix leaves the flag alone.
                        var originalrows = data.DefaultView.Count;
                        // OriginalRows counts the rows that existed at load (unchanged, modified
                        // or deleted), not added ones. The filter goes back to CurrentRows because
                        // the bound grid and the later counts read this view.
                        data.DefaultView.RowStateFilter = DataViewRowState.OriginalRows;
                        int olddatarows = data.DefaultView.Count;
                        data.DefaultView.RowStateFilter = DataViewRowState.CurrentRows;

                        var notepaddataAdapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                        data.Columns["SSNORIG"].SetInsertUpdateValue(false, true);

                        data.Columns["ID"].SetInsertUpdateValue(true, true);
                        data.InitializeDataAdapter(conn, notepaddataAdapter);
                        // The handler is attached only for this update, so that NotesUI_RowUpdated
                        // writes database IDs into the inserted rows.
                        ApplicationObjects.SchoolDatabase.RowUpdated += NotesUI_RowUpdated;
                        try
                        {
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(notepaddataAdapter, data, false);
                        }
                        finally
                        {
                            // the database raises RowUpdated for every table saved: the notes' handler is only for their save
                            ApplicationObjects.SchoolDatabase.RowUpdated -= NotesUI_RowUpdated;
                        }
                        GlobalModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
                        if ((olddatarows == 0 && originalrows > 0) || (olddatarows > 0 && originalrows == 0))
                        {
                            using (IDbCommand uptcmd = conn.CreateCommand())
                            {
                                uptcmd.CommandText = "UPDATE Tbl_A_Demographic Set HAS_NOTE = ? where SSNORIG = ?";
                                // The flag comes from the row count after the update, and the
                                // student key from the SSNORIG default set at load.
                                uptcmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", (data.DefaultView.Count > 0), DbType.Boolean));
                                uptcmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", data.Columns["SSNORIG"].DefaultValue, DbType.String));
                                uptcmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed save is logged without a message. If the table still holds changes,
                    // ShowSaved leaves the grid as it is and Save returns false.
                    ApplicationObjects.Logger.LogException(e, true, ExceptionLoggingEnum.ExceptionType.Silent, ExceptionLoggingEnum.LoggingVerbosity.Basic);
                }
            }

            this.ShowSaved(data);
            return data == null || !data.HasChanges();
        }

        public int LoadStudent(IStudent student)
        {
            return this.LoadStudent(student.OriginalSSN);
        }

        //private methods
        private int LoadStudent(string ssn)
        {
            // Returns the number of stored notes, counted before the empty note is offered. On any
            // failure the grid is unbound and 0 is returned.
            int numrows = 0;
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        //the notes come in date order: Mono's grid loops when a row joins a sorted view while it edits its new row
                        cmd.CommandText = "SELECT UPDID, UPDDATETIME, USERTEXT, ID, SSNORIG from TBL_A_NOTEPAD WHERE SSNORIG = ? ORDER BY UPDDATETIME";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                        DataTable data = new DataTable("TBL_A_NOTEPAD");
                        data.Load(cmd.ExecuteReader());
                        // IDs read from the database stay as they are, while rows made here get
                        // -1, -2 and so on, so a negative ID marks a note not yet stored.
                        data.PrimaryKey = new DataColumn[] { data.Columns["ID"] };
                        data.Columns["ID"].AutoIncrement = true;
                        data.Columns["ID"].AutoIncrementSeed = -1;
                        data.Columns["ID"].AutoIncrementStep = -1;
                        numrows = data.DefaultView.Count;

                        //save the ssn for foreign key use
                        data.Columns["SSNORIG"].DefaultValue = ssn;
                        this.OfferNewRow(data);
                        dataGridView1.DataSource = data;
                    }
                }
            }
            catch (Exception e)
            {
                dataGridView1.DataSource = null;
                ApplicationObjects.Logger.LogException(e, true, ExceptionLoggingEnum.ExceptionType.Silent, ExceptionLoggingEnum.LoggingVerbosity.Basic);
            }

            return numrows;
        }

        /// <summary>
        /// Deletes every note whose text is null or blank. The index moves on only for kept rows,
        /// because a deleted row leaves the current view and the next row takes its place. Always
        /// returns true.
        /// </summary>
        private bool ValidateData(DataTable data)
        {
            bool valid = true;

            for (int rowcnt = 0; rowcnt < data.DefaultView.Count;)
            {
                if (DBNull.Value.Equals(data.DefaultView[rowcnt]["UserText"]) || string.IsNullOrWhiteSpace((string)data.DefaultView[rowcnt]["UserText"]))
                {
                    data.DefaultView[rowcnt].Delete();
                }
                else
                {
                    ++rowcnt;
                }
            }
            return valid;
        }

        /// <summary>
        /// Gives the grid an empty note at its end to type a new note into, in place of the grid's own new row:
        /// Mono's grid loses what is typed into its new row, or loops on it, when it is bound to a table
        /// </summary>
        private void OfferNewRow(DataTable data)
        {
            dataGridView1.AllowUserToAddRows = false;
            if (!dataGridView1.ReadOnly)
            {
                // The row is accepted at once so that an untouched empty note is Unchanged and not
                // a pending change; typing into it makes it Modified.
                DataRow row = data.NewRow();
                data.Rows.Add(row);
                row.AcceptChanges();
            }
        }

        /// <summary>
        /// Makes the notes typed into the empty notes new rows of the table and drops the empty notes left untouched
        /// </summary>
        private void TakeNewRows(DataTable data)
        {
            EndRowEdits(data);
            foreach (DataRow row in data?.Select(string.Empty, string.Empty, DataViewRowState.Unchanged | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted) ?? new DataRow[0])
            {
                // A deleted row has only its original version, so its ID is read from there.
                DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                if (Convert.ToInt32(row["ID", version]) >= 0)
                {
                    continue;
                }

                // A typed note loses its accepted state and becomes Added, so the adapter inserts
                // it. For example, the offered note with ID -1 is Modified once typed into and is
                // turned into an Added row.
                if (row.RowState == DataRowState.Modified)
                {
                    row.AcceptChanges();
                    row.SetAdded();
                }
                else
                {
                    // An untouched note is Unchanged and is removed. A deleted offered note is
                    // detached by AcceptChanges itself, so it is not removed a second time.
                    row.AcceptChanges();
                    if (row.RowState != DataRowState.Detached)
                    {
                        data.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the edit of the note typed in last: Mono's ContainerControl.Validate, which ends it, is not implemented
        /// </summary>
        private static void EndRowEdits(DataTable data)
        {
            // Rows holding a proposed version are in an edit. The list is taken in full before any
            // EndEdit runs.
            foreach (DataRow row in data?.Rows.Cast<DataRow>().Where(r => r.HasVersion(DataRowVersion.Proposed)).ToArray() ?? new DataRow[0])
            {
                row.EndEdit();
            }
        }

        /// <summary>
        /// Reads the notes again once they are saved, with a new empty note
        /// </summary>
        private void ShowSaved(DataTable data)
        {
            // Reloads only after a full save. The SSN comes from the column default set by
            // LoadStudent.
            if (data != null && !data.HasChanges())
            {
                this.LoadStudent((string)data.Columns["SSNORIG"].DefaultValue);

                // no note is current: Mono's grid would begin an edit of it on the release of the S of Ctrl+S
                dataGridView1.CurrentCell = null;
            }
        }

        /// <summary>
        /// Offers the next empty note when the user starts typing into the last one
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Mono's grid begins an edit of its current cell on the key of a shortcut (the S of Ctrl+S) and, when the
            // edit ends, stamps the note as changed: a key stroke with Ctrl (not AltGr, Ctrl+Alt) doesn't edit a note
            if ((Control.ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.Control)
            {
                e.Cancel = true;
                return;
            }

            DataTable data = dataGridView1.DataSource as DataTable;
            // Only the last grid row can be the offered note, since the grid's own new row is
            // turned off. For example, typing into the untouched note with ID -1 adds another
            // empty note, with ID -2, below it.
            DataRowView view = e.RowIndex == dataGridView1.Rows.Count - 1 ? dataGridView1.Rows[e.RowIndex].DataBoundItem as DataRowView : null;
            if (data != null && view != null && view.Row.RowState == DataRowState.Unchanged && Convert.ToInt32(view["ID"]) < 0)
            {
                this.OfferNewRow(data);
            }
        }

        private void NotesUI_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            // After each insert, the new identity is read on the same connection and transaction
            // and replaces the row's negative ID.
            if (e.StatementType == StatementType.Insert)
            {
                using (IDbCommand cmd = e.Command.Connection.CreateCommand())
                {
                    cmd.CommandText = "Select @@IDENTITY";
                    cmd.Transaction = e.Command.Transaction;
                    e.Row["ID"] = (int)cmd.ExecuteScalar();
                }
            }
        }

        private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Removing the handler first keeps a single subscription when the grid hands out the
            // same editing control again.
            e.Control.KeyPress -= new KeyPressEventHandler(Control_KeyPress);
            e.Control.KeyPress += new KeyPressEventHandler(Control_KeyPress);
        }

        private void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            string notepadallow = " ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789`!@#$%^&*()-=+~:;'<>?,./[]{}\"\\";
            // Backspace (8) and the listed letters, digits, space and punctuation pass; every
            // other character is swallowed.
            if (e.KeyChar != 8 && notepadallow.IndexOf(e.KeyChar) == -1)
            {
                e.Handled = true;
            }
        }

        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only edits to the note text stamp the user and the time, with "g" giving short date
            // and short time. The stamps land in columns 1 and 2, which fail this check, so the
            // handler does not trigger itself again.
            if (e.RowIndex > -1 && e.ColumnIndex == 0)
            {
                dataGridView1.Rows[e.RowIndex].Cells[1].Value = ((SecurityAccess)System.Threading.Thread.CurrentPrincipal).UserId;
                dataGridView1.Rows[e.RowIndex].Cells[2].Value = DateTime.Now.ToString("g");
            }
        }

        private void DataGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            // Row headers show 1-based numbers, so row index 0 is drawn as 1, at the top of the
            // header and centred across its width.
            string rowidx = (e.RowIndex + 1).ToString();
            StringFormat centerFormat = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Near
            };
            var headerBounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height);
            e.Graphics.DrawString(rowidx, this.Font, SystemBrushes.ControlText, headerBounds, centerFormat);
        }

        private void NotesUI_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Genlib.ShowHelp(this, "B", 4208);
        }
    }
}
