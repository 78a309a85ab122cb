/*
 * Controls the external change import. StartImport checks the file's length against the
 * ExternalChangeRL layout, then loads the key columns of every student row. It then starts a
 * worker chain: ProcessImportItem with those keys, ChangeFieldConverterWorker, DomainWorker and a
 * PrintRecordWorker for the edit report. UpdateCounts keeps the tallies that the workers report
 * through, and GetDisplayStats turns them into the closing summary.
 */
using System;
using System.Data;
using System.Text;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public class ExternalChangeCtl : ImportControllerBase
    {
        private DataTable lookupData;

        public override void StartImport()
        {
            // Initial import
            var reader = new FixedLengthFileReader(ImportFile, typeof(ExternalChangeRL));
            // The reader is added before validation so it is already in Workers, and reached by
            // Dispose, even when the file is rejected.
            this.Workers.Add(reader);

            int recLen = 0;
            int numRecs = 0;

            if (reader.ValidateFile(out recLen, out numRecs))
            {
                this.RecordsInFile = numRecs;

                // Progress starts at 0 out of the record count found by validation.
                this.Progress.Report(new ProgressEventArgs(0, this.RecordsInFile));

                // Must run before ProcessImportItem is built, since that worker is handed
                // lookupData.
                LoadData();

                // These key names are the same columns that LoadData selects and sorts on.
                this.Workers.Add(new ProcessImportItem(lookupData, new string[] { "SSNORIG", "NAMEID", "TRANS" }));
                this.Workers.Add(new ChangeFieldConverterWorker());
                this.Workers.Add(new DomainWorker());
                this.Workers.Add(new PrintRecordWorker(ApplicationObjects.DataDictionary.GetText("P.L.ExternalChange")));

                this.StartAllWorkers();
            }
            else
            {
                this.ImportResult = false;
                this.OnImportError(string.Format(ApplicationObjects.DataDictionary.GetText("*.M.INVALID_RECORD_LENGTH(2)"), this.ImportFile.BaseStream.Length, recLen + 2));
            }
        }

        protected override string GetDisplayStats()
        {
            var result = new StringBuilder();

            if (this.CancelSource.IsCancellationRequested)
                result.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultCancelled"));
            else if (!this.ImportResult)
                result.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"));
            else
                result.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultComplete"));

            result.AppendLine();

            if (!string.IsNullOrEmpty(this.ImportFileName))
                result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed(1)"), Math.Max(0, this.ProcessedRecords - this.SkippedRecords - this.RejectedRecords), this.ImportFileName).AppendLine();
            else
                result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed"), Math.Max(0, this.ProcessedRecords - this.SkippedRecords - this.RejectedRecords)).AppendLine();

            // Skipped records are reported as accepted.
            result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsAccepted"), this.Accepted + this.SkippedRecords).AppendLine();
            result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsError"), this.RejectedRecords).AppendLine();
            result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsBatch"), this.RecordsInFile);

            return result.ToString();
        }

        /// <summary>
        /// Every call counts one processed record. Then status 2 adds to Accepted only when success
        /// is true, status 3 and 0 add to RejectedRecords, status 1 adds to Warnings, and any other
        /// status adds nothing more.
        /// </summary>
        protected override void UpdateCounts(ImportRecordLayoutBase item, bool success)
        {
            this.ProcessedRecords++;
            switch (item.Status)
            {
                case 2:
                    if (success)
                        this.Accepted++;

                    break;

                case 3:
                    this.RejectedRecords++;
                    break;

                case 1:
                    this.Warnings++;
                    break;

                case 0:
                    this.RejectedRecords++;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // DisposedValue guards against a second pass. The lookup table and every worker that
            // implements IDisposable are released before the base class runs.
            if (!this.DisposedValue && disposing)
            {
                this.lookupData?.Dispose();

                foreach (var worker in this.Workers)
                {
                    var dispose = worker as IDisposable;
                    if (dispose != null)
                        dispose.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void LoadData()
        {
            using (var cnn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cnn.Open();

                using (var cmd = cnn.CreateCommand())
                {
                    // Loads the key columns of every student row, with no filter, into memory once
                    // per import.
                    cmd.CommandText = "Select SSNORIG, NAMEID, TRANS from Tbl_P_Student";
                    this.lookupData = new DataTable();
                    this.lookupData.Load(cmd.ExecuteReader());
                    // The view is ordered by the same three columns, in the same order, as the
                    // keys given to ProcessImportItem.
                    this.lookupData.DefaultView.Sort = "SSNORIG, NAMEID, TRANS";
                }
            }
        }
    }
}
