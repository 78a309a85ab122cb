/*
 * Builds the funds forecast report. Fund rows left-joined to their student award rows are loaded
 * into a DataTable, optionally merged with a selection filter and sorted, then printed as one
 * block per fund in an eight-column fixed-format table. QueryData runs first and fills reportData.
 * SetupEngine then creates the engine and writes the heading rows, and PrintRecord is called for
 * each row index, writing a fund block whenever CODE changes and a totals block on the last row.
 * The row cursor, current fund code and running balance total stay in fields between PrintRecord
 * calls.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Windows.Forms;

    public class ListFundsForecastCtrl : PackagingReportCtrlBase
    {
        /// <summary>
        /// Holds one row per fund and award pair; a fund with no award rows still appears once,
        /// with null CALC, REV and DEC, because of the left join.
        /// </summary>
        private DataTable reportData = new DataTable();
        private IFixedFormatReportTable table;
        /// <summary>
        /// Next table row to write; SetupEngine leaves it on the last heading row and PrintRecord
        /// advances it.
        /// </summary>
        private int rowNumber;
        /// <summary>
        /// Code of the fund last printed, compared with each row to detect a new fund group; it
        /// starts empty, so the first row always opens a group.
        /// </summary>
        private string fundCode = string.Empty;
        /// <summary>
        /// Balance of the fund currently being printed, read once on the group's first row.
        /// </summary>
        private long currentBalance;
        /// <summary>
        /// Fund balances added once per fund rather than once per joined row, because CURRBALANCE
        /// repeats on every award row of the same fund.
        /// </summary>
        private long totalCurrentBalance;

        /// <summary>
        /// "FundCode" sorts by code alone and any other value sorts by aid type then code; it is
        /// also passed to the report header.
        /// </summary>
        public string SortOrder { get; set; }

        public string QueryTitle { get; set; } = string.Empty;

        public DataTable Filter { get; set; } = new DataTable();

        /// <summary>
        /// When not blank, limits the query to that single fund.
        /// </summary>
        public string FundCode { get; set; }

        protected override int QueryData()
        {
            // The connection and command are disposed on exit, after all rows have been copied
            // into reportData.
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    PackagingQuery query = new PackagingQuery();
                    command.Parameters.Clear();
                    // Codes that are null, empty or whitespace run the unfiltered query instead.
                    if (!string.IsNullOrWhiteSpace(this.FundCode))
                    {
                        // The ? placeholder is positional and is filled by the single parameter
                        // added on the next line.
                        command.CommandText = "SELECT tbl_P_Fund.TITLE, tbl_P_Fund.CURRBALANCE, tbl_P_Fund.CODE, tbl_P_Fund.AIDTYPE, tbl_P_StudentFund.CALC, tbl_P_StudentFund.REV, tbl_P_StudentFund.DEC FROM tbl_P_Fund LEFT JOIN tbl_P_StudentFund ON tbl_P_Fund.CODE = tbl_P_StudentFund.CODE WHERE tbl_P_Fund.CODE = ? ";
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", this.FundCode, null, -1, null));
                    }
                    else
                    {
                        command.CommandText = "SELECT tbl_P_Fund.TITLE, tbl_P_Fund.CURRBALANCE, tbl_P_Fund.CODE, tbl_P_Fund.AIDTYPE, tbl_P_StudentFund.CALC, tbl_P_StudentFund.REV, tbl_P_StudentFund.DEC FROM tbl_P_Fund LEFT JOIN tbl_P_StudentFund ON tbl_P_Fund.CODE = tbl_P_StudentFund.CODE ";
                    }
                    this.reportData.Load(command.ExecuteReader());
                    if (this.Filter != null)
                    {
                        // The merge result replaces reportData, and the null check below covers a
                        // merge that yields no table.
                        this.reportData = query.Merge(this.Filter, this.reportData);
                    }
                    if (this.reportData != null)
                    {
                        // Both sort orders keep the rows of one fund adjacent. AIDTYPE comes from
                        // the fund table, so every row of a code shares it. PrintRecord depends on
                        // this to print each fund only once.
                        if (this.SortOrder.Equals("FundCode"))
                        {
                            this.reportData.DefaultView.Sort = "CODE";
                        }
                        else
                        {
                            this.reportData.DefaultView.Sort = "AIDTYPE, CODE";
                        }
                    }
                }
            }
            // Returns 0 when there is no table, otherwise the count of joined rows, which sets the
            // range of indexes PrintRecord receives.
            return this.reportData?.Rows.Count ?? 0;
        }

        protected override bool SetupEngine()
        {
            // The factory result is cast to the fixed-format interface because tables are only
            // available there.
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine) ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            engine.InitStandardHeader(Application.ProductName, base.ReportName, this.QueryTitle, this.SortOrder, true);
            // Both text groups are loaded before GetText is used for the heading labels below.
            this.LoadReportText("PackagingListStudent");
            this.LoadReportText("ListFundsForecast");
            // Assigned here so that Report returns this engine once generation finishes.
            base.Report = engine;
            // Column widths are 2, 14, 12, 12, 8, 9, 9 and 10. Columns 1 to 3 hold currency
            // amounts and columns 4 to 7 hold status counts, with column 7 also carrying the aid
            // type on the fund line.
            this.table = engine.InsertTable(8);
            this.table.SetColumnStats(0, 2, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(1, 14, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(3, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(4, 8, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(5, 9, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(6, 9, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(7, 10, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            // Heading rows: row 1 holds the fund code, description and aid type labels; row 2
            // their underlines; row 3 the amount and count labels; row 4 their underlines.
            int rownum = 1;
            this.table.MergeCells(rownum, 0, 1);
            this.table.SetCellJustification(rownum, 0, PrintingEnum.Justification.Left);
            this.table.InsertText(rownum, 0, $"{this.GetText("P.R.FundCode", "")}");
            this.table.MergeCells(rownum, 2, 4);
            this.table.SetCellJustification(rownum, 2, PrintingEnum.Justification.Left);
            this.table.InsertText(rownum, 2, $"{this.GetText("P.R.FundDescription", "")}");
            this.table.SetCellJustification(rownum, 7, PrintingEnum.Justification.Center);
            string[] textArray1 = new string[] { $"{this.GetText("P.R.AidType", "")}" };
            this.table.InsertText(rownum++, 7, string.Concat(textArray1));
            this.table.MergeCells(rownum, 0, 1);
            // Sixteen dashes equal the combined widths of columns 0 and 1 (2 + 14).
            this.table.InsertText(rownum, 0, string.Concat((from n in Enumerable.Repeat<string>("-", 0x10) select n.ToString()).ToArray<string>()));
            this.table.MergeCells(rownum, 2, 4);
            this.table.SetCellJustification(rownum, 2, PrintingEnum.Justification.Left);
            this.table.InsertText(rownum, 2, string.Concat((from n in Enumerable.Repeat<string>("-", 0x36) select n.ToString()).ToArray<string>()));
            this.table.SetCellJustification(rownum, 7, PrintingEnum.Justification.Center);
            this.table.InsertText(rownum++, 7, string.Concat((from n in Enumerable.Repeat<string>("-", 8) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 1, $"{this.GetText("P.R.OriginalAward", "")}");
            this.table.InsertText(rownum, 2, $"{this.GetText("P.R.FinalAward", "")}");
            this.table.InsertText(rownum, 3, $"{this.GetText("P.R.FundBalance", "")}");
            // Each count heading is the # label joined directly to the status word, with no space
            // between.
            string[] textArray2 = new string[] { $"{this.GetText("P.R.#", "")}", this.GetText("P.R.Offered", "") };
            this.table.InsertText(rownum, 4, string.Concat(textArray2));
            string[] textArray3 = new string[] { $"{this.GetText("P.R.#", "")}", this.GetText("P.R.Accepted", "") };
            this.table.InsertText(rownum, 5, string.Concat(textArray3));
            string[] textArray4 = new string[] { $"{this.GetText("P.R.#", "")}", this.GetText("P.R.Declined", "") };
            this.table.InsertText(rownum, 6, string.Concat(textArray4));
            string[] textArray5 = new string[] { $"{this.GetText("P.R.#", "")}", this.GetText("P.R.Suspended", "") };
            this.table.InsertText(rownum, 7, string.Concat(textArray5));
            this.table.SetCellJustification(rownum, 1, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(rownum, 2, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(rownum, 3, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(rownum, 4, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(rownum, 5, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(rownum, 6, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(rownum++, 7, PrintingEnum.Justification.Center);
            // Each underline length matches the width set for its column above.
            this.table.InsertText(rownum, 1, string.Concat((from n in Enumerable.Repeat<string>("-", 14) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 2, string.Concat((from n in Enumerable.Repeat<string>("-", 12) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 3, string.Concat((from n in Enumerable.Repeat<string>("-", 12) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 4, string.Concat((from n in Enumerable.Repeat<string>("-", 8) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 5, string.Concat((from n in Enumerable.Repeat<string>("-", 9) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 6, string.Concat((from n in Enumerable.Repeat<string>("-", 9) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 7, string.Concat((from n in Enumerable.Repeat<string>("-", 10) select n.ToString()).ToArray<string>()));
            this.table.InsertText(rownum, 0, "  ");
            // Rows 0 through 4 are all flagged as header rows.
            for (int x = 0; x <= rownum; x++)
            {
                this.table.SetRowHeader(x, true);
            }
            // rowNumber ends at 4, so the first fund line in PrintRecord lands on row 6, leaving
            // row 5 blank.
            this.rowNumber = rownum;
            return true;
        }

        protected override bool PrintRecord()
        {
            // RecordsPrinted indexes the sorted DefaultView, not raw row order, so funds print in
            // the chosen sort.
            DataRowView rowView = this.reportData.DefaultView[base.RecordsPrinted];
            // A change of CODE starts a new fund block; later rows of the same fund skip straight
            // to the last-row check.
            if (!this.fundCode.Equals(rowView["CODE"].ToString()))
            {
                // Each fund block skips two rows, writes the code/title/aid type line and the
                // amounts line, then skips two more. Example: starting from 4, the first fund uses
                // rows 6 and 7, the cursor is left at 9, and the next fund starts at 11.
                this.rowNumber += 2;
                // Added only on the fund's first row, so a fund with balance 2000 and three award
                // rows contributes 2000, not 6000.
                this.totalCurrentBalance += Convert.ToInt64(rowView["CURRBALANCE"]);
                this.currentBalance = Convert.ToInt64(rowView["CURRBALANCE"]);
                this.table.MergeCells(this.rowNumber, 0, 1);
                this.table.SetCellJustification(this.rowNumber, 0, PrintingEnum.Justification.Left);
                this.table.InsertText(this.rowNumber, 0, $"{rowView["CODE"].ToString()}");
                this.fundCode = rowView["CODE"].ToString();
                this.table.MergeCells(this.rowNumber, 2, 4);
                this.table.SetCellJustification(this.rowNumber, 2, PrintingEnum.Justification.Left);
                this.table.InsertText(this.rowNumber, 2, $"{rowView["TITLE"].ToString()}");
                this.table.SetCellJustification(this.rowNumber, 7, PrintingEnum.Justification.Center);
                this.table.InsertText(this.rowNumber++, 7, $"{rowView["AIDTYPE"].ToString()}");
                // Award sums cover every joined row of this fund, and a fund with no award rows
                // sums to DBNull and prints 0. Example: CALC values 1000 and 500 give 1500,
                // formatted as currency with no decimals.
                this.table.InsertText(this.rowNumber, 1, DBNull.Value.Equals(this.reportData.Compute("Sum(CALC)", $"CODE = '{rowView["CODE"]}'")) ? "0" : Convert.ToInt64(this.reportData.Compute("Sum(CALC)", $"CODE = '{rowView["CODE"]}'")).ToString("c0"));
                this.table.InsertText(this.rowNumber, 2, DBNull.Value.Equals(this.reportData.Compute("Sum(REV)", $"CODE = '{rowView["CODE"]}'")) ? "0" : Convert.ToInt64(this.reportData.Compute("Sum(REV)", $"CODE = '{rowView["CODE"]}'")).ToString("c0"));
                this.table.InsertText(this.rowNumber, 3, this.currentBalance.ToString("c0"));
                // Columns 4 to 7 count this fund's rows with DEC O, A, D and S, under the Offered,
                // Accepted, Declined and Suspended headings; a fund with no award rows has null
                // DEC and counts 0.
                this.table.InsertText(this.rowNumber, 4, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", $"DEC = 'O' AND CODE = '{rowView["CODE"]}'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", $"DEC = 'O' AND CODE = '{rowView["CODE"]}'")));
                this.table.InsertText(this.rowNumber, 5, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", $"DEC = 'A' AND CODE = '{rowView["CODE"]}'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", $"DEC = 'A' AND CODE = '{rowView["CODE"]}'")));
                this.table.InsertText(this.rowNumber, 6, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", $"DEC = 'D' AND CODE = '{rowView["CODE"]}'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", $"DEC = 'D' AND CODE = '{rowView["CODE"]}'")));
                this.table.InsertText(this.rowNumber, 7, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", $"DEC = 'S' AND CODE = '{rowView["CODE"]}'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", $"DEC = 'S' AND CODE = '{rowView["CODE"]}'")));
                this.rowNumber += 2;
            }
            // Totals are written when the last row index is reached, whether or not that row began
            // a new fund.
            if (base.RecordsPrinted == (this.reportData.Rows.Count - 1))
            {
                // Totals layout: a two-row gap, the Totals label, then label and value pairs in
                // columns 1 and 3 for the two award sums and the fund balance, a blank row, and
                // the four status counts over the whole table.
                this.rowNumber += 2;
                this.table.InsertText(this.rowNumber++, 0, $"{this.GetText("P.R.Totals", "")}");
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                this.table.InsertText(this.rowNumber, 1, $"{this.GetText("P.R.OriginalAward", "")}:");
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                // The filter "true" makes Compute aggregate every row in the table.
                this.table.InsertText(this.rowNumber++, 3, (DBNull.Value.Equals(this.reportData.Compute("Sum(CALC)", "true")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Sum(CALC)", "true"))).ToString("c0"));
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                string[] textArray5 = new string[] { $"{this.GetText("P.R.FinalAward", "")}", ":" };
                this.table.InsertText(this.rowNumber, 1, string.Concat(textArray5));
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                this.table.InsertText(this.rowNumber++, 3, (DBNull.Value.Equals(this.reportData.Compute("Sum(REV)", "true")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Sum(REV)", "true"))).ToString("c0"));
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                this.table.InsertText(this.rowNumber, 1, $"{this.GetText("P.R.FundBalance", "")}:");
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                // Uses the running per-fund total, since summing CURRBALANCE over the rows would
                // count each fund once per award row.
                this.table.InsertText(this.rowNumber++, 3, this.totalCurrentBalance.ToString("c0"));
                this.rowNumber++;
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                string[] textArray8 = new string[] { $"{this.GetText("P.R.Number", "")}", " ", $"{this.GetText("P.R.Offered", "")}", ":" };
                this.table.InsertText(this.rowNumber, 1, string.Concat(textArray8));
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                this.table.InsertText(this.rowNumber++, 3, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", "DEC = 'O'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", "DEC = 'O'")));
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                string[] textArray9 = new string[] { $"{this.GetText("P.R.Number", "")}", " ", $"{this.GetText("P.R.Accepted", "")}", ":" };
                this.table.InsertText(this.rowNumber, 1, string.Concat(textArray9));
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                this.table.InsertText(this.rowNumber++, 3, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", "DEC = 'A'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", "DEC = 'A'")));
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                string[] textArray10 = new string[] { $"{this.GetText("P.R.Number", "")}", " ", $"{this.GetText("P.R.Declined", "")}", ":" };
                this.table.InsertText(this.rowNumber, 1, string.Concat(textArray10));
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                this.table.InsertText(this.rowNumber++, 3, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", "DEC = 'D'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", "DEC = 'D'")));
                this.table.SetCellJustification(this.rowNumber, 1, PrintingEnum.Justification.Left);
                string[] textArray11 = new string[] { $"{this.GetText("P.R.Number", "")}", " ", $"{this.GetText("P.R.Suspended", "")}", ":" };
                this.table.InsertText(this.rowNumber, 1, string.Concat(textArray11));
                this.table.SetCellJustification(this.rowNumber, 3, PrintingEnum.Justification.Right);
                this.table.InsertText(this.rowNumber++, 3, DBNull.Value.Equals(this.reportData.Compute("Count(CODE)", "DEC = 'S'")) ? ((long) 0) : Convert.ToInt64(this.reportData.Compute("Count(CODE)", "DEC = 'S'")));
                // The table is written only after the totals, so every earlier call keeps adding
                // rows to the same open table.
                this.table.WriteToReport();
            }
            // Returns true while rows remain after this one and false on the last row.
            return (base.RecordsPrinted < (this.reportData.Rows.Count - 1));
        }
    }
}
