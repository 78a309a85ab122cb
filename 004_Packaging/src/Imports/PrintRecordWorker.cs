/*
 * Takes queued import records one at a time, writes each record's report lines into a fixed-format
 * report created at construction, and keeps a running count of field warnings for the closing
 * summary. ID 999 is how ExternalAdd finds this worker to hand its report back.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    class PrintRecordWorker : ProcessWorker
    {
        private int warnings;
        private int rejects;
        public PrintRecordWorker(string title)
            : base()
        {
            ID = 999;
            InitReport(title);
        }

        /// <summary>
        /// Runs until the token is cancelled or the worker stops. Each pass takes one record, adds
        /// its warning and non-warning field errors to the running counts, writes its report lines,
        /// reports completion with success meaning no errors, and signals WaitItemComplete. When
        /// the queue is empty it raises OnQueueEmpty and blocks on WaitProcess unless the worker
        /// has already stopped.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            while(!token.IsCancellationRequested && !IsStopped)
            {
                if (Items.Count > 0)
                {
                    Items.TryDequeue(out ImportRecordLayoutBase item);
                    PackagingRecordLayoutBase recordItem = item as PackagingRecordLayoutBase;
                    warnings += recordItem.FieldErrors.Where(e => e.IsWarning).ToArray().Length;
                    rejects += recordItem.FieldErrors.Where(e => !e.IsWarning).ToArray().Length;
                    foreach (string line in recordItem.GetReportData())
                    {
                        Report.WriteLineWrap(line);
                    }
                    OnItemComplete(recordItem, !recordItem.HasErrors);
                    WaitItemComplete.Set();
                }
                else
                {
                    OnQueueEmpty();
                    if (!IsStopped)
                    {
                        WaitProcess.WaitOne();
                    }
                }
            }
        }

        public IFixedFormatReportEngine Report
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds two blank lines and a five-row table, with labels in a 30-wide left column and
        /// values in a 7-wide right column. The warned row is this worker's count of warning field
        /// errors, so one record with two warnings adds two.
        /// </summary>
        public virtual void PrintSummary(ImportControllerBase controller)
        {
            Report.WriteLine(string.Empty);
            Report.WriteLine(string.Empty);
            IFixedFormatReportColumns columns = Report.InsertColumns(2);
            columns.SetColumnStats(0, 30, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            columns.SetColumnStats(1, 7, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
            columns.SetText(0, 0, "Total Records Accepted:");
            columns.SetText(1, 0, "Total Records In Error:");
            columns.SetText(2, 0, "Total Records Skipped:");
            columns.SetText(3, 0, "Total Records Warned:");
            columns.SetText(4, 0, "Total Records In Batch:");
            columns.SetText(0, 1, controller.Accepted);
            columns.SetText(1, 1, controller.RejectedRecords);
            columns.SetText(2, 1, controller.SkippedRecords);
            columns.SetText(3, 1, warnings);
            columns.SetText(4, 1, controller.RecordsInFile);
            columns.MarkGroup(0, true);
            columns.WriteToReport();
        }

        /// <summary>
        /// Starts a new report with the standard header, then sets six list header rows, leaving
        /// rows 0, 2 and 5 blank, and turns the list header on.
        /// </summary>
        private void InitReport(string title)
        {
            Report = ReportFactory.Create() as IFixedFormatReportEngine;
            Report.NewReport(1);
            Report.InitStandardHeader(Application.ProductName, string.Empty, title, string.Empty, true);
            Report.SetListHeader(0, string.Empty);
            Report.SetListHeader(1, ApplicationObjects.DataDictionary.GetText("P.L.PrintRecordHeader1"));
            Report.SetListHeader(2, string.Empty);
            Report.SetListHeader(3, ApplicationObjects.DataDictionary.GetText("P.L.PrintRecordHeader2(2)"));
            Report.SetListHeader(4, ApplicationObjects.DataDictionary.GetText("P.L.PrintRecordHeader3"));
            Report.SetListHeader(5, string.Empty);
            Report.ListHeaderOn = true;
        }
    }
}
