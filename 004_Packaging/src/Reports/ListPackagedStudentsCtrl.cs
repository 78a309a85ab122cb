/*
 * Builds a fixed-format report of students whose packaging status is P, H or M, with a block for
 * each student and a line for each fund. QueryData loads the rows, merges them with Filter when
 * one is set, and sets the view's sort; SetupEngine creates the engine and a table with two
 * heading rows. PrintRecord is then called for each row, indexed by RecordsPrinted, and writes
 * into the table as it goes. It groups consecutive rows with equal SSNORIG and prints the previous
 * student's summary when the next student starts, using totals and current-student values kept in
 * fields between calls. On the last row it prints the final summary and the unduplicated student
 * count, then writes the table to the report.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;


namespace DradaVia.ED.Gov.Packaging.Reports
{
	/// <summary>
	/// Implements the list packaged report part of the Packaging19 application.
	/// </summary>
	public class ListPackagedStudentsCtrl : PackagingReportCtrlBase
	{
		/// <summary>
		/// Rows are read through DefaultView, so the sort set in QueryData is the order in which
		/// they print.
		/// </summary>
		DataTable reportData = new DataTable();
		/// <summary>
		/// SSNORIG of the student whose rows are being printed; it is empty before the first row,
		/// which is how PrintRecord recognises the first row.
		/// </summary>
		string ssnOrig = string.Empty;
		/// <summary>
		/// Holds "#" while the current student has no fund; the marker is also appended to the
		/// printed SSN and is cleared when the next student starts.
		/// </summary>
		string zeroFunds = string.Empty;

		IFixedFormatReportTable table;
		/// <summary>
		/// The next table row to write; SetupEngine sets it below the headings and PrintRecord
		/// advances it.
		/// </summary>
		int rowNumber;
		string whereClause = string.Empty;

		/// <summary>
		/// The sum of REV over the current student's rows and the number of those rows, shown in
		/// that student's summary.
		/// </summary>
		long totalAmtFundsAwardedThisStudent = 0;
		long totalNumberFundsAwardedThisStudent = 0;

		/// <summary>
		/// "SSN", "LastName" and "EFC" select those sorts; any other value falls back to a date
		/// sort chosen by PriorityDatetype.
		/// </summary>
		public string SortOrder { get; set; } = string.Empty;

		public string SortText { get; set; } = string.Empty;

		/// <summary>
		/// "A" sorts by RECDATE, "P" by ENDDATE, and anything else by READYDATE.
		/// </summary>
		public string PriorityDatetype { get; set; } = string.Empty;

		/// <summary>
		/// Set from each printed student row and read when that student's summary prints, which
		/// happens only when the next student starts or on the last row.
		/// </summary>
		public string CurrentStudentPackagingStatus { get; set; } = string.Empty;

		public string CurrentStudentEFC { get; set; } = string.Empty;

		public string CurrentStudentAwardMethodology { get; set; } = string.Empty;

		public string QueryTitle { get; set; } = string.Empty;

		/// <summary>
		/// When not null, it is passed with the query result to PackagingQuery.Merge, and the
		/// result replaces the loaded data.
		/// </summary>
		public DataTable Filter { get; set; } = new DataTable();

		/// <summary>
		/// Removes the fund code, amount and decision columns and the per-student summaries,
		/// leaving a five-column list.
		/// </summary>
		public bool ExcludeFundData { get; set; }

		/// <summary>
		/// Selects the LEFT JOIN query, so students without fund rows load with CODE, REV and DEC
		/// null, and lets PrintRecord print them marked with "#".
		/// </summary>
		public bool IdentifyStudentsWOFunds { get; set; }

		protected override int QueryData()
		{
			using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				cn.Open();

				using (IDbCommand cmd = cn.CreateCommand())
				{
					string selectClause;
					PackagingQuery queryBase = new PackagingQuery();

					if (IdentifyStudentsWOFunds) // Include Student Records with No Funds
					{
						// None of the term definition columns are selected, so DISTINCT shows once
						// any rows that the term definition join multiplies.
						selectClause = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, " +
							"tbl_P_StudentFund.CODE, tbl_P_StudentFund.REV, tbl_P_StudentFund.DEC, tbl_P_Student.PKGSTAT, tbl_P_Student.METHODCODE, " +
							"tbl_P_Student.EFC, tbl_P_Student.ENDDATE, tbl_P_Student.RECDATE, tbl_P_Student.READYDATE " +
							"FROM((tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) " +
							"LEFT JOIN tbl_P_StudentFund ON (tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS) AND(tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID) AND(tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG)) " +
							"LEFT JOIN tbl_P_StudentTermDef ON (tbl_P_Student.TRANS = tbl_P_StudentTermDef.TRANS) AND(tbl_P_Student.NAMEID = tbl_P_StudentTermDef.NAMEID) AND(tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG) " +
							"WHERE(((tbl_P_Student.[PKGSTAT]) = 'P' Or(tbl_P_Student.[PKGSTAT]) = 'H' Or(tbl_P_Student.[PKGSTAT]) = 'M'))";
					}
					else // Exclude students with no funds
					{
						// The INNER JOIN keeps only students that have at least one fund row.
						selectClause = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, " +
							"tbl_P_StudentFund.CODE, tbl_P_StudentFund.REV, tbl_P_StudentFund.DEC, tbl_P_Student.PKGSTAT, tbl_P_Student.METHODCODE, " +
							"tbl_P_Student.EFC, tbl_P_Student.ENDDATE, tbl_P_Student.RECDATE, tbl_P_Student.READYDATE " +
							"FROM((tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) " +
							"INNER JOIN tbl_P_StudentFund ON (tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS) AND(tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID) AND(tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG)) " +
							"LEFT JOIN tbl_P_StudentTermDef ON (tbl_P_Student.TRANS = tbl_P_StudentTermDef.TRANS) AND(tbl_P_Student.NAMEID = tbl_P_StudentTermDef.NAMEID) AND(tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG) " +
							"WHERE(((tbl_P_Student.[PKGSTAT]) = 'P' Or(tbl_P_Student.[PKGSTAT]) = 'H' Or(tbl_P_Student.[PKGSTAT]) = 'M')) ";
					}

					cmd.CommandText = selectClause;

					cmd.Parameters.Clear();
					reportData.Load(cmd.ExecuteReader());
					if (Filter != null)
					{
						reportData = queryBase.Merge(Filter, reportData);
					}

					// Set report sort order
					if (reportData != null)
					{
						// PrintRecord starts a new student whenever SSNORIG differs from the
						// previous row, so a student's rows form one block only where the sort
						// keeps them adjacent: the SSN sort always does, and the last-name sort
						// does because NAMEL and then SSNORIG lead it.
						if (SortOrder.Equals("SSN"))
							reportData.DefaultView.Sort = "SSNORIG, NAMEL, CODE ";
						
						else
						{
							if (SortOrder.Equals("LastName"))
								reportData.DefaultView.Sort = "NAMEL, SSNORIG, CODE ";
							else
							{
								if (SortOrder.Equals("EFC"))
								{
									reportData.DefaultView.Sort = "EFC, SSNORIG, CODE ";
								}
								else
								{
									if (PriorityDatetype.Equals("A"))
										reportData.DefaultView.Sort = "RECDATE, NAMEL";
									else
									{
										if (PriorityDatetype.Equals("P"))
											reportData.DefaultView.Sort = "ENDDATE, NAMEL";
										else
											reportData.DefaultView.Sort = "READYDATE, NAMEL";
									}
								}
							}
						}
					}

				}
			}

			// This is the same count PrintRecord compares RecordsPrinted against to find the last
			// row.
			return reportData != null
						? reportData.Rows.Count
						: 0;
		}

		protected override bool SetupEngine()
		{
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);

			// Load report text information
			LoadReportText("PackagingListStudent");

			// Create report and set standard header
			engine.NewReport(1);

			// Set the sort order of the report
			SetSortText();

			// SortText is set just before this call so the header shows the sort name; SetSortText
			// overwrites any value the caller gave.
			engine.InitStandardHeader(Application.ProductName, ReportName, QueryTitle, SortText, true);

			base.Report = engine;

			// With fund data the table has eight columns, the last three holding fund code, amount
			// and decision; without it only the five student columns exist, and every later write
			// to columns 5 to 7 is guarded by the same flag.
			if (!ExcludeFundData)
			{
				// Add table
				table = engine.InsertTable(8);

				// Set the column spec
				table.SetColumnStats(0, 12, PrintingEnum.Justification.Right,  0, PrintingEnum.WrappingMode.WordWrap); // SSN
				table.SetColumnStats(1, 04, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Name ID
				table.SetColumnStats(2, 04, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Trans #
				table.SetColumnStats(3, 16, PrintingEnum.Justification.Left,   1, PrintingEnum.WrappingMode.WordWrap); // Last Name
				table.SetColumnStats(4, 12, PrintingEnum.Justification.Left,   1, PrintingEnum.WrappingMode.WordWrap); // First Name
				table.SetColumnStats(5, 08, PrintingEnum.Justification.Left,   1, PrintingEnum.WrappingMode.WordWrap); // Fund Code
				table.SetColumnStats(6, 07, PrintingEnum.Justification.Right,  1, PrintingEnum.WrappingMode.WordWrap); // Amount Awarded
				table.SetColumnStats(7, 08, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Decision Code
			}
			else
			{
				// Add table
				table = engine.InsertTable(5);

				// Set the column spec
				table.SetColumnStats(0, 12, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap); // SSN
				table.SetColumnStats(1, 04, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Name ID
				table.SetColumnStats(2, 04, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.WordWrap); // Trans #
				table.SetColumnStats(3, 16, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap); // Last Name
				table.SetColumnStats(4, 12, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap); // First Name
			}

			// NOTE: The Trans column contains a Transaction number if the student has multiple packages (record) for that
			// given aid year.  If there is no trans number, then it will be blank.

			// Print heading info
			Int32 initialRows = 1;

			// Row 1 headings
			table.InsertText(initialRows, 0, GetText("P.R.Social"));
			table.InsertText(initialRows, 1, GetText("P.R.Name"));
			table.InsertText(initialRows, 2, GetText("P.R.Trans"));
			// Each column's heading spans rows 1 and 2 and reads top to bottom; column 3 has text
			// only in row 2.
			table.InsertText(initialRows, 4, GetText("P.R.FirstName"));

			if (!ExcludeFundData)
			{
				table.InsertText(initialRows, 5, GetText("P.R.Fund"));
				table.InsertText(initialRows, 6, GetText("P.R.Amount"));
				table.InsertText(initialRows, 7, GetText("P.R.Fund"));
			}

			table.SetCellJustification(initialRows, 0, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 1, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 2, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 4, PrintingEnum.Justification.Center); 
			if (!ExcludeFundData)
			{
				table.SetCellJustification(initialRows, 5, PrintingEnum.Justification.Center);
				table.SetCellJustification(initialRows, 6, PrintingEnum.Justification.Center);
				table.SetCellJustification(initialRows, 7, PrintingEnum.Justification.Center);
			}

			// Row 2 headings
			table.InsertText(++initialRows, 0, GetText("P.R.Security#"));
			table.InsertText(initialRows, 1, GetText("P.R.Code"));
			table.InsertText(initialRows, 2, GetText("P.R.#"));
			table.InsertText(initialRows, 3, GetText("P.R.LastName"));
			table.InsertText(initialRows, 4, GetTextParameter("P.R.FirstName"));
			if (!ExcludeFundData)
			{
				table.InsertText(initialRows, 5, GetText("P.R.Code"));
				table.InsertText(initialRows, 6, GetText("P.R.Awarded"));
				table.InsertText(initialRows, 7, GetText("P.R.Decision"));
			}

			table.SetCellJustification(initialRows, 0, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 1, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 2, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 3, PrintingEnum.Justification.Center);
			table.SetCellJustification(initialRows, 4, PrintingEnum.Justification.Center);
			if (!ExcludeFundData)
			{
				table.SetCellJustification(initialRows, 5, PrintingEnum.Justification.Center);
				table.SetCellJustification(initialRows, 6, PrintingEnum.Justification.Center);
				table.SetCellJustification(initialRows, 7, PrintingEnum.Justification.Center);
			}

			// Separator line
			table.InsertSeparatorLine(++initialRows);
			// After the separator on row 3, initialRows is 4, so rows 0 to 3 are marked as header
			// rows and the first student line goes to row 4.
			initialRows++; // Allow for separator line

			for (int i = 0; i < initialRows; i++)
			{
				table.SetRowHeader(i, true);
			}

			rowNumber = initialRows;
			return true;
		}

		protected override bool PrintRecord()
		{
			// Take rows A with 1000, A with 500, then B without a fund, with
			// IdentifyStudentsWOFunds on: A's line and first fund go to row 4 and the second fund
			// to row 5; A's summary fills rows 8 and 9 with 1500 and 2; B's line, marked "#", goes
			// to row 12.
			DataRowView row = reportData.DefaultView[(int)RecordsPrinted];

			// Check for new student
			if (!ssnOrig.Equals(row["SSNORIG"].ToString()))
			{

				// A non-blank ssnOrig means an earlier student exists whose summary is due now; on
				// the first row only the new student's totals are set.
				if (!string.IsNullOrWhiteSpace(ssnOrig)) // Is this a new student?
				{
					// A student marked "#" gets no summary; the marker is cleared instead, so it
					// never carries over to the next student.
					if (!zeroFunds.Equals("#")) // Does  this new student contain funds?
					{
						if (!ExcludeFundData)
						{
							// Print previous student's summary information
							rowNumber += 2;
							table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
							table.InsertText(rowNumber, 0, string.Format("{0}: {1}", GetText("P.R.PackagingStatus"), CurrentStudentPackagingStatus));

							table.SetCellJustification(rowNumber,3, PrintingEnum.Justification.Left);
							table.InsertText(rowNumber, 3, string.Format("{0}: {1}", GetText("P.R.AwardMethodology"), CurrentStudentAwardMethodology));

							table.SetCellJustification(rowNumber, 6, PrintingEnum.Justification.Right);
							table.InsertText(rowNumber, 6, string.Format("{0}: ", GetText("P.R.TotalFundsAwarded")));

							table.SetCellJustification(rowNumber, 7, PrintingEnum.Justification.Right);
							table.InsertText(rowNumber++, 7, string.Format("{0}", totalAmtFundsAwardedThisStudent.ToString("c0")));

							table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
							table.InsertText(rowNumber, 0, string.Format("{0}: {1}", GetText("P.R.EFC"), CurrentStudentEFC));

							table.SetCellJustification(rowNumber, 6, PrintingEnum.Justification.Right);
							table.InsertText(rowNumber, 6, string.Format("{0}: ", GetText("P.R.SubtotFundCount")));

							table.SetCellJustification(rowNumber, 7, PrintingEnum.Justification.Right);
							table.InsertText(rowNumber++, 7, totalNumberFundsAwardedThisStudent);

							rowNumber += 2;
						}
					}
					else // Clear # flag
					{
						zeroFunds = string.Empty;
					}

					// A NULL CODE, possible only with the LEFT JOIN query, marks a student without
					// funds; otherwise the totals restart from this row's REV, counted as one
					// fund.
					if (DBNull.Value.Equals(row["CODE"])) // Check and set amount awarded and number of funds awarded
					{
						zeroFunds = "#";
						totalAmtFundsAwardedThisStudent = 0;
						totalNumberFundsAwardedThisStudent = 0;
					}
					else
					{
						totalAmtFundsAwardedThisStudent = DBNull.Value.Equals(row["REV"]) ? 0 : Convert.ToInt64(row["REV"]);
						totalNumberFundsAwardedThisStudent = 1;
					}
				}
				else
				{
					// On the first row the test is the amount instead: a REV that is zero or NULL
					// marks the student with "#" and leaves the fund count at its initial 0.
					totalAmtFundsAwardedThisStudent = DBNull.Value.Equals(row["REV"]) ? 0 : Convert.ToInt64(row["REV"]);

					if (totalAmtFundsAwardedThisStudent > 0)
						totalNumberFundsAwardedThisStudent = 1;
					else
					{
						zeroFunds = "#";
						totalAmtFundsAwardedThisStudent = 0;
					}
				}

				// Print row only if it (a) or (b) or (c) is true 
				// (a) the row data contains funds,
				// (b) is an indicator (#) to print student data
				// (c) the # row and explicit indicator to include records with no funds

				if (string.IsNullOrWhiteSpace(zeroFunds) || (zeroFunds.Equals("#") && IdentifyStudentsWOFunds)) 
				{
					// The student columns are written only for a student with funds or, when
					// IdentifyStudentsWOFunds is set, for one marked "#"; otherwise nothing is
					// written and rowNumber stays where it is.
					table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
					table.SetCellJustification(rowNumber, 1, PrintingEnum.Justification.Center);
					table.SetCellJustification(rowNumber, 2, PrintingEnum.Justification.Center);
					table.SetCellJustification(rowNumber, 3, PrintingEnum.Justification.Left);
					table.SetCellJustification(rowNumber, 4, PrintingEnum.Justification.Left);

					table.InsertText(rowNumber, 0, string.Format("{0}{1}", Genlib.FormatSSN(row["SSNORIG"].ToString()), zeroFunds));
					table.InsertText(rowNumber, 1, string.Format("{0}", row["NAMEID"]));
					table.InsertText(rowNumber, 2, string.Format("{0}", row["TRANS"]));
					table.InsertText(rowNumber, 3, string.Format("{0}", row["NAMEL"]));
					// Without fund columns nothing else goes on this row, so rowNumber advances
					// here; with them, the fund cells below share the row and advance it.
					table.InsertText(ExcludeFundData ? rowNumber++ : rowNumber, 4, string.Format("{0}", row["NAMEF"]));

					// Kept for the summary that prints once this student's rows end.
					CurrentStudentPackagingStatus = row["PKGSTAT"].ToString();

					CurrentStudentAwardMethodology = row["METHODCODE"].ToString();
					CurrentStudentEFC = DBNull.Value.Equals(row["EFC"]) ? string.Empty : Convert.ToString(row["EFC"]);
				}

				// Updated even when the row was skipped, so later rows of a skipped student aren't
				// taken for a new student.
				ssnOrig = row["SSNORIG"].ToString();
			}
			else // Accumulate totals for existing student
			{
				// A further row of the same student adds one fund and its REV to the totals; its
				// student columns stay blank and only its fund cells are written.
				totalNumberFundsAwardedThisStudent++;
				totalAmtFundsAwardedThisStudent += DBNull.Value.Equals(row["REV"]) ? 0 : Convert.ToInt64(row["REV"]);
			}

			// Are we going to print fund information?
			if (!ExcludeFundData)
			{
				// Uses the same condition as the student columns, so fund cells appear only under
				// a printed student line; a NULL REV shows as a zero amount, and "c0" formats 1500
				// as currency without decimals, "$1,500" under an en-US culture.
				if (string.IsNullOrWhiteSpace(zeroFunds) || (zeroFunds.Equals("#") && IdentifyStudentsWOFunds))
				{
					table.SetCellJustification(rowNumber, 5, PrintingEnum.Justification.Left);
					table.SetCellJustification(rowNumber, 6, PrintingEnum.Justification.Right);
					table.SetCellJustification(rowNumber, 7, PrintingEnum.Justification.Center);

					table.InsertText(rowNumber, 5, string.Format("{0}", DBNull.Value.Equals(row["CODE"]) ? string.Empty : row["CODE"]));
					table.InsertText(rowNumber, 6, string.Format("{0}", (DBNull.Value.Equals(row["REV"]) ? 0 : Convert.ToInt64(row["REV"])).ToString("c0")));
					table.InsertText(rowNumber++, 7, string.Format("{0}", DBNull.Value.Equals(row["DEC"]) ? string.Empty : row["DEC"]));
				}
			}

			// Last row, total unduplicated student information & write report row
			if (RecordsPrinted == reportData.Rows.Count - 1)
			{
				// Print out remaining summary info taking into account the lack of sum amnt. awarded & last student needs to be counted
				if (!ExcludeFundData)
				{
					// The last student's summary prints only when the total amount is above zero,
					// so a student marked "#", or one whose amounts sum to zero, gets none.
					if (totalAmtFundsAwardedThisStudent > 0) // Are we in normal mode and have more fund records exist? Yes, then
					{
						// Print previous student's summary information
						rowNumber += 2;
						table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
						table.InsertText(rowNumber, 0, string.Format("{0}: {1}", GetText("P.R.PackagingStatus"), CurrentStudentPackagingStatus));

						table.SetCellJustification(rowNumber, 3, PrintingEnum.Justification.Left);
						table.InsertText(rowNumber, 3, string.Format("{0}: {1}", GetText("P.R.AwardMethodology"), CurrentStudentAwardMethodology));

						table.SetCellJustification(rowNumber, 6, PrintingEnum.Justification.Right);
						table.InsertText(rowNumber, 6, string.Format("{0}: ", GetText("P.R.TotalFundsAwarded")));

						table.SetCellJustification(rowNumber, 7, PrintingEnum.Justification.Right);
						table.InsertText(rowNumber, 7, string.Format("{0}", totalAmtFundsAwardedThisStudent.ToString("c0")));

						table.SetCellJustification(++rowNumber, 0, PrintingEnum.Justification.Left);
						table.InsertText(rowNumber, 0, string.Format("{0}: {1}", GetText("P.R.EFC"), CurrentStudentEFC));

						table.SetCellJustification(rowNumber, 6, PrintingEnum.Justification.Right);
						table.InsertText(rowNumber, 6, string.Format("{0}: ", GetText("P.R.SubtotFundCount")));

						table.SetCellJustification(rowNumber, 7, PrintingEnum.Justification.Right);
						table.InsertText(rowNumber++, 7, totalNumberFundsAwardedThisStudent);
					}			
				}

				// After two rows of space come the count label in cells merged from column 0 with
				// its value in column 3, then one blank row, then the note about the "#" marker in
				// cells merged from column 0.
				rowNumber += 2;

				table.MergeCells(rowNumber, 0, 1);
				table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
				table.InsertText(rowNumber, 0, string.Format("{0}: ", GetText("P.R.TotCountStudentRecs")));

				table.SetCellJustification(rowNumber, 3, PrintingEnum.Justification.Right);
				table.InsertText(rowNumber++, 3, GetTotalUnduplicated());

				++rowNumber;

				table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Left);
				table.MergeCells(rowNumber, 0, 4);
				table.InsertText(rowNumber, 0, string.Format("{0}", GetText("P.R.PackagedNoFundsIndicator")));

				// The table reaches the report only here, after the last row, so every row builds
				// up in it first.
				table.WriteToReport();
			}

			// Returns false once the last row is done: with three rows, the calls with
			// RecordsPrinted 0 and 1 return true and the call with 2 returns false.
			return RecordsPrinted < reportData.Rows.Count - 1;
		}

		/// <summary>
		/// Mirrors the sort choice made in QueryData and sets the matching text for the report
		/// header.
		/// </summary>
		void SetSortText()
		{
			// Set the sort order of the report
			if (reportData != null)
			{
				if (SortOrder.Equals("SSN"))
					SortText = GetText("P.R.SSN");
				else
				{
					if (SortOrder.Equals("LastName"))
						SortText = GetText("P.R.LastName");
					else
					{
						if (SortOrder.Equals("EFC"))
							SortText = GetText("P.R.EFC");
						else
						{
							if (PriorityDatetype.Equals("A"))
								SortText = GetText("P.R.ReceivedDate");
							else
							{
								if (PriorityDatetype.Equals("P"))
									SortText = GetText("P.R.ProcessedDate");
								else
									SortText = GetText("P.R.ReadyDate");
							}
						}
					}
				}
			}
		}

		long GetTotalUnduplicated()
		{
			// Re-sorting the view puts rows with equal SSNORIG next to each other, so counting key
			// changes counts distinct students; this runs after the last row has printed, when the
			// print order is no longer needed.
			reportData.DefaultView.Sort = "SSNORIG"; // Ensure sorted by key due to observed behavior.

			DataRowView row = reportData.DefaultView[0];
			string temp = row["SSNORIG"].ToString();

			// Starts at 1 for the first row's student; for keys A, A, B, C the count rises at B
			// and at C to give 3.
			long result = 1;

			for (int i = 0; i < reportData.Rows.Count; i++)
			{
				row = reportData.DefaultView[i];

				if (!temp.Equals(row["SSNORIG"].ToString()))
				{
					result++;
					temp = row["SSNORIG"].ToString();
				}
			}

			return result;
		}
	}
}
