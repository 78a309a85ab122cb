/*
 * Builds financial aid award letters for packaged students and prints them, shows them on screen
 * or emails each one as a PDF. QueryData fills reportData with the student list as table 0, sorted
 * by SortOrder or Address, plus every lookup table the page methods read. PrintingStarting adds a
 * Description column that labels split output. PrintRecord then handles the sorted-view row at
 * RecordsPrinted and composes each copy from AwardPage1, AwardPage2 and AwardPage3; the first two
 * open with InstitutionHeader. OkToPrint decides whether a student gets a letter and sets the
 * shared nextBatch flag, which UpdateDB then stores along with the incremented ALCT copy count, so
 * QueryData must run before any printing call.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using GTSecurity = DradaVia.ED.Gov;
using System.IO;


using DDE = DradaVia.ED.Gov.DataDictionaryEnum;
using System.Drawing;
using System.Collections.Generic;


namespace DradaVia.ED.Gov.Packaging.Reports
{
	/// <summary>
	/// Overrides the base class's query, engine setup, start-of-printing and per-record hooks. The
	/// public properties are set by the caller before a run and can only be read by this class and
	/// its subclasses.
	/// </summary>
	public class LettersAwardCtrl : PackagingReportCtrlBase
	{
		/// <summary>
		/// Recomputed in QueryData from the copies per student. PrintRecord splits the output each
		/// time this many letters have printed, and PrintingStarting warns when the view holds more
		/// rows than this.
		/// </summary>
		private int maxRecordsPerReport = 200;
		/// <summary>
		/// Passed to the engine as its split backlog limit in SetupEngine.
		/// </summary>
		private const int MaximumNumberOfSplits = 3;
		/// <summary>
		/// X is the view index of the first letter in the current split chunk and Y the last one;
		/// -1 means no letter has printed yet. The Description values of those two rows label each
		/// split.
		/// </summary>
		private Point splitIndexes = new Point(-1, -1);
		/// <summary>
		/// Table 0 is the student list and the tables after it are lookups, all filled by
		/// QueryData; Dispose releases the set.
		/// </summary>
		private DataSet reportData = new DataSet();

		/// <summary>
		/// Counts letters actually produced since the last split, not rows visited, so rows that
		/// OkToPrint rejects don't move a split boundary.
		/// </summary>
		private int recordsActuallyPrinted;

		/// <summary>
		/// When set, QueryData queries only the student whose SSNORIG equals SSN, and OkToPrint
		/// ignores the NEXTBATCH flag for that student.
		/// </summary>
		public bool IsSingle
		{
			protected get;
			set;
		}

		/// <summary>
		/// Keeps only students with EMAIL or EMAIL2 filled and forces one copy per student.
		/// PrintRecord then sends each letter through EmailStudent and never splits.
		/// </summary>
		public bool EmailDestination
		{
			protected get;
			set;
		}

		/// <summary>
		/// Screen output prints one copy per student and skips the ALCT update. OkToPrint then
		/// decides on funding alone.
		/// </summary>
		public bool ScreenDestination
		{
			protected get;
			set;
		}

		/// <summary>
		/// Set for calls from the awards tab. QueryData then ignores the AWARDLTRTYPE offer
		/// setting, and PrintRecord switches to offer wording for students whose PKGRSLT isn't A.
		/// </summary>
		public bool FromTab
		{
			protected get;
			set;
		}

		public string SSN
		{
			protected get;
			set;
		}

		/// <summary>
		/// Compared case-insensitively with "SSN" and "LastName"; any other value sorts by ZIP code
		/// and then by name.
		/// </summary>
		public string SortOrder
		{
			protected get;
			set;
		}

		/// <summary>
		/// "Local" selects the LZIP sort and the local mailing address. InstitutionHeader compares
		/// this value case-sensitively, while QueryData and PrintingStarting ignore case.
		/// </summary>
		public string Address
		{
			protected get;
			set;
		}

		public string Email
		{
			protected get;
			set;
		}

		/// <summary>
		/// Printed as the return-by date on offer letters when not null, after conversion with
		/// Convert.ToDateTime.
		/// </summary>
		public object AcceptanceDate
		{
			protected get;
			set;
		}

		/// <summary>
		/// Vendor code read from tbl_E_ParmGeneral. It is printed as the federal school code and
		/// used as the key to look up the institution's name and address.
		/// </summary>
		private string assumedVendor = string.Empty;

		public bool ExcludeHeading
		{
			protected get;
			set;
		}

		/// <summary>
		/// Takes effect only in a multi-student run with exactly one printable student: QueryData
		/// then returns zero if a printable row already has AWARDLTR set.
		/// </summary>
		public bool ExcludeRecords
		{
			protected get;
			set;
		}

		public bool ExcludeNeedsAnalysis
		{
			protected get;
			set;
		}

		/// <summary>
		/// Adds the introductory AwardPage1 page before every copy.
		/// </summary>
		public bool PrintUDText
		{
			protected get;
			set;
		}

		/// <summary>
		/// Adds AwardPage3 after every copy, but only for students who have missing or incomplete
		/// tracked documents.
		/// </summary>
		public bool PrintMissingDocuments
		{
			protected get;
			set;
		}

		public bool ExcludeSignature
		{
			protected get;
			set;
		}

		/// <summary>
		/// Replaces the masked SSN in the student ID line with ten spaces.
		/// </summary>
		public bool ExcludeSSN
		{
			protected get;
			set;
		}

		public bool PrintSchoolName
		{
			protected get;
			set;
		}

		public bool PrintFASS
		{
			protected get;
			set;
		}

		/// <summary>
		/// When not null, it is merged with the queried students by PackagingQuery.Merge, and the
		/// result replaces the student table.
		/// </summary>
		public DataTable Filter
		{
			protected get;
			set;
		}

		/// <summary>
		/// Copies per student and the ALCT limit used by OkToPrint. The value comes from NUMAWARD
		/// and is forced to 1 for email or screen output.
		/// </summary>
		private int numAward = 2;
		private int maxAward = 5;
		/// <summary>
		/// Reused by every page method for whichever table is being built; each method writes its
		/// table before creating the next.
		/// </summary>
		private IFixedFormatReportTable table;

		/// <summary>
		/// Chooses offer wording over notification wording on every page. It is set from
		/// AWARDLTRTYPE "O" or per record in PrintRecord for tab calls, and nothing in this class
		/// clears it.
		/// </summary>
		private bool printOfferLetter;
		/// <summary>
		/// Written by OkToPrint and read by UpdateDB, so UpdateDB stores the value left by the most
		/// recent OkToPrint call.
		/// </summary>
		private bool nextBatch;
		/// <summary>
		/// Copy number printed as two digits in the student ID line. It starts from ALCT, is
		/// replaced by the new ALCT that UpdateDB returns, and is raised to at least 1.
		/// </summary>
		private int currentCopy;
		/// <summary>
		/// Controller handed back by the coordination request in EmailStudent. It is passed back on
		/// later requests and disposed in Dispose.
		/// </summary>
		private ReportControllerBase fassReportCtrl;

		/// <summary>
		/// Returns the number of students to print, or zero to cancel the run. All lookup tables
		/// are loaded here over one school connection, so the page methods work from memory.
		/// </summary>
		protected override int QueryData()
		{
			int count = 0;
			using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				connection.Open();
				using (IDbCommand command = connection.CreateCommand())
				{
					string selectCmd = string.Empty;

					// Selects students with package status P, H or M whose PKGRSLT isn't S. The
					// inner joins keep only students with a fund row and a user database row, and
					// DISTINCT collapses the repeats the fund join produces.
					selectCmd = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM, tbl_P_Student.PKGSTAT, tbl_P_Student.EFC, tbl_P_Student.AWARDLTR, tbl_P_Student.ALCT, tbl_P_Student.NEXTBATCH, tbl_A_Demographic.SSNCURR, tbl_A_Demographic.PADDRESS, tbl_A_Demographic.PCITY, tbl_A_Demographic.PSTATE, tbl_A_Demographic.PZIP, tbl_A_Demographic.LADDRESS, tbl_A_Demographic.LCITY, tbl_A_Demographic.LSTATE, tbl_A_Demographic.LZIP, tbl_A_Demographic.EMAIL, tbl_A_Demographic.EMAIL2, tbl_P_Student.AYPROFILE, tbl_P_Student.BUDGET, tbl_P_Student.PELLTOTAL, tbl_P_Student.PKGRSLT, tbl_P_Student.UPDID, tbl_P_Student.UPDDATETIME, tbl_P_Student.ADDID, tbl_P_Student.ADDDATETIME, tbl_A_Demographic.UPDID, tbl_A_Demographic.UPDDATETIME, tbl_A_Demographic.ADDID, tbl_A_Demographic.ADDDATETIME, tbl_A_Demographic.SOURCE, tbl_A_Demographic.FTRANSNO, tbl_P_Student.PKGRSLT, tbl_A_Demographic.LASTMAILDATE FROM (((tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) INNER JOIN tbl_P_StudentFund ON tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG) LEFT JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG AND tbl_P_Student.NAMEID = tbl_P_StudentTermDef.NAMEID AND tbl_P_Student.TRANS = tbl_P_StudentTermDef.TRANS)INNER JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG WHERE (tbl_P_Student.PKGSTAT='P' OR tbl_P_Student.PKGSTAT='H' OR tbl_P_Student.PKGSTAT='M') AND (tbl_P_Student.PKGRSLT <> 'S') ";
					
					if (IsSingle)
					{
						// The ? placeholder is positional, so this must be the only parameter
						// present when the query runs; the later queries clear the collection
						// first.
						selectCmd += " AND tbl_A_Demographic.SSNORIG = ? ";
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSN", SSN, null));
					}

					if (EmailDestination)
					{
						selectCmd += " AND ((tbl_A_Demographic.EMAIL IS NOT NULL AND tbl_A_Demographic.EMAIL <> '') OR (tbl_A_Demographic.EMAIL2 IS NOT NULL AND tbl_A_Demographic.EMAIL2 <> '')) ";
					}

					command.CommandText = selectCmd;

					DataTable studentAddrTable = new DataTable("tbl_A_Demographic");
					studentAddrTable.Load(command.ExecuteReader());

					if (Filter != null)
					{
						studentAddrTable = (new PackagingQuery()).Merge(Filter, studentAddrTable);
					}

					if (studentAddrTable != null)
					{
						reportData.Tables.Add(studentAddrTable);
						// Starts as all queried students; the checks further down can reset it to
						// zero.
						count = reportData.Tables[0].Rows.Count;

						// Sets the order of the default view, and PrintRecord indexes that view by
						// RecordsPrinted. SSNORIG is the last sort key in each case, so students
						// with the same name or ZIP still come out in a fixed order.
						if (string.Compare(SortOrder, "SSN", true) == 0)
						{
							reportData.Tables[0].DefaultView.Sort = "SSNORIG";
						}
						else if (string.Compare(SortOrder, "LastName", true) == 0)
						{
							reportData.Tables[0].DefaultView.Sort = "NAMEL, NAMEF, NAMEM, SSNORIG";
						}
						else if (string.Compare(Address, "Local", true) == 0)
						{
							reportData.Tables[0].DefaultView.Sort = "LZIP, NAMEL, NAMEF, NAMEM, SSNORIG";
						}
						else
						{
							reportData.Tables[0].DefaultView.Sort = "PZIP, NAMEL, NAMEF, NAMEM, SSNORIG";
						}

						command.CommandText = "select NUMAWARD, MAXAWARD, AWARDLTRTYPE from tbl_P_ParmGeneral";

						DataTable parmGenTable = new DataTable("tbl_P_ParmGeneral");
						parmGenTable.Load(command.ExecuteReader());

						if (parmGenTable.Rows.Count > 0)
						{
							// Email and screen runs always use one copy. Otherwise NUMAWARD from
							// the first parameter row decides; if the table is empty, the default
							// of 2 stays.
							this.numAward = (EmailDestination || this.ScreenDestination) ? 1 : Convert.ToInt32(parmGenTable.Rows[0]["NUMAWARD"]);
							this.maxAward = Convert.ToInt32(parmGenTable.Rows[0]["MAXAWARD"]);

							// "O" selects the offer letter. Tab calls skip this check and decide
							// the offer wording per record in PrintRecord.
							if (!FromTab && parmGenTable.Rows[0]["AWARDLTRTYPE"] != null && parmGenTable.Rows[0]["AWARDLTRTYPE"].ToString() == "O")
							{
								printOfferLetter = true;
							}
						}

						// The base of 2000/3 rounds up to 667 before being divided by the copy
						// count. With numAward 2 the split size is 334, and with 1 it is 667;
						// Math.Max keeps a zero copy count from dividing by zero.
						maxRecordsPerReport = (int)Math.Ceiling(Math.Ceiling(2000m / 3) / Math.Max(numAward, 1));

						command.CommandText = "SELECT CODE, TITLE FROM tbl_A_Document";

						DataTable docTable = new DataTable("tbl_A_Document");
						docTable.Load(command.ExecuteReader());
						reportData.Tables.Add(docTable);

						command.CommandText = "SELECT GREETING, NAMETYPE, TYPE, UserDefinedTitle, UserDefinedText FROM tbl_A_ReportText WHERE SYSTEM = 'P' AND (UserDefinedTitle = 'Offer Letter' OR UserDefinedTitle = 'Notification Letter' OR UserDefinedTitle = 'Missing Document Letter')";
						command.Parameters.Clear();

						DataTable reportTextTable = new DataTable("tbl_A_ReportText");
						reportTextTable.Load(command.ExecuteReader());

						reportData.Tables.Add(reportTextTable);

						command.CommandText = "SELECT SSNORIG, DOCCODE, DOCSTATUS FROM tbl_A_DocTracking WHERE DOCCODE <> 'z' AND (DOCSTATUS = 'I' OR DOCSTATUS = 'N')";
						command.Parameters.Clear();

						DataTable docTrackingTable = new DataTable("tbl_A_DocTracking");
						docTrackingTable.Load(command.ExecuteReader());
						reportData.Tables.Add(docTrackingTable);

						command.CommandText = "SELECT CODE, TITLE FROM tbl_P_Fund";
						command.Parameters.Clear();

						DataTable fundTable = new DataTable("tbl_P_Fund");
						fundTable.Load(command.ExecuteReader());
						// The primary key lets AwardPage2 find a fund title by code with
						// Rows.Find.
						fundTable.PrimaryKey = new DataColumn[] { fundTable.Columns["Code"] };
						reportData.Tables.Add(fundTable);

						command.CommandText = "SELECT SSNORIG, NAMEID, TRANS, CODE, REV FROM tbl_P_StudentFund";
						command.Parameters.Clear();

						DataTable studentFundTable = new DataTable("tbl_P_StudentFund");
						studentFundTable.Load(command.ExecuteReader());
						reportData.Tables.Add(studentFundTable);

						command.CommandText = "SELECT SSNORIG, NAMEID, TRANS, Code, Term, Amount FROM tbl_P_StudentAwardTerms";
						command.Parameters.Clear();

						DataTable studentAwdTermsTable = new DataTable("tbl_P_StudentAwardTerms");
						studentAwdTermsTable.Load(command.ExecuteReader());
						reportData.Tables.Add(studentAwdTermsTable);

						// One row per defined term of each student package. The number of rows
						// sets how many term columns AwardPage2 prints.
						command.CommandText = "SELECT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_P_StudentTermDef.TERM, tbl_P_StudentTermDef.ENROLLDESC, tbl_P_StudentTermDef.TERMDESC FROM tbl_P_Student INNER JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG AND tbl_P_Student.NAMEID = tbl_P_StudentTermDef.NAMEID AND tbl_P_Student.TRANS = tbl_P_StudentTermDef.TRANS";
						command.Parameters.Clear();

						DataTable studentPkgTermsDefTable = new DataTable("tbl_P_StudentTermDef");
						studentPkgTermsDefTable.Load(command.ExecuteReader());
						reportData.Tables.Add(studentPkgTermsDefTable);

						command.CommandText = "select assumedVendor from tbl_E_ParmGeneral";
						// Without a vendor code, the institution table is never created and the
						// run is cancelled in the else branch.
						object vendorCode = command.ExecuteScalar();
						if (vendorCode != DBNull.Value && vendorCode != null)
						{
							assumedVendor = vendorCode.ToString();
							DataTable assumedVendorTable = new DataTable("tbl_A_Institution");

							// Rows come first from the application database. The school database
							// load below then overwrites rows that share a primary key and adds
							// any others.
							using (IDbConnection appConn = ApplicationObjects.ApplicationDatabase.CreateConnection())
							{
								appConn.Open();
								using (IDbCommand appCmd = appConn.CreateCommand())
								{
									appCmd.CommandText = "select InstName, Address, City, State, Zip from tbl_A_Institution where vendor = ?";
									appCmd.Parameters.Clear();
									appCmd.Parameters.Add(ApplicationObjects.ApplicationDatabase.CreateParameter("1", assumedVendor, null));
									assumedVendorTable.Load(appCmd.ExecuteReader());
								}
							}

							command.CommandText = "select InstName, Address, City, State, Zip from tbl_A_Institution where vendor = ?";
							command.Parameters.Clear();
							command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", assumedVendor, null));
							// Can't use DataTable.Merge because it complains about both the primary key and ID fields as well as differences in column lengths.
							// Instead preserve the primary key table values in case there are any local-specific additions, that were done improperly.
							assumedVendorTable.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);

							// This table exists only when a vendor was found. InstitutionHeader
							// reads its first view row whenever PrintSchoolName is set.
							reportData.Tables.Add(assumedVendorTable);
						}
						else
						{
							count = 0;
							ApplicationObjects.DataDictionary.MessageBox("*.M.NO_ASSUMED_VENDOR", MessageBoxButtons.OK, MessageBoxIcon.None);
						}

						// Replaced by the number of printable students when there is at least one;
						// it then feeds the ExcludeRecords check below.
						int viewCount = reportData.Tables[0].Rows.Count;

						if (!FromTab)
						{
							if (!ScreenDestination)
							{
								// Batch runs count students that pass OkToPrint. If none pass, a
								// message is shown and the run is cancelled.
								int numOkToPrint = 0;
								foreach (DataRow row in reportData.Tables[0].Rows)
								{
									if (OkToPrint(row))
									{
										numOkToPrint++;
									}
								} ;

								if (numOkToPrint == 0)
								{
									ApplicationObjects.DataDictionary.MessageBox("P.M.NoAwardLettersPrinted", MessageBoxButtons.OK, MessageBoxIcon.None);
									count = 0;
								}
								else
								{
									viewCount = numOkToPrint;
								}
							}
							else
							{
								// Screen runs count only students with some fund revenue above
								// zero.
								int numOkToPrint = 0;
								foreach (DataRow row in reportData.Tables[0].Rows)
								{
									if (this.EligibleForFund(row))
									{
										numOkToPrint++;
									}
								}

								if (numOkToPrint == 0)
								{
									ApplicationObjects.DataDictionary.MessageBox("NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
									count = 0;
								}
								else
								{
									viewCount = numOkToPrint;
								}

							}

						}
						else // Tab call
						{
							// A single student with PKGRSLT S or D, or with no funded award,
							// cancels the whole tab run.
							bool f0Recs = false;
							foreach (DataRow row in reportData.Tables[0].Rows)
							{
								f0Recs = EligibleForFund(row);
								if ((row["PKGRSLT"] != DBNull.Value && (row["PKGRSLT"].ToString() == "S" || row["PKGRSLT"].ToString() == "D")) || !f0Recs)
								{
									count = 0;
								}
							}
						}

						// Only one printable student in a multi-student run: if a printable row
						// already has its award letter flag set, the run returns zero.
						if (!IsSingle && ExcludeRecords && ((viewCount == 1)))
						{
							foreach (DataRow row in reportData.Tables[0].Rows)
							{
								if (OkToPrint(row) && Convert.ToBoolean(row["AWARDLTR"]))
								{
									count = 0;
								}
							}
						}
					}
					else
					{
						count = 0;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Creates a fixed-format engine with one report open, loads the report text for both
		/// letter types, and assigns the engine to Report so the page methods can cast it back.
		/// </summary>
		protected override bool SetupEngine()
		{
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);

			engine.MaximumSplitBacklog = MaximumNumberOfSplits;
			engine.NewReport(1);

			LoadReportText("GblDocTrackLtr");
			LoadReportText("PkgLtrAward");

			Report = engine;

			return true;
		}

		/// <summary>
		/// Runs once before the records. It warns when the view will be split and adds the computed
		/// Description column that PrintRecord reads as split labels. It always returns true.
		/// </summary>
		protected override bool PrintingStarting()
		{
			bool retVal = true;

			if (reportData.Tables["Tbl_A_Demographic"].DefaultView.Count > maxRecordsPerReport)
			{
				ApplicationObjects.DataDictionary.MessageBox("*.M.SplitReport", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}

			if (string.Compare(SortOrder, "SSN", true) == 0)
			{
				// SSN sorting labels a split chunk by its SSNORIG range.
				reportData.Tables["Tbl_A_Demographic"].Columns.Add(new DataColumn("Description", typeof(string), "SSNORIG"));
				return retVal;
			}
			else if (string.Compare(SortOrder, "LastName", true) == 0)
			{
				// Builds the name label. NAMEL "L", NAMEF "F" and NAMEM "M" give "L, F M."; the
				// comma appears only when a first or middle name exists.
				reportData.Tables["Tbl_A_Demographic"].Columns.Add(new DataColumn("Description", typeof(string), "iif(NAMEL is null, '', NAMEL + iif(NAMEF is not null OR NAMEM is not null, ', ', '')) + iif(NAMEF is null, '', NAMEF) + iif(NAMEM is null, '', ' ' + NAMEM + '.')"));
				return retVal;
			}

			string zipSortColumn = "PZIP";
			if (string.Compare(Address, "Local", true) == 0)
			{
				// This replaces the multi-key sort set in QueryData with LZIP alone.
				reportData.Tables[0].DefaultView.Sort = "LZIP";
			}
			// The zip label puts the name in brackets after the zip column, for example "PZIP
			// value [L, F M.]".
			reportData.Tables["Tbl_A_Demographic"].Columns.Add(new DataColumn("Description", typeof(string), string.Format("{0} + ' [' + iif(NAMEL is null, '', NAMEL + iif(NAMEF is not null OR NAMEM is not null, ', ', '')) + iif(NAMEF is null, '', NAMEF) + iif(NAMEM is null, '', ' ' + NAMEM + '.')+']'", zipSortColumn)));

			return retVal;
		}

		/// <summary>
		/// Handles the row at RecordsPrinted, which may print nothing. It returns true while more
		/// rows remain after this one.
		/// </summary>
		protected override bool PrintRecord()
		{
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)this.Report;

			DataRowView row = (DataRowView)reportData.Tables[0].DefaultView[RecordsPrinted];
			int numAwards = numAward;
			int currAwardRow = 1;

			//Sets the current copy number and passes along, so if documents are printed, they will have an identifier

			currentCopy = row["ALCT"] == DBNull.Value ? 0 : Convert.ToInt32(row["ALCT"]);

			// OkToPrint also sets nextBatch, which UpdateDB below stores, so the two calls must
			// stay in this order.
			if (OkToPrint(row.Row))
			{
				// The first printed letter of a run, or of a chunk, marks the start of the split
				// range.
				if (splitIndexes.X == -1)
				{
					splitIndexes.X = RecordsPrinted;
				}

				if (ScreenDestination || EmailDestination)
				{
					numAwards = 1;
				}

				// A NUMAWARD of zero still prints one copy.
				if (numAwards == 0)
				{
					numAwards += 1;
				}

				// Screen previews don't count as a mailing, so ALCT and the mail date stay
				// unchanged.
				if (!ScreenDestination)
				{
					currentCopy = UpdateDB(row);
				}

				// After every maxRecordsPerReport letters, the finished chunk is split off under
				// labels from the first and last rows of its range, and a new chunk starts at this
				// row. With a split size of 334, the 335th printable student triggers the first
				// split.
				if (!EmailDestination && recordsActuallyPrinted > 0 && recordsActuallyPrinted % maxRecordsPerReport == 0)
				{
					Report.Split(ReportName, (string)reportData.Tables["Tbl_A_Demographic"].DefaultView[splitIndexes.X]["Description"], (string)reportData.Tables["Tbl_A_Demographic"].DefaultView[splitIndexes.Y]["Description"], OutputTo, ReportPassword, 1, false);
					splitIndexes.X = RecordsPrinted;
					recordsActuallyPrinted = 0;
				}
				else if (recordsActuallyPrinted > 0)
				{
					// Later students within a chunk begin on a new page.
					engine.NextPage(true, true);
				}

				splitIndexes.Y = RecordsPrinted;

				// currAwardRow starts at 1 and is incremented before the pages print, so the loop
				// runs numAwards times. With 2 copies, the page break after the first copy is
				// taken only because currAwardRow is then 2.
				while (currAwardRow <= numAwards)
				{
					currAwardRow++;

					if (currentCopy == 0) {currentCopy = 1;}

					// If for some reason the student is from the Awards Tab, then we want to print the offer letter, if they are a theoretical student.
					// Requesting print from the Awards Tab assumes they would like to print an offer as this point in the cycle.

					if (FromTab && row["PKGRSLT"] != DBNull.Value && string.Compare(row["PKGRSLT"].ToString(), "A", true) != 0)
					{
						// Offer wording for a tab call whose PKGRSLT is anything but A, compared
						// without case. Once set, it also applies to later records.
						printOfferLetter = true;
					}

					if (PrintUDText) {AwardPage1(); }
					AwardPage2();
					if (PrintMissingDocuments) {AwardPage3();}

					if (EmailDestination)
					{
						DataTable emailAccountsTable = ApplicationObjects.DataDictionary.GetEntryList("EmailAddress", DDE.DDElementType.Username, "*");
						String systemEmailTo = String.Empty;
						string emailSendTo = String.Empty;

						if (emailAccountsTable.Rows.Count > 0)
						{
							systemEmailTo = emailAccountsTable.Rows[0]["Value"].ToString();
						}

						// Sends to EMAIL when Email matches the address stored under EmailAddress
						// and EMAIL isn't blank, or when Email differs and EMAIL2 is blank. Every
						// other case uses EMAIL2. A blank address sends nothing.
						if ((Email == systemEmailTo && !string.IsNullOrWhiteSpace(row.Row["Email"].ToString())) || (Email != systemEmailTo && string.IsNullOrWhiteSpace(row.Row["Email2"].ToString())))
						{
							emailSendTo = row.Row["Email"].ToString();
						}
						else
						{
							emailSendTo = row.Row["Email2"].ToString();
						}

						if (!string.IsNullOrWhiteSpace(emailSendTo))
						{
							EmailStudent(emailSendTo);
						}

						// A fresh report is opened after each emailed copy, so each message
						// carries only one student's letter.
						engine.NewReport(1);
					}
					else
					{
						// Paper copies of the same student are separated by a page break, but none
						// follows the last copy.
						if (currAwardRow <= numAwards)
						{
							engine.NextPage(true, true);
						}
					}
				}

				// On the last row of the view, an output that has already been split gets its
				// final chunk split off with the last flag set to true.
				if (RecordsPrinted >= reportData.Tables[0].DefaultView.Count - 1 && Report.IsSplit && recordsActuallyPrinted > 0)
				{
					Report.Split(ReportName, (string)reportData.Tables[0].DefaultView[splitIndexes.X]["Description"], (string)reportData.Tables[0].DefaultView[splitIndexes.Y]["Description"], OutputTo, ReportPassword, 1, true);
				}

				recordsActuallyPrinted++;
			}

			// Compares with the table's row count; the default view has no row filter, so it holds
			// the same rows.
			return RecordsPrinted < reportData.Tables[0].Rows.Count - 1;
		}

		/// <summary>
		/// Disposes the coordinated FASS controller and the data set, then lets the base class
		/// release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (fassReportCtrl != null)
				{
					fassReportCtrl.Dispose();
					fassReportCtrl = null;
				}
				if (reportData != null)
				{
					reportData.Dispose();
					reportData = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The letter text and the greeting flags come from the first Type-sorted tbl_A_ReportText
		/// row for the chosen title. If no row exists, data dictionary text is used and both flags
		/// stay on.
		/// </summary>
		private void AwardPage1() //Prints an intro/instructions page.  Only printed if Exclude UDText is not checked.
		{
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)Report;
			// Nine blank lines before the header block.
			engine.NextLine(9);

			InstitutionHeader();

			engine.NextLine();

			if (PrintUDText)
			{
				string LtrText = string.Empty;
				bool printGreeting = true;
				bool printName = true;

				if (printOfferLetter)
				{
					DataRow[] rows = reportData.Tables["tbl_A_ReportText"].Select("UserDefinedTitle = 'Offer Letter'", "Type");
					if (rows.Length != 0)
					{
						LtrText = rows[0]["UserDefinedText"].ToString();
						printGreeting = Convert.ToBoolean(rows[0]["Greeting"]);
						printName = Convert.ToBoolean(rows[0]["NameType"]);
					}
					else
					{
						LtrText = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock2Offer(2)");
					}
				}
				else
				{
					DataRow[] rows = reportData.Tables["tbl_A_ReportText"].Select("UserDefinedTitle = 'Notification Letter'", "Type");
					if (rows.Length != 0)
					{
						LtrText = rows[0]["UserDefinedText"].ToString();
						printGreeting = Convert.ToBoolean(rows[0]["Greeting"]);
						printName = Convert.ToBoolean(rows[0]["NameType"]);
					}
					else
					{
						LtrText = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock2Notify(2)");
					}
				}

				engine.NextLine(2);

				if (printGreeting)
				{
					DataRowView row = (DataRowView)reportData.Tables[0].DefaultView[RecordsPrinted];
					// With NameType off, the greeting uses only the first name; with it on,
					// Genlib.FormatName combines first, middle and last names.
					string name = row.Row["NameF"] == null ? string.Empty : row.Row["NameF"].ToString();
					if (printName)
					{
						name = Genlib.FormatName(row.Row["NameF"] == null ? string.Empty : row.Row["NameF"].ToString(), row.Row["NameM"].ToString(), row.Row["NameL"].ToString(), true);
					}
					engine.WriteLine(string.Format("{0} {1},", GetText("B.R.Dear"), name));
				}
				engine.WriteLineWrap(LtrText);

				// The introductory text fills its own page, so AwardPage2 starts on a fresh page.
				engine.NextPage(true, true);
			}
		}

		/// <summary>
		/// With report text for the title, at least three Type-sorted rows are expected: the first
		/// supplies the greeting flags, the second the opening text and the third the closing text
		/// above the signature.
		/// </summary>
		private void AwardPage2() //Prints Institution, Addresses, Current Dates, Current Finances.  Prints WriteConfirmation text if ExcludeSignature is not checked
		{
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)Report;
			DataRowView row = (DataRowView)reportData.Tables[0].DefaultView[RecordsPrinted];

			string text1 = string.Empty;
			string text2 = string.Empty;
			bool printGreeting = true;
			bool printName = true;


			int rowCount = 0;
			if (ExcludeHeading)
			{
				// With no heading, three blank lines keep the header at about the same vertical
				// position.
				engine.NextLine(3);
			}
			else
			{
				// One centred column 94 wide holding a blank line, the offer or notification title
				// and the award year.
				table = engine.InsertTable(1);
				table.SetColumnStats(0, 94, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.Truncate);

				table.InsertText(0, 0, string.Empty);

				if (printOfferLetter)
				{
					table.InsertText(1, 0, GetText("P.R.FinAidAwdOffer"));
				}
				else
				{
					table.InsertText(1, 0, GetText("P.R.FinAidAwdNotify"));
				}
				table.InsertText(2, 0, string.Format("{0} {1}", ApplicationObjects.Constants.AwardYear, GetText("B.R.AwardYear")));
				table.WriteToReport();

			}
			engine.NextLine(6);

			InstitutionHeader();

			if (printOfferLetter)
			{
				DataRow[] rows = reportData.Tables["tbl_A_ReportText"].Select("UserDefinedTitle = 'Offer Letter'", "Type");
				if (rows.Length != 0)
				{
					text1 = rows[1]["UserDefinedText"].ToString();
					text2 = rows[2]["UserDefinedText"].ToString();

					printGreeting = Convert.ToBoolean(rows[0]["Greeting"]);
					printName = Convert.ToBoolean(rows[0]["NameType"]);
				}
				else
				{
					text1 = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock2Offer(2)");
					text2 = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock3Offer(2)");
				}

			}
			else
			{
				DataRow[] rows = reportData.Tables["tbl_A_ReportText"].Select("UserDefinedTitle = 'Notification Letter'", "Type");
				if (rows.Length != 0)
				{
					text1 = rows[1]["UserDefinedText"].ToString();
					text2 = rows[2]["UserDefinedText"].ToString();

					printGreeting = Convert.ToBoolean(rows[0]["Greeting"]);
					printName = Convert.ToBoolean(rows[0]["NameType"]);
				}
				else
				{
					text1 = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock2Notify(2)");
					text2 = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock3Notify(2)");
				}
			}

			engine.NextLine(2);
			if (printGreeting)
			{
				var name2 = row.Row["NameF"] == null ? string.Empty : row.Row["NameF"].ToString();
				if (printName)
				{
					name2 = Genlib.FormatName(row.Row["NameF"] == null ? string.Empty : row.Row["NameF"].ToString(), row.Row["NameM"].ToString(), row.Row["NameL"].ToString(), true);
				}
				engine.WriteLine(string.Format("{0} {1},", GetText("B.R.Dear"), name2));
			}
			// The opening text is padded to at least three lines. Text that wraps to two lines
			// gets one blank line; text of three or more lines gets none.
			rowCount = engine.WriteLineWrap(text1);
			engine.NextLine(rowCount > 3 ? 0 : 3 - rowCount);

			engine.NextLine();
			int budget = row["BUDGET"] == DBNull.Value ? 0 : Convert.ToInt32(row["BUDGET"]);
			int efc = row["EFC"] == DBNull.Value ? 0 : Convert.ToInt32(row["EFC"]);
			// Total revenue over the student's fund rows for this package key. It appears in the
			// needs table and as the total on the award table.
			int fundRevTotal = Convert.ToInt32(reportData.Tables["tbl_P_StudentFund"].Compute("SUM(REV)", string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'", row["SSNORIG"].ToString(), row["NAMEID"].ToString(), row["TRANS"].ToString())));

			if (!ExcludeNeedsAnalysis)
			{
				// Nine columns alternate between values and single-character operator columns.
				// Budget 20000 and EFC 5000 give unmet need 15000; with 12000 awarded, remaining
				// need is 3000. If 16000 is awarded, remaining need is printed as 0, not a
				// negative amount.
				table = engine.InsertTable(9);
				table.SetColumnStats(0, 18, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(1, 1, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(2, 8, PrintingEnum.Justification.Left, 6, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(3, 1, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(4, 13, PrintingEnum.Justification.Left, 4, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(5, 1, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(6, 15, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(7, 1, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
				table.SetColumnStats(8, 14, PrintingEnum.Justification.Left, 2, PrintingEnum.WrappingMode.Truncate);

				table.InsertText(rowCount, 0, GetText("P.R.Budget"));
				table.InsertText(rowCount, 2, GetText("P.R.EFC"));
				table.InsertText(rowCount, 4, GetText("P.R.UnmetNeed"));
				table.InsertText(rowCount, 6, GetText("P.R.AwdFunds"));
				table.InsertText(rowCount++, 8, GetText("P.R.RemNeed"));

				table.InsertText(rowCount, 0, (budget.ToString("C0")));
				table.InsertText(rowCount, 1, "-");
				table.InsertText(rowCount, 2, (efc.ToString("N0")));
				table.InsertText(rowCount, 3, "=");
				table.InsertText(rowCount, 4, ((budget - efc).ToString("C0")));
				table.InsertText(rowCount, 5, "-");
				table.InsertText(rowCount, 6, (fundRevTotal.ToString("C0")));
				table.InsertText(rowCount, 7, "=");
				table.InsertText(rowCount++, 8, (((budget - efc - fundRevTotal) >= 0) ? (budget - efc - fundRevTotal).ToString("C0") : (0).ToString("C0")));
				table.InsertText(rowCount++, 0, string.Empty);

				table.WriteToReport();
			}
			else
			{
				engine.NextLine(3);
			}

			// Term definitions for this package, ordered by TERM; their count sets the width of
			// the award table.
			DataRow[] stermdefRows = reportData.Tables["tbl_P_StudentTermDef"].Select(string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'", row["SSNORIG"].ToString(), row["NAMEID"].ToString(), row["TRANS"].ToString()), "SSNORIG, TERM");
			rowCount = 0;
			// Columns are aid type, decline box, one column per term and a totals column. Two
			// terms give five columns.
			int numCols = 3 + stermdefRows.Length;
			table = engine.InsertTable(numCols);
			table.SetColumnStats(0, 25, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
			table.SetColumnStats(1, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
			for (int i = 0; i < stermdefRows.Length; i++)
			{
				table.SetColumnStats(2 + i, 9, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);
			}
			// The offset of the totals column shrinks by 10 for each term, so with two terms it is
			// 30.
			table.SetColumnStats(numCols - 1, 8, PrintingEnum.Justification.Right, 50 - stermdefRows.Length * 10, PrintingEnum.WrappingMode.Truncate);

			int termDescRowIndex = rowCount;
			for (int i = 0; i < stermdefRows.Length; i++)
			{
				rowCount = termDescRowIndex;
				// The enrollment text is split at its last space over two header rows: "Full Time"
				// prints "Full" above "Time", and a single word prints an empty first row.
				string[] career = stermdefRows[i]["ENROLLDESC"].ToString().Split(' ');
				table.InsertText(rowCount++, 2 + i, string.Join(" ", career, 0, career.Length - 1));
				table.InsertText(rowCount++, 2 + i, career[career.Length - 1]);

			}
			// The column captions always land on row 3 of the table, whether the term headers used
			// two rows or none.
			rowCount += 3 - (rowCount - termDescRowIndex);
			table.InsertText(rowCount, 0, GetText("P.R.TypeAid"));
			table.InsertText(rowCount, 1, GetText("P.R.Decline"));

			// Pivot with one row per fund code, a title, and one integer column per term. A term
			// column stays DBNull when that term has no amount.
			DataTable fundTable = new DataTable();
			fundTable.Columns.Add(new DataColumn()
			{
				ColumnName = "Code",
				DataType = typeof(string)
			});
			fundTable.Columns.Add(new DataColumn()
			{
				ColumnName = "Desc",
				DataType = typeof(string)
			});
			fundTable.PrimaryKey = new DataColumn[] { fundTable.Columns["Code"] };

			for (int i = 0; i < stermdefRows.Length; i++)
			{
				table.InsertText(rowCount, 2 + i, stermdefRows[i]["TERMDESC"].ToString());
				fundTable.Columns.Add(new DataColumn()
				{
					ColumnName = (i + 1).ToString(),
					DataType = typeof(int)
				});
				// The term number is used as the column name.
			}
			table.InsertText(rowCount++, numCols - 1, GetText("P.R.Totals"));
			table.InsertSeparatorLine(rowCount++);

			DataRow[] studAwdTermsRows = reportData.Tables["tbl_P_StudentAwardTerms"].Select(string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'", row["SSNORIG"].ToString(), row["NAMEID"].ToString(), row["TRANS"].ToString()), "TERM");
			for (int i = 0; i < studAwdTermsRows.Length; i++)
			{
				DataRow currRow = studAwdTermsRows[i];
				// Finds a fund already seen for this student through the Code primary key; a new
				// fund gets a row the first time it appears.
				DataRow tableRow = fundTable.Rows.Find(currRow.Field<string>("code"));
				if (tableRow == null)
				{
					tableRow = fundTable.NewRow();
					tableRow["Code"] = currRow.Field<string>("code");

					// DataSet lookup by table name ignores case here. An unknown fund code prints
					// the code itself in place of a title.
					DataRow fundIDRow = reportData.Tables["Tbl_P_fund"].Rows.Find(currRow.Field<string>("code"));
					if (fundIDRow != null)
					{
						tableRow["Desc"] = fundIDRow["Title"];
					}
					else
					{
						tableRow["Desc"] = tableRow["Code"];
					}

					fundTable.Rows.Add(tableRow);
				}

				// A fund awarded in several splits shows their sum in each term
				string term = currRow.Field<int>("Term").ToString();
				if (!DBNull.Value.Equals(currRow["Amount"]))
				{
					tableRow[term] = (DBNull.Value.Equals(tableRow[term]) ? 0 : tableRow.Field<int>(term)) + Convert.ToInt32(currRow["Amount"]);
				}
			}


			// Each fund line shows its title, a "[]" box to decline the fund, the amount for each
			// term, and a row total of the terms that have amounts.
			foreach (DataRow fRow in fundTable.Rows)
			{
				string code = fRow["Code"].ToString();

				int colCount = 0;
				table.InsertText(rowCount, colCount++, fRow.Field<string>("Desc"));
				table.InsertText(rowCount, colCount++, "[]");

				int rowTotal = 0;
				for (int j = 0; j < stermdefRows.Length; j++)
				{
					// An empty term cell is left blank and adds nothing to the row total.
					if (DBNull.Value.Equals(fRow[(j + 1).ToString()])) continue;

					table.InsertText(rowCount, colCount + j, fRow.Field<int>((j + 1).ToString()).ToString("C0"));
					rowTotal += fRow.Field<int>((j + 1).ToString());
				}
				table.InsertText(rowCount++, colCount + stermdefRows.Length, rowTotal.ToString("C0"));
			}

			// Pads the table to a fixed height; four funds add 16 blank rows, so the signature
			// block stays at about the same place.
			rowCount += 20 - fundTable.Rows.Count;
			table.InsertText(rowCount, 0, GetText("P.R.TotalAwdFunds"));
			// The grand total is the REV sum from tbl_P_StudentFund, not the sum of the per-term
			// amounts above.
			table.InsertText(rowCount++, numCols - 1, fundRevTotal.ToString("C0"));
			table.InsertText(rowCount++, 0, string.Empty);
			table.WriteToReport();

			if (!ExcludeSignature)
			{
				// The closing text is padded to six lines before the signature line: two wrapped
				// lines get four blank lines.
				int rowc = engine.WriteLineWrap(text2);
				engine.NextLine(rowc > 6 ? 0 : 6 - rowc);
				engine.WriteLine(GetText("P.R.SignatureLine"));
			}
		}


		/// <summary>
		/// The letter text comes from the first three Type-sorted rows for the missing document
		/// title; with none, only the middle text is filled, from the data dictionary. Each run of
		/// this page starts on a new page.
		/// </summary>
		private void AwardPage3() //Prints Instution, Addr, Dates and the entire GblMissingDoc text if ExcludeSignature is checked
		{
			DataRowView row = (DataRowView)reportData.Tables[0].DefaultView[RecordsPrinted];
			DataRow[] doctrackrows = reportData.Tables["tbl_A_DocTracking"].Select(string.Format("SSNORIG = '{0}'", row["SSNORIG"].ToString()), "DOCCODE");

			if (doctrackrows.Length == 0)
			{
				// Don't print on Missing Docs if there aren't any
				return;
			}
			IFixedFormatReportEngine engine = (IFixedFormatReportEngine)Report;
			string name = Genlib.FormatName(row.Row["NameF"] == null ? string.Empty : row.Row["NameF"].ToString(), row.Row["NameM"].ToString(), row.Row["NameL"].ToString(), true);

			string text1 = string.Empty;
			string text2 = string.Empty;
			string text3 = string.Empty;

			// When rows exist for this title, at least three are needed, since indexes 0 to 2 are
			// read.
			DataRow[] rows = reportData.Tables["tbl_A_ReportText"].Select("UserDefinedTitle = 'Missing Document Letter'", "Type");
			if (rows.Length != 0)
			{
				text1 = rows[0]["UserDefinedText"].ToString();
				text2 = rows[1]["UserDefinedText"].ToString();
				text3 = rows[2]["UserDefinedText"].ToString();
			}
			else
			{
				text2 = ApplicationObjects.DataDictionary.GetText("*.L.AwardTextBlock2MissDoc(2)");
			}

			// Starts on a page of its own, followed by the same nine-line top margin used by
			// AwardPage1.
			engine.NextPage(true, true);
			engine.NextLine(9);
			engine.WriteLine(name);

			if (!EmailDestination)
			{
				// Keeps the characters from index 5 on behind five X's, so a nine-digit value
				// shows its last four digits. ExcludeSSN prints ten spaces instead.
				string SSN = ExcludeSSN ? "          " : string.Format("XXXXX{0}", row.Row["SSNORIG"].ToString().Substring(5));
				engine.WriteLine(string.Format("{0} {1} {2} {3} {4}", GetText("B.R.StudID"), SSN, row.Row["NameID"].ToString(), row.Row["TRANS"].ToString(), currentCopy.ToString("D2")));
			}
			else
			{
				engine.NextLine();
			}

			engine.NextLine();
			int rowCount = engine.WriteLineWrap(text1);

			int documentCount = 0;
			// Pads the opening text to twelve lines; text of five lines gets seven blank lines.
			engine.NextLine(12 - rowCount);
			engine.NextLine();
			rowCount = engine.WriteLineWrap(text2);
			engine.NextLine(rowCount > 3 ? 1 : 4 - rowCount);
			foreach (DataRow doctrackrow in doctrackrows)
			{
				string doccode = doctrackrow["DOCCODE"].ToString();
				string docstatus = doctrackrow["DOCSTATUS"].ToString();
				DataRow[] docTitleRows = reportData.Tables["tbl_A_Document"].Select(string.Format("CODE = '{0}'", doccode), "CODE");
				documentCount++;

				// The first 19 documents are listed by title. Each later document prints the
				// additional documents line instead of its title.
				if (documentCount <= 19)
				{
					foreach (DataRow row1 in docTitleRows)
					{
						string doctitle = row1["TITLE"].ToString();
						string docstatusdesc = string.Empty;
						if (docstatus == "N")
						{
							docstatusdesc = "M";
						}
						else if (docstatus == "I")
						{
							docstatusdesc = "I";
						}
						else
						{
							docstatusdesc = "Unknown Status";
						}

						engine.WriteLine(string.Format("{0} {1}", docstatusdesc, doctitle));
					}

					// A code with no title in tbl_A_Document is still listed, with the
					// no-description text.
					if (docTitleRows.Length == 0)
					{
						engine.WriteLine(string.Format("{0} {1}", GetText("P.R.NoDesc"), doccode));
					}

				}
				else
				{
					engine.WriteLine(GetText("P.R.AddDocsNeeded"));
				}
			}

			// Pads the list to twenty lines before the closing text; 5 documents add 15 blank
			// lines.
			engine.NextLine(doctrackrows.Length > 19 ? 1 : 20 - doctrackrows.Length);
			rowCount = engine.WriteLineWrap(text3);
		}

		/// <summary>
		/// Two-column header: the student's name, address and ID go on the left (60 wide, word
		/// wrap), and the date, return-by notice and institution lines on the right (99 wide). Left
		/// and right items share rows by writing at rowCount - 1.
		/// </summary>
		private void InstitutionHeader()
		{
			DataRowView row = (DataRowView)reportData.Tables[0].DefaultView[RecordsPrinted];
			string name = Genlib.FormatName(row.Row["NameF"] == null ? string.Empty : row.Row["NameF"].ToString(), row.Row["NameM"].ToString(), row.Row["NameL"].ToString(), true);

			int rowCount = 0;
			table = ((IFixedFormatReportEngine)Report).InsertTable(2);
			table.SetColumnStats(0, 60, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			table.SetColumnStats(1, 99, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);

			// Today's date from Genlib.Now, as MM/dd/yyyy.
			table.InsertText(rowCount++, 0, string.Format("{0} {1}", GetText("B.R.Date"), Genlib.Now.ToString("MM/dd/yyyy")));
			// The return-by notice goes in the right column of the date row, right-justified; with
			// school name printing on, it ends with the "to" text that leads into the school
			// lines.
			if (printOfferLetter && AcceptanceDate != null)
			{
				table.SetCellJustification(rowCount - 1, 1, PrintingEnum.Justification.Right);
				if (PrintSchoolName)
				{
					table.InsertText(rowCount - 1, 1, string.Format("{0} {1} {2}     ", GetText("P.R.ReturnForm"), Convert.ToDateTime(AcceptanceDate).ToString("MM/dd/yyyy"), GetText("P.R.To")));
				}
				else
				{
					table.InsertText(rowCount - 1, 1, string.Format("{0} {1}     ", GetText("P.R.ReturnForm"), Convert.ToDateTime(AcceptanceDate).ToString("MM/dd/yyyy")));
				}
			}
			// With school name printing on, the federal code and the institution's name, street,
			// and city line fill the right column beside the student lines.
			if (PrintSchoolName)
			{
				table.InsertText(rowCount++, 0, string.Empty);
				table.InsertText(rowCount++, 1, string.Format("{0} {1}", GetText("P.R.FedSchCode"), assumedVendor));
			}
			else
			{
				table.InsertText(rowCount++, 0, string.Empty);
			}
			if (PrintSchoolName)
			{
				table.InsertText(rowCount++, 1, reportData.Tables["tbl_A_Institution"].DefaultView[0]["InstName"].ToString());
			}
			else
			{
				table.InsertText(rowCount++, 0, string.Empty);
			}
			table.InsertText(rowCount++, 0, name);
			if (PrintSchoolName)
			{
				table.InsertText(rowCount - 1, 1, reportData.Tables["tbl_A_Institution"].DefaultView[0]["Address"].ToString());
			}

			//Based on the users desire, configure what address information should be printed out.
			var addr = (row.Row["PADDRESS"] == DBNull.Value) ? string.Empty : row.Row["PADDRESS"].ToString();
			var city = (row.Row["PCITY"] == DBNull.Value) ? string.Empty : row.Row["PCITY"].ToString();
			var state = (row.Row["PSTATE"] == DBNull.Value) ? string.Empty : row.Row["PSTATE"].ToString();
			var zip = (row.Row["PZIP"] == DBNull.Value) ? string.Empty : row.Row["PZIP"].ToString();

			if (Address == "Local")
			{
				// The local address replaces the permanent one only when all four local fields are
				// non-null; otherwise the permanent address prints even for Local.
				if ((row.Row["LADDRESS"] != DBNull.Value) && (row.Row["LCITY"] != DBNull.Value) && (row.Row["LSTATE"] != DBNull.Value) && (row.Row["LZIP"] != DBNull.Value))
				{
					addr = row.Row["LADDRESS"].ToString();
					city = row.Row["LCITY"].ToString();
					state = row.Row["LSTATE"].ToString();
					zip = row.Row["LZIP"].ToString();
				}
			}

			table.InsertText(rowCount, 0, addr);
			if (PrintSchoolName)
			{
				table.InsertText(rowCount++, 1, string.Format("{0}, {1} {2}", reportData.Tables["tbl_A_Institution"].DefaultView[0]["City"].ToString(), reportData.Tables["tbl_A_Institution"].DefaultView[0]["State"].ToString(), reportData.Tables["tbl_A_Institution"].DefaultView[0]["Zip"].ToString()));
			}
			table.InsertText(rowCount++, 0, string.Format("{0}, {1} {2}", city, state, zip));

			if (!EmailDestination)
			{
				// Same masking as in AwardPage3. Emailed letters leave the ID line out.
				string SSN = ExcludeSSN ? "          " : string.Format("XXXXX{0}", row.Row["SSNORIG"].ToString().Substring(5));

				table.InsertText(rowCount++, 1, string.Format("{0} {1} {2} {3} {4}", GetText("B.R.StudID"), SSN, row.Row["NameID"].ToString(), row.Row["TRANS"].ToString(), currentCopy.ToString("D2")));
			}
			else
			{
				table.InsertText(rowCount++, 0, string.Empty);
			}
			table.InsertText(rowCount++, 1, string.Empty);
			table.WriteToReport();
		}

		/*
		 Returns a new ALCT so the report knows to print a new copy.  
		 Also handles proper updating of the database.
		*/

		private int UpdateDB(DataRowView v)
		{
			int newALCT = 0;
			try
			{
				using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
				{
					connection.Open();
					using (IDbCommand command = connection.CreateCommand())
					{
						// The new copy count is the stored ALCT plus one, with DBNull counting as
						// zero: ALCT 1 becomes 2.
						newALCT = ((v["ALCT"] == DBNull.Value ? 0 : Convert.ToInt32(v["ALCT"])) + 1);
						command.Parameters.Clear();

						// The ? placeholders are positional, so the parameters must be added in
						// this order: ALCT, NEXTBATCH, UPDID, then the three key columns.
						command.CommandText = "UPDATE tbl_P_Student set ALCT = ?, NEXTBATCH = ?, ALMAILDT = Now(), UPDID = ?, UPDDATETIME = Now() WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ?";
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("ALCT", newALCT, null));
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NEXTBATCH", nextBatch, null));
						// When the thread principal isn't a SecurityAccess, the null-conditional
						// gives a null user id.
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as GTSecurity.SecurityAccess)?.UserId, null));

						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", v["SSNORIG"].ToString(), null));
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", v["NAMEID"].ToString(), null));
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", v["TRANS"].ToString(), null));
						command.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex) { ApplicationObjects.Logger.LogException(ex); }
			// The incremented count is returned even if the update failed and was only logged, so
			// the printed copy number can get ahead of the database.
			return newALCT;
		}

		// Returns true if the student's pkg results in any $ being awarded.
		private bool EligibleForFund(DataRow row)
		{
			// Reads only the in-memory tbl_P_StudentFund rows for the SSNORIG, NAMEID and TRANS
			// key; it makes no database call.
			bool retVal = false;

			var studentFundRows = reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}' AND REV > 0", row["SSNORIG"], row["NAMEID"], row["TRANS"]));
			if (studentFundRows.Length != 0)
			{
				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Tab and screen runs print any funded student; the screen check runs after the tab check
		/// and replaces its result. Other runs also require ALCT below numAward, or NEXTBATCH set
		/// for a multi-student run. With numAward 2, ALCT 1 prints, while ALCT 2 prints only when
		/// NEXTBATCH is set.
		/// </summary>
		private bool OkToPrint(DataRow row)
		{
			bool okToPrint = false;

			if (FromTab)
			{
				if (EligibleForFund(row))
				{
					okToPrint = true;
				}
				else
				{
					okToPrint = false;
				}
			}

			if (ScreenDestination)
			{
				if (EligibleForFund(row))
				{
					okToPrint = true;
				}
				else
				{
					okToPrint = false;
				}
			}
			else
			{
				int alct = row["ALCT"] == DBNull.Value ? 0 : Convert.ToInt32(row["ALCT"]);
				// Reset for each student, so UpdateDB never stores a value left over from a
				// previous row.
				nextBatch = false;

				if (IsSingle)
				{
					// When IsSingle is set and ALCT has reached numAward, the result stays
					// whatever the tab check above set.
					if (alct < numAward)
					{
						if (EligibleForFund(row))
						{
							okToPrint = true;
						}
						else
						{
							okToPrint = false;
						}
					}
				}
				else if ((alct < numAward) || Convert.ToBoolean(row["NEXTBATCH"]))
				{
					if (EligibleForFund(row))
					{
						okToPrint = true;

						// Marks the student for a further batch when ALCT already exceeds
						// numAward: with numAward 2, ALCT 3 with NEXTBATCH set prints and keeps
						// nextBatch true.
						if (alct > numAward)
						{
							nextBatch = true;
						}
					}
					else
					{
						okToPrint = false;
					}
				}
			}

			return okToPrint;
		}

		/// <summary>
		/// Saves the current one-student report as a PDF and mails it to the given address,
		/// optionally with a FASS report built by another module. Failures are logged, not thrown.
		/// </summary>
		private void EmailStudent(string emailAddress)
		{
			string fassReportFilename = string.Empty;
			if (PrintFASS)
			{
				// The request carries the current controller and the student's SSNORIG. The reply
				// can return a controller to reuse, a Result flag and the FASS file name.
				var eventArgs = new CoordinateEventArgs
				{
					Hint = "RunFASSReport",
					DestinationIdentifierCode = "F",
					Data = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "Controller", fassReportCtrl }, { "SSN", reportData.Tables[0].DefaultView[RecordsPrinted]["SSNORIG"] } }
				};

				if (PackagingModule.Instance.OnRequestCoordination(ref eventArgs))
				{
					if (eventArgs.Data is Dictionary<string, object> data)
					{
						if (data.ContainsKey("Controller"))
						{
							fassReportCtrl = data["Controller"] as ReportControllerBase;
						}

						// The FASS file is attached only when the reply reports success and
						// supplies a file name.
						if (data.ContainsKey("Result") && (bool)data["Result"])
						{
							if (data.ContainsKey("filename"))
							{
								fassReportFilename = (string)data["filename"];
							}
						}
					}
				}
			}

			try
			{
				// The PDF goes to the temp folder under the report name, so each student's file
				// overwrites the previous one before it is attached.
				string fullReportFilename = Path.Combine(Path.GetTempPath(), $"{ReportName}.pdf");
				((IFixedFormatReportEngine)Report).Save(fullReportFilename);

				EmailMAPI objMail = new EmailMAPI();
				objMail.AddRecipientTo(emailAddress);
				objMail.AddAttachment(fullReportFilename);

				if(!string.IsNullOrEmpty(fassReportFilename))
				{
					objMail.AddAttachment(fassReportFilename);
				}

				// The report name is the subject and a fixed line is the body.
				objMail.SendMailDirect(ReportName, "See attachment.");

			}
			catch (Exception ex) { ApplicationObjects.Logger.LogException(ex); }
		}
	}
}
