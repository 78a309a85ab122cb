/*
 * Produces a fixed-format listing of students grouped by fund code, with per-fund award totals and
 * a final count of unduplicated students. QueryData fills reportData from a join of demographic,
 * student, fund and term tables, narrowed by fund code, packaging status and a caller-supplied
 * filter, and sorts its view with fund code first. SetupEngine creates the report engine and an
 * eight-column table with two caption rows. PrintRecord writes the record at position
 * RecordsPrinted of the sorted view, so it needs both the table and the data. The fields fundCode,
 * rowNumber and the two running totals carry state from one PrintRecord call to the next.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class ListStudentsByFundCodeCtrl : PackagingReportCtrlBase
    {
        #region Data Elements
        /// <summary>
        /// Query result. PrintRecord and GetTotalUnduplicated read it through DefaultView, so the
        /// sort set in QueryData decides the print order.
        /// </summary>
        private DataTable reportData = new DataTable();
        /// <summary>
        /// Created in SetupEngine; PrintRecord writes every caption, detail and total row into it.
        /// </summary>
        private IFixedFormatReportTable table;
        /// <summary>
        /// Fund code of the group now being printed. It starts empty, so the first record opens a
        /// group without writing a subtotal.
        /// </summary>
        private string fundCode = string.Empty;
        private string whereClause = string.Empty;
        /// <summary>
        /// Next table row to write. SetupEngine sets it just past the header rows, and PrintRecord
        /// advances it.
        /// </summary>
        private int rowNumber = 0;
        /// <summary>
        /// Sum of REV, in whole units, for the current fund group; it is printed with the c0
        /// currency format.
        /// </summary>
        private long totalFundsAwardedThisFund = 0;
        /// <summary>
        /// Number of result rows in the current fund group. It counts rows, so one student with
        /// several differing rows in a fund counts more than once.
        /// </summary>
        private long totalStudentsAwardedThisFund = 0;
        #endregion

        #region Properties
        public string QueryTitle { get; set; } = string.Empty;

        /// <summary>
        /// Merged into the query result whenever it is non-null; the default is an empty table, not
        /// null.
        /// </summary>
        public DataTable Filter { get; set; } = new DataTable();

        /// <summary>
        /// Printed in the header and compared against "SSN" in QueryData; any other value sorts by
        /// last name.
        /// </summary>
        public string SortOrder { get; set; } 

        /// <summary>
        /// "Packaged" selects status P, H or M, any other non-blank value selects every other
        /// status, and blank adds no status condition.
        /// </summary>
        public string ReportType { get; set; }

        /// <summary>
        /// Blank means all fund codes; otherwise the value is bound to the positional ? parameter.
        /// </summary>
        public string FundCode { get; set; }
        #endregion

        protected override int QueryData()
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    PackagingQuery query = new PackagingQuery();
                    // No term-table columns are selected, so DISTINCT collapses the identical rows
                    // produced when one student-fund row matches several term rows. The term join
                    // still keeps only students who have a term record.
                    string cmdText = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, " +
                        "tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, " +
                        "tbl_P_StudentFund.CODE, tbl_P_StudentFund.REV, tbl_P_StudentFund.DEC, tbl_P_Student.PKGSTAT " +
                        "FROM((tbl_A_Demographic INNER JOIN tbl_P_Student ON " +
                        "tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) " +
                        "INNER JOIN tbl_P_StudentFund ON (tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS) " +
                        "AND(tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID) AND" +
                        "(tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG)) " +
                        "INNER JOIN tbl_P_StudentTermDef ON (tbl_P_Student.TRANS = tbl_P_StudentTermDef.TRANS) " +
                        "AND(tbl_P_Student.NAMEID = tbl_P_StudentTermDef.NAMEID) AND" +
                        "(tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG) ";
                    // The parameter list is cleared so it matches the single ? placeholder that
                    // may be added below.
                    command.Parameters.Clear();
                    whereClause = string.Empty;
                    // WHERE is added only when at least one condition exists. For example,
                    // FundCode set and ReportType "Packaged" give " WHERE CODE = ? AND (PKGSTAT =
                    // 'P' OR PKGSTAT = 'H' OR PKGSTAT = 'M')"; ReportType alone gives " WHERE
                    // (PKGSTAT ...)".
                    if (!string.IsNullOrWhiteSpace(this.FundCode) || !string.IsNullOrWhiteSpace(this.ReportType))
                    {
                        whereClause += " WHERE ";
                        if (!string.IsNullOrWhiteSpace(this.FundCode))
                        {
                            whereClause += "CODE = ? ";
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", this.FundCode));
                        }
                        if (!string.IsNullOrWhiteSpace(this.ReportType))
                        {
                            // If the text is still exactly the bare keyword, no fund condition was
                            // added, so the status test needs no leading AND.
                            if (whereClause.Equals(" WHERE "))
                            {
                                if (this.ReportType.Equals("Packaged"))
                                {
                                    whereClause += "(PKGSTAT = 'P' OR PKGSTAT = 'H' OR PKGSTAT = 'M')";
                                }
                                else
                                {
                                    whereClause += "(PKGSTAT <> 'P' AND PKGSTAT <> 'H' AND PKGSTAT <> 'M')";
                                }
                            }
                            else
                            {
                                if (this.ReportType.Equals("Packaged"))
                                {
                                    whereClause += "AND (PKGSTAT = 'P' OR PKGSTAT = 'H' OR PKGSTAT = 'M')";
                                }
                                else
                                {
                                    whereClause += "AND (PKGSTAT <> 'P' AND PKGSTAT <> 'H' AND PKGSTAT <> 'M')";
                                }
                            }
                        }

                        cmdText += whereClause;
                    }
                    command.CommandText = cmdText;

                    // Rows are loaded into the existing reportData table.
                    reportData.Load(command.ExecuteReader());

                    // Merge runs whenever Filter is non-null, including the empty default table,
                    // and its result replaces reportData.
                    if (this.Filter != null)
                        reportData = query.Merge(Filter, reportData);

                    // CODE is always the first sort key, so each fund's rows are contiguous;
                    // PrintRecord's subtotal logic depends on this. SortOrder must be non-null at
                    // this point.
                    if (reportData != null)
                    {
                        if (this.SortOrder.Equals("SSN"))
                        {
                            reportData.DefaultView.Sort = "CODE, SSNORIG";
                        }
                        else
                        {
                            reportData.DefaultView.Sort = "CODE, NAMEL";
                        }
                    }
                }
            }

            // Returns the row count, or 0 if Merge returned null.
            return reportData != null ? reportData.Rows.Count : 0;
        }

        protected override bool SetupEngine()
        {

            // setup the base class members than can be set
            IFixedFormatReportEngine Output = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            Output.NewReport(1);
            // The header shows the product name, the report name, the selection query title and
            // the sort order.
            Output.InitStandardHeader(Application.ProductName, this.ReportName, this.QueryTitle, this.SortOrder, true);
            LoadReportText("PackagingListStudent");
            this.Report = Output;

            // setup the report columns
            table = Output.InsertTable(8);
            // The eight columns hold, in order: fund code, SSN, NAMEID, TRANS, last name, first
            // name, amount awarded and decision, matching what PrintRecord writes.
            table.SetColumnStats(0, 8, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(1, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(2, 4, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(3, 4, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(4, 16, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(5, 12, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(6, 7, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(7, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);

            // Captions span rows 1 and 2; row 0 gets no text.
            int lineCounter = 1;

            // The first caption row leaves column 4 empty, so its caption appears only on the
            // second row.
            table.InsertText(lineCounter, 0, GetText("P.R.Fund"));
            table.InsertText(lineCounter, 1, GetText("P.R.Social"));
            table.InsertText(lineCounter, 2, GetText("P.R.Name"));
            table.InsertText(lineCounter, 3, GetText("P.R.Trans"));
            table.InsertText(lineCounter, 5, GetText("P.R.FirstName"));
            table.InsertText(lineCounter, 6, GetText("P.R.Amount"));
            table.InsertText(lineCounter, 7, GetText("P.R.Fund"));
            table.SetCellJustification(lineCounter, 0, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 1, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 2, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 3, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 5, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 6, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter++, 7, PrintingEnum.Justification.Center);

            table.InsertText(lineCounter, 0, GetText("P.R.Code"));
            table.InsertText(lineCounter, 1, GetText("P.R.Security#"));
            table.InsertText(lineCounter, 2, GetText("P.R.Code"));
            table.InsertText(lineCounter, 3, GetText("P.R.#"));
            table.InsertText(lineCounter, 4, GetText("P.R.LastName"));
            table.InsertText(lineCounter, 5, GetTextParameter("P.R.FirstName"));
            table.InsertText(lineCounter, 6, GetText("P.R.Awarded"));
            table.InsertText(lineCounter, 7, GetText("P.R.Decision"));
            table.SetCellJustification(lineCounter, 0, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 1, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 2, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 3, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 4, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 5, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter, 6, PrintingEnum.Justification.Center);
            table.SetCellJustification(lineCounter++, 7, PrintingEnum.Justification.Center);

            // The separator takes row 3 and leaves lineCounter at 4.
            table.InsertSeparatorLine(lineCounter++);

            // make the header rows repeating header rows
            for (int i = 0; i < lineCounter; i++)
                table.SetRowHeader(i, true);

            // For example, rows 0 to 3 are marked as repeating headers, and the first detail row
            // is written at row 4.
            this.rowNumber = lineCounter;

            return true;
        }

        /// <summary>
        /// Writes one record: the previous group's subtotals first if the fund code changed, then
        /// the detail row, then the closing figures if this is the last record.
        /// </summary>
        protected override bool PrintRecord()
        {
            // get the current record from the available data
            DataRowView data = reportData.DefaultView[this.RecordsPrinted];

            // A change of CODE starts a new group. So does the first record, because fundCode
            // starts empty.
            if (!fundCode.Equals(data["CODE"].ToString()))
            {
                // A blank fundCode means this is the first record, so there is no earlier group to
                // total.
                if (!string.IsNullOrWhiteSpace(fundCode))
                {
                    // For example, if the last detail row went to row 10, rowNumber is 11. The
                    // totals go to rows 13 and 14, and after the second += 2 the new group starts
                    // at row 17. This leaves two blank rows on each side of the totals.
                    this.rowNumber += 2;
                    table.SetCellJustification(this.rowNumber, 4, PrintingEnum.Justification.Right);
                    table.InsertText(this.rowNumber, 4, $"{GetText("P.R.TotalFundsAwarded")}: ");
                    table.SetCellJustification(this.rowNumber, 6, PrintingEnum.Justification.Right);
                    table.InsertText(this.rowNumber++, 6, $"{totalFundsAwardedThisFund.ToString("c0")}");
                    table.SetCellJustification(this.rowNumber, 4, PrintingEnum.Justification.Right);
                    table.InsertText(this.rowNumber, 4, $"{GetText("P.R.SubTotStudentsPerFund")}: ");
                    table.SetCellJustification(this.rowNumber, 6, PrintingEnum.Justification.Right);
                    table.InsertText(this.rowNumber++, 6, totalStudentsAwardedThisFund);
                    this.rowNumber += 2;
                    // The totals restart from this record, because it opens the new group.
                    this.totalStudentsAwardedThisFund = 1;
                    this.totalFundsAwardedThisFund = Convert.ToInt64(data["REV"]);
                }
                else 
                {
                    // For the first group the counters start from 0, so this counts the first
                    // record.
                    this.totalStudentsAwardedThisFund++;
                    this.totalFundsAwardedThisFund += Convert.ToInt64(data["REV"]);
                }
                // The code is written only on a group's first row; later rows in the group leave
                // column 0 blank.
                table.SetCellJustification(this.rowNumber, 0, PrintingEnum.Justification.Left);
                table.InsertText(this.rowNumber, 0, $"{Convert.ToString(data["CODE"])}");
                fundCode = data["CODE"].ToString();
            }
            else 
            {
                this.totalStudentsAwardedThisFund++;
                this.totalFundsAwardedThisFund += Convert.ToInt64(data["REV"]);
            }
            table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Right);
            table.SetCellJustification(this.rowNumber, 2, PrintingEnum.Justification.Center);
            table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Center);
            table.SetCellJustification(this.rowNumber, 4, PrintingEnum.Justification.Left);
            table.SetCellJustification(this.rowNumber, 5, PrintingEnum.Justification.Left);
            table.SetCellJustification(this.rowNumber, 6, PrintingEnum.Justification.Right);
            table.SetCellJustification(this.rowNumber, 7, PrintingEnum.Justification.Center);
            // Status P, H or M prints the SSN bare. An empty or other status prefixes "*", which
            // the footnote after the last record explains.
            var packagedIndicator = !string.IsNullOrEmpty(data["PKGSTAT"].ToString()) && "PHM".Contains(data["PKGSTAT"].ToString()) ? string.Empty : "*";
            table.InsertText(this.rowNumber, 1, $"{packagedIndicator}{Genlib.FormatSSN((string)data["SSNORIG"])}");
            table.InsertText(this.rowNumber, 2, $"{data["NAMEID"]}");
            table.InsertText(this.rowNumber, 3, $"{data["TRANS"]}");
            table.InsertText(this.rowNumber, 4, $"{data["NAMEL"]}");
            table.InsertText(this.rowNumber, 5, $"{data["NAMEF"]}");
            // REV is converted to a whole number and shown as currency with no decimals.
            table.InsertText(this.rowNumber, 6, $"{Convert.ToInt64(data["REV"]).ToString("c0")}");
            table.InsertText(this.rowNumber++, 7, $"{data["DEC"]}");

            // On the last record, the final group's totals go two rows down, then one blank row,
            // the unduplicated count, one blank row and the merged footnote row. After that,
            // WriteToReport is called.
            if (this.RecordsPrinted == this.reportData.Rows.Count - 1)
            {
                this.rowNumber += 2;
                table.SetCellJustification(this.rowNumber, 4, PrintingEnum.Justification.Right);
                table.InsertText(this.rowNumber, 4, $"{GetText("P.R.TotalFundsAwarded")}: " );
                table.SetCellJustification(this.rowNumber, 6, PrintingEnum.Justification.Right);
                table.InsertText(this.rowNumber++, 6, $"{totalFundsAwardedThisFund.ToString("c0")}");
                table.SetCellJustification(this.rowNumber, 4, PrintingEnum.Justification.Right);
                table.InsertText(this.rowNumber, 4, $"{GetText("P.R.SubTotStudentsPerFund")}: ");
                table.SetCellJustification(this.rowNumber, 6, PrintingEnum.Justification.Right);
                table.InsertText(this.rowNumber++, 6, totalStudentsAwardedThisFund);
                this.rowNumber++;
                table.SetCellJustification(this.rowNumber, 4, PrintingEnum.Justification.Right);
                table.InsertText(this.rowNumber, 4, $"{GetText("P.R.TotUndupStudents")}: ");
                // This call re-sorts the view by SSNORIG, so it must stay after the final detail
                // row has been read.
                table.InsertText(this.rowNumber++, 6, GetTotalUnduplicated());
                this.rowNumber++;
                table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                table.MergeCells(this.rowNumber, 1, 5);
                table.InsertText(this.rowNumber, 1, $"{GetText("P.R.NotPackagedIndicator")}");
                table.WriteToReport();
            }

            // True while rows remain after this one; false once the last row has been written.
            return this.RecordsPrinted < reportData.Rows.Count - 1;
        }

        /// <summary>
        /// Counts distinct SSNORIG values: it sorts the view by SSNORIG and counts changes between
        /// neighbouring rows, starting at 1 for the first row. For example, SSNs A, A, B, C give 3.
        /// It needs at least one row, because it reads index 0 first.
        /// </summary>
        private long GetTotalUnduplicated() 
        {
            reportData.DefaultView.Sort = "SSNORIG";
            DataRowView previous = reportData.DefaultView[0];
            string previousSSN = previous["SSNORIG"].ToString() ?? "";
            long totalUndup = 1;
            // Index 0 compares equal to itself, so the loop adds nothing for it.
            for (var i = 0; i < reportData.Rows.Count; i++) 
            {
                var current = reportData.DefaultView[i];
                if (!previousSSN.Equals(current["SSNORIG"].ToString())) 
                {
                    totalUndup++;
                    previousSSN = current["SSNORIG"].ToString() ?? "";
                }
            }
            return totalUndup;
        }
    }
}
