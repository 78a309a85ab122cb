/*
 * Writes the end-of-import report sections for this import into the Report owned by the base
 * worker. PrintSummary adds a two-column block of controller totals. PrintRecordsImported lists
 * the controller's FundsAddedData grouped by student, followed by student and fund totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports {
	class AddFundAmountsPrintRecordWorker : PrintRecordWorker {

		public AddFundAmountsPrintRecordWorker(string title)
			: base(title) {
		}

		public override void PrintSummary(ImportControllerBase controller) {
			Report.WriteLine(string.Empty);
			Report.WriteLine(string.Empty);
			// The label column is 30 characters wide and the right-justified value column is 7.
			IFixedFormatReportColumns summary = Report.InsertColumns(2);
			summary.SetColumnStats(0, 30, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			summary.SetColumnStats(1, 7, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			summary.MarkGroup(0, true);
			summary.SetText(0, 0, "Total Records Accepted:");
			summary.SetText(1, 0, "Total Records In Error:");
			summary.SetText(2, 0, "Total Records Skipped:");
			summary.SetText(3, 0, "Total Records Warned:");
			summary.SetText(4, 0, "Total Records In Batch:");
			summary.SetText(0, 1, controller.Accepted);
			summary.SetText(1, 1, controller.RejectedRecords);
			summary.SetText(2, 1, controller.SkippedRecords);
			summary.SetText(3, 1, controller.Warnings);
			summary.SetText(4, 1, controller.RecordsInFile);
			summary.MarkGroup(4, false);
			summary.WriteToReport();
		}

		public void PrintRecordsImported(ImportControllerBase controller) {
			// An exact type match is required, so a subclass of AddFundAmountsCtl produces no
			// listing.
			if (controller.GetType() == typeof(AddFundAmountsCtl)) {
				AddFundAmountsCtl obj = controller as AddFundAmountsCtl;
				var innerReport = Report.InsertSubReport(false, String.Empty);
				// Sorting by SSN and then Seq keeps each student's funds together in insertion
				// order. Rows (A,1), (B,2), (A,3) print as A1, A3, B2.
				var sortedList = obj.FundsAddedData.AsEnumerable().
					OrderBy(o => o.Field<string>(AddFundAmountsCtl.FundsAddedColumns.SSN.ToString())).
					ThenBy(o => o.Field<int>(AddFundAmountsCtl.FundsAddedColumns.Seq.ToString()));

				IList<string> ssnList = new List<string>();
				string useSSN = string.Empty;
				// studentCount counts distinct raw SSNs, while fundCount counts every row, so one
				// student with three funds adds 1 and 3.
				int studentCount = (from o in sortedList.Select(p => p.Field<string>(AddFundAmountsCtl.FundsAddedColumns.SSN.ToString())).Distinct()
								   select o).Count();
				int fundCount = sortedList.Count();

				innerReport.InitStandardHeader(Application.ProductName, string.Empty,
					ApplicationObjects.DataDictionary.GetText("P.L.PrintAddedFundsTitle"), string.Empty, true);
				innerReport.SetListHeader(0, string.Empty);
				innerReport.SetListHeader(1, ApplicationObjects.DataDictionary.GetText("P.L.PrintAddedFundsHeader1(2)"));
				innerReport.SetListHeader(2, ApplicationObjects.DataDictionary.GetText("P.L.PrintAddedFundsHeader2(2)"));
				innerReport.ListHeaderOn = true;

				foreach(var item in sortedList) {
					useSSN = Genlib.FormatSSN(item[AddFundAmountsCtl.FundsAddedColumns.SSN.ToString()].ToString());
					// The SSN is shown only on a student's first row, which is preceded by a blank
					// line. Later rows for that student leave the 16-character column blank.
					if (!ssnList.Contains(useSSN)) {
						ssnList.Add(useSSN);
						innerReport.WriteLine(string.Empty);
					}
					else {
						useSSN = string.Empty;
					}
					// Amounts are zero-padded to five digits, so 250 prints as 00250.
					innerReport.WriteLine(string.Format("{0}{1}{2}",
						useSSN.PadRight(16),
						item[AddFundAmountsCtl.FundsAddedColumns.FundCode.ToString()].ToString().PadRight(14),
						Convert.ToInt32(item[AddFundAmountsCtl.FundsAddedColumns.FundAmount.ToString()]).ToString("00000")));
				}

				innerReport.WriteLine(string.Empty);
				innerReport.WriteLine(string.Empty);
				innerReport.WriteLine(string.Format("{0}{1}",
					ApplicationObjects.DataDictionary.GetText("P.L.PrintAddedFundsTotStudents").PadRight(40),
					studentCount));
				innerReport.WriteLine(string.Format("{0}{1}",
					ApplicationObjects.DataDictionary.GetText("P.L.PrintAddedFundsTotFunds").PadRight(40),
					fundCount));
				innerReport.WriteSubReportToReport();
			}
		}
	}
}
