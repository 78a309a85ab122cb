namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Options for the packaging record report.
    /// </summary>
    public class PackagingRecordOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        /// <summary>
        /// The report options UI.
        /// </summary>
        private PackagingRecordUI userInterface = null;

        /// <summary>
        /// When true, the report runs in entry mode and AllowMultiple reports false, so only
        /// single-student selection is offered.
        /// </summary>
        private bool entryMode = false;

        /// <summary>
        /// Indicator whether single or multiple is selected.
        /// </summary>
        private bool isSingle = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingRecordOptions"/> class.
        /// </summary>
        public PackagingRecordOptions()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingRecordOptions"/> class.
        /// </summary>
        /// <param name="entrymode">if set to <c>true</c> [entrymode].</param>
        public PackagingRecordOptions(bool entrymode)
            : base()
        {
            this.entryMode = entrymode;
        }

        /// <summary>
        /// Gets a value indicating whether [allow multiple].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow multiple]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowMultiple
        {
            get { return !this.entryMode; }
        }

        /// <summary>
        /// Gets a value indicating whether [allow selection criteria].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow selection criteria]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowSelectionCriteria
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether [allow single].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow single]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowSingle
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether [allow SSN].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow SSN]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowSSN
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the default SSN.
        /// </summary>
        /// <value>
        /// The default SSN.
        /// </value>
        public string DefaultSSN
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("P.L.PackagingRecord");
            }
        }

        /// <summary>
        /// Gets the output options.
        /// </summary>
        /// <value>
        /// The output options.
        /// </value>
        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get { return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Screen; }
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public DataTable Filter
        {
            get;
            protected set;
        }

        /// <summary>
        /// Build the SSN File filter table from the supplied list.
        /// </summary>
        /// <returns><c>true</c> if the table contained records; otherwise, <c>false</c>.</returns>
        public bool BuildSSNFile()
        {
            // The result is false unless the table holds at least one row after the dialog. A
            // cancelled dialog leaves the cleared or new empty table in place, so cancelling
            // returns false.
            bool retVal = false;

            if (this.Filter != null)
            {
                this.Filter.Rows.Clear();
            }
            else
            {
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG"));
            }

            using (FrmSSNFile frm = new FrmSSNFile("*.F.SSNORIGNOTES", "*.F.SSNORIGNOTES"))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // On OK the dialog's table replaces the prepared one entirely. If
                    // EnteredValues is null, Filter becomes null, verification is skipped and the
                    // method returns false.
                    this.Filter = frm.EnteredValues;
                }
            }

            if (this.Filter != null)
            {
                // The row count is taken before VerifyMergeTable runs on the table.
                retVal = this.Filter.Rows.Count > 0;

                PackagingQuery pquery = new PackagingQuery();
                pquery.VerifyMergeTable(this.Filter, QueryBase.RecordType.Award);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the interface.
        /// </summary>
        /// <returns>Gets the option interface</returns>
        public UserControl GetInterface()
        {
            // The UI is built once and reused. DefaultSSN is copied only at creation, so setting
            // it afterwards does not change an existing UI.
            if (this.userInterface == null)
            {
                this.userInterface = new PackagingRecordUI();
                this.userInterface.SSN = this.DefaultSSN;
            }

            return this.userInterface;
        }

        /// <summary>
        /// Met when the single multiple change is performed.
        /// </summary>
        /// <param name="issingle">if set to <c>true</c> [issingle].</param>
        public void OnSingleMultipleChange(bool issingle)
        {
            ((PackagingRecordUI)this.GetInterface()).ShowPanel(issingle ? 1 : 2);
            // Panel 1 is the single-student panel and panel 2 the multiple one. GetInterface
            // creates the UI if needed, so this call also works before the UI is shown.
            this.isSingle = issingle;
        }

        /// <summary>
        /// Runs the report.
        /// </summary>
        /// <returns>Indicator whether run is successful</returns>
        public bool Run()
        {
            PackagingRecordCtrl ctrl = new PackagingRecordCtrl();

            ctrl.ReportName = this.Name;
            // userInterface is read directly here, so GetInterface must have been called before
            // Run.
            ctrl.SSN = userInterface.SSN;
            ctrl.IsSingle = this.isSingle;
            ctrl.SortOrder = this.userInterface.SortOrder;
            ctrl.Filter = this.Filter;

            // A new control and handler are made on every run, so handlers do not pile up on a
            // shared instance.
            ctrl.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(Report_Error);
            ctrl.OutputTo = this.OutputTo;
            ctrl.ReportPassword = this.ReportPassword;
            // Output happens only when generation succeeds and produces a report object. Either
            // way, Run returns true.
            if (ctrl.GenerateReport())
            {
                if (ctrl.Report != null)
                {
                    this.OutputReport(ctrl.Report);
                }
            }

            return true;
        }

        /// <summary>
        /// Show the selection criteria.
        /// </summary>
        public void ShowSelectionCriteria()
        {
            PackagingQuery query = new PackagingQuery();
            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.Award, true))
            {
                frm.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(Frm_BrowseData);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Records picked in the dialog take precedence. The saved query is run only
                    // when none were picked and a query title was chosen. Cancelling leaves Filter
                    // unchanged.
                    this.Filter = frm.SelectedRecords;

                    if (this.Filter == null
                        && !string.IsNullOrEmpty(frm.QueryTitle))
                    {
                        // Query?
                        this.Filter = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.Award, true);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the options.
        /// </summary>
        /// <returns>Indicator whether options are valid.</returns>
        public bool ValidateOptions()
        {
            // Options count as invalid until the interface has been created.
            if (this.userInterface == null)
            {
                return false;
            }

            return this.userInterface.IsValid();
        }

        /// <summary>
        /// Validates the SSN file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns><c>true</c> if the file data is valid; otherwise, <c>false</c>.</returns>
        public bool ValidateSSNFile(string filename)
        {
            bool retVal = true;

            // Each line of the file is taken as one SSN. A missing or unreadable file throws here,
            // before Filter is touched.
            string[] ssns = System.IO.File.ReadAllLines(filename);

            if (this.Filter != null)
            {
                // The keys a list made before was completed with are found anew for the SSNs of the file
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG"));
            }
            else
            {
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG"));
            }

            for (int i = 0; i < ssns.Length; i++)
            {
                if (Genlib.IsValidSSN(ssns[i]))
                {
                    DataRow row = this.Filter.NewRow();
                    row["SSNORIG"] = ssns[i];

                    this.Filter.Rows.Add(row);
                }
                else
                {
                    retVal = false;

                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_SSN_FILE", MessageBoxButtons.OK, MessageBoxIcon.None);
                    break;
                }
            }

            // An empty file adds no rows, so it reaches this point with retVal true and then
            // returns false on the row count.
            if (retVal
                && this.Filter != null)
            {
                PackagingQuery pquery = new PackagingQuery();
                pquery.VerifyMergeTable(this.Filter, QueryBase.RecordType.Award);

                retVal = this.Filter.Rows.Count > 0;
            }

            return retVal;
        }

        /// <summary>
        /// <see cref="PackagingReportOptionBase.Dispose(bool)" />
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The UI is disposed only on explicit disposal, and only once. It is skipped if
            // something else has already disposed it.
            if (!this.DisposedValue
                && disposing)
            {
                if (this.userInterface != null && !this.userInterface.IsDisposed)
                {
                    this.userInterface.Dispose();
                    this.userInterface = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the BrowseData event of the Frm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SingleTypeCancelEventArgs{DataTable}"/> instance containing the event data.</param>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // DISTINCT is needed because the left joins to budget and fund rows repeat a
                    // student once per matching row. The inner joins limit the list to students
                    // that have both demographic and user-database rows.
                    cmd.CommandText = @"SELECT DISTINCT tbl_P_Student.SSNORIG FROM (((tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) LEFT JOIN tbl_P_StudentBudget ON tbl_P_Student.SSNORIG = tbl_P_StudentBudget.SSNORIG AND tbl_P_Student.NAMEID = tbl_P_StudentBudget.NAMEID AND tbl_P_Student.TRANS = tbl_P_StudentBudget.TRANS) LEFT JOIN tbl_P_StudentFund ON tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG AND tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID AND tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS) INNER JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG";

                    DataTable dtResults = new DataTable();
                    dtResults.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dtResults, "P", new string[] { "tbl_P_Student" });

                    dtResults.Columns["SSNORIG"].Caption = ApplicationObjects.DataDictionary.GetCaption("STUDENTSSNORIG", DataDictionaryEnum.DDElementType.Field, "P", true);
                    dtResults.Columns["SSNORIG"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);

                    dtResults.DefaultView.Sort = "SSNORIG";
                    // The primary key can be set because DISTINCT leaves each SSNORIG only once.
                    dtResults.PrimaryKey = new DataColumn[] { dtResults.Columns["SSNORIG"] };
                    // The returned table is a copy of the view, in SSNORIG order.
                    e.Data = dtResults.DefaultView.ToTable();
                }
            }
        }
    }
}
