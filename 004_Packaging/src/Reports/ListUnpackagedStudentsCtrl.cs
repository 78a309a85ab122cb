/*
 * Builds a fixed-format listing of students whose packaging status is N, R or U, through three
 * overrides of the base class. QueryData loads and sorts the rows, SetupEngine creates the report,
 * its seven-column table and two header lines, and PrintRecord writes one row per call. Rows come
 * from joining tbl_P_Student with tbl_A_Demographic and are narrowed by merging them with Filter
 * when it is set. SortOrder picks the sort first; only when it is none of SSN, LastName or EFC
 * does PriorityDatetype choose a date. SetSortText follows the same order, so the header names the
 * sort actually applied.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class ListUnpackagedStudentsCtrl : PackagingReportCtrlBase
    {
        /// <summary>
        /// Recognised values are SSN, LastName and EFC; any other value, including the empty
        /// default, falls through to the date sort chosen by PriorityDatetype.
        /// </summary>
        public string SortOrder { get; set; } = string.Empty;

        public string SortText { get; set; } = string.Empty;

        /// <summary>
        /// Read only when SortOrder matches none of its three values: A sorts by RECDATE, P by
        /// ENDDATE, and anything else, including empty, by READYDATE.
        /// </summary>
        public string PriorityDatetype { get; set; } = string.Empty; 

        public string QueryTitle { get; set; } = string.Empty;

        /// <summary>
        /// When not null, the loaded rows are merged with this table before sorting; null skips the
        /// merge and lists every student the query returns.
        /// </summary>
        public DataTable Filter { get; set; } = new DataTable();

        /// <summary>
        /// Holds the query result; its DefaultView supplies the sorted order PrintRecord reads, and
        /// its row count drives both the end-of-records test and the total line.
        /// </summary>
        private DataTable reportData = new DataTable();
        private IFixedFormatReportTable table;
        /// <summary>
        /// Next table row for PrintRecord to write; it starts just below the header rows and
        /// advances with each printed record.
        /// </summary>
        private int rowNumber;

        protected override int QueryData()
        {          
            using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();

                using (var cmd = cn.CreateCommand())
                {
                    PackagingQuery pq = new PackagingQuery();

                    // DISTINCT drops duplicate joined rows, and the WHERE clause keeps only the
                    // statuses N, R and U.
                    cmd.CommandText = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF," +
                        " tbl_P_Student.PKGSTAT, tbl_P_Student.EFC, tbl_P_Student.ENDDATE, tbl_P_Student.RECDATE, tbl_P_Student.READYDATE " +
                        "FROM tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG " +
                        "WHERE(((tbl_P_Student.PKGSTAT) = 'N' Or(tbl_P_Student.PKGSTAT) = 'R' Or(tbl_P_Student.PKGSTAT) = 'U'))";
                    cmd.Parameters.Clear();
                    
                    reportData.Load(cmd.ExecuteReader());

                    if (Filter != null )
                    {
                            // The merge result replaces reportData, so sorting, counting and
                            // printing all work on the merged table from here on.
                            reportData = pq.Merge(Filter, reportData);
                    }
                    if (reportData != null)
                    {
                        if (SortOrder.Equals("SSN"))
                        {
                            // Each sort has a second key that orders ties; for example, two
                            // students with the same last name are listed by SSNORIG.
                            this.reportData.DefaultView.Sort = "SSNORIG, NAMEL ";
                        }
                        else if (SortOrder.Equals("LastName"))
                        {
                            this.reportData.DefaultView.Sort = "NAMEL, SSNORIG ";
                        }
                        else if (SortOrder.Equals("EFC"))
                        {
                            this.reportData.DefaultView.Sort = "EFC, SSNORIG  ";
                        }
                        else if (PriorityDatetype.Equals("A"))                       
                        {
                            this.reportData.DefaultView.Sort = "RECDATE, NAMEL";
                        }
                        else if (PriorityDatetype.Equals("P"))
                        {
                            this.reportData.DefaultView.Sort = "ENDDATE, NAMEL";
                        }
                        else
                        {
                            this.reportData.DefaultView.Sort = "READYDATE, NAMEL";
                        }

                    }
                }
            }

            // The count is taken after any merge, so it matches the rows that PrintRecord will go
            // through.
            if (reportData != null)
            {
                return reportData.Rows.Count;
            }
            else
            {
                return 0;
            }
        }

        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine report = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);

            // Load the report text parameters
            LoadReportText("PackagingListStudent");

            // Call base class NewReport to start a new report
            report.NewReport(1);

            // SetSortText must run before the header is built, because SortText is passed into
            // InitStandardHeader on the next line.
            SetSortText();
            report.InitStandardHeader(Application.ProductName, this.ReportName, QueryTitle, SortText, true);

            // Report is assigned here; the options class reads it back after GenerateReport to
            // send the output.
            Report = report;

            // create the report table
            table = report.InsertTable(7);

            // Assign column stats
            table.SetColumnStats(0, 11, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate); 
            // Column order is SSN, name ID, trans, last name, first name, status and EFC, matching
            // the InsertText calls in PrintRecord.
            table.SetColumnStats(1, 4, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate); 
            table.SetColumnStats(2, 5, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate); 
            table.SetColumnStats(3, 16, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);   
            table.SetColumnStats(4, 12, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);   
            table.SetColumnStats(5, 9, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);   
            table.SetColumnStats(6, 6, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);

            // initialize current row number
            int curRow = 1;

            // write the column header
            table.SetCellJustification(curRow, 0, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 1, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 2, PrintingEnum.Justification.Center);                              
            table.SetCellJustification(curRow, 4, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 5, PrintingEnum.Justification.Center);

            // The first header line leaves column 3 empty; the other captions stack over the
            // second line's, for example Social above Security#.
            table.InsertText(curRow, 0, GetText("P.R.Social", ""));
            table.InsertText(curRow, 1, GetText("P.R.Name", ""));
            table.InsertText(curRow, 2, GetText("P.R.Trans", ""));
            table.InsertText(curRow, 4, GetText("P.R.FirstName", ""));
            table.InsertText(curRow++, 5, GetText("P.R.Packaging", ""));

            // write the column header(2)
            table.InsertText(curRow, 0, GetText("P.R.Security#", ""));
            table.InsertText(curRow, 1, GetText("P.R.Code", ""));
            table.InsertText(curRow, 2, GetText("P.R.#", ""));
            table.InsertText(curRow, 3, GetText("P.R.LastName", ""));
            table.InsertText(curRow, 4, GetTextParameter("P.R.FirstName", ""));
            table.InsertText(curRow, 5, GetText("P.R.Status", ""));
            table.InsertText(curRow, 6, GetText("P.R.EFC", ""));

            // SET THE REPORT COLUMNS ALIGNMENT
            table.SetCellJustification(curRow, 0, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 1, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 2, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 3, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 4, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow, 5, PrintingEnum.Justification.Center);
            table.SetCellJustification(curRow++, 6, PrintingEnum.Justification.Center);

            // add a line separator to complete the headers
            table.InsertSeparatorLine(curRow++);

            // Worked through: curRow starts at 1, becomes 2 after the first header line and 3
            // after the second, and the separator goes on row 3, leaving curRow at 4. Rows 0 to 3
            // are flagged as header rows, and data starts on row 4.
            for (int i = 0; i < curRow; i++)
            {
                table.SetRowHeader(i, true);
            }

            // set the starting report line for the data records
            this.rowNumber = curRow;

            return true;
        }

        protected override bool PrintRecord()
        {
            // Indexes the sorted view rather than Rows, so records print in the order chosen in
            // QueryData; RecordsPrinted is the zero-based position of the current record.
            DataRowView drv = reportData.DefaultView[this.RecordsPrinted];

            string OverPaymentFlag = string.Empty;
            table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
            table.SetCellJustification(rowNumber, 1, PrintingEnum.Justification.Center);
            table.SetCellJustification(rowNumber, 2, PrintingEnum.Justification.Center);
            table.SetCellJustification(rowNumber, 3, PrintingEnum.Justification.Left);
            table.SetCellJustification(rowNumber, 4, PrintingEnum.Justification.Left);
            table.SetCellJustification(rowNumber, 5, PrintingEnum.Justification.Center);
            table.SetCellJustification(rowNumber, 6, PrintingEnum.Justification.Right);


            table.InsertText(rowNumber, 0, string.Format("{0}{1}", Genlib.FormatSSN(drv["SSNORIG"].ToString()), OverPaymentFlag));
            table.InsertText(rowNumber, 1, string.Format("{0}", drv["NAMEID"]));
            table.InsertText(rowNumber, 2, string.Format("{0}", drv["TRANS"]));
            table.InsertText(rowNumber, 3, string.Format("{0}", drv["NAMEL"]));
            table.InsertText(rowNumber, 4, string.Format("{0}", drv["NAMEF"]));
            table.InsertText(rowNumber, 5, string.Format("{0}", drv["PKGSTAT"]));
            // A DBNull EFC prints as an empty cell.
            table.InsertText(rowNumber++, 6, string.Format("{0}", System.DBNull.Value.Equals(drv["EFC"]) ? string.Empty : System.Convert.ToString(drv["EFC"])));

            // Is this the last row in the table?
            if (this.RecordsPrinted == (this.reportData.Rows.Count - 1))
            {
                // total count of records to be printed
                rowNumber++;
                // On the last record one row is left blank before the total. If the last data row
                // was 10, rowNumber is 11 after it and 12 after the increment above, so row 11
                // stays empty and the total goes on row 12.
                table.SetCellJustification(rowNumber, 3, PrintingEnum.Justification.Right);
                table.InsertText(rowNumber, 3, string.Format("{0}: ", GetText("P.R.TotalStudents", "")));

                // add the total count of records.
                table.SetCellJustification(rowNumber, 4, PrintingEnum.Justification.Right);
                table.InsertText(rowNumber, 4, reportData.Rows.Count); 
                // WriteToReport is called only after the last record and the total line have been
                // added.
                table.WriteToReport();
            }

            // Returns true while records remain. With 3 rows, the calls at positions 0 and 1
            // return true, and the call at 2 writes the total and returns false.
            return this.RecordsPrinted < (reportData.Rows.Count - 1);
        }
        /// <summary>
        /// Uses the same precedence as the sort in QueryData; for example, an empty SortOrder with
        /// PriorityDatetype P sorts by ENDDATE and gets the processed-date caption.
        /// </summary>
        private void SetSortText()
        {
            if (reportData != null)
            {
                if (SortOrder.Equals("SSN"))
                {
                   SortText = GetText("P.R.SSN","");
                }
                else if (SortOrder.Equals("LastName"))
                {
                    SortText = GetText("P.R.LastName", "");
                }
                else if (SortOrder.Equals("EFC"))
                {
                    SortText = GetText("P.R.EFC", "");
                }
                else if (PriorityDatetype.Equals("A"))
                {
                    SortText = GetText("P.R.ReceivedDate", "");
                }
                else if (PriorityDatetype.Equals("P"))
                {
                    SortText = GetText("P.R.ProcessedDate", "");
                }
                else
                {
                    SortText = GetText("P.R.ReadyDate", "");
                }
            }
        }
    }
}
