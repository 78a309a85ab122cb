/*
 * Controls the packaging ISIR data import. ISIRData sets QueryData and the options. StartImport
 * then checks the file against the ISIRDataRL layout, loads the student rows that the query data
 * selects, and starts ProcessImportItem, DomainWorker and an ISIRDataPrintRecordWorker that is
 * told whether to print the list. QueryData must be set before StartImport, because LoadData reads
 * its members directly. UpdateCounts keeps the tallies and GetDisplayStats reports them.
 */
using System;
using System.Data;
using System.Text;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public class ISIRDataCTL : ImportControllerBase
    {
        private DataTable lookupData;

        private bool ProcessRecordCount { get; set; }

        /// <summary>
        /// The aid year start and end dates and the record limit that shape the student query in
        /// LoadData.
        /// </summary>
        public ChildFileQueryData QueryData { get; set; }

        public string AYP
        {
            get;
            set;
        }

        public bool AddBudget
        {
            get;
            set;
        }

        public bool PrintList
        {
            get;
            set;
        }

        public override void StartImport()
        {
            // Initial import
            var reader = new FixedLengthFileReader(this.ImportFile, typeof(ISIRDataRL));
            // Added before validation so the reader is in Workers, and reached by Dispose, even
            // when the file is rejected.
            this.Workers.Add(reader);

            int recLen = 0;
            int numRecs = 0;

            if (reader.ValidateFile(out recLen, out numRecs))
            {
                this.RecordsInFile = numRecs;

                this.Progress.Report(new ProgressEventArgs(0, this.RecordsInFile));

                // Must run before ProcessImportItem is built, since that worker is handed
                // lookupData.
                LoadData();

                this.Workers.Add(new ProcessImportItem(this.lookupData, new string[] { "SSN", "AYP" }));
                this.Workers.Add(new DomainWorker());
                this.Workers.Add(new ISIRDataPrintRecordWorker(ApplicationObjects.DataDictionary.GetText("P.L.IMPORTPACKAGINGISIRDATA"), this.PrintList));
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
                result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed(1)"), this.ProcessedRecords - this.SkippedRecords - this.RejectedRecords, this.ImportFileName).AppendLine();
            else
                result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed"), this.ProcessedRecords - this.SkippedRecords - this.RejectedRecords).AppendLine();

            result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsAccepted"), this.Accepted + this.SkippedRecords).AppendLine();
            result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsError"), this.RejectedRecords).AppendLine();
            result.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsBatch"), this.RecordsInFile);

            return result.ToString();
        }

        /// <summary>
        /// Only the accepted status adds to ProcessedRecords, and it adds to Accepted only when
        /// success is true. Parse error and no-match statuses add to RejectedRecords, the warning
        /// status adds to Warnings, and any other status changes nothing.
        /// </summary>
        protected override void UpdateCounts(ImportRecordLayoutBase item, bool success)
        {
            switch (item.Status)
            {
                case ExternalChangeRL.AcceptedRecordStatus:
                    if (success)
                        this.Accepted++;

                    this.ProcessedRecords++;
                    break;

                case ExternalChangeRL.ParseErrorRecordStatus:
                    this.RejectedRecords++;
                    break;

                case ExternalChangeRL.WarningRecordStatus:
                    this.Warnings++;
                    break;

                case ExternalChangeRL.NoMatchRecordStatus:
                    this.RejectedRecords++;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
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

        /// <summary>
        /// A null value is sent as DBNull.Value so that the command receives SQL NULL.
        /// </summary>
        private static void AddParameter(IDbCommand cmd, string name, object value)
        {
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }

        /// <summary>
        /// Builds one of three queries from QueryData. With only a start date, it selects rows
        /// whose AYRSTART equals that date. With both dates, it selects rows whose AYRSTART is on
        /// or before the start and whose AYREND is on or after the end. Otherwise, including when
        /// only an end date is given, it selects every row.
        /// </summary>
        private void LoadData()
        {
            using (var cnn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cnn.Open();
                this.ProcessRecordCount = false;

                using (var cmd = cnn.CreateCommand())
                {
                    string commandText;

                    if (!string.IsNullOrEmpty(this.QueryData.AidYearStartDate) && string.IsNullOrEmpty(this.QueryData.AidYearEndDate))
                    {
                        commandText = "Select SSNORIG, AYRSTART FROM TBL_P_STUDENT WHERE AYRSTART=@AidYearStart ";
                        AddParameter(cmd, "@AidYearStart", this.QueryData.AidYearStartDate);
                    }
                    else if ((!string.IsNullOrEmpty(this.QueryData.AidYearStartDate)) && (!string.IsNullOrEmpty(this.QueryData.AidYearEndDate)))
                    {
                        commandText = "Select SSNORIG, AYRSTART FROM TBL_P_STUDENT WHERE AYRSTART <=@AidYearStart AND AYREND>=@AidYearEnd";
                        AddParameter(cmd, "@AidYearStart", this.QueryData.AidYearStartDate);
                        AddParameter(cmd, "@AidYearEnd", this.QueryData.AidYearEndDate);
                    }
                    else
                    {
                        commandText = "Select SSNORIG, AYRSTART from Tbl_P_Student";
                    }

                    // A positive MaxRecords replaces the leading "Select " with "Select TOP n ".
                    // Each branch starts with those seven characters, so the cut is exact. With
                    // MaxRecords 50 and no dates, the text becomes Select TOP 50 SSNORIG, AYRSTART
                    // from Tbl_P_Student.
                    if (this.QueryData.MaxRecords > 0)
                    {
                        commandText = $"Select TOP {this.QueryData.MaxRecords} " + commandText.Substring("Select ".Length);
                    }

                    cmd.CommandText = commandText;
                    this.lookupData = new DataTable();
                    this.lookupData.Load(cmd.ExecuteReader());
                    this.lookupData.DefaultView.Sort = "SSNORIG, AYRSTART";
                }
            }
        }
    }
}
