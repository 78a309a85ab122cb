/*
 * Runs the add-fund-amounts import. StartImport validates the fixed-length file, then adds the
 * reader, converter, domain and print workers and starts them together. Items completed by the
 * worker with ID 10 are copied into an in-memory table of SSN, fund code and amount, which the
 * print worker later lists. UpdateCounts turns each successful record's field errors into batch
 * totals.
 */
using System;
using System.Data;
using System.Linq;

namespace DradaVia.ED.Gov.Packaging.Imports {
	public class AddFundAmountsCtl : ImportControllerBase {
		private DataTable fundsAddedData;

		public bool PrintImported { get; set; }

		internal enum FundsAddedColumns { Seq, SSN, FundCode, FundAmount }

		public DataTable FundsAddedData {
			get { return fundsAddedData; }
		}

		public override void StartImport() {
			// The table is created here, so FundsAddedData stays null until an import starts.
			InitFundsAddedTable();
			FixedLengthFileReader fileReaderDoc = new FixedLengthFileReader(ImportFile, typeof(AddFundAmountsRL));
			base.Workers.Add(fileReaderDoc);
			int recordLen = 0;
			int numRecords = 0;

			bool validFile = fileReaderDoc.ValidateFile(out recordLen, out numRecords);
			if(validFile){
				RecordsInFile = numRecords;
				base.Progress.Report(new ProgressEventArgs(0, RecordsInFile, true));

				base.Workers.Add(new AddFundAmountsConverterWorker());
				base.Workers.Add(new DomainWorker());
				base.Workers.Add(new AddFundAmountsPrintRecordWorker(ApplicationObjects.DataDictionary.GetText("P.L.AddFundAmountsReportTitle")));

				StartAllWorkers();
			} else {
				base.ImportResult = false;
				// On a bad record length only the reader has been added. The message receives the
				// file length and the layout length plus two.
				base.OnImportError(string.Format(ApplicationObjects.DataDictionary.GetText("*.M.INVALID_RECORD_LENGTH(2)"), base.ImportFile.BaseStream.Length, recordLen + 2));
			}
		}

		protected override void Worker_ItemComplete(object sender, ProcessWorkerItemEventArgs<ImportRecordLayoutBase> e) {
			// Each item from the worker with ID 10 adds one row per entry in FundAmountsProcessed.
			// Every item still goes on to the base handler.
			if ((sender as ProcessWorker).ID == 10) {
				AddFundAmountsRL rl = e.Item as AddFundAmountsRL;
				foreach (var item in rl.FundAmountsProcessed) {
					var newRow = fundsAddedData.NewRow();
					newRow[FundsAddedColumns.SSN.ToString()] = rl.SSNORIG;
					newRow[FundsAddedColumns.FundCode.ToString()] = item.Item1;
					newRow[FundsAddedColumns.FundAmount.ToString()] = item.Item2;
					fundsAddedData.Rows.Add(newRow);
				}
			}
			base.Worker_ItemComplete(sender, e);
		}

		protected override void UpdateCounts(ImportRecordLayoutBase item, bool success) {
			var src = item as AddFundAmountsRL;

			// Counts are kept per error, not per record. A successful record with two errors and
			// one warning adds 1 to ProcessedRecords, 2 to RejectedRecords and 1 to
			// SkippedRecords, and is not Accepted. A record with no errors and at least one
			// processed fund adds 1 to Accepted.
			if (src.Status == ItemStatus.Success) {
				var rejected = src.FieldErrors.Where(o => o.IsWarning == false).Count();
				var warned = src.FieldErrors.Where(o => o.IsWarning).Count();

				this.ProcessedRecords++;
				this.RejectedRecords += rejected;
				this.SkippedRecords += warned;

				if (src.FundAmountsProcessed.Length > 0 && rejected <= 0) {
					this.Accepted++;
				}
			}
			else {
				base.UpdateCounts(item, success);
			}
		}

		protected override void Dispose(bool disposing) {
			if (!base.DisposedValue) {
				if (disposing) {
					fundsAddedData.Dispose();
					foreach (var worker in base.Workers) {
						if (worker as IDisposable != null) (worker as IDisposable).Dispose();
					}
				}
			}
			base.Dispose(disposing);
		}
		private void InitFundsAddedTable() {
			// Seq auto-increments in insertion order, which gives the print worker a tie-breaker
			// that keeps each student's funds in the order they were added.
			DataColumn dc = new DataColumn(FundsAddedColumns.Seq.ToString(), typeof(System.Int32));
			dc.AutoIncrement = true;
			dc.AutoIncrementStep = 1;
			fundsAddedData = new DataTable();
			fundsAddedData.Columns.Add(dc);
			fundsAddedData.Columns.Add(FundsAddedColumns.SSN.ToString());
			fundsAddedData.Columns.Add(FundsAddedColumns.FundCode.ToString());
			fundsAddedData.Columns.Add(FundsAddedColumns.FundAmount.ToString());
		}
	}
}
