/*
 * Wraps one StudentData dataset that holds a student's demographic, student, budget, fund,
 * award-term and term-definition rows, and loads, edits, packages and saves it through
 * DBInterface. Callers load or create a student, then read and write columns by table and field
 * name through GetField and SetField, which act on each table's current row as moved by the
 * navigator methods. The fund methods walk the term-definition rows to split an amount across
 * terms and then add a fund row and matching award-term rows. Save commits, recomputes user
 * formulas, packaging status and estimated Pell, then persists. In batch and calculator modes a
 * set of lookup tables is loaded once and moved from one student dataset to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Dispose releases the student dataset and the cached supporting tables. Every public accessor
    /// works on the single student field, so one instance serves one student or one batch at a
    /// time.
    /// </summary>
    internal class PkgDomain : IDisposable
    {
        //Do not change without consulting the Help Team. 
        public enum Mode
        {
            /// <summary>
            /// ReadOnly is the only mode in which LoadStudent neither adds a missing student row
            /// nor recalculates user formulas.
            /// </summary>
            ReadOnly = 0,
            Single = 1,
            /// <summary>
            /// Batch and Calc both count as batch mode. That mode turns on the shared supporting
            /// tables, and DBInterface loads receive it as the inverted flag !IsBatchMode.
            /// </summary>
            Batch = 2,
            Calc = 3 //Packaging Calculator
        }

        /// <summary>
        /// Each value is the index of its table in supportingTables. The values must therefore stay
        /// within 0 to 5 to fit the six-slot array built in SetSupportingTables.
        /// </summary>
        private enum SupportingTableType
        {
            TermDefinitions = 0,
            Budgets = 1,
            SAP = 2,
            Settings = 3,
            Funds = 4,
            UserFormulas = 5
        }

        /// <summary>
        /// Raised when the student reports a budget or AY profile change. The event data carries
        /// the name of the table the listener is expected to refresh.
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> StudentChildTableUpdate;

        /// <summary>
        /// The one dataset for the loaded student or batch. It is null until NewStudent,
        /// LoadStudent or LoadStudents runs, and most accessors return a default value or false
        /// while it is null.
        /// </summary>
        private StudentData student;
        private bool disposedValue = false;
        /// <summary>
        /// Batch-mode lookup tables loaded once and attached to each student dataset in turn. A
        /// DataTable can belong to only one DataSet, so they are removed before the student dataset
        /// is cleared, replaced or disposed.
        /// </summary>
        private DataTable[] supportingTables;
        /// <summary>
        /// Pell award schedule. It is loaded from the application database on first use by
        /// RecalcPell or AddPellFund and kept for the life of this object.
        /// </summary>
        private DataTable pellTable;
        /// <summary>
        /// AY profiles found by primary key. The Pell methods read PELLFORMULA, PELL2PERC and Code
        /// from the matching row. It is loaded from the school database on first use and then kept.
        /// </summary>
        private DataTable aypTable;

        public PkgDomain(PkgDomain.Mode m = PkgDomain.Mode.Single)
        {
            ProcessingMode = m;
        }

        public PkgDomain.Mode ProcessingMode { get; private set; }

        /// <summary>
        /// Counts Student-type records, which in batch loads means one per loaded award. Returns 0
        /// when no student is loaded.
        /// </summary>
        public int NumberOfAwards
        {
            get
            {
                if (student != null)
                {
                    return student.NumberOfRecords(StudentData.DataType.Student);
                }

                return 0;
            }
        }

        public bool IsBatchMode
        {
            get
            {
                return ProcessingMode == Mode.Batch || ProcessingMode == Mode.Calc;
            }
        }

        /// <summary>
        /// True when the current student row is Added or Detached, meaning it has not been accepted
        /// into the dataset yet. Such rows have no Original version, which is why IsChangedField
        /// reports no change for them.
        /// </summary>
        public bool IsNewAward
        {
            get
            {
                var newaward = false;

                if (student != null)
                {
                    var audc = student.Current(StudentData.DataType.Student);

                    if (audc != null)
                    {
                        newaward = audc.Row.RowState == DataRowState.Added || audc.Row.RowState == DataRowState.Detached;
                    }
                }

                return newaward;
            }
        }

        /// <summary>
        /// Builds an empty student in memory: one demographic row holding the SSN and source, and
        /// one committed student row holding the name id. Nothing is written to the database here.
        /// </summary>
        public void NewStudent(string ssn, string nameid, string source)
        {
            // On first use the dataset is created, and its lookup tables are attached before the
            // change handlers are hooked. Later calls reuse the same dataset and handlers.
            if (student == null)
            {
                student = new StudentData();
                student.InitNavigation();
                SetSupportingTables();
                student.AYProfileChanged += Student_AYProfileChanged;
                student.BudgetChanged += Student_BudgetChanged;
            }
            else
            {
                // The shared tables must come out before Clear, because DataSet.Clear empties the
                // rows of every table it contains and would wipe the cached lookup data.
                ReleaseSupportingTables();
                student.Data.Clear();
            }

            student.AddNew(StudentData.DataType.Demographic);
            //Using SetField to put SSN in demographic
            SetField("Tbl_A_Demographic", "SSNORIG", ssn);
            SetField("Tbl_A_Demographic", "Source", source);

            student.AddNew(StudentData.DataType.Student);
            //Normalized
            SetField("Tbl_P_Student", "NAMEID", nameid);

            // Committing the student table moves the new row out of its pending state before the
            // lookup tables are detached and attached again.
            student.CommitTable(StudentData.DataType.Student);
            //get rid of supporting tables on the new student and add them to the package
            ReleaseSupportingTables();
            SetSupportingTables();
        }

        /// <summary>
        /// This is the one to use when changing students in batch mode, because removing and adding the child tables is 'expensive'
        /// </summary>        
        public bool LoadStudent(string ssn, string nameid = "", string trans = "", bool createstudent = true)
        {
            // success becomes true only when a demographic record exists and either createstudent
            // is set or a student record was found. In ReadOnly mode a missing student row is
            // still reported as success, but no row is added.
            var success = false;
            var dab = new DBInterface();

            #region handle child tables
            // Handlers are unhooked and the shared tables detached before the load. The loader may
            // hand back the same StudentData instance, and hooking again without unhooking would
            // fire each handler twice.
            if (student != null)
            {
                student.AYProfileChanged -= Student_AYProfileChanged;
                student.BudgetChanged -= Student_BudgetChanged;
                ReleaseSupportingTables();
            }

            // The trans-key load is used only when both nameid and trans are given. If either one
            // is empty, the student is loaded by SSN alone.
            if (string.IsNullOrEmpty(nameid) || string.IsNullOrEmpty(trans))
            {
                student = dab.LoadBySSN(ssn, !IsBatchMode, student);
            }
            else
            {
                student = dab.LoadByTrankey(ssn, nameid, trans, !IsBatchMode, student);
            }

            student.AYProfileChanged += Student_AYProfileChanged;
            student.BudgetChanged += Student_BudgetChanged;

            // Without a demographic record nothing else is done, and the lookup tables stay
            // detached from the returned dataset.
            if (student.NumberOfRecords(StudentData.DataType.Demographic) > 0)
            {
                if (createstudent || student.NumberOfRecords(StudentData.DataType.Student) > 0)
                {
                    success = true;

                    //Normalized this needs to be reloaded to get the children now that we know the namid and trans
                    if (student.NumberOfRecords(StudentData.DataType.Student) == 0 && !(string.IsNullOrEmpty(nameid) || string.IsNullOrEmpty(trans)))
                    {
                        student = dab.LoadBySSN(ssn, !IsBatchMode, student);
                    }

                    // The lookup tables are attached only after the last reload, so they join the
                    // dataset that is actually kept.
                    SetSupportingTables();

                    // A student row is created for an existing demographic record that has none.
                    // Its keys come from the arguments, falling back to the demographic NAMEID and
                    // to TRANS "00".
                    if (ProcessingMode != Mode.ReadOnly && student.NumberOfRecords(StudentData.DataType.Student) == 0)
                    {
                        student.AddNew(StudentData.DataType.Student);

                        //Using SetField to put SSN, NAMEID, Trans in student
                        SetField("tbl_P_Student", "SSNORIG", ssn);

                        if (!(string.IsNullOrEmpty(nameid)))
                        {
                            SetField("tbl_P_Student", "NAMEID", nameid);
                        }
                        else
                        {
                            SetField("Tbl_P_Student", "NAMEID", GetField<string>("TBL_A_Demographic", "NAMEID"));
                        }


                        if (!(string.IsNullOrEmpty(trans)))
                        {
                            SetField("tbl_P_Student", "TRANS", trans);
                        }
                        else
                        {
                            SetField("Tbl_P_Student", "TRANS", "00");
                        }
                        // DataRow column lookup is case-insensitive, so both writes hit the same
                        // column, and the second leaves the column's declared default value in
                        // place.
                        SetField("Tbl_P_Student", "AYProfile", DBNull.Value);
                        //A user can manually change the profile AyProfile should represent the packages AYProfile (or none).
                        SetField("Tbl_P_Student", "AyProfile", student.Data.Tables["Tbl_P_Student"].Columns["AYPROFILE"].DefaultValue);
                    }
                    else if (ProcessingMode != Mode.ReadOnly)
                    {
                        // An existing student row gets its user formulas refreshed at once, so
                        // those fields reflect current fund and field values before any edit.
                        RecalcUserFormulas();
                    }
                }
            }
            #endregion

            return success;
        }

        /// <summary>
        /// Only batch and calc modes load anything; other modes return 0 and leave the current
        /// student untouched. The return value is the number of student records loaded, and the
        /// lookup tables are attached only when that number is above zero.
        /// </summary>
        public int LoadStudents(string criteria)
        {
            int retval = 0;
            if (IsBatchMode)
            {
                var dab = new DBInterface();

                if (student != null)
                {
                    student.AYProfileChanged -= Student_AYProfileChanged;
                    student.BudgetChanged -= Student_BudgetChanged;
                    ReleaseSupportingTables();
                }

                student = dab.LoadStudents(criteria, ProcessingMode, student);
                student.AYProfileChanged += Student_AYProfileChanged;
                student.BudgetChanged += Student_BudgetChanged;

                //Normalized
                retval = student.NumberOfRecords(StudentData.DataType.Student);

                if (retval > 0)
                {
                    SetSupportingTables();
                }
            }

            return retval;
        }

        /// <summary>
        /// Reports whether the dataset has pending changes, and false when no student is loaded.
        /// </summary>
        public bool HasChanges()
        {
            var changes = false;
            if (student != null)
            {
                changes = student.HasChanges();
            }
            return changes;
        }

        public bool Save()
        {
            // Returns false when no student is loaded, when the commit leaves row errors, or when
            // DBInterface.Save fails.
            bool success = false;

            if (student != null)
            {
                // Commit runs first so pending edits are pushed into the rows and validated. The
                // errors check then covers them before any derived field is written.
                student.Commit();

                if (!student.Data.HasErrors)
                {
                    if (HasChanges())
                    {
                        //This one isn't always seen with the data, so sometimes it doesn't attach.
                        SetField("Tbl_P_Student", "EXPEXTERNAL", true);
                    }
                    // The derived fields are recomputed in this order after the commit and before
                    // the save, so the persisted row carries the current user formulas, packaging
                    // status and estimated Pell.
                    RecalcUserFormulas();
                    SetPackagingStatus();
                    //Set Estimated pell
                    RecalcPell();
                    var dab = new DBInterface();
                    //Normalized
                    success = dab.Save(student);
                }
            }

            return success;
        }

        [NextCycle("1920", "Change the ISIR flag update to be a data macro, too late in the cycle to change it for 1819")]
        public bool DeleteStudent()
        {
            // Deletes the current student row, persists the dataset through DBInterface.Save and
            // passes the row's SSNORIG to ResetISIRFlag. Returns the result of Save.
            var deleted = false;
            var dr = student.Current(StudentData.DataType.Student);
           
            if (dr != null)
            {
                dr.Delete();
            }

            var ssnorig = dr["SSNORIG"].ToString();

            var dab = new DBInterface();
            deleted = dab.Save(student);
            dab.ResetISIRFlag(ssnorig);

            return deleted;
        }

        public bool NeedRepackage()
        {
            // Returns false for any student not marked as packaged. For a packaged one, a change
            // to a listed student or demographic field, or to any term's enrollment description,
            // counts as needing a repackage.
            var need = false;

            //If a user has not packaged we don't care what happens
            if (GetField<bool>("Tbl_P_Student", "Ispackaged"))
            {
                //Only somethings cause a repack:
                need = IsFieldValueChanged("Tbl_P_Student", "YRCOLL") ||
                    IsFieldValueChanged("Tbl_A_Demographic", "STATELEGAL") ||
                    IsFieldValueChanged("Tbl_P_Student", "PARSTLEGAL") ||
                    IsFieldValueChanged("Tbl_P_Student", "HOUSEPLAN") ||
                    IsFieldValueChanged("Tbl_P_Student", "BudCode") ||
                    IsFieldValueChanged("Tbl_P_Student", "Budget");

                // The count check is needed because a do-while body runs once even for an empty
                // table.
                if (!need && GetNumberOfRecords("tbl_P_StudentTermDef") > 0)
                {
                    MoveFirst("tbl_P_StudentTermDef");

                    do
                    {
                        need = IsFieldValueChanged("tbl_P_StudentTermDef", "ENROLLDESC");
                    }
                    while (!need && MoveNext("tbl_P_StudentTermDef"));
                }


                //We aren't going to run the full ruleset, but we need to know the student is completing
                if (need && string.Equals(GetField<string>("tbl_P_Student", "PKGSTAT"), "M", StringComparison.OrdinalIgnoreCase))
                {
                    // For status M, need stays true only while no award-term Amount has changed.
                    // The first changed Amount sets it false and ends the loop.
                    MoveFirst("Tbl_P_StudentAwardTerms");
                    do
                    {
                        need = !IsFieldValueChanged("Tbl_P_StudentAwardTerms", "Amount");
                    }
                    while (need && MoveNext("Tbl_P_StudentAwardTerms"));
                }
            }

            return need;
        }

        /// <summary>
        /// Checks the database to see if there are outstanding documents on the selected student
        /// </summary>
        /// <returns>True if there are outstanding documents, false otherwise</returns>
        public bool NeedsDocuments()
        {
            // Asks the database, keyed by the current student's SSNORIG, rather than looking in
            // the in-memory dataset.
            var dbi = new DBInterface();
            return dbi.HasOutstandingDocuments(GetField<string>("Tbl_P_Student", "SSNORIG"));
        }

        /// <summary>
        /// Checks the dataset for any errors
        /// </summary>
        /// <returns>True if errors were found, false otherwise</returns>
        public bool HasErrors()
        {
            // When no errors are flagged yet, this commits pending edits and checks again. Calling
            // it therefore has the side effect of committing the dataset.
            var haserrors = false;

            if (student != null)
            {
                haserrors = student.Data.HasErrors;

                if (!haserrors)
                {
                    student.Commit();
                    haserrors = student.Data.HasErrors;
                }
            }

            return haserrors;
        }

        public List<PkgError> GetErrors()
        {
            // Stays null when no student is loaded, so callers get null rather than an empty list.
            List<PkgError> retval = null;

            if (student != null)
            {
                retval = student.GetErrors();
            }

            return retval;
        }

        /// <summary>
        /// Sets the field in the current row of the table
        /// </summary>
        /// <param name="table">The raw table name</param>
        /// <param name="field">The raw field name</param>
        /// <param name="value">The new value of the field</param>
        /// <returns>True if the value was added</returns>
        public bool SetField(string table, string field, object value)
        {
            // Returns false without changing anything when no student is loaded, the table name
            // has no mapping in ConvertTableToDataType, or the table has no current row. A null
            // value is stored as DBNull.
            var success = false;

            if (student != null)
            {
                var d = ConvertTableToDataType(table);
                if (d != null)
                {
                    var dr = student.Current((StudentData.DataType)d);

                    if (dr != null)
                    {
                        try
                        {
                            // A DataException, including its read-only and non-null subtypes, is
                            // logged and turned into false. An unknown column name raises
                            // ArgumentException, which is not caught here.
                            dr[field] = (value == null) ? DBNull.Value : value;
                            success = true;

                            //Confirm we need to set it as current, in increase the speed by reducing work.
                            var cur = student.Current((StudentData.DataType)d);
                            // DataRowComparer compares rows by their column values. When the
                            // current row no longer matches dr, dr is made current again so later
                            // reads on this table see the row just written.
                            if (cur == null || !(DataRowComparer.Default.Equals(dr.Row, cur.Row)))
                            {
                                student.SetCurrentItem((StudentData.DataType)d, dr);
                            }
                        }
                        catch (DataException ex)
                        {
                            ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Failure, 0);
                            success = false;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Returns if the field in the current row has changed
        /// </summary>
        /// <param name="table">The table name, not the description</param>
        /// <param name="field">The fieldname, not the description</param>
        /// <returns>True if the field changed</returns>
        public bool IsChangedField(string table, string field)
        {
            // Always false for a new award, because an Added or Detached row has no Original
            // version to compare against.
            bool success = false;
            var dt = ConvertTableToDataType(table);

            if (student != null && !IsNewAward && dt != null)
            {
                success = student.IsChangedField((StudentData.DataType)dt, field);
            }

            return success;
        }

        public bool IsFieldValueChanged(string table, string field)
        {
            // Unlike IsChangedField, this does not exclude new awards. It passes the request
            // straight to the student for any mapped table.
            var changed = false;
            var dt = ConvertTableToDataType(table);

            if (student != null && dt != null)
            {
                changed = student.IsFieldValueChanged((StudentData.DataType)dt, field);
            }

            return changed;
        }

        /// <summary>
        /// Current value of field in the specified table
        /// </summary>
        public T GetField<T>(string table, string field)
        {
            // Reads the Default version, which is the proposed value while a row is being edited
            // and the current value otherwise.
            return GetField<T>(table, field, DataRowVersion.Default);
        }

        /// <summary>
        /// Used to 'view' a complete data table.
        /// </summary>
        public DataTable GetTable(string table)
        {
            // Returns the live table held in the dataset, so edits made through it change the
            // student data directly. Returns null when no student is loaded or the name is absent.
            DataTable dt = null;

            if (student != null && student.Data.Tables.Contains(table))
            {
                dt = student.Data.Tables[table];
            }

            return dt;
        }

        public int GetNumberOfRecords(string table)
        {
            // Returns -1 rather than 0 when no student is loaded or the table name is unmapped, so
            // callers can tell "unknown" from "empty".
            int retval = -1;

            if (student != null)
            {
                var ut = ConvertTableToDataType(table);
                if (ut != null)
                {
                    retval = student.NumberOfRecords((StudentData.DataType)ut);
                }
            }

            return retval;
        }

        public int GetNextSplit()
        {
            // Returns one more than the highest Split among the fund rows, or 1 when there are
            // none, because Max over no rows yields DBNull. For example, splits 1, 2 and 4 give 5.
            // The cast requires Split to be stored as int.
            int retval = 1;
            var compute = student.Data.Tables["Tbl_P_StudentFund"].Compute("Max(Split)", string.Empty);
            if (compute != null && !DBNull.Value.Equals(compute))
            {
                retval = (int)compute + 1;
            }

            return retval;
        }

        #region navigator functions;
        /// <summary>
        /// MoveFirst, MovePrevious and MoveLast move the cursor but return false in every case.
        /// Only MoveNext reports the result of the move.
        /// </summary>
        public bool MoveFirst(string table)
        {
            var dt = ConvertTableToDataType(table);
            if (student != null && dt != null)
            {
                student.MoveFirst((StudentData.DataType)dt);
            }

            return false;
        }

        public bool MovePrevious(string table)
        {
            var dt = ConvertTableToDataType(table);
            if (student != null && dt != null)
            {
                student.MovePrevious((StudentData.DataType)dt);
            }

            return false;
        }

        public bool MoveNext(string table)
        {
            // Passes on StudentData.MoveNext's result. Every loop in this class runs do-while on
            // it, treating true as having moved to another row.
            var isEOF = false;

            var dt = ConvertTableToDataType(table);
            if (student != null && dt != null)
            {
                isEOF = student.MoveNext((StudentData.DataType)dt);
            }

            return isEOF;
        }

        public bool MoveLast(string table)
        {
            var dt = ConvertTableToDataType(table);
            if (student != null && dt != null)
            {
                student.MoveLast((StudentData.DataType)dt);
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Calculates the amount of funds awarded for both need OR noneed both
        /// </summary>
        /// <param name="needbased">True to print need based awards, false for non-need</param>
        /// <returns>The calculated amount of funds calculated for the package</returns>
        public Int32 CalculateFundsAwarded(bool needbased)
        {
            // Passes the request to the student, and returns 0 when none is loaded.
            Int32 retval = 0;

            if (student != null)
            {
                retval = student.CalculateFundsAwarded(needbased);
            }
            return retval;

        }

        /// <summary>
        /// Used for calculating the 10 user formulas in the school profile
        /// </summary>
        public void RecalcUserFormulas()
        {
            // Each visible row of Tbl_P_UserFormulas, taken in DefaultView order, fills the next
            // USERFORMULAn column of the student, starting at 1. The ten-formula limit therefore
            // comes from how many rows that table holds.
            var uftable = student.Data.Tables["Tbl_P_UserFormulas"];
            var ndx = 1;

            //I wonder if we can cache this longer term like the settings...
            var min = (long)int.MinValue;
            var max = (long)int.MaxValue;
            var ttuple = ApplicationObjects.DataDictionary.GetItemPart("P.F.USERFORMULA1", DataDictionaryEnum.DataPart.DataFormatter) as Tuple<string, string>;
            if (ttuple != null)
            {
                min = Convert.ToInt64(ttuple.Item1);
                max = Convert.ToInt64(ttuple.Item2);
            }


            // The operands are read as int and combined as long, so a product such as 50000 ×
            // 50000 = 2500000000 does not overflow. It is clamped to max instead.
            foreach (DataRowView dr in uftable.DefaultView)
            {
                long left = GetUserFormulaValue((string)dr["Table1"], (string)dr["Field1"]);

                long right = GetUserFormulaValue((string)dr["Table2"], (string)dr["Field2"]);

                // An operand other than the four handled below leaves the result at 0.
                var formulaResult = 0L;
                switch ((string)dr["Operand"])
                {
                    case "+":
                        formulaResult = left + right;
                        break;
                    case "-":
                        formulaResult = left - right;
                        break;
                    case "*":
                        formulaResult = left * right;
                        break;
                    case "/":
                        if (right != 0) // Solves div by zero issue on divisor
                        {                       
                            // Long division truncates toward zero, so 7 / 2 gives 3 and -7 / 2
                            // gives -3. A zero divisor leaves the result at 0.
                            formulaResult = left / right;
                        }
                        break;
                }

                // With bounds 0 and 999, a result of 1200 stores 999 and a result of -5 stores 0.
                // ndx advances in every branch, so each formula row keeps its own column.
                if (formulaResult >= min && formulaResult <= max)
                {
                    SetField("Tbl_P_Student", $"USERFORMULA{ndx++}", formulaResult);
                }
                else if (formulaResult < min)
                {
                    SetField("Tbl_P_Student", $"USERFORMULA{ndx++}", min);
                }
                else if (formulaResult > max)
                {
                    SetField("Tbl_P_Student", $"USERFORMULA{ndx++}", max);
                }
                else
                {
                    SetField("Tbl_P_Student", $"USERFORMULA{ndx++}", DBNull.Value);
                }

            }


        }

        public void RecalcPell()
        {
            // Only students with DEFAULTSTATUS N or Z who are PELL_ELIGIBLE get an estimate. Every
            // other student has Est_Pell set to 0. The estimate is the sum of per-term amounts,
            // and no fund rows are written here.
            if ((string.Equals(GetField<string>("Tbl_P_Student", "DEFAULTSTATUS"), "N", StringComparison.OrdinalIgnoreCase) || string.Equals(GetField<string>("Tbl_P_Student", "DEFAULTSTATUS"), "Z", StringComparison.OrdinalIgnoreCase)) && GetField<bool>("Tbl_P_Student", "PELL_ELIGIBLE"))
            {
                double estPell = 0;
                int pellFormula = 0;
                double pell2perc = 0;

                // Both lookup tables are loaded once and reused for every later student on this
                // object.
                if (pellTable == null)
                    LoadPellTable();

                // numTerms counts every term-definition row, including terms that are skipped
                // below. With three rows, one of them at EnrollStat 5, formula 1 gives the two
                // counted terms a third each, so the total is two thirds of the award.
                int numTerms = GetNumberOfRecords("tbl_P_StudentTermDef");

                if (aypTable == null)
                    LoadAYPTable();

                // With no matching profile, the formula stays 0, no case below matches, and each
                // term adds 0.
                DataRow ayProfile = aypTable.Rows.Find(GetField<string>("Tbl_P_Student", "AYPROFILE"));

                if (ayProfile != null)
                {
                    pellFormula = ayProfile.Field<int>("PELLFORMULA");
                    pell2perc = ayProfile.Field<double>("PELL2PERC");
                }

                MoveFirst("tbl_P_StudentTermDef");

                do
                {
                    // The term definition is found by the profile's Code and the term number. The
                    // null-conditional lets a missing profile search with a null code instead of
                    // throwing.
                    DataRow terms = GetTable("Tbl_P_TermDefinition").Rows.Find(new object[] { ayProfile?["Code"], GetField<int>("Tbl_P_StudentTermDef", "Term") });
                    double pellPercent = 0;

                    if (terms != null)
                        pellPercent = System.DBNull.Value.Equals(terms["PELLPERC"]) ? 0.0 : (double)terms["PELLPERC"];

                    int enrollStatus = GetField<int>("tbl_P_StudentTermDef", "EnrollStat");

                    // Terms with EnrollStat 5 add nothing.
                    if (enrollStatus != 5)
                    {
                        // In a do-while loop, continue jumps to the MoveNext condition, so the
                        // term is skipped and the loop still advances.
                        if (pellPercent == 0 && (pellFormula == 3 || pellFormula == 6))
                            continue;

                        // Formula 4 always prices at status 1 and formula 5 at status 3. Formula 6
                        // maps statuses below 4 to 3 and the rest to 4. Any other formula keeps
                        // the term's own status.
                        switch (pellFormula)
                        {
                            case 4:
                                enrollStatus = 1;
                                break;
                            case 5:
                                enrollStatus = 3;
                                break;
                            case 6:
                                if (enrollStatus < 4)
                                    enrollStatus = 3;
                                else
                                    enrollStatus = 4;
                                break;
                        }

                        // Selects schedule rows whose COA range contains PellCOA and whose EFC
                        // range contains PellEFC. Only the first match is used, and no match
                        // leaves the term at 0.
                        DataRow[] pellAmts = pellTable.Select(string.Format(@"EnrollStat = {0} AND COA_MIN <= {1} AND COA_MAX >= {2} AND EFC_MIN <= {3} and EFC_MAX >= {4}",
                                                                enrollStatus,
                                                                GetField<int>("Tbl_P_Student", "PellCOA"),
                                                                GetField<int>("Tbl_P_Student", "PellCOA"),
                                                                GetField<int>("Tbl_P_Student", "PellEFC"),
                                                                GetField<int>("Tbl_P_Student", "PellEFC")));

                        double termAmount = 0;
                        double percent = 0;

                        if (pellAmts.Length > 0)
                        {
                            switch (pellFormula)
                            {
                                // Even split: with PellAmt 6000 and 2 term rows, each counted term
                                // adds 3000.
                                case 1:
                                    // Even Distribution
                                    termAmount = (int)pellAmts[0]["PellAmt"];
                                    pellPercent = 1.0 / numTerms;
                                    if (numTerms > 0)
                                        termAmount = termAmount / numTerms;
                                    break;
                                // With PellAmt 6000, PELL2PERC 150 and 3 term rows, each counted
                                // term adds 6000 × 1.5 / 3 = 3000. A PELL2PERC of 0 means the full
                                // amount divided by the number of terms.
                                case 2:
                                    // Zero 1st
                                    if (pell2perc != 0)
                                    {
                                        percent = pell2perc / 100.0;
                                        termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;

                                    }
                                    else
                                    {
                                        termAmount = (int)pellAmts[0]["PellAmt"];
                                    }

                                    if (numTerms > 0)
                                        termAmount = termAmount / numTerms;
                                    break;
                                // Payment period: each term adds its own PELLPERC share of the
                                // award, so 50 on an award of 6000 adds 3000.
                                case 3:
                                case 6:
                                    // Payment Period
                                    percent = pellPercent / 100.0;
                                    termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;
                                    break;
                                // With PELL2PERC 100 and a term PELLPERC of 50, the term adds 6000
                                // × 1.0 × 0.5 = 3000. With PELL2PERC 0 it falls back to an even
                                // split.
                                case 4:
                                    // Zero 1st + Payment
                                    if (pell2perc != 0)
                                    {
                                        percent = pell2perc / 100.0;
                                        termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;
                                        termAmount = termAmount * (pellPercent / 100.0);

                                    }
                                    else
                                    {
                                        termAmount = (int)pellAmts[0]["PellAmt"];

                                        if (numTerms > 0)
                                            termAmount = termAmount / numTerms;
                                    }
                                    break;


                                // Same arithmetic as formula 4. The difference is only the status
                                // 3 used for the schedule lookup above.
                                case 5:
                                    if (pell2perc != 0)
                                    {
                                        percent = pell2perc / 100.0;
                                        termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;
                                        termAmount = termAmount * (pellPercent / 100.0);

                                    }
                                    else
                                    {
                                        termAmount = (int)pellAmts[0]["PellAmt"];

                                        if (numTerms > 0)
                                            termAmount = termAmount / numTerms;
                                    }
                                    break;
                            }
                        }

                        estPell = estPell + termAmount;

                    }
                }
                while (MoveNext("tbl_P_StudentTermDef"));

                // The estimate is rounded half away from zero before being stored as an int, so
                // 2500.5 becomes 2501.
                SetField("Tbl_P_Student", "Est_Pell", (int)Math.Round(estPell, MidpointRounding.AwayFromZero));

            }
            else
            {
                SetField("Tbl_P_Student", "Est_Pell", 0);
            }
        }

        /// <summary>
        /// Add a Pell fund with a specific code
        /// </summary>
        /// <param name="code">The pell fund code</param>
        /// <returns>True if the fund was added successfully, false if there was a problem</returns>
        public bool AddPellFund(string code)
        {
            bool success = false;

            // Requires the student to be Pell eligible, DEFAULTSTATUS not Y, no F-type fund
            // already attached, and fewer funds than the maximum. Otherwise false is returned with
            // nothing changed.
            if (GetField<bool>("Tbl_P_Student", "Pell_Eligible") && !string.Equals(GetField<string>("Tbl_P_Student", "DEFAULTSTATUS"), "Y", StringComparison.OrdinalIgnoreCase) && !IsPellAwarded() &&
                GetNumberOfRecords("tbl_P_StudentFund") < PackagingConstants.MaximumNumberOfFunds)
            {
                // The fund's CurrBalance is the most that can be spread across the terms. A
                // balance of 0 or less skips the calculation, which leaves Est_Pell at 0 and adds
                // no fund.
                DataRow drFund = student.Data.Tables["Tbl_P_Fund"].Rows.Find(code);
                Dictionary<int, Tuple<double, double>> amountByTerm = new Dictionary<int, Tuple<double, double>>();

                if (drFund != null)
                {
                    var maxFundAmount = (int)drFund["CurrBalance"];
                    double estPell = 0;

                    #region calculate Est Pell and set the fund.

                    if (maxFundAmount > 0)
                    {
                        #region Fix Code for ED 

                        //This doesn't get removed with every student load, dang.
                        if (pellTable == null)
                            LoadPellTable();

                        int numTerms = GetNumberOfRecords("tbl_P_StudentTermDef");

                        if (aypTable == null)
                            LoadAYPTable();

                        int pellFormula = 0;
                        double pell2perc = 0;

                        DataRow ayProfile = aypTable.Rows.Find(GetField<string>("Tbl_P_Student", "AYPROFILE"));

                        if (ayProfile != null)
                        {
                            pellFormula = ayProfile.Field<int>("PELLFORMULA");
                            pell2perc = ayProfile.Field<double>("PELL2PERC");
                        }

                        MoveFirst("tbl_P_StudentTermDef");

                        // Per-term amounts are computed as in RecalcPell. Each term's entry also
                        // keeps a percent, which is used later to choose the term that absorbs
                        // rounding residue.
                        do
                        {
                            DataRow terms = GetTable("Tbl_P_TermDefinition").Rows.Find(new object[] { ayProfile?["Code"], GetField<int>("Tbl_P_StudentTermDef", "Term") });
                            double pellPercent = 0;

                            if (terms != null)
                                pellPercent = System.DBNull.Value.Equals(terms["PELLPERC"]) ? 0.0 : (double)terms["PELLPERC"];

                            int enrollStatus = GetField<int>("tbl_P_StudentTermDef", "EnrollStat");

                            if (enrollStatus != 5)
                            {
                                if (pellPercent == 0 && (pellFormula == 3 || pellFormula == 6))
                                    continue;

                                switch (pellFormula)
                                {
                                    case 4:
                                        enrollStatus = 1;
                                        break;
                                    case 5:
                                        enrollStatus = 3;
                                        break;
                                    case 6:
                                        if (enrollStatus < 4)
                                            enrollStatus = 3;
                                        else
                                            enrollStatus = 4;
                                        break;
                                }

                                DataRow[] pellAmts = pellTable.Select(string.Format(@"EnrollStat = {0} AND COA_MIN <= {1} AND COA_MAX >= {2} AND EFC_MIN <= {3} and EFC_MAX >= {4}",
                                                                        enrollStatus,
                                                                        GetField<int>("Tbl_P_Student", "PellCOA"),
                                                                        GetField<int>("Tbl_P_Student", "PellCOA"),
                                                                        GetField<int>("Tbl_P_Student", "PellEFC"),
                                                                        GetField<int>("Tbl_P_Student", "PellEFC")));

                                double termAmount = 0;
                                double percent = 0;
                                if (pellAmts.Length > 0)
                                {
                                    switch (pellFormula)
                                    {
                                        // pellPercent becomes 1 / numTerms, so every term has a
                                        // nonzero percent and can take the residue.
                                        case 1:
                                            // Even Distribution
                                            termAmount = (int)pellAmts[0]["PellAmt"];
                                            pellPercent = 1.0 / numTerms;
                                            if (numTerms > 0)
                                                termAmount = termAmount / numTerms;
                                            break;
                                        case 2:
                                            // Zero 1st
                                            if (pell2perc != 0)
                                            {
                                                percent = pell2perc / 100.0;
                                                termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;

                                            }
                                            else
                                            {
                                                termAmount = (int)pellAmts[0]["PellAmt"];
                                            }

                                            // For formulas 2, 4 and 5, the stored percent is
                                            // PELL2PERC / 100, which is 0 when PELL2PERC is 0. In
                                            // that case no term is preferred for the residue.
                                            if (numTerms > 0)
                                                termAmount = termAmount / numTerms;

                                            //This is a little off despite what can be selected elsewhere.
                                            pellPercent = percent;
                                            break;
                                        case 3:
                                        case 6:
                                            // Payment Period
                                            percent = pellPercent / 100.0;
                                            termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;
                                            break;
                                        case 4:
                                            // Zero 1st + Payment
                                            if (pell2perc != 0)
                                            {
                                                percent = pell2perc / 100.0;
                                                termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;
                                                termAmount = termAmount * (pellPercent / 100.0);

                                            }
                                            else
                                            {
                                                termAmount = (int)pellAmts[0]["PellAmt"];

                                                if (numTerms > 0)
                                                    termAmount = termAmount / numTerms;
                                            }
                                            //Pell percent here is a percent of a percent.  The amount shared between one term and the other is the same
                                            //I didn't find a difference in how 08-09 worked, so reverting to that
                                            pellPercent = percent;
                                            break;
                                        case 5:
                                            if (pell2perc != 0)
                                            {
                                                percent = pell2perc / 100.0;
                                                termAmount = Convert.ToDouble(pellAmts[0]["PellAmt"]) * percent;
                                                termAmount = termAmount * (pellPercent / 100.0);

                                            }
                                            else
                                            {
                                                termAmount = (int)pellAmts[0]["PellAmt"];

                                                if (numTerms > 0)
                                                    termAmount = termAmount / numTerms;
                                            }
                                            pellPercent = percent;
                                            break;

                                    }

                                    estPell = estPell + termAmount;
                                    // The balance caps the award term by term. With balance 5000
                                    // and three terms of 3000, the terms get 3000, 2000 and 0.
                                    // estPell still adds the uncapped 9000 for Est_Pell.
                                    if (maxFundAmount > termAmount)
                                    {
                                        amountByTerm[GetField<int>("tbl_P_StudentTermDef", "Term")] = new Tuple<double, double>(termAmount, pellPercent);
                                        maxFundAmount -= (int)Math.Round(termAmount, MidpointRounding.AwayFromZero);
                                    }
                                    else
                                    {
                                        amountByTerm[GetField<int>("tbl_P_StudentTermDef", "Term")] = new Tuple<double, double>((double)maxFundAmount, pellPercent);
                                        maxFundAmount = 0;
                                    }

                                }

                            }
                        }
                        while (MoveNext("tbl_P_StudentTermDef"));

                        #endregion
                    }

                    //Spread estPell evenly across terms(per schoolparms), with residual (due to remainder) going to the first.

                    //This seems to disagree with pasteup, maybe higher precision.  Eh.
                    SetField("Tbl_P_Student", "Est_Pell", (int)Math.Round(estPell, MidpointRounding.AwayFromZero));

                    // Rounding each term can drift from the rounded total. The residue is added to
                    // the first preferred term or taken from the last one, so the stored whole
                    // amounts add up to the rounded total.
                    var amttotal = 0.0d;
                    var amttotalemph = 0;
                    foreach (var tup in amountByTerm.Values)
                    {
                        amttotal += tup.Item1;
                        amttotalemph += (int)Math.Round(tup.Item1, MidpointRounding.AwayFromZero);
                    }
                    var resid = (int)Math.Round(amttotal, MidpointRounding.AwayFromZero) - amttotalemph;
                    // For example, three terms of 333.33 total 1000, but each rounds to 333,
                    // giving 999. The residue of +1 makes the first term 334. Two terms of 2.5
                    // total 5 but round to 6, so -1 takes the last term down to 2.
                    if (resid > 0)
                    {
                        //add it to the first
                        var firstterm = amountByTerm.Keys.Where(x => amountByTerm[x].Item2 != 0).DefaultIfEmpty(amountByTerm.Keys.Min()).Min();
                        amountByTerm[firstterm] = new Tuple<double, double>(amountByTerm[firstterm].Item1 + resid, amountByTerm[firstterm].Item2);
                    }
                    else if (resid < 0)
                    {
                        //subtract it from the last
                        var lastterm = amountByTerm.Keys.Where(x => amountByTerm[x].Item2 != 0).DefaultIfEmpty(amountByTerm.Keys.Max()).Max();
                        amountByTerm[lastterm] = new Tuple<double, double>(amountByTerm[lastterm].Item1 + resid, amountByTerm[lastterm].Item2);
                    }

                    // The fund and its award terms are added only when the total rounds above
                    // zero. Otherwise success stays false.
                    if (Math.Round(amttotal, MidpointRounding.AwayFromZero) > 0)
                    {

                        //structure
                        #region Add user named 'fund' eg: Pell Grant
                        if (student.AddNew(StudentData.DataType.Fund))
                        {
                            // Code, aid type, split and calculated amount are set before
                            // CommitTable, and the decision and revised amount after it. The
                            // decision takes the default value of the student's PKGRSLT column.
                            SetField("tbl_P_StudentFund", "Code", code);

                            SetField("tbl_P_StudentFund", "AidType", "F");
                            SetField("tbl_P_StudentFund", "Split", GetNextSplit());
                            SetField("tbl_P_StudentFund", "Calc", Math.Round(amttotal, MidpointRounding.AwayFromZero));
                            student.CommitTable(StudentData.DataType.Fund);

                            //Normalized
                            SetField("tbl_P_StudentFund", "DEC", student.Data.Tables["Tbl_P_Student"].Columns["PKGRSLT"].DefaultValue);
                            SetField("tbl_P_StudentFund", "REV", Math.Round(amttotal, MidpointRounding.AwayFromZero));
                        }

                        // Every term-definition row gets an award-term row, skipped terms
                        // included. Only terms that received an amount get an Amount value.
                        MoveFirst("tbl_P_StudentTermDef");

                        do
                        {
                            #region Add user named 'fund' to each selected term
                            student.AddNew(StudentData.DataType.Terms);
                            SetField("tbl_P_StudentAwardTerms", "Term", GetField<int>("tbl_P_StudentTermDef", "Term"));
                            SetField("tbl_P_StudentAwardTerms", "EnrollStat", GetField<int>("tbl_P_StudentTermDef", "EnrollStat"));

                            if (amountByTerm.ContainsKey(GetField<int>("tbl_P_StudentTermDef", "Term")))
                            {
                                SetField("Tbl_P_StudentAwardTerms", "Amount", (int)Math.Round(amountByTerm[GetField<int>("tbl_P_StudentTermDef", "Term")].Item1, MidpointRounding.AwayFromZero));
                            }
                            #endregion
                        }
                        while (MoveNext("tbl_P_StudentTermDef"));
                        #endregion


                        student.Commit();

                        // PELLTOTAL holds the rounded total. AddFund(string, int, string) returns
                        // it for Pell funds.
                        SetField("tbl_P_Student", "PELLTOTAL", Math.Round(amttotal, MidpointRounding.AwayFromZero));
                        success = true;
                    }

                    #endregion
                }

            }

            return success;
        }

        /// <summary>
        /// Adds a non-pell fund eg: Stafford loans, work study, etc...
        /// </summary>
        /// <param name="code">The fund code to add funds for in terms of the student</param>
        /// <param name="amountbyterm">The amount per term to assign</param>
        /// <returns>The sum of the terms, 0 if there was a problem</returns>
        public int AddFund(string code, int[] amountbyterm, string decision="")
        {
            // The return value is the sum of the array, or 0 when the fund is missing, its
            // CurrBalance is below that sum, or the student's PkgStat is N.
            var retval = amountbyterm.Sum();
            var drFund = student.Data.Tables["Tbl_P_Fund"].Rows.Find(code);

            if (drFund != null && drFund.Field<int>("CurrBalance") >= retval && !GetField<string>("Tbl_P_Student", "PkgStat").Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                #region Add user named 'fund' eg: Pell Grant
                if(student.AddNew(StudentData.DataType.Fund))
                {
                    SetField("tbl_P_StudentFund", "Code", code);
                    SetField("tbl_P_StudentFund", "DEC", string.IsNullOrEmpty(decision) ? student.Data.Tables["Tbl_P_Student"].Columns["PKGRSLT"].DefaultValue : decision);
                    SetField("tbl_P_StudentFund", "AidType", drFund.Field<string>("AidType"));
                    SetField("tbl_P_StudentFund", "Split", GetNextSplit());
                    SetField("tbl_P_StudentFund", "Calc", retval);
                    student.CommitTable(StudentData.DataType.Fund);
     
                    SetField("tbl_P_StudentFund", "REV", retval);
                }
                #endregion

                MoveFirst("tbl_P_StudentTermDef");

                // Amounts are matched to term-definition rows by position: element i goes to the
                // i-th term in cursor order. Terms beyond the array get an award-term row with no
                // Amount.
                int i = 0;
                do
                {
                #region Add user named 'fund' to each selected term
                    student.AddNew(StudentData.DataType.Terms);
                    SetField("tbl_P_StudentAwardTerms", "Term", GetField<int>("tbl_P_StudentTermDef", "Term"));
                    SetField("tbl_P_StudentAwardTerms", "EnrollStat", GetField<int>("tbl_P_StudentTermDef", "EnrollStat"));
                    if (i < amountbyterm.Length)
                    {
                        SetField("Tbl_P_StudentAwardTerms", "Amount", amountbyterm[i]);
                        i++;
                    }       
                #endregion
                }
                while (MoveNext("tbl_P_StudentTermDef"));

                student.Commit();
            }
            else
            {
                retval = 0;
            }

            return retval;
        }

        public int AddFund(string code, int amount, string decision = "")
        {
            // Returns the whole amount spread across the terms, or 0 when the fund is missing, the
            // fund limit is reached, or the total rounds to 0. For an F-type fund the amount is
            // ignored and the Pell total is returned instead.
            var retval = 0;

            DataRow drFund = student.Data.Tables["Tbl_P_Fund"].Rows.Find(code);


            if (drFund != null)
            {
                if (((string)drFund["AidType"]).Equals("F", StringComparison.OrdinalIgnoreCase))
                {
                    if (AddPellFund(code))
                    {
                        retval = GetField<int>("Tbl_P_Student", "PELLTOTAL");
                    }
                }
                else if (GetNumberOfRecords("tbl_P_StudentFund") < PackagingConstants.MaximumNumberOfFunds)
                {
                    // The request is capped at the fund's balance. Asking for 4000 from a balance
                    // of 3000 spreads 3000.
                    amount = Math.Min(amount, (int)drFund["Currbalance"]);

                    Dictionary<int, Tuple<double, double>> amountByTerm = new Dictionary<int, Tuple<double, double>>();
                    double tempAmount = 0;

                    int numTerms = GetNumberOfRecords("tbl_P_StudentTermDef");

                    MoveFirst("tbl_P_StudentTermDef");
                    do
                    {
                        // Unlike the Pell path, the term definition is found with the student's
                        // AYPROFILE value itself as the first key part.
                        DataRow terms = GetTable("Tbl_P_TermDefinition").Rows.Find(new object[] { GetField<string>("Tbl_P_Student", "AYPROFILE"), GetField<int>("Tbl_P_StudentTermDef", "Term") });
                        // Loan types P, U and D get no entry for terms at EnrollStat 4. Terms at
                        // EnrollStat 5, or without a term definition, get none either.
                        int enrollStatus = GetField<int>("tbl_P_StudentTermDef", "EnrollStat");

                        //Account for Loans in disbursements, which is 'half' the time of summer loans
                        if (enrollStatus == 4 && (((string)drFund["AidType"]).Equals("P", StringComparison.OrdinalIgnoreCase) ||
                            ((string)drFund["AidType"]).Equals("U", StringComparison.OrdinalIgnoreCase) ||
                            ((string)drFund["AidType"]).Equals("D", StringComparison.OrdinalIgnoreCase)))
                        {
                            //do nothing
                        }
                        else if (enrollStatus != 5 && terms != null)
                        {
                            // The percent comes from the term-definition column that matches the
                            // fund's aid type. O and V split evenly by the number of terms. Any
                            // other aid type gives 0 for the term.
                            double percent = 0;

                            if (((string)drFund["AidType"]).Equals("G", StringComparison.OrdinalIgnoreCase) || ((string)drFund["AidType"]).Equals("R", StringComparison.OrdinalIgnoreCase) || ((string)drFund["AidType"]).Equals("T", StringComparison.OrdinalIgnoreCase)) //Grants - set percent to default if not distribution
                            {
                                percent = terms.Field<double>("Grants") * .01;
                            }
                            else if (((string)drFund["AidType"]).Equals("E", StringComparison.OrdinalIgnoreCase))//FSEOG
                            {
                                percent = terms.Field<double>("FSEOG") * .01;
                            }
                            else if (((string)drFund["AidType"]).Equals("K", StringComparison.OrdinalIgnoreCase))//Perkins
                            {
                                percent = terms.Field<double>("PERKINS") * .01;
                            }
                            else if (((string)drFund["AidType"]).Equals("W", StringComparison.OrdinalIgnoreCase) || ((string)drFund["AidType"]).Equals("Y", StringComparison.OrdinalIgnoreCase))//FWS
                            {
                                percent = terms.Field<double>("FWS") * .01;
                            }
                            else if (((string)drFund["AidType"]).Equals("S", StringComparison.OrdinalIgnoreCase))
                            {
                                percent = terms.Field<double>("LOANS") * .01;
                            }
                            //Account for Loans in disbursements, which is 'half' the time of summer loans
                            else if (((string)drFund["AidType"]).Equals("P", StringComparison.OrdinalIgnoreCase) ||
                            ((string)drFund["AidType"]).Equals("U", StringComparison.OrdinalIgnoreCase) ||
                            ((string)drFund["AidType"]).Equals("D", StringComparison.OrdinalIgnoreCase) ||
                            ((string)drFund["AidType"]).Equals("N", StringComparison.OrdinalIgnoreCase) ||
                            ((string)drFund["AidType"]).Equals("L", StringComparison.OrdinalIgnoreCase))
                            {
                                percent = terms.Field<double>("OTHERLOAN") * .01;
                            }
                            else if (((string)drFund["AidType"]).Equals("O", StringComparison.OrdinalIgnoreCase) || ((string)drFund["AidType"]).Equals("V", StringComparison.OrdinalIgnoreCase))
                            {
                                percent = 1.0 / numTerms;
                            }

                            // With 3000 to spread and Grants percentages of 50 and 50, each term
                            // gets 1500.
                            tempAmount = amount * percent;

                            amountByTerm[GetField<int>("tbl_P_StudentTermDef", "Term")] = new Tuple<double, double>(tempAmount, percent);
                        }
                    }
                    while (MoveNext("tbl_P_StudentTermDef"));

                    //Distribute leftover amounts
                    var amttotal = 0.0d;
                    var amttotalemph = 0;
                    foreach (var tup in amountByTerm.Values)
                    {
                        amttotal += tup.Item1;
                        amttotalemph += (int)Math.Round(tup.Item1, MidpointRounding.AwayFromZero);
                    }
                    var resid = (int)Math.Round(amttotal, MidpointRounding.AwayFromZero) - amttotalemph;
                    // A zero percent yields a zero amount, so a nonzero residue means some term
                    // has a nonzero percent. The Min and Max below therefore always have a
                    // candidate.
                    if (resid > 0)
                    {
                        //add it to the first
                        var firstterm = amountByTerm.Keys.Where(x => amountByTerm[x].Item2 != 0).Min();
                        amountByTerm[firstterm] = new Tuple<double, double>(amountByTerm[firstterm].Item1 + resid, amountByTerm[firstterm].Item2);
                    }
                    else if (resid < 0)
                    {
                        //subtract it from the last
                        var lastterm = amountByTerm.Keys.Where(x => amountByTerm[x].Item2 != 0).Max();
                        amountByTerm[lastterm] = new Tuple<double, double>(amountByTerm[lastterm].Item1 + resid, amountByTerm[lastterm].Item2);
                    }



                    // Only a total that rounds above zero creates the fund and its award terms.
                    // retval is then rebuilt from the amounts actually written.
                    if (Math.Round(amttotal, MidpointRounding.AwayFromZero) > 0)
                    {
                        var fundtotaltoadd = (int)(drFund["CurrBalance"]);
                        var targettoadd = 0;

                        //structure
                        #region Add user named 'fund' to each selected term
                        retval = 0;
                        if (student.AddNew(StudentData.DataType.Fund))
                        {
                            SetField("tbl_P_StudentFund", "Code", code);

                            SetField("tbl_P_StudentFund", "AidType", drFund.Field<string>("AidType"));
                            SetField("tbl_P_StudentFund", "Split", GetNextSplit());
                            SetField("tbl_P_StudentFund", "Calc", Math.Round(amttotal, MidpointRounding.AwayFromZero));
                            student.CommitTable(StudentData.DataType.Fund);
                            SetField("tbl_P_StudentFund", "DEC", string.IsNullOrEmpty(decision) ? student.Data.Tables["Tbl_P_Student"].Columns["PKGRSLT"].DefaultValue : decision);
                            // REV and each term Amount are floored at 0, while a negative total
                            // still remains in Calc.
                            SetField("tbl_P_StudentFund", "REV", Math.Max(0, Math.Round(amttotal, MidpointRounding.AwayFromZero)));
                        }

                        MoveFirst("tbl_P_StudentTermDef");
                        do
                        {
                            student.AddNew(StudentData.DataType.Terms);
                            SetField("tbl_P_StudentAwardTerms", "Term", GetField<int>("tbl_P_StudentTermDef", "Term"));
                            SetField("tbl_P_StudentAwardTerms", "EnrollStat", GetField<int>("tbl_P_StudentTermDef", "EnrollStat"));

                            // retval adds up the rounded, non-negative per-term amounts, so the
                            // caller receives what was actually assigned.
                            if (amountByTerm.ContainsKey(GetField<int>("tbl_P_StudentTermDef", "Term")))
                            {
                                //Ensure non-negative entries for calculations, but still validate total.
                                targettoadd = Math.Max(0, (int)Math.Round(amountByTerm[GetField<int>("tbl_P_StudentTermDef", "Term")].Item1, MidpointRounding.AwayFromZero));
                                fundtotaltoadd -= targettoadd;
                                retval += targettoadd;
                                SetField("Tbl_P_StudentAwardTerms", "Amount", targettoadd);
                            }
                        }
                        while (MoveNext("tbl_P_StudentTermDef"));

                        student.Commit();
                        #endregion
                    }
                }
            }
            return retval;

        }

        /// <summary>
        /// Looks through the current student's fund rows under the StudentToFunds relation. Any row
        /// with AidType F counts as Pell.
        /// </summary>
        public bool IsPellAwarded()
        {
            var ispell = false;

            var drStudentFund = student.Current(StudentData.DataType.Student).Row.GetChildRows("StudentToFunds");

            foreach (var dr in drStudentFund)
            {
                if (string.Equals((string)dr["AidType"], "F", StringComparison.OrdinalIgnoreCase))
                {
                    ispell = true;
                    break;
                }
            }

            return ispell;
        }

        /// <summary>
        /// Removes the funds marked for automatic unpackaging from the student and renumbers the remaining splits
        /// </summary>
        public void RemoveFunds()
        {
            // The loop runs once per starting fund row. A deleted row is not followed by MoveNext,
            // and only kept rows advance the cursor, so each row is visited once.
            MoveFirst("Tbl_P_StudentFund");
            var numrecs = GetNumberOfRecords("Tbl_P_StudentFund");
            for (var i = 0; i < numrecs; i++)
            {
                var drFund = GetTable("Tbl_P_Fund").Rows.Find(GetField<string>("Tbl_P_StudentFund", "Code"));
                if (drFund != null && drFund.Field<bool>("Auto_Unpackage"))
                {
                    student.Delete(StudentData.DataType.Fund);
                }
                else
                {
                    MoveNext("Tbl_P_StudentFund");
                }
            }

            MoveFirst("Tbl_P_StudentFund");
            numrecs = GetNumberOfRecords("Tbl_P_StudentFund");
            // The remaining funds are renumbered 1 to n in cursor order. Splits 1, 2 and 3 with 2
            // removed become 1 and 2.
            for (var i = 0; i < numrecs; i++)
            {
                SetField("Tbl_P_StudentFund", "Split", i + 1);
                MoveNext("Tbl_P_StudentFund");
            }

            student.Commit();
            // AcceptChanges marks each visible award-term row Unchanged. A later save then sends
            // none of their pending inserts or edits.
            foreach (DataRowView r in student.Data.Tables["tbl_P_StudentAwardTerms"].DefaultView)
            {
                //All of these appear as "added" all over again.  Translates into extraneous records.
                r.Row.AcceptChanges();
            }
        }

        /// <summary>
        /// Function used to Total all awarded funds
        /// </summary>
        /// <returns>Totals all of the award column in the fund table</returns>

        public Int32 TotalFundsAwarded()
        {
            // Sums REV across all fund rows and returns 0 when there are none. The cast requires
            // the SUM result to be an Int64.
            Int32 retval = 0;

            var amount = GetTable("Tbl_P_StudentFund").Compute("SUM(REV)", string.Empty);


            if (amount != null && !DBNull.Value.Equals(amount))
            {
                retval = (int)((long)amount);
            }

            return retval;
        }

        public void RefreshAwardLetter()
        {
            // Passes the whole student dataset to DBInterface to refresh the award letter.
            var dbi = new DBInterface();
            dbi.RefreshAwardLetter(student);
        }
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag makes later calls do nothing. The cached supporting tables
            // are disposed after the student so they are detached from its dataset first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    CleanupStudent();
                    if (supportingTables != null)
                    {
                        foreach (var item in supportingTables)
                        {
                            if (item != null)
                            {
                                item.Dispose();
                            }
                        }
                    }
                    supportingTables = null;
                }
                disposedValue = true;
            }
        }


        /// <summary>
        /// Maps the six per-student table names to their data types, ignoring case. Any other name
        /// yields null, which makes the field and navigator methods return defaults and do nothing.
        /// </summary>
        private static StudentData.DataType? ConvertTableToDataType(string table)
        {
            StudentData.DataType? tt = null;

            if (string.Equals(table, "Tbl_A_Demographic", StringComparison.OrdinalIgnoreCase))
            {
                tt = StudentData.DataType.Demographic;
            }
            else if (string.Equals(table, "Tbl_P_Student", StringComparison.OrdinalIgnoreCase))
            {
                tt = StudentData.DataType.Student;
            }
            else if (string.Equals(table, "Tbl_P_StudentBudget", StringComparison.OrdinalIgnoreCase))
            {
                tt = StudentData.DataType.Budget;
            }
            else if (string.Equals(table, "tbl_P_StudentFund", StringComparison.OrdinalIgnoreCase))
            {
                tt = StudentData.DataType.Fund;
            }
            else if (string.Equals(table, "tbl_P_StudentAwardTerms", StringComparison.OrdinalIgnoreCase))
            {
                tt = StudentData.DataType.Terms;
            }
            else if (string.Equals(table, "tbl_P_StudentTermDef", StringComparison.OrdinalIgnoreCase))
            {
                tt = StudentData.DataType.TermDefinition;
            }

            return tt;
        }

        private void CleanupStudent()
        {
            // The shared tables are detached and the handlers unhooked before the student is
            // disposed, so nothing still points at the disposed dataset.
            if (student != null)
            {
                ReleaseSupportingTables();
                student.AYProfileChanged -= Student_AYProfileChanged;
                student.BudgetChanged -= Student_BudgetChanged;
                student.Dispose();
                student = null;
            }
        }

        private void ReleaseSupportingTables()
        {
            // Only batch mode attaches the shared tables, so only batch mode removes them. Tables
            // not present in the dataset are passed over.
            if (student != null && IsBatchMode)
            {
                if (supportingTables != null)
                {
                    foreach (var item in supportingTables)
                    {
                        if (student.Data.Tables.Contains(item.TableName))
                        {
                            student.Data.Tables.Remove(item);
                        }
                    }
                }
            }
        }

        private void SetSupportingTables()
        {
            // These are the tables that were retrieved as TableName*1
            // that needed to be read from the database only once per AwardYr
            // These are TermDefintion, Budgets, SAPProfiles, Parms & Funds
            if (IsBatchMode)
            {
                // The six lookup tables are read once over a single school-database connection.
                // Later calls only attach the cached instances.
                if (supportingTables == null)
                {
                    var dbi = new DBInterface();
                    using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();

                        if (supportingTables == null)
                        {
                            supportingTables = new DataTable[6];
                        }
                        supportingTables[(int)SupportingTableType.Budgets] = dbi.LoadBudgets(conn);
                        supportingTables[(int)SupportingTableType.TermDefinitions] = dbi.LoadTermDefinitions(conn);
                        supportingTables[(int)SupportingTableType.SAP] = dbi.LoadSAP(conn);
                        supportingTables[(int)SupportingTableType.Settings] = dbi.LoadSettings(conn);
                        supportingTables[(int)SupportingTableType.Funds] = dbi.LoadFunds(conn);
                        supportingTables[(int)SupportingTableType.UserFormulas] = dbi.LoadUserFormulas(conn);
                    }
                }

                // Adding a table that still belongs to another DataSet throws, so each call here
                // must follow a ReleaseSupportingTables on the previous dataset.
                foreach (var item in supportingTables)
                {
                    student.Data.Tables.Add(item);
                }
            }
        }


        private int GetUserFormulaValue(string table, string field)
        {
            // Returns 0 when the value is missing, DBNull or in a table GetField cannot map.
            var retval = 0;

            // For tbl_P_Fund, the field name is treated as a fund code, and the value is the sum
            // of REV over the student's fund rows with that code.
            if (!table.Equals("tbl_P_Fund", StringComparison.OrdinalIgnoreCase))
            {
                retval = GetField<int>(table, field);
            }
            else
            {
                //Maybe we should allow these returns to be changed/formatted (ie abs())
                //Setup parent/child relationship
                System.Data.DataView dv = (this.student.Current(StudentData.DataType.Student)).CreateChildView("StudentToFunds");
                Object compute;
                // Without a relation filter, the fund rows are matched on the student's SSNORIG,
                // NAMEID and TRANS. Single quotes in NAMEID are doubled to stay inside the
                // expression's string literal.
                if (string.IsNullOrEmpty(dv.RowFilter)) //Check if there is a filter
                {
                    compute = student.Data.Tables["tbl_P_StudentFund"].Compute("Sum(Rev)", string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}' AND Code = '{3}'", GetField<string>("Tbl_P_Student", "SSNORIG"), GetField<string>("Tbl_P_Student", "NAMEID").Replace("'", "''"), GetField<string>("Tbl_P_Student", "TRANS"), field));
                }
                else 
                {
                    // When the child view already has a filter, that filter is reused in
                    // parentheses and the code condition is added to it.
                    compute = student.Data.Tables["tbl_P_StudentFund"].Compute("Sum(Rev)", string.Format("({0}) AND Code = '{1}'", dv.RowFilter,field));
                }
                //Compute the value
                if (compute != null && !DBNull.Value.Equals(compute))
                {
                    retval = Convert.ToInt32(compute);
                }
            }
            return retval;
        }

        private void LoadPellTable()
        {
            // The Pell schedule comes from the application database, while the AY profiles below
            // come from the school database.
            using (var conn=ApplicationObjects.ApplicationDatabase.CreateConnection())
            {
                conn.Open();

                var dbi = new DBInterface();
                pellTable = dbi.LoadPellTables(conn);

            }
        }
        private void LoadAYPTable()
        {
            using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();

                var dbi = new DBInterface();
                aypTable = dbi.LoadAYPTables(conn);

            }
        }

        private void SetPackagingStatus()
        {
            // Students already at P, H or M keep their status here. Any other student whose
            // AYProfile, BudCode or YRCOLL is missing also keeps their current status unchanged.
            if (!GetField<string>("Tbl_P_Student", "PkgStat").InIgnoreCase("P", "H", "M"))
            {
                var pkgstat = "N";

                if (!string.IsNullOrEmpty(GetField<string>("Tbl_P_Student", "AYProfile")) &&
                    !string.IsNullOrEmpty(GetField<string>("Tbl_P_Student", "BudCode")) &&
                    !DBNull.Value.Equals(GetField<object>("Tbl_P_Student", "YRCOLL")))
                {
                    // When all three are present, the status becomes U if it was already U and R
                    // otherwise. It is lowered to N if the student's SAP profile has PKGFLAG set
                    // or documents are outstanding.
                    if (GetField<string>("Tbl_P_Student", "PkgStat").Equals("U"))
                    {
                        //Preserve the manual flag
                        pkgstat = "U";
                    }
                    else
                    {
                        pkgstat = "R";
                    }

                    //SAP ProfilePackageFlag Issue
                    if (student.Data.Tables.Contains("Tbl_P_SAP"))
                    {
                        var dr = student.Data.Tables["Tbl_P_SAP"].Rows.Find(GetField<string>("Tbl_P_Student", "SAP"));
                        if (dr != null && (bool)dr["PKGFLAG"])
                        {
                            pkgstat = "N";
                        }
                    }

                    if (!string.Equals(pkgstat, "N", StringComparison.OrdinalIgnoreCase))
                    {
                        //b16 college scorecard.  It doesn't fit here, but there's no good place to put it that covers all cases.
                        var dbi = new DBInterface();
                        if (dbi.HasOutstandingDocuments(GetField<string>("Tbl_P_Student", "SSNORIG")))
                            pkgstat = "N";
                    }

                    SetField("Tbl_P_Student", "PkgStat", pkgstat);
                }
            }

            //Not ready to proceed.
            if (string.Equals(GetField<string>("Tbl_P_Student", "PkgStat", DataRowVersion.Original), "P", StringComparison.OrdinalIgnoreCase) &&
                //Not the manual flag.
                !string.Equals(GetField<string>("Tbl_P_Student", "PkgStat"), "U", StringComparison.OrdinalIgnoreCase))
            {
                // A student whose stored status was P, and who is not at U, becomes M when more
                // than four fields changed or any field outside the five listed names changed. A
                // change to AWARDLTR alone keeps P, while a change to BudCode gives M.
                var chgfields = student.ChangedFields();
                //Here's the issue' with ED's distinction of "banner" fields and not the others we see, it's the changedfield list.  Not all of which are banner.
                //Stop using basic xor comparison here since it was causing unnecessary repackagings when setting an award letter
                if (chgfields.Count > 4 || chgfields.FirstOrDefault(x => !x.InIgnoreCase("Tbl_p_student.AWARDLTR", "Tbl_p_student.AWARDLTRDATE", "Tbl_p_student.NEXTBATCH", "Tbl_p_student.REMAINNEED", "Tbl_P_student.CHANGEDFIELDS")) != null)
                {
                    SetField("Tbl_P_Student", "PkgStat", "M");
                }


            }
        }

        /// <summary>
        /// Returns default(T), such as null, 0 or false, when no student is loaded, the table is
        /// unmapped, there is no current row, the version is absent, or the value is DBNull.
        /// Tbl_P_ParmGeneral is read from its first row. The cast is an unbox, so T must match the
        /// column's stored type exactly.
        /// </summary>
        private T GetField<T>(string table, string field, DataRowVersion version)
        {
            var retval = default(T);

            var dt = ConvertTableToDataType(table);
            if (student != null && dt != null)
            {
                var dr = student.Current((StudentData.DataType)dt);
                // HasVersion is checked first because asking an Added row for its Original version
                // throws.
                if (dr != null && dr.Row.HasVersion(version) && !DBNull.Value.Equals(dr.Row[field, version]))
                {
                    retval = (T)dr.Row[field, version];
                }
            }
            else if(string.Equals(table, "Tbl_P_ParmGeneral", StringComparison.OrdinalIgnoreCase))
            {
                //We're always going to have one of these after the S1-N completes
                retval = (T)student.Data.Tables[table].Rows[0][field, version];
            }

            return retval;
        }

        /// <summary>
        /// Let the higher level application know that it needs to update the student with the right budget
        /// </summary>
        /// <param name="sender">The package domain that the event originated from</param>
        /// <param name="e">Event data that is being sent</param>
        private void Student_BudgetChanged(object sender, EventArgs e)
        {
            // Passes the student's own sender on to listeners, with Data naming the budget table
            // to refresh. The event args are not read after the call.
            var eq = new SingleTypeCancelEventArgs<string>();
            eq.Data = "Tbl_P_StudentBudget";
            StudentChildTableUpdate?.Invoke(sender, eq);
        }

        /// <summary>
        /// Let the higher level application update the students budget, eg to 'new' shiny budget
        /// </summary>
        /// <param name="sender">The package domain that the event originated from</param>
        /// <param name="e">Event data that is being sent</param>
        private void Student_AYProfileChanged(object sender, EventArgs e)
        {
            // Does the same as the budget handler, but names the student table so listeners
            // refresh the student's profile data.
            var eq = new SingleTypeCancelEventArgs<string>();
            eq.Data = "tbl_P_Student";
            StudentChildTableUpdate?.Invoke(sender, eq);
        }
    }
}
