/*
 * Prints a seven-section listing of the packaging setup parameters: general settings, academic
 * year profiles with their term definitions, funds with remaining-need award ranges, award
 * methodologies with their fund criteria and remaining-need tables, budgets, user-defined formulas
 * and SAP codes. QueryData reads eleven tables over one connection into the shared reportData data
 * set, gives nine of them a sorted default view, and returns the section count. SetupEngine
 * creates the fixed-format report engine and the first two-column table, and PrintRecord depends
 * on both being in place. PrintRecord prints the section picked by RecordsPrinted, builds its
 * table (with nested tables for fund and methodology details) from the cached views, narrows child
 * views to one parent code at a time with RowFilter, and starts a new page after every section but
 * the last. GetFieldValue turns DBNull cells into caller-supplied defaults.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Data;
    using System.Windows.Forms;



    /// <summary>
    /// Set reports parameters and displays report
    /// </summary>
    public class ListPackagingSetupCtrl : PackagingReportCtrlBase
    {
        /// <summary>
        /// Report / Table instance value
        /// </summary>
        private IFixedFormatReportTable table;

        /// <summary>
        /// Data set holding the tables loaded for the report
        /// </summary>
        private DataSet reportData = new DataSet();

        /// <summary>
        /// Preparation step tasks for report execution Query database engine, loads the report tables and returns the number of report sections
        /// </summary>
        protected override int QueryData()
        {
            // All eleven queries share this one connection, and it is disposed when the using
            // block ends, after every table is loaded into memory. PrintRecord works only from the
            // cached tables and does not query the database again.
            using (IDbConnection dbc = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                dbc.Open();
                // The same command object is reused for every query; only CommandText changes
                // between loads.
                using (IDbCommand dbcmd = dbc.CreateCommand())
                {
                    dbcmd.CommandText = "SELECT NUMAWARD, MAXAWARD, PELLEFCMOD, AWARDLTRTYPE, RESULTSDEFSTATUS, " +
                        "PRIORITY_DATETYPE, USERDEF_DATENAME, HOUSECODE FROM tbl_P_ParmGeneral";
                    // Each DataTable is named after its source table, and PrintRecord looks tables
                    // up by exactly these names, so a rename here has to be matched there.
                    DataTable generalTbl = new DataTable("tbl_P_ParmGeneral");
                    generalTbl.Load(dbcmd.ExecuteReader());
                    // DataSet.Tables.Add throws when a table with the same name is already
                    // present, so a given control instance can only be filled by QueryData once.
                    this.reportData.Tables.Add(generalTbl);

                    dbcmd.CommandText = "SELECT CODE, TITLE, PELLFORMULA, PELL2PERC, EFCLENGTH, DEFAULT FROM " +
                        "tbl_P_Term";
                    DataTable termTbl = new DataTable("tbl_P_Term");
                    termTbl.PrimaryKey = new DataColumn[1] { termTbl.Columns["Code"] };
                    termTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(termTbl);
                    // PrintRecord iterates DefaultView rather than the table, so this sort decides
                    // the printed order of the academic year profiles.
                    termTbl.DefaultView.Sort = "Code";

                    dbcmd.CommandText = "SELECT CODE, SEQUENCE, TERMDESC, ENROLLDESC, PELLPERC, GRANTS, PERKINS, " +
                        "FWS, LOANS, FSEOG, OTHERLOAN FROM tbl_P_TermDefinition";
                    DataTable termdefTbl = new DataTable("tbl_P_TermDefinition");
                    termdefTbl.PrimaryKey = new DataColumn[1] { termdefTbl.Columns["Code"] };
                    termdefTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(termdefTbl);
                    // Sorting by Code and then Sequence means that once section two filters this
                    // view to a single term code, its rows come out in Sequence order.
                    termdefTbl.DefaultView.Sort = "Code, Sequence";

                    dbcmd.CommandText = "SELECT CODE, TITLE, AIDTYPE, QUERY, BEGINBALANCE, ADJTOBALANCE, " +
                        "FUNDAWARD, CURRBALANCE, KEEP_FUND FROM tbl_P_Fund";
                    DataTable fundTbl = new DataTable("tbl_P_Fund");
                    fundTbl.PrimaryKey = new DataColumn[1] { fundTbl.Columns["Code"] };
                    fundTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(fundTbl);
                    // Funds print in Code order in section three.
                    fundTbl.DefaultView.Sort = "Code";

                    dbcmd.CommandText = "SELECT CODE, SEQUENCE, MIN, MAX, AWARD FROM tbl_P_Fund_RemNeed";
                    DataTable fundReTbl = new DataTable("tbl_P_Fund_RemNeed");
                    fundReTbl.PrimaryKey = new DataColumn[1] { fundReTbl.Columns["Code"] };
                    fundReTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(fundReTbl);
                    // After section three filters this view to a single fund code, the
                    // remaining-need rows come out in Sequence order.
                    fundReTbl.DefaultView.Sort = "Code, Sequence";

                    dbcmd.CommandText = "SELECT CODE, TITLE, PRIORITY, USEAMOUNTS, SELF, GIFT, QUERY FROM " +
                        "tbl_P_Methodology";
                    DataTable methTbl = new DataTable("tbl_P_Methodology");
                    methTbl.PrimaryKey = new DataColumn[1] { methTbl.Columns["Code"] };
                    methTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(methTbl);
                    // Methodologies print in Code order in section four.
                    methTbl.DefaultView.Sort = "Code";

                    dbcmd.CommandText = "SELECT FUNDCODE, FUNDPRIORITY, FUNDAWARDMIN, FUNDAWARDMAX, FUNDEFCMIN, " +
                        "FUNDEFCMAX, CODE FROM tbl_P_MethodologyFunds";
                    DataTable methFundTbl = new DataTable("tbl_P_MethodologyFunds");
                    methFundTbl.PrimaryKey = new DataColumn[1] { methFundTbl.Columns["CODE"] };
                    methFundTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(methFundTbl);
                    // Within one methodology, the fund criteria rows print by FUNDPRIORITY and
                    // then by FUNDCODE.
                    methFundTbl.DefaultView.Sort = "CODE, FUNDPRIORITY, FUNDCODE";

                    dbcmd.CommandText = "SELECT CODE, SEQUENCE, FUNDCODE, MIN, MAX, AWARD, ROW FROM " +
                        "tbl_P_Award_RemNeed";
                    DataTable awardReTbl = new DataTable("tbl_P_Award_RemNeed");
                    awardReTbl.PrimaryKey = new DataColumn[1] { awardReTbl.Columns["CODE"] };
                    awardReTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(awardReTbl);
                    // Section four groups these rows under fund code headings by watching for a
                    // change in FUNDCODE, so this sort order decides how the rows fall into
                    // groups.
                    awardReTbl.DefaultView.Sort = "CODE, SEQUENCE, FUNDCODE, ROW";

                    dbcmd.CommandText = "SELECT CODE, TITLE, PRIORITY, QUERY, TUITION, ROOM, BOOKS, TRANSPORTATION, " +
                        "MISCELLANEOUS, USERDEFINED1, USERDEFINED2, USERDEFINED3, USERDEFINED4, USERDEFINED5, " +
                        "USERDEFNAME1, USERDEFNAME2, USERDEFNAME3, USERDEFNAME4, USERDEFNAME5, AMOUNT, LOANFEE, PELLCOA " +
                        "FROM tbl_P_Budget";
                    DataTable budgetTbl = new DataTable("tbl_P_Budget");
                    budgetTbl.Load(dbcmd.ExecuteReader());
                    DataColumn budgetTotalColumn = new DataColumn("budgetTotal");
                    // The computed total adds tuition, loan fee, room, books, transportation,
                    // miscellaneous and the five user-defined amounts, and counts a null cell as
                    // 0. AMOUNT and PELLCOA are not part of it. Example: TUITION 4000, ROOM 2500,
                    // USERDEFINED2 300 and every other cell null gives 6800.
                    budgetTotalColumn.Expression = "IsNull([TUITION],0) " +
                                                    "+ IsNull([LOANFEE], 0) " +
                                                    "+ IsNull([ROOM], 0) " +
                                                    "+ IsNull([BOOKS], 0) " +
                                                    "+ IsNull([TRANSPORTATION], 0) " +
                                                    "+ IsNull([MISCELLANEOUS], 0) " +
                                                    "+ IsNull([USERDEFINED1], 0) " +
                                                    "+ IsNull([USERDEFINED2], 0) " +
                                                    "+ IsNull([USERDEFINED3], 0) " +
                                                    "+ IsNull([USERDEFINED4], 0) " +
                                                    "+ IsNull([USERDEFINED5], 0) ";
                    // The expression column is added after Load, so the query does not have to
                    // supply it, and its value is computed from each row's own cells.
                    budgetTbl.Columns.Add(budgetTotalColumn);
                    this.reportData.Tables.Add(budgetTbl);
                    budgetTbl.DefaultView.Sort = "Code";

                    dbcmd.CommandText = "SELECT TABLE1, FIELD1, OPERAND, TABLE2, FIELD2, CODE FROM " +
                        "tbl_P_UserFormulas";
                    DataTable udfTbl = new DataTable("tbl_P_UserFormulas");
                    // No sort is set here, so section six lists the formulas in the order the
                    // query returned them.
                    udfTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(udfTbl);

                    dbcmd.CommandText = "SELECT SAPCODE, DESCRIPTION, PKGFLAG FROM tbl_P_SAP";
                    DataTable sapTbl = new DataTable("tbl_P_SAP");
                    sapTbl.PrimaryKey = new DataColumn[1] { sapTbl.Columns["SAPCode"] };
                    sapTbl.Load(dbcmd.ExecuteReader());
                    this.reportData.Tables.Add(sapTbl);
                    // SAP codes print in SAPCode order in section seven, numbered 1, 2, 3 and so
                    // on by a counter in PrintRecord.
                    sapTbl.DefaultView.Sort = "SAPCode";
                }
            }

            // Seven is the section count and matches the seven cases in PrintRecord's switch and
            // its final RecordsPrinted < 7 test.
            return 7;
        }

        /// <summary>
        /// Initialize the report for printing.
        /// </summary>
        protected override bool SetupEngine()
        {
            // The factory result is cast to the fixed-format engine interface because the table
            // and page calls used below are only available on that interface.
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            // The header uses the application's product name and a title read from the data
            // dictionary, with both subtitle arguments left empty.
            engine.InitStandardHeader(Application.ProductName, ApplicationObjects.DataDictionary.GetText("P.L.ListPackagingSetup(1)"), string.Empty, string.Empty, true);
            this.LoadReportText("PkgListPackagingSetup");
            // Every section in PrintRecord casts Report back to IFixedFormatReportEngine, so this
            // assignment has to be made before any section is printed.
            this.Report = engine;
            engine.WriteLine(string.Empty);

            // This two-column table is the one section one fills. It is created here rather than
            // in PrintRecord, and case 1 reads its RowCount directly.
            this.table = engine.InsertTable(2);
            // Labels go left-aligned into the 70-wide column 0, values right-aligned into the
            // 26-wide column 1, and both columns use Truncate wrapping.
            this.table.SetColumnStats(0, 70, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
            this.table.SetColumnStats(1, 26, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.Truncate);
            return true;           
        }

        /// <summary>
        /// print the record based on the current report
        /// </summary>
        protected override bool PrintRecord()
        {
            // Rows are appended after any the current table already has. Sections two to seven
            // replace the table and re-read r before they write anything.
            int r = this.table.RowCount;
            // RecordsPrinted picks the section. There is no default case, so a value outside 1 to
            // 7 prints nothing and goes straight to the return.
            switch (this.RecordsPrinted)
            {
                case 1:
                    this.table.InsertText(r++, 0, GetText("P.R.SYSTEM", string.Empty));
                    this.table.InsertText(r++, 0, string.Empty);

                    // Only the first row of the general parameters view is printed. An empty table
                    // falls through to the else branch, which prints fixed values.
                    if (this.reportData.Tables["tbl_P_ParmGeneral"].DefaultView.Count > 0)
                    {
                        DataRowView row = this.reportData.Tables["tbl_P_ParmGeneral"].DefaultView[0];
                        // In each label/value pair the label goes to (r, 0) without advancing, and
                        // the value goes to (r++, 1), so both share one row. An empty row then
                        // separates one pair from the next.
                        this.table.InsertText(r, 0, GetText("P.R.TotalNumberAwards", string.Empty));
                        // A null NUMAWARD prints as 2. Any other value prints as its own text.
                        this.table.InsertText(r++, 1, row["NUMAWARD"] == DBNull.Value ? "2" : row["NUMAWARD"].ToString());
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.MaxNumberAwards", string.Empty));
                        this.table.InsertText(r++, 1, row["MAXAWARD"] == DBNull.Value ? "3" : row["MAXAWARD"].ToString());
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.AwardType", string.Empty));
                        // A null cell or any code other than "O" prints "Notification", and "O"
                        // alone prints "Offer". Example: "N" gives "Notification". The comparison
                        // is case-sensitive, so "o" also gives "Notification".
                        this.table.InsertText(r++, 1, row["AWARDLTRTYPE"] == DBNull.Value ? "Notification" : row["AWARDLTRTYPE"].ToString() == "O" ? "Offer" : "Notification");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.AllowPellModified", string.Empty));
                        // A null cell prints YES. Otherwise Convert.ToBoolean decides, so a
                        // numeric 0 gives NO and any other number gives YES.
                        this.table.InsertText(r++, 1, row["PELLEFCMOD"] == DBNull.Value ? "YES" : Convert.ToBoolean(row["PELLEFCMOD"]) ? "YES" : "NO");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.PkgResultsStatus", string.Empty));
                        // Same pattern as the award type: "O" prints "Offered", and null or any
                        // other code prints "Accepted".
                        this.table.InsertText(r++, 1, row["RESULTSDEFSTATUS"] == DBNull.Value ? "Accepted" : row["RESULTSDEFSTATUS"].ToString() == "O" ? "Offered" : "Accepted");
                        this.table.InsertText(r++, 0, string.Empty);
                        // Starts at "P", which is what a null cell prints. The codes "A", "P" and
                        // "R" print unchanged, and any other non-null value prints "U". Example:
                        // "X" or a lowercase "a" both give "U", because the comparisons are exact.
                        string priorityDateType = "P";
                        if (row["PRIORITY_DATETYPE"] != DBNull.Value)
                        {
                            if (row["PRIORITY_DATETYPE"].ToString() == "A")
                            {
                                priorityDateType = "A";
                            }
                            else if (row["PRIORITY_DATETYPE"].ToString() == "P")
                            {
                                priorityDateType = "P";
                            }
                            else if (row["PRIORITY_DATETYPE"].ToString() == "R")
                            {
                                priorityDateType = "R";
                            }
                            else
                            {
                                priorityDateType = "U";
                            }
                        }

                        this.table.InsertText(r, 0, GetText("P.R.PriorityDateType", string.Empty));
                        this.table.InsertText(r++, 1, priorityDateType);
                        this.table.InsertText(r++, 0, string.Empty);
                        // Two empty rows follow the priority date type and the user-defined date
                        // name, where the other pairs get one.
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.UserDefinedDateName", string.Empty));
                        // A null date name prints as an empty cell.
                        this.table.InsertText(r++, 1, row["USERDEF_DATENAME"] == DBNull.Value ? string.Empty : row["USERDEF_DATENAME"].ToString());
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.DefaultHousingPlans", string.Empty));
                        // HOUSECODE falls back to "2" both for a null cell and for an empty
                        // string. A value made only of spaces is not empty, so it prints as it is.
                        this.table.InsertText(r++, 1, row["HOUSECODE"] == DBNull.Value ? "2" : string.IsNullOrEmpty(row["HOUSECODE"].ToString()) ? "2" : row["HOUSECODE"].ToString());
                        this.table.InsertText(r++, 0, string.Empty);
                    }
                    else
                    {
                        // If no data shown from database then load with these initial values
                        this.table.InsertText(r, 0, GetText("P.R.TotalNumberAwards", string.Empty));
                        // Each value here is the same fallback the branch above uses for a null
                        // cell, so an empty parameters table prints the same as a row of nulls.
                        this.table.InsertText(r++, 1, "2");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.MaxNumberAwards", string.Empty));
                        this.table.InsertText(r++, 1, "3");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.AwardType", string.Empty));
                        this.table.InsertText(r++, 1, "Notification");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.AllowPellModified", string.Empty));
                        this.table.InsertText(r++, 1, "YES");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.PkgResultsStatus", string.Empty));
                        this.table.InsertText(r++, 1, "Accepted");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.PriorityDateType", string.Empty));
                        this.table.InsertText(r++, 1, "P");
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.UserDefinedDateName", string.Empty));
                        this.table.InsertText(r++, 1, string.Empty);
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.InsertText(r, 0, GetText("P.R.DefaultHousingPlans", string.Empty));
                        this.table.InsertText(r++, 1, "2");
                        this.table.InsertText(r++, 0, string.Empty);
                    }
                    
                    // Sections one to six each end the same way: the table is written, a new page
                    // is started and an empty line is written, so the next section begins on its
                    // own page.
                    this.table.WriteToReport();
                    ((IFixedFormatReportEngine)this.Report).NextPage(true, true);
                    ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);

                    break;
                case 2:
                    // The section-one table has already been written, so this.table is now
                    // reassigned to a new three-column table for the academic year profiles.
                    this.table = ((IFixedFormatReportEngine)this.Report).InsertTable(3);
                    this.table.SetColumnStats(0, 34, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(1, 22, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(2, 30, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    // r restarts from the new table's row count, because the value left over from
                    // section one belonged to the previous table.
                    r = this.table.RowCount;

                    if (this.reportData.Tables["tbl_P_Term"].DefaultView.Count > 0)
                    {
                        // The view is sorted by Code, so profiles print in code order, and each
                        // profile repeats the section heading above its own block.
                        foreach (DataRowView acadrow in this.reportData.Tables["tbl_P_Term"].DefaultView)
                        {
                            this.table.InsertText(r++, 0, GetText("P.R.ACADEMICYEARPROFILE", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, GetText("P.R.Code", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(acadrow["Code"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Default", string.Empty));
                            // A null Default cell gives false and prints NO. A non-null cell has
                            // to hold a boxed bool, because GetFieldValue unboxes it to the
                            // requested type.
                            this.table.InsertText(r++, 1, this.GetFieldValue(acadrow["Default"], false) ? "YES" : "NO");
                            this.table.InsertText(r, 0, GetText("P.R.Title", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(acadrow["Title"], string.Empty));
                            // This starting text is overwritten by every branch of the switch
                            // below.
                            string pellFormula = "Correspondence with terms";
                            // A null PellFormula cell becomes -1, which the switch turns into an
                            // empty cell.
                            int pellformulacode = this.GetFieldValue(acadrow["PellFormula"], -1);
                            switch (pellformulacode)
                            {
                                case -1:
                                    pellFormula = string.Empty;
                                    break;
                                case 1:
                                    pellFormula = "Standard Term, 30 weeks or more";
                                    break;
                                case 2:
                                    pellFormula = "Standard Term, less than 30 weeks";
                                    break;
                                case 3:
                                    pellFormula = "Any term-based Credit-hour programs";
                                    break;
                                case 4:
                                    pellFormula = "Clock-hour and Credit-hour programs without terms";
                                    break;
                                case 5:
                                    pellFormula = "Correspondence without terms";
                                    break;
                                // Any code other than -1 and 1 to 5, for example 0 or 6, prints
                                // "Correspondence with terms".
                                default:
                                    pellFormula = "Correspondence with terms";
                                    break;
                            }

                            this.table.InsertText(r, 0, GetText("P.R.PellGrantFormula", string.Empty));
                            this.table.InsertText(r++, 1, pellFormula);
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, GetText("P.R.ProgramProrationPercent", string.Empty));
                            // The proration percent goes into column 2 with two decimals and a
                            // percent sign, leaving column 1 empty. Example: 12.5 prints "12.50
                            // %", and a null cell prints "0.00 %".
                            this.table.InsertText(r++, 2, string.Format("{0} %", this.GetFieldValue(acadrow["PELL2PERC"], 0.00).ToString("0.00")));
                            this.table.InsertText(r, 0, GetText("P.R.EFCProgramLength", string.Empty));
                            // The (short)0 default makes GetFieldValue unbox to Int16, so the cell
                            // must hold a short value for the cast to succeed.
                            this.table.InsertText(r++, 2, this.GetFieldValue(acadrow["EFCLENGTH"], (short)0).ToString());
                            this.table.InsertText(r++, 0, string.Empty);
                            // The term and enrollment lines are laid out as fixed-width text in a
                            // row merged from column 0, with string.Format padding doing the
                            // alignment instead of table columns.
                            this.table.MergeCells(r, 0, 2);
                            // The Term label is left-aligned and padded to 12 characters, and the
                            // enrollment label to 70. string.Format pads but does not shorten, so
                            // a label longer than 12 characters pushes the text after it to the
                            // right.
                            this.table.InsertText(r++, 0, string.Format("{0,-12}{1,-70}", GetText("P.R.Term", string.Empty), GetText("P.R.EnrollmentStatus", string.Empty)));
                            this.table.MergeCells(r, 0, 2);
                            // The dashes under each heading are as long as that heading's label
                            // text, so the rule follows whatever text GetText returns for the
                            // current language.
                            this.table.InsertText(r++, 0, string.Format("{0,-12}{1,-70}", new string('-', GetText("P.R.Term", string.Empty).Length), new string('-', GetText("P.R.EnrollmentStatus", string.Empty).Length)));
                            this.table.MergeCells(r, 0, 2);
                            // Seven percentage headings follow a 7-space indent, each left-aligned
                            // in its own width. The order Pell, FSEOG, Grants, Perkins, WS, Sub,
                            // Other matches the value order of the term rows below.
                            this.table.InsertText(r++, 0, string.Format("{0}{1,-8}{2,-9}{3,-10}{4,-11} {5,-8}{6,-12}{7,-13}", new string(' ', 7), GetText("P.R.PellPercent", string.Empty), GetText("P.R.FSEOGPercent", string.Empty), GetText("P.R.GrantsPercent", string.Empty), GetText("P.R.PerkinsPercent", string.Empty), GetText("P.R.WSPercent", string.Empty), GetText("P.R.SubPercent", string.Empty), GetText("P.R.OtherPercent", string.Empty)));
                            this.table.MergeCells(r, 0, 2);
                            this.table.InsertText(r++, 0, string.Format("{0}{1,-8}{2,-9}{3,-10}{4,-11}{5,-8}{6,-12} {7,-13}", new string(' ', 7), new string('-', GetText("P.R.PellPercent", string.Empty).Length), new string('-', GetText("P.R.FSEOGPercent", string.Empty).Length), new string('-', GetText("P.R.GrantsPercent", string.Empty).Length), new string('-', GetText("P.R.PerkinsPercent", string.Empty).Length), new string('-', GetText("P.R.WSPercent", string.Empty).Length + 2), new string('-', GetText("P.R.SubPercent", string.Empty).Length + 1), new string('-', GetText("P.R.OtherPercent", string.Empty).Length)));

                            // This narrows the term-definition view to the current profile's code.
                            // Example: code AY1 gives the filter Code = 'AY1'. Because the view is
                            // sorted by Code and Sequence, that term's rows come out in Sequence
                            // order, and the filter stays on the view after the loop ends.
                            this.reportData.Tables["tbl_P_TermDefinition"].DefaultView.RowFilter = string.Format("Code = '{0}'", acadrow["Code"]);
                            foreach (DataRowView termrow in this.reportData.Tables["tbl_P_TermDefinition"].DefaultView)
                            {
                                this.table.MergeCells(r, 0, 2);
                                // Each term definition first prints its term and enrollment
                                // descriptions on one merged line, using the same 12/70 padding as
                                // the headings.
                                this.table.InsertText(r++, 0, string.Format("{0,-12}{1,-70}", this.GetFieldValue(termrow["TermDesc"], string.Empty), this.GetFieldValue(termrow["EnrollDesc"], string.Empty)));
                                this.table.MergeCells(r, 0, 2);
                                // The seven percentages are right-aligned in widths 6, 9, 10, 11,
                                // 8, 13 and 14 after the 7-space indent, and each double uses its
                                // default ToString. Example: 50 prints "50", 12.5 prints "12.5",
                                // and a null cell prints "0".
                                this.table.InsertText(r++, 0, string.Format("{0}{1,6}{2,9}{3,10}{4,11}{5,8}{6,13}{7,14}", new string(' ', 7), this.GetFieldValue(termrow["PellPerc"], 0.00), this.GetFieldValue(termrow["FSEOG"], 0.00), this.GetFieldValue(termrow["Grants"], 0.00), this.GetFieldValue(termrow["Perkins"], 0.00), this.GetFieldValue(termrow["FWS"], 0.00), this.GetFieldValue(termrow["Loans"], 0.00), this.GetFieldValue(termrow["OtherLoan"], 0.00)));
                            }

                            // Skipping a row leaves an empty line between one profile's block and
                            // the next.
                            r++;
                        }
                    }
                    else
                    {
                        // With no profiles at all, the section prints its heading, an empty row
                        // and a data-dictionary message in a row merged across the columns.
                        this.table.InsertText(r++, 0, GetText("P.R.ACADEMICYEARPROFILE", string.Empty));
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.MergeCells(r, 0, 2);
                        this.table.InsertText(r++, 0, ApplicationObjects.DataDictionary.GetText("P.M.NoSetupParamsAcademicYearProf(2)"));
                    }

                    this.table.WriteToReport();
                    ((IFixedFormatReportEngine)this.Report).NextPage(true, true);
                    ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);

                    break;
                case 3:
                    // Section three's table has a 30-wide label column and a 66-wide value column.
                    this.table = ((IFixedFormatReportEngine)this.Report).InsertTable(2);
                    this.table.SetColumnStats(0, 30, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(1, 66, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    r = this.table.RowCount;
                    if (this.reportData.Tables["tbl_P_Fund"].DefaultView.Count > 0)
                    {
                        foreach (DataRowView fundrow in this.reportData.Tables["tbl_P_Fund"].DefaultView)
                        {
                            // Each fund starts with the section heading, followed by its code,
                            // description, aid type, criteria query and the keep-fund flag.
                            this.table.InsertText(r++, 0, GetText("P.R.FUNDMAINT", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, GetText("P.R.FundCode:", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(fundrow["Code"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.FundDescript", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(fundrow["Title"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.AidType", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(fundrow["AidType"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Criteria", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(fundrow["Query"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.DoNotRemoveIfUnpackaged", string.Empty));
                            // A null KEEP_FUND prints NO. Any other cell must hold a bool.
                            this.table.InsertText(r++, 1, this.GetFieldValue(fundrow["KEEP_FUND"], false) ? "YES" : "NO");
                            this.table.InsertText(r++, 0, string.Empty);
                            // The current outer row is merged across both columns right before the
                            // four-column balance table is created inside this.table.
                            this.table.MergeCells(r, 0, 1);
                            IFixedFormatReportTable subtable = this.table.InsertTable(4);
                            subtable.SetColumnStats(0, 17, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(1, 31, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(2, 13, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(3, 15, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                            // From here r counts rows of the nested balance table, so its row
                            // indexes start from that table's own count.
                            r = subtable.RowCount;
                            subtable.InsertText(r, 0, GetText("P.R.BeginBal", string.Empty));
                            subtable.InsertText(r, 1, GetText("P.R.AdjToBegBal", string.Empty));
                            subtable.InsertText(r, 2, GetText("P.R.FundsAward", string.Empty));
                            subtable.InsertText(r++, 3, GetText("P.R.CurrBal", string.Empty));
                            subtable.InsertSeparatorLine(r++);
                            // The balances are read as int and printed as whole-currency text.
                            // Example: 1500 prints "$1,500" under an en-US culture, and a null
                            // cell prints "$0".
                            subtable.InsertText(r, 0, this.GetFieldValue(fundrow["BeginBalance"], 0).ToString("C0"));
                            subtable.InsertText(r, 1, this.GetFieldValue(fundrow["AdjToBalance"], 0).ToString("C0"));
                            subtable.InsertText(r, 2, this.GetFieldValue(fundrow["FundAward"], 0).ToString("C0"));
                            subtable.InsertText(r++, 3, this.GetFieldValue(fundrow["CurrBalance"], 0).ToString("C0"));

                            subtable.InsertText(r++, 0, string.Empty);
                            // The balance table is written before any more outer rows are added.
                            subtable.WriteToReport();

                            // r is read again from the outer table because it has been counting
                            // rows of the nested table.
                            r = this.table.RowCount;
                            this.table.InsertText(r++, 0, GetText("P.R.AwardBasedOnRemNeed", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r++, 0, string.Format("{0} = {1}", GetText("P.R.FundCode", string.Empty), this.GetFieldValue(fundrow["Code"], string.Empty)));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.MergeCells(r, 0, 1);
                            // A second nested table holds the fund's remaining-need rows, with #,
                            // Min, Max and Award columns.
                            IFixedFormatReportTable subtable2 = this.table.InsertTable(4);
                            subtable2.SetColumnStats(0, 3, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.Truncate);
                            subtable2.SetColumnStats(1, 11, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                            subtable2.SetColumnStats(2, 11, PrintingEnum.Justification.Right, 10, PrintingEnum.WrappingMode.Truncate);
                            subtable2.SetColumnStats(3, 11, PrintingEnum.Justification.Right, 10, PrintingEnum.WrappingMode.Truncate);
                            // The column headings go into row 0 of the new nested table and are
                            // centred, with a separator line under them.
                            r = 0;
                            subtable2.SetCellJustification(r, 0, PrintingEnum.Justification.Center);
                            subtable2.InsertText(r, 0, GetText("P.R.PoundSign", string.Empty));
                            subtable2.SetCellJustification(r, 1, PrintingEnum.Justification.Center);
                            subtable2.InsertText(r, 1, GetText("P.R.Min", string.Empty));
                            subtable2.SetCellJustification(r, 2, PrintingEnum.Justification.Center);
                            subtable2.InsertText(r, 2, GetText("P.R.Max", string.Empty));
                            subtable2.SetCellJustification(r, 3, PrintingEnum.Justification.Center);
                            subtable2.InsertText(r++, 3, GetText("P.R.Award", string.Empty));
                            subtable2.InsertSeparatorLine(r++);
                            // The remaining-need view is narrowed to this fund's code and comes
                            // out in Sequence order. A fund with no such rows prints only the
                            // headings and the separator.
                            this.reportData.Tables["tbl_P_Fund_RemNeed"].DefaultView.RowFilter = string.Format("code = '{0}'", fundrow["Code"].ToString());
                            foreach (DataRowView drow in this.reportData.Tables["tbl_P_Fund_RemNeed"].DefaultView)
                            {
                                subtable2.InsertText(r, 0, this.GetFieldValue(drow["Sequence"], 0).ToString());
                                subtable2.InsertText(r, 1, this.GetFieldValue(drow["Min"], 0).ToString("C0"));
                                subtable2.InsertText(r, 2, this.GetFieldValue(drow["Max"], 0).ToString("C0"));
                                subtable2.InsertText(r++, 3, this.GetFieldValue(drow["Award"], 0).ToString("C0"));
                            }

                            subtable2.WriteToReport();
                            // Adding 1 to the outer row count leaves an empty row before the next
                            // fund's heading.
                            r = this.table.RowCount + 1;
                        }
                    }
                    else
                    {
                        // With no funds at all, the section prints its heading, an empty row and a
                        // data-dictionary message across both columns.
                        this.table.InsertText(r++, 0, GetText("P.R.FUNDMAINT", string.Empty));
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.MergeCells(r, 0, 1);
                        this.table.InsertText(r++, 0, ApplicationObjects.DataDictionary.GetText("P.M.NoSetupParamsFunMaint(2)"));
                    }

                    this.table.WriteToReport();
                    ((IFixedFormatReportEngine)this.Report).NextPage(true, true);
                    ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);

                    break;
                case 4:
                    // Section four's table has a 40-wide label column and a 56-wide value column.
                    this.table = ((IFixedFormatReportEngine)this.Report).InsertTable(2);
                    this.table.SetColumnStats(0, 40, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(1, 56, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    if (this.reportData.Tables["tbl_P_Methodology"].DefaultView.Count > 0)
                    {
                        foreach (DataRowView methrow in this.reportData.Tables["tbl_P_Methodology"].DefaultView)
                        {
                            // r is re-read at the top of every methodology, because the nested
                            // tables from the previous one have changed where the outer table
                            // continues.
                            r = this.table.RowCount;
                            this.table.InsertText(r++, 0, GetText("P.R.AWARDMETH", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, GetText("P.R.Code", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(methrow["Code"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Title", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(methrow["Title"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Priority", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(methrow["Priority"], (short)0).ToString());
                            this.table.InsertText(r, 0, GetText("P.R.UseDollars", string.Empty));
                            // USEAMOUNTS drives both the dollars row and the percents row, with
                            // opposite answers. true prints dollars YES and percents NO. A null
                            // cell is read as false, so it prints dollars NO and percents YES.
                            this.table.InsertText(r++, 1, this.GetFieldValue(methrow["USEAMOUNTS"], false) ? "YES" : "NO");
                            this.table.InsertText(r, 0, GetText("P.R.UsePercents", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(methrow["USEAMOUNTS"], false) ? "NO" : "YES");
                            this.table.InsertText(r, 0, GetText("P.R.SelfMax", string.Empty));
                            // The SELF and GIFT maximums are read as int and printed with a
                            // literal ".00" after them. Example: 75 prints "75.00". The cell must
                            // hold an Int32 for the unboxing to succeed.
                            this.table.InsertText(r++, 1, string.Format("{0}.00", this.GetFieldValue(methrow["SELF"], 0)));
                            this.table.InsertText(r, 0, GetText("P.R.GiftMax", string.Empty));
                            this.table.InsertText(r++, 1, string.Format("{0}.00", this.GetFieldValue(methrow["GIFT"], 0)));
                            this.table.InsertText(r, 0, GetText("P.R.Criteria", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(methrow["Query"], string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.MergeCells(r, 0, 1);
                            // A nested six-column table lists the methodology's fund criteria:
                            // fund code, priority, school minimum and maximum, and EFC minimum and
                            // maximum.
                            IFixedFormatReportTable subtable = this.table.InsertTable(6);
                            subtable.SetColumnStats(0, 9, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(1, 13, PrintingEnum.Justification.Right, 5, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(2, 10, PrintingEnum.Justification.Right, 5, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(3, 10, PrintingEnum.Justification.Right, 5, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(4, 7, PrintingEnum.Justification.Right, 5, PrintingEnum.WrappingMode.Truncate);
                            subtable.SetColumnStats(5, 7, PrintingEnum.Justification.Right, 5, PrintingEnum.WrappingMode.Truncate);
                            r = subtable.RowCount;
                            subtable.InsertText(r, 0, GetText("P.R.FundCode", string.Empty));
                            subtable.InsertText(r, 1, GetText("P.R.FundPriority", string.Empty));
                            subtable.InsertText(r, 2, GetText("P.R.SchoolMin", string.Empty));
                            subtable.InsertText(r, 3, GetText("P.R.SchoolMax", string.Empty));
                            subtable.InsertText(r, 4, GetText("P.R.MinEFC", string.Empty));
                            subtable.InsertText(r++, 5, GetText("P.R.MaxEFC", string.Empty));
                            subtable.InsertSeparatorLine(r++);
                            // An empty row sits between the separator and the first fund criteria
                            // row.
                            subtable.InsertText(r++, 0, string.Empty);
                            // The fund criteria view is narrowed to this methodology's code. Its
                            // sort then lists the funds by priority, and by fund code within the
                            // same priority.
                            this.reportData.Tables["tbl_P_MethodologyFunds"].DefaultView.RowFilter = string.Format("code = '{0}'", methrow["Code"].ToString());
                            foreach (DataRowView dr in this.reportData.Tables["tbl_P_MethodologyFunds"].DefaultView)
                            {
                                subtable.InsertText(r, 0, this.GetFieldValue(dr["FUNDCODE"], string.Empty));
                                // N0 prints whole numbers with group separators. Example: 12000
                                // prints "12,000" under an en-US culture. FUNDPRIORITY is unboxed
                                // as short, and the other columns as int.
                                subtable.InsertText(r, 1, this.GetFieldValue(dr["FUNDPRIORITY"], (short)0).ToString("N0"));
                                subtable.InsertText(r, 2, this.GetFieldValue(dr["FUNDAWARDMIN"], 0).ToString("N0"));
                                subtable.InsertText(r, 3, this.GetFieldValue(dr["FUNDAWARDMAX"], 0).ToString("N0"));
                                subtable.InsertText(r, 4, this.GetFieldValue(dr["FUNDEFCMIN"], 0).ToString("N0"));
                                subtable.InsertText(r++, 5, this.GetFieldValue(dr["FUNDEFCMAX"], 0).ToString("N0"));
                            }

                            subtable.InsertText(r++, 0, string.Empty);
                            subtable.WriteToReport();
                            // The award remaining-need view is narrowed to this methodology's
                            // code. A null code goes through GetFieldValue as an empty string,
                            // which gives the filter code = ''.
                            this.reportData.Tables["tbl_P_Award_RemNeed"].DefaultView.RowFilter = string.Format("code = '{0}'", this.GetFieldValue(methrow["Code"], string.Empty));
                            // Both the heading and the nested table are printed only when matching
                            // rows exist. Unlike the other sections, this part prints no message
                            // when there are none.
                            if (this.reportData.Tables["tbl_P_Award_RemNeed"].DefaultView.Count > 0)
                            {
                                r = this.table.RowCount;
                                this.table.InsertText(r++, 0, string.Format("{0} {1}", GetText("P.R.AwardBasedRemNeedAmount", string.Empty), this.GetFieldValue(methrow["Code"], string.Empty)));
                                // r has already moved past the heading row, so r - 1 refers to the
                                // row just written.
                                this.table.SetCellJustification(r - 1, 0, PrintingEnum.Justification.Left);
                                this.table.MergeCells(r, 0, 1);
                                IFixedFormatReportTable subtable2 = this.table.InsertTable(4);
                                subtable2.SetColumnStats(0, 3, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.Truncate);
                                subtable2.SetColumnStats(1, 11, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                                subtable2.SetColumnStats(2, 11, PrintingEnum.Justification.Right, 10, PrintingEnum.WrappingMode.Truncate);
                                subtable2.SetColumnStats(3, 11, PrintingEnum.Justification.Right, 10, PrintingEnum.WrappingMode.Truncate);
                                r = subtable2.RowCount;
                                // Holds the fund code of the group being printed, so that a new
                                // heading block starts only when the code changes.
                                string currentFundCode = string.Empty;
                                foreach (DataRowView drow in this.reportData.Tables["tbl_P_Award_RemNeed"].DefaultView)
                                {
                                    // A heading block starts when a row's fund code differs from
                                    // the previous row's, or when no code has been recorded yet.
                                    // Example: fund codes in view order A, A, B give two blocks. A
                                    // row with an empty fund code leaves the tracker empty, so the
                                    // next row also gets its own heading block.
                                    if (string.IsNullOrEmpty(currentFundCode) || currentFundCode != this.GetFieldValue(drow["FUNDCODE"], string.Empty))
                                    {
                                        currentFundCode = drow["FUNDCODE"].ToString();
                                        subtable2.InsertText(r++, 0, string.Empty);
                                        subtable2.SetCellJustification(r, 0, PrintingEnum.Justification.Left);
                                        subtable2.InsertText(r++, 0, string.Format("{0} = {1}", GetText("P.R.FundCode", string.Empty), currentFundCode));
                                        subtable2.InsertText(r++, 0, string.Empty);
                                        subtable2.SetCellJustification(r, 0, PrintingEnum.Justification.Center);
                                        subtable2.InsertText(r, 0, GetText("P.R.PoundSign", string.Empty));
                                        subtable2.SetCellJustification(r, 1, PrintingEnum.Justification.Center);
                                        subtable2.InsertText(r, 1, GetText("P.R.Min", string.Empty));
                                        subtable2.SetCellJustification(r, 2, PrintingEnum.Justification.Center);
                                        subtable2.InsertText(r, 2, GetText("P.R.Max", string.Empty));
                                        subtable2.SetCellJustification(r, 3, PrintingEnum.Justification.Center);
                                        subtable2.InsertText(r++, 3, GetText("P.R.Award", string.Empty));
                                        subtable2.InsertSeparatorLine(r++);
                                    }

                                    // The ROW value fills the "#" column, and the MIN, MAX and
                                    // AWARD amounts are printed as whole currency.
                                    subtable2.InsertText(r, 0, this.GetFieldValue(drow["ROW"], 0).ToString());
                                    subtable2.InsertText(r, 1, this.GetFieldValue(drow["MIN"], 0).ToString("C0"));
                                    subtable2.InsertText(r, 2, this.GetFieldValue(drow["MAX"], 0).ToString("C0"));
                                    subtable2.InsertText(r++, 3, this.GetFieldValue(drow["AWARD"], 0).ToString("C0"));
                                }

                                subtable2.InsertText(r++, 0, string.Empty);
                                subtable2.WriteToReport();
                            }
                        }
                    }
                    else
                    {
                        r = this.table.RowCount;
                        this.table.InsertText(r++, 0, GetText("P.R.AWARDMETH", string.Empty));
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.MergeCells(r, 0, 1);
                        this.table.InsertText(r++, 0, ApplicationObjects.DataDictionary.GetText("P.M.NoSetupParamsAwardMeth(2)"));
                    }

                    this.table.WriteToReport();
                    ((IFixedFormatReportEngine)this.Report).NextPage(true, true);
                    ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);

                    break;
                case 5:
                    // Section five's table has a 33-wide label column, a 7-wide middle column and
                    // a 32-wide right-aligned amount column.
                    this.table = ((IFixedFormatReportEngine)this.Report).InsertTable(3);
                    this.table.SetColumnStats(0, 33, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(2, 32, PrintingEnum.Justification.Right, 0, PrintingEnum.WrappingMode.Truncate);
                    r = this.table.RowCount;
                    if (this.reportData.Tables["tbl_P_Budget"].DefaultView.Count > 0)
                    {
                        foreach (DataRowView buddatarow in this.reportData.Tables["tbl_P_Budget"].DefaultView)
                        {
                            r = this.table.RowCount;
                            this.table.InsertText(r++, 0, GetText("P.R.BUDGET", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            // The code, title, priority and criteria rows call MergeCells from
                            // column 1 before their values go into that column. The Pell COA row
                            // below is not merged and right-justifies its amount in column 1
                            // instead.
                            this.table.MergeCells(r, 1, 1);
                            this.table.InsertText(r, 0, GetText("P.R.BudgetCode", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(buddatarow["Code"], string.Empty));
                            this.table.MergeCells(r, 1, 1);
                            this.table.InsertText(r, 0, GetText("P.R.Title", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(buddatarow["Title"], string.Empty));
                            this.table.MergeCells(r, 1, 1);
                            this.table.InsertText(r, 0, GetText("P.R.Priority", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(buddatarow["Priority"], (short)0).ToString());
                            this.table.MergeCells(r, 1, 1);
                            this.table.InsertText(r, 0, GetText("P.R.Criteria", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(buddatarow["Query"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.PellCOA", string.Empty));
                            this.table.SetCellJustification(r, 1, PrintingEnum.Justification.Right);
                            this.table.InsertText(r++, 1, this.GetFieldValue(buddatarow["PELLCOA"], 0).ToString("C0"));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, GetText("P.R.TuitionAndFees", string.Empty));
                            // The cost items print their amounts in the right-aligned column 2 as
                            // whole currency, and a null cell prints "$0".
                            this.table.InsertText(r++, 2, this.GetFieldValue(buddatarow["TUITION"], 0).ToString("C0"));
                            this.table.InsertText(r, 0, GetText("P.R.LoanFees", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(buddatarow["LOANFEE"], 0).ToString("C0"));
                            this.table.InsertText(r, 0, GetText("P.R.RoomBoard", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(buddatarow["ROOM"], 0).ToString("C0"));
                            this.table.InsertText(r, 0, GetText("P.R.BooksSupplies", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(buddatarow["BOOKS"], 0).ToString("C0"));
                            this.table.InsertText(r, 0, GetText("P.R.Transport", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(buddatarow["TRANSPORTATION"], 0).ToString("C0"));
                            this.table.InsertText(r, 0, GetText("P.R.Misc", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(buddatarow["MISCELLANEOUS"], 0).ToString("C0"));
                            // i runs from 1 to 5 and pairs the label in USERDEFNAMEi with the
                            // amount in USERDEFINEDi.
                            for (int i = 1; i < 6; i++)
                            {
                                // A user-defined item is printed only when its name is non-null
                                // and not blank. An amount whose name is missing is left out of
                                // the list but is still included in the computed budgetTotal.
                                if (!DBNull.Value.Equals(buddatarow[string.Format("USERDEFNAME{0}", i)]) && !string.IsNullOrWhiteSpace(buddatarow[string.Format("USERDEFNAME{0}", i)].ToString()))
                                {
                                    this.table.InsertText(r, 0, buddatarow[string.Format("USERDEFNAME{0}", i)].ToString());
                                    if (!DBNull.Value.Equals(buddatarow[string.Format("USERDEFINED{0}", i)]))
                                    {
                                        // Convert.ToInt32 rounds a fractional amount to the
                                        // nearest whole number, with halves going to the even
                                        // neighbour, before C0 formatting. Example: 12.5 becomes
                                        // 12 and 13.5 becomes 14.
                                        this.table.InsertText(r++, 2, Convert.ToInt32(buddatarow[string.Format("USERDEFINED{0}", i)]).ToString("C0"));
                                    }
                                    else
                                    {
                                        // With a name but no amount, the label prints alone and r
                                        // moves on, so the next item gets its own row.
                                        r++;
                                    }
                                }
                            }

                            // The total row prefers the stored AMOUNT and falls back to the
                            // computed budgetTotal column. If both are null, the label prints with
                            // no amount.
                            this.table.InsertText(r, 0, GetText("P.R.BudgetTotal", string.Empty));
                            if (!DBNull.Value.Equals(buddatarow["AMOUNT"]))
                            {
                                this.table.InsertText(r++, 2, Convert.ToInt32(buddatarow["AMOUNT"]).ToString("C0"));
                            }
                            else
                            {
                                if (!DBNull.Value.Equals(buddatarow["budgetTotal"]))
                                {
                                    // Example: AMOUNT null, TUITION 4000, ROOM 2500 and
                                    // USERDEFINED2 300 with the other cells null prints "$6,800"
                                    // under an en-US culture.
                                    this.table.InsertText(r++, 2, Convert.ToInt32(buddatarow["budgetTotal"]).ToString("C0"));
                                }
                                else
                                {
                                    r++;
                                }
                            }

                            // Two empty rows separate one budget block from the next.
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r++, 0, string.Empty);
                        }
                    }
                    else
                    {
                        // With no budgets at all, the section prints its heading, an empty row and
                        // a data-dictionary message across the columns.
                        this.table.InsertText(r++, 0, GetText("P.R.BUDGET", string.Empty));
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.MergeCells(r, 0, 2);
                        this.table.InsertText(r++, 0, ApplicationObjects.DataDictionary.GetText("P.M.NoSetupParamsBudget(2)"));
                    }

                    this.table.WriteToReport();
                    ((IFixedFormatReportEngine)this.Report).NextPage(true, true);
                    ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);

                    break;
                case 6:
                    // Section six has four columns: 30 for labels, 10, 6 and 50. All four use
                    // Truncate wrapping.
                    this.table = ((IFixedFormatReportEngine)this.Report).InsertTable(4);
                    this.table.SetColumnStats(0, 30, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(1, 10, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(2, 6, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(3, 50, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    r = this.table.RowCount;
                    if (this.reportData.Tables["tbl_P_UserFormulas"].DefaultView.Count > 0)
                    {
                        // This view has no sort, so formulas print in the order the query returned
                        // them.
                        foreach (DataRowView udfnrow in this.reportData.Tables["tbl_P_UserFormulas"].DefaultView)
                        {
                            r = this.table.RowCount;
                            this.table.InsertText(r++, 0, GetText("P.R.USERDEFINEDFORMULAS", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, GetText("P.R.DBTable", string.Empty));
                            // Table names and the operand go into the 6-wide column 2, field names
                            // into the 50-wide column 3, and the CODE value into the 10-wide
                            // column 1 next to the description label.
                            this.table.InsertText(r++, 2, this.GetFieldValue(udfnrow["TABLE1"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.FirstField", string.Empty));
                            this.table.InsertText(r++, 3, this.GetFieldValue(udfnrow["FIELD1"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Operand", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(udfnrow["OPERAND"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.DBTable", string.Empty));
                            this.table.InsertText(r++, 2, this.GetFieldValue(udfnrow["TABLE2"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Secondfield", string.Empty));
                            this.table.InsertText(r++, 3, this.GetFieldValue(udfnrow["FIELD2"], string.Empty));
                            this.table.InsertText(r, 0, GetText("P.R.Description:", string.Empty));
                            this.table.InsertText(r++, 1, this.GetFieldValue(udfnrow["CODE"], string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r++, 0, string.Empty);
                            // Three empty rows separate one formula from the next.
                            this.table.InsertText(r++, 0, string.Empty);
                        }
                    }
                    else
                    {
                        // With no formulas at all, the section prints its heading, an empty row
                        // and a data-dictionary message.
                        this.table.InsertText(r++, 0, GetText("P.R.USERDEFINEDFORMULAS", string.Empty));
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.MergeCells(r, 0, 2);
                        this.table.InsertText(r++, 0, ApplicationObjects.DataDictionary.GetText("P.M.NoSetupParamsUDFormulas(2)"));
                    }

                    this.table.WriteToReport();
                    ((IFixedFormatReportEngine)this.Report).NextPage(true, true);
                    ((IFixedFormatReportEngine)this.Report).WriteLine(string.Empty);

                    break;
                case 7:
                    // Section seven has a 36-wide label column, a 17-wide value column and a
                    // 33-wide flag column.
                    this.table = ((IFixedFormatReportEngine)this.Report).InsertTable(3);
                    this.table.SetColumnStats(0, 36, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(1, 17, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    this.table.SetColumnStats(2, 33, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                    r = this.table.RowCount;
                    if (this.reportData.Tables["tbl_P_SAP"].DefaultView.Count > 0)
                    {
                        // Numbers the SAP entries 1, 2, 3 and so on in the view's SAPCode order.
                        int sapCounter = 1;
                        foreach (DataRowView udfnrow in this.reportData.Tables["tbl_P_SAP"].DefaultView)
                        {
                            r = this.table.RowCount;
                            this.table.InsertText(r++, 0, GetText("P.R.SAPVALUES", string.Empty));
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r, 0, string.Format("{0} {1}:", GetText("P.R.SAPCode", string.Empty), sapCounter));
                            this.table.InsertText(r++, 1, this.GetFieldValue(udfnrow["SAPCODE"], string.Empty));
                            this.table.InsertText(r, 0, string.Format("{0} {1} {2}", GetText("P.R.SAPCode", string.Empty), sapCounter, GetText("P.R.Description:", string.Empty)));
                            this.table.InsertText(r++, 1, this.GetFieldValue(udfnrow["DESCRIPTION"], string.Empty));
                            this.table.MergeCells(r, 0, 1);
                            // The post-increment happens on the third label, so all three labels
                            // of one entry show the same number. Example: the first entry's labels
                            // all show 1, and the counter is 2 when the next entry starts.
                            this.table.InsertText(r, 0, string.Format("{0} {1} {2} - {3}", GetText("P.R.SAPCode", string.Empty), sapCounter++, GetText("P.R.Description", string.Empty), GetText("P.R.DoNotPackInd", string.Empty)));
                            // A true PKGFLAG prints Y, and a null or false cell prints N.
                            this.table.InsertText(r++, 2, this.GetFieldValue(udfnrow["PKGFLAG"], false) ? "Y" : "N");
                            this.table.InsertText(r++, 0, string.Empty);
                            this.table.InsertText(r++, 0, string.Empty);
                        }
                    }
                    else
                    {
                        // With no SAP codes at all, the section prints its heading, an empty row
                        // and a data-dictionary message.
                        this.table.InsertText(r++, 0, GetText("P.R.SAPVALUES", string.Empty));
                        this.table.InsertText(r++, 0, string.Empty);
                        this.table.MergeCells(r, 0, 2);
                        this.table.InsertText(r++, 0, ApplicationObjects.DataDictionary.GetText("P.M.NoSetupParamsSAP(2)"));
                    }

                    // As the last section, it writes its table without starting a new page or
                    // adding an empty line.
                    this.table.WriteToReport();

                    break;
            }

            // Returns true after sections one to six, and also for a RecordsPrinted below 1. It
            // returns false once section seven or any later value has been handled.
            return this.RecordsPrinted < 7;
        }

        /// <summary>
        /// Gets the value of an object and apply default value
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="o">The object for which the value has to be retrieved</param>
        /// <param name="defaultValue">Default value to use if there is no value specified</param>
        /// <returns>Returns value of an object</returns>
        private T GetFieldValue<T>(object o, T defaultValue = default(T))
        {
            // Starts from the caller's default, which is returned when the cell is DBNull.
            T value = defaultValue;
            if (!DBNull.Value.Equals(o))
            {
                // This is an unboxing cast, so the boxed value's type must be exactly T. Example:
                // a cell holding a short with T as int throws InvalidCastException, which is why
                // some callers pass (short)0 as the default.
                value = (T)o;
            }

            return value;
        }
    }
}
