using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace DradaVia.ED.Gov.ApplicationProcessing.Reports
{
	/// <summary>
	/// The FISAP reports of the eligible aid applicants (FISAP Part II, Section F) that Packaging asks for: the list
	/// of the eligible dependent or independent students by income category, and the summary of each income
	/// category: full-time and less than full-time applicants, and the Perkins, FSEOG and FWS recipients and
	/// amounts accepted. Undergraduates with an automatic zero EFC and graduate/professional students have
	/// categories of their own.
	/// </summary>
	public class FISAPReportCtrl : ReportControllerBase
	{
		#region Fields
		private IFixedFormatReportTable table;
		private int rowNumber;
		private int categoryCount;
		private int[] limits;
		#endregion

		/// <summary>
		/// Creates the controller of a FISAP report
		/// </summary>
		/// <param name="report">The report wanted</param>
		public FISAPReportCtrl(FISAPReport report)
		{
			this.ReportType = report;
			// The key is built from the enum name, e.g. "A.L.FISAPDependentSummary".
			this.ReportName = ApplicationObjects.DataDictionary.GetText(string.Format("A.L.FISAP{0}", report));
		}

		/// <summary>
		/// The FISAP reports; the names follow the requests' hints RunFISAP...
		/// </summary>
		public enum FISAPReport
		{
			EligibleDependent,
			EligibleIndependent,
			DependentSummary,
			IndependentSummary
		}

		#region Properties
		/// <summary>
		/// Gets the report made
		/// </summary>
		public FISAPReport ReportType { get; private set; }

		/// <summary>
		/// Gets or sets the students reported: SSNORIG, NAMEL, NAMEF, NAMEM, DEPENDENCYSTATUS, AUTO0EFC, EFC_FTI,
		/// YRCOLL, DEGREE and ENROLLSTAT, in the order of its default view
		/// </summary>
		public DataTable Students { get; set; }

		/// <summary>
		/// Gets or sets the options of the report; the income categories of the data dictionary when none
		/// </summary>
		public FISAPOptionsUI Options { get; set; }

		/// <summary>
		/// Gets or sets the module printed in the report's header
		/// </summary>
		public string ModuleName { get; set; }

		/// <summary>
		/// Gets the students with their category, income, EFC and campus-based awards, as listed
		/// </summary>
		public DataTable Records { get; private set; }

		/// <summary>
		/// Gets the counts and amounts of each category, as summed up
		/// </summary>
		public DataTable Categories { get; private set; }

		private bool IsDependent
		{
			get { return ReportType == FISAPReport.EligibleDependent || ReportType == FISAPReport.DependentSummary; }
		}

		private bool IsSummary
		{
			get { return ReportType == FISAPReport.DependentSummary || ReportType == FISAPReport.IndependentSummary; }
		}
		#endregion

		#region Income categories
		/// <summary>
		/// The upper limits of the income categories, from the data dictionary lists FISAPDependentIncome and
		/// FISAPIndependentIncome; the category above the last limit has none
		/// </summary>
		/// <param name="dependent">True for the categories of dependent students</param>
		public static int[] IncomeLimits(bool dependent)
		{
			DataTable list = ApplicationObjects.DataDictionary.GetListItems(dependent ? "FISAPDependentIncome" : "FISAPIndependentIncome");
			List<int> result = new List<int>();
			foreach (DataRow row in list.Rows)
			{
				int limit;
				if (int.TryParse(Convert.ToString(row["Value"]), NumberStyles.Integer, CultureInfo.InvariantCulture, out limit))
				{
					result.Add(limit);
				}
			}
			// Sorted so the categories ascend whatever the order of the list. Values that are not
			// whole numbers are skipped.
			result.Sort();
			return result.ToArray();
		}

		/// <summary>
		/// The text of an income category, like "$6,000 - $11,999" or "$60,000 and over"
		/// </summary>
		/// <param name="limits">The upper limits of the categories</param>
		/// <param name="index">The category, from 0 (up to the first limit) to the number of limits</param>
		public static string IncomeCategoryText(int[] limits, int index)
		{
			// A category starts one above the limit before it. With limits {5999, 11999}, index 1
			// gives "$6,000 - $11,999" and index 2 gives "$12,000 and over".
			int low = index == 0 ? 0 : limits[index - 1] + 1;
			if (index < limits.Length)
			{
				return string.Format(CultureInfo.InvariantCulture, "${0:N0} - ${1:N0}", low, limits[index]);
			}
			return string.Format(CultureInfo.InvariantCulture, "${0:N0} {1}", low, ApplicationObjects.DataDictionary.GetText("A.R.FISAPAndOver"));
		}

		/// <summary>
		/// The category of a student: 0 for an undergraduate with an automatic zero EFC, then the income categories,
		/// then the graduate/professional students
		/// </summary>
		/// <param name="limits">The upper limits of the income categories</param>
		/// <param name="income">Total income</param>
		/// <param name="autozero">True for an automatic zero EFC</param>
		/// <param name="gradelevel">Grade level in college: 6 and 7 are graduate/professional</param>
		public static int CategoryOf(int[] limits, int? income, bool autozero, int? gradelevel)
		{
			// Grade level is checked first, so a graduate with an automatic zero EFC still counts
			// as graduate. Numbers run 0 for automatic zero, 1 to limits.Length + 1 for income,
			// and limits.Length + 2 for graduate. With limits {5999, 11999}, income 6000 gives 2,
			// 12000 gives 3, and grade 6 gives 4.
			if (gradelevel.HasValue && gradelevel.Value >= 6)
			{
				return limits.Length + 2;
			}
			if (autozero)
			{
				return 0;
			}

			// A missing income counts as 0 and falls in the first income category.
			int value = income ?? 0;
			for (int i = 0; i < limits.Length; i++)
			{
				if (value <= limits[i])
				{
					return i + 1;
				}
			}
			return limits.Length + 1;
		}

		private string CategoryText(int category)
		{
			if (category == 0)
			{
				return GetTextParameter("A.R.FISAPAutoZeroCategory");
			}
			// Only the graduate category lies above the open-ended income category.
			if (category > limits.Length + 1)
			{
				return GetTextParameter("A.R.FISAPGraduate");
			}
			return IncomeCategoryText(limits, category - 1);
		}
		#endregion

		#region ReportControllerBase
		protected override int QueryData()
		{
			// With no students nothing is queried, and the report has no records.
			if (Students == null || Students.Rows.Count == 0)
			{
				return 0;
			}

			// An options control always gives an array, possibly empty, so the data dictionary
			// lists are used only when Options is null.
			limits = (Options == null ? null : (IsDependent ? Options.DependentLimits : Options.IndependentLimits)) ?? IncomeLimits(IsDependent);

			DataTable records = new DataTable("FISAP");
			records.Columns.Add("SSNORIG", typeof(string));
			records.Columns.Add("NAME", typeof(string));
			records.Columns.Add("CATEGORY", typeof(int));
			records.Columns.Add("INCOME", typeof(int));
			records.Columns.Add("EFC", typeof(int));
			records.Columns.Add("GRADE", typeof(int));
			records.Columns.Add("ENROLL", typeof(string));
			records.Columns.Add("FULLTIME", typeof(bool));
			records.Columns.Add("AUTOZERO", typeof(bool));
			records.Columns.Add("PERKINS", typeof(int));
			records.Columns.Add("FSEOG", typeof(int));
			records.Columns.Add("FWS", typeof(int));

			using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				connection.Open();
				using (IDbCommand isir = connection.CreateCommand())
				using (IDbCommand awards = connection.CreateCommand())
				{
					// This reads the ISIR of the student's active transaction; only its first row
					// is used.
					isir.CommandText = "SELECT tbl_E_ISIR.EFC, tbl_E_ISIR.EFC_FTI, tbl_E_ISIR.AUTO0EFC FROM tbl_A_Demographic INNER JOIN tbl_E_ISIR ON (tbl_A_Demographic.SSNORIG = tbl_E_ISIR.SSNORIG AND tbl_A_Demographic.NAMEID = tbl_E_ISIR.NAMEID AND tbl_A_Demographic.ACTIVETRANS = tbl_E_ISIR.TRANS) WHERE tbl_A_Demographic.SSNORIG = ?";
					// Only accepted awards count, with the revised amount taking the place of the
					// calculated one. D is Perkins, E is FSEOG and W is FWS.
					awards.CommandText = "SELECT AIDTYPE, IIF(REV IS NULL, CALC, REV) AS AMOUNT FROM tbl_P_StudentFund WHERE SSNORIG = ? AND [DEC] = 'A' AND AIDTYPE IN ('D', 'E', 'W')";

					foreach (DataRowView student in Students.DefaultView)
					{
						string ssn = Convert.ToString(student["SSNORIG"]);
						int? income = ToInt(student["EFC_FTI"]);
						bool autozero = ToBool(student["AUTO0EFC"]);
						int? efc = null;

						isir.Parameters.Clear();
						isir.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
						using (IDataReader reader = isir.ExecuteReader())
						{
							if (reader.Read())
							{
								efc = ToInt(reader[0]);
								// Income from Students comes first; the ISIR only fills a missing
								// income. Either source can set the automatic zero.
								income = income ?? ToInt(reader[1]);
								autozero = autozero || ToBool(reader[2]);
							}
						}

						int perkins = 0;
						int fseog = 0;
						int fws = 0;
						awards.Parameters.Clear();
						awards.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
						using (IDataReader reader = awards.ExecuteReader())
						{
							while (reader.Read())
							{
								int amount = ToInt(reader[1]) ?? 0;
								switch (Convert.ToString(reader[0]))
								{
									case "D":
										perkins += amount;
										break;
									case "E":
										fseog += amount;
										break;
									// By the query's filter, this branch only gets W, FWS.
									default:
										fws += amount;
										break;
								}
							}
						}

						int? grade = ToInt(student["YRCOLL"]);
						string enroll = Convert.ToString(student["ENROLLSTAT"]);
						// A student is full time only when the status reads "FULL TIME", in any
						// case and with spaces around it ignored. Anything else, empty included,
						// counts as less than full time.
						records.Rows.Add(ssn,
							Genlib.FormatName(Convert.ToString(student["NAMEF"]), Convert.ToString(student["NAMEM"]), Convert.ToString(student["NAMEL"]), false),
							CategoryOf(limits, income, autozero, grade),
							(object)income ?? DBNull.Value,
							(object)efc ?? DBNull.Value,
							(object)grade ?? DBNull.Value,
							enroll,
							string.Equals(enroll.Trim(), "FULL TIME", StringComparison.OrdinalIgnoreCase),
							autozero,
							perkins,
							fseog,
							fws);
					}
				}
			}

			// Sorted by category, then income, then SSN; within a category, students without
			// income come first.
			records.DefaultView.Sort = "CATEGORY, INCOME, SSNORIG";
			// ToTable keeps the sorted order, so RecordsPrinted indexes rows in the order they
			// print.
			Records = records.DefaultView.ToTable();
			Categories = SumCategories(Records);

			// The summary has a row for every category, empty or not: limits.Length + 3 rows.
			return IsSummary ? Categories.Rows.Count : Records.Rows.Count;
		}

		protected override bool SetupEngine()
		{
			IFixedFormatReportEngine report = ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
			report.NewReport(1);
			report.InitStandardHeader(ModuleName, ReportName, string.Empty, IsSummary ? string.Empty : GetTextParameter("A.R.FISAPSort"), true);
			Report = report;

			int curRow = 0;
			if (IsSummary)
			{
				table = report.InsertTable(10);
				table.SetColumnStats(0, 18, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
				table.SetColumnStats(1, 8, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
				table.SetColumnStats(2, 9, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
				for (int c = 3; c < 10; c++)
				{
					// The total and recipient columns are 6 wide; the amount columns are 9.
					table.SetColumnStats(c, c == 3 || c % 2 == 0 ? 6 : 9, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
				}

				table.InsertText(curRow, 1, GetTextParameter("A.R.FISAPFullTime"));
				table.InsertText(curRow, 2, GetTextParameter("A.R.FISAPLessThanFullTime"));
				string[] programs = { "A.R.FISAPPerkins", "A.R.FISAPFSEOG", "A.R.FISAPFWS" };
				for (int p = 0; p < programs.Length; p++)
				{
					// Each program's title spans its recipients and amount columns.
					table.MergeCells(curRow, 4 + p * 2, 1);
					table.SetCellJustification(curRow, 4 + p * 2, PrintingEnum.Justification.Center);
					table.InsertText(curRow, 4 + p * 2, GetTextParameter(programs[p]));
				}
				curRow++;
				table.InsertText(curRow, 0, GetTextParameter("A.R.FISAPCategory"));
				table.InsertText(curRow, 3, GetTextParameter("A.R.FISAPTotal"));
				for (int p = 0; p < programs.Length; p++)
				{
					table.InsertText(curRow, 4 + p * 2, GetTextParameter("A.R.FISAPRecipients"));
					table.InsertText(curRow, 5 + p * 2, GetTextParameter("A.R.FISAPAmount"));
				}
				curRow++;
			}
			else
			{
				table = report.InsertTable(7);
				table.SetColumnStats(0, 11, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(1, 28, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(2, 5, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(3, 12, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(4, 12, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(5, 8, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(6, 6, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);

				table.InsertText(curRow, 0, GetTextParameter("A.R.FISAPSSN"));
				table.InsertText(curRow, 1, GetTextParameter("A.R.FISAPName"));
				table.InsertText(curRow, 2, GetTextParameter("A.R.FISAPGrade"));
				table.InsertText(curRow, 3, GetTextParameter("A.R.FISAPEnroll"));
				table.InsertText(curRow, 4, GetTextParameter("A.R.FISAPIncome"));
				table.InsertText(curRow, 5, GetTextParameter("A.R.FISAPEFC"));
				table.InsertText(curRow++, 6, GetTextParameter("A.R.FISAPAutoZero"));
			}

			table.InsertSeparatorLine(curRow++);
			for (int i = 0; i < curRow; i++)
			{
				table.SetRowHeader(i, true);
			}
			rowNumber = curRow;
			return true;
		}

		protected override bool PrintRecord()
		{
			return IsSummary ? PrintCategory() : PrintStudent();
		}
		#endregion

		#region Printing
		/// <summary>
		/// Prints a student of the list, under the heading of its category, with the count of the category after its last student
		/// </summary>
		private bool PrintStudent()
		{
			DataRow record = Records.Rows[RecordsPrinted];
			int category = record.Field<int>("CATEGORY");
			bool last = RecordsPrinted == Records.Rows.Count - 1;

			if (RecordsPrinted == 0 || Records.Rows[RecordsPrinted - 1].Field<int>("CATEGORY") != category)
			{
				// An empty row goes before each category but the first.
				if (RecordsPrinted > 0)
				{
					rowNumber++;
				}
				// The category heading spans all seven columns.
				table.MergeCells(rowNumber, 0, 6);
				table.InsertText(rowNumber++, 0, CategoryText(category));
				categoryCount = 0;
			}

			table.InsertText(rowNumber, 0, Genlib.FormatSSN(record.Field<string>("SSNORIG")));
			table.InsertText(rowNumber, 1, record.Field<string>("NAME"));
			table.InsertText(rowNumber, 2, Convert.ToString(record["GRADE"]));
			table.InsertText(rowNumber, 3, record.Field<string>("ENROLL"));
			table.InsertText(rowNumber, 4, record.IsNull("INCOME") ? string.Empty : record.Field<int>("INCOME").ToString("N0", CultureInfo.InvariantCulture));
			table.InsertText(rowNumber, 5, record.IsNull("EFC") ? string.Empty : record.Field<int>("EFC").ToString(CultureInfo.InvariantCulture));
			table.InsertText(rowNumber++, 6, record.Field<bool>("AUTOZERO") ? "Y" : string.Empty);
			categoryCount++;

			// last is tested first, so the row after is read only when there is one.
			if (last || Records.Rows[RecordsPrinted + 1].Field<int>("CATEGORY") != category)
			{
				table.InsertText(rowNumber++, 1, string.Format("{0} {1}", GetTextParameter("A.R.FISAPStudentsInCategory"), categoryCount));
			}

			if (last)
			{
				table.InsertSeparatorLine(rowNumber++);
				table.InsertText(rowNumber++, 1, string.Format("{0} {1}", GetTextParameter("A.R.FISAPTotalStudents"), Records.Rows.Count));
				table.WriteToReport();
			}
			return !last;
		}

		/// <summary>
		/// Prints the counts and amounts of a category, with the totals after the last one
		/// </summary>
		private bool PrintCategory()
		{
			DataRow category = Categories.Rows[RecordsPrinted];
			bool last = RecordsPrinted == Categories.Rows.Count - 1;

			PrintCategoryRow(category.Field<string>("TEXT"), category);
			if (last)
			{
				table.InsertSeparatorLine(rowNumber++);
				// The totals row is never added to Categories, so the number of categories stays
				// the same.
				DataRow totals = Categories.NewRow();
				foreach (DataColumn column in Categories.Columns)
				{
					if (column.DataType == typeof(int) && column.ColumnName != "CATEGORY")
					{
						// The category number is not summed, and TEXT is not an int.
						totals[column] = Categories.AsEnumerable().Sum(r => r.Field<int>(column));
					}
				}
				PrintCategoryRow(GetTextParameter("A.R.FISAPTotal"), totals);
				table.WriteToReport();
			}
			return !last;
		}

		private void PrintCategoryRow(string text, DataRow row)
		{
			table.InsertText(rowNumber, 0, text);
			string[] columns = { "FULLTIME", "LESSTHANFULLTIME", "TOTAL", "PERKINSRECIPIENTS", "PERKINSAMOUNT", "FSEOGRECIPIENTS", "FSEOGAMOUNT", "FWSRECIPIENTS", "FWSAMOUNT" };
			for (int c = 0; c < columns.Length; c++)
			{
				table.InsertText(rowNumber, c + 1, row.Field<int>(columns[c]).ToString("N0", CultureInfo.InvariantCulture));
			}
			rowNumber++;
		}

		/// <summary>
		/// Counts the applicants of each category, full-time and less than full-time, and the recipients and amounts of each program
		/// </summary>
		private DataTable SumCategories(DataTable records)
		{
			DataTable categories = new DataTable("Categories");
			categories.Columns.Add("CATEGORY", typeof(int));
			categories.Columns.Add("TEXT", typeof(string));
			foreach (string column in new[] { "FULLTIME", "LESSTHANFULLTIME", "TOTAL", "PERKINSRECIPIENTS", "PERKINSAMOUNT", "FSEOGRECIPIENTS", "FSEOGAMOUNT", "FWSRECIPIENTS", "FWSAMOUNT" })
			{
				categories.Columns.Add(column, typeof(int));
			}

			// Every category from 0 to limits.Length + 2 gets a row, even with no students, since
			// the summary prints them all.
			for (int category = 0; category <= limits.Length + 2; category++)
			{
				List<DataRow> students = records.AsEnumerable().Where(r => r.Field<int>("CATEGORY") == category).ToList();
				categories.Rows.Add(category,
					CategoryText(category),
					students.Count(r => r.Field<bool>("FULLTIME")),
					students.Count(r => !r.Field<bool>("FULLTIME")),
					students.Count,
					students.Count(r => r.Field<int>("PERKINS") > 0),
					students.Sum(r => r.Field<int>("PERKINS")),
					students.Count(r => r.Field<int>("FSEOG") > 0),
					students.Sum(r => r.Field<int>("FSEOG")),
					students.Count(r => r.Field<int>("FWS") > 0),
					students.Sum(r => r.Field<int>("FWS")));
			}
			return categories;
		}

		private static int? ToInt(object value)
		{
			// Blank text and values that are not whole numbers give null; a decimal 1200.5 gives
			// null, not 1200.
			if (value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(Convert.ToString(value)))
			{
				return null;
			}
			int result;
			return int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (int?)null;
		}

		private static bool ToBool(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return false;
			}
			if (value is bool)
			{
				return (bool)value;
			}
			string text = Convert.ToString(value).Trim();
			// Y, 1, -1 and True count as true, with letters in any case; everything else is false.
			return text.Equals("Y", StringComparison.OrdinalIgnoreCase) || text.Equals("1") || text.Equals("-1") || text.Equals("True", StringComparison.OrdinalIgnoreCase);
		}
		#endregion
	}
}
