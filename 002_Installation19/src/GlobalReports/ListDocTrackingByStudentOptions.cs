using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Options of the list of tracked documents by student: one student by SSN, or several by selection criteria
    /// or a file of SSNs, in a sort order and with one document status.
    /// </summary>
    public class ListDocTrackingByStudentOptions : GlobalReportOptionBase, IReportOptions, IVisualComponent
    {
        /// <summary>
        /// The report options UI.
        /// </summary>
        private ListDocTrackingByStudentUI userInterface = null;

        /// <summary>
        /// Indicator whether single or multiple is selected.
        /// </summary>
        private bool isSingle = true;

        /// <summary>
        /// Gets a value indicating whether several students can be listed.
        /// </summary>
        public bool AllowMultiple
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the students can be chosen by selection criteria.
        /// </summary>
        public bool AllowSelectionCriteria
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether one student can be listed.
        /// </summary>
        public bool AllowSingle
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the students can be read from a file of SSNs.
        /// </summary>
        public bool AllowSSN
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("B.L.ListDocTrackingByStudent"); }
        }

        /// <summary>
        /// Gets the destinations of the report.
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get { return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Screen; }
        }

        /// <summary>
        /// Gets the students chosen by selection criteria or SSN file; all students when null.
        /// </summary>
        public DataTable Filter
        {
            get;
            protected set;
        }

        /// <summary>
        /// Lets the user enter the SSNs of the students.
        /// </summary>
        /// <returns><c>true</c> if SSNs were entered; otherwise, <c>false</c>.</returns>
        public bool BuildSSNFile()
        {
            // If the dialog is cancelled, Filter keeps its earlier value, and the result is judged
            // on that earlier filter.
            bool retVal = false;

            using (FrmSSNFile frm = new FrmSSNFile("*.F.SSNORIGNOTES", "*.F.SSNORIGNOTES"))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = frm.EnteredValues;
                }
            }

            if (this.Filter != null)
            {
                retVal = this.Filter.Rows.Count > 0;
                new GlobalQuery().VerifyMergeTable(this.Filter, QueryBase.RecordType.Demographic);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the options UI.
        /// </summary>
        /// <returns>The options UI.</returns>
        public UserControl GetInterface()
        {
            // The UI is created once and reused. Run and the options read the same instance.
            if (this.userInterface == null)
            {
                this.userInterface = new ListDocTrackingByStudentUI();
            }

            return this.userInterface;
        }

        /// <summary>
        /// Shows the options of one student or of several.
        /// </summary>
        /// <param name="issingle">True for one student.</param>
        public void OnSingleMultipleChange(bool issingle)
        {
            ((ListDocTrackingByStudentUI)this.GetInterface()).ShowPanel(issingle ? 1 : 2);
            // Run reads this flag. The shown panel and the flag change together.
            this.isSingle = issingle;
        }

        /// <summary>
        /// Runs the report.
        /// </summary>
        /// <returns>True: the report was run.</returns>
        public bool Run()
        {
            ListDocTrackingByStudentCtrl ctrl = new ListDocTrackingByStudentCtrl();

            // GetInterface must have been called before Run, because userInterface is read here
            // without a null check.
            ctrl.ReportName = this.Name;
            ctrl.IsSingle = this.isSingle;
            ctrl.SSN = this.userInterface.SSN;
            ctrl.SortOrder = this.userInterface.SortOrder;
            ctrl.DocumentStatus = this.userInterface.DocumentStatus;
            ctrl.Filter = this.Filter;
            ctrl.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Report_Error);
            ctrl.OutputTo = this.OutputTo;
            ctrl.ReportPassword = this.ReportPassword;

            // The report is output only when it was generated and exists. Run returns true either
            // way.
            if (ctrl.GenerateReport() && ctrl.Report != null)
            {
                this.OutputReport(ctrl.Report);
            }

            return true;
        }

        /// <summary>
        /// Lets the user choose the students by selection criteria.
        /// </summary>
        public void ShowSelectionCriteria()
        {
            GlobalQuery query = new GlobalQuery();
            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.Demographic, true))
            {
                frm.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(this.Frm_BrowseData);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // A cancelled dialog leaves Filter as it was.
                    this.Filter = frm.SelectedRecords;

                    // With no picked records but a saved query title, the query is run to get the
                    // students.
                    if (this.Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
                    {
                        this.Filter = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.Demographic, true);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the options.
        /// </summary>
        /// <returns>True if the options are valid.</returns>
        public bool ValidateOptions()
        {
            // The options are invalid until the UI has been created.
            if (this.userInterface == null)
            {
                return false;
            }

            return this.userInterface.IsValid();
        }

        /// <summary>
        /// Reads a file of SSNs as the students of the report.
        /// </summary>
        /// <param name="filename">The file, one SSN a line.</param>
        /// <returns><c>true</c> if every line is a valid SSN; otherwise, <c>false</c>.</returns>
        public bool ValidateSSNFile(string filename)
        {
            bool retVal = true;

            string[] ssns = File.ReadAllLines(filename);

            // An existing Filter is reused with its columns and only its rows are cleared. A new
            // one gets just the SSNORIG column.
            if (this.Filter != null)
            {
                this.Filter.Rows.Clear();
            }
            else
            {
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG", typeof(string)));
            }

            for (int i = 0; i < ssns.Length; i++)
            {
                if (Genlib.IsValidSSN(ssns[i]))
                {
                    DataRow row = this.Filter.NewRow();
                    // Dashes are removed, e.g. "123-45-6789" becomes "123456789".
                    row["SSNORIG"] = ssns[i].Replace("-", string.Empty);
                    this.Filter.Rows.Add(row);
                }
                else
                {
                    // The first invalid line stops the reading. The rows read before it stay in
                    // Filter, but the result is false.
                    retVal = false;
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_SSN_FILE", MessageBoxButtons.OK, MessageBoxIcon.None);
                    break;
                }
            }

            if (retVal)
            {
                new GlobalQuery().VerifyMergeTable(this.Filter, QueryBase.RecordType.Demographic);
                // The file counts as valid only if rows remain after VerifyMergeTable.
                retVal = this.Filter.Rows.Count > 0;
            }

            return retVal;
        }

        /// <summary>
        /// Releases the options UI.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // DisposedValue keeps the UI from being disposed twice. The base Dispose is always
            // called.
            if (!this.DisposedValue && disposing)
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
        /// Supplies the students with tracked documents to browse in the selection criteria.
        /// </summary>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Browsing offers only students with tracked documents, one row each.
                    cmd.CommandText = "SELECT DISTINCT tbl_A_Demographic.SSNORIG, NAMEL, NAMEF, NAMEM FROM tbl_A_Demographic INNER JOIN tbl_A_DocTracking ON tbl_A_Demographic.SSNORIG = tbl_A_DocTracking.SSNORIG";

                    DataTable dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dt, "B", new string[] { "tbl_A_Demographic" });

                    dt.DefaultView.Sort = "SSNORIG";
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["SSNORIG"] };
                    // ToTable copies the view, so the rows come in SSN order.
                    e.Data = dt.DefaultView.ToTable();
                }
            }
        }
    }
}
