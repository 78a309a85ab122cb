/*
 * Prints imported application records into a fixed-format report and can then append totals and a
 * demographic comparison section. Start drains the shared queue: the first item only supplies the
 * optional query header and triggers InitReport. Each later item adds its warning and reject
 * counts and writes its report lines. PrintSummary and PrintDemoCompareActiveTransactions use the
 * Report built there, so they must run after Start has handled at least one item.
 */
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	//used to process Application layout printing
	public class PrintRecordWorker : ProcessWorker {
		int warnings = 0;
		int rejects = 0;
		/// <summary>
		/// Query text taken from the first item, shown in the report header when it is not blank.
		/// </summary>
		string dataWarehousQuery = string.Empty;
		/// <summary>
		/// Comparison text supplied by the caller. It is read from position 0 in
		/// PrintDemoCompareActiveTransactions, and no comparison section is printed when it is
		/// null.
		/// </summary>
		MemoryStream reportData;
		string title = string.Empty;
		string batchID = string.Empty;
		/// <summary>
		/// Read when the first item builds the header, so it has to be set before Start handles any
		/// item.
		/// </summary>
		public string FileName { get; set; } = string.Empty;

		public PrintRecordWorker(string title, string batchID, MemoryStream reportStream) : base() {
			this.ID = 999;
			this.title = title;
			this.batchID = batchID;
			this.reportData = reportStream;
		}

		public IFixedFormatReportEngine Report
		{
			get;
			private set;
		}

		public bool IdentifyActivatedTransactions { get; set; }
		public bool CompareWithDemo { get; set; }
		public bool UpdateDemo { get; set; }

		public override void Start(CancellationToken token) {
			while (!token.IsCancellationRequested && !this.IsStopped) {
				if (this.Items.Count > 0) {
					ImportRecordLayoutBase importitem;
					this.Items.TryDequeue(out importitem);
					AppsRecordLayoutBase item = importitem as AppsRecordLayoutBase;
					if (Report == null) {
						// The first item is cast to ISIRQueryHeaderRL, so it must implement that
						// interface or the cast throws. That item is completed but its lines are
						// not printed.
						if (((ISIRQueryHeaderRL)item).QueryHeader != null) {
							dataWarehousQuery = ((ISIRQueryHeaderRL)item).QueryHeader;
						}
						InitReport(title);
					} else {//do not process item if report does not exist
						// Field errors flagged as warnings and all other field errors are counted
						// separately across every printed item.
						warnings += item.FieldErrors.Where(e => e.IsWarning).ToArray().Length;
						rejects += item.FieldErrors.Where(e => !e.IsWarning).ToArray().Length;

						foreach (string line in item.GetReportData()) {
							Report.WriteLineWrap(line);
						}
					}

					OnItemComplete(item, !item.HasErrors, int.MaxValue);
					this.WaitItemComplete.Set();
				} else {
					OnQueueEmpty();
					if (!this.IsStopped)
						this.WaitProcess.WaitOne();
				}
			}
		}

		public void PrintSummary(ImportControllerBase controller) {
			Report.WriteLine(string.Empty);
			Report.WriteLine(string.Empty);
			IFixedFormatReportColumns reportLine = Report.InsertColumns(2);
			// Two columns: a 30-character left-aligned label and a 7-character right-aligned
			// count, both truncated to fit. Rows 0 to 3 hold the accepted, rejected, skipped and
			// in-file counts.
			reportLine.SetColumnStats(0, 30, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
			reportLine.SetColumnStats(1, 7, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.Truncate);

			reportLine.SetText(0, 0, $"{ApplicationObjects.DataDictionary.GetText("*.L.EDITREPORTTOTALACCEPTED")}: ");
			reportLine.SetText(1, 0, $"{ApplicationObjects.DataDictionary.GetText("*.L.EDITREPORTTOTALERRORS")}: ");
			reportLine.SetText(2, 0, $"{ApplicationObjects.DataDictionary.GetText("*.L.EDITREPORTTOTALSKIPPED")}: ");
			reportLine.SetText(3, 0, $"{ApplicationObjects.DataDictionary.GetText("*.L.EDITREPORTTOTALINFILE")}: ");

			reportLine.SetText(0, 1, controller.Accepted);
			reportLine.SetText(1, 1, controller.RejectedRecords);
			reportLine.SetText(2, 1, controller.SkippedRecords);
			reportLine.SetText(3, 1, controller.RecordsInFile);

			reportLine.MarkGroup(0, true);
			reportLine.WriteToReport();
		}

		public void PrintDemoCompareActiveTransactions(ImportControllerBase controller) {
			if (reportData != null) {
				if (CompareWithDemo || IdentifyActivatedTransactions) {
					Report.SectionBreak(false);
					SetDemoCompareListHeader(UpdateDemo);
					// Rewinds the stream so reading starts at its first line, wherever the stream
					// was left.
					reportData.Position = 0;
					StreamReader data = new StreamReader(reportData);
					bool isFirstLine = true;
					string line = string.Empty;
					while (!data.EndOfStream) {
						line = data.ReadLine();
						// While only blank lines have been read, each one prints the no-matching
						// message. The first non-blank line is printed and ends that check, and an
						// empty stream prints nothing.
						if (isFirstLine && string.IsNullOrWhiteSpace(line)) {
							Report.WriteLine(ApplicationObjects.DataDictionary.GetText("A.L.NO_MATCHING_TRANKEYS_FOUND(2)"));
							continue;
						} else {
							Report.WriteLine(line);
							isFirstLine = false;
						}
					}
				}
			}
		}

		void InitReport(string title) {
			int line = 0;
			Report = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
			Report.NewReport(1);
			Report.InitStandardHeader(ApplicationProcessingModule.Instance.Name, title, ApplicationObjects.DataDictionary.GetText("A.L.ISIRDATAREPORT(2)"), string.Empty, true);
			Report.SetListHeader(line++, string.Empty);
			if (!dataWarehousQuery.Trim().Equals(string.Empty)) {
				Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.ISIRDATAMARTQUERY")} {dataWarehousQuery}");
				Report.SetListHeader(line++, string.Empty);
			}
			Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.IMPORTID")} {batchID} - {FileName}");
			Report.SetListHeader(line++, string.Empty);
			Report.SetListHeader(line++, ApplicationObjects.DataDictionary.GetText("A.L.ISIRIMPORTEDITPRINTHEADER1(2)"));
			Report.SetListHeader(line++, ApplicationObjects.DataDictionary.GetText("A.L.ISIRIMPORTEDITPRINTHEADER2(2)"));
			Report.SetListHeader(line++, string.Empty);
			Report.SetListHeader(line++, Report.GetRule('-'));
			Report.ListHeaderOn = true;
		}

		void SetDemoCompareListHeader(bool updateDemo) {
			int line = 0;

			// Drops the import list header set by InitReport and switches the title before the
			// comparison lines are written.
			Report.ClearListHeader();
			Report.InitStandardHeader(ApplicationProcessingModule.Instance.Name, ApplicationObjects.DataDictionary.GetText("A.L.ISIRDATACOMPAREREPORT(2)"), string.Empty, string.Empty, true);

			Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.DEMOCOMPAREHEADER1(2)")}");
			Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.DEMOCOMPAREHEADER2")}");
			Report.SetListHeader(line++, string.Empty);
			if (updateDemo) {
				Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.DEMODATAUPDATED")} YES");
			} else {
				Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.DEMODATAUPDATED")} NO");
			}
			Report.SetListHeader(line++, string.Empty);
			Report.SetListHeader(line++, $"{ApplicationObjects.DataDictionary.GetText("A.L.DEMOCOMPARECOLHEADER(2)")}");
			Report.SetListHeader(line++, Report.GetRule('-'));
			Report.ListHeaderOn = true;
		}
	}
}
