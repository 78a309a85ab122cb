/*
 * Builds a fixed-format report of packaging student records joined with their demographic names.
 * QueryData loads the rows, optionally merges them with a filter table, and sorts them by date
 * added, SSN, name ID and transaction. SetupEngine then builds the nine-column table and its three
 * header rows. PrintRecord writes one row per call from the sorted view and, on the last record,
 * adds a total line and writes the table to the report. The three methods share reportData, table
 * and rowNumber, so they depend on running in that order.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
	/// <summary>
	/// Lists the packaging records entered: each student's record with where it came from, when and by whom it was added,
	/// and its packaging status, in the order the records were added.
	/// </summary>
	public class ListEnteredPackagingRecordsCtrl : PackagingReportCtrlBase
	{
		/// <summary>
		/// Filled by QueryData; PrintRecord reads it through DefaultView, so rows print in the
		/// sorted order rather than the load order.
		/// </summary>
		DataTable reportData = new DataTable();
		/// <summary>
		/// Created in SetupEngine; PrintRecord uses it, so SetupEngine must run first.
		/// </summary>
		IFixedFormatReportTable table;
		/// <summary>
		/// The next free table row; it starts after the header rows and grows by one for each
		/// record printed.
		/// </summary>
		int rowNumber;

		public string QueryTitle { get; set; } = string.Empty;

		/// <summary>
		/// When null, every joined record is reported.
		/// </summary>
		public DataTable Filter { get; set; }

		protected override int QueryData()
		{
			using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				cn.Open();

				using (IDbCommand cmd = cn.CreateCommand())
				{
					cmd.CommandText = "SELECT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, " +
						"tbl_P_Student.ORIGSOURCE, tbl_P_Student.ADDDATETIME, tbl_P_Student.ADDID, tbl_P_Student.PKGSTAT " +
						"FROM tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG";
					reportData.Load(cmd.ExecuteReader());
				}
			}

			if (Filter != null)
			{
				// The merge result replaces reportData, and it may be null, which the checks below
				// handle.
				reportData = (new PackagingQuery()).Merge(Filter, reportData);
			}

			if (reportData != null)
			{
				reportData.DefaultView.Sort = "ADDDATETIME, SSNORIG, NAMEID, TRANS";
			}

			// A null result counts as zero records.
			return reportData != null ? reportData.Rows.Count : 0;
		}

		protected override bool SetupEngine()
		{
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);

			LoadReportText("PackagingListStudent");
			engine.NewReport(1);
			engine.InitStandardHeader(Application.ProductName, ReportName, QueryTitle, GetTextParameter("P.R.DateAdded"), true);
			Report = engine;

			table = engine.InsertTable(9);
			table.SetColumnStats(0, 12, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap); // SSN
			table.SetColumnStats(1, 04, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Name ID
			table.SetColumnStats(2, 04, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Trans #
			table.SetColumnStats(3, 16, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap); // Last Name
			table.SetColumnStats(4, 12, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap); // First Name
			table.SetColumnStats(5, 06, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Record source
			table.SetColumnStats(6, 10, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Date added
			table.SetColumnStats(7, 08, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap); // Added by
			table.SetColumnStats(8, 06, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Packaging status

			// Headings span two lines, with the second line under the first, for example Social
			// over Security#. Column 3 has a heading only on the second line.
			int initialRows = 0;
			table.InsertText(initialRows, 0, GetText("P.R.Social"));
			table.InsertText(initialRows, 1, GetText("P.R.Name"));
			table.InsertText(initialRows, 2, GetText("P.R.Trans"));
			table.InsertText(initialRows, 4, GetText("P.R.FirstName"));
			table.InsertText(initialRows, 5, GetText("P.R.Source"));
			table.InsertText(initialRows, 6, GetText("P.R.DateAdded"));
			table.InsertText(initialRows, 7, GetText("P.R.AddedBy"));
			table.InsertText(initialRows, 8, GetText("P.R.PkgStat"));
			for (int column = 0; column < 9; column++)
			{
				table.SetCellJustification(initialRows, column, PrintingEnum.Justification.Center);
			}

			table.InsertText(++initialRows, 0, GetText("P.R.Security#"));
			table.InsertText(initialRows, 1, GetText("P.R.Code"));
			table.InsertText(initialRows, 2, GetText("P.R.#"));
			table.InsertText(initialRows, 3, GetText("P.R.LastName"));
			table.InsertText(initialRows, 4, GetTextParameter("P.R.FirstName"));
			for (int column = 0; column < 9; column++)
			{
				table.SetCellJustification(initialRows, column, PrintingEnum.Justification.Center);
			}

			// The counter becomes 2 here for the separator, and 3 after the next increment. Rows 0
			// to 2 are then marked as header rows, and data starts at row 3.
			table.InsertSeparatorLine(++initialRows);
			initialRows++;

			for (int i = 0; i < initialRows; i++)
			{
				table.SetRowHeader(i, true);
			}

			rowNumber = initialRows;
			return true;
		}

		protected override bool PrintRecord()
		{
			DataRowView row = reportData.DefaultView[RecordsPrinted];

			table.InsertText(rowNumber, 0, Genlib.FormatSSN(row["SSNORIG"].ToString()));
			table.InsertText(rowNumber, 1, string.Format("{0}", row["NAMEID"]));
			table.InsertText(rowNumber, 2, string.Format("{0}", row["TRANS"]));
			table.InsertText(rowNumber, 3, string.Format("{0}", row["NAMEL"]));
			table.InsertText(rowNumber, 4, string.Format("{0}", row["NAMEF"]));
			table.InsertText(rowNumber, 5, string.Format("{0}", row["ORIGSOURCE"]));
			// A null date prints blank; any other value prints as month/day/year.
			table.InsertText(rowNumber, 6, DBNull.Value.Equals(row["ADDDATETIME"]) ? string.Empty : Convert.ToDateTime(row["ADDDATETIME"]).ToString("MM/dd/yyyy"));
			table.InsertText(rowNumber, 7, string.Format("{0}", row["ADDID"]));
			table.InsertText(rowNumber++, 8, string.Format("{0}", row["PKGSTAT"]));

			// On the last record, one row is left blank before the total. For example, with 5
			// records the data fills rows 3–7, rowNumber is 8, row 8 stays empty and the total
			// goes on row 9.
			if (RecordsPrinted == reportData.Rows.Count - 1)
			{
				rowNumber++;
				table.MergeCells(rowNumber, 0, 2);
				table.InsertText(rowNumber, 0, string.Format("{0}: ", GetText("P.R.TotCountStudentRecs")));
				table.SetCellJustification(rowNumber, 3, PrintingEnum.Justification.Right);
				// The total is the number of rows in the table, not the number of rows printed.
				table.InsertText(rowNumber++, 3, reportData.Rows.Count);
				table.WriteToReport();
			}

			// Returns false once the last record has been written, and true while records remain.
			return RecordsPrinted < reportData.Rows.Count - 1;
		}
	}
}
