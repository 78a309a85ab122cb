using DradaVia;
using System.Linq;
using System.Threading;

namespace DradaVia.ED.Gov.Packaging.Imports
{
  /// <summary>
  /// Writes records that are to be printed to the report
  /// it is based on the base processworker class in Importworker.cs
  /// </summary>
  class ISIRDataPrintRecordWorker : ProcessWorker
    {
    public IFixedFormatReportEngine Report { get; private set; }

      private int warnings;
      private int rejects;

      /// <summary>
      /// Loads based on the requested localized text
      /// </summary>
      public ISIRDataPrintRecordWorker(string title)
      {
        // DoReportSummary finds this worker through GetWorker(999), so the ID must stay unique
        // among the controller's workers.
        this.ID = 999;
        this.InitReport(title);
      }

      public bool PrintList { get; set; }

    /// <summary>
    /// The loop runs until cancellation or stop. While the queue is empty it raises OnQueueEmpty
    /// and blocks on WaitProcess until more work is signalled.
    /// </summary>
    public override void Start(CancellationToken token)
      {
        while ((!token.IsCancellationRequested) && (!this.IsStopped))
        {
          if (this.Items.Count > 0)
          {
          // read next element from queue... TryDequeue is threadsafe
          ImportRecordLayoutBase recordBase;
          this.Items.TryDequeue(out recordBase);

          var row = recordBase as ISIRDataRecordBase;
          // Field errors are counted, not records. A record carrying three warnings adds 3, and
          // this total is printed as the warned figure in the summary.
          this.warnings +=  row == null
            ? 0
            : row.FieldErrors.Where(e => e.IsWarning).ToArray().Length;
          this.rejects += row == null
            ? 0
            : row.FieldErrors.Where(e => !e.IsWarning).ToArray().Length;

             foreach (var line in row.GetReportData())
              { 
                 this.Report.WriteLine(line);
              }
         
          // signal the job, this is merely a visual representation of a job being completed
          this.OnItemComplete(row, !recordBase.HasErrors);

          // tell parent work done with single record and wait to resume
          // this will block the import processor that copies item to print job until a print job is signaled
          this.WaitItemComplete.Set();

          }
          else
          {
            //let main thread know if waiting on us its all done
            this.OnQueueEmpty();

            // IsStopped is checked again after OnQueueEmpty, so a stop raised from that signal
            // does not leave the thread blocked on WaitProcess.
            if (!this.IsStopped)
            {
               //wait not more i have to do for now
                this.WaitProcess.WaitOne();
            }
          }
        }
      }


    /// <summary>
    /// Two blank lines separate the list from a two-column footer: a 30-character left-aligned
    /// label and a 7-character right-aligned count. All counts come from the controller except
    /// warnings, which only this worker tracks.
    /// </summary>
    public void PrintSummary(ImportControllerBase controller)
    {
      this.Report.WriteLine(string.Empty);
      this.Report.WriteLine(string.Empty);

      var footer = this.Report.InsertColumns(2);
      footer.SetColumnStats(0, 30, PrintingEnum.Justification.Left, 0);
      footer.SetColumnStats(1, 7, PrintingEnum.Justification.Right, 0);
      footer.SetText(0, 0, ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_ACCEPTED[:]"));
      footer.SetText(1, 0, ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_IN_ERROR[:]"));
      footer.SetText(2, 0, ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_SKIPPED[:]"));
      footer.SetText(3, 0, ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_WARNED[:]"));
      footer.SetText(4, 0, ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_IN_BATCH[:]"));
      footer.SetText(0, 1, controller.Accepted);
      footer.SetText(1, 1, controller.RejectedRecords);
      footer.SetText(2, 1, controller.SkippedRecords);
      footer.SetText(3, 1, this.warnings);
      footer.SetText(4, 1, controller.RecordsInFile);
      footer.MarkGroup(0);
      footer.WriteToReport();
    }

    /// <summary>
    /// Header rows 0 and 4 are left blank around the three text rows. The Courier font gives the
    /// fixed pitch the list layout relies on.
    /// </summary>
    private void InitReport(string title)
      {
        // start the job
        this.Report = ReportFactory.Create() as IFixedFormatReportEngine;
        this.Report.NewReport(DradaVia.ReportEngineEnum.FontEnum.Courier12);
        this.Report.InitStandardHeader(PackagingModule.Instance.Name, title, string.Empty, string.Empty , true);
        this.Report.SetListHeader(0, string.Empty);
        this.Report.SetListHeader(1, ApplicationObjects.DataDictionary.GetText("P.L.PrintRecordHeader1"));
        this.Report.SetListHeader(2, ApplicationObjects.DataDictionary.GetText("P.L.PrintRecordHeader2(2)"));
        this.Report.SetListHeader(3, ApplicationObjects.DataDictionary.GetText("P.L.PrintRecordHeader3"));
        this.Report.SetListHeader(4, string.Empty);
        this.Report.ListHeaderOn = true;
      }


  }
}
