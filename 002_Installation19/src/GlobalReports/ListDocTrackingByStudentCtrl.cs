using System;
using System.Data;
using System.Linq;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Lists the tracked documents of each student: code, title, status, date added, date received and whether
    /// the document is required to package or for verification.
    /// </summary>
    public class ListDocTrackingByStudentCtrl : GlobalReportCtrlBase
    {
        /// <summary>
        /// The students of the report.
        /// </summary>
        private DataTable students = new DataTable("tbl_A_Demographic");

        /// <summary>
        /// The tracked documents of the students.
        /// </summary>
        private DataTable documents = new DataTable("tbl_A_DocTracking");

        /// <summary>
        /// The texts of the document statuses.
        /// </summary>
        private DataTable statuses;

        /// <summary>
        /// The table the report is written in.
        /// </summary>
        private IFixedFormatReportTable table;

        /// <summary>
        /// Gets or sets a value indicating whether one student is listed.
        /// </summary>
        public bool IsSingle { protected get; set; }

        /// <summary>
        /// Gets or sets the SSN of the student when one is listed.
        /// </summary>
        public string SSN { protected get; set; }

        /// <summary>
        /// Gets or sets the sort order of several students: SSN or LastName.
        /// </summary>
        public string SortOrder { protected get; set; }

        /// <summary>
        /// Gets or sets the status of the documents listed for several students; all when empty.
        /// </summary>
        public string DocumentStatus { protected get; set; }

        /// <summary>
        /// Gets or sets the students chosen by selection criteria or SSN file; all when null.
        /// </summary>
        public DataTable Filter { protected get; set; }

        /// <summary>
        /// Queries the students with tracked documents and their documents.
        /// </summary>
        /// <returns>The number of students.</returns>
        protected override int QueryData()
        {
            // The status filter applies only when several students are listed. One student is
            // listed with documents of every status.
            bool byStatus = !this.IsSingle && !string.IsNullOrEmpty(this.DocumentStatus);

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The module test sits in the join, not in WHERE, so documents with no
                    // matching title in this module are still listed, with an empty title.
                    cmd.CommandText = "SELECT tbl_A_DocTracking.SSNORIG, tbl_A_DocTracking.DOCCODE, tbl_A_Document.TITLE, tbl_A_DocTracking.DOCSTATUS, tbl_A_DocTracking.DOCDTADD, tbl_A_DocTracking.RECDATE, tbl_A_DocTracking.DOCPKGREQ, tbl_A_DocTracking.DOCVERREQ " +
                        "FROM tbl_A_DocTracking LEFT JOIN tbl_A_Document ON tbl_A_DocTracking.DOCCODE = tbl_A_Document.CODE AND tbl_A_Document.[Module] = ? WHERE 1 = 1";
                    // The ? parameters are positional, so they must be added in the order their
                    // placeholders appear: module, then SSN, then status.
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Module", GlobalModule.Instance.IdentityCode));
                    if (this.IsSingle)
                    {
                        cmd.CommandText += " AND tbl_A_DocTracking.SSNORIG = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.SSN));
                    }

                    if (byStatus)
                    {
                        cmd.CommandText += " AND tbl_A_DocTracking.DOCSTATUS = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DOCSTATUS", this.DocumentStatus));
                    }

                    this.documents.Load(cmd.ExecuteReader());

                    // The second query has no module placeholder, so the first query's parameters
                    // must not carry over.
                    cmd.Parameters.Clear();
                    // The inner join lists only students with at least one tracked document, or
                    // one of the chosen status when filtered. DISTINCT turns the one row per
                    // document into one row per student.
                    cmd.CommandText = "SELECT DISTINCT tbl_A_Demographic.SSNORIG, NAMEL, NAMEF, NAMEM FROM tbl_A_Demographic INNER JOIN tbl_A_DocTracking ON tbl_A_Demographic.SSNORIG = tbl_A_DocTracking.SSNORIG WHERE 1 = 1";
                    if (this.IsSingle)
                    {
                        cmd.CommandText += " AND tbl_A_Demographic.SSNORIG = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.SSN));
                    }

                    if (byStatus)
                    {
                        cmd.CommandText += " AND tbl_A_DocTracking.DOCSTATUS = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DOCSTATUS", this.DocumentStatus));
                    }

                    this.students.Load(cmd.ExecuteReader());
                }
            }

            // The filter is ignored for one student. When Merge returns null, Clone gives an empty
            // table with the same columns, so no student is listed.
            if (this.Filter != null && !this.IsSingle)
            {
                this.students = new GlobalQuery().Merge(this.Filter, this.students) ?? this.students.Clone();
            }

            // One student is always sorted by SSN. SSNORIG comes last to order students with the
            // same name.
            this.students.DefaultView.Sort = this.SortOrder == "SSN" || this.IsSingle ? "SSNORIG" : "NAMEL, NAMEF, NAMEM, SSNORIG";
            this.documents.DefaultView.Sort = "DOCCODE";
            this.statuses = ApplicationObjects.DataDictionary.GetEntryList("DOCTRACKINGDOCSTATUS", DataDictionaryEnum.DDElementType.Field, "*");

            return this.students.DefaultView.Count;
        }

        /// <summary>
        /// Creates the engine with the standard heading and the column headings of the documents.
        /// </summary>
        /// <returns>True: the report can print.</returns>
        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine engine = ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            this.LoadReportText("GblListDocTrackByStudent");
            engine.InitStandardHeader(System.Windows.Forms.Application.ProductName, this.ReportName, string.Empty, this.IsSingle ? string.Empty : this.SortText(), true);
            this.Report = engine;

            // Seven columns, 12+28+18+10+10+8+8 = 94 wide.
            this.table = engine.InsertTable(7);
            this.table.SetColumnStats(0, 12, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(1, 28, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(2, 18, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(3, 10, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(4, 10, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(5, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(6, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);

            this.table.InsertText(0, 0, this.GetTextParameter("B.R.DocCode", "Code"));
            this.table.InsertText(0, 1, this.GetTextParameter("B.R.DocTitle", "Document"));
            this.table.InsertText(0, 2, this.GetTextParameter("B.R.DocStatus", "Status"));
            this.table.InsertText(0, 3, this.GetTextParameter("B.R.DateAdded", "Added"));
            this.table.InsertText(0, 4, this.GetTextParameter("B.R.DateReceived", "Received"));
            this.table.InsertText(0, 5, this.GetTextParameter("B.R.ReqPackage", "Package"));
            this.table.InsertText(0, 6, this.GetTextParameter("B.R.ReqVerify", "Verify"));
            this.table.InsertSeparatorLine(1);
            this.table.SetRowHeader(0, true);
            this.table.SetRowHeader(1, true);

            return true;
        }

        /// <summary>
        /// Prints one student and the student's documents; after the last student, the totals.
        /// </summary>
        /// <returns>True if more students follow.</returns>
        protected override bool PrintRecord()
        {
            // RecordsPrinted indexes the sorted view, so students print in the sort order.
            DataRowView student = this.students.DefaultView[this.RecordsPrinted];
            string ssn = student["SSNORIG"].ToString();

            // Rows are appended to one table for all students. It is written to the report only
            // after the last student.
            int row = this.table.RowCount;
            this.table.InsertText(row, 0, Genlib.FormatSSN(ssn));
            this.table.InsertText(row, 1, Genlib.FormatName(student["NAMEF"].ToString(), student["NAMEM"].ToString(), student["NAMEL"].ToString(), false));
            this.table.MergeCells(row, 1, 3);
            row++;

            // Quotes are doubled for the Select filter expression. Documents are ordered by code.
            DataRow[] studentDocuments = this.documents.Select(string.Format("SSNORIG = '{0}'", ssn.Replace("'", "''")), "DOCCODE");
            foreach (DataRow document in studentDocuments)
            {
                this.table.InsertText(row, 0, document["DOCCODE"].ToString());
                this.table.InsertText(row, 1, document["TITLE"].ToString());
                this.table.InsertText(row, 2, this.StatusText(document["DOCSTATUS"].ToString()));
                this.table.InsertText(row, 3, this.GetDate(document["DOCDTADD"]));
                this.table.InsertText(row, 4, this.GetDate(document["RECDATE"]));
                this.table.InsertText(row, 5, this.IsSet(document["DOCPKGREQ"]) ? "X" : string.Empty);
                this.table.InsertText(row++, 6, this.IsSet(document["DOCVERREQ"]) ? "X" : string.Empty);
            }

            // A blank row separates one student from the next.
            this.table.InsertText(row++, 0, string.Empty);

            // With 3 students the indexes are 0 to 2. At index 2, 2 < 2 is false, so the totals
            // follow.
            bool more = this.RecordsPrinted < this.students.DefaultView.Count - 1;
            if (!more)
            {
                // Only documents of the listed students are counted. Documents of students dropped
                // by the filter stay in the documents table but are left out here.
                int totalDocuments = this.students.DefaultView.Cast<DataRowView>().Sum(s => this.documents.Select(string.Format("SSNORIG = '{0}'", s["SSNORIG"].ToString().Replace("'", "''"))).Length);

                this.table.InsertText(row, 0, this.GetTextParameter("B.R.TotalStudents", "Total students"));
                this.table.MergeCells(row, 0, 2);
                this.table.InsertText(row++, 3, this.students.DefaultView.Count);
                this.table.InsertText(row, 0, this.GetTextParameter("B.R.TotalDocuments", "Total documents"));
                this.table.MergeCells(row, 0, 2);
                this.table.InsertText(row++, 3, totalDocuments);
                this.table.WriteToReport();
            }

            return more;
        }

        /// <summary>
        /// The text of a document status.
        /// </summary>
        private string StatusText(string status)
        {
            // When the status list is missing, or has no entry for the code, the code itself is
            // printed.
            DataRow entry = this.statuses?.Select(string.Format("Value = '{0}'", status.Replace("'", "''"))).FirstOrDefault();
            return entry == null ? status : entry["Display"].ToString();
        }

        /// <summary>
        /// The text of the sort order, as the list of sort orders shows it.
        /// </summary>
        private string SortText()
        {
            DataRow entry = ApplicationObjects.DataDictionary.GetEntryList("Sort_SSN_LastName", DataDictionaryEnum.DDElementType.Extended, "*")
                .Select(string.Format("Value = '{0}'", (this.SortOrder ?? string.Empty).Replace("'", "''"))).FirstOrDefault();
            // When no entry matches, the raw sort order is shown, which may be null.
            return entry == null ? this.SortOrder : entry["Display"].ToString();
        }

        /// <summary>
        /// Whether a yes/no field is set.
        /// </summary>
        private bool IsSet(object value)
        {
            // Null and DBNull count as not set.
            return value != null && !DBNull.Value.Equals(value) && Convert.ToBoolean(value);
        }

        /// <summary>
        /// The short date of a date field; empty when there is none.
        /// </summary>
        private string GetDate(object value)
        {
            // Null and DBNull give an empty cell.
            return value == null || DBNull.Value.Equals(value) ? string.Empty : Convert.ToDateTime(value).ToString("MM/dd/yyyy");
        }
    }
}
