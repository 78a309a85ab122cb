using System;
using System.Collections.Generic;
using System.Data;
using Gen = DradaVia.ED.Gov.ApplicationObjects;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Has no fields, so nothing is shared between calls: the Load, Save and query methods open and
    /// dispose their own connection, while the table builders that take an IDbConnection run on a
    /// connection the caller has already opened.
    /// </summary>
    internal class DBInterface
    {
        /// <summary>
        /// Loads one student transaction, identified by ssn, nameid and trans, into retval.Data. A
        /// passed StudentData is reused with every table's rows cleared first, so one object can be
        /// reloaded for another student. Demographics are read by ssn alone and act as a gate: with
        /// none found, nothing else loads, but InitNavigation still runs on the empty data. Support
        /// tables are merged only when loadsupporttables is true and demographics exist, whether or
        /// not a student row matched.
        /// </summary>
        public StudentData LoadByTrankey(string ssn, string nameid, string trans, bool loadsupporttables, StudentData data = null)
        {
            //Query the database based on the student's primary key variables.
            StudentData retval = data == null ? new StudentData() : data;
            // DataSet.Clear removes rows but keeps the tables and their schema, which the loaders
            // below need because they fill tables found by name in Data.
            if (data != null) retval.Data.Clear();
            // One connection serves every query of this load and is disposed on leaving the block,
            // including when a query throws; exceptions are not caught here and reach the caller.
            using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                // The target tables are fetched from Data by name, so the StudentData must already
                // provide them; Load fills the existing table schema from the reader.
                LoadDemo(conn, ssn, retval.Data.Tables["Tbl_A_Demographic"]);
                // This name differs in case from the one filled above; DataTableCollection falls
                // back to a case-insensitive match when no exact name exists, so the same table is
                // checked.
                if (retval.Data.Tables["tbl_A_Demographic"].Rows.Count > 0)
                {
                    // User database rows are keyed by SSN only, and LoadUserDatabase creates a new
                    // row when the SSN has none, so this table is never left empty for a found
                    // student.
                    LoadUserDatabase(conn, ssn, retval.Data.Tables["Tbl_A_UserDatabase"]);
                    LoadStudent(conn, ssn, nameid, trans, retval.Data.Tables["Tbl_P_Student"]);
                    // Budget, fund, award term, term definition and failed fund rows all belong to
                    // a student transaction, so none of them are read when no Tbl_P_Student row
                    // matched the three key values.
                    if (retval.Data.Tables["Tbl_P_Student"].Rows.Count > 0)
                    {
                        // Each child loader binds ssn, nameid and trans to its three ?
                        // placeholders in that order, so only rows of this one transaction are
                        // read.
                        LoadStudentBudget(conn, ssn, nameid, trans, retval.Data.Tables["Tbl_P_StudentBudget"]);
                        LoadStudentFunds(conn, ssn, nameid, trans, retval.Data.Tables["tbl_P_StudentFund"]);
                        LoadStudentAwardTerms(conn, ssn, nameid, trans, retval.Data.Tables["tbl_P_StudentAwardTerms"]);
                        LoadStudentTermDef(conn, ssn, nameid, trans, retval.Data.Tables["tbl_P_StudentTermDef"]);
                        LoadFundsNotAwarded(conn, ssn, nameid, trans, retval.Data.Tables["Tbl_P_StudentFailedFunds"]);
                    }
                    // Support tables are reference data shared by all students; AddOrMerge merges
                    // each into a same-named table already in Data, or adds the returned table
                    // when there is none.
                    if (loadsupporttables)
                    {
                        AddOrMerge(retval.Data, LoadTermDefinitions(conn));
                        AddOrMerge(retval.Data, LoadBudgets(conn));
                        AddOrMerge(retval.Data, LoadSAP(conn));
                        AddOrMerge(retval.Data, LoadSettings(conn));
                        AddOrMerge(retval.Data, LoadFunds(conn));
                        AddOrMerge(retval.Data, LoadUserFormulas(conn));
                    }
                }
            }
            // Reached on every path, including when no demographic row was found, so navigation is
            // always set up over whatever rows were loaded.
            retval.InitNavigation();
            return retval;
        }

        /// <summary>
        /// Follows the same steps as LoadByTrankey, but every student query filters on SSNORIG
        /// alone, so the rows of all transactions and name ids stored for that SSN are loaded
        /// together.
        /// </summary>
        public StudentData LoadBySSN(string ssn, bool loadsupporttables, StudentData data = null)
        {
            //Query the database based on the student's primary key variables.
            StudentData retval = data == null ? new StudentData() : data;
            if (data != null) retval.Data.Clear();
            using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                LoadDemo(conn, ssn, retval.Data.Tables["Tbl_A_Demographic"]);
                if (retval.Data.Tables["tbl_A_Demographic"].Rows.Count > 0)
                {
                    LoadUserDatabase(conn, ssn, retval.Data.Tables["Tbl_A_UserDatabase"]);
                    // The SSN-only overload returns every Tbl_P_Student row for the SSN, and the
                    // child loaders below use SSN-only overloads too, so children of each of those
                    // transactions are included.
                    LoadStudent(conn, ssn, retval.Data.Tables["Tbl_P_Student"]);
                    if (retval.Data.Tables["Tbl_P_Student"].Rows.Count > 0)
                    {
                        LoadStudentBudget(conn, ssn, retval.Data.Tables["Tbl_P_StudentBudget"]);
                        LoadStudentFunds(conn, ssn, retval.Data.Tables["tbl_P_StudentFund"]);
                        LoadStudentAwardTerms(conn, ssn, retval.Data.Tables["tbl_P_StudentAwardTerms"]);
                        LoadStudentTermDef(conn, ssn, retval.Data.Tables["tbl_P_StudentTermDef"]);
                        LoadFundsNotAwarded(conn, ssn, retval.Data.Tables["Tbl_P_StudentFailedFunds"]);
                    }
                    if (loadsupporttables)
                    {
                        AddOrMerge(retval.Data, LoadTermDefinitions(conn));
                        AddOrMerge(retval.Data, LoadBudgets(conn));
                        AddOrMerge(retval.Data, LoadSAP(conn));
                        AddOrMerge(retval.Data, LoadSettings(conn));
                        AddOrMerge(retval.Data, LoadFunds(conn));
                        AddOrMerge(retval.Data, LoadUserFormulas(conn));
                    }
                }
            }
            retval.InitNavigation();
            return retval;
        }

        /// <summary>
        /// Loads many students chosen by criteria, a SQL condition over Tbl_P_Student columns; null
        /// or empty criteria selects every student. Calc mode reads only the user database,
        /// student, fund and term definition tables, with no demographic gate. Batch mode follows
        /// the single-student load without support tables. Any other mode value loads nothing,
        /// though a reused object is still cleared and InitNavigation still runs.
        /// </summary>
        public StudentData LoadStudents(string criteria, PkgDomain.Mode processingmode, StudentData data = null)
        {
            StudentData retval = data == null ? new StudentData() : data;
            if (data != null) retval.Data.Clear();
            // Calc mode never fills these four tables, so RemoveTable is called on each; Save
            // writes each of these four only when Data still contains it.
            if (processingmode == PkgDomain.Mode.Calc)
            {
                retval.RemoveTable("Tbl_A_Demographic");
                retval.RemoveTable("Tbl_P_StudentBudget");
                retval.RemoveTable("tbl_P_StudentAwardTerms");
                retval.RemoveTable("Tbl_P_StudentFailedFunds");
            }
            using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                switch (processingmode)
                {
                    // No demographic check here: user database and student rows are read straight
                    // from the criteria, and funds and term definitions follow only when at least
                    // one student matched.
                    case PkgDomain.Mode.Calc:
                        LoadUserDatabases(conn, criteria, retval.Data.Tables["Tbl_A_UserDatabase"]);
                        LoadStudents(conn, criteria, retval.Data.Tables["Tbl_P_Student"]);
                        if (retval.Data.Tables["Tbl_P_Student"].Rows.Count > 0)
                        {
                            LoadStudentsFunds(conn, criteria, retval.Data.Tables["tbl_P_StudentFund"]);
                            LoadStudentsTermDefs(conn, criteria, retval.Data.Tables["tbl_P_StudentTermDef"]);
                        }
                        break;
                    // Demographics are read for every SSN that has a matching student row, and an
                    // empty demographic result ends the batch load with nothing else read.
                    case PkgDomain.Mode.Batch:
                        LoadDemos(conn, criteria, retval.Data.Tables["Tbl_A_Demographic"]);
                        if (retval.Data.Tables["tbl_A_Demographic"].Rows.Count > 0)
                        {
                            LoadUserDatabases(conn, criteria, retval.Data.Tables["Tbl_A_UserDatabase"]);
                            LoadStudents(conn, criteria, retval.Data.Tables["Tbl_P_Student"]);
                            if (retval.Data.Tables["Tbl_P_Student"].Rows.Count > 0)
                            {
                                LoadStudentBudgets(conn, criteria, retval.Data.Tables["Tbl_P_StudentBudget"]);
                                LoadStudentsFunds(conn, criteria, retval.Data.Tables["tbl_P_StudentFund"]);
                                LoadStudentsAwardTerms(conn, criteria, retval.Data.Tables["tbl_P_StudentAwardTerms"]);
                                LoadStudentsTermDefs(conn, criteria, retval.Data.Tables["tbl_P_StudentTermDef"]);
                                LoadStudentsFundsNotAwarded(conn, criteria, retval.Data.Tables["Tbl_P_StudentFailedFunds"]);
                            }
                        }
                        break;
                }
            }
            retval.InitNavigation();
            return retval;
        }

        /// <summary>
        /// Writes the loaded tables back through one shared adapter and returns true only when the
        /// DataSet has no pending changes afterwards. Tables are written in a fixed order:
        /// demographics, student, budget, funds, award terms, term definitions, tbl_P_Fund, failed
        /// funds, then user database; each optional table is skipped when absent. An exception is
        /// logged, makes the result false, and leaves the tables after the failing one unwritten.
        /// </summary>
        public bool Save(StudentData student)
        {
            bool retval = false;

            // HasErrors reflects row errors anywhere in the DataSet; with one present, false is
            // returned without opening a connection or writing anything.
            if (!student.Data.HasErrors)
            {
                try
                {
                    using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        // The same adapter instance is reused for every table, with
                        // InitializeDataAdapter called on each table before its DataTableUpdate.
                        IDbDataAdapter da = Gen.SchoolDatabase.CreateDataAdapter();
                        // DBInterface_RowUpdated is registered before any table is written,
                        // because it changes child row states when student rows are deleted or
                        // change transaction, and those child tables are written after
                        // Tbl_P_Student in the order below.
                        Gen.SchoolDatabase.RowUpdated += DBInterface_RowUpdated;
                        if (student.Data.Tables.Contains("Tbl_A_Demographic"))
                        {
                            student.Data.Tables["Tbl_A_Demographic"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["Tbl_A_Demographic"]);
                        }
                        // Tbl_P_Student is written without a Contains check, so any StudentData
                        // passed to Save must have that table.
                        student.Data.Tables["Tbl_P_Student"].InitializeDataAdapter(conn, da);
                        Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["Tbl_P_Student"]);
                        if (student.Data.Tables.Contains("Tbl_P_StudentBudget"))
                        {
                            student.Data.Tables["Tbl_P_StudentBudget"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["Tbl_P_StudentBudget"]);
                        }
                        if (student.Data.Tables.Contains("tbl_P_StudentFund"))
                        {
                            student.Data.Tables["tbl_P_StudentFund"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["tbl_P_StudentFund"]);
                        }
                        if (student.Data.Tables.Contains("tbl_P_StudentAwardTerms"))
                        {
                            student.Data.Tables["tbl_P_StudentAwardTerms"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["tbl_P_StudentAwardTerms"]);
                        }
                        if (student.Data.Tables.Contains("tbl_P_StudentTermDef"))
                        {
                            student.Data.Tables["tbl_P_StudentTermDef"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["tbl_P_StudentTermDef"]);
                        }
                        // tbl_P_Fund is support data merged in by LoadFunds; it is written only
                        // when HasChanges reports changes on it.
                        if (student.Data.Tables.Contains("tbl_P_Fund") && student.Data.Tables["tbl_P_Fund"].HasChanges())
                        {
                            student.Data.Tables["tbl_P_Fund"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["tbl_P_Fund"]);
                        }
                        else if (student.Data.Tables.Contains("tbl_P_Fund"))
                        {
                            // When there is nothing to write, AcceptChanges is called on the fund
                            // table instead of sending it to the database.
                            student.Data.Tables["tbl_P_Fund"].AcceptChanges();
                        }
                        if (student.Data.Tables.Contains("Tbl_P_StudentFailedFunds"))
                        {
                            student.Data.Tables["Tbl_P_StudentFailedFunds"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["Tbl_P_StudentFailedFunds"]);
                        }
                        if (student.Data.Tables.Contains("Tbl_A_UserDatabase"))
                        {
                            student.Data.Tables["Tbl_A_UserDatabase"].InitializeDataAdapter(conn, da);
                            Gen.SchoolDatabase.DataTableUpdate(da, student.Data.Tables["Tbl_A_UserDatabase"]);
                        }
                    }
                    // Success is read from the DataSet, not from the updates: any table still
                    // holding changes, including a support table such as Tbl_P_Budget or
                    // Tbl_P_TermDefinition that is not in the list above, keeps HasChanges true
                    // and makes the result false.
                    retval = !student.Data.HasChanges();
                }
                catch (Exception ex)
                {
                    // The second argument is true here, while SaveMethodologies and ResetISIRFlag
                    // pass false.
                    Gen.Logger.LogException(ex, true);
                    retval = false;
                }
            }
            return retval;
        }

        /// <summary>
        /// Writes a caller-supplied methodology table with its own connection and adapter; true
        /// means InitializeDataAdapter and DataTableUpdate returned without throwing, and any
        /// exception is logged and gives false.
        /// </summary>
        public bool SaveMethodologies(DataTable methods)
        {
            bool retval = false;
            try
            {
                using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    IDbDataAdapter da = Gen.SchoolDatabase.CreateDataAdapter();
                    methods.InitializeDataAdapter(conn, da);
                    Gen.SchoolDatabase.DataTableUpdate(da, methods);
                    retval = true;
                }
            }
            catch (Exception ex)
            {
                Gen.Logger.LogException(ex, false);
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Sets PACKAGEPULLED to 0 on every TBL_E_ISIR row for the SSN, whatever the transaction;
        /// failures are logged and swallowed, so the caller gets no signal either way.
        /// </summary>
        public void ResetISIRFlag(string ssn)
        {
            try
            {
                using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // The ? placeholder is bound by position, so the order of the
                        // Parameters.Add calls is what matters and the parameter name "1" does
                        // not.
                        cmd.CommandText = "UPDATE TBL_E_ISIR Set PACKAGEPULLED = 0 where SSNORIG = ?";
                        cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("1", ssn));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Gen.Logger.LogException(ex, false);
            }
        }

        /// <summary>
        /// Builds the term definition table with a SequentialSeq column that renumbers each Code's
        /// rows 1, 2, 3 in SEQUENCE order, closing any gaps in the stored values. For example, rows
        /// (A, 5), (A, 9) and (B, 2) get SequentialSeq 1, 2 and 1.
        /// </summary>
        public DataTable LoadTermDefinitions(IDbConnection conn)
        {
            DataTable table = new DataTable("Tbl_P_TermDefinition");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_TermDefinition.[CODE], tbl_P_TermDefinition.[SEQUENCE], tbl_P_TermDefinition.[TERMDESC], tbl_P_TermDefinition.[ENROLLDESC], tbl_P_TermDefinition.[PELLPERC], tbl_P_TermDefinition.[GRANTS], tbl_P_TermDefinition.[PERKINS], tbl_P_TermDefinition.[FWS], tbl_P_TermDefinition.[LOANS], tbl_P_TermDefinition.[FSEOG], tbl_P_TermDefinition.[OTHERLOAN] FROM tbl_P_TermDefinition";
                table.Load(cmd.ExecuteReader());
                // The column is added after Load, so every row starts with a null SequentialSeq
                // that the loop below fills.
                table.Columns.Add(new DataColumn("SequentialSeq", typeof(int)));
                // The view sorts by Code then Sequence; SequentialSeq is not a sort key, so
                // writing it inside the loop does not reorder the rows being walked.
                table.DefaultView.Sort = "Code, Sequence";
                string code = string.Empty;
                int seq = 1;
                foreach (DataRowView row in table.DefaultView)
                {

                    // A new Code restarts numbering at 1; the cast requires Code to be a non-null
                    // string in every row.
                    if ((string)row["Code"] != code)
                    {
                        seq = 1;
                        code = (string)row["Code"];
                    }
                    row["SequentialSeq"]= seq++;
                }
                // Accepting the filled values leaves every row Unchanged, so the derived numbers
                // do not count as pending edits.
                table.AcceptChanges();
                // Code plus SequentialSeq is unique by construction, even where the stored
                // SEQUENCE repeats within a Code, because the number increases on every row of the
                // same Code.
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"], table.Columns["SequentialSeq"] };
            }
            return table;
        }

        /// <summary>
        /// Loads budget definitions keyed by Code and adds CalcedAmount, the sum of the cost
        /// component columns with each null counted as zero.
        /// </summary>
        public DataTable LoadBudgets(IDbConnection conn)
        {
            DataTable table = new DataTable("Tbl_P_Budget");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT TBL_P_Budget.[CODE], TBL_P_Budget.[TITLE], TBL_P_Budget.[PRIORITY], TBL_P_Budget.[QUERY], TBL_P_Budget.[AMOUNT], TBL_P_Budget.[STUDENTS], TBL_P_Budget.[TUITION], TBL_P_Budget.[LOANFEE], TBL_P_Budget.[ROOM], TBL_P_Budget.[BOOKS], TBL_P_Budget.[TRANSPORTATION], TBL_P_Budget.[MISCELLANEOUS], TBL_P_Budget.[USERDEFNAME1], TBL_P_Budget.[USERDEFINED1], TBL_P_Budget.[USERDEFNAME2], TBL_P_Budget.[USERDEFINED2], TBL_P_Budget.[USERDEFNAME3], TBL_P_Budget.[USERDEFINED3], TBL_P_Budget.[USERDEFNAME4], TBL_P_Budget.[USERDEFINED4], TBL_P_Budget.[USERDEFNAME5], TBL_P_Budget.[USERDEFINED5], TBL_P_Budget.[PELLCOA], TBL_P_Budget.[ADDID], TBL_P_Budget.[ADDDATE], TBL_P_Budget.[UPDID], TBL_P_Budget.[UPDDATE] FROM TBL_P_Budget";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"] };
                DataColumn calcedamt = new DataColumn("CalcedAmount", typeof(int));
                // Example: TUITION 3000, ROOM 1500, BOOKS 200 and every other component null give
                // 4700. AMOUNT is not part of the sum, and the int column type converts the
                // expression result to an integer.
                calcedamt.Expression = "isnull([TUITION],0) + isnull([LOANFEE],0) + isnull([ROOM],0) + isnull([BOOKS],0) + isnull([TRANSPORTATION],0) + isnull([MISCELLANEOUS],0) + isnull([USERDEFINED1],0) + isnull([USERDEFINED2],0) + isnull([USERDEFINED3],0) + isnull([USERDEFINED4],0) + isnull([USERDEFINED5],0)";
                table.Columns.Add(calcedamt);
                // AMOUNT loads at ordinal 4 after CODE, TITLE, PRIORITY and QUERY, so CalcedAmount
                // takes ordinal 4 and Amount moves to 5.
                calcedamt.SetOrdinal(table.Columns["Amount"].Ordinal);
            }
            return table;
        }

        /// <summary>
        /// Loads SAP codes keyed by SAPCode, so merging into an existing tbl_P_SAP table updates
        /// rows with the same code instead of adding a second copy.
        /// </summary>
        public DataTable LoadSAP(IDbConnection conn)
        {
            DataTable table = new DataTable("tbl_P_SAP");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_SAP.[SAPCODE], tbl_P_SAP.[DESCRIPTION], tbl_P_SAP.[PKGFLAG] FROM tbl_P_SAP";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["SAPCode"] };
            }
            return table;
        }

        /// <summary>
        /// Loads the general settings with no primary key; when AddOrMerge merges this into an
        /// existing table, DataTable.Merge has no key to match on and appends the rows.
        /// </summary>
        public DataTable LoadSettings(IDbConnection conn)
        {
            DataTable table = new DataTable("Tbl_P_ParmGeneral");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_ParmGeneral.NUMAWARD, tbl_P_ParmGeneral.MAXAWARD, tbl_P_ParmGeneral.PELLEFCMOD, tbl_P_ParmGeneral.AWARDLTRTYPE, tbl_P_ParmGeneral.RESULTSDEFSTATUS, tbl_P_ParmGeneral.PRIORITY_DATETYPE, tbl_P_ParmGeneral.USERDEF_DATENAME, tbl_P_ParmGeneral.HOUSECODE FROM tbl_P_ParmGeneral;";
                table.Load(cmd.ExecuteReader());
            }
            return table;
        }

        /// <summary>
        /// Loads fund definitions keyed by Code and adds Auto_Unpackage, a computed flag that is
        /// true when Keep_Fund is false and AidType is none of O, V or T. For example, Keep_Fund
        /// false with AidType G gives true, while AidType O, or Keep_Fund true, gives false.
        /// </summary>
        public DataTable LoadFunds(IDbConnection conn)
        {
            DataTable table = new DataTable("Tbl_P_Fund");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_Fund.CODE, tbl_P_Fund.TITLE, tbl_P_Fund.AIDTYPE, tbl_P_Fund.QUERY, tbl_P_Fund.FUNDAWARD, tbl_P_Fund.BEGINBALANCE, tbl_P_Fund.ADJTOBALANCE, tbl_P_Fund.CURRBALANCE, tbl_P_Fund.STUDENTS, tbl_P_Fund.KEEP_FUND, tbl_P_Fund.IMPORTEDDATA, tbl_P_Fund.ADDID, tbl_P_Fund.AddDateTime, tbl_P_Fund.UpdateID, tbl_P_Fund.UpdateDateTime FROM tbl_P_Fund;";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"] };
                DataColumn auto_unpackage = new DataColumn("Auto_Unpackage", typeof(bool), "Keep_Fund = false AND AidType not in ('O','V','T')");
                table.Columns.Add(auto_unpackage);
                // Each listed column gets its own SetInsertUpdateValue call; Auto_Unpackage,
                // AddDateTime and UpdateDateTime are the ones passed true, and FUNDAWARD,
                // CURRBALANCE and STUDENTS get no call.
                table.Columns["Auto_Unpackage"].SetInsertUpdateValue(true);
                table.Columns["Code"].SetInsertUpdateValue(false);
                table.Columns["Title"].SetInsertUpdateValue(false);
                table.Columns["AidType"].SetInsertUpdateValue(false);
                table.Columns["Query"].SetInsertUpdateValue(false);
                table.Columns["BEGINBALANCE"].SetInsertUpdateValue(false);
                table.Columns["ADJTOBALANCE"].SetInsertUpdateValue(false);
                table.Columns["KEEP_FUND"].SetInsertUpdateValue(false);
                table.Columns["IMPORTEDDATA"].SetInsertUpdateValue(false);
                table.Columns["ADDID"].SetInsertUpdateValue(false);
                table.Columns["AddDateTime"].SetInsertUpdateValue(true);
                // UpdateID also receives the UserId of Thread.CurrentPrincipal when that principal
                // is a SecurityAccess, and null otherwise.
                table.Columns["UpdateID"].SetInsertUpdateValue(false, false, (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId);
                table.Columns["UpdateDateTime"].SetInsertUpdateValue(true);
            }            
            return table;
        }

        /// <summary>
        /// Loads user formulas keyed by Index and Code. The query orders by INDEX and DefaultView
        /// is also sorted by Index, so code reading through the view keeps that order after merges
        /// add rows.
        /// </summary>
        public DataTable LoadUserFormulas(IDbConnection conn)
        {
            DataTable table = new DataTable("tbl_P_UserFormulas");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_UserFormulas.INDEX, tbl_P_UserFormulas.CODE, tbl_P_UserFormulas.TABLE1, tbl_P_UserFormulas.FIELD1, tbl_P_UserFormulas.OPERAND, tbl_P_UserFormulas.TABLE2, tbl_P_UserFormulas.FIELD2 FROM tbl_P_UserFormulas ORDER BY tbl_P_UserFormulas.[INDEX];";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Index"], table.Columns["Code"] };
                table.DefaultView.Sort = "Index";
            }
            return table;
        }

        /// <summary>
        /// Loads the Pell table and replaces its two text range columns with integer min and max
        /// columns. Each range must split on single spaces with numbers in the first and third
        /// parts: "1000 - 1999" gives min 1000 and max 1999. Fewer than three parts throw
        /// IndexOutOfRangeException, a doubled space or non-numeric part throws FormatException,
        /// and a null range throws on Split.
        /// </summary>
        public DataTable LoadPellTables(IDbConnection conn)
        {
            DataTable table = new DataTable("Tbl_P_Pell");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT ENROLLSTAT, PellAmt, COA_Range, EFC_Range from tbl_P_Pell";
                table.Load(cmd.ExecuteReader());
                table.Columns.Add(new DataColumn("COA_MIN", typeof(int)));
                table.Columns.Add(new DataColumn("COA_MAX", typeof(int)));                
                table.Columns.Add(new DataColumn("EFC_MIN", typeof(int)));                
                table.Columns.Add(new DataColumn("EFC_MAX", typeof(int)));
                char[] separator = new char[] { ' ' };
                foreach (DataRow row in table.Rows)
                {
                    var coa = row.Field<string>("COA_Range").Split(separator);
                    row["COA_MIN"] = Convert.ToInt32(coa[0]);
                    row["COA_MAX"] = Convert.ToInt32(coa[2]);
                    var efc = row.Field<string>("EFC_Range").Split(separator);
                    row["EFC_MIN"] = Convert.ToInt32(efc[0]);
                    row["EFC_MAX"] = Convert.ToInt32(efc[2]);
                }
                table.Columns.Remove("COA_Range");
                table.Columns.Remove("EFC_Range");
                // After the bounds are filled and the text columns removed, AcceptChanges leaves
                // every row Unchanged, so the conversion does not count as pending edits.
                table.AcceptChanges();
            }
            return table;
        }

        /// <summary>
        /// Loads each term's Code, PELLFORMULA and PELL2PERC, keyed by Code.
        /// </summary>
        public DataTable LoadAYPTables(IDbConnection conn)
        {
            DataTable table = new DataTable("Tbl_P_Term");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT [Code], PELLFORMULA, PELL2PERC from tbl_P_Term";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"] };
            }
            return table;
        }

        /// <summary>
        /// Loads methodology headers keyed by Code on the caller's open connection.
        /// </summary>
        public DataTable LoadMethdologies(IDbConnection conn)
        {
            DataTable table = new DataTable("tbl_P_Methodology");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT [CODE], TITLE, QUERY, PRIORITY, GIFT, SELF, STUDENTS, USEAMOUNTS FROM tbl_P_Methodology";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"] };
            }
            return table;
        }

        /// <summary>
        /// Loads the funds listed under each methodology, keyed by Code and Sequence, with
        /// Sequential_Index recording the order rows were read.
        /// </summary>
        public DataTable LoadMethdologyFunds(IDbConnection conn)
        {
            DataTable table = new DataTable("tbl_P_MethodologyFunds");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT [CODE], [SEQUENCE], FUNDCODE, FUNDPRIORITY, FUNDAWARDMIN, FUNDAWARDMAX, FUNDEFCMIN, FUNDEFCMAX FROM tbl_P_MethodologyFunds";
                // The column is added before Load and is absent from the query, so auto-increment
                // fills it: from seed 0 with the default step of 1, rows get 0, 1, 2 in the order
                // the reader returns them, which the query leaves to the database since it has no
                // ORDER BY.
                DataColumn seq = new DataColumn("Sequential_Index", typeof(int));
                seq.AutoIncrement = true;
                seq.AutoIncrementSeed = 0;
                table.Columns.Add(seq);
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"], table.Columns["Sequence"] };
            }
            return table;
        }

        /// <summary>
        /// Loads remaining-need rows for funds, keyed by Code and Sequence.
        /// </summary>
        public DataTable LoadFundRemainingNeed(IDbConnection conn)
        {
            DataTable table = new DataTable("tbl_P_Fund_RemNeed");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT [CODE], [SEQUENCE], [MIN], [MAX], AWARD FROM tbl_P_Fund_RemNeed";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"], table.Columns["Sequence"] };
            }
            return table;
        }

        /// <summary>
        /// Loads remaining-need rows for methodologies with a four-column key, in the order Code,
        /// FundCode, Sequence, Row.
        /// </summary>
        public DataTable LoadMethdologyRemainingNeed(IDbConnection conn)
        {
            DataTable table = new DataTable("tbl_P_Award_RemNeed");
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT [CODE], [SEQUENCE], [FundCode], [Row], [MIN], [MAX], AWARD FROM tbl_P_Award_RemNeed";
                table.Load(cmd.ExecuteReader());
                table.PrimaryKey = new DataColumn[] { table.Columns["Code"], table.Columns["FundCode"], table.Columns["Sequence"], table.Columns["Row"] };
            }
            return table;
        }

        /// <summary>
        /// Returns true when the SSN has at least one tbl_A_DocTracking row with DocPkgReq true and
        /// a DocStatus of I, N, D or null; the explicit null test is needed because IN never
        /// matches a null status.
        /// </summary>
        public bool HasOutstandingDocuments(string ssn)
        {
            bool retval = false;
            using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select count(*) from tbl_A_DocTracking where SSNORIG = ? and DocPkgReq = true AND (DocStatus in ('I','N','D') or DocStatus is null)";
                    cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("1", ssn));
                    // The scalar count is unboxed directly to int, so the provider must return it
                    // as Int32.
                    retval = ((int)cmd.ExecuteScalar()) > 0;
                }
            }
            return retval;
        }

        /// <summary>
        /// Re-reads ALCT, NEXTBATCH, ALMAILDT, UPDID and UPDDATETIME for the StudentData's current
        /// student row and copies them into that row, so database values written since loading
        /// replace the in-memory ones. When no row matches the key, the current row is left as it
        /// was.
        /// </summary>
        public void RefreshAwardLetter(StudentData data)
        {
            using (IDbConnection conn = Gen.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT ALCT , NEXTBATCH , ALMAILDT , UPDID,  UPDDATETIME from tbl_P_Student WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ?";
                    // The three key values come from the same current row that later receives the
                    // results, each read through Current(StudentData.DataType.Student).
                    cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("1", data.Current(StudentData.DataType.Student)["SSNORIG"]));
                    cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("2", data.Current(StudentData.DataType.Student)["NAMEID"]));
                    cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("3", data.Current(StudentData.DataType.Student)["TRANS"]));
                    DataTable table = new DataTable();
                    table.Load(cmd.ExecuteReader());
                    if (table.Rows.Count > 0)
                    {
                        var current = data.Current(StudentData.DataType.Student);
                        current["ALCT"] = table.Rows[0]["ALCT"];
                        current["NEXTBATCH"] = table.Rows[0]["NEXTBATCH"];
                        current["ALMAILDT"] = table.Rows[0]["ALMAILDT"];
                        current["UPDID"] = table.Rows[0]["UPDID"];
                        current["UPDDATETIME"] = table.Rows[0]["UPDDATETIME"];
                    }
                }
            }
        }

        /// <summary>
        /// Fills demo with the demographic rows whose SSNORIG equals the SSN, whatever their name
        /// id or transaction.
        /// </summary>
        private void LoadDemo(IDbConnection conn, string ssn, DataTable demo)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_A_Demographic.[SSNORIG], tbl_A_Demographic.[NAMEID], tbl_A_Demographic.[TRANS], tbl_A_Demographic.[HAS_PACKAGE], tbl_A_Demographic.[HAS_NSLDS], tbl_A_Demographic.[HAS_LOAN], tbl_A_Demographic.[HAS_NOTE], tbl_A_Demographic.[HAS_DOCUTRACK], tbl_A_Demographic.[HAS_PELL], tbl_A_Demographic.[SSNCURR], tbl_A_Demographic.[NAMEF], tbl_A_Demographic.[NAMEL], tbl_A_Demographic.[NAMEM], tbl_A_Demographic.[LADDRESS], tbl_A_Demographic.[LCITY], tbl_A_Demographic.[LSTATE], tbl_A_Demographic.[LZIP], tbl_A_Demographic.[LPHONE], tbl_A_Demographic.[PADDRESS], tbl_A_Demographic.[PCITY], tbl_A_Demographic.[PSTATE], tbl_A_Demographic.[PZIP], tbl_A_Demographic.[PPHONE], tbl_A_Demographic.[EMAIL], tbl_A_Demographic.[EMAIL2], tbl_A_Demographic.[LICSTATE], tbl_A_Demographic.[LICNUM], tbl_A_Demographic.[STATELEGAL], tbl_A_Demographic.[STATELEGALDATE], tbl_A_Demographic.[DOB], tbl_A_Demographic.[CITIZEN], tbl_A_Demographic.[ARN], tbl_A_Demographic.[DEPENDENCYSTATUS], tbl_A_Demographic.[INTERVIEWDATE], tbl_A_Demographic.[PADDRCHGDATE], tbl_A_Demographic.[LADDRCHGDATE], tbl_A_Demographic.[SSNCHGDATE], tbl_A_Demographic.[DOBCHGDATE], tbl_A_Demographic.[PELLSTAT], tbl_A_Demographic.[SOURCE], tbl_A_Demographic.[FTRANSNO], tbl_A_Demographic.[LASTMAILDATE], tbl_A_Demographic.[LETTERCT], tbl_A_Demographic.[DOCSTAT], tbl_A_Demographic.[TRANS_PAID_ON], tbl_A_Demographic.[ACTIVETRANS], tbl_A_Demographic.[PREVTRANS], tbl_A_Demographic.[ACTIVETRANID], tbl_A_Demographic.[ACTIVETRANDT], tbl_A_Demographic.[INSTUSE], tbl_A_Demographic.[ISIRDLMPN], tbl_A_Demographic.[PREVSSN], tbl_A_Demographic.[PREVNAMEL], tbl_A_Demographic.[PREVDOB], tbl_A_Demographic.[COUNTRYCODE], tbl_A_Demographic.[COUNSCOMPDATE], tbl_A_Demographic.[ISIRDLPLUSMPN], tbl_A_Demographic.[ISIRDLGRADMPN], tbl_A_Demographic.[ADDID], tbl_A_Demographic.[ADDDATETIME], tbl_A_Demographic.[UPDID], tbl_A_Demographic.[UPDDATETIME], tbl_A_Demographic.[TEACHENTRANCEDATE], tbl_A_Demographic.[TEACHEXITDATE], tbl_A_Demographic.[HAS_TEACH], tbl_A_Demographic.[ATBCODE], tbl_A_Demographic.[ATBCOMPLETIONDATE], tbl_A_Demographic.[ATBSTATECODE], tbl_A_Demographic.[ATBTESTADMINISTRATORCODE], tbl_A_Demographic.[ATBTESTCODE], tbl_A_Demographic.[HAS_ATB], tbl_A_Demographic.[ENROLLSTAT] FROM tbl_A_Demographic Where tbl_A_Demographic.[SSNORIG] = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                demo.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Multi-student version of LoadDemo: selects demographics whose SSNORIG appears among
        /// students matching criteria. The match is by SSN only, so one matching transaction brings
        /// in that SSN's demographic rows.
        /// </summary>
        private void LoadDemos(IDbConnection conn, string criteria, DataTable demo)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                System.Text.StringBuilder sql = new System.Text.StringBuilder("SELECT tbl_A_Demographic.[SSNORIG], tbl_A_Demographic.[NAMEID], tbl_A_Demographic.[TRANS], tbl_A_Demographic.[HAS_PACKAGE], ");
                sql.Append("tbl_A_Demographic.[HAS_NSLDS], tbl_A_Demographic.[HAS_LOAN], tbl_A_Demographic.[HAS_NOTE], tbl_A_Demographic.[HAS_DOCUTRACK], ");
                sql.Append("tbl_A_Demographic.[HAS_PELL], tbl_A_Demographic.[SSNCURR], tbl_A_Demographic.[NAMEF], tbl_A_Demographic.[NAMEL], tbl_A_Demographic.[NAMEM], ");
                sql.Append("tbl_A_Demographic.[LADDRESS], tbl_A_Demographic.[LCITY], tbl_A_Demographic.[LSTATE], tbl_A_Demographic.[LZIP], tbl_A_Demographic.[LPHONE], ");
                sql.Append("tbl_A_Demographic.[PADDRESS], tbl_A_Demographic.[PCITY], tbl_A_Demographic.[PSTATE], tbl_A_Demographic.[PZIP], tbl_A_Demographic.[PPHONE], ");
                sql.Append("tbl_A_Demographic.[EMAIL], tbl_A_Demographic.[EMAIL2], tbl_A_Demographic.[LICSTATE], tbl_A_Demographic.[LICNUM], tbl_A_Demographic.[STATELEGAL], ");
                sql.Append("tbl_A_Demographic.[STATELEGALDATE], tbl_A_Demographic.[DOB], tbl_A_Demographic.[CITIZEN], tbl_A_Demographic.[ARN], tbl_A_Demographic.[DEPENDENCYSTATUS], ");
                sql.Append("tbl_A_Demographic.[INTERVIEWDATE], tbl_A_Demographic.[PADDRCHGDATE], tbl_A_Demographic.[LADDRCHGDATE], tbl_A_Demographic.[SSNCHGDATE], ");
                sql.Append("tbl_A_Demographic.[DOBCHGDATE], tbl_A_Demographic.[PELLSTAT], tbl_A_Demographic.[SOURCE], tbl_A_Demographic.[FTRANSNO], ");
                sql.Append("tbl_A_Demographic.[LASTMAILDATE], tbl_A_Demographic.[LETTERCT], tbl_A_Demographic.[DOCSTAT], tbl_A_Demographic.[TRANS_PAID_ON], ");
                sql.Append("tbl_A_Demographic.[ACTIVETRANS], tbl_A_Demographic.[PREVTRANS], tbl_A_Demographic.[ACTIVETRANID], tbl_A_Demographic.[ACTIVETRANDT], ");
                sql.Append("tbl_A_Demographic.[INSTUSE], tbl_A_Demographic.[ISIRDLMPN], tbl_A_Demographic.[PREVSSN], tbl_A_Demographic.[PREVNAMEL], ");
                sql.Append("tbl_A_Demographic.[PREVDOB], tbl_A_Demographic.[COUNTRYCODE], tbl_A_Demographic.[COUNSCOMPDATE], tbl_A_Demographic.[ISIRDLPLUSMPN], ");
                sql.Append("tbl_A_Demographic.[ISIRDLGRADMPN], tbl_A_Demographic.[ADDID], tbl_A_Demographic.[ADDDATETIME], ");
                sql.Append("tbl_A_Demographic.[UPDID], tbl_A_Demographic.[UPDDATETIME], tbl_A_Demographic.[TEACHENTRANCEDATE], ");
                sql.Append("tbl_A_Demographic.[TEACHEXITDATE], tbl_A_Demographic.[HAS_TEACH], tbl_A_Demographic.[ATBCODE], tbl_A_Demographic.[ATBCOMPLETIONDATE], ");
                sql.Append("tbl_A_Demographic.[ATBSTATECODE], tbl_A_Demographic.[ATBTESTADMINISTRATORCODE], tbl_A_Demographic.[ATBTESTCODE], tbl_A_Demographic.[HAS_ATB], ");
                sql.Append("tbl_A_Demographic.[ENROLLSTAT] FROM tbl_A_Demographic Where tbl_A_Demographic.[SSNORIG] in (SELECT SSNORIG from tbl_P_Student");
                // With criteria "EFC > 0" the subquery becomes (SELECT SSNORIG from tbl_P_Student
                // WHERE EFC > 0); null or empty criteria leaves it selecting every student's SSN.
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" WHERE ").Append(criteria);
                }
                sql.Append(")");
                cmd.CommandText = sql.ToString();
                demo.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Loads the SSN's user database rows into a scratch table keyed by SSNORIG, creates a row
        /// when the database has none, then replaces userdb's contents with the scratch table.
        /// </summary>
        private void LoadUserDatabase(IDbConnection conn, string ssn, DataTable userdb)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM tbl_A_UserDatabase Where tbl_A_UserDatabase.[SSNORIG] = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                DataTable temp = new DataTable("tmp");
                temp.Load(cmd.ExecuteReader());
                temp.PrimaryKey = new DataColumn[] { temp.Columns["SSNORIG"] };
                // A missing row is built here with the SSN and audit fields, so every loaded
                // student has a user database row; it stays in the Added state, making it a
                // pending insert rather than an existing row.
                if (temp.Rows.Count == 0)
                {
                    DataRow rw = temp.NewRow();
                    rw["SSNORIG"] = ssn;
                    // ADDID is the current principal's UserId when that principal is a
                    // SecurityAccess, else null; the UPD fields copy the ADD values so both pairs
                    // match on creation.
                    rw["ADDID"] = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                    rw["ADDDATETIME"] = Genlib.Now;
                    rw["UPDID"] = rw["ADDID"];
                    rw["UPDDATETIME"] = rw["ADDDATETIME"];
                    temp.Rows.Add(rw);
                }
                // userdb is emptied and accepted before the merge, so Merge keeps the scratch
                // rows' states: loaded rows Unchanged and a created row Added. Because the query
                // is SELECT *, Merge also adds any column userdb lacks.
                userdb.Clear();
                userdb.AcceptChanges();
                userdb.Merge(temp);
            }
        }

        /// <summary>
        /// Multi-student version: loads user database rows for every SSN among students matching
        /// criteria and replaces userdb's contents. No rows are created here, so an SSN without a
        /// stored row has none in userdb.
        /// </summary>
        private void LoadUserDatabases(IDbConnection conn, string criteria, DataTable userdb)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                var sql = new System.Text.StringBuilder("SELECT * FROM tbl_A_UserDatabase Where SSNORIG in (Select SSNORIG from tbl_P_Student");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" WHERE ").Append(criteria);
                }
                sql.Append(")");
                cmd.CommandText = sql.ToString();
                DataTable temp = new DataTable("tmp");
                temp.Load(cmd.ExecuteReader());
                temp.PrimaryKey = new DataColumn[] { temp.Columns["SSNORIG"] };
                // Unlike LoadUserDatabase, AcceptChanges runs after the merge, so every merged row
                // ends Unchanged.
                userdb.Clear();
                userdb.Merge(temp);
                userdb.AcceptChanges();
            }
        }

        /// <summary>
        /// Reads the Tbl_P_Student rows matching SSN, name id and transaction, binding the three ?
        /// placeholders in that order.
        /// </summary>
        private void LoadStudent(IDbConnection conn, string ssn, string nameid, string trans, DataTable student)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, VERTYPE, ENDDATE, READYDATE, ALRECDATE, RECDATE, EFC, AYPROFILE, DEFAULTSTATUS, SAP, BUDCODE, BUDTITLE, PELLEFC, TI, PC, BUDGET, HOUSEPLAN, ORIGSOURCE, UNMETAMOUNT, INTWORKSTUDY, INTLOAN, PELLTOTAL, PKGRSLT, METHODCODE, PKGSTAT, ALMAILDT, ALCT, DIRSUB, DIRUNS, DIRGRADPLUS, DIRPLUS, EXPEXTERNAL, AUTOZERO, OVERAWARD, PELL_ELIGIBLE, EST_PELL, DEGREE, USERFORMULA1, USERFORMULA2, USERFORMULA3, USERFORMULA4, USERFORMULA5, USERFORMULA6, USERFORMULA7, USERFORMULA8, USERFORMULA9, USERFORMULA10, USERFORMULA11, USERFORMULA12, SIMPNEEDS, BARRBASED, REMAINNEED, YRCOLL, AWARDLTR, AWARDLTRDATE, CHANGEDFIELDS, PACKDATE, NEXTBATCH, AGGSUB, AGGUNSUB, AGGPERKINS, PELLCOA, PARSTLEGAL, MALE, ADDID, ADDDATETIME, UPDID, UPDDATETIME from Tbl_P_Student where SSNORIG = ? and NAMEID = ? and TRANS = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("nameid", nameid));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("trans", trans));
                student.Load(cmd.ExecuteReader());
            }
        }
        
        /// <summary>
        /// SSN-only overload used by LoadBySSN; the same columns, returning every transaction
        /// stored for that SSN.
        /// </summary>
        private void LoadStudent(IDbConnection conn, string ssn, DataTable student)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, VERTYPE, ENDDATE, READYDATE, ALRECDATE, RECDATE, EFC, AYPROFILE, DEFAULTSTATUS, SAP, BUDCODE, BUDTITLE, PELLEFC, TI, PC, BUDGET, HOUSEPLAN, ORIGSOURCE, UNMETAMOUNT, INTWORKSTUDY, INTLOAN, PELLTOTAL, PKGRSLT, METHODCODE, PKGSTAT, ALMAILDT, ALCT, DIRSUB, DIRUNS, DIRGRADPLUS, DIRPLUS, EXPEXTERNAL, AUTOZERO, OVERAWARD, PELL_ELIGIBLE, EST_PELL, DEGREE, USERFORMULA1, USERFORMULA2, USERFORMULA3, USERFORMULA4, USERFORMULA5, USERFORMULA6, USERFORMULA7, USERFORMULA8, USERFORMULA9, USERFORMULA10, USERFORMULA11, USERFORMULA12, SIMPNEEDS, BARRBASED, REMAINNEED, YRCOLL, AWARDLTR, AWARDLTRDATE, CHANGEDFIELDS, PACKDATE, NEXTBATCH, AGGSUB, AGGUNSUB, AGGPERKINS, PELLCOA, PARSTLEGAL, MALE, ADDID, ADDDATETIME, UPDID, UPDDATETIME from Tbl_P_Student where SSNORIG = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                student.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Places criteria after WHERE as given, so it must be a valid condition over Tbl_P_Student
        /// columns; null or empty criteria returns the whole table.
        /// </summary>
        private void LoadStudents(IDbConnection conn, string criteria, DataTable student)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                System.Text.StringBuilder sql = new System.Text.StringBuilder("Select SSNORIG, NAMEID, TRANS, VERTYPE, ENDDATE, READYDATE, ALRECDATE, RECDATE, EFC, AYPROFILE, DEFAULTSTATUS, SAP, BUDCODE, ");
                sql.Append("BUDTITLE, PELLEFC, TI, PC, BUDGET, HOUSEPLAN, ORIGSOURCE, UNMETAMOUNT, INTWORKSTUDY, INTLOAN, PELLTOTAL, PKGRSLT, METHODCODE, ");
                sql.Append("PKGSTAT, ALMAILDT, ALCT, DIRSUB, DIRUNS, DIRGRADPLUS, DIRPLUS, EXPEXTERNAL, AUTOZERO, OVERAWARD, PELL_ELIGIBLE, EST_PELL, DEGREE, ");
                sql.Append("USERFORMULA1, USERFORMULA2, USERFORMULA3, USERFORMULA4, USERFORMULA5, USERFORMULA6, USERFORMULA7, USERFORMULA8, USERFORMULA9, ");
                sql.Append("USERFORMULA10, USERFORMULA11, USERFORMULA12, SIMPNEEDS, BARRBASED, REMAINNEED, YRCOLL, AWARDLTR, AWARDLTRDATE, CHANGEDFIELDS, ");
                sql.Append("PACKDATE, NEXTBATCH, AGGSUB, AGGUNSUB, AGGPERKINS, PELLCOA, PARSTLEGAL, MALE, ADDID, ADDDATETIME, UPDID, UPDDATETIME ");
                sql.Append("from Tbl_P_Student");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" WHERE ").Append(criteria);
                }
                cmd.CommandText = sql.ToString();
                student.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Reads the budget lines of one student transaction, binding SSN, name id and transaction
        /// in that order.
        /// </summary>
        private void LoadStudentBudget(IDbConnection conn, string ssn, string nameid, string trans, DataTable budget)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, CODE, SEQNUM, DESCRIPTION, AMOUNT, CHANGEDFIELDS From Tbl_P_StudentBudget where SSNORIG = ? and NAMEID = ? and TRANS = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("nameid", nameid));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("trans", trans));
                budget.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// SSN-only overload used by LoadBySSN, returning budget lines for every transaction of the
        /// SSN.
        /// </summary>
        private void LoadStudentBudget(IDbConnection conn, string ssn, DataTable budget)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, CODE, SEQNUM, DESCRIPTION, AMOUNT, CHANGEDFIELDS From Tbl_P_StudentBudget where SSNORIG = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                budget.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Loads budget lines for students matching criteria. Unlike LoadDemos, the EXISTS subquery
        /// joins on all three key columns, so only lines of a matching transaction come back. The
        /// criteria sits in its own parentheses so an OR inside it cannot bypass that join; "EFC
        /// &gt; 0" gives WHERE EXISTS (SELECT * from Tbl_P_Student as S Where (S.SSNORIG =
        /// B.SSNORIG AND ...) AND (EFC &gt; 0)). Empty criteria returns every budget line.
        /// </summary>
        private void LoadStudentBudgets(IDbConnection conn, string criteria, DataTable budget)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                var sql = new System.Text.StringBuilder("Select SSNORIG, NAMEID, TRANS, CODE, SEQNUM, DESCRIPTION, AMOUNT, CHANGEDFIELDS From Tbl_P_StudentBudget");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" as B WHERE EXISTS (SELECT * from Tbl_P_Student as S Where (S.SSNORIG = B.SSNORIG AND S.NAMEID = B.NAMEID and S.TRANS = B.TRANS) AND (").Append(criteria).Append("))");
                }
                cmd.CommandText = sql.ToString();
                budget.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Reads the fund rows of one student transaction, binding SSN, name id and transaction in
        /// that order.
        /// </summary>
        private void LoadStudentFunds(IDbConnection conn, string ssn, string nameid, string trans, DataTable funds)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, CODE, DEC, AIDTYPE, CALC, REV, SPLIT, CHANGEDFIELDS, PREVTOTAL From tbl_P_StudentFund where SSNORIG = ? and NAMEID = ? and TRANS = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("nameid", nameid));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("trans", trans));
                funds.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// SSN-only overload used by LoadBySSN, returning fund rows for every transaction of the
        /// SSN.
        /// </summary>
        private void LoadStudentFunds(IDbConnection conn, string ssn, DataTable funds)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, CODE, DEC, AIDTYPE, CALC, REV, SPLIT, CHANGEDFIELDS, PREVTOTAL From tbl_P_StudentFund where SSNORIG = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                funds.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Same EXISTS pattern as LoadStudentBudgets with alias F: fund rows are returned only for
        /// transactions whose student row satisfies criteria, and empty criteria returns them all.
        /// </summary>
        private void LoadStudentsFunds(IDbConnection conn, string criteria, DataTable funds)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                var sql = new System.Text.StringBuilder("Select SSNORIG, NAMEID, TRANS, CODE, DEC, AIDTYPE, CALC, REV, SPLIT, CHANGEDFIELDS, PREVTOTAL From tbl_P_StudentFund");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" as F WHERE EXISTS (SELECT * from Tbl_P_Student as S Where (S.SSNORIG = F.SSNORIG AND S.NAMEID = F.NAMEID and S.TRANS = F.TRANS) AND (").Append(criteria).Append("))");
                }
                cmd.CommandText = sql.ToString();
                funds.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Reads the award term rows of one student transaction, binding SSN, name id and
        /// transaction in that order.
        /// </summary>
        private void LoadStudentAwardTerms(IDbConnection conn, string ssn, string nameid, string trans, DataTable terms)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, TERM, CODE, SPLIT, ENROLLSTAT, AMOUNT, CHANGEDFIELDS From tbl_P_StudentAwardTerms where SSNORIG = ? and NAMEID = ? and TRANS = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("nameid", nameid));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("trans", trans));
                terms.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// SSN-only overload used by LoadBySSN, returning award terms for every transaction of the
        /// SSN.
        /// </summary>
        private void LoadStudentAwardTerms(IDbConnection conn, string ssn, DataTable terms)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "Select SSNORIG, NAMEID, TRANS, TERM, CODE, SPLIT, ENROLLSTAT, AMOUNT, CHANGEDFIELDS From tbl_P_StudentAwardTerms where SSNORIG = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                terms.Load(cmd.ExecuteReader());
            }
        }
        
        /// <summary>
        /// Same EXISTS pattern as LoadStudentBudgets with alias A, joining on the three key columns
        /// before applying criteria.
        /// </summary>
        private void LoadStudentsAwardTerms(IDbConnection conn, string criteria, DataTable terms)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                var sql = new System.Text.StringBuilder("Select SSNORIG, NAMEID, TRANS, TERM, CODE, SPLIT, ENROLLSTAT, AMOUNT, CHANGEDFIELDS From tbl_P_StudentAwardTerms");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" as A WHERE EXISTS (SELECT * from Tbl_P_Student as S Where (S.SSNORIG = A.SSNORIG AND S.NAMEID = A.NAMEID and S.TRANS = A.TRANS) AND (").Append(criteria).Append("))");
                }
                cmd.CommandText = sql.ToString();
                terms.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Reads the term definitions of one student transaction, binding SSN, name id and
        /// transaction in that order.
        /// </summary>
        private void LoadStudentTermDef(IDbConnection conn, string ssn, string nameid, string trans, DataTable termdef)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_StudentTermDef.[SSNORIG], tbl_P_StudentTermDef.[NAMEID], tbl_P_StudentTermDef.[TRANS], tbl_P_StudentTermDef.[TERM], tbl_P_StudentTermDef.[ENROLLDESC], tbl_P_StudentTermDef.[TERMDESC] FROM tbl_P_StudentTermDef where SSNORIG = ? and NAMEID = ? and TRANS = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("nameid", nameid));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("trans", trans));
                termdef.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// SSN-only overload used by LoadBySSN, returning term definitions for every transaction of
        /// the SSN.
        /// </summary>
        private void LoadStudentTermDef(IDbConnection conn, string ssn, DataTable termdef)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl_P_StudentTermDef.[SSNORIG], tbl_P_StudentTermDef.[NAMEID], tbl_P_StudentTermDef.[TRANS], tbl_P_StudentTermDef.[TERM], tbl_P_StudentTermDef.[ENROLLDESC], tbl_P_StudentTermDef.[TERMDESC] FROM tbl_P_StudentTermDef where SSNORIG = ?";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                termdef.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Same EXISTS pattern as LoadStudentBudgets with alias T; both Calc and Batch modes use
        /// it.
        /// </summary>
        private void LoadStudentsTermDefs(IDbConnection conn, string criteria, DataTable termdef)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                var sql = new System.Text.StringBuilder("SELECT tbl_P_StudentTermDef.[SSNORIG], tbl_P_StudentTermDef.[NAMEID], tbl_P_StudentTermDef.[TRANS], tbl_P_StudentTermDef.[TERM], tbl_P_StudentTermDef.[ENROLLDESC], tbl_P_StudentTermDef.[TERMDESC] FROM tbl_P_StudentTermDef");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" as T WHERE EXISTS (SELECT * from Tbl_P_Student as S Where (S.SSNORIG = T.SSNORIG AND S.NAMEID = T.NAMEID and S.TRANS = T.TRANS) AND (").Append(criteria).Append("))");
                }
                cmd.CommandText = sql.ToString();
                termdef.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Reads the failed fund rows of one student transaction, binding SSN, name id and
        /// transaction in that order.
        /// </summary>
        private void LoadFundsNotAwarded(IDbConnection conn, string ssn, string nameid, string trans, DataTable failed)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS, [SEQ], FUNDCODE, REJECTREASON, METHODCODE FROM tbl_P_StudentFailedFunds where SSNORIG = ? and NAMEID = ? and TRANS = ?;";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("nameid", nameid));
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("trans", trans));
                failed.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// SSN-only overload used by LoadBySSN, returning failed fund rows for every transaction of
        /// the SSN.
        /// </summary>
        private void LoadFundsNotAwarded(IDbConnection conn, string ssn, DataTable failed)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS, SEQ, FUNDCODE, REJECTREASON, METHODCODE FROM tbl_P_StudentFailedFunds where SSNORIG = ?;";
                cmd.Parameters.Add(Gen.SchoolDatabase.CreateParameter("ssn", ssn));
                failed.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Same EXISTS pattern as LoadStudentBudgets with alias F, used only in Batch mode.
        /// </summary>
        private void LoadStudentsFundsNotAwarded(IDbConnection conn, string criteria, DataTable failed)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                var sql = new System.Text.StringBuilder("SELECT SSNORIG, NAMEID, TRANS, SEQ, FUNDCODE, REJECTREASON, METHODCODE FROM tbl_P_StudentFailedFunds");
                if (!string.IsNullOrEmpty(criteria))
                {
                    sql.Append(" as F WHERE EXISTS (SELECT * from Tbl_P_Student as S Where (S.SSNORIG = F.SSNORIG AND S.NAMEID = F.NAMEID and S.TRANS = F.TRANS) AND (").Append(criteria).Append("))");
                }
                cmd.CommandText = sql.ToString();
                failed.Load(cmd.ExecuteReader());
            }
        }

        /// <summary>
        /// Adds dt to ds when no table of that name exists, making ds its owner, since a DataTable
        /// can belong to only one DataSet. Otherwise dt's rows are merged into the existing table:
        /// matched by primary key where dt defines one, with the incoming values replacing the
        /// current ones, and appended where it defines none.
        /// </summary>
        private void AddOrMerge(DataSet ds, DataTable dt)
        {
            if (ds.Tables.Contains(dt.TableName))
            {
                ds.Tables[dt.TableName].Merge(dt);
            }
            else
            {
                ds.Tables.Add(dt);
            }
        }

        /// <summary>
        /// Event handler to aid in cascacing delete records.  Delete records are not automatically updated
        /// in data relations when there is a child relation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DBInterface_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            // A deleted row keeps only its Original version, so the walk below finds children
            // through the Original values of the parent's key.
            if (e.StatementType == System.Data.StatementType.Delete && e.Row.Table.ChildRelations.Count > 0)
            {
                foreach (System.Data.DataRelation rel in e.Row.Table.ChildRelations)
                {
                    foreach (System.Data.DataRow child in e.Row.GetChildRows(rel.RelationName, System.Data.DataRowVersion.Original))
                    {
                        // Two levels are walked: grandchildren first, then the child itself, and
                        // each is accepted only when already marked Deleted. AcceptChanges removes
                        // such a row from its table, so the later DataTableUpdate of that table
                        // sends no delete of its own. Rows in other states, and deeper levels, are
                        // left alone.
                        foreach (System.Data.DataRelation child2 in child.Table.ChildRelations)
                        {
                            foreach (System.Data.DataRow child3 in child.GetChildRows(child2.RelationName, System.Data.DataRowVersion.Original))
                            {
                                if (child3.RowState == System.Data.DataRowState.Deleted)
                                {
                                    child3.AcceptChanges();
                                }
                            }
                        }
                        if (child.RowState == System.Data.DataRowState.Deleted)
                        {
                            child.AcceptChanges();
                        }
                    }
                }
            }
            else if (e.StatementType == System.Data.StatementType.Update &&
                string.Equals(e.Row.Table.TableName, "tbl_P_Student", StringComparison.OrdinalIgnoreCase) && 
                e.Row.ColumnChanged("Trans", System.Data.DataRowVersion.Original, System.Data.DataRowVersion.Default))
            {
                //If the students transactions changed, we need the child records of the original transactions to get a proper update.
                //this is from a student transacation transfer after a ISIR upload from EDE(so it only comes into play on new registrations)
                //This has to be done because a package command will generate a new tran key to the original program, but will remove
                //and then add the student records to the new transaction.  The trans number cannot be changedin a child row unless the key
                //is broken, so we need the child rows to get the update.
                foreach (System.Data.DataRelation rel in e.Row.Table.ChildRelations)
                {
                    // Reached when a tbl_P_Student row is updated and ColumnChanged reports Trans
                    // differing between its Original and Default versions; the table name is
                    // compared ignoring case because the DataSet names it Tbl_P_Student. Children
                    // are found through the Original key, which still holds the old Trans.
                    foreach (System.Data.DataRow child in e.Row.GetChildRows(rel.RelationName, System.Data.DataRowVersion.Original))
                    {
                        foreach (System.Data.DataRelation child2 in child.Table.ChildRelations)
                        {
                            foreach (System.Data.DataRow child3 in child.GetChildRows(child2.RelationName, System.Data.DataRowVersion.Original))
                            {
                                // AcceptChanges then SetModified leaves each grandchild marked as
                                // a plain modified row, so when its table is written later in Save
                                // it is sent as an update carrying its current values.
                                child3.AcceptChanges();
                                child3.SetModified();
                            }
                        }
                        // The child is reset after its own children, the same order as in the
                        // delete branch; only these two levels are reached.
                        child.AcceptChanges();
                        child.SetModified();
                    }
                }
            }
        }
    }
}
