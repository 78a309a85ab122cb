/*
 * Prints one block per queued application error into a fixed-format report. Start builds the
 * report on its first run, then drains the shared queue, writing each error with SSN, name ID,
 * transaction and item columns and wrapping long messages onto a second line. Each finished item
 * is reported through OnItemComplete and WaitItemComplete, and when the queue is empty the worker
 * waits on WaitProcess. PrintSummary appends a totals line and needs Start to have built Report
 * first.
 */
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using System.Threading;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	//used to print application errors
	public class PrintAppErrorsImportWorker : ProcessWorker {
		bool reportInitialized = false;
		string title = string.Empty;

		public IFixedFormatReportEngine Report
		{
			get;
			private set;
		}

		public PrintAppErrorsImportWorker(string title) : base() {
			this.ID = 999;
			this.title = title;
		}

		public override void Start(CancellationToken token) {
			if (!reportInitialized) {
				InitReport(title);
				reportInitialized = true;
			}
			while (!token.IsCancellationRequested && !this.IsStopped) {
				if (this.Items.Count > 0) {
					ImportRecordLayoutBase importitem;
					this.Items.TryDequeue(out importitem);
					AppErrorsImportRL appErrorsRL = importitem as AppErrorsImportRL;

					// The ID columns are padded to 16+7+6+6 = 35 characters, so the message starts
					// at column 36. The test counts only the message and field lengths against 43.
					if (appErrorsRL.SARItemMessage.Length + appErrorsRL.SARField.Length <= 43) {
						Report.WriteLine($"{Genlib.FormatSSN(appErrorsRL.SSN).PadRight(16, ' ')}{appErrorsRL.NameID.PadRight(7, ' ')}{appErrorsRL.TransactionNumber.PadRight(6, ' ')}{appErrorsRL.SARItemNumber.PadRight(6, ' ')}{appErrorsRL.SARItemMessage} - {appErrorsRL.SARField}");
					} else {
						string errorMessage = $"{appErrorsRL.SARItemMessage} - {appErrorsRL.SARField}";

						// Searches back from character 43 for whitespace to break on. For example,
						// a 60-character message with a space at index 39 stops at size 40, giving
						// a 40-character first line ending in that space and a 20-character second
						// line.
						int size = 43;
						string firstLine = string.Empty;
						string secondLine = string.Empty;
						//don't include space at beginning of string
						while (size > 0 && errorMessage.Length >= size) {
							if (string.IsNullOrWhiteSpace(errorMessage.Substring(size - 1, 1))) {
								firstLine = errorMessage.Substring(0, size);
								secondLine = errorMessage.Substring(size);
								break;
							}
							size--;
						}

						// No whitespace was found in the first 43 characters, so the text is split
						// hard at 43.
						if (size == 0) {
							firstLine = errorMessage.Substring(0, 43);
							secondLine = errorMessage.Substring(43);
						}
						Report.WriteLine($"{Genlib.FormatSSN(appErrorsRL.SSN).PadRight(16, ' ')}{appErrorsRL.NameID.PadRight(7, ' ')}{appErrorsRL.TransactionNumber.PadRight(6, ' ')}{appErrorsRL.SARItemNumber.PadRight(6, ' ')}{firstLine}");
						// The continuation is indented 35 spaces so it lines up under the message
						// column.
						Report.WriteLine($"{string.Empty.PadRight(35, ' ')}{secondLine}");
					}

					Report.WriteLine(string.Empty);

					OnItemComplete(appErrorsRL, !appErrorsRL.HasErrors, int.MaxValue);
					this.WaitItemComplete.Set();
				} else {
					OnQueueEmpty();
					if (!this.IsStopped)
						this.WaitProcess.WaitOne();
				}
			}
		}

		public void PrintSummary(ImportControllerBase controller) {
			Report.WriteLine($"{ApplicationObjects.DataDictionary.GetText("*.L.EDITREPORTTOTALERRORS")}: {controller.RecordsInFile}");
		}

		void InitReport(string title) {
			int line = 0;
			Report = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
			Report.NewReport(1);
			Report.InitStandardHeader(ApplicationProcessingModule.Instance.Name, title, string.Empty, string.Empty, true);
			Report.SetListHeader(line++, ApplicationObjects.DataDictionary.GetText("A.L.APPERRORSEDITREPORTHEADER1(2)"));
			Report.SetListHeader(line++, ApplicationObjects.DataDictionary.GetText("A.L.APPERRORSEDITREPORTHEADER2(2)"));
			Report.SetListHeader(line++, ApplicationObjects.DataDictionary.GetText("A.L.APPERRORSEDITREPORTHEADER3(2)"));
			Report.SetListHeader(line++, string.Empty);
			Report.ListHeaderOn = true;
		}
	}
}
