/*
 * Prints a fixed-format list of student SSNs with last and first names from a table passed in at
 * construction, ending with a count summary. SetupEngine builds the engine, the header and a
 * three-column table whose row 0 holds captions; it must run before PrintRecord, which writes into
 * that table. QueryData gives the row count of the table's DefaultView, and PrintRecord prints the
 * view row at index RecordsPrinted, so the view's sort and filter set both the order and the
 * count.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Report listing the processed packages.
    /// </summary>
    /// <seealso cref="Packaging.Reports.PackagingReportCtrlBase" />
    internal class ProcessPackageReport : PackagingReportCtrlBase
    {
        /// <summary>
        /// The report data.
        /// </summary>
        private DataTable reportData;

        /// <summary>
        /// The table.
        /// </summary>
        private IFixedFormatReportTable table;

        /// <summary>
        /// The title.
        /// </summary>
        private string title = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessPackageReport" /> class.
        /// </summary>
        /// <param name="t">The t.</param>
        /// <param name="data">The data.</param>
        public ProcessPackageReport(string t, DataTable data)
            : base()
        {
            // The title goes into the standard page header built in SetupEngine.
            this.title = t;
            this.reportData = data;
        }

        /// <summary>
        /// <see cref="PackagingReportCtrlBase.PrintRecord" />
        /// </summary>
        protected override bool PrintRecord()
        {
            // Inserting at the current row count appends after the caption row and any earlier
            // records.
            int r = this.table.RowCount;
            this.table.InsertText(r, 0, Genlib.FormatSSN((string)this.reportData.DefaultView[this.RecordsPrinted]["SSNORIG"]));
            this.table.InsertText(r, 1, (string)this.reportData.DefaultView[this.RecordsPrinted]["NAMEL"]);
            this.table.InsertText(r, 2, (string)this.reportData.DefaultView[this.RecordsPrinted]["NAMEF"]);

            // Only on the last record is the buffered table written out, followed by two blank
            // lines and the total count.
            if (this.RecordsPrinted == this.reportData.DefaultView.Count - 1)
            {
                this.table.WriteToReport();

                ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);
                ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);
                ((IFixedFormatReportEngine)this.Report).WriteLine(string.Format("{0}: {1}", GetText("*.R.SUMMARY"), this.reportData.DefaultView.Count));
            }

            // Returns true while rows remain; with three rows, the calls at 0 and 1 return true
            // and the call at 2 returns false.
            return this.RecordsPrinted < this.reportData.DefaultView.Count - 1;
        }

        /// <summary>
        /// <see cref="PackagingReportCtrlBase.QueryData" />
        /// </summary>
        protected override int QueryData()
        {
            // This counts the DefaultView, so a filtered view reports only its visible rows.
            return this.reportData.DefaultView.Count;
        }

        /// <summary>
        /// <see cref="PackagingReportCtrlBase.SetupEngine" />
        /// </summary>
        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine e = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            e.NewReport(1);

            e.InitStandardHeader(Application.ProductName, this.title, string.Empty, string.Empty, false);

            this.LoadReportText("PkgProcessRpt");

            // Assigning Report lets PrintRecord cast it back to the fixed-format engine for its
            // summary lines.
            this.Report = e;

            // The three columns hold the formatted SSN, last name and first name.
            this.table = e.InsertTable(3);
            this.table.SetColumnStats(0, 11, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(1, 16, PrintingEnum.Justification.Left, 21, PrintingEnum.WrappingMode.WordWrap);
            this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Left, 13, PrintingEnum.WrappingMode.WordWrap);

            // Row 0 holds the centered captions, and data rows follow it.
            this.table.InsertText(0, 0, this.GetText("*.R.SSN"));
            this.table.InsertText(0, 1, this.GetText("*.R.LASTNAME"));
            this.table.InsertText(0, 2, this.GetText("*.R.FIRSTNAME"));
            this.table.SetCellJustification(0, 0, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(0, 1, PrintingEnum.Justification.Center);
            this.table.SetCellJustification(0, 2, PrintingEnum.Justification.Center);

            return true;
        }
    }
}
