/*
 * Runs an external add import. It checks the fixed-length file's record lengths and loads the
 * existing student keys from the database. It then starts a chain of workers: the reader,
 * ProcessImportItem, DomainWorker and PrintRecordWorker. The lookup table is shared: it is handed
 * to ProcessImportItem and grows here as records succeed. The final counts feed the summary text.
 */
using System;
using System.Text;
using System.Data;

using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public class ExternalAddCtl : ImportControllerBase
    {
        private DataTable lookupData;

        public bool PrintAdded
        {
            get;
            set;
        }

        /// <summary>
        /// The reader is added to Workers before validation, so it is disposed with the other
        /// workers even when the file fails the length check and nothing else starts.
        /// </summary>
        public override void StartImport()
        {
            FixedLengthFileReader reader = new FixedLengthFileReader(ImportFile, typeof(ExternalAddRL));
            Workers.Add(reader);

            int offset = 0;
            int lineCount = 0;
            if (reader.ValidateFile(out offset, out lineCount))
            {
                RecordsInFile = lineCount;
                Progress.Report(new ProgressEventArgs(0, RecordsInFile, true));
                // LoadData must run before ProcessImportItem is built, because that worker is
                // given the table LoadData fills.
                LoadData();
                Workers.Add(new ProcessImportItem(lookupData, new string[] { "SSNORIG", "NAMEID" }));
                Workers.Add(new DomainWorker());
                Workers.Add(new PrintRecordWorker(ApplicationObjects.DataDictionary.GetText("P.L.EXTERNALADDRPT")));
                StartAllWorkers();
            }
            else
            {
                ImportResult = false;
                OnImportError(string.Format(ApplicationObjects.DataDictionary.GetText("*.M.INVALID_RECORD_LENGTH(2)"), ImportFile.BaseStream.Length, offset + 2));
            }
        }

        /// <summary>
        /// Every record first gets the controller's print-added setting for the report. When worker
        /// 1 reports a success, that record's SSNORIG and NAMEID are added to the lookup table, so
        /// keys added earlier in this run are also in the table held by ProcessImportItem.
        /// </summary>
        protected override void Worker_ItemComplete(object sender, ProcessWorkerItemEventArgs<ImportRecordLayoutBase> e)
        {
            (e.Item as ExternalAddRL).PrintAdded = PrintAdded;
            if ((sender as ProcessWorker).ID == 1 && e.Success)
            {
                ExternalAddRL item = e.Item as ExternalAddRL;
                DataRow row = lookupData.NewRow();
                row["SSNORIG"] = item.SSNORIG;
                row["NAMEID"] = item.NAMEID;
                lookupData.Rows.Add(row);
            }
            base.Worker_ItemComplete(sender, e);
        }

        /// <summary>
        /// Builds the closing summary: one result line (cancelled takes precedence over terminated
        /// or complete), then the counts. Processed excludes skipped and rejected records and is
        /// floored at zero, while accepted includes skipped records. For example, 100 processed, 5
        /// skipped, 3 rejected and 92 accepted show 92 processed and 97 accepted.
        /// </summary>
        protected override string GetDisplayStats()
        {
            StringBuilder stats = new StringBuilder();
            if (CancelSource.IsCancellationRequested)
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultCancelled"));
            }
            else
            {
                if (!ImportResult)
                {
                    stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"));
                }
                else
                {
                    stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultComplete"));
                }
            }
            stats.AppendLine();

            if (!string.IsNullOrEmpty(ImportFileName))
            {
                stats.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed(1)"), Math.Max(0, ProcessedRecords - SkippedRecords - RejectedRecords), ImportFileName)).AppendLine();
            }
            else
            {
                stats.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed"), Math.Max(0, ProcessedRecords - SkippedRecords - RejectedRecords))).AppendLine();
            }

            stats.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsAccepted"), Accepted + SkippedRecords)).AppendLine();
            stats.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsError"), RejectedRecords)).AppendLine();
            stats.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsBatch"), RecordsInFile));

            return stats.ToString();
        }

        /// <summary>
        /// Only workers that implement IDisposable are disposed here, and the base call runs on
        /// every pass.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!DisposedValue)
            {
                if (disposing)
                {
                    lookupData?.Dispose();
                    foreach (ProcessWorker worker in Workers)
                    {
                        if (worker is IDisposable disposable)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads SSNORIG, NAMEID and TRANS for every row of Tbl_P_Student. The default view is
        /// sorted on the two columns that are passed to ProcessImportItem as key names.
        /// </summary>
        private void LoadData()
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "Select SSNORIG, NAMEID, TRANS from Tbl_P_Student";
                    lookupData = new DataTable();
                    lookupData.Load(command.ExecuteReader());
                    lookupData.DefaultView.Sort = "SSNORIG, NAMEID";
                }
            }
        }
    }
}
