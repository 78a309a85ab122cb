using System.Text;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Controller of the application errors import: reads the errors file and lists each error in the Application Errors Edit Report.
    /// </summary>
    public class AppErrorsImportCtl : ImportControllerBase
    {
        /// <summary>
        /// Adds the file reader and the report worker and starts them, or reports a file of the wrong length
        /// </summary>
        public override void StartImport()
        {
            FixedLengthFileReader reader = new FixedLengthFileReader(ImportFile, typeof(AppErrorsImportRL));
            // The reader is added before validation, so it is among the workers even when the file
            // is refused.
            Workers.Add(reader);

            if (reader.ValidateFile(out int recordLength, out int records))
            {
                RecordsInFile = records;
                // The progress range is set to the record count before any worker starts.
                Progress.Report(new ProgressEventArgs(0, RecordsInFile, true));
                Workers.Add(new PrintAppErrorsImportWorker(ApplicationObjects.DataDictionary.GetText("A.L.APPERRORSIMPORT(2)")));
                StartAllWorkers();
            }
            else
            {
                ImportResult = false;
                // The expected length is a record plus two end-of-line characters. A recordLength
                // of 106 (9+2+2+3+30+60) is shown as 108.
                OnImportError(string.Format(ApplicationObjects.DataDictionary.GetText("*.M.INVALID_RECORD_LENGTH(2)"), ImportFile.BaseStream.Length, recordLength + 2));
            }
        }

        /// <summary>
        /// Results of the import: the errors listed
        /// </summary>
        /// <returns>The results</returns>
        protected override string GetDisplayStats()
        {
            StringBuilder stats = new StringBuilder();
            // Cancellation is checked first, so a cancelled import reads as cancelled even when
            // ImportResult is also false.
            if (CancelSource.IsCancellationRequested)
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultCancelled"));
            }
            else if (!ImportResult)
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"));
            }
            else
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultComplete"));
            }

            stats.AppendLine();
            stats.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed"), ProcessedRecords).AppendLine();
            stats.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsBatch"), RecordsInFile);
            return stats.ToString();
        }
    }
}
