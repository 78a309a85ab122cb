using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Reports;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// DocumentTrackingCtrl
    /// </summary>
    public class DocumentTrackingLetterCtrl : GlobalReportCtrlBase
    {
        /// <summary>
        /// dataset for report data
        /// </summary>
        private DataSet reportData = new DataSet();

        /// <summary>
        /// Gets or sets a value indicating whether IsSingle.
        /// </summary>
        public bool IsSingle { protected get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the report will be printed to email. 
        /// </summary>
        public bool EmailDestination { protected get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the report will be printed to screen. 
        /// </summary>
        public bool ScreenDestination { protected get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control is being called from the DocTrackingTab. 
        /// </summary>
        public bool FromTab { protected get; set; }

        /// <summary>
        /// Gets or sets the SSN to use for a single request. 
        /// </summary>
        public string SSN { protected get; set; }

        /// <summary>
        /// Gets or sets the sort order. 
        /// </summary>
        public string SortOrder { protected get; set; }

        /// <summary>
        /// Gets or sets the from address to use. 
        /// </summary>
        public string Address { protected get; set; }

        /// <summary>
        /// Gets or sets the from email address to use. 
        /// </summary>
        public string Email { protected get; set; }

        /// <summary>
        /// Gets or sets flag to indicate we should exclude the header on the letters.
        /// </summary>
        public bool ExcludeHeading { protected get; set; }

        /// <summary>
        /// Gets or sets flag to indicate we should print the User Defined Text. 
        /// </summary>
        public bool PrintUDText { protected get; set; }

        /// <summary>
        /// Gets or sets flag to indicate we should exclude the signature on the letters.
        /// </summary>
        public bool ExcludeSignature { protected get; set; }

        /// <summary>
        /// Gets or sets flag to indicate we should exclude the SSN on the letters.
        /// </summary>
        public bool ExcludeSSN { protected get; set; }

        /// <summary>
        /// Gets or sets the document add date to filter on (optional).
        /// </summary>
        public object DocumentAddDate { protected get; set; }

        /// <summary>
        /// Gets or sets report filter. 
        /// </summary>
        public DataTable Filter { protected get; set; }

        /// <summary>
        /// Limit the number of records printed per Report.
        /// </summary>
        private const int MaxRecordsPerReport = 4000;

        /// <summary>
        /// Maximum number of split reports kept in the backlog.
        /// </summary>
        private const int MaximumNumberOfSplits = 3;

        #region Process Events

        /// <summary>
        /// Query data for this report.
        /// </summary>
        /// <returns>The number of records.</returns>
        protected override int QueryData()
        {
            // Stays 0 unless student rows are found and an assumed vendor exists; the caller gets
            // the record count from this value.
            int retVal = 0;

            using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    string sql = string.Empty;
                    int daysReprintParam = 0;

                    // Only the first parameter row is read; if the table is empty, all three
                    // limits stay 0, and 0 switches off the matching filter below.
                    cmd.CommandText = "select LETTERSTOPRINT, MAXDOCS, DAYSREPRINT from tbl_A_ParmGeneral";

                    DataTable dt = new DataTable("tbl_A_ParmGeneral");
                    dt.Load(cmd.ExecuteReader());

                    if (dt.Rows.Count > 0)
                    {
                        daysReprintParam = Convert.ToInt32(dt.Rows[0]["DAYSREPRINT"], CultureInfo.CurrentCulture);
                        maxDocs = Convert.ToInt32(dt.Rows[0]["MAXDOCS"], CultureInfo.CurrentCulture);
                        lettersToPrint = Convert.ToInt32(dt.Rows[0]["LETTERSTOPRINT"], CultureInfo.CurrentCulture);
                    }

                    cmd.CommandText = "SELECT CODE, TITLE FROM tbl_A_Document";

                    dt = new DataTable("tbl_A_Document");
                    dt.Load(cmd.ExecuteReader());
                    // Table order matters: document titles go in at index 0 and report text at
                    // index 1, so the student table added later is Tables[2], which PrintRecord
                    // and the sort below rely on.
                    reportData.Tables.Add(dt);

                    // Fetches up to three text rows: DOCTLTR holds the greeting flags and opening
                    // paragraph, DOCTLTR2 the text above the document list, and DOCTLTR3 the
                    // closing.
                    cmd.CommandText = "SELECT GREETING, NAMETYPE, TYPE, UserDefinedText FROM tbl_A_ReportText WHERE SYSTEM = 'P' AND (TYPE= 'DOCTLTR' OR TYPE = 'DOCTLTR2' OR TYPE = 'DOCTLTR3')";

                    dt = new DataTable("tbl_A_ReportText");
                    dt.Load(cmd.ExecuteReader());
                    reportData.Tables.Add(dt);

                    // DISTINCT gives one row per student even when the join matches several
                    // tracking rows.
                    sql = "SELECT DISTINCT tbl_A_Demographic.SSNORIG, " +
                        "[NAMEID], [NAMEF], [NAMEM], [NAMEL], [LADDRESS], [LCITY], [LSTATE], [LZIP], [PADDRESS], [PCITY], [PSTATE], [PZIP], [SSNCURR], [EMAIL], [EMAIL2], [TRANS], [LASTMAILDATE], [LETTERCT], tbl_A_Demographic.UPDID, tbl_A_Demographic.UPDDATETIME " +
                        "FROM (tbl_A_Demographic inner join tbl_a_DocTracking on tbl_A_Demographic.SSNORIG = tbl_a_DocTracking.SSNORIG) INNER JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG " +
                        "WHERE (tbl_A_DocTracking.DocStatus in ('I', 'N')) ";
                    if (this.IsSingle == true)
                    {
                        // The placeholders are positional, so each parameter is added in the same
                        // order as its clause is appended.
                        sql += " AND tbl_A_Demographic.SSNORIG = ? ";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSN", this.SSN));
                    }

                    if (this.EmailDestination == true)
                    {
                        // For email output only students with at least one non-blank address are
                        // kept.
                        sql += " AND ((tbl_A_Demographic.EMAIL IS NOT NULL AND tbl_A_Demographic.EMAIL <> '') OR (tbl_A_Demographic.EMAIL2 IS NOT NULL AND tbl_A_Demographic.EMAIL2 <> '')) ";
                    }

                    if (this.DocumentAddDate != null)
                    {
                        sql += " AND tbl_A_DocTracking.DOCDTADD = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DocumentAddDate", this.DocumentAddDate));
                    }

                    if (!this.FromTab)
                    {
                        // The reprint and letter-limit filters apply only to batch runs; a run
                        // from the tracking tab ignores them.
                        if (daysReprintParam != 0)
                        {
                            sql += " AND ((tbl_A_Demographic.LASTMAILDATE < ?) OR (tbl_A_Demographic.LASTMAILDATE IS NULL)) ";
                            // Keeps students never mailed or mailed before today minus
                            // DAYSREPRINT; with 30, anyone mailed in the last 30 days is skipped.
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("LASTMAILDATE", Genlib.Now.AddDays(daysReprintParam * -1), DbType.Date));
                        }

                        if (maxDocs != 0)
                        {
                            // Keeps students whose LETTERCT is still below MAXDOCS; with 3, a
                            // student who already has 3 letters is left out.
                            sql += " AND (tbl_A_Demographic.LETTERCT < ?) ";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("LETTERCT", maxDocs));
                        }
                    }

                    cmd.CommandText = sql;

                    DataTable demo = new DataTable("tbl_A_Demographic");
                    demo.Load(cmd.ExecuteReader());

                    if (this.Filter != null)
                    {
                        // Narrows the result to the students in the user's selection table; the
                        // merge may return null, which yields no records below.
                        demo = new GlobalQuery().Merge(this.Filter, demo);
                    }

                    if (demo != null)
                    {
                        reportData.Tables.Add(demo);

                        // The count is taken before sorting because sorting the view does not
                        // change the number of rows.
                        retVal = reportData.Tables[2].Rows.Count;

                        if (this.SortOrder == "SSN")
                        {
                            // Any SortOrder other than "SSN" sorts by last name.
                            reportData.Tables[2].DefaultView.Sort = "SSNORIG";
                        }
                        else
                        {
                            reportData.Tables[2].DefaultView.Sort = "NAMEL";
                        }

                        // Loads every open tracking row, not only those of the selected students;
                        // PrintRecord filters this table per student.
                        sql = "SELECT SSNORIG, DOCCODE, DOCSTATUS FROM tbl_A_DocTracking WHERE (DOCSTATUS = 'I' OR DOCSTATUS = 'N')";

                        // Clears the earlier parameters so that only the optional add-date
                        // parameter matches the single placeholder here.
                        cmd.Parameters.Clear();

                        if (this.DocumentAddDate != null)
                        {
                            sql += " AND tbl_A_DocTracking.DOCDTADD = ?";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DocumentAddDate", this.DocumentAddDate));
                        }

                        cmd.CommandText = sql;

                        dt = new DataTable("tbl_A_DocTracking");
                        dt.Load(cmd.ExecuteReader());
                        reportData.Tables.Add(dt);

                        cmd.CommandText = "select assumedVendor from tbl_E_ParmGeneral";
                        // The vendor code is needed for the letterhead; if it is missing or null,
                        // no letters are produced.
                        object assumedvendor = cmd.ExecuteScalar();
                        if (assumedvendor != DBNull.Value && assumedvendor != null)
                        {
                            assumedVendor = assumedvendor.ToString();

                            DataTable instData = new DataTable("tbl_A_Institution");
                            using (IDbConnection cndata = ApplicationObjects.ApplicationDatabase.CreateConnection())
                            {
                                // The institution lookup runs first against the application
                                // database on its own connection.
                                cndata.Open();
                                using (IDbCommand cmddata = cndata.CreateCommand())
                                {
                                    cmddata.CommandText = "select InstName, Address, City, State, Zip from tbl_A_Institution where vendor = ?";
                                    cmddata.Parameters.Clear();
                                    cmddata.Parameters.Add(ApplicationObjects.ApplicationDatabase.CreateParameter("1", assumedVendor));
                                    instData.Load(cmddata.ExecuteReader());
                                }
                            }

                            cmd.CommandText = "select InstName, Address, City, State, Zip from tbl_A_Institution where vendor = ?";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", assumedVendor));

                            // The same query is then run against the school database and loaded
                            // into the same table with OverwriteChanges, before the table is added
                            // to the data set.
                            instData.Load(cmd.ExecuteReader(), LoadOption.OverwriteChanges);
                            reportData.Tables.Add(instData);
                        }
                        else
                        {
                            retVal = 0;
                            // Reports the missing vendor to the user; the student and tracking
                            // tables stay loaded, but the zero count stops printing.
                            ApplicationObjects.DataDictionary.MessageBox("*.M.NO_ASSUMED_VENDOR", MessageBoxButtons.OK);
                        }
                    }
                    else
                    {
                        // Reached when the merge with the filter returned null.
                        retVal = 0;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Called after the data is queried, but before the report is printed.
        /// </summary>
        /// <returns>Continue processing (true/false).</returns>
        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine engine;

            // Uses a fixed-format engine, because PrintRecord positions text in table cells and
            // pads sections to fixed line counts.
            engine = (IFixedFormatReportEngine)ReportFactory.Create(new ReportFactory.EngineType());

            // Caps how many split outputs the engine holds back at once.
            engine.MaximumSplitBacklog = MaximumNumberOfSplits;
            engine.NewReport(1);

            // Loads the report's own text entries, which GetText calls in PrintRecord look up.
            this.LoadReportText("GblDocTrackLtr");

            // Report must hold the engine before printing, because PrintRecord and EmailStudent
            // cast it back to the fixed-format engine.
            Report = engine;

            return true;
        }

        /// <summary>
        /// Called before the report records are printed.
        /// </summary>
        /// <returns>Continue processing (true/false).</returns>
        protected override bool PrintingStarting()
        {
            bool retVal = true;

            // Only a notice: more than 4000 rows means PrintRecord will cut the output into
            // several reports.
            if (reportData.Tables["Tbl_A_Demographic"].DefaultView.Count > MaxRecordsPerReport)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.SplitReport", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            if (this.SortOrder == "SSN")
            {
                // Description is an expression column, so it follows its source columns and gives
                // each split a readable first and last label.
                reportData.Tables["Tbl_A_Demographic"].Columns.Add(new DataColumn("Description", Type.GetType("System.String"), "SSNORIG"));
            }
            else
            {
                // Builds "Last, First M." with parts left out when null; NAMEL Smith, NAMEF Ann
                // and NAMEM B give "Smith, Ann B.", while a null NAMEF and NAMEM give just
                // "Smith".
                reportData.Tables["Tbl_A_Demographic"].Columns.Add(new DataColumn("Description", Type.GetType("System.String"), "iif(NAMEL is null, '', NAMEL + iif(NAMEF is not null OR NAMEM is not null, ', ', '')) + iif(NAMEF is null, '', NAMEF) + iif(NAMEM is null, '', ' ' + NAMEM + '.')"));
            }

            return retVal;
        }

        /// <summary>
        /// Copies of each letter per student, read from LETTERSTOPRINT in QueryData.
        /// </summary>
        Int32 lettersToPrint;
        /// <summary>
        /// Letter limit from MAXDOCS; 0 means no limit.
        /// </summary>
        Int32 maxDocs;
        /// <summary>
        /// Header table for the letter currently being laid out.
        /// </summary>
        IFixedFormatReportTable table;
        /// <summary>
        /// Set in QueryData and printed as the school code in the letterhead.
        /// </summary>
        string assumedVendor = String.Empty;

        /// <summary>
        /// Called to print a record in the recordset.
        /// </summary>
        /// <returns>Continue processing (true/false).</returns>
        protected override bool PrintRecord()
        {
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)Report;

            // RecordsPrinted is used as the row index into the sorted student view, so each call
            // renders the next student in sort order.
            DataRowView row = reportData.Tables[2].DefaultView[RecordsPrinted];

            int count = lettersToPrint;
            int x = 1;

            // The formatted full name is used in the address block and, when the name type flag is
            // set, in the greeting.
            string borName = Genlib.FormatName((row["NameF"] == null) ? string.Empty : row["NameF"].ToString(), row["NameM"].ToString(), row["NameL"].ToString(), true);

            //  Print only 1 if email
            if (EmailDestination)
            {
                // Email output sends a single copy, whatever the configured copy count.
                count = 1;
            }

            if (count == 0)
            {
                // A copy count of 0 in the parameters still prints one letter.
                count = 1;
            }

            while (x <= count)
            {
                // x is raised at the start of each pass, so it is 2 during the first copy; the
                // check further down uses this to update the database once per student.
                x++;
                int i = 0;

                this.table = engine.InsertTable(2);
                // Two columns: the student side on the left (width 60, truncated) and the school
                // side on the right (width 99, word wrapped).
                this.table.SetColumnStats(0, 60, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                this.table.SetColumnStats(1, 99, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
                this.table.InsertText(i++, 0, string.Empty);           //  Spacers
                if (!ExcludeHeading)
                { 
                    this.table.MergeCells(i, 0, 2);
                    this.table.SetCellJustification(i, 0, PrintingEnum.Justification.Center);
                    this.table.InsertText(i++, 0, ApplicationObjects.DataDictionary.GetText("B.L.DocumentTrackingLetter"));
                    this.table.MergeCells(i, 0, 2);
                    this.table.SetCellJustification(i, 0, PrintingEnum.Justification.Center);
                    this.table.InsertText(i++, 0, string.Format("{0} {1}", ApplicationObjects.Constants.AwardYear, GetText("B.R.AwardYear", "")));
                }
                else
                {
                    // With the heading left out, two blank rows take the place of the title and
                    // award year rows, so the rows below keep their positions.
                    this.table.InsertText(i++, 0, string.Empty);           //  Spacers
                    this.table.InsertText(i++, 0, string.Empty);
                }
                this.table.InsertText(i++, 0, string.Empty);           //  Spacers
                this.table.InsertText(i++, 0, string.Empty);
                this.table.InsertText(i++, 0, string.Empty);
                this.table.InsertText(i++, 0, string.Empty);
                this.table.InsertText(i++, 0, string.Empty);
                this.table.InsertText(i++, 0, string.Format("{0} {1}", GetText("B.R.Date", ""), Genlib.Now.ToString("MM/dd/yyyy")));
                this.table.InsertText(i++, 1, string.Format("{0} {1}", GetText("B.R.SchCode", ""), this.assumedVendor));
                // Only the first institution row is used for the letterhead.
                this.table.InsertText(i++, 1, reportData.Tables["tbl_A_Institution"].DefaultView[0]["InstName"].ToString());

                // The index is raised only after the second cell, so the student name and the
                // school address share one row.
                this.table.InsertText(i, 0, borName);
                this.table.InsertText(i++, 1, reportData.Tables["tbl_A_Institution"].DefaultView[0]["Address"].ToString());

                string address = row["PADDRESS"] == DBNull.Value ? string.Empty : row["PADDRESS"].ToString();
                string city = row["PCITY"] == DBNull.Value ? string.Empty : row["PCITY"].ToString();
                string state = row["PSTATE"] == DBNull.Value ? string.Empty : row["PSTATE"].ToString();
                string zip = row["PZIP"] == DBNull.Value ? string.Empty : row["PZIP"].ToString();

                // The local address is used only when it was requested and all four local parts
                // are present; otherwise the permanent address is kept, with missing parts as
                // empty strings.
                if (this.Address == "Local" && row["LADDRESS"] != DBNull.Value && row["LCITY"] != DBNull.Value && row["LSTATE"] != DBNull.Value && row["LZIP"] != DBNull.Value)
                {
                    address = row["LADDRESS"].ToString();
                    city = row["LCITY"].ToString();
                    state = row["LSTATE"].ToString();
                    zip = row["LZIP"].ToString();
                }

                this.table.InsertText(i, 0, address);
                this.table.InsertText(i++, 1, string.Format("{0}, {1} {2}", reportData.Tables["tbl_A_Institution"].DefaultView[0]["City"].ToString(), reportData.Tables["tbl_A_Institution"].DefaultView[0]["State"].ToString(), reportData.Tables["tbl_A_Institution"].DefaultView[0]["Zip"].ToString()));
                this.table.InsertText(i++, 0, string.Format("{0}, {1} {2}", city, state, zip));
                if (!EmailDestination)
                {
                    // Shows the ID from its sixth character on, behind "XXXXX"; for a nine-digit
                    // value the last four digits appear. With ExcludeSSN, ten spaces hold the
                    // place instead.
                    string excludeSSN = ExcludeSSN ? "          " : string.Format("XXXXX{0}", row["SSNORIG"].ToString().Substring(5));
                    this.table.InsertText(i++, 1, string.Format("{0} {1} {2} {3}", GetText("B.R.StudID", ""), excludeSSN, row["NameID"].ToString(), row["TRANS"].ToString()));
                }
                this.table.InsertText(i++, 1, string.Empty);

                this.table.WriteToReport();

                bool bDear = false;
                bool bNameType = false;
                string paragraphText = string.Empty;
                // These built-in texts apply only when no DOCTLTR2 or DOCTLTR3 row exists; literal
                // "\n" sequences become real line breaks.
                string docTrackLetterText2 = ApplicationObjects.DataDictionary.GetText("B.L.UDDocTrackLetterText1(2)").Replace("\\n", "\n");
                string docTrackLetterText3 = ApplicationObjects.DataDictionary.GetText("B.L.UDDocTrackLetterText2(2)").Replace("\\n", "\n");
                int lines = 0;

                if (this.reportData.Tables["tbl_A_ReportText"].Rows.Count > 0)
                {
                    foreach (DataRow rows in this.reportData.Tables["tbl_A_ReportText"].Rows)
                    {
                        switch (rows["TYPE"].ToString())
                        {
                            case "DOCTLTR":
                                // The greeting flag decides whether a "Dear" line is printed, and
                                // the name type flag chooses the full name over the first name.
                                bDear = Convert.ToBoolean(rows["greeting"]);
                                bNameType = Convert.ToBoolean(rows["nametype"]);
                                paragraphText = rows["UserDefinedText"].ToString();
                                break;
                            case "DOCTLTR2":
                                // A row that exists but is blank falls back to a different text
                                // key than the default above.
                                docTrackLetterText2 = rows["UserDefinedText"].ToString();
                                if (string.IsNullOrEmpty(docTrackLetterText2))
                                {
                                    docTrackLetterText2 = ApplicationObjects.DataDictionary.GetText("B.L.UDDocTrackLetterText1");
                                }
                                break;
                            case "DOCTLTR3":
                                docTrackLetterText3 = rows["UserDefinedText"].ToString();
                                if (string.IsNullOrEmpty(docTrackLetterText3))
                                {
                                    docTrackLetterText3 = ApplicationObjects.DataDictionary.GetText("B.L.UDDocTrackLetterText2");
                                }
                                break;
                        }
                    }
                }

                // The opening section is padded to 14 lines: the lines each WriteLineWrap reports
                // are subtracted, and NextLine skips whatever is left, so later sections start at
                // the same place on every letter.
                lines = 14;
                if (PrintUDText)
                {
                    if (bDear)
                    {
                        string name = borName;
                        if (!bNameType)
                        {
                            name = (row["NAMEF"] == DBNull.Value) ? string.Empty : row["NAMEF"].ToString();
                        }

                        lines -= engine.WriteLineWrap(string.Format("{0} {1}", GetText("B.R.Dear", ""), name));
                    }

                    // Split is capped at 14 pieces, so any text past the 13th line break stays in
                    // the last piece.
                    foreach (string paragraph in paragraphText.Split(new char[] { '\n' }, 14))
                    {
                        lines -= engine.WriteLineWrap(paragraph);
                    }
                }
                engine.NextLine(lines);

                // The text above the document list gets a fixed 4-line block.
                lines = 4;
                foreach (string paragraph in docTrackLetterText2.Split(new char[] { '\n' }, lines))
                {
                    lines -= engine.WriteLineWrap(paragraph);
                }
                engine.NextLine(lines);

                engine.WriteLine(string.Empty);

                lines = 19;
                // Limits the preloaded tracking rows to the current student.
                this.reportData.Tables["tbl_A_DocTracking"].DefaultView.RowFilter = string.Format("SSNORIG = '{0}'", row["SSNORIG"].ToString());
                foreach (DataRowView trackrow in this.reportData.Tables["tbl_A_DocTracking"].DefaultView)
                {
                    this.reportData.Tables["tbl_A_Document"].DefaultView.RowFilter = string.Format("CODE = '{0}'", trackrow["DOCCODE"].ToString());
                    if (this.reportData.Tables["tbl_A_Document"].DefaultView.Count > 0)
                    {
                        // Prints "M" for status N and "I" for the other status (I), then the
                        // document title; tracking codes with no matching document are skipped and
                        // use no line.
                        engine.WriteLine(string.Format("   {0}  {1}", (trackrow["DOCSTATUS"].ToString() == "N" ? "M" : "I"), this.reportData.Tables["tbl_A_Document"].DefaultView[0]["TITLE"].ToString()));
                        lines--;
                    }
                }
                // Pads the document list to 19 lines so the closing lands in the same place.
                engine.NextLine(lines);

                // When the student has more than 19 open documents, an extra notice line is
                // printed.
                if (this.reportData.Tables["tbl_A_DocTracking"].DefaultView.Count > 19)
                {
                    engine.WriteLine(ApplicationObjects.DataDictionary.GetText("B.L.UDDocTrackLetterText3"));
                }

                engine.WriteLine(string.Empty);

                lines = 2;
                // With the signature excluded, the 2-line block is only padded.
                if (!ExcludeSignature)
                {
                    foreach (string paragraph in docTrackLetterText3.Split(new char[] { '\n' }, lines))
                    {
                        lines -= engine.WriteLineWrap(paragraph);
                    }
                }
                engine.NextLine(lines);

                // True only during the first copy, so extra copies do not raise the letter count
                // again.
                if (x == 2)
                {
                    UpdateDB(row["SSNORIG"].ToString());
                }

                if (EmailDestination)
                {
                    // The first EmailAddress code list entry counts as the primary sender address.
                    DataTable emailaddresses = ApplicationObjects.DataDictionary.GetEntryList("EmailAddress", DataDictionaryEnum.DDElementType.CodeList, "*");
                    string fromEmail = string.Empty;
                    string toEmail = string.Empty;
                    if (emailaddresses.Rows.Count > 0)
                    {
                        fromEmail = emailaddresses.Rows[0]["Value"].ToString();
                    }

                    // Primary sender with an EMAIL value sends to EMAIL; another sender sends to
                    // EMAIL only when EMAIL2 is null; every other case sends to EMAIL2.
                    if ((Email == fromEmail && !DBNull.Value.Equals(row["Email"])) || (Email != fromEmail && DBNull.Value.Equals(row["Email2"])))
                    {
                        toEmail = row["Email"].ToString();
                    }
                    else
                    {
                        toEmail = row["Email2"].ToString();
                    }

                    if (!string.IsNullOrWhiteSpace(toEmail))
                    {
                        this.EmailStudent(toEmail);
                    }

                    // Starts a fresh report after each email, so each attachment holds only one
                    // student's letter.
                    engine.NewReport(1);
                }
                else if (!EmailDestination && RecordsPrinted > 0 && (RecordsPrinted + 1) % MaxRecordsPerReport == 0 && RecordsPrinted < reportData.Tables[2].Rows.Count - 1)
                {
                    //  Split the Output
                    Report.Split(ApplicationObjects.DataDictionary.GetText("B.L.DocumentTrackingLetter"), (string)reportData.Tables["Tbl_A_Demographic"].DefaultView[RecordsPrinted + 1 - MaxRecordsPerReport]["Description"],
                        (string)reportData.Tables["Tbl_A_Demographic"].DefaultView[RecordsPrinted]["Description"], OutputTo, ReportPassword, 1, false);
                }
                else if (RecordsPrinted < reportData.Tables[2].Rows.Count - 1)
                {
                    //  No Split, NextPage on all but last one.
                    engine.NextPage(true, true);
                }
            }

            //  Split needed and is the last one in the recordset.
            if (RecordsPrinted >= reportData.Tables[2].Rows.Count - 1 && Report.IsSplit)
            {
                // Rounds down to the start of the last 4000-row block; for example RecordsPrinted
                // 9499 gives 8000, so the last split is labelled from row 8000 to row 9499.
                int i = RecordsPrinted - (RecordsPrinted % MaxRecordsPerReport);
                Report.Split(ApplicationObjects.DataDictionary.GetText("B.L.DocumentTrackingLetter"), (string)reportData.Tables["Tbl_A_Demographic"].DefaultView[i]["Description"],
                    (string)reportData.Tables["Tbl_A_Demographic"].DefaultView[RecordsPrinted]["Description"], OutputTo, ReportPassword, 1, true);
            }

            // Returns true while the current row is not the last one in the student table, which
            // tells the caller to continue.
            return RecordsPrinted < reportData.Tables[2].Rows.Count - 1;
        }

        /// <summary>
        /// Update SQL for the student.
        /// </summary>
        /// <param name="ssn">Student ID.</param>
        private void UpdateDB(string ssn)
        {
            // Screen previews leave the letter count and mail date unchanged.
            if (!ScreenDestination)
            {
                Guid pid = ApplicationObjects.RecordLock.RegisterProcess();
                if (!this.FromTab)  
                {
                    // The demographic row is locked only for batch runs; runs from the tracking
                    // tab skip the lock.
                    ApplicationObjects.RecordLock.Lock(pid, "tbl_A_Demographic", ssn, true);
                }

                try
                {
                    using (IDbConnection dbc = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        if (dbc != null)
                        {
                            dbc.Open();
                            using (IDbCommand dbcmd = dbc.CreateCommand())
                            {
                                dbcmd.CommandText = "SELECT LETTERCT FROM tbl_A_Demographic WHERE SSNORIG = ?";
                                dbcmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn, DbType.String));
                                object cmdObj = dbcmd.ExecuteScalar();
                                // A null letter count is treated as 0, so the first letter stores
                                // 1.
                                Int32 lettercount = DBNull.Value.Equals(cmdObj) ? 0 : Convert.ToInt32(cmdObj);

                                dbcmd.Parameters.Clear();
                                // LASTMAILDATE is set here, which the DAYSREPRINT filter in
                                // QueryData checks on later runs.
                                dbcmd.CommandText = "UPDATE tbl_A_Demographic set LETTERCT = ?, UPDID = ?, UPDDATETIME = Now(), LASTMAILDATE = Now() WHERE SSNORIG = ?";
                                dbcmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("LETTERCT", lettercount + 1));
                                // UPDID gets the user ID only when the current principal is a
                                // SecurityAccess; otherwise it gets null.
                                dbcmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
                                dbcmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                                dbcmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so printing goes on with the next student.
                    ApplicationObjects.Logger.LogException(ex);
                }

                // The process registration is released whether or not the update succeeded.
                ApplicationObjects.RecordLock.UnregisterProcess(pid);
            }
        }

        /// <summary>
        /// Email the document tracking letter to the student.
        /// </summary>
        /// <param name="emailAddress">Email address.</param>
        private void EmailStudent(string emailAddress)
        {
            try
            {
                #region  Adjusting filename
                // The file goes in the temp folder under the report name, so each student's save
                // reuses the same path.
                string filename = Path.Combine(Path.GetTempPath(), ReportName) + ".pdf";
                ((IFixedFormatReportEngine)Report).Save(filename);
                #endregion
                #region  Trying to email the Letters
                EmailMAPI outlook = new EmailMAPI();
                outlook.AddRecipientTo(emailAddress);
                outlook.AddAttachment(filename);
                // Sends through MAPI with the report name as subject; a failure is logged and does
                // not stop the run.
                outlook.SendMailDirect(ReportName, "See attachment.");
                #endregion
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
            }
        }
        #endregion
    }
}
