/*
 * Prints every fund row of tbl_P_Fund as a seven-column fixed-format table in CODE order, ending
 * with a totals row. QueryData loads the rows and returns their count, and SetupEngine builds the
 * engine, the table and its two header rows. PrintRecord then writes the row at index
 * RecordsPrinted of the sorted view. The fields carry state between these calls: rowNumber is the
 * next free table row, and the four totals add up every printed row until the last one writes them
 * and sends the table to the report.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Lists the funds set up in fund maintenance: code, description, aid type, balances and students, with totals.
    /// </summary>
    public class ListFundMaintenanceCtrl : PackagingReportCtrlBase
    {
        /// <summary>
        /// Holds the queried funds; it is disposed and set to null in Dispose.
        /// </summary>
        private DataTable reportData = new DataTable("tbl_P_Fund");
        private IFixedFormatReportTable table;
        /// <summary>
        /// Next free row of the table: 2 after SetupEngine's header and separator, then one more
        /// per fund.
        /// </summary>
        private int rowNumber;
        /// <summary>
        /// Sums over the printed rows, written in the totals row; a null value adds zero.
        /// </summary>
        private long totalBeginBalance;
        private long totalAdjustment;
        private long totalCurrentBalance;
        private long totalStudents;

        protected override int QueryData()
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT CODE, TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS FROM tbl_P_Fund";
                    this.reportData.Load(command.ExecuteReader());
                    // Only the view is sorted: PrintRecord indexes DefaultView so funds print by
                    // code, while Rows.Count still gives how many there are.
                    this.reportData.DefaultView.Sort = "CODE";
                }
            }

            return this.reportData.Rows.Count;
        }

        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            engine.InitStandardHeader(Application.ProductName, this.ReportName, string.Empty, this.GetTextParameter("P.R.FundCode"), true);
            this.LoadReportText("ListFundMaint");
            this.Report = engine;

            // Widths are 9, 26, 8, 12, 12, 12 and 8; the text columns truncate, while the amount
            // and student columns word-wrap.
            this.table = engine.InsertTable(7);
            this.table.SetColumnStats(0, 9, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(1, 26, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(2, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(3, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(4, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(5, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(6, 8, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);

            int rownum = 0;
            this.table.InsertText(rownum, 0, this.GetText("P.R.FundCode"));
            this.table.InsertText(rownum, 1, this.GetText("P.R.FundDescription"));
            this.table.InsertText(rownum, 2, this.GetText("P.R.AidType"));
            this.table.InsertText(rownum, 3, this.GetText("P.R.BeginBal"));
            this.table.InsertText(rownum, 4, this.GetText("P.R.AdjToBegBal"));
            this.table.InsertText(rownum, 5, this.GetText("P.R.CurrBal"));
            // The post-increment ends the header on row 0, so the separator goes on row 1 and
            // rownum reaches 2.
            this.table.InsertText(rownum++, 6, this.GetText("P.R.Students"));
            this.table.InsertSeparatorLine(rownum++);
            for (int x = 0; x < rownum; x++)
            {
                this.table.SetRowHeader(x, true);
            }

            this.rowNumber = rownum;
            return true;
        }

        protected override bool PrintRecord()
        {
            DataRowView rowView = this.reportData.DefaultView[this.RecordsPrinted];
            // A null column counts as 0 in the row and in the totals; Convert.ToInt64 rounds a
            // fractional value to even, so 2.5 becomes 2.
            long beginBalance = DBNull.Value.Equals(rowView["BEGINBALANCE"]) ? 0 : Convert.ToInt64(rowView["BEGINBALANCE"]);
            long adjustment = DBNull.Value.Equals(rowView["ADJTOBALANCE"]) ? 0 : Convert.ToInt64(rowView["ADJTOBALANCE"]);
            long currentBalance = DBNull.Value.Equals(rowView["CURRBALANCE"]) ? 0 : Convert.ToInt64(rowView["CURRBALANCE"]);
            long students = DBNull.Value.Equals(rowView["STUDENTS"]) ? 0 : Convert.ToInt64(rowView["STUDENTS"]);

            this.table.InsertText(this.rowNumber, 0, rowView["CODE"].ToString());
            this.table.InsertText(this.rowNumber, 1, rowView["TITLE"].ToString());
            this.table.InsertText(this.rowNumber, 2, rowView["AIDTYPE"].ToString());
            // c0 formats currency with no decimals in the current culture, e.g. 1500 becomes
            // $1,500 under en-US; N0 below gives 12,345 for 12345.
            this.table.InsertText(this.rowNumber, 3, beginBalance.ToString("c0"));
            this.table.InsertText(this.rowNumber, 4, adjustment.ToString("c0"));
            this.table.InsertText(this.rowNumber, 5, currentBalance.ToString("c0"));
            this.table.InsertText(this.rowNumber++, 6, students.ToString("N0"));

            this.totalBeginBalance += beginBalance;
            this.totalAdjustment += adjustment;
            this.totalCurrentBalance += currentBalance;
            this.totalStudents += students;

            // Only the last row (index Count - 1) adds the separator, the totals row and
            // WriteToReport, so nothing of the table is written to the report before the last
            // fund.
            if (this.RecordsPrinted == this.reportData.Rows.Count - 1)
            {
                this.table.InsertSeparatorLine(this.rowNumber++);
                this.table.InsertText(this.rowNumber, 0, this.GetText("P.R.Totals"));
                this.table.MergeCells(this.rowNumber, 0, 2);
                this.table.InsertText(this.rowNumber, 3, this.totalBeginBalance.ToString("c0"));
                this.table.InsertText(this.rowNumber, 4, this.totalAdjustment.ToString("c0"));
                this.table.InsertText(this.rowNumber, 5, this.totalCurrentBalance.ToString("c0"));
                this.table.InsertText(this.rowNumber++, 6, this.totalStudents.ToString("N0"));
                this.table.WriteToReport();
            }

            // True while funds remain: with 3 rows, RecordsPrinted 0 and 1 return true and 2
            // returns false.
            return this.RecordsPrinted < this.reportData.Rows.Count - 1;
        }

        protected override void Dispose(bool disposing)
        {
            // Setting the table to null lets a second Dispose skip it.
            if (disposing && this.reportData != null)
            {
                this.reportData.Dispose();
                this.reportData = null;
            }

            base.Dispose(disposing);
        }
    }
}
