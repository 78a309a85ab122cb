/*
 * Builds a two-page packaging record for each student. QueryData loads student, ISIR, enrollment,
 * fund, budget, formula and award-term rows into one DataSet. SetupEngine creates the fixed-format
 * engine, and PrintingStarting adds a split label column for large runs. PrintRecord then lays out
 * the student at sorted index RecordsPrinted, narrowing the all-student tables by SSNORIG, and the
 * helper methods read that same index, so they only work during PrintRecord. Unless output
 * includes email, the output is split after every 300 records.
 */
using DradaVia.ED.Gov.Packaging;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace DradaVia.ED.Gov.Packaging.Reports
{
	#region Public Class

	/// <summary>
	/// QueryData must run before PrintingStarting and PrintRecord, because both index reportData
	/// tables that only QueryData creates.
	/// </summary>
	public class PackagingRecordCtrl : PackagingReportCtrlBase
	{
		#region Constants
		/// <summary>
		/// Number of student records per output split. PrintRecord splits after each 300th record,
		/// and PrintingStarting adds the split label column only when the sorted main view holds
		/// more than this many rows.
		/// </summary>
		private const int MaxRecordsPerReport = 300;
        /// <summary>
        /// Handed to the engine as MaximumSplitBacklog in SetupEngine.
        /// </summary>
        private const int MaximumNumberOfSplits = 3;
		#endregion

		#region Fields and Properties
		/// <summary>
		/// Outer layout table of the current page. It is kept between PrintRecord calls so the next
		/// call can read its RowCount before replacing it.
		/// </summary>
		private IFixedFormatReportTable table;
		/// <summary>
		/// Header table that PrintHeader adds anew for each record.
		/// </summary>
		private IFixedFormatReportTable header;
		/// <summary>
		/// Holds every table loaded by QueryData. Tables[0] must stay MainData, because the
		/// printing code and the helpers address it by index.
		/// </summary>
		private DataSet reportData = new DataSet();

		/// <summary>
		/// Student key compared with tbl_A_Demographic.SSNORIG when IsSingle is true; it is ignored
		/// otherwise.
		/// </summary>
		public string SSN { protected get; set; }

		/// <summary>
		/// "SSN" sorts by SSNORIG and labels splits with it. Any other value, null included, sorts
		/// by last, first and middle name, with SSNORIG as the tiebreaker.
		/// </summary>
		public string SortOrder { protected get; set; }

		/// <summary>
		/// When true, only the main query is limited to the student in SSN. The secondary queries
		/// still load rows for all students, and those rows are picked per record by SSNORIG.
		/// </summary>
		public bool IsSingle { protected get; set; }

		/// <summary>
		/// Optional table passed to PackagingQuery.Merge together with each loaded table. Null
		/// leaves the loaded rows unmerged.
		/// </summary>
		public DataTable Filter { protected get; set; }
		#endregion

		#region Protected Methods

		/// <summary>
		/// Executes the query for the report.
		/// </summary>
		/// <remarks>The query should exclude any records not to be printed and set any necessary state associated with the print job but 
		/// the query should not be run until PrintingStarting is called or the PrintingChain could exclude users from specifying parameters in
		/// derived methods.</remarks>
		/// <returns>The number of records to be printer.</returns>
		override protected int QueryData()
		{
			using (IDbConnection dbConnection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				dbConnection.Open();
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					// One PackagingQuery serves every Merge call below, and each call is given the
					// same Filter.
					PackagingQuery query = new PackagingQuery();

                    #region Assemble query
                    // Main student query. It joins demographic, packaging-student and
                    // user-database rows on SSNORIG, and DISTINCT drops rows that repeat in every
                    // selected column.
                    string studData = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, " +
                        "tbl_P_Student.PKGSTAT, tbl_P_Student.TRANS, tbl_P_Student.AYPROFILE, tbl_P_Student.PELL_ELIGIBLE, tbl_P_Student.YRCOLL, " +
                        "tbl_P_Student.HOUSEPLAN, tbl_P_Student.DEFAULTSTATUS, tbl_P_Student.SAP, tbl_P_Student.METHODCODE, tbl_P_Student.AUTOZERO, " +
                        "tbl_P_Student.DEGREE, tbl_P_Student.SIMPNEEDS, tbl_P_Student.BARRBASED, tbl_P_Student.VERTYPE, tbl_P_Student.EFC, " +
                        "tbl_P_Student.INTWORKSTUDY, tbl_P_Student.INTLOAN, tbl_P_Student.BUDGET, tbl_P_Student.UNMETAMOUNT, tbl_P_Student.REMAINNEED, " +
                        "tbl_P_Student.OVERAWARD, tbl_P_Student.PELLEFC, tbl_P_Student.EST_PELL, " + "tbl_P_Student.PKGRSLT, " +
                        "tbl_P_Student.ORIGSOURCE, tbl_P_Student.EXPEXTERNAL, tbl_P_Student.READYDATE, tbl_P_Student.ENDDATE, tbl_P_Student.RECDATE, " +
                        "tbl_P_Student.TI, tbl_P_Student.UPDID, tbl_P_Student.UPDDATETIME, tbl_P_Student.ALCT, tbl_P_Student.ALMAILDT, " +
                        "tbl_P_Student.AWARDLTR, tbl_P_Student.BUDCODE, tbl_P_Student.BUDTITLE, tbl_P_Student.AWARDLTRDATE, tbl_P_Student.PC, " +
                        "tbl_P_Student.PACKDATE, tbl_P_Student.AGGSUB,tbl_P_Student.AGGUNSUB, tbl_P_Student.AGGPERKINS, tbl_P_Student.PELLCOA, " +
                        "tbl_P_Student.PARSTLEGAL, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEM, tbl_A_Demographic.NAMEF, tbl_A_Demographic.SSNCURR, " +
                        "tbl_A_Demographic.PADDRESS, tbl_A_Demographic.PCITY, tbl_A_Demographic.PSTATE, tbl_A_Demographic.PZIP, " +
                        "tbl_A_Demographic.DEPENDENCYSTATUS, tbl_A_Demographic.PPHONE, tbl_A_Demographic.STATELEGAL, tbl_A_Demographic.LADDRESS, " +
                        "tbl_A_Demographic.LCITY, tbl_A_Demographic.LSTATE, tbl_A_Demographic.LZIP, tbl_A_Demographic.LPHONE, tbl_A_Demographic.PELLSTAT, " +
                        "tbl_A_Demographic.CITIZEN, tbl_A_Demographic.EMAIL, tbl_A_Demographic.EMAIL2, tbl_A_UserDatabase.ADDDATETIME " +
                        " FROM (tbl_A_Demographic" +
                    " INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG)" +
                    " INNER JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG ";

					// The filter uses a ? placeholder, which is filled by the single parameter
					// added to the command next.
					if (IsSingle) // Is it a single student report or the general report
					{
                        studData += " WHERE tbl_A_Demographic.[SSNORIG] = ?";
						dbCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
                    }

					// Get the relevant student information
                    dbCommand.CommandText = studData;
                
                    // Named MainData. PrintingStarting and PrintRecord look it up as "maindata"
                    // and "mainData", which resolves because DataTableCollection falls back to a
                    // case-insensitive name match when only one table matches.
                    DataTable mainData = new DataTable("MainData");
                    // Load reads all rows from the reader before the command text is replaced for
                    // the next query.
                    mainData.Load(dbCommand.ExecuteReader());
					// Unlike the secondary tables below, the main table is merged even when it has
					// no rows.
					if (Filter != null)
                    {
                        mainData = query.Merge(Filter, mainData);
                    }
					// When Merge yields null, nothing is added to reportData, the remaining
					// queries are skipped, and QueryData reports 0 records.
					if (mainData != null)
					{
						reportData.Tables.Add(mainData);
						// The sort is set on DefaultView, which PrintRecord and the split labels
						// index by RecordsPrinted. Page order therefore follows this choice, not
						// the order the database returned rows in.
						if (SortOrder == "SSN")
						{
							reportData.Tables[0].DefaultView.Sort = "SSNORIG";
						}
						else
						{
							reportData.Tables[0].DefaultView.Sort = "NAMEL, NAMEF, NAMEM, SSNORIG";
						}

						// All ISIR rows are loaded. GetSARCFlag later picks out the current
						// student's rows with Select.
						dbCommand.CommandText = "SELECT SSNORIG, SARCFLAG FROM tbl_E_ISIR";
					        
						DataTable isirData = new DataTable("tbl_E_ISIR");
						isirData.Load(dbCommand.ExecuteReader());
						// Empty secondary tables skip Merge; the same guard repeats for each table
						// below.
						if (Filter != null && isirData.Rows.Count > 0)
                        {
                            isirData = query.Merge(Filter, isirData);
                        }
						reportData.Tables.Add(isirData);

						// Get the enrollment data.
						dbCommand.CommandText = "SELECT tbl_P_StudentTermDef.SSNORIG, tbl_P_StudentTermDef.TERMDESC, tbl_P_StudentTermDef.ENROLLDESC " +
						    "FROM tbl_P_Student INNER JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG";
						// GetEnrollments reads these rows in table order, so that order decides
						// which terms become the five award-term column headers on page two.
						DataTable enrollData = new DataTable("tbl_P_StudentTermDef");
						enrollData.Load(dbCommand.ExecuteReader());
						if (Filter != null && enrollData.Rows.Count > 0)
                        {
                            enrollData = query.Merge(Filter, enrollData);
                        }
						reportData.Tables.Add(enrollData);

						// Get the funds data.
						dbCommand.CommandText = "SELECT SSNORIG, REV, AIDTYPE FROM tbl_P_StudentFund";
						// CalculateNNB and CalculateNBManualFunds read this table and split its
						// REV values by AIDTYPE.
						DataTable fundData = new DataTable("tbl_P_StudentFund");
						fundData.Load(dbCommand.ExecuteReader());
						if (Filter != null && fundData.Rows.Count > 0)
                        {
                            fundData = query.Merge(Filter, fundData);
                        }
						reportData.Tables.Add(fundData);

						// Get the budget data.
						dbCommand.CommandText = "SELECT tbl_P_StudentBudget.SSNORIG, tbl_P_StudentBudget.SEQNUM, tbl_P_StudentBudget.DESCRIPTION, tbl_P_StudentBudget.AMOUNT " +
						    "FROM tbl_P_Student INNER JOIN tbl_P_StudentBudget ON tbl_P_Student.SSNORIG = tbl_P_StudentBudget.SSNORIG "+
						    "and tbl_P_Student.NAMEID = tbl_P_StudentBudget.NameID and tbl_P_Student.TRANS = tbl_P_StudentBudget.TRANS";
						// Budget rows are matched to the student on SSNORIG, NAMEID and TRANS.
						DataTable budgetData =  new DataTable("tbl_P_StudentBudget");
						budgetData.Load(dbCommand.ExecuteReader());
						if (Filter != null && budgetData.Rows.Count > 0)
						{
							// Only the budget table is passed to VerifyMergeTable, with
							// RecordType.Student, before its Merge.
							query.VerifyMergeTable(budgetData,QueryBase.RecordType.Student);
                            budgetData = query.Merge(Filter, budgetData);
						}
						reportData.Tables.Add(budgetData);
						reportData.Tables["tbl_P_StudentBudget"].DefaultView.Sort = "SEQNUM";


						// Get the user defined formulas data.
						dbCommand.CommandText = "SELECT tbl_P_Student.SSNORIG, tbl_P_Student.USERFORMULA1, tbl_P_Student.USERFORMULA2, tbl_P_Student.USERFORMULA3, tbl_P_Student.USERFORMULA4, " +
						    "tbl_P_Student.USERFORMULA5, tbl_P_Student.USERFORMULA6, tbl_P_Student.USERFORMULA7, tbl_P_Student.USERFORMULA8, tbl_P_Student.USERFORMULA9, tbl_P_Student.USERFORMULA10, " +
						    "tbl_P_Student.USERFORMULA11, tbl_P_Student.USERFORMULA12, tbl_P_UserFormulas.FIELD1, tbl_P_UserFormulas.OPERAND, tbl_P_UserFormulas.FIELD2, tbl_P_UserFormulas.CODE " +
						    "FROM tbl_P_Student, tbl_P_UserFormulas";
						// The FROM clause lists both tables with no join condition, so each
						// student row is paired with every formula row. PrintRecord numbers a
						// student's pairs 1, 2, 3 and so on, and reads USERFORMULAn for the nth
						// pair.
						DataTable userData = new DataTable("tbl_P_UserFormulas");
						userData.Load(dbCommand.ExecuteReader());
						if (Filter != null && userData.Rows.Count > 0)
                        {
                            userData = query.Merge(Filter, userData);
                        }
						reportData.Tables.Add(userData);

						// Yields one row per distinct CODE and SPLIT for each student. PrintRecord
						// prints one fund line for each such row.
						dbCommand.CommandText = "SELECT DISTINCT CODE, SSNORIG, SPLIT FROM tbl_P_StudentAwardTerms ";
						DataTable dtStudentAwardTerms = new DataTable("tbl_P_StudentAwardTerms");
						dtStudentAwardTerms.Load(dbCommand.ExecuteReader());
						if (Filter != null && dtStudentAwardTerms.Rows.Count > 0)
                        {
                            dtStudentAwardTerms = query.Merge(Filter, dtStudentAwardTerms);
                        }
						reportData.Tables.Add(dtStudentAwardTerms);
						// CODE order sets the order of the fund lines on page two.
						reportData.Tables["tbl_P_StudentAwardTerms"].DefaultView.Sort = "CODE";

                        dbCommand.CommandText = "SELECT tbl_P_StudentFund.SSNORIG, tbl_P_StudentFund.NAMEID, tbl_P_StudentFund.TRANS, tbl_P_StudentFund.DEC, " +
                            "tbl_P_StudentAwardTerms.AMOUNT, tbl_P_StudentAwardTerms.CODE, tbl_P_StudentAwardTerms.TERM, tbl_P_StudentAwardTerms.Split " +
                            "FROM tbl_P_StudentFund INNER JOIN tbl_P_StudentAwardTerms ON tbl_P_StudentFund.SPLIT = tbl_P_StudentAwardTerms.SPLIT " +
                            "AND tbl_P_StudentFund.CODE = tbl_P_StudentAwardTerms.CODE AND tbl_P_StudentFund.SSNORIG = tbl_P_StudentAwardTerms.SSNORIG " +
                            "AND tbl_P_StudentFund.NAMEID = tbl_P_StudentAwardTerms.NAMEID AND tbl_P_StudentFund.TRANS = tbl_P_StudentAwardTerms.TRANS ";
					    // Links each award-term amount to its fund row on SPLIT, CODE, SSNORIG,
					    // NAMEID and TRANS, and adds the fund's DEC value shown in the Dec column.
					    DataTable dtStudentAwardFund = new DataTable("studAwardTermsAndFundsData");
					    dtStudentAwardFund.Load(dbCommand.ExecuteReader());
					    if (Filter != null && dtStudentAwardFund.Rows.Count > 0)
                        {
                            dtStudentAwardFund = query.Merge(Filter, dtStudentAwardFund);
                        }
					    reportData.Tables.Add(dtStudentAwardFund);
					    // Because the view is sorted by CODE and then TERM, the first row of a
					    // code/split group, which supplies the printed DEC, is the one with the
					    // lowest TERM.
					    reportData.Tables["studAwardTermsAndFundsData"].DefaultView.Sort = "CODE, TERM";


                        dbCommand.CommandText = "SELECT tbl_P_Student.SSNORIG, tbl_P_StudentFund.CALC, tbl_P_StudentFund.REV, " +
                            "tbl_P_StudentFund.PREVTOTAL, tbl_P_StudentFund.CODE, tbl_P_StudentFund.SPLIT " +
                            "FROM tbl_P_Student INNER JOIN tbl_P_StudentFund ON tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG and tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID and tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS ";

					    // Supplies PREVTOTAL and CALC for each fund code and split. These are
					    // summed into the two right-hand total columns of each fund line.
					    DataTable dtStudentAndFund = new DataTable("studFundAndStudentData");
                        dtStudentAndFund.Load(dbCommand.ExecuteReader());
					    if (Filter != null && dtStudentAndFund.Rows.Count > 0)
                        {
                            dtStudentAndFund = query.Merge(Filter, dtStudentAndFund);
                        }
					    reportData.Tables.Add(dtStudentAndFund);

					}
                    #endregion

				}
			}

			// The record count is the row count of Tables[0], which is MainData. When a null merge
			// left no tables, the count is 0; a single-student run that matches one row returns 1.
			if (reportData.Tables.Count != 0)
			{
				return reportData.Tables[0].Rows.Count;
			}
			else
            {
                return 0;
            }
        }

		/// <summary>
		/// Sets up the report engine.
		/// </summary>
		/// <remarks>Derived methods should have the stylesheet for the report loaded upon return from this call.</remarks>
		/// <returns>True if the report is ready to print, if False the report will not print.</returns>
		override protected bool SetupEngine()
		{
            // The engine is fully configured before it is stored in Report, which PrintRecord
            // casts back to IFixedFormatReportEngine on every call.
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.MaximumSplitBacklog = MaximumNumberOfSplits;
            engine.NewReport(1);
			LoadReportText("PackagingRecord");
			Report = engine;
			
			// Always returns true, so printing goes ahead whenever the engine is created without
			// an exception.
			return true;
		}

		/// <summary>
		/// Contains any handling for the start of printing.
		/// </summary>
		/// <remarks>Derived methods should call the base method to determine if they should continue and no print any other reports.  Typically
		/// this is the method where a derived method creates its report engine with engine.NewReport, loads the stylesheet, configures how the report
		/// prints sorting, and splitting, and performs any other initialization needed.  This should also be used to show UI that checks on
		/// staff preferences or report printer defaults, and testing prettors and beginning the query can be run in this method if it is necessary
		/// to have staff before showing a query.</remarks>
		override protected bool PrintingStarting()
		{
			// Never set to false, so this override does not stop printing.
			bool fReturn = true;

			// MainData must already exist from QueryData; otherwise the lookup returns null. For
			// example, 301 sorted rows exceed 300 and trigger the message and the Description
			// column, while exactly 300 rows do not.
			if (reportData.Tables["maindata"].DefaultView.Count > MaxRecordsPerReport)
			{
                // Shown once per run, before any record prints, when the output will be split.
                ApplicationObjects.DataDictionary.MessageBox(@"*.M.SplitReport", MessageBoxButtons.OK, MessageBoxIcon.Information);
					
                if (SortOrder == "SSN")
                {
                    // Expression column computed by the DataTable from SSNORIG. PrintRecord passes
                    // its values to Report.Split as the first and last labels of each split.
                    reportData.Tables["MainData"].Columns.Add(new DataColumn(@"Description", typeof(string), "SSNORIG"));
                }
                else
                {
                    // Builds "Last, First Middle." and drops missing parts. NAMEL Smith, NAMEF Ann
                    // and NAMEM B give "Smith, Ann B."; NAMEL alone gives "Smith"; a null NAMEL
                    // with NAMEF Ann gives "Ann ".
                    reportData.Tables["MainData"].Columns.Add(new DataColumn(@"Description", typeof(string), "iif(NAMEL is null, '', NAMEL + iif(NAMEF is not null OR NAMEM is not null, ', ', '')) + iif(NAMEF is null, '', NAMEF + ' ') + iif(NAMEM is null, '', NAMEM + '.')"));
                }
			}
			return fReturn;
		}

		/// <summary>
		/// Prints a single record on each call.
		/// </summary>
		/// <remarks>When this returns is should set RecordsPrinted correctly to the number of records printed.</remarks>
		/// <returns>False if there are no more records to print, otherwise True.</returns>
		override protected bool PrintRecord()
		{
			// The record to print is the sorted view row at RecordsPrinted, so each call prints
			// the next student in SortOrder. Every helper method reads the same index.
			DataRowView v = reportData.Tables[0].DefaultView[RecordsPrinted];
			// On the first record, table is still null and the header starts at row 0. Later calls
			// start from the row count of the table left by the previous record.
			int currentRow = table != null && table.RowCount >= 0 ? table.RowCount : 0;
			int i = 0;

            currentRow = PrintHeader(v, currentRow);

            // Page one uses an outer two-column grid, 51 and 44 wide. Each section below is a
            // nested table placed in one of its cells.
            table = ((IFixedFormatReportEngine)Report).InsertTable(2);

            table.SetColumnStats(0, 51, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(1, 44, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);

			// Resets to grid row 0. The sections are placed at (0,0) addresses, (0,1) status,
			// (1,0) needs analysis, and (1,1) interests, enrollment and record status.
			currentRow = 0;

			// Six columns. Column 0 is a narrow indent, labels start in column 1, and headings are
			// merged across the row from column 0.
			IFixedFormatReportTable t = (IFixedFormatReportTable)table.InsertTable(currentRow, 0, 6);
			i = 0;

			t.SetColumnStats(0, 2, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 8, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 4, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(3, 8, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(4, 6, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(5, 15, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);

            // Within a section, i advances only on the last InsertText of a line (i++), so calls
            // that share an i land on the same row.
            t.MergeCells(i, 0, 5);
            t.InsertText(i++, 0, GetText("P.R.PAddress"));
			
            t.InsertSeparatorLine(i++);

			t.InsertText(i, 1, GetText("P.R.Street"));
			t.MergeCells(i, 2, 3);
            t.InsertText(i++, 2, v["PADDRESS"] == DBNull.Value ? string.Empty : v["PADDRESS"].ToString());

            t.InsertText(i, 1, GetText("P.R.City"));
            t.MergeCells(i, 2, 3);
            t.InsertText(i++, 2, v["PCITY"] == DBNull.Value ? string.Empty : v["PCITY"].ToString());

			t.InsertText(i, 1, GetText("P.R.State"));
			t.InsertText(i, 2, v["PSTATE"] == DBNull.Value ? string.Empty : v["PSTATE"].ToString());
			t.InsertText(i, 3, GetText("P.R.Zip"));
            t.InsertText(i++, 5, v["PZIP"] == DBNull.Value ? string.Empty : v["PZIP"].ToString());

			t.InsertText(i, 1, GetText("P.R.PPhone"));
            t.MergeCells(i, 4, 1);
            // Phone numbers go through Genlib.FormatPhone only when a value is present.
            t.InsertText(i++, 4, v["PPHONE"] == DBNull.Value ? string.Empty : Genlib.FormatPhone(v["PPHONE"].ToString()));
            // A blank row separates the permanent address block from the local address block.
            t.InsertText(i++, 0, string.Empty);

			t.MergeCells(i, 0, 5);
			t.InsertText(i++, 0, GetText("P.R.LocalAddr"));
			t.InsertSeparatorLine(i++);

			t.InsertText(i, 1, GetText("P.R.Street"));
            t.MergeCells(i, 2, 3);
			t.InsertText(i++, 2, v["LADDRESS"] == DBNull.Value ? string.Empty : v["LADDRESS"].ToString());

			t.InsertText(i, 1, GetText("P.R.City"));
            t.MergeCells(i, 2, 5);
			t.InsertText(i++, 2, v["LCITY"] == DBNull.Value ? string.Empty : v["LCITY"].ToString());

			t.InsertText(i, 1, GetText("P.R.State"));
			t.InsertText(i, 2, v["LSTATE"] == DBNull.Value ? string.Empty : v["LSTATE"].ToString());
			t.InsertText(i, 3, GetText("P.R.Zip"));
			t.InsertText(i++, 5, v["LZIP"] == DBNull.Value ? string.Empty : v["LZIP"].ToString());

			t.InsertText(i, 1, GetText("P.R.Phone"));
            t.MergeCells(i, 4, 1);
            t.InsertText(i++, 4, v["LPHONE"] == DBNull.Value ? string.Empty : Genlib.FormatPhone(v["LPHONE"].ToString()));
            t.InsertText(i++, 0, string.Empty);

			t.WriteToReport();

			i = 0;

			// currentRow++ places this table in cell (0,1) and moves the following sections to
			// grid row 1.
			t = (IFixedFormatReportTable)table.InsertTable(currentRow++, 1, 6);
			t.SetColumnStats(0, 2, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 17, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 4, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(3, 1, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(4, 15, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(5, 2, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);


			t.MergeCells(i, 0, 5);
            t.InsertText(i++, 0, GetText("P.R.StudStatInfo"));
			t.InsertSeparatorLine(i++);

            t.InsertText(i, 1, GetText("P.R.AYProfile"));
            t.InsertText(i, 2, v["AYPROFILE"] == DBNull.Value ? string.Empty : v["AYPROFILE"].ToString());
            t.InsertText(i, 4, GetText("P.R.CitizenStat"));
            t.InsertText(i++, 5, v["CITIZEN"] == DBNull.Value ? string.Empty : v["CITIZEN"].ToString());

            t.InsertText(i, 1, GetText("P.R.CollegeGradStat"));
            t.InsertText(i, 2, v["YRCOLL"] == DBNull.Value ? string.Empty : v["YRCOLL"].ToString());
            t.InsertText(i, 4, GetText("P.R.HousingPlans"));
            t.InsertText(i++, 5, v["HOUSEPLAN"] == DBNull.Value ? string.Empty : v["HOUSEPLAN"].ToString());

            t.InsertText(i, 1, GetText("P.R.DependStat"));
            t.InsertText(i, 2, v["DEPENDENCYSTATUS"] == DBNull.Value ? string.Empty : v["DEPENDENCYSTATUS"].ToString());
            t.InsertText(i, 4, GetText("P.R.DefaultStat"));
            t.InsertText(i++, 5, v["DEFAULTSTATUS"] == DBNull.Value ? string.Empty : v["DEFAULTSTATUS"].ToString());

            t.InsertText(i, 1, GetText("P.R.StudStRes"));
            t.InsertText(i, 2, v["STATELEGAL"] == DBNull.Value ? string.Empty : v["STATELEGAL"].ToString());
            t.InsertText(i, 4, GetText("P.R.SAP"));
            t.InsertText(i++, 5, v["SAP"] == DBNull.Value ? string.Empty : v["SAP"].ToString());

            t.InsertText(i, 1, GetText("P.R.ParStRes"));
			t.InsertText(i, 2, v["PARSTLEGAL"] == DBNull.Value ? string.Empty : v["PARSTLEGAL"].ToString());
            t.InsertText(i, 4, GetText("P.R.PriorDegree"));
            // DEGREE and the other flags are converted with Convert.ToBoolean without a DBNull
            // test, so these columns need a value for every student. The result prints as Y or N.
            t.InsertText(i++, 5, Convert.ToBoolean(v["DEGREE"]) ? "Y" : "N");

            t.InsertText(i, 1, GetText("P.R.AwardMeth"));
            t.InsertText(i, 2, v["METHODCODE"] == DBNull.Value ? string.Empty : v["METHODCODE"].ToString());
            t.InsertText(i, 4, GetText("P.R.BorrBased"));
            t.InsertText(i++, 5, Convert.ToBoolean(v["BARRBASED"]) ? "Y" : "N");

            t.InsertText(i, 1, GetText("P.R.AutoZeroEFC"));
            t.InsertText(i, 2, Convert.ToBoolean(v["AUTOZERO"]) ? "Y" : "N");
            t.InsertText(i, 4, GetText("P.R.PellEligFlg"));
            t.InsertText(i++, 5, Convert.ToBoolean(v["PELL_ELIGIBLE"]) ? "Y" : "N");

            t.InsertText(i, 1, GetText("P.R.SimpNeeds"));
            t.InsertText(i, 2, Convert.ToBoolean(v["SIMPNEEDS"]) ? "Y" : "N");
			t.InsertText(i, 4, GetText("P.R.SARCFlag"));
			// GetSARCFlag returns the flag of the last matching tbl_E_ISIR row, or empty text.
			t.InsertText(i++, 5, GetSARCFlag());
			t.InsertText(i++, 0, string.Empty);
			t.WriteToReport();

			// Left cell of the second grid row.
			t = (IFixedFormatReportTable)table.InsertTable(currentRow, 0, 3);

			i = 0;

			t.SetColumnStats(0, 2, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 27, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 7, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);

            t.InsertText(i++, 0, GetText("P.R.NeedsAnalysis"));
			t.InsertSeparatorLine(i++);

            t.InsertText(i, 1, GetText("P.R.Budget"));
			t.InsertText(i++, 2, v["BUDGET"] == DBNull.Value ? string.Empty : v["BUDGET"].ToString());

            t.InsertText(i, 1, GetText("P.R.EFC"));
			t.InsertText(i++, 2,  v["EFC"] == DBNull.Value ? string.Empty : v["EFC"].ToString());
			t.InsertText(i++, 2, GetText("P.R.Dashes"));

            t.InsertText(i, 1, GetText("P.R.UnmetNeed"));
			t.InsertText(i++, 2,  v["UNMETAMOUNT"] == DBNull.Value ? string.Empty : v["UNMETAMOUNT"].ToString());

            t.InsertText(i, 1, GetText("P.R.NBManFunds"));
			// CalculateNBManualFunds and CalculateNNB split the student's fund REV totals by
			// AIDTYPE. CalculateRemainingNeed subtracts both, plus EFC, from BUDGET, so these
			// lines depend on the tbl_P_StudentFund rows that QueryData loaded.
			t.InsertText(i++, 2, CalculateNBManualFunds());

            t.InsertText(i, 1, GetText("P.R.NNB"));
			t.InsertText(i++, 2, CalculateNNB());

			t.InsertText(i++, 2, GetText("P.R.Dashes"));

            t.InsertText(i, 1, GetText("P.R.RemainNeed"));
			t.InsertText(i++, 2, CalculateRemainingNeed());

            t.InsertText(i, 1, GetText("P.R.PellCOA"));
			t.InsertText(i++, 2, v["PELLCOA"] == DBNull.Value ? string.Empty : v["PELLCOA"].ToString());

            t.InsertText(i, 1, GetText("P.R.RemNeed"));
			// OVERAWARD is cast directly to bool, so a non-null value must be boolean; null prints
			// as empty text.
			t.InsertText(i++, 2, v["OVERAWARD"] == DBNull.Value ? string.Empty : (bool)v["OVERAWARD"] ? "Y" : "N");

            t.InsertText(i, 1, GetText("P.R.PellEFC"));
			t.InsertText(i++, 2, v["PELLEFC"] == DBNull.Value ? string.Empty : v["PELLEFC"].ToString());

            t.InsertText(i, 1, GetText("P.R.EstPellAward"));
			t.InsertText(i++, 2, v["EST_PELL"] == DBNull.Value ? string.Empty : v["EST_PELL"].ToString());

            t.InsertText(i++, 0, string.Empty);
		    t.MergeCells(i, 0, 2);

            t.InsertText(i++, 0, GetText("P.R.EFCValues"));	
            t.InsertSeparatorLine(i++);

            t.InsertText(i, 1, GetText("P.R.ParCont"));
			t.InsertText(i++, 2, v["PC"] == DBNull.Value ? string.Empty : v["PC"].ToString());

            t.InsertText(i, 1, GetText("P.R.FTI"));
			t.InsertText(i++, 2, v["TI"] == DBNull.Value ? string.Empty : v["TI"].ToString());

			t.InsertText(i++, 0, string.Empty);

            t.MergeCells(i, 0, 2);
            t.InsertText(i++, 0, GetText("P.R.AggLoanAmts"));	
            t.InsertSeparatorLine(i++);
			
            t.InsertText(i, 1, GetText("P.R.DirSub"));
			t.InsertText(i++, 2, v["AGGSUB"] == DBNull.Value ? string.Empty : v["AGGSUB"].ToString());

            t.InsertText(i, 1, GetText("P.R.DirUnsub"));
			t.InsertText(i++, 2, v["AGGUNSUB"] == DBNull.Value ? string.Empty : v["AGGUNSUB"].ToString());

            t.InsertText(i, 1, GetText("P.R.Perkins"));
			t.InsertText(i++, 2, v["AGGPERKINS"] == DBNull.Value ? string.Empty : v["AGGPERKINS"].ToString());
			t.InsertText(i++, 0, string.Empty);

            t.WriteToReport();

			i = 0;

            // Right cell of the second grid row.
            t = (IFixedFormatReportTable)table.InsertTable(currentRow, 1, 6);
			t.SetColumnStats(0, 2, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 19, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 1, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(3, 1, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(4, 17, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(5, 1, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);

			t.MergeCells(i, 0, 2);  
            t.InsertText(i, 0, GetText("P.R.InterestedIn"));

            t.MergeCells(i, 4, 1);
            t.InsertText(i++, 4, GetText("P.R.Verification"));

            t.InsertSeparatorLine(i++);

            t.InsertText(i, 1, GetText("P.R.Employment"));
            t.InsertText(i, 2, Convert.ToBoolean(v["INTWORKSTUDY"]) ? "Y" : "N");
            t.InsertText(i, 4, GetText("P.R.Code"));
            t.InsertText(i++, 5, v["VERTYPE"] == DBNull.Value ? string.Empty : v["VERTYPE"].ToString());

            t.InsertText(i, 1, GetText("P.R.StudLoan"));
            t.InsertText(i, 2, Convert.ToBoolean(v["INTLOAN"]) ? "Y" : "N");
			t.InsertText(i, 4, GetText("P.R.PellStat"));
			t.InsertText(i++, 5, v["PELLSTAT"] == DBNull.Value ? string.Empty : v["PELLSTAT"].ToString());

            t.InsertText(i++, 0, string.Empty);
			t.InsertText(i++, 0, string.Empty);

            t.MergeCells(i, 0, 2);
			t.InsertText(i++, 0, GetText("P.R.Enroll"));

            t.MergeCells(i, 0, 2);
            t.InsertText(i, 0, GetText("P.R.Term"));
            
            t.MergeCells(i, 4, 1);
            t.InsertText(i++, 4, GetText("P.R.Status"));
			t.InsertSeparatorLine(i++);

			// term1 to term5 capture the first five enrollment descriptions, which become the
			// headers of the five award-term columns on page two.
			int count = 0;
			string term1 = string.Empty;
			string term2 = string.Empty;
			string term3 = string.Empty;
			string term4 = string.Empty;
			string term5 = string.Empty;

			// Every enrollment prints here, even beyond five; only the first five become headers.
			foreach (Tuple<string, string> enroll  in GetEnrollments())
			{
				count++;
				switch (count)
				{
					case 1:
						term1 = enroll.Item1.ToString();
						break;
					case 2:
						term2 = enroll.Item1.ToString();
						break;
					case 3:
						term3 = enroll.Item1.ToString();
						break;
					case 4:
						term4 = enroll.Item1.ToString();
						break;
					case 5:
						term5 = enroll.Item1.ToString();
						break;
				}
				t.InsertText(i, 1, enroll.Item1.ToString());
				t.InsertText(i++, 4, enroll.Item2.ToString());
			}

			// Pads the list to five enrollment rows so the record-status block below starts at the
			// same height. With two enrollments, three blank rows are added; with five or more,
			// none are.
			for (int j = count; j < 5; j++)
			{
				t.InsertText(i++, 0, string.Empty);
			}
			t.InsertText(i++, 0, string.Empty);

            t.MergeCells(i, 0, 2);
			t.InsertText(i++, 0, GetText("P.R.RecStat"));
			t.InsertSeparatorLine(i++);

            t.InsertText(i, 1, GetText("P.R.PkgResults"));
			t.InsertText(i, 2, v["PKGRSLT"] == DBNull.Value ? string.Empty : v["PKGRSLT"].ToString());
			t.InsertText(i, 4, GetText("P.R.PkgStatus"));
			t.InsertText(i++, 5, v["PKGSTAT"] == DBNull.Value ? string.Empty : v["PKGSTAT"].ToString());

            t.InsertText(i, 1, GetText("P.R.RecSource"));
			t.InsertText(i, 2, v["ORIGSOURCE"] == DBNull.Value ? string.Empty : v["ORIGSOURCE"].ToString());
			t.InsertText(i, 4, GetText("P.R.ExtExp"));
			t.InsertText(i++, 5, Convert.ToBoolean(v["EXPEXTERNAL"]) ? "Y" : "N");

            t.InsertText(i, 1, GetText("P.R.ReadyDate"));
            t.MergeCells(i, 4, 1);
			t.SetCellJustification(i, 4, PrintingEnum.Justification.Right);
			// Dates print as MM/dd/yyyy, where "/" is the current culture's date separator. Null
			// dates print as empty text.
			t.InsertText(i++, 4, v["READYDATE"] != DBNull.Value ? Convert.ToDateTime(v["READYDATE"]).ToString("MM/dd/yyyy") :  string.Empty);

            t.InsertText(i, 1, GetText("P.R.PkgDate"));
            t.MergeCells(i, 4, 1);
			t.SetCellJustification(i, 4, PrintingEnum.Justification.Right);
			t.InsertText(i++, 4, v["PACKDATE"] != DBNull.Value ? Convert.ToDateTime(v["PACKDATE"]).ToString("MM/dd/yyyy") :  string.Empty);

            t.InsertText(i, 1, GetText("P.R.ProcDate"));
            t.MergeCells(i, 4, 1);
			t.SetCellJustification(i, 4, PrintingEnum.Justification.Right);
			t.InsertText(i++, 4, v["ENDDATE"] != DBNull.Value ? Convert.ToDateTime(v["ENDDATE"]).ToString("MM/dd/yyyy") :  string.Empty);

            t.InsertText(i, 1, GetText("P.R.RecDate"));
            t.MergeCells(i, 4, 1);
			t.SetCellJustification(i, 4, PrintingEnum.Justification.Right);
			t.InsertText(i++, 4, v["RECDATE"] != DBNull.Value ? Convert.ToDateTime(v["RECDATE"]).ToString("MM/dd/yyyy") :  string.Empty);

            t.InsertText(i, 1, GetText("P.R.LastModBy"));
            t.MergeCells(i, 2, 1);
			t.SetCellJustification(i, 2, PrintingEnum.Justification.Left);
			t.InsertText(i, 2, v["UPDID"] == DBNull.Value ? string.Empty : v["UPDID"].ToString());
            // The last-modifying user goes in column 2, and the modification date goes in column 5
            // of the same row.
            t.InsertText(i++, 5, v["UPDDATETIME"] != DBNull.Value ? Convert.ToDateTime(v["UPDDATETIME"]).ToString("MM/dd/yyyy") :  string.Empty);

			t.WriteToReport();

            // Writes the page-one outer grid; NextPage then starts page two for the same student.
            table.WriteToReport();

            ((IFixedFormatReportEngine)Report).NextPage(true, false);
			currentRow = 0;


            // Page two uses a single outer column 95 wide. Each of its sections is a nested table
            // placed at grid row 0, column 0.
            table = ((IFixedFormatReportEngine)Report).InsertTable(1);
			table.SetColumnStats(0, 95, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t = (IFixedFormatReportTable)table.InsertTable(currentRow, 0, 10);

			i = 0;

			// Ten columns: fund code, Dec, five term columns, then the current, previous and
			// original totals.
			t.SetColumnStats(0, 10, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 7, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 9, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(3, 9, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(4, 9, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(5, 9, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(6, 7, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(7, 7, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(8, 10, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(9, 9, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);

            t.InsertText(i++, 0, GetText("P.R.AwardedFunds"));
			t.InsertSeparatorLine(i++);

            t.InsertText(i, 0, GetText("P.R.Inst"));
            t.InsertText(i, 1, GetText("P.R.Fund"));
            t.InsertText(i, 7, GetText("P.R.Current"));
            t.InsertText(i, 8, GetText("P.R.Prev"));
            t.InsertText(i++, 9, GetText("P.R.Orig"));

            t.InsertText(i, 0, GetText("P.R.Funds"));
            t.InsertText(i, 1, GetText("P.R.Dec"));
			count = 0;

			// Same SSNORIG as v. It filters every per-student table on page two.
			string tSSNORIG = reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"].ToString();

			// RowFilter changes the shared view, so it must be set for each record before reading.
			// Setting it replaces the previous student's filter.
			reportData.Tables["tbl_P_StudentAwardTerms"].DefaultView.RowFilter = string.Format("SSNORIG = '{0}'", tSSNORIG);
            
            // Missing terms show the NA text as their header. A student with three enrollments
            // gets term names in columns 2 to 4 and NA in columns 5 and 6.
            if (!string.IsNullOrEmpty(term1))
            {
				t.InsertText(i, 2, term1);
			}
			else
			{
                t.InsertText(i, 2, GetText("P.R.NA"));
			}
            if (!string.IsNullOrEmpty(term2))
            {
				t.InsertText(i, 3, term2);
			}
			else
			{
                t.InsertText(i, 3, GetText("P.R.NA"));
			}
            if (!string.IsNullOrEmpty(term3))
            {
				t.InsertText(i, 4, term3);
			}
			else
			{
                t.InsertText(i, 4, GetText("P.R.NA"));
			}
            if (!string.IsNullOrEmpty(term4))
            {
				t.InsertText(i, 5, term4);
			}
			else
			{
                t.InsertText(i, 5, GetText("P.R.NA"));
			}
            if (!string.IsNullOrEmpty(term5))
            {
				t.InsertText(i, 6, term5);
			}
			else
			{
                t.InsertText(i, 6, GetText("P.R.NA"));
			}
			t.InsertText(i, 7, GetText("P.R.Total"));
            t.InsertText(i, 8, GetText("P.R.Total"));
            t.InsertText(i++, 9, GetText("P.R.Total"));

            t.InsertSeparatorLine(i++);

			// The per-line accumulators (the ...Term values, termGroupTotal, newGroupTotal and
			// prevGroupTotal) are reset after each fund line. The ...Total values, amount,
			// totalGroupTotal and totalPrevGroupTotal keep adding up for the grand total row.
			long termOneTerm = 0;
			long termTwoTerm = 0;
			long termThreeTerm = 0;
			long termFourTerm = 0;
			long termFiveTerm = 0;
			long termOneTotal = 0;
			long termTwoTotal = 0;
			long termThreeTotal = 0;
			long termFourTotal = 0;
			long termFiveTotal = 0;
			long amount = 0;
			long termGroupTotal = 0;
			long newGroupTotal = 0;
			long prevGroupTotal = 0;
			long totalGroupTotal = 0;
			long totalPrevGroupTotal = 0;
			string prevName = string.Empty;

			// One pass per CODE/SPLIT row of this student, in CODE order; each pass prints one
			// fund line.
			foreach (DataRowView termRow in reportData.Tables["tbl_P_StudentAwardTerms"].DefaultView)
			{
				prevName = termRow["CODE"].ToString();
				// Split is inserted unquoted, so the filter compares it as a numeric literal.
				reportData.Tables["studAwardTermsAndFundsData"].DefaultView.RowFilter = string.Format("SSNORIG = '{0}' and CODE = '{1}' and Split = {2}", tSSNORIG, prevName, termRow["Split"]);
				bool first = true;
				foreach (DataRowView r1 in reportData.Tables["studAwardTermsAndFundsData"].DefaultView)
				{
					// The first matching row supplies the line's code and DEC. If no award-term
					// rows match, the line gets zero amounts and no code or DEC text.
					if (first)
					{
                        t.InsertText(i, 0, prevName);
                        t.InsertText(i, 1, r1["DEC"].ToString());
						first = false;
					}
					string dataTerm = r1["TERM"].ToString();
					// Null amounts count as 0. Convert.ToInt32 rounds fractional amounts to the
					// nearest even integer and throws OverflowException outside the Int32 range.
					long dataAmount = r1["AMOUNT"] == DBNull.Value ? 0 : Convert.ToInt32(r1["AMOUNT"]);
					// Only TERM values "1" to "5" feed the totals. For example, rows with TERM 1 =
					// 500 and TERM 2 = 750 put 500 and 750 in columns 2 and 3, print 1250 as the
					// line's current total, and add 1250 to amount.
					if (dataTerm == "1")
					{
						termGroupTotal += dataAmount;
						termOneTerm += dataAmount;
						termOneTotal += dataAmount;
					}
					if (dataTerm == "2")
					{
						termGroupTotal += dataAmount;
						termTwoTerm += dataAmount;
						termTwoTotal += dataAmount;
					}
					if (dataTerm == "3")
					{
						termGroupTotal += dataAmount;
						termThreeTerm += dataAmount;
						termThreeTotal += dataAmount;
					}
					if (dataTerm == "4")
					{
						termGroupTotal += dataAmount;
						termFourTerm += dataAmount;
						termFourTotal += dataAmount;
					}
					if (dataTerm == "5")
					{
						termGroupTotal += dataAmount;
						termFiveTerm += dataAmount;
						termFiveTotal += dataAmount;
					}
				}
				reportData.Tables["studFundAndStudentData"].DefaultView.RowFilter = string.Format("SSNORIG = '{0}' and CODE = '{1}' and SPLIT = {2}", tSSNORIG, prevName, termRow["Split"]);
				foreach (DataRowView r2 in reportData.Tables["studFundAndStudentData"].DefaultView)
				{
					// PREVTOTAL sums into newGroupTotal, printed in column 8 under the Prev
					// heading. CALC sums into prevGroupTotal, printed in column 9 under the Orig
					// heading.
					newGroupTotal += r2["PREVTOTAL"] == DBNull.Value ? 0 : Convert.ToInt32(r2["PREVTOTAL"]);
					prevGroupTotal += r2["CALC"] == DBNull.Value ? 0 : Convert.ToInt32(r2["CALC"]);
				}

				// Feeds the running totals printed on the grand total row.
				amount += termGroupTotal;
                totalGroupTotal += newGroupTotal;
                totalPrevGroupTotal += prevGroupTotal;

				t.InsertText(i, 2, termOneTerm);
				t.InsertText(i, 3, termTwoTerm);
				t.InsertText(i, 4, termThreeTerm);
				t.InsertText(i, 5, termFourTerm);
				t.InsertText(i, 6, termFiveTerm);
				t.InsertText(i, 7, termGroupTotal);
				t.InsertText(i, 8, newGroupTotal);
				t.InsertText(i++, 9, prevGroupTotal);

				termGroupTotal = 0;
				termOneTerm = 0;
				termTwoTerm = 0;
				termThreeTerm = 0;
				termFourTerm = 0;
				termFiveTerm = 0;
				newGroupTotal = 0;
				prevGroupTotal = 0;

			}

			t.InsertText(i++, 0, string.Empty);
            t.InsertText(i++, 0, string.Empty);
            t.InsertSeparatorLine(i++);

            // Grand total row: column sums over every fund line on this student's page two.
            t.InsertText(i, 0, GetText("P.R.Total"));
            t.InsertText(i, 2, termOneTotal);
            t.InsertText(i, 3, termTwoTotal);
            t.InsertText(i, 4, termThreeTotal);
            t.InsertText(i, 5, termFourTotal);
            t.InsertText(i, 6, termFiveTotal);
            t.InsertText(i, 7, amount);
            t.InsertText(i, 8, totalGroupTotal);
            t.InsertText(i++, 9, totalPrevGroupTotal);
			t.InsertText(i++, 0, string.Empty);
			t.WriteToReport();

            t = (IFixedFormatReportTable)table.InsertTable(currentRow, 0, 2);

			i = 0;

			t.SetColumnStats(0, 31, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 14, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);

           t.InsertText(i, 0, GetText("P.R.LastAwdLetInfo"));
		   t.InsertText(i, 1, string.Empty);
			t.InsertSeparatorLine(i++);

            t.InsertText(i, 0, GetText("P.R.AwdLetNo"));
			// A null ALCT counts as 0, and any count above 0 prints Y for the printed indicator on
			// the next line.
			int ALCT =  v["ALCT"] == DBNull.Value ? 0: Convert.ToInt32(v["ALCT"]);
			t.InsertText(i++, 1, ALCT);

            t.InsertText(i, 0, GetText("P.R.AwdLetPrtInd"));
			t.InsertText(i++, 1, ALCT > 0 ? "Y" : "N");

            t.InsertText(i, 0, GetText("P.R.AwdLetPrtDt"));
			t.InsertText(i++, 1, v["ALMAILDT"] != DBNull.Value ? Convert.ToDateTime(v["ALMAILDT"]).ToString("MM/dd/yyyy") :  string.Empty);

            t.InsertText(i, 0, GetText("P.R.AwdLetRec"));
			t.InsertText(i++, 1, Convert.ToBoolean(v["AWARDLTR"]) ? "Y" : "N");

            t.InsertText(i, 0, GetText("P.R.AwdLetRecDt"));
			
            t.InsertText(i++, 1, v["AWARDLTRDATE"] != DBNull.Value ? Convert.ToDateTime(v["AWARDLTRDATE"]).ToString("MM/dd/yyyy") :  string.Empty);
			t.InsertText(i++, 0, string.Empty);
			t.WriteToReport();

            t = (IFixedFormatReportTable)table.InsertTable(currentRow, 0, 6);

			i = 0;

			t.SetColumnStats(0, 20, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 7, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 10, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(3, 26, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(4, 12, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(5, 25, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);

            t.InsertText(i, 0, GetText("P.R.Budget:"));
			t.SetCellJustification(i, 1, PrintingEnum.Justification.Left);
			t.InsertText(i, 1, v["BUDTITLE"] == DBNull.Value ? string.Empty : v["BUDTITLE"].ToString());
            t.InsertText(i++, 3, v["BUDCODE"] == DBNull.Value ? string.Empty : v["BUDCODE"].ToString());
			t.InsertSeparatorLine(i++);

			count = 0;
			int col = 0;
			int row = 0;
            
            // Select takes this student's budget rows from the unfiltered table. OrderBy then
            // sorts them by SeqNum, which must be an int column for Field<int> to succeed.
            DataRow[] budgetRows = reportData.Tables["tbl_P_StudentBudget"].Select(string.Format("SSNORIG = '{0}'", tSSNORIG));
            budgetRows = budgetRows.OrderBy(x => x.Field<int>("SeqNum")).ToArray();

            foreach (DataRow r2 in budgetRows)
            {
                // count is reused here as the sum of AMOUNT, printed as the budget total; null
                // amounts add 0.
                count += r2["AMOUNT"] == DBNull.Value ? 0 : Convert.ToInt32(r2["AMOUNT"]);
                t.InsertText(i + row, col, r2["Description"] == DBNull.Value ? string.Empty : (string)r2["Description"]);
                t.InsertText(i + row, col+1, r2["AMOUNT"] == DBNull.Value ? 0 : Convert.ToInt32(r2["AMOUNT"]));
                row++;
                if (row > 5)
                {
                    row = 0;
                    col = 3;
                }
            }
            // move to chart bottom	
            i += 6;
			// The total goes on the row below the six-row grid, however many budget lines there
			// are. With i at 2 after the heading and separator, the total lands on row 8.
			t.InsertText(i, 3, GetText("P.R.Total"));
			t.InsertText(i++, 4, count);
			t.InsertText(i++, 0, string.Empty);
			t.WriteToReport();

            t = (IFixedFormatReportTable)table.InsertTable(currentRow, 0, 3);

			i = 0;

			t.SetColumnStats(0, 3, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(1, 50, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			t.SetColumnStats(2, 50, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);

			 t.MergeCells(i, 0, 2);
             t.InsertText(i++, 0, GetText("P.R.UDForms"));
			t.InsertSeparatorLine(i++);

             t.InsertText(i, 1, GetText("P.R.Desc"));
			t.InsertText(i++, 2, GetText("P.R.Form"));
		
			t.InsertSeparatorLine(i++);
			count = 0;

			// Each row is one pairing of this student with a formula definition, numbered from 1
			// by count.
			DataRow[] rows = reportData.Tables["tbl_P_UserFormulas"].Select(string.Format("SSNORIG = '{0}'", tSSNORIG));
			foreach (DataRow r2 in rows)
			{
				count++;
				t.SetCellJustification(i, 0, PrintingEnum.Justification.Center);
				t.InsertText(i, 0, count.ToString());
				t.InsertText(i, 1, r2["CODE"] == DBNull.Value ? string.Empty : r2["CODE"].ToString());
				string str = string.Format("{0} {1} {2}", r2["FIELD1"] == DBNull.Value ? string.Empty : r2["FIELD1"].ToString(), r2["OPERAND"] == DBNull.Value ? string.Empty : r2["OPERAND"].ToString(), r2["FIELD2"] == DBNull.Value ? string.Empty : r2["FIELD2"].ToString()); 
				t.InsertText(i++, 2, str);
                // The result column is chosen by position: the nth formula row reads USERFORMULAn,
                // and the query supplies USERFORMULA1 to USERFORMULA12.
                t.InsertText(i++, 1, string.Format("Result: {0}", r2["USERFORMULA" + count.ToString()].ToString()));
			}
			t.WriteToReport();

			table.WriteToReport();

			// Splits apply only when OutputTo lacks the Email flag. This branch fires after the
			// 300th, 600th and later records (RecordsPrinted 299, 599, ...), and only if more
			// records follow.
			if(!(((PrintingEnum.PrinterOutputOptions)OutputTo & PrintingEnum.PrinterOutputOptions.Email) == PrintingEnum.PrinterOutputOptions.Email) &&
				(RecordsPrinted > 0 &&
				(RecordsPrinted +1) % MaxRecordsPerReport == 0 ) &&
				(RecordsPrinted < reportData.Tables["mainData"].Rows.Count - 1))
			{
                // The labels come from the first and last records of the finished block. At
                // RecordsPrinted 299, they are the Description values of view rows 0 and 299.
                Report.Split(ReportName, (string)reportData.Tables["mainData"].DefaultView[RecordsPrinted + 1 - MaxRecordsPerReport]["Description"], (string)reportData.Tables["mainData"].DefaultView[RecordsPrinted]["Description"], OutputTo, ReportPassword, 1, false);
            }
			else if(RecordsPrinted >= reportData.Tables["mainData"].Rows.Count - 1 && Report.IsSplit)
                    {
                        // Closes the final block on the last record when earlier splits happened.
                        // With 650 records, the last index is 649, so i2 = 649 - 49 = 600 and the
                        // split spans rows 600 to 649. With exactly 600 records, i2 = 599 - 299 =
                        // 300.
                        int i2 = RecordsPrinted - (RecordsPrinted % MaxRecordsPerReport);
                        Report.Split(ReportName, (string)reportData.Tables["mainData"].DefaultView[i2]["Description"], (string)reportData.Tables["mainData"].DefaultView[RecordsPrinted]["Description"], OutputTo, ReportPassword, 1, true);
                    }
            else if (RecordsPrinted < reportData.Tables["mainData"].Rows.Count - 1)
            {
                ((IFixedFormatReportEngine)Report).SectionBreak(true);
            }

            // Returns false after the last sorted row. The MainData row count matches the total
            // that QueryData returned.
            return RecordsPrinted < reportData.Tables[0].Rows.Count - 1;
		}

        /// <summary>
        /// Writes five header rows (SSN and page title, name and student ID, current SSN and
        /// packaging status, two email lines) plus a blank row, starting at currentRow. It returns
        /// the row after them, so a start of 0 returns 6.
        /// </summary>
        private int PrintHeader(DataRowView v, int currentRow)
        {
            string studentName = string.Empty;
            string studentSSN = string.Empty;

            studentName = Genlib.FormatName(
                v["NAMEF"] != DBNull.Value ? v["NAMEF"].ToString() : string.Empty,
                v["NAMEM"] != DBNull.Value ? v["NAMEM"].ToString() : string.Empty,
                v["NAMEL"] != DBNull.Value ? v["NAMEL"].ToString() : string.Empty,
                false);

            studentName = studentName.Trim();

            // The displayed SSN prefers SSNCURR and falls back to SSNORIG.
            if (v["SSNCURR"] != DBNull.Value)
            {
                studentSSN = Genlib.FormatSSN(v["SSNCURR"].ToString());
            }
            else
            {
                studentSSN = Genlib.FormatSSN(v["SSNORIG"].ToString());
            }

            // A new header table is added every time a record is printed.
            header = ((IFixedFormatReportEngine)Report).AddHeaderTable(3);

            header.SetColumnStats(0, 18, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            header.SetColumnStats(1, 37, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            header.SetColumnStats(2, 50, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.WordWrap);

            header.InsertText(currentRow, 0, GetText("P.R.StudentSSN"));
            header.InsertText(currentRow, 1, studentSSN);
            header.InsertText(currentRow, 2, GetText("P.R.PageHeader"));
            header.SetRowHeader(currentRow++, true);

            header.InsertText(currentRow, 0, GetText("P.R.Name"));
            header.InsertText(currentRow, 1, studentName);
            // Student ID is the displayed SSN with dashes removed, followed by NAMEID and TRANS. A
            // missing NAMEID or TRANS prints as two spaces.
            header.InsertText(currentRow, 2, string.Format("{0} {1} {2} {3}", GetText("P.R.StudentID"), studentSSN.Replace("-", ""), v["NAMEID"] == DBNull.Value ? "  " : v["NAMEID"].ToString(), v["TRANS"] == DBNull.Value ? "  " : v["TRANS"].ToString()));
            header.SetRowHeader(currentRow++, true);

            header.InsertText(currentRow, 0, GetText("P.R.CurrentSSN"));
            header.InsertText(currentRow, 1, v["SSNCURR"] == DBNull.Value ? string.Empty : Genlib.FormatSSN(v["SSNCURR"].ToString()));
            header.InsertText(currentRow, 2, string.Format("{0} {1}",GetText("P.R.PackagingStatus"), v["PKGSTAT"] == DBNull.Value ? "  " : v["PKGSTAT"].ToString()));
            header.SetRowHeader(currentRow++, true);


            header.InsertText(currentRow, 0, GetText("P.R.Email1"));
            header.MergeCells(currentRow, 1, 1);
			header.InsertText(currentRow, 1, v["EMAIL"] == DBNull.Value ? string.Empty : v["EMAIL"].ToString());
            header.SetRowHeader(currentRow++, true);

            header.InsertText(currentRow, 0, GetText("P.R.Email2"));
            header.MergeCells(currentRow, 1, 1);
			header.InsertText(currentRow, 1, v["EMAIL2"] == DBNull.Value ? string.Empty : v["EMAIL2"].ToString());
            header.SetRowHeader(currentRow++, true);

            header.InsertText(currentRow++, 0,string.Empty);
            header.WriteToReport();
			
            return currentRow;
        }
		#endregion

		#region Private Methods
		/// <summary>
		/// Remaining need is BUDGET - EFC - CalculateNBManualFunds() - CalculateNNB() for the
		/// current record, with nulls counting as 0. Budget 20000, EFC 5000, manual funds 3000 and
		/// NNB 4000 give 8000; the result goes negative when funds exceed need.
		/// </summary>
		private object CalculateRemainingNeed()
		{
			string tsn = reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"].ToString();
			long tbudget = reportData.Tables[0].DefaultView[RecordsPrinted]["BUDGET"] != DBNull.Value ? Convert.ToInt64(reportData.Tables[0].DefaultView[RecordsPrinted]["BUDGET"]) : 0;
			long tefc = reportData.Tables[0].DefaultView[RecordsPrinted]["EFC"] != DBNull.Value ? Convert.ToInt64(reportData.Tables[0].DefaultView[RecordsPrinted]["EFC"]) : 0;
			return tbudget - tefc - CalculateNBManualFunds() - CalculateNNB();
		}

		/// <summary>
		/// Sums REV over the current student's tbl_P_StudentFund rows whose AidType is N, U, P or
		/// R. Rows with a null AidType are left to CalculateNBManualFunds.
		/// </summary>
		private long CalculateNNB()
		{
			long returnValue = 0;
			string tsn = reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"].ToString();
			DataRow[] rows = reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}'", tsn));
			foreach (DataRow row in rows)
			{
				if (row["AidType"] != DBNull.Value)
				{
					if (row["AidType"].ToString() == "N" ||
						row["AidType"].ToString() == "U" || 
						row["AidType"].ToString() == "P" || 
						row["AidType"].ToString() == "R")
					{
						returnValue += Convert.ToInt32(row["REV"]);
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Complement of CalculateNNB: it sums REV for rows whose AidType is null or anything other
		/// than N, U, P or R, so each fund row is counted by exactly one of the two. Rows (N,
		/// 2000), (P, 1500), (G, 3000) and (null, 500) give 3500 here and 3500 there.
		/// </summary>
		private long CalculateNBManualFunds()
		{
			long returnValue = 0;
			string tsn = reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"].ToString();
			DataRow[] rows = reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}'", tsn));
			foreach (DataRow row in rows)
			{
				if (row["AidType"] == DBNull.Value ||
					(row["AidType"].ToString() != "N" && 
					row["AidType"].ToString() != "U" && 
					row["AidType"].ToString() != "P" && 
					row["AidType"].ToString() != "R"))
				{
					returnValue += Convert.ToInt32(row["REV"]);
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Returns the SARCFLAG of the last matching tbl_E_ISIR row in table order. It returns
		/// empty text when the student has no rows or the flag is null.
		/// </summary>
		private string GetSARCFlag()
		{
			string sArg = string.Empty;
			string ssn = reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"].ToString();
			DataRow[] rows = reportData.Tables["tbl_E_ISIR"].Select(string.Format("SSNORIG = '{0}'", ssn));
			foreach (DataRow row in rows)
			{
				sArg = row["SARCFLAG"] != DBNull.Value ? row["SARCFLAG"].ToString() : string.Empty;
			}
			return sArg;
		}

		/// <summary>
		/// Returns (TERMDESC, ENROLLDESC) pairs for the current student in table order, with nulls
		/// as empty text. PrintRecord prints every pair and uses the first five descriptions as
		/// term headers.
		/// </summary>
		private List<Tuple<string,string>> GetEnrollments()
		{
            List<Tuple<string, string>> dataList = new List<Tuple<string, string>>();
			string ssn = reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"].ToString();
			DataRow[] rows = reportData.Tables["tbl_P_StudentTermDef"].Select(string.Format("SSNORIG = '{0}'", ssn));
			foreach (DataRow row in rows)
			{
                Tuple<string, string> t = new Tuple<string, string>(row["TERMDESC"] != DBNull.Value ? row["TERMDESC"].ToString() : string.Empty, row["ENROLLDESC"] != DBNull.Value ? row["ENROLLDESC"].ToString() : string.Empty);
				dataList.Add(t);
			}
			return dataList;
        }
        #endregion
	}
    #endregion
}
