/*
 * Lets a user choose several fields, give each one a value or mark it to be blanked, and apply
 * them at once to many student records. It then prints a report of what was accepted and what was
 * refused. The constructor builds an 18-row setup grid and loads the user-defined field list and
 * the document codes. Run reads the demographic and document tracking rows, narrowed by the Filter
 * from ShowSelectionCriteria when one is set, and opens a save form; RunSaveForm and SetupSaveGrid
 * turn each checked setup row into a column of that form, prefilled for every record. Save_Changes
 * writes each record's changed columns in its own transaction and collects refusals in Errors,
 * which PrintReport lists with the totals. The data, userDatabase, documentCodes and docTracking
 * tables are shared state: GetData and Run fill them, and the grid handlers and the save read
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Entry
{
    /// <summary>
    /// Other methods address the setup grid rows made in SetupGrid by fixed index: 6 document code,
    /// 7 document status, 8 received date, 9 user field, 10 user value and 17 enrollment status.
    /// Each row's cells are 0 the selected box, 1 the label, 2 the value, 3 the set-to-blank flag
    /// and 4 the 'table.field' name, so reordering rows or cells in SetupGrid breaks the handlers
    /// and the save-grid setup.
    /// </summary>
    public class GlobalMultipleEntry : MultipleEntry
    {
        #region Protected/Private Fields

        /// <summary>
        /// Demographic rows for the current session, rebuilt by every Run call. After Run calls
        /// AcceptChanges, Save_Changes compares edits against the Original version of these rows.
        /// RunSaveForm adds the grid-only columns to this table.
        /// </summary>
        private DataTable data;
        /// <summary>
        /// Query object shared by the selection dialog and by RunQuery, which runs a saved query
        /// given only by title.
        /// </summary>
        private readonly GlobalQuery query = new GlobalQuery();

        /// <summary>
        /// User-defined field definitions (ID, TableFieldName, Caption, Description, PrimitiveType,
        /// restriction type and value), plus the blank USERDATA0 row added by GetData. Run uses the
        /// captions as extra columns to select, and UpdateUserValue uses the same rows to shape the
        /// value editor.
        /// </summary>
        private readonly DataTable userDatabase = new DataTable();
        /// <summary>
        /// Document codes and titles for this module, plus a blank ' ' entry, used as the list of
        /// the document code row.
        /// </summary>
        private readonly DataTable documentCodes = new DataTable();
        /// <summary>
        /// Snapshot of tbl_A_DocTracking taken by Run. It supplies the current status and received
        /// date of a student's document for display and for comparison in Save_Changes, and nothing
        /// in this class reloads it after Save_Changes writes.
        /// </summary>
        private DataTable docTracking = new DataTable();
        #endregion Protected/Private Fields

        #region Public Constructors

        /// <summary>
        /// Builds the setup grid before GetData runs. The document code and user field rows take
        /// the documentCodes and userDatabase instances as their lists, and GetData later loads
        /// rows into those same objects. The three grid handlers are attached last, so nothing
        /// raised while the rows are built reaches them.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still looking how digest this one")]
        public GlobalMultipleEntry()
        {
            Name = ApplicationObjects.DataDictionary.GetText("B.L.GlobalMultipleEntry");
            ApplicationObjects.DataDictionary.InitAllFields(this);
            SetupGrid();
            // Sort choices for Run: the value 'SSN' orders by SSNORIG, and any other value orders
            // by last name.
            SortOptions = ApplicationObjects.DataDictionary.GetEntryList(@"Sort_LastName_SSN", DataDictionaryEnum.DDElementType.Extended, @"*");

            GetData();

            dataGridView1.CellValueChanged +=
                DataGridView1_CellValueChanged;
            dataGridView1.CellMouseUp +=
                DataGridView1_CellMouseUp;
            dataGridView1.CurrentCellDirtyStateChanged +=
                DataGridView1_CurrentCellDirtyStateChanged;

        }

        #endregion Public Constructors

        #region Public Methods

        public override void DisplayHelp()
        {
            // Passes the id 5001 with this module's identity code; the save form's help button,
            // handled by ButtonHelp_Click, passes 5002 instead.
            Genlib.ShowHelp(GetInterface(), GlobalModule.Instance.IdentityCode, 5001);
        }

        /// <summary>
        /// Loads the records and opens the save form. It returns false only when no rows remain
        /// after loading and filtering. Otherwise it returns what RunSaveForm returns, which is
        /// true once that form closes, whatever button closed it.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still looking how to clean all warnings")]
        public override bool Run()
        {
            bool returnValue = false;

            // A new table on each call, so the columns RunSaveForm added during an earlier run do
            // not carry over.
            data = new System.Data.DataTable("tbl_A_Demographic");

            using (IDbConnection dbCon = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                dbCon.Open();
                using (IDbCommand comm = dbCon.CreateCommand())
                {
                    // Only the leading column order depends on the sort: SSN first, or last name
                    // first.
                    if (SortOption == @"SSN")
                    {
                        comm.CommandText = @"SELECT DISTINCT tbl_A_Demographic.SSNORIG, NAMEL, NAMEF, NAMEM, ";
                    }
                    else
                    {
                        comm.CommandText = @"SELECT DISTINCT NAMEL, NAMEF, NAMEM, tbl_A_Demographic.SSNORIG, ";
                    }

                    // Name and SSN come first here, but RunSaveForm later moves them to fixed
                    // ordinals, so the select order does not matter for the save.
                    comm.CommandText += @"PELLSTAT, INTERVIEWDATE, TRANS_PAID_ON, TEACHENTRANCEDATE, TEACHEXITDATE, INSTUSE, COUNSCOMPDATE, ENROLLSTAT, ATBCODE, ATBCOMPLETIONDATE, ATBSTATECODE, ATBTESTADMINISTRATORCODE, ATBTESTCODE, FTRANSNO, tbl_A_Demographic.UPDID, tbl_A_Demographic.UPDDATETIME, tbl_A_Demographic.ADDID, tbl_A_Demographic.ADDDATETIME ";

                    // GetData always appends the blank USERDATA0 row, so once the constructor has
                    // run this count is at least one and the join branch is the one taken.
                    if (userDatabase.Rows.Count > 0)
                    {
                        foreach (DataRow row in userDatabase.Rows)
                        {
                            // Whitespace captions, such as the blank row's ' ', are skipped. Any
                            // other caption is appended as a column of tbl_A_UserDatabase; for
                            // example a caption Extra1 adds ', tbl_A_UserDatabase.Extra1 '. Each
                            // caption therefore has to be a real column name there.
                            if (!string.IsNullOrWhiteSpace(row["CAPTION"].ToString()))
                            {
                                comm.CommandText += string.Format(", tbl_A_UserDatabase.{0} ", row["CAPTION"].ToString());
                            }
                        }
                        // The left outer join keeps students who have no tbl_A_UserDatabase row;
                        // their user columns load as DBNull.
                        comm.CommandText += @"from tbl_A_Demographic LEFT OUTER JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG";
                    }
                    else
                    {
                        comm.CommandText += @"from tbl_A_Demographic";
                    }

                    data.Load(comm.ExecuteReader());

                    _ = ApplicationObjects.DataDictionary.PrepDataTable(data, "B", new string[] { "tbl_A_Demographic" });

                    // Sets only the DefaultView order; the rows of the table keep their load
                    // order.
                    data.DefaultView.Sort = SortOption == @"SSN" ? @"SSNORIG" : @"NAMEL";

                    // SSNORIG must be unique in the result, because DataTable throws when a key is
                    // set on a column that holds duplicate values.
                    data.PrimaryKey = new[] { data.Columns[@"SSNORIG"] };

                    // The same command is reused for the tracking query, which takes no
                    // parameters.
                    comm.Parameters.Clear();
                    comm.CommandText = @"SELECT SSNORIG, DOCCODE, DOCSTATUS, RECDATE, DOCPKGREQ, DOCVERREQ from tbl_A_DocTracking";

                    // An existing table is cleared rather than replaced, so the same object is
                    // kept between calls; the Merge below can still replace it.
                    if (docTracking == null)
                    {
                        docTracking = new DataTable();
                    }
                    else
                    {
                        docTracking.Clear();
                    }

                    // Loads tracking rows for all students, before any Filter is applied.
                    docTracking.Load(comm.ExecuteReader());
                }
            }

            // Filter holds the records picked in ShowSelectionCriteria. Both tables go through
            // GlobalQuery.Merge with it, and the merged tables replace data and docTracking for
            // the rest of the session.
            if (Filter != null)
            {
                GlobalQuery _query = new GlobalQuery();
                _ = _query.VerifyMergeTable(Filter);

                data = _query.Merge(Filter, data);
                docTracking = _query.Merge(Filter, docTracking);
            }

            // Both null and empty are checked. In either case the user is warned and no save form
            // opens, so Run returns false.
            if (data == null || data.Rows.Count == 0)
            {
                _ = ApplicationObjects.DataDictionary.MessageBox(@"*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // This also makes the loaded values the Original row version that Save_Changes
                // compares each edit against.
                data.AcceptChanges(); //Don't want queries to reflect what we have done
                returnValue = RunSaveForm();
            }

            return returnValue;
        }

        /// <summary>
        /// Shows the selection dialog over all record types, and Frm_BrowseData answers its
        /// BrowseData requests. On OK the picked records become Filter. If no records were picked
        /// but a query title was given, that saved query is run to produce Filter. Cancel leaves
        /// Filter as it was.
        /// </summary>
        public override void ShowSelectionCriteria()
        {
            using FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.All, true);

            frm.BrowseData += Frm_BrowseData;
            if (frm.ShowDialog() == DialogResult.OK)
            {
                Filter = frm.SelectedRecords;

                // Falls back to the titled query only when the dialog returned no records.
                if (Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
                {
                    Filter = query.RunQuery(frm.QueryTitle);
                }
            }
        }

        /// <summary>
        /// Locks the three tables under this control's process id. If the form is already locked,
        /// nothing is requested. Otherwise the requests run in order and &amp;&amp; stops at the
        /// first refusal; every record lock is then released and the user is told. Returns the
        /// resulting IsLocked.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still looking for better way for try lock")]
        public override bool Lock()
        {
            Guid processId = ApplicationObjects.RecordLock.ControlToProcessID(this);

            // The grouping is IsLocked || (A && B && C), so an existing lock skips all three
            // requests.
            if (IsLocked || ApplicationObjects.RecordLock.LockTable(processId, @"tbl_A_Demographic", true) && ApplicationObjects.RecordLock.LockTable(processId, @"tbl_A_DocTracking", true) && ApplicationObjects.RecordLock.LockTable(processId, @"tbl_A_UserDatabase", true))
            {
                IsLocked = true;
            }
            else
            {
                // Runs on any refusal, including one on the second or third table after earlier
                // requests succeeded.
                this.ReleaseAllRecordLocks();

                // The current user id is the message argument when the principal is a
                // SecurityAccess; otherwise null is passed.
                _ = ApplicationObjects.DataDictionary.MessageBox(@"*.M.DBTableInUseMultiEntry", new object[] { Thread.CurrentPrincipal is SecurityAccess security ? security.UserId : null }, MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            return IsLocked;
        }

        /// <summary>
        /// Releases the three tables in order; &amp;&amp; stops at the first one that cannot be
        /// unlocked. IsLocked turns false only when all three succeed, and ReleaseAllRecordLocks
        /// runs in both cases. The return value is the remaining IsLocked, so true means the unlock
        /// did not fully succeed.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still looking for better way for try unlock")]
        public override bool Unlock()
        {
            Guid processId = ApplicationObjects.RecordLock.ControlToProcessID(this);

            if (ApplicationObjects.RecordLock.UnlockTable(processId, @"tbl_A_Demographic") && ApplicationObjects.RecordLock.UnlockTable(processId, @"tbl_A_DocTracking") && ApplicationObjects.RecordLock.UnlockTable(processId, @"tbl_A_UserDatabase"))
            {
                IsLocked = false;
            }
            else
            {
                // Arguments for the CANNOT_LOCKUNLOCK_RECORD(1) message: a fixed prefix, then the
                // current user id or null.
                object[] args = new object[] { "the user ", Thread.CurrentPrincipal is SecurityAccess security ? security.UserId : null };
                _ = ApplicationObjects.DataDictionary.MessageBox(@"*.M.CANNOT_LOCKUNLOCK_RECORD(1)", args, MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            this.ReleaseAllRecordLocks();

            return IsLocked;
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Sends the finished report where OutputTo says. Printer prints it; Screen saves a
        /// temporary PDF and shows it in the parent application's preview; File saves it to
        /// ReportFile with ReportPassword. Any other value produces no output.
        /// </summary>
        protected override void OutputReport(IReportEngine engine)
        {
            switch (OutputTo)
            {
                case PrintingEnum.PrinterOutputOptions.Printer:
                    _ = engine.Print();
                    break;
                case PrintingEnum.PrinterOutputOptions.Screen:
                    // A new GUID per call gives each preview its own file in the temp folder, and
                    // the screen copy is saved with an empty password.
                    string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + @".pdf");
                    engine.Save(fileName, string.Empty);

                    GlobalModule.Instance.ParentApplication.PrintPreview(fileName);
                    break;
                case PrintingEnum.PrinterOutputOptions.File:
                    engine.Save(ReportFile, ReportPassword);
                    break;
                default:
                    break;
            }
        }
        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Called once from the constructor. It fills userDatabase and then documentCodes over one
        /// connection and command. Each table gets a primary key and a blank row appended, which
        /// the grid lists use as the 'nothing chosen' entry.
        /// </summary>
        private void GetData()
        {
            using (IDbConnection con = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                con.Open();
                using IDbCommand comm = con.CreateCommand();
                // Only data dictionary entries whose ID starts with USERDATA and that also appear
                // in tbl_A_QueryFields count as user fields.
                comm.CommandText = @"select DataDictionary.ID, TableFieldName, Caption, Description, PrimitiveType, DataRestrictionType, DataRestrictionValue from DataDictionary inner join tbl_A_QueryFields ON DataDictionary.ID = tbl_A_QueryFields.ID where DataDictionary.ID like 'USERDATA%'";

                userDatabase.Load(comm.ExecuteReader());

                _ = ApplicationObjects.DataDictionary.PrepDataTable(userDatabase, "B", new string[] { "tbl_A_Demographic" });

                userDatabase.DefaultView.Sort = @"ID";
                // Keyed on ID. The blank row's ID USERDATA0 must not already be loaded, or
                // Rows.Add throws a ConstraintException.
                userDatabase.PrimaryKey = new[] { userDatabase.Columns[@"ID"] };

                // Caption ' ' is whitespace, so Run skips it when building columns. Its
                // PrimitiveType stays DBNull, so choosing it sends UpdateUserValue to its default
                // case, which leaves the value cell read-only.
                DataRow dataRowNothing = userDatabase.NewRow();
                dataRowNothing["ID"] = @"USERDATA0";
                dataRowNothing["Caption"] = @" ";
                dataRowNothing["Description"] = @"Blank";
                userDatabase.Rows.Add(dataRowNothing);


                // The '?' placeholder is bound by position, so the name given to the Module
                // parameter does not matter to the query.
                comm.CommandText = @"select [Code], [Title] from tbl_A_Document where [Module] = ?";
                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"Module", GlobalModule.Instance.IdentityCode));

                documentCodes.Load(comm.ExecuteReader());

                _ = ApplicationObjects.DataDictionary.PrepDataTable(documentCodes, "B", new string[] { "tbl_A_Document" });

                documentCodes.DefaultView.Sort = "Code";
                // Keyed on Code, so a stored code ' ' would collide with the blank row added next.
                documentCodes.PrimaryKey = new[] { documentCodes.Columns[@"Code"] };

                DataRow dataRowDocumentNothing = documentCodes.NewRow();
                // The handlers of both grids test for this ' ' code to mean that no document was
                // chosen.
                dataRowDocumentNothing["Code"] = @" ";
                dataRowDocumentNothing["Title"] = @"Blank";
                documentCodes.Rows.Add(dataRowDocumentNothing);
            }

        }

        /// <summary>
        /// Adds the 18 fixed rows of the setup grid in the order the change handlers depend on.
        /// Each row is added as: not selected, label, empty value, blank flag false, and the
        /// 'table.field' name from GetTableName. Combo rows get an entry list with value, display
        /// and tooltip members. Date rows get a full-date editor and, when GetDateRange finds one,
        /// an allowed range. Text rows get a mask when the dictionary restriction type is Mask.
        /// </summary>
        private void SetupGrid()
        {
            // The set of rows is fixed, so the user cannot add rows.
            dataGridView1.AllowUserToAddRows = false;

            dataGridView1.Columns[0].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns[1].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView1.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // Row 0, PELLSTAT. A new row is always the last one, so Rows.Count - 1 finds it right
            // after Rows.Add.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.PELLSTAT"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.PELLSTAT"));
            // Cell 2 of every row must be a DataGridViewMultiEditCell; otherwise the 'as' cast
            // gives null and the next assignment throws.
            var gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            // Of all the rows, only this cell gets a Tag here.
            gridViewMultiEditCell.Tag = @"B.F.PELLSTAT";
            gridViewMultiEditCell.DataSource = ApplicationObjects.DataDictionary.GetEntryList(@"PELLSTAT", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode);
            gridViewMultiEditCell.ValueMember = @"Value";
            gridViewMultiEditCell.DisplayMember = @"Display";
            gridViewMultiEditCell.ToolTipMember = @"Tooltip";

            // Rows 1 to 4 are dates built the same way: a full-date edit box, short-date display,
            // and a range only when GetDateRange returns true.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.INTERVIEWDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.INTERVIEWDATE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            gridViewMultiEditCell.DateEdit = true;
            gridViewMultiEditCell.DateFormat = GEditBox.DateFormats.FullDate;
            gridViewMultiEditCell.Style.Format = "d";

            // When no range is found, the cell keeps whatever start and end dates it already had.
            if (GetDateRange(@"INTERVIEWDATE", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode, out DateTime startDate, out DateTime endDate))
            {
                gridViewMultiEditCell.StartDate = startDate;
                gridViewMultiEditCell.EndDate = endDate;
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.COUNSCOMPDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.COUNSCOMPDATE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            gridViewMultiEditCell.DateEdit = true;
            gridViewMultiEditCell.DateFormat = GEditBox.DateFormats.FullDate;
            gridViewMultiEditCell.Style.Format = "d";

            if (GetDateRange(@"COUNSCOMPDATE", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode, out startDate, out endDate))
            {
                gridViewMultiEditCell.StartDate = startDate;
                gridViewMultiEditCell.EndDate = endDate;
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.TEACHENTRANCEDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.TEACHENTRANCEDATE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            gridViewMultiEditCell.DateEdit = true;
            gridViewMultiEditCell.DateFormat = GEditBox.DateFormats.FullDate;
            gridViewMultiEditCell.Style.Format = "d";
            if (GetDateRange(@"TEACHENTRANCEDATE", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode, out startDate, out endDate))
            {
                gridViewMultiEditCell.StartDate = startDate;
                gridViewMultiEditCell.EndDate = endDate;
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.TEACHEXITDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.TEACHEXITDATE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            gridViewMultiEditCell.DateEdit = true;
            gridViewMultiEditCell.DateFormat = GEditBox.DateFormats.FullDate;
            gridViewMultiEditCell.Style.Format = "d";
            if (GetDateRange(@"TEACHEXITDATE", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode, out startDate, out endDate))
            {
                gridViewMultiEditCell.StartDate = startDate;
                gridViewMultiEditCell.EndDate = endDate;
            }

            // Row 5 is free text, masked only when the restriction type for TRANS_PAID_ON in scope
            // B is Mask.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.TRANS_PAID_ON"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.TRANS_PAID_ON"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;

            if (ApplicationObjects.DataDictionary.GetEntryRestritionType(
                @"TRANS_PAID_ON",
                DataDictionaryEnum.DDElementType.System,
                @"B")
                    == DataDictionaryEnum.EntryRestritionType.Mask)
            {
                gridViewMultiEditCell.Mask = ApplicationObjects.DataDictionary.GetEntryRestrictionValue(
                @"TRANS_PAID_ON",
                DataDictionaryEnum.DDElementType.System,
                @"B");
            }

            // Row 6, document code. Its list is documentCodes, showing the code itself, with the
            // title as tooltip.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.DocumentCode"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"*.F.DOCTRACKINGDOCCODE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            gridViewMultiEditCell.DataSource = documentCodes;

            gridViewMultiEditCell.ValueMember = @"Code";
            gridViewMultiEditCell.DisplayMember = @"Code";
            gridViewMultiEditCell.ToolTipMember = @"Title";

            // Row 7, document status. Its selected box is read-only because the row 6 handler
            // copies row 6's selection into it.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"*.F.DOCTRACKINGDOCSTATUS"));
            dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[0].ReadOnly = true;
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            gridViewMultiEditCell.DataSource = ApplicationObjects.DataDictionary.GetEntryList(@"DOCTRACKINGDOCSTATUS", DataDictionaryEnum.DDElementType.System, @"*");
            gridViewMultiEditCell.ValueMember = @"Value";
            gridViewMultiEditCell.DisplayMember = @"Display";
            gridViewMultiEditCell.ToolTipMember = @"Tooltip";

            // Row 8, received date. It is selected together with row 6 in the same way, and its
            // range is looked up under '*' rather than this module's code.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"));
            dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[0].ReadOnly = true;
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            gridViewMultiEditCell.DateEdit = true;
            gridViewMultiEditCell.DateFormat = GEditBox.DateFormats.FullDate;
            gridViewMultiEditCell.Style.Format = "d";

            if (GetDateRange(@"DOCTRACKINGDOCRECEIVEDDATE", DataDictionaryEnum.DDElementType.System, "*", out startDate, out endDate))
            {
                gridViewMultiEditCell.StartDate = startDate;
                gridViewMultiEditCell.EndDate = endDate;
            }

            // Row 9, user field: picks which user-defined column to set. The list shows captions,
            // with the description as tooltip.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"*.L.UserField"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"*.L.UserField"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            gridViewMultiEditCell.DataSource = userDatabase;
            gridViewMultiEditCell.ValueMember = @"Caption";
            gridViewMultiEditCell.DisplayMember = @"Caption";
            gridViewMultiEditCell.ToolTipMember = @"Description";

            // Row 10, user value. No editor is set here; UpdateUserValue shapes it once a user
            // field is chosen, and its selected box follows row 9.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"*.L.UserValue"));
            dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[0].ReadOnly = true;

            // Rows 11 to 16 are INSTUSE and the ATB fields. The text rows among them take masks
            // the same way as row 5; row 13 is a date and row 14 a combo.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.INSTUSE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.INSTUSE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            if (ApplicationObjects.DataDictionary.GetEntryRestritionType(
                @"INSTUSE",
                DataDictionaryEnum.DDElementType.System,
                @"B")
                    == DataDictionaryEnum.EntryRestritionType.Mask)
            {
                gridViewMultiEditCell.Mask = ApplicationObjects.DataDictionary.GetEntryRestrictionValue(
                @"INSTUSE",
                DataDictionaryEnum.DDElementType.System,
                @"B");
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.ATBCODE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.ATBCODE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            if (ApplicationObjects.DataDictionary.GetEntryRestritionType(
                @"ATBCODE",
                DataDictionaryEnum.DDElementType.System,
                @"B")
                    == DataDictionaryEnum.EntryRestritionType.Mask)
            {
                gridViewMultiEditCell.Mask = ApplicationObjects.DataDictionary.GetEntryRestrictionValue(
                @"ATBCODE",
                DataDictionaryEnum.DDElementType.System,
                @"B");
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.ATBCOMPLETIONDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.ATBCOMPLETIONDATE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            gridViewMultiEditCell.DateEdit = true;
            gridViewMultiEditCell.DateFormat = GEditBox.DateFormats.FullDate;
            gridViewMultiEditCell.Style.Format = "d";

            if (GetDateRange(@"ATBCOMPLETIONDATE", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode, out startDate, out endDate))
            {
                gridViewMultiEditCell.StartDate = startDate;
                gridViewMultiEditCell.EndDate = endDate;
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.ATBSTATECODE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.ATBSTATECODE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            gridViewMultiEditCell.DataSource = ApplicationObjects.DataDictionary.GetEntryList(@"ATBSTATECODE", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode);
            gridViewMultiEditCell.ValueMember = @"Value";
            gridViewMultiEditCell.DisplayMember = @"Display";
            gridViewMultiEditCell.ToolTipMember = @"Tooltip";

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.ATBTESTADMINISTRATORCODE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.ATBTESTADMINISTRATORCODE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            if (ApplicationObjects.DataDictionary.GetEntryRestritionType(
                @"ATBTESTADMINISTRATORCODE",
                DataDictionaryEnum.DDElementType.System,
                @"B")
                    == DataDictionaryEnum.EntryRestritionType.Mask)
            {
                gridViewMultiEditCell.Mask = ApplicationObjects.DataDictionary.GetEntryRestrictionValue(
                @"ATBTESTADMINISTRATORCODE",
                DataDictionaryEnum.DDElementType.System,
                @"B");
            }

            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.ATBTESTCODE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.ATBTESTCODE"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            if (ApplicationObjects.DataDictionary.GetEntryRestritionType(
                @"ATBTESTCODE",
                DataDictionaryEnum.DDElementType.System,
                @"B")
                    == DataDictionaryEnum.EntryRestritionType.Mask)
            {
                gridViewMultiEditCell.Mask = ApplicationObjects.DataDictionary.GetEntryRestrictionValue(
                @"ATBTESTCODE",
                DataDictionaryEnum.DDElementType.System,
                @"B");
            }

            // Row 17, ENROLLSTAT. The setup handler keeps its blank flag locked, SetupSaveGrid
            // removes an empty first entry from its list, and the save grid refuses an empty
            // value.
            _ = dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText(@"B.F.ENROLLSTAT"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName(@"B.F.ENROLLSTAT"));
            gridViewMultiEditCell = dataGridView1.Rows[dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell;
            gridViewMultiEditCell.EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            gridViewMultiEditCell.DataSource = ApplicationObjects.DataDictionary.GetEntryList(@"ENROLLSTAT", DataDictionaryEnum.DDElementType.System, GlobalModule.Instance.IdentityCode);
            gridViewMultiEditCell.ValueMember = @"Value";
            gridViewMultiEditCell.DisplayMember = @"Display";
            gridViewMultiEditCell.ToolTipMember = @"Tooltip";

            ApplicationObjects.DataDictionary.InitAllFields(this);
        }

        /// <summary>
        /// get filter criteria, then get records and set filter required data table  to filter
        /// </summary>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<System.Data.DataTable> e)
        {
            using IDbConnection dbCon = ApplicationObjects.SchoolDatabase.CreateConnection();
            // Fills the dialog's browse table with demographic rows. The inner join returns only
            // students who have a tbl_A_UserDatabase row.
            dbCon.Open();
            using IDbCommand comm = dbCon.CreateCommand();
            comm.CommandText = @"select tbl_a_demographic.SSNORIG, [NAMEID], [TRANS], Has_Package, Has_NSLDS, Has_Loan, Has_Note, Has_DocuTrack, Has_Pell, SSNCURR, NameF, NameL, NameM, LAddress, LCity, LState, LZip, LPhone, PAddress, PCity, PState, PZip, PPhone, Email, Email2, LicNum, LicState, StateLegal, StateLegalDate, DOB, Citizen, ARN, DependencyStatus, InterviewDate, PAddrChgDate, LAddrChgDate, SSNChgDate, DOBChgDate, PellStat, Source, FTransNo, LastMailDate, LetterCt, DocStat, Trans_Paid_On, ActiveTrans, PrevTrans, ActiveTranId, ActiveTranDt, InstUse, ISIRDLMPN, PrevSSN, PrevNameL, PrevDOB, CountryCode, CounsCompDate, ISIRDLPlusMPN, ISIRDLGradMPN, tbl_a_demographic.AddId, tbl_a_demographic.AddDateTime, tbl_a_demographic.UpdId, tbl_a_demographic.UpdDateTime, TEACHEntranceDate, TEACHExitDate, Has_TEACH, ATBCode, ATBCompletionDate, ATBStateCode, ATBTestAdministratorCode, ATBTestCode, EnrollStat from tbl_a_demographic inner join tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG";

            DataTable browseData = new DataTable();
            browseData.Load(comm.ExecuteReader());

            _ = ApplicationObjects.DataDictionary.PrepDataTable(browseData, "B", new string[] { "tbl_A_Demographic" });

            browseData.DefaultView.Sort = "SSNORIG";
            browseData.PrimaryKey = new[] { browseData.Columns[@"SSNORIG"] };

            // ToTable copies the rows in DefaultView order, so the dialog receives them sorted by
            // SSNORIG.
            e.Data = browseData.DefaultView.ToTable();
        }

        /// <summary>
        /// Reshapes the value cell for the user field named by value. For each userDatabase row
        /// whose Caption equals it, the cell is emptied and its editor chosen from PrimitiveType.
        /// If no caption matches, the cell is left untouched; if several match, they are applied in
        /// turn and the last one decides. UpdateUserValue is called from both the setup grid and
        /// the save grid, so it only touches the cell it is given.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still looked into fix for try parse")]
        private void UpdateUserValue(DataGridViewCell cellField, DataGridViewCell cellValue, string value)
        {
            foreach (DataRow row in userDatabase.Rows)
            {
                if (row[@"Caption"].ToString() == value)
                {
                    // Emptied first, so a value entered for the previous field is not kept under a
                    // different editor type.
                    cellValue.Value = DBNull.Value;

                    switch (row[@"PrimitiveType"].ToString())
                    {
                        // Booleans become a checkbox that starts unchecked; ReadOnly is left as it
                        // was.
                        case @"System.Boolean":
                            (cellValue as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;
                            cellValue.Value = false;
                            break;

                        // Dates allow 1900-01-01 to 2099-12-31, whatever the field's restriction
                        // value holds.
                        case @"System.DateTime":
                            (cellValue as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
                            (cellValue as DataGridViewMultiEditCell).Numeric = false;
                            (cellValue as DataGridViewMultiEditCell).DateEdit = true;
                            (cellValue as DataGridViewMultiEditCell).DateFormat = GEditBox.DateFormats.FullDate;
                            (cellValue as DataGridViewMultiEditCell).Style.Format = "d";

                            (cellValue as DataGridViewMultiEditCell).StartDate = new DateTime(1900, 01, 01);
                            (cellValue as DataGridViewMultiEditCell).EndDate = new DateTime(2099, 12, 31);
                            cellValue.ReadOnly = false;

                            break;
                        case @"System.Int32":
                            (cellValue as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
                            double min = 0;
                            double max = 0;
                            // DataRestrictionValue is read as 'min|max'. For example '0|100' gives
                            // minimum 0 and maximum 100, '5' sets only a minimum, and a part that
                            // cannot be parsed sets nothing.
                            string[] restrictions = row[@"DataRestrictionValue"].ToString().Split('|');
                            if (restrictions == null)
                            {
                                break;
                            }

                            if (double.TryParse(restrictions[0], out min))
                            {
                                (cellValue as DataGridViewMultiEditCell).MinimumValue = min;
                            }

                            if (restrictions.Length > 1 && double.TryParse(restrictions[1], out max))
                            {
                                (cellValue as DataGridViewMultiEditCell).MaximumValue = max;
                            }

                            // Numeric editing is switched on only when the cell has both bounds:
                            // '0|100' qualifies and '5' does not. The test reads the cell's own
                            // properties, which this method does not reset.
                            if ((cellValue as DataGridViewMultiEditCell).MinimumValue.HasValue)
                            {
                                if ((cellValue as DataGridViewMultiEditCell).MaximumValue.HasValue)
                                {
                                    (cellValue as DataGridViewMultiEditCell).DateEdit = false;
                                    (cellValue as DataGridViewMultiEditCell).Numeric = true;
                                }
                            }

                            cellValue.ReadOnly = false;
                            break;

                        // Strings use the restriction value as their input mask, so an empty
                        // restriction gives an empty mask.
                        case @"System.String":
                            (cellValue as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
                            (cellValue as DataGridViewMultiEditCell).Numeric = false;
                            (cellValue as DataGridViewMultiEditCell).DateEdit = false;
                            (cellValue as DataGridViewMultiEditCell).Mask = row[@"DataRestrictionValue"].ToString();
                            cellValue.ReadOnly = false;

                            break;

                        // Any other type, including the blank row's empty PrimitiveType, gets no
                        // editor and is read-only and not marked changed.
                        default:
                            (cellValue as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.None;
                            (cellValue as DataGridViewMultiEditCell).Numeric = false;
                            (cellValue as DataGridViewMultiEditCell).DateEdit = false;
                            (cellValue as DataGridViewMultiEditCell).Changed = false;
                            cellValue.ReadOnly = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the save form asks to save. A first pass keeps only records with at least one
        /// changed edit column and asks for confirmation with that count. On Yes, each kept record
        /// is written in its own transaction while a cancellable progress form runs. The counters
        /// and Errors feed PrintReport, and e.Cancel is set when the save failed, was cancelled or
        /// the user chose Cancel; No counts as success with nothing written.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Need to still break this one down better")]
        private void Save_Changes(object sender, SingleTypeCancelEventArgs<DataGridViewRowCollection> e)
        {
            bool success = false;

            // The counters restart on every save attempt; PrintReport prints them afterwards.
            TotalRecordsRead = 0;
            TotalRecordsAccepted = 0;
            TotalRecordsError = 0;
            TotalFieldsAccepted = 0;
            TotalFieldsError = 0;

            try
            {
                DataGridViewRowCollection rows = e.Data;

                foreach (DataGridViewRow row in rows)
                {
                    if (Convert.ToBoolean(row.Cells[0].Value))
                    {
                        // Each checked record is unchecked, then checked again only when a cell
                        // past index 4 (after Selected, the three names and SSNORIG) reports
                        // Changed. A record with no changed cell is therefore skipped by the write
                        // loop, and TotalRecordsRead counts the records kept.
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            /* make sure that this is a valid change */
                            row.Cells[0].Value = false;

                            /* skip all of the non-editable columns */
                            if (cell.ColumnIndex > 4)
                            {
                                // The three editor kinds are told apart by EditType. The first
                                // changed cell decides, and the cell loop stops there.
                                if ((cell.EditType == typeof(GComboBox) && ((DataGridViewGComboBoxCell)cell).Changed) || (cell.EditType == typeof(GEditBox) && ((DataGridViewMultiEditCell)cell).Changed) || (cell.EditType == typeof(DataGridViewCheckBoxEditingControl) && ((DataGridViewMultiEditCell)cell).Changed))
                                {
                                    //select this row and break out of the cell loop
                                    TotalRecordsRead++;
                                    row.Cells[0].Value = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Yes writes; No reports that nothing was saved and counts as success; Cancel
                // leaves success false, so the form is told to cancel.
                DialogResult result = ApplicationObjects.DataDictionary.MessageBox(
                    @"*.M.AreYouSureUpdateRecords",
                    new object[] { TotalRecordsRead },
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.None);

                if (result == DialogResult.Yes)
                {
                    using IDbConnection dbCon = ApplicationObjects.SchoolDatabase.CreateConnection();
                    dbCon.Open();
                    using IDbCommand comm = dbCon.CreateCommand();

                    // Reports from this Progress go to the progress form hooked below. The form's
                    // Cancelled event is wired to Progress_Cancelled, and the loop checks
                    // CancelSource on each pass.
                    Progress<ProgressEventArgs> progress = new Progress<ProgressEventArgs>();
                    using FrmProgressBar frm = new FrmProgressBar(true, Name);

                    try
                    {
                        frm.HookProgress(progress);
                        frm.Cancelled += Progress_Cancelled;

                        // The range is the number of records kept by the first pass, although a
                        // report is sent for every row visited.
                        frm.SetProgressRange(1, TotalRecordsRead);

                        WaitController<FrmProgressBar>.ShowWaitScreen(frm);
                        WaitController<FrmProgressBar>.MinimumWait = 1;

                        int i = 0;
                        bool moreData = true;
                        // Cancellation is checked between records, so a record already started is
                        // finished and committed before the loop stops.
                        while (moreData && !CancelSource.IsCancellationRequested)
                        {
                            // i advances here and moreData is recomputed at the end of the pass,
                            // so each grid row is visited once, in grid order.
                            DataGridViewRow row = rows[i++];
                            bool save = false;

                            if (Convert.ToBoolean(row.Cells[0].Value))
                            {
                                // One transaction per record. It is committed at the end of the
                                // pass whether or not anything was written; an exception leaves it
                                // uncommitted and ends the loop.
                                IDbTransaction tran = dbCon.BeginTransaction();
                                comm.Transaction = tran;
                                comm.Parameters.Clear();

                                // columns and columnValues collect demographic changes, uusColumns
                                // and uusColumnValues collect user database changes, and
                                // userDefines holds the document tracking fields by name.
                                List<string> columns = new List<string>();
                                List<object> columnValues = new List<object>();
                                List<string> uusColumns = new List<string>();
                                List<object> uusColumnValues = new List<object>();
                                Dictionary<string, object> userDefines = new Dictionary<string, object>();

                                // Cells from index 5 on are the editable columns SetupSaveGrid
                                // created.
                                for (int x = 5; x < row.Cells.Count; x++)
                                {
                                    if (((row.Cells[x].GetType() == typeof(DataGridViewGComboBoxCell))
                                        && ((DataGridViewGComboBoxCell)row.Cells[x]).Changed)
                                        || row.Cells[x].GetType() == typeof(DataGridViewMultiEditCell)
                                        && ((DataGridViewMultiEditCell)row.Cells[x]).Changed)
                                    {
                                        // The Tag is split at its first dot:
                                        // 'tbl_A_Demographic.PELLSTAT' gives table
                                        // tbl_A_Demographic and field PELLSTAT. A Tag must contain
                                        // a dot, because Substring(0, -1) throws.
                                        string tableName = string.Empty;
                                        string fieldName = string.Empty;

                                        if (!string.IsNullOrWhiteSpace(row.Cells[x].Tag.ToString()))
                                        {
                                            tableName = row.Cells[x].Tag.ToString().Substring(0, row.Cells[x].Tag.ToString().IndexOf("."));
                                        }
                                        if (!string.IsNullOrWhiteSpace(row.Cells[x].Tag.ToString()))
                                        {
                                            fieldName = row.Cells[x].Tag.ToString().Substring(row.Cells[x].Tag.ToString().IndexOf(".") + 1);
                                        }

                                        // Table names are compared ignoring case.
                                        if (string.Compare(tableName, @"tbl_a_demographic", true) == 0)
                                        {
                                            bool valueMatch = false;
                                            // Finds this student's loaded row by SSNORIG in cell 4
                                            // and compares the new value with the Original version
                                            // kept since Run accepted changes.
                                            foreach (DataRow origRow in data.Select(string.Format("SSNORIG = {0}", row.Cells[4].Value.ToString())))
                                            {
                                                // Dates compare by value and strings by text. The
                                                // last test uses == on object, which compares
                                                // references, so it matches for example when both
                                                // sides are DBNull.Value.
                                                if (row.Cells[x].Value.GetType() == typeof(DateTime) && origRow[fieldName, DataRowVersion.Original] != DBNull.Value && Convert.ToDateTime(origRow[fieldName, DataRowVersion.Original]) == Convert.ToDateTime(row.Cells[x].Value))
                                                {
                                                    valueMatch = true;
                                                    break;
                                                }
                                                else if (origRow[fieldName, DataRowVersion.Original].GetType() == typeof(string) && row.Cells[x].Value.GetType() == typeof(string) && origRow[fieldName, DataRowVersion.Original].ToString() == row.Cells[x].Value.ToString())
                                                {
                                                    valueMatch = true;
                                                    break;
                                                }
                                                else if (origRow[fieldName, DataRowVersion.Original] == row.Cells[x].Value)
                                                {
                                                    valueMatch = true;
                                                    break;
                                                }
                                            }

                                            // if present value != new value
                                            if (!valueMatch)
                                            {
                                                columns.Add(fieldName);
                                                columnValues.Add(row.Cells[x].Value);
                                            }
                                            else
                                            {
                                                // An unchanged value is refused. The error tuple
                                                // holds SSN, formatted name (cells 2, 3 and 1:
                                                // first, middle, last), column header, value and
                                                // message, the layout PrintReport prints.
                                                Tuple<string, string, string, string, string> _args = new Tuple<string, string, string, string, string>(
                                                    Genlib.FormatSSN(row.Cells[4].Value.ToString()),
                                                    Genlib.FormatName(row.Cells[2].Value.ToString(), row.Cells[3].Value.ToString(), row.Cells[1].Value.ToString(), true),
                                                    row.Cells[x].OwningColumn.HeaderText,
                                                    row.Cells[x].Value.ToString(),
                                                    ApplicationObjects.DataDictionary.GetText(@"*.L.NoChangeToField"));

                                                Errors.Add(_args);

                                                TotalFieldsError++;
                                            }
                                        }
                                        else if (string.Compare(tableName, @"tbl_a_userdatabase", true) == 0)
                                        {
                                            // AllValues comes from a user value column whose setup
                                            // row had no table name. It blanks every user field
                                            // that has a TableFieldName.
                                            if (fieldName == @"AllValues")
                                            {
                                                foreach (DataRow row1 in userDatabase.Rows)
                                                {
                                                    if (!string.IsNullOrWhiteSpace(row1[@"TableFieldName"].ToString()))
                                                    {
                                                        uusColumns.Add(row1[@"TableFieldName"].ToString());
                                                        uusColumnValues.Add(DBNull.Value);
                                                    }
                                                }
                                            }
                                            else if (fieldName == @"UserValue")
                                            {
                                                // UserValue writes only to the field whose caption
                                                // this record shows in its UserField cell; an
                                                // unknown caption writes nothing.
                                                var userRow = userDatabase.Select($"Caption = '{row.Cells["UserField"].Value}'", string.Empty).FirstOrDefault();
                                                if (userRow != null)
                                                {
                                                    uusColumns.Add(userRow.Field<string>(@"TableFieldName"));
                                                    uusColumnValues.Add(row.Cells[x].Value);
                                                }
                                            }
                                        }
                                        else if (string.Compare(tableName, @"tbl_a_doctracking", true) == 0)
                                        {
                                            // Document tracking fields are kept by name (DOCCODE,
                                            // DOCSTATUS and RECDATE are read below) and handled
                                            // after the cell loop. A field name seen twice would
                                            // make Add throw.
                                            userDefines.Add(fieldName, row.Cells[x].Value);
                                        }
                                    }
                                }

                                // For demographic changes, every changed column also sets a 'Y' in
                                // this student's FTRANSNO text, at the index the module constant
                                // FTRANSNO gives for that column.
                                if (columns.Count > 0)
                                {
                                    bool hasATB = false;
                                    string ftransno = string.Empty;
                                    Dictionary<string, int> position = new Dictionary<string, int>();
                                    // The constant maps column name to character index; a changed
                                    // column missing from it throws KeyNotFoundException.
                                    position = ApplicationObjects.Constants.GetModuleConstant<Dictionary<string, int>>(GlobalModule.Instance.IdentityCode, "FTRANSNO");

                                    // Takes FTRANSNO from the loaded row. If several rows match,
                                    // the last one wins; with none, it stays empty.
                                    foreach (DataRow origRow in data.Select(string.Format("SSNORIG = {0}", row.Cells[4].Value.ToString())))
                                    {
                                        ftransno = origRow["FTRANSNO"].ToString();
                                    }

                                    foreach (string col in columns)
                                    {
                                        int pos = 0;

                                        // Worked example: with FTRANSNO 'NNNNN' and index 2 for a
                                        // changed column, the text becomes 'NNYNN'. ATB columns
                                        // are marked the same way and also set hasATB.
                                        if (col == @"ATBCODE" ||
                                        col == @"ATBCOMPLETIONDATE" ||
                                        col == @"ATBSTATECODE" ||
                                        col == @"ATBTESTADMINISTRATORCODE" ||
                                        col == @"ATBTESTCODE")
                                        {
                                            pos = position[col];

                                            char[] arr = ftransno.ToCharArray();
                                            arr[pos] = 'Y';

                                            ftransno = new string(arr);
                                            hasATB = true;
                                        }
                                        else
                                        {
                                            pos = position[col];

                                            char[] arr = ftransno.ToCharArray();
                                            arr[pos] = 'Y';

                                            ftransno = new string(arr);
                                        }
                                    }
                                    comm.Parameters.Clear();
                                    // string.Join builds the SET list: columns [A, B] give 'UPDATE
                                    // tbl_A_Demographic set A = ?, B = ?, UpdID = ? WHERE SSNORIG
                                    // = ?'. The parameters are positional, so they are added in
                                    // that order: the values, then UpdID, then SSNORIG.
                                    comm.CommandText = string.Format(@"UPDATE tbl_A_Demographic set {0} = ?, UpdID = ? WHERE SSNORIG = ?", string.Join(" = ?, ", columns.ToArray()));

                                    // Inside this loop, data names the loop value, not the
                                    // demographic table field.
                                    foreach (var data in columnValues)
                                    {
                                        comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Field", data));
                                    }

                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UpdID", Thread.CurrentPrincipal is SecurityAccess security ? security.UserId : null));
                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", row.Cells[4].Value));

                                    _ = comm.ExecuteNonQuery();

                                    // Each demographic column written counts as one accepted
                                    // field.
                                    TotalFieldsAccepted += columns.Count;
                                    save = true;

                                    // The rebuilt FTRANSNO is written only here, together with
                                    // HAS_ATB, so it reaches the database only when at least one
                                    // ATB column changed.
                                    if (hasATB)
                                    {
                                        comm.Parameters.Clear();
                                        comm.CommandText = @"UPDATE tbl_A_Demographic SET HAS_ATB = -1, FTRANSNO = ? WHERE SSNORIG = ?";

                                        comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("FTRANSNO", ftransno));
                                        comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", row.Cells[4].Value));

                                        _ = comm.ExecuteNonQuery();
                                    }
                                }

                                // User database changes use the same SET pattern and parameter
                                // order as the demographic update.
                                if (uusColumns.Count > 0)
                                {
                                    comm.Parameters.Clear();
                                    comm.CommandText = string.Format(@"UPDATE tbl_A_UserDatabase set {0} = ?, UpdID = ? WHERE SSNORIG = ?", string.Join(" = ?, ", uusColumns.ToArray()));

                                    foreach (var data in uusColumnValues)
                                    {
                                        comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Field", data));
                                    }

                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UpdID", Thread.CurrentPrincipal is SecurityAccess security ? security.UserId : null));
                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", row.Cells[4].Value));

                                    _ = comm.ExecuteNonQuery();

                                    // A single value counts as one accepted field; any other
                                    // count, such as the AllValues list, adds two.
                                    TotalFieldsAccepted += uusColumnValues.Count == 1 ? 1 : 2;
                                    save = true;
                                }

                                // Document tracking changes are refused when any tbl_P_Student row
                                // of this student has PKGSTAT P, H or M.
                                if (userDefines.Count > 0)
                                {
                                    bool hasPkg = false;

                                    comm.Parameters.Clear();
                                    comm.CommandText = @"SELECT PKGSTAT from tbl_P_Student WHERE SSNORIG = ?";
                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", row.Cells[4].Value));

                                    DataTable table = new DataTable();
                                    table.Load(comm.ExecuteReader());

                                    foreach (DataRow drow in table.Rows)
                                    {
                                        if (drow[@"PKGSTAT"].ToString() == @"P" || drow[@"PKGSTAT"].ToString() == @"H" || drow[@"PKGSTAT"].ToString() == @"M")
                                        {
                                            hasPkg = true;
                                            break;
                                        }
                                    }

                                    /* in this case just display error on any of the columns edited and don't attempt to change */
                                    if (hasPkg)
                                    {
                                        // Each document field present gets its own error and
                                        // field-error count. Nothing is written, and this branch
                                        // does not set save.
                                        if (userDefines.ContainsKey(@"DOCCODE"))
                                        {
                                            Tuple<string, string, string, string, string> _arg = new Tuple<string, string, string, string, string>(Genlib.FormatSSN(row.Cells[4].Value.ToString()),
                                                Genlib.FormatName(row.Cells[2].Value.ToString(), row.Cells[3].Value.ToString(), row.Cells[1].Value.ToString(), true),
                                                ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCCODE"),
                                                userDefines.ContainsKey(@"DOCCODE") ? userDefines[@"DOCCODE"].ToString() : string.Empty,
                                                ApplicationObjects.DataDictionary.GetText(@"*.L.UnableModDocsForPkgRecord(2)"));

                                            Errors.Add(_arg);

                                            TotalFieldsError++;
                                        }

                                        if (userDefines.ContainsKey(@"DOCSTATUS"))
                                        {
                                            Tuple<string, string, string, string, string> _arg = new Tuple<string, string, string, string, string>(Genlib.FormatSSN(row.Cells[4].Value.ToString()),
                                                Genlib.FormatName(row.Cells[2].Value.ToString(), row.Cells[3].Value.ToString(), row.Cells[1].Value.ToString(), true),
                                                ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"),
                                                userDefines.ContainsKey(@"DOCSTATUS") ? userDefines[@"DOCSTATUS"].ToString() : string.Empty,
                                                ApplicationObjects.DataDictionary.GetText(@"*.L.UnableModDocsForPkgRecord(2)"));

                                            Errors.Add(_arg);

                                            TotalFieldsError++;
                                        }

                                        if (userDefines.ContainsKey(@"RECDATE"))
                                        {
                                            Tuple<string, string, string, string, string> _arg = new Tuple<string, string, string, string, string>(Genlib.FormatSSN(row.Cells[4].Value.ToString()),
                                                Genlib.FormatName(row.Cells[2].Value.ToString(), row.Cells[3].Value.ToString(), row.Cells[1].Value.ToString(), true),
                                                ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"),
                                                userDefines.ContainsKey(@"RECDATE") ? userDefines[@"RECDATE"].ToString() : string.Empty,
                                                ApplicationObjects.DataDictionary.GetText(@"*.L.UnableModDocsForPkgRecord(2)"));

                                            Errors.Add(_arg);

                                            TotalFieldsError++;
                                        }
                                    }
                                    else
                                    {
                                        // docCode and docStatus fall back to empty text. recDate
                                        // stays null when RECDATE is absent, null or DBNull.
                                        bool docCodeFound = false;
                                        bool docStatusSet = false;
                                        bool receivedDateSet = false;
                                        string docCode = userDefines.ContainsKey("DOCCODE") ? userDefines["DOCCODE"].ToString() : string.Empty;
                                        string docStatus = userDefines.ContainsKey("DOCSTATUS") ? userDefines["DOCSTATUS"].ToString() : string.Empty;
                                        bool reqPkg = false;
                                        bool reqVer = false;
                                        DateTime? recDate = null;
                                        if (userDefines.ContainsKey(@"RECDATE"))
                                        {
                                            if (userDefines[@"RECDATE"] != null)
                                            {
                                                if (userDefines[@"RECDATE"] != DBNull.Value)
                                                {
                                                    recDate = Convert.ToDateTime(userDefines[@"RECDATE"]);
                                                }
                                            }
                                        }

                                        // Only a status or received-date change touches
                                        // tbl_A_DocTracking. A document code alone goes to the
                                        // final else and counts as saved without a write.
                                        if (userDefines.ContainsKey(@"DOCSTATUS") || userDefines.ContainsKey(@"RECDATE"))
                                        {
                                            // Uses the docTracking snapshot from Run, and only the
                                            // first row for this SSN and code is examined.
                                            foreach (DataRow origRow in docTracking.Select(string.Format("SSNORIG = '{0}' and DOCCODE = '{1}'", row.Cells[4].Value, docCode)))
                                            {
                                                docCodeFound = true;

                                                if (userDefines.ContainsKey(@"DOCSTATUS"))
                                                {
                                                    // A blank new status never counts as a change to an
                                                    // existing row.
                                                    if (!string.IsNullOrWhiteSpace(docStatus))
                                                    {
                                                        if (origRow[@"DOCSTATUS"].ToString() != docStatus)
                                                        {
                                                            docStatusSet = true;
                                                        }
                                                    }
                                                }

                                                if (userDefines.ContainsKey(@"RECDATE"))
                                                {
                                                    // The date counts as changed when exactly one side
                                                    // is empty or both are dates that differ. A stored
                                                    // date with an empty new value changes; both empty
                                                    // does not.
                                                    if (origRow[@"RECDATE"] != DBNull.Value || recDate != null)
                                                    {
                                                        if (origRow[@"RECDATE"] == DBNull.Value || recDate == null || Convert.ToDateTime(origRow[@"RECDATE"]) != recDate)
                                                        {
                                                            receivedDateSet = true;
                                                        }
                                                    }
                                                }

                                                // DOCPKGREQ from the existing row decides below
                                                // whether the packaging status is refreshed.
                                                reqPkg = origRow.Field<bool>(@"DOCPKGREQ");

                                                break;
                                            }

                                            /* if no entries for the doc code in tbl_A_DocTracking add one */
                                            if (!docCodeFound)
                                            {
                                                // With no tracking row, the document's ReqPackage
                                                // and ReqVerify for this module are read; if the
                                                // code is not found, both stay false.
                                                comm.Parameters.Clear();
                                                comm.CommandText = @"SELECT ReqPackage, ReqVerify from tbl_A_Document WHERE CODE = ? and [Module] = ?";
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"CODE", docCode));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"Module", GlobalModule.Instance.IdentityCode));

                                                DataTable docTable = new DataTable();
                                                docTable.Load(comm.ExecuteReader());

                                                if (docTable.Rows.Count > 0)
                                                {
                                                    reqPkg = Convert.ToBoolean(docTable.Rows[0][@"ReqPackage"]);
                                                    reqVer = Convert.ToBoolean(docTable.Rows[0][@"ReqVerify"]);
                                                }

                                                comm.Parameters.Clear();
                                                // Inserts with status 'N' when none was given, and
                                                // the database evaluates Now(). The eight '?'
                                                // parameters are added in the listed column order.
                                                comm.CommandText = @"INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCDTADD, DOCVERREQ, DOCPKGREQ, RECDATE, ADDID, UPDID) Values (?,?,?,Now(),?,?,?,?,?)";
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"SSNORIG", row.Cells[4].Value));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"DOCCODE", docCode));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"DOCSTATUS", string.IsNullOrWhiteSpace(docStatus) ? "N" : docStatus));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"DOCVERREQ", reqVer));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"DOCPKGREQ", reqPkg));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"RECDATE", recDate == null ? DBNull.Value : (object)recDate));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"ADDID", Thread.CurrentPrincipal is SecurityAccess security ? security.UserId : null));
                                                comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"UPDID", Thread.CurrentPrincipal is SecurityAccess security1 ? security1.UserId : null));

                                                _ = comm.ExecuteNonQuery();

                                                // An insert counts as three accepted fields and sets
                                                // both change flags.
                                                TotalFieldsAccepted += 3;
                                                receivedDateSet = docStatusSet = true;
                                                save = true;
                                            }
                                            else
                                            {
                                                comm.Parameters.Clear();
                                                // The SET list is built from the flags. Status alone
                                                // gives 'UPDATE tbl_A_DocTracking SET DOCSTATUS = ?,
                                                // UPDID = ? WHERE SSNORIG = ? AND DOCCODE = ?', and
                                                // parameters are added in the same order as their
                                                // placeholders.
                                                comm.CommandText = "UPDATE tbl_A_DocTracking SET ";

                                                if (docStatusSet)
                                                {
                                                    comm.CommandText += "DOCSTATUS = ?, ";
                                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"DOCSTATUS", docStatus));
                                                    TotalFieldsAccepted++;
                                                }
                                                if (receivedDateSet)
                                                {
                                                    comm.CommandText += "RECDATE = ?, ";
                                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("RECDATE", recDate == null ? DBNull.Value : (object)recDate));
                                                    TotalFieldsAccepted++;
                                                }

                                                if (docStatusSet || receivedDateSet)
                                                {
                                                    comm.CommandText += "UPDID = ? WHERE SSNORIG = ? AND DOCCODE = ?";
                                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", Thread.CurrentPrincipal is SecurityAccess security ? security.UserId : null));
                                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"SSNORIG", row.Cells[4].Value));
                                                    comm.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(@"DOCCODE", docCode));

                                                    _ = comm.ExecuteNonQuery();

                                                    // The write adds one more accepted field on top of
                                                    // the one per changed column.
                                                    TotalFieldsAccepted++;

                                                    save = true;
                                                }
                                                else
                                                {
                                                    // Neither status nor date differs, so the record
                                                    // gets a no-change error. userDefines['DOCCODE'] is
                                                    // read directly here, so DOCCODE must be among the
                                                    // changed fields on this path.
                                                    Tuple<string, string, string, string, string> _arg = new Tuple<string, string, string, string, string>(Genlib.FormatSSN(row.Cells[4].Value.ToString()),
                                                        Genlib.FormatName(row.Cells[2].Value.ToString(), row.Cells[3].Value.ToString(), row.Cells[1].Value.ToString(), true),
                                                        ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCCODE"),
                                                        userDefines[@"DOCCODE"].ToString(),
                                                        ApplicationObjects.DataDictionary.GetText(@"*.L.NoChangeToDocFields"));

                                                    Errors.Add(_arg);

                                                    TotalFieldsError++;
                                                }
                                            }

                                            //lets make sure that the doc/package status are updated even if they aren't changed by the user
                                            Genlib.UpdateDocumentStatus(row.Cells[4].Value.ToString(), comm);
                                            // The packaging status is refreshed only when the
                                            // document requires packaging, as DOCPKGREQ or
                                            // ReqPackage found above.
                                            if (reqPkg)
                                            {
                                                Genlib.SetPackagingStatus(row.Cells[4].Value.ToString(), comm);
                                            }
                                        }
                                        else
                                        {
                                            save = true;
                                        }
                                    }
                                }

                                // A record that changed anything is counted once: accepted when
                                // any path set save, otherwise as a record error.
                                if (columns.Count > 0 || uusColumns.Count > 0 || userDefines.Count > 0)
                                {
                                    if (save)
                                    {
                                        TotalRecordsAccepted++;
                                    }
                                    else
                                    {
                                        TotalRecordsError++;
                                    }
                                }

                                // Committed even when every change was refused.
                                tran.Commit();
                            }

                            // A progress report is sent for every row visited, kept or not.
                            moreData = i < rows.Count;
                            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());

                            // Lets the progress form process input between records, including its
                            // cancel button.
                            Application.DoEvents();
                        }

                        // Ends true only when the loop finished without a cancellation request.
                        success = true;

                        frm.HookProgress(progress);
                        success = !CancelSource.IsCancellationRequested;
                    }
                    catch (Exception ex)
                    {
                        _ = ApplicationObjects.Logger.LogException(ex, false);
                        success = false;
                    }
                    finally
                    {
                        // The bar is set to its maximum on the form's own thread, and only when
                        // its handle exists, before the wait form is closed.
                        if (frm.IsHandleCreated)
                        {
                            _ = frm.Invoke((Action)(() => { frm.Update(frm.Maximum); }));

                            Application.DoEvents();
                        }
                        WaitController<FrmProgressBar>.CloseForm();
                    }
                }
                else if (result == DialogResult.No)
                {
                    _ = ApplicationObjects.DataDictionary.MessageBox(@"*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
                    // success stays true, so the save form is not told to cancel.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Errors outside the write loop are logged and leave success false, so e.Cancel
                // becomes true.
                _ = ApplicationObjects.Logger.LogException(ex);
            }

            e.Cancel = !success;
        }

        /// <summary>
        /// Builds the fixed-format edit report and sends it through OutputReport. It contains a
        /// header, column titles, one block per Errors tuple, the five totals from Save_Changes and
        /// a closing line. Table rows are addressed by the running rowCount: an InsertText call
        /// with rowCount++ finishes a line, and one with plain rowCount adds another cell to the
        /// same line.
        /// </summary>
        private void PrintReport()
        {
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);

            IFixedFormatReportTable table = null;
            //Main Report
            _ = engine.NewReport();

            engine.InitStandardHeader(Application.ProductName, ApplicationObjects.DataDictionary.GetText(@"*.L.MultipleEntryEditReport"), GlobalModule.Instance.Name, string.Empty, true);

            // Loads the report text groups that the GetText calls below read.
            LoadReportText(@"Common");
            LoadReportText(@"MultipleEntry");

            int rowCount = 0;
            string prevSSN = string.Empty;

            //Table Def
            table = engine.InsertTable(4);
            // Widths are set for columns 0 to 2; the table's fourth column gets no settings here.
            table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(1, 27, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(2, 99, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);

            //Table Headers
            table.InsertText(rowCount, 0, GetText(@"*.R.SSN"));
            // The headings span three lines (SSN and name; field name and data in question; error
            // message), matching the layout of each error block below.
            table.InsertText(rowCount++, 1, GetText(@"*.R.StudName"));
            table.InsertText(rowCount, 0, GetText(@"*.R.FieldName"));
            table.InsertText(rowCount++, 2, GetText(@"B.R.DataInQuestion"));
            table.InsertText(rowCount++, 0, GetText(@"*.R.ErrorMsg"));
            table.InsertSeparatorLine(rowCount++);
            table.InsertText(rowCount++, 0, string.Empty);

            foreach (Tuple<string, string, string, string, string> _args in Errors)
            {
                // SSN and name are printed only when the SSN differs from the previous tuple, so
                // only consecutive errors of one student share a heading; Save_Changes adds them
                // record by record.
                if (prevSSN != _args.Item1)
                {
                    table.InsertText(rowCount, 0, Genlib.FormatSSN(_args.Item1));
                    table.InsertText(rowCount++, 1, _args.Item2);
                    prevSSN = _args.Item1;
                }

                // Each error takes three table rows: field and value, then message, then a blank
                // line.
                table.InsertText(rowCount, 0, _args.Item3);
                table.InsertText(rowCount++, 2, _args.Item4);
                table.InsertText(rowCount++, 0, _args.Item5);
                table.InsertText(rowCount++, 0, string.Empty);
            }

            table.InsertText(rowCount++, 0, string.Empty);
            table.InsertText(rowCount++, 0, string.Empty);

            // Each total prints its label in column 0 and its value in column 2.
            table.InsertText(rowCount, 0, GetText(@"B.R.TotRecRead"));
            table.InsertText(rowCount++, 2, TotalRecordsRead);

            table.InsertText(rowCount, 0, GetText(@"B.R.TotRecAccepted"));
            table.InsertText(rowCount++, 2, TotalRecordsAccepted);

            table.InsertText(rowCount, 0, GetText(@"B.R.TotRecError"));
            table.InsertText(rowCount++, 2, TotalRecordsError);

            table.InsertText(rowCount, 0, GetText(@"B.R.TotFieldsAccepted"));
            table.InsertText(rowCount++, 2, TotalFieldsAccepted);

            table.InsertText(rowCount, 0, GetText(@"B.R.TotFieldsError"));
            table.InsertText(rowCount++, 2, TotalFieldsError);

            table.InsertText(rowCount++, 0, string.Empty);

            // The closing line is merged across cells and centred.
            table.MergeCells(rowCount, 0, 2);
            table.SetCellJustification(rowCount, 0, PrintingEnum.Justification.Center);

            // The review message appears when any field was refused; otherwise the success message
            // appears.
            if (TotalFieldsError > 0 || TotalFieldsError > 0)
            {
                table.InsertText(rowCount++, 0, ApplicationObjects.DataDictionary.GetText(@"*.L.REVIEW_SKIPPED(2)"));
            }
            else
            {
                table.InsertText(rowCount++, 0, ApplicationObjects.DataDictionary.GetText(@"*.L.SUCCESS_NO_WARNINGS(2)"));
            }

            table.WriteToReport();

            OutputReport(engine);
        }

        /* multi-entry screen */
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Another issue that covers try parse")]
        private void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Keeps the setup grid consistent after each change. Column 0 (selected) opens or
            // clears a row, column 2 (value) drives dependent rows, and column 3 (blank flag)
            // empties the value. Header-row events, which have index -1, are ignored.
            if (e.RowIndex > -1)
            {
                // Row 10's selected box only follows row 9, so it is excluded. This also keeps the
                // row 9 code below, which sets that box, from opening row 10 through this branch.
                if (e.ColumnIndex == 0 && e.RowIndex != 10)
                {
                    // An unchecked row locks and empties its value and blank flag.
                    dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = !Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[0].Value);

                    if (dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[2].Value = string.Empty;
                        dataGridView1.Rows[e.RowIndex].Cells[3].Value = false;
                    }

                    /* documentcode and receiveddate, doc status */
                    if (e.RowIndex == 6)
                    {
                        // Rows 7 and 8 follow row 6's selection. Setting their boxes raises this
                        // handler again for them, and its general branch opens their value and
                        // blank cells; the lines that follow run afterwards and lock them again.
                        // Status and date then open only through the column 2 logic, and no
                        // document field can be marked blank.
                        dataGridView1.Rows[7].Cells[0].Value = dataGridView1.Rows[6].Cells[0].Value;
                        dataGridView1.Rows[8].Cells[0].Value = dataGridView1.Rows[6].Cells[0].Value;
                        dataGridView1.Rows[7].Cells[2].ReadOnly = true;
                        dataGridView1.Rows[8].Cells[2].ReadOnly = true;
                        dataGridView1.Rows[6].Cells[3].ReadOnly = true;
                        dataGridView1.Rows[7].Cells[3].ReadOnly = true;
                        dataGridView1.Rows[8].Cells[3].ReadOnly = true;
                    }
                    else if (e.RowIndex == 9)
                    {
                        // Row 10 follows row 9. When it is unchecked, its value is emptied and
                        // locked and its editor goes back to a plain edit box until a user field
                        // is chosen again.
                        dataGridView1.Rows[10].Cells[0].Value = dataGridView1.Rows[9].Cells[0].Value;
                        if (!Convert.ToBoolean(dataGridView1.Rows[10].Cells[0].Value))
                        {
                            dataGridView1.Rows[10].Cells[2].Value = null;
                            dataGridView1.Rows[10].Cells[2].ReadOnly = true;
                            (dataGridView1.Rows[10].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
                        }
                    }
                    else if (e.RowIndex == 17)
                    {
                        // Row 17, ENROLLSTAT, can be given a value but never marked blank.
                        dataGridView1.Rows[e.RowIndex].Cells[3].ReadOnly = true;
                        if (!Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[0].Value))
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = null;
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = false;
                            dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                        }
                        else
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = false;
                        }
                    }
                    else
                    {
                        // Any other row: selecting it opens both the value and the blank flag, and
                        // unselecting it empties and locks them.
                        if (!Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[0].Value))
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = null;
                            dataGridView1.Rows[e.RowIndex].Cells[3].Value = false;
                            dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                            dataGridView1.Rows[e.RowIndex].Cells[3].ReadOnly = true;
                        }
                        else
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = false;
                            dataGridView1.Rows[e.RowIndex].Cells[3].ReadOnly = false;
                        }
                    }
                }
                else if (e.ColumnIndex == 2)
                {
                    // Choosing the blank ' ' document code empties and locks the status; any real
                    // code opens it. Value.ToString() requires a non-null value here.
                    if (e.RowIndex == 6)
                    {
                        if (dataGridView1.Rows[6].Cells[2] != null && dataGridView1.Rows[6].Cells[2].Value.ToString() == @" ")
                        {
                            dataGridView1.Rows[7].Cells[2].Value = null;
                            dataGridView1.Rows[7].Cells[2].ReadOnly = true;
                        }
                        else
                        {
                            dataGridView1.Rows[7].Cells[2].ReadOnly = false;
                        }
                    }
                    else if (e.RowIndex == 7)
                    {
                        if (dataGridView1.Rows[7].Cells[2] != null)
                        {
                            // Status R or D fills the received date with Genlib.Now, opens it and
                            // locks its blank flag. Any other status empties and locks the date
                            // and lets it be marked blank.
                            if (dataGridView1.Rows[7].Cells[2].Value != null && (dataGridView1.Rows[7].Cells[2].Value.ToString() == @"R" || dataGridView1.Rows[7].Cells[2].Value.ToString() == @"D"))
                            {
                                dataGridView1.Rows[8].Cells[2].Value = Genlib.Now;
                                dataGridView1.Rows[8].Cells[2].ReadOnly = false;
                                dataGridView1.Rows[8].Cells[3].ReadOnly = true;
                            }
                            else
                            {
                                dataGridView1.Rows[8].Cells[2].Value = null;
                                dataGridView1.Rows[8].Cells[2].ReadOnly = true;
                                dataGridView1.Rows[8].Cells[3].ReadOnly = false;
                            }
                        }
                    }
                    else if (e.RowIndex == 9)
                    {
                        if (Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[0].Value))
                        {
                            // Choosing a user field points rows 9 and 10 at
                            // tbl_A_UserDatabase.UserField and UserValue, then UpdateUserValue
                            // shapes row 10's editor for that field's type.
                            dataGridView1.Rows[10].Cells[2].ReadOnly = false;

                            dataGridView1.Rows[9].Cells[4].Value = @"tbl_A_UserDatabase.UserField";
                            dataGridView1.Rows[10].Cells[4].Value = @"tbl_A_UserDatabase.UserValue";

                            UpdateUserValue(dataGridView1.Rows[9].Cells[2], dataGridView1.Rows[10].Cells[2], dataGridView1.Rows[9].Cells[2].Value.ToString());

                            // Only a plain text value may be marked blank; dates, numbers,
                            // checkboxes and the read-only default keep the flag locked.
                            if ((dataGridView1.Rows[10].Cells[2] as DataGridViewMultiEditCell).EditControlType == DataGridViewMultiEditCell.MultiEditType.Editbox && !(dataGridView1.Rows[10].Cells[2] as DataGridViewMultiEditCell).DateEdit && !(dataGridView1.Rows[10].Cells[2] as DataGridViewMultiEditCell).Numeric)
                            {
                                dataGridView1.Rows[10].Cells[3].ReadOnly = false;
                            }
                            else
                            {
                                dataGridView1.Rows[10].Cells[3].ReadOnly = true;
                            }
                        }
                    }

                    // Entering a value unchecks the blank flag. The three handlers are detached
                    // first so this assignment does not re-enter them, and then attached again.
                    if (Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[3].Value))
                    {
                        dataGridView1.CellValueChanged -= DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp -= DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged -= DataGridView1_CurrentCellDirtyStateChanged;

                        dataGridView1.Rows[e.RowIndex].Cells[3].Value = false;

                        dataGridView1.CellValueChanged += DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp += DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged += DataGridView1_CurrentCellDirtyStateChanged;
                    }
                }
                else
                {
                    // Checking the blank flag empties the value, again with the handlers detached,
                    // so the reset is not handled as a new entry.
                    if (e.ColumnIndex == 3 && Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[3].Value))
                    {
                        dataGridView1.CellValueChanged -= DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp -= DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged -= DataGridView1_CurrentCellDirtyStateChanged;

                        dataGridView1.Rows[e.RowIndex].Cells[2].Value = null;

                        dataGridView1.CellValueChanged += DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp += DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged += DataGridView1_CurrentCellDirtyStateChanged;
                    }
                }
            }
        }

        private void DataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Clicks on the checkbox columns 0 and 3 are committed on mouse up, so
            // CellValueChanged runs at once rather than when the cell loses focus.
            if (e.ColumnIndex == 0 || e.ColumnIndex == 3)
            {
                if (e.RowIndex > -1)
                {
                    dataGridView1.EndEdit();
                }
            }
        }

        private void DataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits a dirty cell immediately, so CellValueChanged runs as each edit is made; the
            // row test passes for any row index.
            if (dataGridView1.IsCurrentCellDirty)
            {
                if (dataGridView1.CurrentCell.RowIndex >= 0 || dataGridView1.CurrentCell.RowIndex <= 17)
                {
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }

        }

        /// <summary>
        /// Prepares data for the save form and shows it modally. The first five data columns become
        /// Selected, NameL, NameF, NameM and SSNORIG, the positions Save_Changes reads (cell 4 as
        /// SSNORIG, cells 1 to 3 for the name). Five more columns hold the document and user field
        /// values the grid binds to. Returns true once the form closes, whatever its result; only
        /// OK prints the report.
        /// </summary>
        private bool RunSaveForm()
        {
            bool retVal = false;

            using (FrmMultipleEntrySave frm = new FrmMultipleEntrySave(ApplicationObjects.DataDictionary.GetText(@"B.L.GlobalMultipleEntry(1)")))
            {
                DataGridView dataGridView = frm.GetDataGridView();
                // Save_Changes runs when the form asks to save, and its e.Cancel result goes back
                // to the form.
                frm.SaveChanges += Save_Changes;
                frm.buttonHelp.Click += ButtonHelp_Click;
                dataGridView.DataBindingComplete += DataGridViewSave_DataBindingComplete;

                DataColumn col1 = new DataColumn(@"Selected", typeof(bool));
                // Every loaded record starts checked.
                col1.DefaultValue = true;
                data.Columns.Add(col1);
                data.Columns[@"Selected"].SetOrdinal(0);

                data.Columns[@"NameL"].SetOrdinal(1);
                // Name and SSN columns are read-only in the form.
                data.Columns[@"NameL"].ReadOnly = true;
                data.Columns[@"NameF"].SetOrdinal(2);
                data.Columns[@"NameF"].ReadOnly = true;
                data.Columns[@"NameM"].SetOrdinal(3);
                data.Columns[@"NameM"].ReadOnly = true;
                data.Columns[@"SSNORIG"].SetOrdinal(4);
                data.Columns[@"SSNORIG"].ReadOnly = true;

                DataColumn col2 = new DataColumn(@"DOCCODE");
                col2.Caption = ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCCODE");
                data.Columns.Add(col2);

                DataColumn col3 = new DataColumn(@"DOCSTATUS");
                col3.Caption = ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS");
                data.Columns.Add(col3);

                DataColumn col4 = new DataColumn(@"RECDATE");
                col4.Caption = ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE");
                data.Columns.Add(col4);

                DataColumn col5 = new DataColumn(@"UserField");
                col5.Caption = ApplicationObjects.DataDictionary.GetText(@"*.L.UserField");
                data.Columns.Add(col5);

                DataColumn col6 = new DataColumn(@"UserValue");
                col6.Caption = ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue");
                // UserValue is typed object so it can hold a boolean, date, number or text,
                // depending on the chosen user field.
                col6.DataType = typeof(System.Object);
                data.Columns.Add(col6);

                // The user columns brought in by Run's join are captioned 'User Value'.
                foreach (DataRow row in userDatabase.Rows)
                {
                    if (data.Columns.Contains(row[@"Caption"].ToString()))
                    {
                        data.Columns[row[@"Caption"].ToString()].Caption = @"User Value";
                    }
                }

                // The columns must exist before the form is shown; SetupSaveGrid also binds data
                // to the grid.
                SetupSaveGrid(dataGridView);

                DialogResult result = frm.ShowDialog();

                retVal = true;

                if (result == DialogResult.OK)
                {
                    PrintReport();
                }
            }

            return retVal;
        }

        /* multi-entry save grid */
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still needs to be broken out for try parse")]
        private void SetupSaveGrid(DataGridView dgv)
        {
            // Turns each checked setup row into a column of the save grid, binds data, then
            // prefills every record. Each record gets the value entered in setup, or, for document
            // fields left empty, the student's current tracking values. A column is marked Changed
            // when its setup row had a value or the blank flag, which is what Save_Changes checks
            // later. The CellValueChanged handler is attached last, so the prefill does not run
            // the save-grid change logic.
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (Convert.ToBoolean(row.Cells[0].Value))
                {
#pragma warning disable IDE0059 // Unnecessary assignment of a value
                    string colName = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);
#pragma warning restore IDE0059 // Unnecessary assignment of a value
                    DataGridViewColumn column = null;

                    // Combo rows become combo columns that share the setup cell's entry list.
                    // Other rows become multi-edit columns whose template is a clone of the setup
                    // cell, keeping its mask, dates and bounds.
                    if (row.Cells[2].EditType == typeof(GComboBox))
                    {
                        column = new DataGridViewGComboBoxColumn();
                        (column as DataGridViewGComboBoxColumn).CellTemplate = new DataGridViewGComboBoxCell();
                        (column as DataGridViewGComboBoxColumn).DataSource = (row.Cells[2] as DataGridViewMultiEditCell).DataSource;

                        /* remove the blank row in the enrollstat since they need to use enrollstat code */
                        if (column.Tag == null || string.IsNullOrWhiteSpace(column.Tag.ToString()))
                        {
                            // The column is new, so its Tag is still unset and only the label
                            // decides. The label text 'Enrollment Status' is compared directly;
                            // when the list's first entry has an empty Value, that entry is
                            // deleted and the loop breaks right after, so only row 0 is ever
                            // looked at.
                            if (row.Cells[1].Value.ToString() == "Enrollment Status")
                            {
                                foreach (DataRow dRow in ((DataTable)(column as DataGridViewGComboBoxColumn).DataSource).Rows)
                                {
                                    if (((DataTable)(column as DataGridViewGComboBoxColumn).DataSource).Rows[0][@"Value"].ToString().Equals(string.Empty))
                                    {
                                        ((DataTable)(column as DataGridViewGComboBoxColumn).DataSource).Rows[0].Delete();
                                        break;
                                    }
                                }
                            }
                        }

                        (column as DataGridViewGComboBoxColumn).ValueMember = (row.Cells[2] as DataGridViewMultiEditCell).ValueMember;
                        (column as DataGridViewGComboBoxColumn).DisplayMember = (row.Cells[2] as DataGridViewMultiEditCell).DisplayMember;
                        (column as DataGridViewGComboBoxColumn).ToolTipMember = (row.Cells[2] as DataGridViewMultiEditCell).ToolTipMember;
                        (column as DataGridViewGComboBoxColumn).ReadOnly = ((DataGridViewMultiEditCell)row.Cells[2]).ReadOnly;
                        // A value or the blank flag marks the column Changed from the start.
                        if (Convert.ToBoolean(row.Cells[3].Value) || (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                        {
                            (column as DataGridViewGComboBoxColumn).Changed = true;
                        }
                    }
                    else
                    {
                        column = new DataGridViewMultiEditColumn();
                        (column as DataGridViewMultiEditColumn).CellTemplate = (row.Cells[2]).Clone() as DataGridViewMultiEditCell;
                        // Same rule for multi-edit columns: a value or the blank flag marks them
                        // Changed.
                        if (Convert.ToBoolean(row.Cells[3].Value) || (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                        {
                            (column as DataGridViewMultiEditColumn).Changed = true;
                        }

                    }

                    // The Tag carries the 'table.field' name that Save_Changes splits.
                    column.Tag = row.Cells[4].Value.ToString();

                    // Rows with no table name are named from their label. 'User Value' becomes the
                    // AllValues column, which blanks every user field; 'User Field' binds to
                    // UserField; any other label becomes the column name.
                    if (column.Tag == null || string.IsNullOrWhiteSpace(column.Tag.ToString()))
                    {
                        if (row.Cells[1].Value.ToString() == @"User Value")
                        {
                            column.Tag = @"tbl_A_UserDatabase.AllValues";
                            column.Name = @"UserValue";
                            column.DataPropertyName = @"UserValue";
                        }
                        else if (row.Cells[1].Value.ToString() == @"User Field")
                        {
                            column.Name = @"UserField";
                            column.DataPropertyName = @"UserField";
                        }
                        else
                        {
                            column.Name = row.Cells[1].Value.ToString();
                        }
                    }
                    else
                    {
                        // Otherwise the column binds to the field after the first dot, and its
                        // Name matches that field, so record cells can be found by colName.
                        column.DataPropertyName = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);
                        column.Name = string.IsNullOrWhiteSpace(column.DataPropertyName) ? row.Cells[1].Value.ToString() : column.DataPropertyName;
                    }

                    column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                    // The header text comes from the data column's caption when the names match.
                    if (data.Columns.Contains(column.Name))
                    {
                        column.HeaderText = data.Columns[column.Name].Caption;
                    }

                    // Choosing a user field is not itself a change to save.
                    if (column.Name == @"UserField")
                    {
                        ((DataGridViewGComboBoxColumn)column).Changed = false;
                    }

                    dgv.Columns.Add(column);
                }
            }

            // Binding happens after all columns exist; the prefill below works on the bound rows.
            dgv.DataSource = data;

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (Convert.ToBoolean(row.Cells[0].Value))
                {
                    // colName is the part after the first dot. For example
                    // 'tbl_A_Demographic.PELLSTAT' gives 'PELLSTAT'; without a dot, IndexOf gives
                    // -1 and the whole text is kept.
                    string colName = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);

                    foreach (DataGridViewRow dRow in dgv.Rows)
                    {
                        // A setup row with a value or a blank flag pushes it into every record.
                        if (Convert.ToBoolean(row.Cells[3].Value) || (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                        {
                            if (Convert.ToBoolean(row.Cells[3].Value))
                            {
                                if (!string.IsNullOrWhiteSpace(colName))
                                {
                                    // The blank flag writes DBNull into the record's column.
                                    dRow.Cells[colName].Value = DBNull.Value;
                                }
                            }
                            else if (dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserField"))
                            {
                                // A chosen user field is copied, and the record's UserValue cell
                                // is reshaped for that field. If several columns carry the
                                // UserValue header, the last one found is used.
                                dRow.Cells[colName].Value = row.Cells[2].Value;
                                int colIndex = 0;
                                foreach (DataGridViewColumn col in dgv.Columns)
                                {
                                    if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"))
                                    {
                                        colIndex = col.Index;
                                    }
                                }
                                UpdateUserValue(dRow.Cells[colName], dRow.Cells[colIndex], dRow.Cells[colName].Value.ToString());
                            }
                            else if (dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"))
                            {
                                // Booleans are converted, so a checkbox cell receives a bool.
                                if (row.Cells[2].Value.GetType() == typeof(System.Boolean))
                                {
                                    (dRow.Cells[colName] as DataGridViewMultiEditCell).Value = Convert.ToBoolean(row.Cells[2].Value);
                                }
                                else
                                {
                                    (dRow.Cells[colName] as DataGridViewMultiEditCell).Value = row.Cells[2].Value;
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(colName))
                            {
                                dRow.Cells[colName].Value = row.Cells[2].Value;
                            }
                        }
                        else
                        {
                            /* set docstatus to readonly and blank if DOCCODE field is left blank */
                            if (!string.IsNullOrWhiteSpace(colName) && dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"B.F.DocumentCode"))
                            {
                                // With no document code given, each record's status cell is
                                // locked.
                                foreach (DataGridViewColumn col in dgv.Columns)
                                {
                                    if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"))
                                    {
                                        dRow.Cells[col.Index].ReadOnly = true;
                                        break;
                                    }
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(colName) && dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"))
                            {
                                /* load document status if based on docCode and SSN */
                                if (row.Cells[2].Value == null || (row.Cells[2].Value != null && string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                                {
                                    // With no status given, each record shows its current status
                                    // from the docTracking snapshot for its SSNORIG and the code
                                    // in its document code cell.
                                    string docCode = string.Empty;
                                    foreach (DataGridViewColumn col in dgv.Columns)
                                    {
                                        if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCCODE"))
                                        {
                                            docCode = dRow.Cells[col.Index].Value.ToString();
                                            break;
                                        }
                                    }

                                    foreach (DataRow origRow in docTracking.Select(string.Format("SSNORIG = '{0}' and DOCCODE = '{1}'", dRow.Cells[4].Value.ToString(), docCode)))
                                    {
                                        dRow.Cells[colName].Value = origRow[@"DOCSTATUS"];
                                    }
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(colName) && dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"))
                            {
                                /* load received date if based on docCode and SSN */
                                if (row.Cells[2].Value == null || (row.Cells[2].Value != null && string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                                {
                                    // Same lookup for the received date, shown without its time; a
                                    // stored DBNull leaves the cell as it was.
                                    string docCode = string.Empty;
                                    foreach (DataGridViewColumn col in dgv.Columns)
                                    {
                                        if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCCODE"))
                                        {
                                            docCode = dRow.Cells[col.Index].Value.ToString();
                                            break;
                                        }
                                    }

                                    foreach (DataRow origRow in docTracking.Select(string.Format("SSNORIG = '{0}' and DOCCODE = '{1}'", dRow.Cells[4].Value.ToString(), docCode)))
                                    {
                                        if (origRow[@"RECDATE"] != DBNull.Value)
                                        {
                                            dRow.Cells[colName].Value = Convert.ToDateTime(origRow[@"RECDATE"]).Date;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            dgv.CellValueChanged += DataGridViewSave_CellValueChanged;
        }

        /* multi-entry save button_help click - override help function */
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Passes help id 5002 for this module, where DisplayHelp passes 5001.
            Genlib.ShowHelp(this, GlobalModule.Instance.IdentityCode, 5002);
        }

        /* multi-entry save screen */
        private void DataGridViewSave_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // On a Reset binding notification, re-applies the per-record setup SetupSaveGrid did:
            // user value cells reshaped for the chosen field, user values copied in, and status
            // cells locked where no document code was given. Other list changes are ignored.
            if (e.ListChangedType == ListChangedType.Reset)
            {
                DataGridView senderGrid = sender as DataGridView;

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (Convert.ToBoolean(row.Cells[0].Value))
                    {
                        // Same colName split as in SetupSaveGrid.
                        string colName = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);

                        foreach (DataGridViewRow dRow in senderGrid.Rows)
                        {
                            if (Convert.ToBoolean(row.Cells[3].Value) || (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                            {
                                // Rows marked blank need nothing here.
                                if (!Convert.ToBoolean(row.Cells[3].Value))
                                {
                                    if (dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserField"))
                                    {
                                        // Unlike SetupSaveGrid, this search stops at the first
                                        // UserValue header.
                                        int colIndex = 0;
                                        foreach (DataGridViewColumn col in senderGrid.Columns)
                                        {
                                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"))
                                            {
                                                colIndex = col.Index;
                                                break;
                                            }
                                        }
                                        UpdateUserValue(dRow.Cells[colName], dRow.Cells[colIndex], dRow.Cells[colName].Value.ToString());
                                    }
                                    else if (dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"))
                                    {
                                        if (row.Cells[2].Value.GetType() == typeof(System.Boolean))
                                        {
                                            (dRow.Cells[colName] as DataGridViewMultiEditCell).Value = Convert.ToBoolean(row.Cells[2].Value);
                                        }
                                        else
                                        {
                                            (dRow.Cells[colName] as DataGridViewMultiEditCell).Value = row.Cells[2].Value;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                /* set docstatus to readonly and blank if DOCCODE field is left blank */
                                if (!string.IsNullOrWhiteSpace(colName) && dRow.Cells[colName].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"B.F.DocumentCode"))
                                {
                                    // With no document code, the first status column of each
                                    // record is locked.
                                    int colIndex = 0;
                                    foreach (DataGridViewColumn col in senderGrid.Columns)
                                    {
                                        if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"))
                                        {
                                            colIndex = col.Index;
                                            break;
                                        }
                                    }

                                    dRow.Cells[colIndex].ReadOnly = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to save-grid edits according to the column header, adjusting dependent cells in
        /// the same record. The edited cell is then marked Changed unless its branch cleared
        /// valueChanged, and cells under any other header are simply marked Changed.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Still needs to be broken out for try parse")]
        private void DataGridViewSave_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                DataGridView senderGrid = sender as DataGridView;
                bool valueChanged = true;

                // A new user field reshapes the UserValue cell and loads the student's current
                // value for that field from data, found by SSNORIG in cell 4; that loaded value is
                // not a change. Choosing the blank field instead marks the value as changed to
                // DBNull.
                if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserField"))
                {
                    foreach (DataGridViewColumn col in senderGrid.Columns)
                    {
                        if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"))
                        {
                            UpdateUserValue(senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex], senderGrid.Rows[e.RowIndex].Cells[col.Index], senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());

                            if (!string.IsNullOrWhiteSpace(senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()))
                            {
                                // Reads the data column named by the caption, one of the user
                                // columns Run selected. If no row has this SSN, the [0] index
                                // throws.
                                senderGrid.Rows[e.RowIndex].Cells[col.Index].Value = data.Select(string.Format("SSNORIG = {0}", senderGrid.Rows[e.RowIndex].Cells[4].Value.ToString()))[0][senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()];
                                (senderGrid.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = false;
                                senderGrid.Rows[e.RowIndex].Cells[col.Index].OwningColumn.Tag = @"tbl_A_UserDatabase.UserValue";
                            }
                            else
                            {
                                (senderGrid.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = true;
                                (senderGrid.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Value = DBNull.Value;
                            }
                        }
                    }
                }
                else if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.L.UserValue"))
                {
                    /* a user value needs no extra handling */
                }
                else if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"B.F.DocumentCode"))
                {
                    // Choosing the blank ' ' code undoes the document edit: the code is not marked
                    // changed, and status and received date are emptied and unmarked.
                    if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() == @" ")
                    {
                        (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewGComboBoxCell).Changed = false;

                        int colIndex = 0;
                        foreach (DataGridViewColumn col in senderGrid.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"))
                            {
                                colIndex = col.Index;
                            }
                        }

                        senderGrid.Rows[e.RowIndex].Cells[colIndex].Value = null;
                        senderGrid.Rows[e.RowIndex].Cells[colIndex].ReadOnly = true;
                        (senderGrid.Rows[e.RowIndex].Cells[colIndex] as DataGridViewGComboBoxCell).Changed = false;

                        foreach (DataGridViewColumn col in senderGrid.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"))
                            {
                                colIndex = col.Index;
                            }
                        }

                        senderGrid.Rows[e.RowIndex].Cells[colIndex].Value = null;
                        (senderGrid.Rows[e.RowIndex].Cells[colIndex] as DataGridViewMultiEditCell).Changed = false;

                        /* set to refresh the datadridview */
                        senderGrid.CurrentCell = senderGrid.Rows[e.RowIndex].Cells[colIndex];
                        senderGrid.CurrentCell = senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];

                        valueChanged = false;
                    }
                    else
                    {
                        int colIndex = 0;
                        foreach (DataGridViewColumn col in senderGrid.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"))
                            {
                                colIndex = col.Index;
                            }
                        }

                        // A real code opens the status and sets an empty one to 'N', the same
                        // default Save_Changes uses when inserting.
                        senderGrid.Rows[e.RowIndex].Cells[colIndex].ReadOnly = false;
                        if (senderGrid.Rows[e.RowIndex].Cells[colIndex].Value == null || (senderGrid.Rows[e.RowIndex].Cells[colIndex].Value != null && string.IsNullOrWhiteSpace(senderGrid.Rows[e.RowIndex].Cells[colIndex].Value.ToString())))
                        {
                            senderGrid.Rows[e.RowIndex].Cells[colIndex].Value = @"N";
                        }
                    }
                }
                else if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"B.F.ENROLLSTAT"))
                {
                    // An empty enrollment status is refused: the cell is not marked changed and is
                    // selected so the user can correct it.
                    if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().Equals(string.Empty))
                    {
                        valueChanged = false;
                        ApplicationObjects.DataDictionary.MessageBox(@"*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                        senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                    }
                }
                else if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCSTATUS"))
                {
                    // Status R or D sets the received date to today's date and opens it; any other
                    // status empties and locks it. The date is marked changed in both cases.
                    if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() == @"R" || senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() == @"D")
                    {
                        foreach (DataGridViewColumn col in senderGrid.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"))
                            {
                                senderGrid.Rows[e.RowIndex].Cells[col.Index].Value = Genlib.Now.Date;
                                senderGrid.Rows[e.RowIndex].Cells[col.Index].ReadOnly = false;
                                (senderGrid.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = true;
                            }
                        }
                    }
                    else
                    {
                        foreach (DataGridViewColumn col in senderGrid.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText(@"*.F.DOCTRACKINGDOCRECEIVEDDATE"))
                            {
                                senderGrid.Rows[e.RowIndex].Cells[col.Index].Value = null;
                                senderGrid.Rows[e.RowIndex].Cells[col.Index].ReadOnly = true;
                                (senderGrid.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = true;
                            }
                        }
                    }
                }

                if (valueChanged)
                {
                    // Exact type checks, so only these two cell classes are marked. Changed is
                    // what Save_Changes reads when choosing records and columns.
                    if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].GetType() == typeof(DataGridViewGComboBoxCell))
                    {
                        (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewGComboBoxCell).Changed = true;
                    }
                    else if (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].GetType() == typeof(DataGridViewMultiEditCell))
                    {
                        (senderGrid.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewMultiEditCell).Changed = true;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
