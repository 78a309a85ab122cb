/*
 * Implements a batch edit screen for packaging student records. The user picks fields and new
 * values in dataGridView1; a second grid in FrmMultipleEntrySave then shows one row per student
 * with those fields prefilled, and confirmed changes are written student by student through
 * PkgDomain. The constructor loads lookup tables (GetData) before adding the 26 field rows
 * (SetupGrid), because several combo cells bind to those tables. Run reloads the student,
 * term-definition and fund tables, applies any Filter chosen in ShowSelectionCriteria, and opens
 * the save form through RunSaveForm and SetupSaveGrid. The save form's SaveChanges event runs
 * Save_Changes, whose counters and errors PrintReport turns into a report sent out by
 * OutputReport.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Entry
{
    /// <summary>
    /// Provides multiple packaging entry.
    /// </summary>
    public class PackagingMultipleEntry : MultipleEntry
    {
        /// <summary>
        /// The query
        /// </summary>
        private PackagingQuery query = new PackagingQuery();

        /// <summary>
        /// The data
        /// </summary>
        private DataTable data;

        /// <summary>
        /// The terms
        /// </summary>
        private DataTable terms = new DataTable();

        /// <summary>
        /// The budgets
        /// </summary>
        private DataTable budgets = new DataTable();

        /// <summary>
        /// The sap
        /// </summary>
        private DataTable sap = new DataTable();

        /// <summary>
        /// The funds
        /// </summary>
        private DataTable funds = new DataTable();

        /// <summary>
        /// The term definition
        /// </summary>
        private DataTable termDefinition = new DataTable();

        /// <summary>
        /// The term definitions
        /// </summary>
        private int termDefinitions = 5;

        /// <summary>
        /// The students term definition
        /// </summary>
        private DataTable studentTermDef = new DataTable();

        /// <summary>
        /// The student fund
        /// </summary>
        private DataTable studentFund = new DataTable();

        /// <summary>
        /// The domain
        /// </summary>
        private PkgDomain domain = new PkgDomain(PkgDomain.Mode.Batch);

        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingMultipleEntry"/> class.
        /// </summary>
        public PackagingMultipleEntry()
        {
            // Name is also the title passed to FrmProgressBar in Save_Changes, so the progress
            // window carries the same dictionary text as the form.
            this.Name = ApplicationObjects.DataDictionary.GetText("P.L.PackagingMultipleEntry");
            // At this point the field grid has no rows yet; SetupGrid calls InitAllFields again
            // once all 26 field rows exist.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // GetData must run before SetupGrid. The AY profile, budget, SAP and fund combo cells
            // bind directly to the terms, budgets, sap and funds tables that it fills, and the
            // enrollment-row rule counts rows in termDefinition.
            this.GetData();
            // SetupGrid fixes the row order that the event handlers rely on by index: 0 AY
            // profile, 10 award letter, 11 award letter date, 14 to 18 term enrollments, 19 fund
            // code, 20 DEC, 21 REV.
            this.SetupGrid();

            // SortOptions only supplies the choices. Run reads the chosen SortOption and sorts by
            // SSNORIG when it equals "SSN", and by NAMEL for any other value.
            this.SortOptions = ApplicationObjects.DataDictionary.GetEntryList("Sort_LastName_SSN", DataDictionaryEnum.DDElementType.FT, "*");

            // hook events.
            this.dataGridView1.CellValueChanged += this.DataGridView1_CellValueChanged;
            // The handlers are hooked only after SetupGrid. As a result, values assigned while the
            // rows are built, such as the REV and STUDENTPELLCOA cells cleared for numeric entry,
            // never reach DataGridView1_CellValueChanged.
            this.dataGridView1.CellMouseUp += this.DataGridView1_CellMouseUp;
            // Committing on every dirty state makes CellValueChanged fire as soon as a checkbox or
            // combo value is picked, not when the cell loses focus. The cross-row rules in
            // DataGridView1_CellValueChanged depend on that immediate firing.
            this.dataGridView1.CurrentCellDirtyStateChanged += this.DataGridView1_CurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Run()
        {
            // result stays false when no student rows survive loading and filtering. Otherwise it
            // takes RunSaveForm's value, which is true once the save form has been shown.
            bool result = false;

            // primary data load.
            this.data = new DataTable("tbl_P_Student");
            // One connection and one command serve all three loads; each query replaces the
            // previous CommandText before it runs.
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The inner join keeps only students that also have a demographic row.
                    // DISTINCT removes rows that are identical in every selected column, not rows
                    // that merely share an SSNORIG.
                    cmd.CommandText =
                        "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.AYPROFILE, tbl_P_Student.HOUSEPLAN, tbl_A_Demographic.DEPENDENCYSTATUS, tbl_P_Student.DEFAULTSTATUS," +
                        "tbl_A_Demographic.STATELEGAL, tbl_P_Student.YRCOLL, tbl_P_Student.BUDCODE, tbl_P_Student.SAP, tbl_P_Student.PKGRSLT, tbl_P_Student.AWARDLTR, " +
                        "tbl_P_Student.AWARDLTRDATE, tbl_P_Student.NEXTBATCH, tbl_P_Student.BARRBASED, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM, " +
                        "tbl_P_Student.PELLCOA, tbl_P_Student.PARSTLEGAL, tbl_P_Student.PELL_ELIGIBLE, tbl_P_Student.INTWORKSTUDY, tbl_P_Student.INTLOAN, tbl_P_Student.PKGSTAT, " +
                        "tbl_P_Student.NAMEID, tbl_P_Student.TRANS " +
                        " FROM tbl_P_Student inner join tbl_A_Demographic on tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG";

                    // Load reads the reader to its end and builds the columns from the result set,
                    // so data's schema is exactly the selected column list.
                    this.data.Load(cmd.ExecuteReader());

                    // The joined result mixes demographic and student columns. It is therefore
                    // prepared twice: once with the "B" prefix for tbl_A_Demographic, and once
                    // with the "P" prefix for tbl_P_Student.
                    ApplicationObjects.DataDictionary.PrepDataTable(this.data, "B", new string[] { "tbl_A_Demographic" });
                    ApplicationObjects.DataDictionary.PrepDataTable(this.data, "P", new string[] { "tbl_P_Student" });

                    // Only the DefaultView is sorted; the table's own row order stays as the query
                    // returned it. For example, a SortOption of "SSN" sorts on SSNORIG, while null
                    // or any other text sorts on NAMEL.
                    this.data.DefaultView.Sort = (this.SortOption == "SSN" ? "SSNORIG" : "NAMEL");
                    // Setting the key after the load makes ADO.NET check uniqueness, so two rows
                    // with the same SSNORIG make this assignment throw. The later
                    // data.Select("SSNORIG = ...") lookups in SetupSaveGrid therefore see one row
                    // per student.
                    this.data.PrimaryKey = new DataColumn[] { this.data.Columns["SSNORIG"] };


                    // The same command object is reused for the next query. Parameters are emptied
                    // before each reuse and the text is replaced.
                    cmd.Parameters.Clear();
                    // Term-definition rows are per student, NAMEID, TRANS and TERM. SetupSaveGrid
                    // and DataGridViewSave_DataBindingComplete find a student's n-th term by
                    // counting these rows in TERM order.
                    cmd.CommandText = "select [SSNORIG], [NAMEID], [TRANS], [TERM], [ENROLLDESC] from tbl_P_StudentTermDef";

                    // On a later Run, Clear drops the rows but keeps the columns and primary key
                    // from the earlier load, so Load fills the same schema again. A null field
                    // gets a fresh table.
                    if (this.studentTermDef == null)
                        this.studentTermDef = new DataTable();
                    else
                        this.studentTermDef.Clear();

                    // Loading into a table that already has a primary key merges rows by key.
                    // After Clear there are no rows to merge with, so every row loaded is new.
                    this.studentTermDef.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(this.studentTermDef, "P", new string[] { "tbl_P_StudentTermDef" });

                    this.studentTermDef.DefaultView.Sort = "SSNORIG, NAMEID, TRANS, TERM";
                    // The composite key is set after loading, so a repeated
                    // SSNORIG/NAMEID/TRANS/TERM combination in the result makes this line throw.
                    this.studentTermDef.PrimaryKey = new DataColumn[] { this.studentTermDef.Columns["SSNORIG"], this.studentTermDef.Columns["NAMEID"], this.studentTermDef.Columns["TRANS"], this.studentTermDef.Columns["TERM"] };

                    cmd.Parameters.Clear();
                    // Fund rows hold CODE, DEC and REV per student record. SetupSaveGrid uses them
                    // to prefill the save grid's CODE, DEC and REV columns when no new value was
                    // chosen.
                    cmd.CommandText = "select [SSNORIG], [NAMEID], [TRANS], [CODE], [DEC], [REV] from tbl_P_StudentFund";

                    // Same reuse rule as studentTermDef: rows are cleared but the schema and key
                    // stay for the reload.
                    if (this.studentFund == null)
                        this.studentFund = new DataTable();
                    else
                        this.studentFund.Clear();

                    this.studentFund.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(this.studentFund, "P", new string[] { "tbl_P_StudentFund" });

                    this.studentFund.DefaultView.Sort = "SSNORIG, NAMEID, TRANS, CODE";
                    // The key covers SSNORIG, NAMEID, TRANS and CODE, so one student record can
                    // have several fund rows with different codes.
                    this.studentFund.PrimaryKey = new DataColumn[] { this.studentFund.Columns["SSNORIG"], this.studentFund.Columns["NAMEID"], this.studentFund.Columns["TRANS"], this.studentFund.Columns["CODE"] };
                }
            }

            // handle filter if supplied.
            if (this.Filter != null)
            {
                // A fresh PackagingQuery performs the three merges, while this.query only verifies
                // the filter table against the demographic record type first.
                PackagingQuery filterQuery = new PackagingQuery();
                this.query.VerifyMergeTable(this.Filter, QueryBase.RecordType.Demographic);

                // Each of the three tables is replaced by the merge result, so from here on data,
                // studentTermDef and studentFund may be different objects from those loaded above.
                this.data = filterQuery.Merge(this.Filter, this.data);
                this.studentTermDef = filterQuery.Merge(this.Filter, this.studentTermDef);
                this.studentFund = filterQuery.Merge(this.Filter, this.studentFund);
            }


            // A null table and an empty one are handled the same way: a message is shown, the save
            // form is not opened and Run returns false.
            if (this.data == null || this.data.Rows.Count == 0)
            {
                // no data.
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // AcceptChanges marks every loaded row as unchanged. Edits later made through the
                // save grid therefore show up as modifications against this baseline.
                data.AcceptChanges();
                // RunSaveForm adds columns to data before binding it. Because Run builds a new
                // data table on each call, those added columns cannot clash with an earlier run.
                result = this.RunSaveForm();
            }

            return result;
        }

        /// <summary>
        /// Shows the selection criteria.
        /// </summary>
        public override void ShowSelectionCriteria()
        {
            // The dialog works on this.query with the Student record type. The third argument is
            // passed through unchanged, as it is in RunQuery below.
            using (FrmSelectionCriteria dialog = new FrmSelectionCriteria(this.query, QueryBase.RecordType.Student, true))
            {
                // When the user browses records, the dialog raises BrowseData; Frm_BrowseData
                // answers by loading the browse table from the database.
                dialog.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(this.Frm_BrowseData);

                // A cancelled dialog leaves Filter exactly as it was before.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = dialog.SelectedRecords;

                    // Selected records take priority. A saved query runs only when no records were
                    // picked but a query title was chosen. If neither is given, Filter becomes
                    // null and Run then loads every student from the join.
                    if (this.Filter == null && !string.IsNullOrEmpty(dialog.QueryTitle))
                    {
                        this.Filter = query.RunQuery(dialog.QueryTitle, QueryBase.RecordType.Student, true);
                    }
                }
            }
        }

        /// <summary>
        /// Locks the form
        /// </summary>
        /// <returns>true if able to lock.</returns>
        public override bool Lock()
        {
            // The process ID ties each table lock to this form, which is what
            // ReleaseAllRecordLocks frees later.
            var currentID = ApplicationObjects.RecordLock.ControlToProcessID(this);

            // An existing lock short-circuits the whole test. Otherwise the three tables are
            // locked in this order and && stops at the first failure. For example, if
            // tbl_P_StudentAwardTerms is already locked elsewhere, tbl_P_StudentFund is never
            // attempted.
            if (!(this.IsLocked || (ApplicationObjects.RecordLock.LockTable(currentID, "tbl_P_Student", true) && 
                                    ApplicationObjects.RecordLock.LockTable(currentID, "tbl_P_StudentAwardTerms", true) &&
                                    ApplicationObjects.RecordLock.LockTable(currentID, "tbl_P_StudentFund", true))))
            {
                // Any table locked before the failure is released here, so a failed attempt never
                // keeps a partial set of locks.
                this.ReleaseAllRecordLocks();
                // The user ID is filled only when the current principal is a SecurityAccess;
                // otherwise the null-conditional passes null into the message.
                ApplicationObjects.DataDictionary.MessageBox("*.M.DBTableInUseMultiEntry", new object[] { (Thread.CurrentPrincipal as SecurityAccess)?.UserId }, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                this.IsLocked = true;
            }

            // The result is true when the form was already locked or when all three locks were
            // taken in this call.
            return this.IsLocked;
        }

        /// <summary>
        /// Unlocks the form.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if it unlocked; otherwise, <c>false</c>.
        /// </returns>
        public override bool Unlock()
        {
            // Frees every record lock the form holds, including those taken in Lock, before the
            // flag is cleared.
            this.ReleaseAllRecordLocks();
            this.IsLocked = false;

            // The returned value is the flag that was just cleared.
            return this.IsLocked;
        }

        /// <summary>
        /// Displays the help.
        /// </summary>
        public override void DisplayHelp()
        {
            // Help for the field-selection form. The save form's help button goes through
            // ButtonHelp_Click, which asks for a different topic number.
            Genlib.ShowHelp(this.GetInterface(), PackagingModule.Instance.IdentityCode, 5001);
        }

        /// <summary>
        /// Outputs the report.
        /// </summary>
        /// <param name="engine">The engine.</param>
        protected override void OutputReport(IReportEngine engine)
        {
            // Only these three targets produce output; any other OutputTo value leaves the
            // generated report unused.
            switch (this.OutputTo)
            {
                case PrintingEnum.PrinterOutputOptions.Printer:
                    engine.Print(null);
                    break;
                case PrintingEnum.PrinterOutputOptions.Screen:
                    // A GUID name in the temp folder gives every preview its own file, such as
                    // <temp>\<guid>.pdf, so repeated previews never overwrite each other.
                    string tempPDF = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid(), @".pdf"));
                    // Preview copies are saved with an empty password; only the File target uses
                    // ReportPassword.
                    engine.Save(tempPDF, string.Empty);
                    PackagingModule.Instance.ParentApplication.PrintPreview(tempPDF);
                    break;
                case PrintingEnum.PrinterOutputOptions.File:
                    // File output writes to the user-chosen ReportFile, protected with
                    // ReportPassword.
                    engine.Save(this.ReportFile, this.ReportPassword);
                    break;
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        private void GetData()
        {
            // All five lookup tables share this connection and command; each section replaces
            // CommandText before it loads.
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // terms
                    cmd.CommandText = "select [Code], [Title] from tbl_P_Term";

                    // terms supplies the AY profile combo choices in SetupGrid, with Code as the
                    // value and Title as the tooltip.
                    this.terms.Load(cmd.ExecuteReader());

                    // The lookup is prepared under the "P" prefix with its own table name, like
                    // the other packaging lookups below.
                    ApplicationObjects.DataDictionary.PrepDataTable(this.terms, "P", new string[] { "tbl_P_Term" });

                    // DataTable finds columns without regard to case when there is no exact match,
                    // so "CODE" here resolves to the loaded Code column.
                    this.terms.DefaultView.Sort = "CODE";
                    // The key is set before the blank row is added, so that row goes through the
                    // unique check. A table that already held a code of a single space would throw
                    // on Add.
                    this.terms.PrimaryKey = new DataColumn[] { this.terms.Columns["CODE"] };

                    // The " " code labelled Blank lets the combo offer an empty choice. For
                    // ordinary fields, Save_Changes turns whitespace-only strings into DBNull
                    // before they are written.
                    DataRow row = this.terms.NewRow();
                    row["CODE"] = " ";
                    row["Title"] = "Blank";
                    this.terms.Rows.Add(row);

                    // budgets
                    cmd.CommandText = "select [Code], [Title] from tbl_P_Budget";

                    // budgets feeds the budget code combo; its ValueMember "CODE" matches the Code
                    // column regardless of case.
                    this.budgets.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(this.budgets, "B", new string[] { "tbl_A_Document" });

                    this.budgets.DefaultView.Sort = "Code";
                    this.budgets.PrimaryKey = new DataColumn[] { this.budgets.Columns["Code"] };

                    // Same blank-entry pattern as terms, added after the key so it is checked
                    // against the loaded codes.
                    row = this.budgets.NewRow();
                    row["Code"] = " ";
                    row["Title"] = "Blank";
                    this.budgets.Rows.Add(row);

                    // sap
                    cmd.CommandText = "select [SAPCode], [Description] from tbl_P_SAP";

                    // sap is keyed on SAPCode and feeds the SAP combo, whose ValueMember "SAPCODE"
                    // resolves to it regardless of case.
                    this.sap.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(this.sap, "P", new string[] { "tbl_P_SAP" });

                    this.sap.DefaultView.Sort = "SAPCode";
                    this.sap.PrimaryKey = new DataColumn[] { this.sap.Columns["SAPCode"] };

                    // This table has no Title column, so the Blank label goes into Description,
                    // the column the combo uses for tooltips.
                    row = this.sap.NewRow();
                    row["SAPCode"] = " ";
                    row["Description"] = "Blank";
                    this.sap.Rows.Add(row);

                    // funds
                    cmd.CommandText = "select [Code], [Title], [CurrBalance] from tbl_P_Fund where AIDTYPE <> 'F'";

                    // Only funds whose AIDTYPE is not 'F' are offered in the fund code combo.
                    // CurrBalance is loaded, but the combo shows only Code, with Title as the
                    // tooltip.
                    this.funds.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(this.funds, "P", new string[] { "tbl_P_Fund" });

                    this.funds.DefaultView.Sort = "Code";
                    this.funds.PrimaryKey = new DataColumn[] { this.funds.Columns["Code"] };

                    // The blank code lets the user choose no fund. In the save grid, a blank code
                    // clears and locks the DEC and REV cells.
                    row = this.funds.NewRow();
                    row["Code"] = " ";
                    row["Title"] = "Blank";
                    this.funds.Rows.Add(row);

                    // term definition
                    cmd.CommandText = "select [Code], [Sequence] from tbl_P_TermDefinition";

                    // termDefinition gets no blank row because it is never bound to a combo. It is
                    // only counted: the number of rows sharing a Code is how many enrollment rows
                    // an AY profile enables.
                    this.termDefinition.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(this.termDefinition, "P", new string[] { "tbl_P_TermDefinition" });

                    this.termDefinition.DefaultView.Sort = "Code, Sequence";
                    // The key on Code and Sequence allows several definitions per profile code,
                    // one per sequence number.
                    this.termDefinition.PrimaryKey = new DataColumn[] { this.termDefinition.Columns["Code"], this.termDefinition.Columns["Sequence"] };
                }
            }
        }

        /// <summary>
        /// Setups the grid.
        /// </summary>
        private void SetupGrid()
        {
            // setup grid.
            this.dataGridView1.AllowUserToAddRows = false;

            // Only the first four column headers are centred. The fifth cell of each field row
            // holds the table-qualified name that later code splits at the first '.'.
            this.dataGridView1.Columns[0].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridView1.Columns[1].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.dataGridView1.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // Each Rows.Add below passes five cells: select flag, label, new value (a
            // DataGridViewMultiEditCell whose edit mode is set per row), the column-3 flag, and
            // the table.field name. Checkbox rows start the value cell at false; all other rows
            // start it at an empty string.
            this.dataGridView1.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // assessment year profile
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.AYPROFILE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.AYPROFILE"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.AYPROFILE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = this.terms;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "CODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "CODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Title";

            // housing plan.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.HOUSE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.HOUSE"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.HOUSE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("HOUSE", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // In the housing list, entries whose Value is empty become DBNull, so choosing the
            // blank entry stores DBNull instead of an empty string.
            foreach (DataRow row in ((this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource as DataTable).Rows)
            {
                if (row["Value"] == null || (row["Value"] != null && row["Value"].ToString() == string.Empty))
                {
                    // The entry is edited in place in the table returned by GetEntryList, which is
                    // the same object the cell's DataSource refers to.
                    row["Value"] = DBNull.Value;
                }
            }

            // dependency status
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("B.F.DEPENDENCYSTATUS"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("B.F.DEPENDENCYSTATUS"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "B.F.DEPENDENCYSTATUS";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("DEPENDENCYSTATUS", DataDictionaryEnum.DDElementType.PF, "B");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Default status row (index 3); its list comes from this module's PF entries.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.DEFAULTSTATUS"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.DEFAULTSTATUS"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.DEFAULTSTATUS";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("DEFAULTSTATUS", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // State legal row (index 4). Like dependency status, it reads its list from the "B"
            // entries because both are demographic fields.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("B.F.STATELEGAL"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("B.F.STATELEGAL"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "B.F.STATELEGAL";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("STATELEGAL", DataDictionaryEnum.DDElementType.PF, "B");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Parent state legal row (index 5). Selecting it unlocks its column-3 flag, as
            // DataGridView1_CellValueChanged does for rows 5, 8, 11, 24 and 25.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.PARSTLEGAL"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.PARSTLEGAL"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.PARSTLEGAL";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("PARSTLEGAL", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Year-in-college row (index 6). If the combo later passes null for this column,
            // Data_ColumnChanging stores DBNull instead.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.YRCOLL"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.YRCOLL"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.YRCOLL";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("YRCOLL", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // budget code
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.BUDCODE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.BUDCODE"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.BUDCODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = this.budgets;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "CODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "CODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Title";

            // sap code
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.SAP(1)"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.SAP(1)"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.SAP(1)";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = this.sap;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "SAPCODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "SAPCODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Description";

            // status code
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.PKGRSLT"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.PKGRSLT"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.PKGRSLT";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("PKGRSLT", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // award letter
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTR"), false, false, ApplicationObjects.DataDictionary.GetTableName("P.F.AWARDLTR"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ReadOnly = true;

            // award letter date
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTRDATE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.AWARDLTRDATE"));
            // The date row's select box is read-only because it follows the award letter row.
            // DataGridView1_CellValueChanged copies row 10's selection into row 11, so the date is
            // always chosen together with the letter flag.
            this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[0].ReadOnly = true;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DateEdit = true;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DateFormat = GEditBox.DateFormats.FullDate;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Style.Format = "d";

            // These receive the start and end dates when the dictionary defines a range for
            // AWARDLTRDATE.
            DateTime indate1;
            DateTime indate2;

            // With a defined range, the date editor is limited to it. Without one, the cell keeps
            // whatever bounds it had, since nothing is set here.
            if (base.GetDateRange("AWARDLTRDATE", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode, out indate1, out indate2))
            {
                (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).StartDate = indate1;
                (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EndDate = indate2;
            }
            
            // next batch.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.NEXTBATCH"), false, false, ApplicationObjects.DataDictionary.GetTableName("P.F.NEXTBATCH"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;

            // barr based.
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.BARRBASED"), false, false, ApplicationObjects.DataDictionary.GetTableName("P.F.BARRBASED"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;

            // enrollment descriptions
            this.dataGridView1.Rows.Add(false, string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 1), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.ENROLLDESC") + "1");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.ENROLLDESC";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("ENROLLDESC", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Enrollment rows 14 to 18 share one ENROLLDESC list. The digit appended to the table
            // name, as in ...ENROLLDESC2, becomes the save-grid column name and tells Save_Changes
            // which term row to move to.
            this.dataGridView1.Rows.Add(false, string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 2), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.ENROLLDESC") + "2");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.ENROLLDESC";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("ENROLLDESC", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Third enrollment row (index 16); it is editable only while the chosen AY profile has
            // at least three term definitions.
            this.dataGridView1.Rows.Add(false, string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 3), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.ENROLLDESC") + "3");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.ENROLLDESC";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("ENROLLDESC", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Fourth enrollment row (index 17); it needs at least four term definitions to be
            // editable.
            this.dataGridView1.Rows.Add(false, string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 4), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.ENROLLDESC") + "4");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.ENROLLDESC";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("ENROLLDESC", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Fifth enrollment row (index 18). termDefinitions starts at 5, so with no profile
            // chosen all five enrollment rows are editable.
            this.dataGridView1.Rows.Add(false, string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 5), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.ENROLLDESC") + "5");
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.ENROLLDESC";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("ENROLLDESC", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // disbursement code
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.CODE"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.CODE"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.CODE";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = this.funds;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Code";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Code";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Title";

            // disbursement status
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.DEC(1)"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.DEC(1)"));
            // The DEC select box is read-only because selecting the fund code row (19) copies its
            // selection into rows 20 and 21.
            this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[0].ReadOnly = true;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.ComboBox;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Tag = "P.F.DEC(1)";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource = ApplicationObjects.DataDictionary.GetEntryList("DEC", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode);
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ValueMember = "Value";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DisplayMember = "Display";
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).ToolTipMember = "Tooltip";

            // Removes the first entry whose Value is "D" from the DEC list. The break stops the
            // enumeration right after the deletion, so at most one entry is removed.
            foreach (DataRow row in ((this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DataSource as DataTable).Rows)
            {
                if (row["Value"].ToString() == "D")
                {
                    row.Delete();
                    break;
                }
            }

            // disbursement rule code
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.REV"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.REV"));
            // The REV row's select box likewise follows row 19, so code, status and REV are always
            // selected together.
            this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[0].ReadOnly = true;
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            // The restriction is read as "min|max" text. For example, "0|100" yields array ["0",
            // "100"], which sets MinimumValue 0 and MaximumValue 100.
            string[] array = ApplicationObjects.DataDictionary.GetEntryRestrictionValue("REV", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode).ToString().Split('|');

            if(array != null)
            {
                double mindta;
                double maxdta;

                // A part that fails to parse leaves that bound unset. For example, "|100" sets
                // only the maximum.
                if (double.TryParse(array[0], out mindta))
                {
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MinimumValue = mindta;
                }

                if (double.TryParse(array[1], out maxdta))
                {
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MaximumValue = maxdta;
                }

                // Only when both bounds are set does the cell switch to numeric entry: date
                // editing is turned off and the empty-string start value is cleared to null.
                if((this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MinimumValue.HasValue && (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MaximumValue.HasValue) // numberic range entry
                {
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DateEdit = false;
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Numeric = true;
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Value = null;
                }
            }

            // IsPellEligible
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.PELL_ELIGIBLE"), false, false, ApplicationObjects.DataDictionary.GetTableName("P.F.PELL_ELIGIBLE"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;

            // Pell Coa code
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.STUDENTPELLCOA"), string.Empty, false, ApplicationObjects.DataDictionary.GetTableName("P.F.STUDENTPELLCOA"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.Editbox;
            // Same "min|max" handling for STUDENTPELLCOA (row 23). The array variable is reused
            // from the REV step.
            array = ApplicationObjects.DataDictionary.GetEntryRestrictionValue("STUDENTPELLCOA", DataDictionaryEnum.DDElementType.PF, PackagingModule.Instance.IdentityCode).ToString().Split('|');

            if (array != null)
            {
                double mindta;
                double maxdta;

                if (double.TryParse(array[0], out mindta))
                {
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MinimumValue = mindta;
                }

                if (double.TryParse(array[1], out maxdta))
                {
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MaximumValue = maxdta;
                }

                // As for REV, both bounds must be present before the cell becomes numeric and its
                // starting value is cleared.
                if ((this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MinimumValue.HasValue && (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).MaximumValue.HasValue) // numberic range entry
                {
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).DateEdit = false;
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Numeric = true;
                    (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).Value = null;
                }
            }

            // Work Study
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.INTWORKSTUDY"), false, false, ApplicationObjects.DataDictionary.GetTableName("P.F.INTWORKSTUDY"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;

            // Loan
            this.dataGridView1.Rows.Add(false, ApplicationObjects.DataDictionary.GetText("P.F.INTLOAN"), false, false, ApplicationObjects.DataDictionary.GetTableName("P.F.INTLOAN"));
            (this.dataGridView1.Rows[this.dataGridView1.Rows.Count - 1].Cells[2] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;

            // Runs the dictionary setup again now that all 26 field rows exist; the constructor's
            // first call ran against an empty grid.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }
            
        /// <summary>
        /// Handles the browse data
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            // Each browse request opens its own connection, separate from the ones Run uses.
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Unlike Run's query, this one left-joins the budget, fund and term-definition
                    // tables and requires a tbl_A_UserDatabase row, producing one wide result for
                    // the browse list.
                    cmd.CommandText =
                        "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.Trans, VerType, " +
                        "EndDate, ReadyDate, AlRecDate, RecDate, EFC, AYPROFILE, DefaultStatus, SAP, BudCode, BudTitle, PELLEFC, " +
                        "TI, PC, Budget, HOUSEPLAN, ORIGSOURCE, UNMETAMOUNT, IntWorkStudy, IntLoan, PELLTotal, PKGRSLT, MethodCode, " +
                        "PKGSTAT, AlMailDt, ALCT, DirSub, DirUns, DirGradPlus, DirPlus, ExpExternal, AutoZero, OverAward, PELL_Eligible, " +
                        "EST_PELL, Degree, UserFormula1, UserFormula2, UserFormula3, UserFormula4, UserFormula5, UserFormula6, " +
                        "UserFormula7, UserFormula8, UserFormula9, UserFormula10, UserFormula11, UserFormula12, SimpNeeds, BarrBased, " +
                        "RemainNeed, YrColl, AwardLtr, AwardLtrDate, tbl_P_Student.ChangedFields, PackDate, NextBatch, AggSub, AggUnsub, " +
                        "AggPerkins, PELLCOA, ParStLegal, Male, " +
                        "tbl_P_Student.AddId, tbl_P_Student.AddDateTime, tbl_P_Student.UpdID, tbl_P_Student.UpdDateTime " +
                        "FROM ((((tbl_A_Demographic INNER JOIN tbl_P_Student " +
                        "ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) " +
                        "LEFT JOIN tbl_P_StudentBudget ON tbl_P_Student.SSNORIG = tbl_P_StudentBudget.SSNORIG " +
                        "and tbl_P_Student.NAMEID = tbl_P_StudentBudget.NAMEID and tbl_P_Student.TRANS = tbl_P_StudentBudget.TRANS) " +
                        "LEFT JOIN tbl_P_StudentFund ON tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG " +
                        "and tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID and tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS) " +
                        "LEFT JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG " +
                        "and tbl_P_Student.NAMEID = tbl_P_StudentTermDef.NAMEID and tbl_P_Student.TRANS = tbl_P_StudentTermDef.TRANS) " +
                        "INNER JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG";

                    // create a new data table.
                    DataTable set = new DataTable();

                    // The reader is loaded into a new table on each call, so no state carries over
                    // between browse requests.
                    set.Load(cmd.ExecuteReader());

                    // Only the "P" prefix and tbl_P_Student are passed, although the result also
                    // holds columns from the joined tables.
                    ApplicationObjects.DataDictionary.PrepDataTable(set, "P", new string[] { "tbl_P_Student" });

                    set.DefaultView.Sort = "SSNORIG";
                    set.PrimaryKey = new DataColumn[] { set.Columns["SSNORIG"] };

                    // ToTable copies the rows into a new table in the view's SSNORIG order, and
                    // that copy is what the dialog receives through e.Data.
                    e.Data = set.DefaultView.ToTable();
                }
            }
        }

        /// <summary>
        /// Saves the changes
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void Save_Changes(object sender, SingleTypeCancelEventArgs<DataGridViewRowCollection> e)
        {
            // successful decides e.Cancel at the end. It becomes true only after a save loop that
            // finished without a cancel request, or when the user answers No.
            bool successful = false;

            // initialize
            this.TotalRecordsRead = 0;
            // All five counters are reset for each save attempt. PrintReport prints them after the
            // dialog closes, so they describe the last attempt.
            this.TotalRecordsAccepted = 0;
            this.TotalRecordsError = 0;
            this.TotalFieldsAccepted = 0;
            this.TotalFieldsError = 0;

            try
            {
                // do save operation.
                DataGridViewRowCollection rows = e.Data;

                // First pass: for each selected row, the select flag survives only if some data
                // cell (index above 4) is marked Changed. For example, three selected rows of
                // which one has an edited cell give TotalRecordsRead 1, and only that row stays
                // selected.
                foreach (DataGridViewRow row in rows)
                {
                    if (Convert.ToBoolean(row.Cells[0].Value))
                    {
                        foreach (DataGridViewCell cell in row.Cells)
                        {
                            // The flag is cleared on every cell visited and set back to true only
                            // at the first changed cell, so a selected row with no changed cell
                            // ends up deselected and is skipped in the second pass.
                            row.Cells[0].Value = false;
                            // Cells 0 to 4 hold the selection flag, the three name columns and
                            // SSNORIG, matching the ordinals set in RunSaveForm; none of them is
                            // saved.
                            if (cell.ColumnIndex > 4)
                            {
                                // Changed is set by DataGridViewSave_CellValueChanged and by
                                // SetupSaveGrid at column level.
                                // DataGridViewSave_DataBindingComplete clears it on cells it
                                // locks, so locked cells never count here.
                                if ((cell.EditType == typeof(GComboBox) && ((DataGridViewGComboBoxCell)cell).Changed) ||
                                    (cell.EditType == typeof(GEditBox) && ((DataGridViewMultiEditCell)cell).Changed) ||
                                    (cell.EditType == typeof(DataGridViewCheckBoxEditingControl) && ((DataGridViewMultiEditCell)cell).Changed))
                                {
                                    this.TotalRecordsRead += 1;

                                    row.Cells[0].Value = true;

                                    // One changed cell is enough: the row is counted once and the
                                    // scan moves to the next row.
                                    break;
                                }
                            }
                        }
                    }
                }

                // The prompt shows how many rows will be written. Yes saves, No reports that
                // nothing was saved, and Cancel falls through with successful still false.
                DialogResult result = ApplicationObjects.DataDictionary.MessageBox("*.M.AreYouSureUpdateRecords", new object[] { this.TotalRecordsRead }, MessageBoxButtons.YesNoCancel, MessageBoxIcon.None);

                if (result == DialogResult.Yes)
                {
                    using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        using (IDbCommand cmd = conn.CreateCommand())
                        {
                            // The same Progress object is hooked to the form and reported to after
                            // every grid row in the loop.
                            Progress<ProgressEventArgs> progress = new Progress<ProgressEventArgs>();

                            using (FrmProgressBar frm = new FrmProgressBar(true, this.Name))
                            {
                                try
                                {
                                    frm.HookProgress(progress);
                                    frm.Cancelled += this.Progress_Cancelled;
                                    // The bar runs from 1 to the number of rows counted in the
                                    // first pass.
                                    frm.SetProgressRange(1, this.TotalRecordsRead);
                                    
                                    WaitController<FrmProgressBar>.ShowWaitScreen(frm);
                                    
                                    WaitController<FrmProgressBar>.MinimumWait = 1;

                                    // i walks the grid rows by index. hasNext stops the loop after
                                    // the last row, and a cancel request stops it before the next
                                    // row starts.
                                    int i = 0;

                                    bool hasNext = true;
                                    while (hasNext && !this.CancelSource.IsCancellationRequested)
                                    {
                                        DataGridViewRow row = rows[i++];
                                        bool toSave = false;

                                        // Only rows still selected after the first pass are
                                        // written; the others only advance the progress report.
                                        if (Convert.ToBoolean(row.Cells[0].Value))
                                        {
                                            // Each student row gets its own transaction on the
                                            // shared connection, attached to the shared command.
                                            IDbTransaction trans = conn.BeginTransaction();
                                            cmd.Transaction = trans;

                                            cmd.Parameters.Clear();

                                            // The domain loads the student by the SSNORIG in cell
                                            // 4. The SetField and AddFund calls that follow apply
                                            // to that student until Save.
                                            domain.LoadStudent(row.Cells[4].Value.ToString());

                                            // mult_code and mult_dec carry the fund code and
                                            // status from earlier cells of the same row to the REV
                                            // cell, where AddFund is called. This works because
                                            // SetupSaveGrid adds the CODE, DEC and REV columns in
                                            // that order.
                                            string mult_code = string.Empty;
                                            string mult_dec = string.Empty;

                                            // Starts at 5 to skip the selection flag, the names
                                            // and SSNORIG.
                                            for (int y = 5; y < row.Cells.Count; y++)
                                            {
                                                // A cell is written only when its exact type is one
                                                // of the two custom cell types and its Changed flag
                                                // is set.
                                                if ((row.Cells[y].GetType() == typeof(DataGridViewGComboBoxCell) && ((DataGridViewGComboBoxCell)row.Cells[y]).Changed) ||
                                                    (row.Cells[y].GetType() == typeof(DataGridViewMultiEditCell) && ((DataGridViewMultiEditCell)row.Cells[y]).Changed))
                                                {
                                                    string table = string.Empty;
                                                    string field = string.Empty;

                                                    // The cell's Tag is split at the first '.'. For
                                                    // example, "tbl_P_Student.SAP" gives table
                                                    // tbl_P_Student and field SAP; a blank Tag leaves
                                                    // both empty.
                                                    if (!string.IsNullOrWhiteSpace(row.Cells[y].Tag.ToString()))
                                                    {
                                                        table = row.Cells[y].Tag.ToString().Substring(0, row.Cells[y].Tag.ToString().IndexOf("."));
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(row.Cells[y].Tag.ToString()))
                                                    {
                                                        field = row.Cells[y].Tag.ToString().Substring(row.Cells[y].Tag.ToString().IndexOf(".") + 1);
                                                    }

                                                    // Table names are compared without regard to case,
                                                    // so any casing of tbl_P_StudentFund in the Tag
                                                    // takes this branch.
                                                    if (string.Compare(table, "tbl_P_StudentFund", true) == 0)
                                                    {
                                                        if (string.Compare(field, "CODE", true) == 0)
                                                        {
                                                            mult_code = row.Cells[y].Value.ToString();
                                                        }
                                                        else if (string.Compare(field, "DEC", true) == 0)
                                                        {
                                                            mult_dec = row.Cells[y].Value.ToString();
                                                        }
                                                        else
                                                        {
                                                            // Any fund field other than CODE or DEC (in practice
                                                            // the REV cell) adds the fund, with the REV value
                                                            // converted to int. For example, CODE "X1", DEC "A"
                                                            // and REV "3" call AddFund("X1", 3, "A"). A
                                                            // non-numeric REV throws, and the inner catch logs
                                                            // it and ends the save.
                                                            domain.AddFund(mult_code, Convert.ToInt32(row.Cells[y].Value), mult_dec);
                                                        }
                                                    }
                                                    else if (string.Compare(table, "tbl_P_StudentTermDef", true) == 0)
                                                    {
                                                        // Term fields end in the term digit, so ENROLLDESC3
                                                        // gives term 3.
                                                        int term = Convert.ToInt32(field.Substring(field.Length - 1));

                                                        // MoveFirst followed by term−1 MoveNext calls puts
                                                        // the domain on the student's n-th term row. For
                                                        // term 3, that is MoveFirst and two MoveNext calls.
                                                        domain.MoveFirst(table);

                                                        for (int termCode = 1; termCode < term; termCode++)
                                                        {
                                                            domain.MoveNext(table);
                                                        }

                                                        // The digit is stripped, so ENROLLDESC3 is written
                                                        // as field ENROLLDESC on the current term row.
                                                        domain.SetField(table, field.Substring(0, field.Length - 1), row.Cells[y].Value);
                                                    }
                                                    else
                                                    {
                                                        object value = row.Cells[y].Value;

                                                        // Whitespace-only strings are stored as DBNull. For
                                                        // example, the " " Blank entry from the lookup
                                                        // tables becomes DBNull.
                                                        if (value.GetType() == typeof(string) && string.IsNullOrWhiteSpace(value.ToString()))
                                                        {
                                                            value = DBNull.Value;
                                                        }

                                                        domain.SetField(table, field, value);
                                                    }

                                                    // Every written field counts as accepted for now;
                                                    // each error reported by Save below moves one count
                                                    // from accepted to error.
                                                    this.TotalFieldsAccepted += 1;
                                                    toSave = true;
                                                }
                                            }

                                            // Save runs for every selected row. The row counts as
                                            // accepted only if Save succeeds and at least one
                                            // field was written; otherwise it counts as an error.
                                            if (domain.Save() && toSave)
                                            {
                                                this.TotalRecordsAccepted += 1;
                                            }
                                            else
                                            {
                                                this.TotalRecordsError += 1;
                                            }

                                            // Each domain error becomes one report entry: SSNORIG,
                                            // a name built from cells 2, 3 and 1 (first, middle
                                            // and last name in the save grid's ordinals), the
                                            // field, its value and the message.
                                            foreach (PkgError err in domain.GetErrors())
                                            {
                                                var x = new Tuple<string, string, string, string, string>(Genlib.FormatSSN(row.Cells[4].Value.ToString()), Genlib.FormatName(row.Cells[2].Value.ToString(), row.Cells[3].Value.ToString(), row.Cells[1].Value.ToString(), true), err.Field, err.Value.ToString(), err.Error);

                                                this.Errors.Add(x);

                                                this.TotalFieldsError += 1;
                                                // For example, a row with four written fields and
                                                // one error ends with three fields accepted and one
                                                // in error.
                                                this.TotalFieldsAccepted -= 1;
                                            }

                                            // The transaction is committed whenever the loop
                                            // reaches this point, whether Save returned true or
                                            // false.
                                            trans.Commit();
                                        }

                                        // The loop continues while index i is still inside the row
                                        // collection.
                                        hasNext = i < rows.Count;

                                        ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());

                                        // DoEvents lets the progress form repaint and handle its
                                        // cancel button between rows, since the loop runs on the
                                        // UI thread.
                                        Application.DoEvents();
                                    }

                                    successful = true;

                                    // The progress form is unhooked from the reporter before the
                                    // final state is decided.
                                    frm.HookProgress(null);

                                    // A cancel request during the loop leaves successful false, so
                                    // the save form is told to cancel even though the rows already
                                    // processed were committed.
                                    successful = !this.CancelSource.IsCancellationRequested;
                                }
                                catch (Exception ex)
                                {
                                    // Failures inside the save loop are logged with a false second
                                    // argument (the outer handler passes true), and the save is
                                    // reported as unsuccessful.
                                    ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Application);
                                    successful = false;
                                }
                                finally
                                {
                                    // Only when the progress window has a handle is the bar filled
                                    // to its maximum, through Invoke on the form's own thread.
                                    if (frm.IsHandleCreated)
                                    {
                                        frm.Invoke((Action)delegate { frm.Update(frm.Maximum); });

                                        Application.DoEvents();
                                    }

                                    // The wait screen is closed in every outcome: finished,
                                    // cancelled or failed.
                                    WaitController<FrmProgressBar>.CloseForm();
                                }
                            }
                        }
                    }
                }
                else if (result == DialogResult.No)
                {
                    // Answering No shows a message and counts as success, so the save form is not
                    // asked to cancel.
                    ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);

                    successful = true;
                }
            }
            catch (Exception ex)
            {
                // Failures outside the save loop, such as in the first pass or the prompt, are
                // logged here and leave successful false.
                ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Application);
            }

            // e.Cancel ends up true after a Cancel answer, a cancelled run, or any exception.
            e.Cancel = !successful;
        }

        /// <summary>
        /// Prints the report.
        /// </summary>
        private void PrintReport()
        {
            // The factory result is cast with as to the fixed-format engine interface, which the
            // calls below require.
            var report = ReportFactory.Create(ReportFactory.EngineType.FixedFormat) as IFixedFormatReportEngine;
            IFixedFormatReportTable table = null;

            report.NewReport(1);
            // The standard header combines the product name, the multiple-entry report title and
            // the module name.
            report.InitStandardHeader(Application.ProductName, ApplicationObjects.DataDictionary.GetText("*.L.MultipleEntryEditReport"), PackagingModule.Instance.Name, string.Empty);

            // load report text.
            this.LoadReportText("Common");
            // Loads the Common and MultipleEntry report texts that the GetText calls below read.
            this.LoadReportText("MultipleEntry");

            // rbCount is the next table row to write. It advances only when a line is finished, so
            // two InsertText calls on the same row fill different columns.
            int rbCount = 0;
            // Holds the student key of the last printed name line, so each student's name is
            // printed once above that student's errors.
            string currenttuple = string.Empty;

            // setup table.
            table = report.InsertTable(4);

            // Widths 23, 27 and 99 cover the first three columns; the fourth column of the table
            // is left at the engine's default.
            table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(1, 27, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(2, 99, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);

            // setup headers.
            table.InsertText(rbCount, 0, this.GetText("*.R.SSN"));
            // The header uses the same three-line shape as each error entry: key and name, then
            // field name and data, then the error message.
            table.InsertText(rbCount++, 1, this.GetText("*.R.StudName"));
            table.InsertText(rbCount, 0, this.GetText("*.R.FieldName"));
            table.InsertText(rbCount++, 2, this.GetText("B.R.DataInQuestion"));
            table.InsertText(rbCount++, 0, this.GetText("*.R.ErrorMsg"));
            table.InsertSeparatorLine(rbCount++);
            table.InsertText(rbCount++, 0, string.Empty);

            // Save_Changes adds errors row by row, so one student's errors are consecutive. For
            // example, two errors for one student followed by one for another produce two name
            // lines and three entries.
            foreach (Tuple<string, string, string, string, string> tup in this.Errors)
            {
                if (currenttuple != tup.Item1)
                {
                    // Item1 already went through FormatSSN in Save_Changes and is passed through
                    // it again here.
                    table.InsertText(rbCount, 0, Genlib.FormatSSN(tup.Item1));
                    table.InsertText(rbCount++, 1, tup.Item2);

                    currenttuple = tup.Item1;
                }

                // Each error takes three lines: field name with its value in the third column, the
                // message, then a blank spacer line.
                table.InsertText(rbCount, 0, tup.Item3);
                table.InsertText(rbCount++, 2, tup.Item4);
                table.InsertText(rbCount++, 0, tup.Item5);
                table.InsertText(rbCount++, 0, string.Empty);
            }

            // Two blank lines separate the error list from the five totals.
            table.InsertText(rbCount++, 0, string.Empty);
            table.InsertText(rbCount++, 0, string.Empty);
            // Each total puts its label in the first column and its count in the third, on the
            // same line.
            table.InsertText(rbCount, 0, this.GetText("B.R.TotRecRead"));
            table.InsertText(rbCount++, 2, this.TotalRecordsRead);
            table.InsertText(rbCount, 0, this.GetText("B.R.TotRecAccepted"));
            table.InsertText(rbCount++, 2, this.TotalRecordsAccepted);
            table.InsertText(rbCount, 0, this.GetText("B.R.TotRecError"));
            table.InsertText(rbCount++, 2, this.TotalRecordsError);
            table.InsertText(rbCount, 0, this.GetText("B.R.TotFieldsAccepted"));
            table.InsertText(rbCount++, 2, this.TotalFieldsAccepted);
            table.InsertText(rbCount, 0, this.GetText("B.R.TotFieldsError"));
            table.InsertText(rbCount++, 2, this.TotalFieldsError);
            table.InsertText(rbCount++, 0, string.Empty);

            // The final line merges the first three columns and is centred so the summary message
            // spans the table.
            table.MergeCells(rbCount, 0, 2);
            table.SetCellJustification(rbCount, 0, PrintingEnum.Justification.Center);

            // Any record or field error selects the review message; only a run with both counts at
            // zero prints the success message.
            if (this.TotalRecordsError > 0 || this.TotalFieldsError > 0)
            {
                table.InsertText(rbCount++, 0, ApplicationObjects.DataDictionary.GetText("*.L.REVIEW_SKIPPED(2)"));
            }
            else
            {
                table.InsertText(rbCount++, 0, ApplicationObjects.DataDictionary.GetText("*.L.SUCCESS_NO_WARNINGS(2)"));
            }

            table.WriteToReport();
            
            // The finished report goes to the printer, the screen preview or a file, according to
            // OutputTo.
            this.OutputReport(report);
        }

        /// <summary>
        /// Handles DataGridView1's cell value changed event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header-row events (row index −1) are ignored.
            if (e.RowIndex > -1)
            {
                // handle save column checkbox
                if (e.ColumnIndex == 0)
                {
                    // Unchecking the select box makes the value cell read-only, and checking it
                    // makes the cell editable again.
                    dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = (Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[0].Value) == false);

                    // On deselect, the value cell is reset by its value type (false, empty string
                    // or null), and the column-3 flag is unchecked and locked, so an unselected
                    // row carries no pending value into SetupSaveGrid.
                    if (dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly)
                    {
                        if(dataGridView1.Rows[e.RowIndex].Cells[2].ValueType == typeof(bool))
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = false;
                        }
                        else if (dataGridView1.Rows[e.RowIndex].Cells[2].ValueType == typeof(string))
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = string.Empty;
                        }
                        else
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = null;
                        }

                        dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = true;
                        dataGridView1.Rows[e.RowIndex].Cells[3].Value = false;
                        dataGridView1.Rows[e.RowIndex].Cells[3].ReadOnly = true;
                    }
                    else if(e.RowIndex.In(5, 8, 11, 24, 25))
                    {
                        // Among selected rows, only 5, 8, 11, 24 and 25 get an editable column-3
                        // flag.
                        dataGridView1.Rows[e.RowIndex].Cells[3].ReadOnly = false;
                    }

                    if(e.RowIndex == 10)
                    {
                        // Selecting the award letter row also selects or deselects the date row,
                        // whose own select box is read-only. The copy raises this handler again
                        // for row 11.
                        dataGridView1.Rows[11].Cells[0].Value = dataGridView1.Rows[10].Cells[0].Value;
                    }
                    else if(e.RowIndex == 14)
                    {
                        // Rows 14 to 18 re-apply the term-count rule after the generic step above:
                        // enrollment n is editable only while termDefinitions is at least n. With
                        // termDefinitions 3, rows 14 to 16 are editable and rows 17 and 18 are
                        // read-only.
                        dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = (termDefinitions < 1);
                    }
                    else if (e.RowIndex == 15)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = (termDefinitions < 2);
                    }
                    else if (e.RowIndex == 16)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = (termDefinitions < 3);
                    }
                    else if (e.RowIndex == 17)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = (termDefinitions < 4);
                    }
                    else if (e.RowIndex == 18)
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[2].ReadOnly = (termDefinitions < 5);
                    }
                    else if(e.RowIndex == 19)
                    {
                        // Selecting the fund code row selects the DEC and REV rows with it, since
                        // their own select boxes are read-only.
                        dataGridView1.Rows[e.RowIndex + 1].Cells[0].Value = dataGridView1.Rows[e.RowIndex].Cells[0].Value;
                        dataGridView1.Rows[e.RowIndex + 2].Cells[0].Value = dataGridView1.Rows[e.RowIndex].Cells[0].Value;
                    }

                }
                // handle change value column
                else if (e.ColumnIndex == 2)
                {
                    // remove keep current value checkbox.
                    if(e.RowIndex.In(5, 9, 11, 24, 25) && Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[3].Value))
                    {
                        // The three handlers are detached while column 3 is cleared, so that
                        // change does not raise this handler again.
                        dataGridView1.CellValueChanged -= this.DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp -= this.DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged -= this.DataGridView1_CurrentCellDirtyStateChanged;

                        dataGridView1.Rows[e.RowIndex].Cells[3].Value = false;

                        dataGridView1.CellValueChanged += this.DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp += this.DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged += this.DataGridView1_CurrentCellDirtyStateChanged;
                    }

                    // handle AYPROFILE
                    if (e.RowIndex == 0)
                    {
                        // termDefinitions becomes the number of termDefinition rows whose Code
                        // equals the chosen profile. For example, a profile with two rows gives 2,
                        // and a blank or null choice resets it to 5.
                        if(dataGridView1.Rows[e.RowIndex].Cells[2].Value != null && !string.IsNullOrWhiteSpace(dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString()))
                        {
                            termDefinitions = this.termDefinition.Select(string.Format("CODE = '{0}'", dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString())).Length;
                        }
                        else
                        {
                            termDefinitions = 5;
                        }

                        // Only selected enrollment rows are touched. Rows beyond termDefinitions
                        // are locked and emptied, so with termDefinitions 2, rows 16 to 18 lose
                        // their values.
                        for (int i = 0; i < 5; i++)
						{
							if (Convert.ToBoolean(dataGridView1.Rows[14 + i].Cells[0].Value))
							{
								dataGridView1.Rows[14 + i].Cells[2].ReadOnly = (termDefinitions < (i + 1));

                                if(dataGridView1.Rows[14 + i].Cells[2].ReadOnly)
                                {
                                    dataGridView1.Rows[14 + i].Cells[2].Value = null;
                                }
                            }
						}
                    }
                    // handle set award letter date with award letter value
                    else if (e.RowIndex == 10)
                    {
                        // Checking the letter stamps the date row with Genlib.Now, and unchecking
                        // sets it to DBNull. Handlers stay attached, so the date change runs the
                        // row-11 branch, which sets row 10 to match with its handlers detached,
                        // and the chain ends there.
                        if (dataGridView1.Rows[e.RowIndex].Cells[2] != null)
                        {
                            if (Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[2].Value))
                            {
                                dataGridView1.Rows[e.RowIndex + 1].Cells[2].Value = Genlib.Now;
                            }
                            else
                            {
                                dataGridView1.Rows[e.RowIndex + 1].Cells[2].Value = DBNull.Value;
                            }
                        }
                    }
                    // handle set award letter value with award letter date
                    else if (e.RowIndex == 11)
                    {
                        // A blank date unchecks the letter and any other date checks it. DBNull's
                        // text is empty, so a cleared date unchecks the letter. Handlers are
                        // detached so the row-10 branch does not write the date back.
                        if(dataGridView1.Rows[e.RowIndex].Cells[2] != null && dataGridView1.Rows[e.RowIndex].Cells[2].Value != null)
                        {
                            dataGridView1.CellValueChanged -= this.DataGridView1_CellValueChanged;
                            dataGridView1.CellMouseUp -= this.DataGridView1_CellMouseUp;
                            dataGridView1.CurrentCellDirtyStateChanged -= this.DataGridView1_CurrentCellDirtyStateChanged;

                            if (string.IsNullOrWhiteSpace(dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString()))
                            {
                                dataGridView1.Rows[e.RowIndex - 1].Cells[2].Value = false;
                            }
                            else
                            {
                                dataGridView1.Rows[e.RowIndex - 1].Cells[2].Value = true;
                            }

                            dataGridView1.CellValueChanged += this.DataGridView1_CellValueChanged;
                            dataGridView1.CellMouseUp += this.DataGridView1_CellMouseUp;
                            dataGridView1.CurrentCellDirtyStateChanged += this.DataGridView1_CurrentCellDirtyStateChanged;
                        }
                    }
                    else if(e.RowIndex == 19)
                    {
                        if (dataGridView1.Rows[e.RowIndex].Cells[2] != null)
                        {
                            // A non-blank fund code unlocks the DEC and REV value cells; a blank
                            // code clears and locks both.
                            if (!string.IsNullOrWhiteSpace(dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString()))
                            {
                                dataGridView1.Rows[e.RowIndex + 1].Cells[2].ReadOnly = false;
                                dataGridView1.Rows[e.RowIndex + 2].Cells[2].ReadOnly = false;
                            }
                            else
                            {
                                dataGridView1.Rows[e.RowIndex + 1].Cells[2].Value = null;
                                dataGridView1.Rows[e.RowIndex + 1].Cells[2].ReadOnly = true;
                                dataGridView1.Rows[e.RowIndex + 2].Cells[2].Value = null;
                                dataGridView1.Rows[e.RowIndex + 2].Cells[2].ReadOnly = true;
                            }
                        }
                    }
                }
                // handle keep curent value column
                else if (e.ColumnIndex == 3)
                {
                    // Checking column 3 clears the new value (false for bool cells, null
                    // otherwise). Handlers are detached because clearing column 2 on rows 5, 9,
                    // 11, 24 or 25 would otherwise uncheck column 3 again.
                    if(Convert.ToBoolean(dataGridView1.Rows[e.RowIndex].Cells[3].Value))
                    {
                        dataGridView1.CellValueChanged -= this.DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp -= this.DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged -= this.DataGridView1_CurrentCellDirtyStateChanged;

                        if(dataGridView1.Rows[e.RowIndex].Cells[2].ValueType == typeof(bool))
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = false;
                        }
                        else
                        {
                            dataGridView1.Rows[e.RowIndex].Cells[2].Value = null;
                        }

                        dataGridView1.CellValueChanged += this.DataGridView1_CellValueChanged;
                        dataGridView1.CellMouseUp += this.DataGridView1_CellMouseUp;
                        dataGridView1.CurrentCellDirtyStateChanged += this.DataGridView1_CurrentCellDirtyStateChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Handles DataGridView1' cell mouse button up event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header clicks are ignored.
            if (e.RowIndex > -1)
            {
                // Ending the edit on a click in the select column, column 3 or the award letter
                // checkbox commits the value immediately, so CellValueChanged runs before the user
                // moves on.
                if(e.ColumnIndex == 0 || (e.ColumnIndex == 2 && e.RowIndex == 10) || e.ColumnIndex == 3)
                {
                    dataGridView1.EndEdit();
                }
            }
        }

        /// <summary>
        /// Handles DataGridView1' cell current cell dirty state changed event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Committing as soon as the cell turns dirty makes combo and checkbox picks count at
            // once.
            if (dataGridView1.IsCurrentCellDirty)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Runs the save form.
        /// </summary>
        private bool RunSaveForm()
        {
            // result becomes true once the dialog has been shown, whatever button closed it.
            bool result = false;

            // load form.
            using (FrmMultipleEntrySave frm = new FrmMultipleEntrySave(ApplicationObjects.DataDictionary.GetText("P.L.PackagingMultipleEntry(1)")))
            {
                // insert data.
                DataGridView dataGridView = frm.GetDataGridView();

                // Row numbers are shown in the save grid's row headers.
                dataGridView.DisplayRowNumbers(true);

                // hook events.
                frm.SaveChanges += this.Save_Changes;
                frm.buttonHelp.Click += this.ButtonHelp_Click;
                // DataBindingComplete locks and shades cells once the student rows are bound.
                // CellMouseUp and the dirty-state commit work the same way as in the field grid.
                dataGridView.DataBindingComplete += this.DataGridViewSave_DataBindingComplete;
                dataGridView.CellMouseUp += this.DataGridViewSave_CellMouseUp;
                dataGridView.CurrentCellDirtyStateChanged += this.DataGridViewSave_CurrentCellDirtyStateChanged;

                // BEGIN prepare dataview
                DataColumn selectCol = new DataColumn("Selected", typeof(bool));

                // DefaultValue true is also applied to rows already in data when the column is
                // added, so every loaded student starts selected.
                selectCol.DefaultValue = true;

                this.data.Columns.Add(selectCol);
                // Placing Selected at 0 and the names and SSNORIG at 1 to 4 gives the cell
                // positions Save_Changes reads: 0 selection, 1 to 3 last, first and middle name, 4
                // SSNORIG.
                this.data.Columns["Selected"].SetOrdinal(0);

                this.data.Columns["NameL"].SetOrdinal(1);
                // The name and SSNORIG columns are read-only so a student's identity cannot be
                // edited in the save grid.
                this.data.Columns["NameL"].ReadOnly = true;
                this.data.Columns["NameF"].SetOrdinal(2);
                this.data.Columns["NameF"].ReadOnly = true;
                this.data.Columns["NameM"].SetOrdinal(3);
                this.data.Columns["NameM"].ReadOnly = true;
                this.data.Columns["SSNORIG"].SetOrdinal(4);
                this.data.Columns["SSNORIG"].ReadOnly = true;

                // ENROLLDESC1 to ENROLLDESC5 have no source in the student query; SetupSaveGrid
                // fills them per student from studentTermDef. For example, i = 3 adds ENROLLDESC3,
                // captioned with the formatted TermEnrollment text.
                for (int i = 1; i <= 5; i++)
                {
                    DataColumn col = new DataColumn(string.Format("ENROLLDESC{0}", i));

                    col.Caption = string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), i);

                    this.data.Columns.Add(col);
                }

                DataColumn codeCol;

                // CODE, DEC and REV are likewise filled per student from studentFund. Their
                // captions match the field-grid labels, which the header text comparisons rely on.
                codeCol = new DataColumn("CODE");

                codeCol.Caption = ApplicationObjects.DataDictionary.GetText("P.F.CODE");
                this.data.Columns.Add(codeCol);

                DataColumn decCol = new DataColumn("DEC");

                decCol.Caption = ApplicationObjects.DataDictionary.GetText("P.F.DEC(1)");
                this.data.Columns.Add(decCol);

                DataColumn revCol = new DataColumn("REV");

                revCol.Caption = ApplicationObjects.DataDictionary.GetText("P.F.REV");
                this.data.Columns.Add(revCol);
                // END prepare dataview

                this.SetupSaveGrid(dataGridView);

                // While the dialog is open, its SaveChanges event runs Save_Changes on this
                // instance.
                DialogResult result1 = frm.ShowDialog();

                result = true;

                // The report is printed only for OK, using the counters and Errors from the last
                // save attempt.
                if (result1 == DialogResult.OK)
                {
                    this.PrintReport();
                }
            }

            return result;
        }

        /// <summary>
        /// Sets up save grid.
        /// </summary>
        /// <param name="dgv">The DataGridView control</param>
        private void SetupSaveGrid(DataGridView dgv)
        {
            DataGridViewColumn dgvc = null;

            // First pass: one save-grid column is built per selected field row, in the field
            // grid's row order. That order is what places CODE before DEC before REV.
            foreach(DataGridViewRow row in this.dataGridView1.Rows)
            {
                if(Convert.ToBoolean(row.Cells[0].Value))
                {
                    // Cells in combo mode edit with GComboBox, so they get a combo column carrying
                    // the same list, members and read-only state.
                    if (row.Cells[2].EditType == typeof(GComboBox))
                    {
                        dgvc = new DataGridViewGComboBoxColumn();
                        (dgvc as DataGridViewGComboBoxColumn).CellTemplate = new DataGridViewGComboBoxCell();
                        (dgvc as DataGridViewGComboBoxColumn).DataSource = (row.Cells[2] as DataGridViewMultiEditCell).DataSource;
                        (dgvc as DataGridViewGComboBoxColumn).ValueMember = (row.Cells[2] as DataGridViewMultiEditCell).ValueMember;
                        (dgvc as DataGridViewGComboBoxColumn).DisplayMember = (row.Cells[2] as DataGridViewMultiEditCell).DisplayMember;
                        (dgvc as DataGridViewGComboBoxColumn).ToolTipMember = (row.Cells[2] as DataGridViewMultiEditCell).ToolTipMember;
                        (dgvc as DataGridViewGComboBoxColumn).ReadOnly = (row.Cells[2] as DataGridViewMultiEditCell).ReadOnly;

                        // The whole column is marked Changed when the column-3 flag is set or a
                        // non-blank new value was given.
                        if(Convert.ToBoolean(row.Cells[3].Value) || (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                        {
                            (dgvc as DataGridViewGComboBoxColumn).Changed = true;
                        }
                    }
                    else
                    {
                        // Other modes clone the field grid's value cell as the template, so
                        // checkbox, date-range and numeric settings carry over to every student
                        // row.
                        dgvc = new DataGridViewMultiEditColumn();
                        (dgvc as DataGridViewMultiEditColumn).CellTemplate = row.Cells[2].Clone() as DataGridViewMultiEditCell;

                        // For bool-valued cells only true marks the column; for other cells any
                        // non-blank value does.
                        if (Convert.ToBoolean(row.Cells[3].Value) || 
                            (row.Cells[2].ValueType != typeof(bool) && row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())) ||
                            (row.Cells[2].ValueType == typeof(bool) && row.Cells[2].Value != null && Convert.ToBoolean(row.Cells[2].Value.ToString())))
                        {
                            (dgvc as DataGridViewMultiEditColumn).Changed = true;
                        }
                    }

                    // Tag keeps the full table.field text for the column.
                    dgvc.Tag = row.Cells[4].Value.ToString();

                    // Tag comes from ToString, so only a blank name takes this branch; the label
                    // then becomes the column name.
                    if (dgvc.Tag == null || string.IsNullOrWhiteSpace(dgvc.Tag.ToString()))
                    {
                        dgvc.Name = row.Cells[1].Value.ToString();
                    }
                    else
                    {
                        // The part after '.' becomes DataPropertyName, binding the column to the
                        // data column of that name. For example, "tbl_P_Student.YRCOLL" binds to
                        // YRCOLL.
                        dgvc.DataPropertyName = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);
                        dgvc.Name = string.IsNullOrWhiteSpace(dgvc.DataPropertyName) ? row.Cells[1].Value.ToString() : dgvc.DataPropertyName;
                    }

                    dgvc.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                    // When data has a column of that name, its Caption is the header; otherwise
                    // the field grid's label is used. Later rules compare these header texts.
                    if (this.data.Columns.Contains(dgvc.Name))
                    {
                        dgvc.HeaderText = this.data.Columns[dgvc.Name].Caption;
                    }
                    else
                    {
                        dgvc.HeaderText = row.Cells[1].Value.ToString();
                    }

                    dgv.Columns.Add(dgvc);

                }
            }

            // ColumnChanging is hooked before binding, so null proposals from the grid for the
            // four listed columns become DBNull.
            this.data.ColumnChanging += this.Data_ColumnChanging;
            // Binding fills the grid with one row per student in data.
            dgv.DataSource = this.data;

            // Second pass: each selected field is prefilled for every student row, subject to the
            // PKGSTAT rules below.
            foreach (DataGridViewRow row in this.dataGridView1.Rows)
            {
                if (Convert.ToBoolean(row.Cells[0].Value))
                {
                    // cn is the save-grid column name, the part of the table.field text after '.'.
                    string cn = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);

                    foreach (DataGridViewRow drow in dgv.Rows)
                    {
                        bool isValid = true;

                        // First rule: AY profile, default status, SAP and term enrollment cells
                        // are skipped for a student whose PKGSTAT is P, M or H.
                        if (dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AYPROFILE") || 
                            dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.DEFAULTSTATUS") || 
                            dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.SAP") ||
                            dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 1) ||
                            dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 2) ||
                            dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 3) ||
                            dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 4) ||
                            dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 5))
                        {
                            string recordID = drow.Cells["SSNORIG"].Value.ToString();

                            foreach(DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                            {
                                if(dr["PKGSTAT"] != DBNull.Value && dr["PKGSTAT"].ToString().In("P", "M", "H") )
                                {
                                    isValid = false;

                                    break;
                                }
                            }
                        }
                        else if (dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.CODE") ||
                            dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.DEC(1)") ||
                            dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.REV"))
                        {
                            string recordID = drow.Cells["SSNORIG"].Value.ToString();

                            foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                            {
                                // Second rule: the fund code, DEC and REV cells are skipped for a
                                // student whose PKGSTAT is N.
                                if (dr["PKGSTAT"] != DBNull.Value && dr["PKGSTAT"].ToString() == "N")
                                {
                                    isValid = false;

                                    break;
                                }
                            }
                        }
                        else if (dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTR") ||
                            dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTRDATE") ||
                            dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.NEXTBATCH"))
                        {
                            string recordID = drow.Cells["SSNORIG"].Value.ToString();

                            foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                            {
                                // Third rule: award letter, award letter date and next batch cells
                                // are filled only when PKGSTAT is P, M or H, so a null PKGSTAT
                                // also skips them.
                                if (dr["PKGSTAT"] == DBNull.Value || (dr["PKGSTAT"] != DBNull.Value && !(dr["PKGSTAT"].ToString().In("P", "M", "H"))))
                                {
                                    isValid = false;

                                    break;
                                }
                            }
                        }

                        if (isValid)
                        {
                            // entity is the table part before the first '.', which selects how the
                            // value is prefilled.
                            string entity = row.Cells[4].Value.ToString().Substring(0, row.Cells[4].Value.ToString().IndexOf('.'));
                            
                            if (string.Compare(entity, "tbl_P_StudentTermDef", true) == 0)
                            {
                                string recordID = drow.Cells["SSNORIG"].Value.ToString();
                                // The term number is the sixth character of the field label. For a
                                // label whose sixth character is 3, fieldNumber is 3.
                                int fieldNumber = Convert.ToInt32(row.Cells[1].Value.ToString().Substring(5, 1));
                                string nameID = string.Empty;
                                string trans = string.Empty;

                                // The student's NAMEID and TRANS come from data. With one row per
                                // SSNORIG, this loop sets them once.
                                foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                                {
                                    nameID = dr["NAMEID"].ToString();
                                    trans = dr["TRANS"].ToString();
                                }

                                int count = 1;

                                // The student's term rows are counted from 1 in TERM order. The
                                // fieldNumber-th row's ENROLLDESC is shown when the new value is
                                // blank; otherwise the new value is shown. A student with fewer
                                // terms keeps the bound cell value.
                                foreach (DataRow dr in this.studentTermDef.Select(string.Format("SSNORIG = '{0}' and NAMEID = '{1}' and TRANS = '{2}'", recordID, nameID, trans), "TERM"))
                                {
                                    if (fieldNumber == count)
                                    {
                                        if(row.Cells[2].Value == null || (row.Cells[2].Value != null && string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                                        {
                                            drow.Cells[cn].Value = dr["ENROLLDESC"].ToString();
                                        }
                                        else
                                        {
                                            drow.Cells[cn].Value = row.Cells[2].Value;
                                        }

                                        break;
                                    }

                                    count++;
                                }
                            }
                            else if(string.Compare(entity, "tbl_P_StudentFund", true) == 0)
                            {
                                // A non-blank fund value is copied straight into every student's
                                // cell.
                                if (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString()))
                                {
                                    drow.Cells[cn].Value = row.Cells[2].Value;
                                }
                                else
                                {
                                    string recordID = drow.Cells["SSNORIG"].Value.ToString();
                                    string nameID = string.Empty;
                                    string trans = string.Empty;

                                    foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                                    {
                                        nameID = dr["NAMEID"].ToString();
                                        trans = dr["TRANS"].ToString();
                                    }

                                    // With a blank new value, the student's existing fund rows are
                                    // scanned in CODE order.
                                    foreach (DataRow dr in this.studentFund.Select(string.Format("SSNORIG = '{0}' and NAMEID = '{1}' and TRANS = '{2}'", recordID, nameID, trans), "CODE"))
                                    {
                                        if (cn == "CODE")
                                        {
                                            if (row.Cells[2].Value == null || (row.Cells[2].Value != null && string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                                            {
                                                // The CODE column takes the first fund's code in
                                                // CODE order.
                                                drow.Cells[cn].Value = dr["CODE"].ToString();

                                                break;
                                            }
                                        }

                                        if (cn == "DEC")
                                        {
                                            if (row.Cells[2].Value == null || (row.Cells[2].Value != null && string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                                            {
                                                // DEC takes the status of the first fund whose code
                                                // equals the CODE already shown in this row. This
                                                // relies on the CODE column having been filled
                                                // earlier in this pass.
                                                if (drow.Cells["CODE"].Value.ToString() == dr["CODE"].ToString())
                                                {
                                                    drow.Cells[cn].Value = dr["DEC"].ToString();

                                                    break;
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                        }

                                        if (cn == "REV")
                                        {
                                            if (row.Cells[2].Value == null || (row.Cells[2].Value != null && string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())))
                                            {
                                                // REV needs both the CODE and DEC shown in the row
                                                // to match a fund row, so both must already have
                                                // been filled.
                                                if (drow.Cells["CODE"].Value.ToString() == dr["CODE"].ToString() && drow.Cells["DEC"].Value.ToString() == dr["DEC"].ToString())
                                                {
                                                    drow.Cells[cn].Value = dr["REV"].ToString();

                                                    break;
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                        }

                                        // Reached only for a fund column other than CODE, DEC or
                                        // REV.
                                        drow.Cells[cn].Value = row.Cells[2].Value;

                                        break;
                                    }
                                }
                            }
                            else if (Convert.ToBoolean(row.Cells[3].Value) ||
                                (row.Cells[2].Value != null && row.Cells[2].Value.GetType() != typeof(bool) && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString())) ||
                                (row.Cells[2].Value != null && row.Cells[2].Value.GetType() == typeof(bool) && Convert.ToBoolean(row.Cells[2].Value)))
                            {
                                // With the column-3 flag set, the student's value is replaced by
                                // false for bool cells and DBNull otherwise. Without it, the new
                                // value is copied, with bool values converted.
                                if (Convert.ToBoolean(row.Cells[3].Value) && !string.IsNullOrWhiteSpace(cn))
                                {
                                    if (drow.Cells[cn].Value.GetType() == typeof(bool))
                                    {
                                        drow.Cells[cn].Value = false;
                                    }
                                    else
                                    {
                                        drow.Cells[cn].Value = DBNull.Value;
                                    }
                                }
                                else if (!string.IsNullOrWhiteSpace(cn))
                                {
                                    if (row.Cells[2].Value.GetType() == typeof(bool))
                                    {
                                        (drow.Cells[cn] as DataGridViewMultiEditCell).Value = Convert.ToBoolean(row.Cells[2].Value);
                                    }
                                    else
                                    {
                                        drow.Cells[cn].Value = row.Cells[2].Value;
                                    }
                                }
                            }
                        }
                        else if (string.Compare(row.Cells[4].Value.ToString().Substring(0, row.Cells[4].Value.ToString().IndexOf('.')), "tbl_P_StudentTermDef", true) == 0)
                        {
                            // Term cells that fail the first rule still show the student's
                            // existing ENROLLDESC for that term, so the grid displays the current
                            // value.
                            int fieldNumber = Convert.ToInt32(row.Cells[1].Value.ToString().Substring(5, 1));
                            string recordID = drow.Cells["SSNORIG"].Value.ToString();
                            string nameID = string.Empty;
                            string trans = string.Empty;

                            foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                            {
                                nameID = dr["NAMEID"].ToString();
                                trans = dr["TRANS"].ToString();
                            }

                            int count = 1;

                            foreach (DataRow dr in this.studentTermDef.Select(string.Format("SSNORIG = '{0}' and NAMEID = '{1}' and TRANS = '{2}'", recordID, nameID, trans), "TERM"))
                            {
                                if (fieldNumber == count)
                                {
                                   drow.Cells[cn].Value = dr["ENROLLDESC"].ToString();

                                    break;
                                }

                                count++;
                            }
                        }
                    }
                }
            }

            // CellValueChanged is hooked only after the prefill, so the values written above are
            // not marked Changed by DataGridViewSave_CellValueChanged.
            dgv.CellValueChanged += this.DataGridViewSave_CellValueChanged;
        }

        /// <summary>
        /// Handles ButtonHelp's click event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Help for the save form, under a different topic number from DisplayHelp's.
            Genlib.ShowHelp(this, PackagingModule.Instance.IdentityCode, 5002);
        }

        /// <summary>
        /// Handles DataGridViewSave's data binding complete event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridViewSave_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Only a full reset of the binding runs the per-cell locking. The same three PKGSTAT
            // rules as in SetupSaveGrid decide which cells stay editable.
            if(e.ListChangedType == ListChangedType.Reset)
            {
                DataGridView dgv = sender as DataGridView;

                foreach (DataGridViewRow row in this.dataGridView1.Rows)
                {
                    if (Convert.ToBoolean(row.Cells[0].Value))
                    {
                        // cn is derived from the field grid's table.field text in the same way as
                        // in SetupSaveGrid, so it names the bound column.
                        string cn = row.Cells[4].Value.ToString().Substring(row.Cells[4].Value.ToString().IndexOf('.') + 1);

                        foreach (DataGridViewRow drow in dgv.Rows)
                        {
                            bool isValid = true;

                            if (dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AYPROFILE") ||
                                dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.DEFAULTSTATUS") ||
                                dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.SAP") ||
                                dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 1) ||
                                dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 2) ||
                                dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 3) ||
                                dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 4) ||
                                dgv.Columns[cn].HeaderText == string.Format(ApplicationObjects.DataDictionary.GetText("P.L.TermEnrollment"), 5))
                            {
                                string recordID = drow.Cells["SSNORIG"].Value.ToString();

                                foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                                {
                                    if (dr["PKGSTAT"] != DBNull.Value && dr["PKGSTAT"].ToString().In("P", "M", "H"))
                                    {
                                        isValid = false;

                                        break;
                                    }
                                }
                            }
                            else if (dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.CODE") ||
                                dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.DEC(1)") ||
                                dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.REV"))
                            {
                                string recordID = drow.Cells["SSNORIG"].Value.ToString();

                                foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                                {
                                    if (dr["PKGSTAT"] != DBNull.Value && dr["PKGSTAT"].ToString() == "N")
                                    {
                                        isValid = false;

                                        break;
                                    }
                                }
                            }
                            else if (dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTR") ||
                                dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTRDATE") ||
                                dgv.Columns[cn].HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.NEXTBATCH"))
                            {
                                string recordID = drow.Cells["SSNORIG"].Value.ToString();

                                foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                                {
                                    if (dr["PKGSTAT"] == DBNull.Value || (dr["PKGSTAT"] != DBNull.Value && !(dr["PKGSTAT"].ToString().In("P", "M", "H"))))
                                    {
                                        isValid = false;

                                        // Award cells that fail the third rule are shaded here and
                                        // are also locked and unmarked in the invalid branch
                                        // below.
                                        drow.Cells[cn].Style.BackColor = System.Drawing.SystemColors.Control;

                                        break;
                                    }
                                }
                            }

                            if (isValid)
                            {
                                if (string.Compare(row.Cells[4].Value.ToString().Substring(0, row.Cells[4].Value.ToString().IndexOf('.')), "tbl_P_StudentTermDef", true) == 0)
                                {
                                    string recordID = drow.Cells["SSNORIG"].Value.ToString();
                                    int fieldNumber = Convert.ToInt32(row.Cells[1].Value.ToString().Substring(5, 1));
                                    string nameID = string.Empty;
                                    string trans = string.Empty;

                                    foreach (DataRow dr in data.Select(string.Format("SSNORIG = '{0}'", recordID)))
                                    {
                                        nameID = dr["NAMEID"].ToString();
                                        trans = dr["TRANS"].ToString();
                                    }

                                    // Compute counts the student's term rows. For example, a
                                    // student with two term rows gets ENROLLDESC3 to ENROLLDESC5
                                    // locked, shaded and unmarked.
                                    int count = (int)this.studentTermDef.Compute("count(SSNORIG)", string.Format("SSNORIG = '{0}' and NAMEID = '{1}' and TRANS = '{2}'", recordID, nameID, trans));

                                    if (fieldNumber > count)
                                    {
                                        // The cell's exact type decides which Changed flag is
                                        // cleared. Clearing it keeps Save_Changes from writing the
                                        // cell.
                                        if (drow.Cells[cn].GetType() == typeof(DataGridViewGComboBoxCell))
                                        {
                                            (drow.Cells[cn] as DataGridViewGComboBoxCell).Changed = false;
                                            (drow.Cells[cn] as DataGridViewGComboBoxCell).ReadOnly = true;
                                            (drow.Cells[cn] as DataGridViewGComboBoxCell).Style.BackColor = System.Drawing.SystemColors.Control;
                                        }
                                        else
                                        {
                                            (drow.Cells[cn] as DataGridViewMultiEditCell).Changed = false;
                                            (drow.Cells[cn] as DataGridViewMultiEditCell).ReadOnly = true;
                                            (drow.Cells[cn] as DataGridViewMultiEditCell).Style.BackColor = System.Drawing.SystemColors.Control;
                                        }
                                    }
                                }
                                else if ((Convert.ToBoolean(row.Cells[3].Value) || (row.Cells[2].Value != null && !string.IsNullOrWhiteSpace(row.Cells[2].Value.ToString()))) && (row.Cells[2].Value != null && row.Cells[2].Value.GetType() == typeof(bool)))
                                {
                                    (drow.Cells[cn] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;
                                }
                            }
                            else
                            {
                                // A cell that fails its rule switches to checkbox display when the
                                // new value is bool, and is then locked, shaded and unmarked.
                                if (row.Cells[2].Value != null && row.Cells[2].Value.GetType() == typeof(bool))
                                {
                                    (drow.Cells[cn] as DataGridViewMultiEditCell).EditControlType = DataGridViewMultiEditCell.MultiEditType.CheckBox;
                                }

                                if (drow.Cells[cn].GetType() == typeof(DataGridViewGComboBoxCell))
                                {
                                    (drow.Cells[cn] as DataGridViewGComboBoxCell).Changed = false;
                                    (drow.Cells[cn] as DataGridViewGComboBoxCell).ReadOnly = true;
                                    (drow.Cells[cn] as DataGridViewGComboBoxCell).Style.BackColor = System.Drawing.SystemColors.Control;
                                }
                                else
                                {
                                    (drow.Cells[cn] as DataGridViewMultiEditCell).Changed = false;
                                    (drow.Cells[cn] as DataGridViewMultiEditCell).ReadOnly = true;
                                    (drow.Cells[cn] as DataGridViewMultiEditCell).Style.BackColor = System.Drawing.SystemColors.Control;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles DataGridViewSave's cell value changed event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridViewSave_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if(e.RowIndex > -1)
            {
                DataGridView dgv = sender as DataGridView;
                // The edited cell is marked Changed at the end of this handler in every branch.
                bool flagChanged = true;

                // handle award letter change
                if(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTR"))
                {
                    // The date column is found by its header text; only the first match is
                    // updated.
                    foreach(DataGridViewColumn col in dgv.Columns)
                    {
                        if(col.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTRDATE"))
                        {
                            // Handlers are detached so writing the date does not run the date
                            // branch and write the letter back.
                            dgv.CellValueChanged -= this.DataGridViewSave_CellValueChanged;
                            dgv.CellMouseUp -= this.DataGridViewSave_CellMouseUp;
                            dgv.CurrentCellDirtyStateChanged -= this.DataGridViewSave_CurrentCellDirtyStateChanged;

                            // A checked letter gives Genlib.Now and an unchecked one gives DBNull.
                            // The date cell is marked Changed so it is saved together with the
                            // letter.
                            dgv.Rows[e.RowIndex].Cells[col.Index].Value = (Convert.ToBoolean(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value) ? (object)Genlib.Now : DBNull.Value);
                            (dgv.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = true;

                            dgv.CellValueChanged += this.DataGridViewSave_CellValueChanged;
                            dgv.CellMouseUp += this.DataGridViewSave_CellMouseUp;
                            dgv.CurrentCellDirtyStateChanged += this.DataGridViewSave_CurrentCellDirtyStateChanged;

                            break;
                        }
                    }
                }
                // handle award date change
                else if(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTRDATE"))
                {
                    foreach (DataGridViewColumn col in dgv.Columns)
                    {
                        if (col.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.AWARDLTR"))
                        {
                            dgv.CellValueChanged -= this.DataGridViewSave_CellValueChanged;
                            dgv.CellMouseUp -= this.DataGridViewSave_CellMouseUp;
                            dgv.CurrentCellDirtyStateChanged -= this.DataGridViewSave_CurrentCellDirtyStateChanged;
                            
                            // The letter is checked unless the date cell holds DBNull, and it is
                            // marked Changed so both values are saved.
                            dgv.Rows[e.RowIndex].Cells[col.Index].Value = !(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == DBNull.Value);
                            (dgv.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = true;

                            dgv.CellValueChanged += this.DataGridViewSave_CellValueChanged;
                            dgv.CellMouseUp += this.DataGridViewSave_CellMouseUp;
                            dgv.CurrentCellDirtyStateChanged += this.DataGridViewSave_CurrentCellDirtyStateChanged;

                            break;
                        }
                    }
                }
                // handle disbursement code change
                else if (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].OwningColumn.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.CODE"))
                {
                    // A blank fund code clears, locks and unmarks this student's DEC and REV
                    // cells, so no status or REV value is saved without a code. A non-blank code
                    // unlocks both.
                    if (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null || (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null && string.IsNullOrWhiteSpace(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())))
                    {
                        foreach (DataGridViewColumn col in dgv.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.DEC(1)"))
                            {
                                dgv.Rows[e.RowIndex].Cells[col.Index].Value = DBNull.Value;
                                dgv.Rows[e.RowIndex].Cells[col.Index].ReadOnly = true;
                                (dgv.Rows[e.RowIndex].Cells[col.Index] as DataGridViewGComboBoxCell).Changed = false;
                            }
                            else if (col.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.REV"))
                            {
                                dgv.Rows[e.RowIndex].Cells[col.Index].Value = DBNull.Value;
                                dgv.Rows[e.RowIndex].Cells[col.Index].ReadOnly = true;
                                (dgv.Rows[e.RowIndex].Cells[col.Index] as DataGridViewMultiEditCell).Changed = false;
                            }
                        }
                    }
                    else
                    {
                        foreach (DataGridViewColumn col in dgv.Columns)
                        {
                            if (col.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.DEC(1)"))
                            {
                                dgv.Rows[e.RowIndex].Cells[col.Index].ReadOnly = false;
                            }
                            else if (col.HeaderText == ApplicationObjects.DataDictionary.GetText("P.F.REV"))
                            {
                                dgv.Rows[e.RowIndex].Cells[col.Index].ReadOnly = false;
                            }
                        }
                    }
                }
                
                if(flagChanged)
                {
                    // The exact cell type selects which Changed flag to set, so Save_Changes picks
                    // up the edit.
                    if (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].GetType() == typeof(DataGridViewGComboBoxCell))
                    {
                        (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewGComboBoxCell).Changed = true;
                    }
                    else if (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].GetType() == typeof(DataGridViewMultiEditCell))
                    {
                        (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewMultiEditCell).Changed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles Data's column changing event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void Data_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            // A plain null is not accepted as a DataRow value. Swapping it for DBNull here means
            // the stored value for these four columns is DBNull.
            if (e.Column == (sender as DataTable).Columns["HousePlan"] || // handle HOUSEPLAN column of DataTable converting empty string to dbnull ( The control of ComboBox is null if entry to update is empty string)
                e.Column == (sender as DataTable).Columns["YRCOLL"] || // handle YRCOLL column of DataTable converting empty string to dbnull ( The control of ComboBox is null if entry to update is empty string)
                e.Column == (sender as DataTable).Columns["PELLCOA"] || // handle PELLCOA column of DataTable converting empty string to dbnull ( The control of TextBox is null if entry to update is empty string)
                e.Column == (sender as DataTable).Columns["AWARDLTRDATE"]) // handle AWARDLTRDATE column of DataTable converting empty string to dbnull ( The control of DateTimePicker is null if entry to update is empty string)
            {
                if(e.ProposedValue == null)
                {
                    e.ProposedValue = DBNull.Value;
                }
            }
        }

        /// <summary>
        /// Handles DataGridViewSave's cell mouse up event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridViewSave_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                DataGridView dgv = sender as DataGridView;

                // A click on a bool-valued cell ends the edit at once, so the checkbox change
                // reaches DataGridViewSave_CellValueChanged immediately.
                if (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null && dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.GetType() == typeof(bool))
                {
                    dgv.EndEdit();
                }
            }
        }

        /// <summary>
        /// Handles DataGridViewSave's current cell dirty state changed event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void DataGridViewSave_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Committing on dirty gives the same immediate commit for combo and edit cells.
            if ((sender as DataGridView).IsCurrentCellDirty)
            {
                (sender as DataGridView).CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
