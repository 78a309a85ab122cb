/*
 * Keeps one packaging record set in memory as a DataSet of eight tables: demographic, user
 * database, student, student budget, student fund, award terms, term definitions and failed funds.
 * DataRelations link the tables, and one BindingSource per DataType walks them. The constructor
 * builds the tables, relations and event handlers, reading some student defaults from the school
 * database. InitNavigation must then run before Commit, AddNew, the Move calls or Current, since
 * they all index the navigator list. Column events cascade edits: a new AYPROFILE rebuilds term
 * definitions, a new BUDCODE rebuilds budget lines and recomputes need, PKGRSLT and the funds' DEC
 * values follow each other, and REV or CODE edits adjust totals in a Tbl_P_Fund table when one is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Threading;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Disposing releases every binding source and the DataSet and sets Data to null, so no member
    /// that reads Data or the navigator list may be called afterwards.
    /// </summary>
    internal class StudentData : IDisposable
    {
        /// <summary>
        /// Set once Dispose(bool) has run, which makes any further Dispose call do nothing.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Each member's ordinal is the character index it owns in the student row's CHANGEDFIELDS
        /// flag string of up to 30 '0' and '1' characters. IsChangedField and ProcessChangeField
        /// find a member by parsing "&lt;DataType name&gt;_&lt;column name&gt;" case-sensitively.
        /// Every member starts with Student_, so only DataType.Student with an exactly spelled
        /// column name can match. Example: Student_EFC is the fourteenth member, so an EFC change
        /// writes '1' at index 13. Inserting or reordering members shifts which character each
        /// field reads.
        /// </summary>
        private enum ChangeFields
        {
            Student_AYPROFILE, Student_YRCOLL, Student_STATELEGAL, Student_HOUSEPLAN, Student_DEFAULTSTATUS,
            Student_SAP, Student_TRANS,
            Student_INTWORKSTUDY, Student_INTLOAN, Student_PKGSTAT, Student_PKGRSLT, 
            Student_PELL_ELIGIBLE, Student_BUDCODE, Student_EFC, Student_OVERAWARD,
            Student_PELLEFC, Student_TI, Student_PC, Student_PELLCOA, Student_PARSTLEGAL
        }

        /// <summary>
        /// Ordinals index the dataNavigator list, so the enum and that list must stay the same
        /// length. GetParent encodes the hierarchy: Demographic over Student; Student over Budget,
        /// Fund and TermDefinition; Fund over Terms.
        /// </summary>
        public enum DataType
        {
            Demographic,
            Student,
            Budget,
            Fund,
            Terms,
            TermDefinition
        }

        /// <summary>
        /// Raised by OnChangeBudgetCode after the student's budget lines are rebuilt from a
        /// Tbl_P_Budget template, or after BUDCODE is cleared to DBNull.
        /// </summary>
        public event EventHandler<EventArgs> BudgetChanged;
        /// <summary>
        /// Raised by OnChangeAYProfile once the student's term definitions have been rebuilt and
        /// constraint checking is switched back on.
        /// </summary>
        public event EventHandler<EventArgs> AYProfileChanged;

        /// <summary>
        /// Marks which side is writing the PKGRSLT and DEC pair. It is Student while
        /// OnChangePkgResult writes fund DEC values, and Fund while StudentFund_ColumnChanged
        /// writes PKGRSLT, so neither handler answers the other's writes.
        /// </summary>
        private enum WhosSettingResult
        {
            Noone,
            Student,
            Fund
        }

        /// <summary>
        /// Starts at Noone; each writer sets it just before its cascading writes and puts it back
        /// to Noone afterwards.
        /// </summary>
        private WhosSettingResult changingResult;

        /// <summary>
        /// One slot per DataType, filled by InitNavigation; a slot stays null when its table is not
        /// in the DataSet at that time.
        /// </summary>
        private List<BindingSource> dataNavigator = new List<BindingSource>();

        /// <summary>
        /// Keyed by student column name. StudentData_ColumnChanging stores whether the proposed
        /// value differs, and Student_ColumnChanged reads that entry to decide on cascades and then
        /// removes it.
        /// </summary>
        private Dictionary<string, bool> fieldValueChanged = new Dictionary<string, bool>();

        /// <summary>
        /// Built by the constructor, replaced with a copy by Copy, and set to null by Dispose.
        /// </summary>
        public DataSet Data
        {
            get;
            private set;
        }

        /// <summary>
        /// Tables must exist before relations are added and before handlers are attached, so the
        /// three steps run in this order. Building the student table opens a school database
        /// connection to read defaults, so construction also depends on that database.
        /// </summary>
        public StudentData()
        {
            InitTables();
            InitRelationships();

            InitTableEvents();
        }


        /// <summary>
        /// The copy starts as a fully constructed instance, including its database reads, whose
        /// DataSet is then replaced by Data.Copy(), which carries schema, rows and row states. The
        /// copy has no navigation until InitNavigation is called on it.
        /// </summary>
        public StudentData Copy()
        {
            return new StudentData { Data = Data.Copy() };
        }

        /// <summary>
        /// Rebuilds the navigator list from whichever tables exist at call time, so call it again
        /// after RemoveTable. With a demographic table, the student source is a
        /// RelatedBindingSource built from the demographic source and the DemoToStudent relation;
        /// without one, it binds straight to Tbl_P_Student. Budget, Fund and TermDefinition sources
        /// are built from the student source, and Terms from the Fund source, each with its
        /// relation name.
        /// </summary>
        public void InitNavigation()
        {
            foreach (BindingSource bs in dataNavigator)
            {
                // Slots left null for absent tables are skipped by the null-conditional call.
                bs?.Dispose();
            }
            dataNavigator.Clear();
            // The list is padded with one null per DataType value (six) so that each slot can then
            // be assigned by enum ordinal.
            for (int i = 0; i < Enum.GetValues(typeof(DataType)).Length; i++)
            {
                dataNavigator.Add(null);
            }

            // DataTableCollection name lookups ignore case when only one table matches, so this
            // finds the table created as Tbl_A_Demographic.
            if (Data.Tables.Contains("tbl_A_demographic"))
            {
                dataNavigator[(int)DataType.Demographic] = new BindingSource();
                dataNavigator[(int)DataType.Demographic].DataSource = Data;
                dataNavigator[(int)DataType.Demographic].DataMember = "tbl_A_demographic";
                dataNavigator[(int)DataType.Student] = new RelatedBindingSource(dataNavigator[(int)DataType.Demographic], "DemoToStudent");
            }
            else
            {
                dataNavigator[(int)DataType.Student] = new BindingSource();
                dataNavigator[(int)DataType.Student].DataSource = Data;
                dataNavigator[(int)DataType.Student].DataMember = "Tbl_P_Student";
            }
            if (Data.Tables.Contains("Tbl_P_StudentBudget"))
            {
                dataNavigator[(int)DataType.Budget] = new RelatedBindingSource(dataNavigator[(int)DataType.Student], "StudentToBudget");
            }
            if (Data.Tables.Contains("tbl_P_StudentFund"))
            {
                dataNavigator[(int)DataType.Fund] = new RelatedBindingSource(dataNavigator[(int)DataType.Student], "StudentToFunds");
            }
            if (Data.Tables.Contains("tbl_P_StudentAwardTerms"))
            {
                // Terms is built from the Fund slot, so the terms source follows the fund source
                // rather than the student source.
                dataNavigator[(int)DataType.Terms] = new RelatedBindingSource(dataNavigator[(int)DataType.Fund], "FundsToTerms");
            }
            if (Data.Tables.Contains("tbl_P_StudentTermDef"))
            {
                dataNavigator[(int)DataType.TermDefinition] = new RelatedBindingSource(dataNavigator[(int)DataType.Student], "StudentToTermDef");
            }
        }

        /// <summary>
        /// Int32.MinValue and Int32.MaxValue are selector values that MovePosition recognises, not
        /// step sizes.
        /// </summary>
        public bool MoveFirst(DataType table)
        {
            return MovePosition(table, Int32.MinValue);
        }

        public bool MoveNext(DataType table)
        {
            return MovePosition(table, 1);
        }

        public bool MovePrevious(DataType table)
        {
            return MovePosition(table, -1);
        }

        public bool MoveLast(DataType table)
        {
            return MovePosition(table, Int32.MaxValue);
        }

        /// <summary>
        /// Returns the source's Position, which BindingSource reports as -1 for an empty list. It
        /// also returns -1 when the table has no navigator.
        /// </summary>
        public int IndexOfCurrentRecord(DataType table)
        {
            int retVal = -1;

            if (dataNavigator != null && dataNavigator[(int)table] != null)
            {
                retVal = dataNavigator[(int)table].Position;
            }

            return retVal;
        }

        /// <summary>
        /// Count of rows the source currently exposes; -1 when the table has no navigator.
        /// </summary>
        public int NumberOfRecords(DataType table)
        {
            int retVal = -1;

            if (dataNavigator != null && dataNavigator[(int)table] != null)
            {
                retVal = dataNavigator[(int)table].Count;
            }

            return retVal;
        }

        /// <summary>
        /// Removes the current row through the binding source and reports true; it returns false
        /// when there is no navigator or nothing is current. Deleting a fund row this way raises
        /// StudentFund_RowDeleting, which gives the row's REV back to the matching Tbl_P_Fund row.
        /// </summary>
        public bool Delete(DataType table)
        {
            bool retVal = false;

            if (dataNavigator != null && dataNavigator[(int)table] != null)
            {
                if (dataNavigator[(int)table].Current != null)
                {
                    dataNavigator[(int)table].RemoveCurrent();
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Acts only when the current row is still Detached, that is, begun by AddNew and not yet
        /// ended. EndEdit adds it to the table, and the source is then moved back onto that row
        /// because ending the edit can leave the position on another row.
        /// </summary>
        public void CommitTable(DataType table)
        {
            if (dataNavigator != null && dataNavigator[(int)table] != null)
            {
                DataRowView rv = dataNavigator[(int)table].Current as DataRowView;
                if (rv != null && rv.Row.RowState == DataRowState.Detached)
                {
                    dataNavigator[(int)table].EndEdit();

                    // IndexOf can miss when the list now wraps the row in a different DataRowView,
                    // so the fallback scan compares rows by value.
                    int position = dataNavigator[(int)table].IndexOf(rv);
                    if (position > -1)
                    {
                        dataNavigator[(int)table].Position = position;
                    }
                    else
                    {
                        // DataRowComparer.Default compares rows by their column values, so the
                        // first row in list order with identical values wins, and the position
                        // stays put if no row matches.
                        IEqualityComparer<DataRow> comparer = DataRowComparer.Default;
                        int i = 0;
                        foreach (DataRowView drv in dataNavigator[(int)table].List)
                        {
                            if (comparer.Equals(drv.Row, rv.Row))
                            {
                                dataNavigator[(int)table].Position = i;
                                break;
                            }
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a child row under the parent source's current row. If that parent is itself a
        /// pending AddNew row, its edit is ended first and the parent source is moved back onto it,
        /// the same steps CommitTable takes. The new row's key columns are then copied from the
        /// parent row. Returns true whenever the table has a navigator, even if AddNew produced no
        /// DataRowView.
        /// </summary>
        public bool AddNew(DataType table)
        {
            bool retVal = false;

            if (dataNavigator != null && dataNavigator[(int)table] != null)
            {
                DataType? parent = GetParent(table);
                DataRowView parentRow = null;
                if (parent != null && dataNavigator[(int)parent] != null)
                {
                    parentRow = dataNavigator[(int)parent].Current as DataRowView;
                    if (parentRow != null && parentRow.Row.RowState == DataRowState.Detached)
                    {
                        dataNavigator[(int)parent].EndEdit();

                        int position = dataNavigator[(int)parent].IndexOf(parentRow);
                        if (position > -1)
                        {
                            dataNavigator[(int)parent].Position = position;
                        }
                        else
                        {
                            IEqualityComparer<DataRow> comparer = DataRowComparer.Default;
                            int i = 0;
                            foreach (DataRowView drv in dataNavigator[(int)parent].List)
                            {
                                if (comparer.Equals(drv.Row, parentRow.Row))
                                {
                                    dataNavigator[(int)parent].Position = i;
                                    break;
                                }
                                i++;
                            }
                        }
                    }
                }

                // BindingSource.AddNew begins a Detached row; it joins the table only when a later
                // EndEdit, CommitTable or Commit ends it.
                DataRowView newRow = dataNavigator[(int)table].AddNew() as DataRowView;
                if (newRow != null)
                {
                    // The source is moved onto the new row when IndexOf finds it at another
                    // position, so Current then returns the added row.
                    int newPosition = dataNavigator[(int)table].IndexOf(newRow);
                    if (newPosition > -1 && dataNavigator[(int)table].Position != newPosition)
                    {
                        dataNavigator[(int)table].Position = newPosition;
                    }

                    if (parentRow != null)
                    {
                        // Every parent relation of the child table is filled by column name from
                        // the parent source's current row, which works while those parent column
                        // names also exist on that row. Example: a new budget row takes SSNORIG,
                        // NAMEID and TRANS from the current student. A new student row takes
                        // SSNORIG through both DemoToStudent and UserDBToStudent, whose parent
                        // column is SSNORIG in each case.
                        foreach (DataRelation dr in newRow.Row.Table.ParentRelations)
                        {
                            for (int i = 0; i < dr.ParentColumns.Length; i++)
                            {
                                newRow[dr.ChildColumns[i].ColumnName] = parentRow[dr.ParentColumns[i].ColumnName];
                            }
                        }
                    }
                }
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Sums REV over every row of tbl_P_StudentFund whose AIDTYPE is in one of two fixed letter
        /// lists: the first list when needbased is false, the second when it is true. Rows of every
        /// student in the table count, not only the current one. Compute yields DBNull when no row
        /// matches, and that is returned as 0. Example: REV 1000 with AIDTYPE 'N' plus REV 500 with
        /// 'E' gives 1000 for false and 500 for true.
        /// </summary>
        public int CalculateFundsAwarded(Boolean needbased)
        {
            int retVal = 0;

            string filter = !needbased ? "'N','U','P','R'" : "'E','F','G','K','L','D','O','V','S','T','W','Y'";

            object result = Data.Tables["tbl_P_StudentFund"].Compute("SUM(REV)", string.Format("AIDTYPE in ({0})", filter));

            if (result != null && !DBNull.Value.Equals(result))
            {
                retVal = Convert.ToInt32(result);
            }

            return retVal;

        }

        /// <summary>
        /// Commit runs first so that edits still open in the binding sources reach the tables
        /// before they are checked, which means InitNavigation must already have run. The
        /// user-database and failed-fund tables are not checked, and names absent from the set are
        /// skipped.
        /// </summary>
        public bool HasChanges()
        {
            bool retVal = false;

            Commit();

            string[] tables = new string[] { "tbl_A_demographic", "Tbl_P_Student", "Tbl_P_StudentBudget", "tbl_P_StudentFund", "tbl_P_StudentAwardTerms", "tbl_P_StudentTermDef" };
            foreach (string s in tables)
            {
                if (Data.Tables.Contains(s) && Data.Tables[s].HasChanges())
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Example: IsChangedField(Student, "BUDCODE") parses Student_BUDCODE, ordinal 12, and
        /// returns true when character 12 of the current student's CHANGEDFIELDS is '1'. A DBNull
        /// CHANGEDFIELDS reads as 30 zeros and so gives false. A name that does not parse, no
        /// current row, or a table without that column also gives false.
        /// </summary>
        public bool IsChangedField(DataType table, string field)
        {
            bool retVal = false;
            ChangeFields cf = ChangeFields.Student_AYPROFILE;

            if (Enum.TryParse<ChangeFields>(string.Format("{0}_{1}", Enum.GetName(typeof(DataType), table), field), out cf))
            {
                DataRowView student = Current(table);
                if (student != null && student.Row.Table.Columns.Contains("CHANGEDFIELDS"))
                {
                    char[] status = (DBNull.Value.Equals(student["CHANGEDFIELDS"]) ? new string('0', 30) : (string)student["CHANGEDFIELDS"]).ToCharArray();
                    retVal = (status[(int)cf] == '1');
                }
            }

            return retVal;
        }

        /// <summary>
        /// Requires a current row for the table. New rows (Added or Detached state) count as
        /// changed when the value differs from the column default. Stored rows that have an
        /// Original version count as changed when the original and current values differ. Any other
        /// row gives false.
        /// </summary>
        public bool IsFieldValueChanged(DataType table, string field)
        {
            bool retVal = false;

            DataRowView student = Current(table);
            if (student.Row.RowState.In(DataRowState.Added, DataRowState.Detached))
            {
                retVal = !student[field].Equals(student.Row.Table.Columns[field].DefaultValue);
            }
            else if (student.Row.HasVersion(DataRowVersion.Original))
            {
                // The first two tests catch DBNull on exactly one side; the last compares the
                // boxed values with Equals. Example: original EFC 1200 and current 1500 give true,
                // while DBNull on both sides gives false.
                retVal = (DBNull.Value.Equals(student.Row[field, DataRowVersion.Original]) && !DBNull.Value.Equals(student.Row[field, DataRowVersion.Current]))
                || (!DBNull.Value.Equals(student.Row[field, DataRowVersion.Original]) && DBNull.Value.Equals(student.Row[field, DataRowVersion.Current]))
                || !student.Row[field, DataRowVersion.Original].Equals(student.Row[field, DataRowVersion.Current]);
            }
            return retVal;
        }

        /// <summary>
        /// Lists "table.column" for each differing column in the changed copy that
        /// DataSet.GetChanges returns; that copy is null when nothing changed. New rows report
        /// columns whose value differs from the column default. Modified rows report columns whose
        /// original and current values differ. Deleted rows have no Current version and report
        /// nothing. A column that changed in two rows appears twice. Unlike HasChanges, it does not
        /// call Commit, so edits still open in a binding source are not seen.
        /// </summary>
        public List<string> ChangedFields()
        {
            List<string> retVal = new List<string>();


            DataSet ds = Data.GetChanges();

            string[] tables = new string[] { "Tbl_A_Demographic", "Tbl_P_Student", "Tbl_P_StudentBudget", "tbl_P_StudentFund", "tbl_P_StudentAwardTerms", "tbl_P_StudentTermDef" };
            foreach (string tableName in tables)
            {
                if (ds != null && ds.Tables.Contains(tableName))
                {
                    foreach (DataRow dr in ds.Tables[tableName].Rows)
                    {
                        foreach (DataColumn dc in ds.Tables[tableName].Columns)
                        {
                            if (dr.RowState.In(DataRowState.Added, DataRowState.Detached))
                            {
                                if (!dr[dc].Equals(dc.DefaultValue))
                                {
                                    retVal.Add(string.Format("{0}.{1}", dr.Table.TableName, dc.ColumnName));
                                }
                            }
                            else if (dr.HasVersion(DataRowVersion.Original) && dr.HasVersion(DataRowVersion.Current))
                            {
                                if ((DBNull.Value.Equals(dr[dc, DataRowVersion.Original]) && !DBNull.Value.Equals(dr[dc, DataRowVersion.Current]))
                                || (!DBNull.Value.Equals(dr[dc, DataRowVersion.Original]) && DBNull.Value.Equals(dr[dc, DataRowVersion.Current]))
                                    || !dr[dc, DataRowVersion.Original].Equals(dr[dc, DataRowVersion.Current]))
                                {
                                    retVal.Add(string.Format("{0}.{1}", dr.Table.TableName, dc.ColumnName));
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Ends every open edit, children before parents: terms, funds and term definitions first,
        /// then budget, student and demographic. Constraint checking is off during the EndEdit
        /// calls. Switching EnforceConstraints back on checks every row at once and throws
        /// ConstraintException on a violation, and in that case positions are not restored. Each
        /// source's current row is saved first and restored afterwards, because ending edits can
        /// move the positions.
        /// </summary>
        public void Commit()
        {
            Data.EnforceConstraints = false;

            List<Tuple<DataType, DataRowView>> locations = new List<Tuple<DataType, DataRowView>>();
            // Each source's Current must be a DataRowView or null for these casts; a null slot
            // yields null through the null-conditional access.
            locations.Add(new Tuple<DataType, DataRowView>(DataType.Demographic, (DataRowView)dataNavigator[(int)DataType.Demographic]?.Current));
            locations.Add(new Tuple<DataType, DataRowView>(DataType.Student, (DataRowView)dataNavigator[(int)DataType.Student]?.Current));
            locations.Add(new Tuple<DataType, DataRowView>(DataType.Budget, (DataRowView)dataNavigator[(int)DataType.Budget]?.Current));
            locations.Add(new Tuple<DataType, DataRowView>(DataType.TermDefinition, (DataRowView)dataNavigator[(int)DataType.TermDefinition]?.Current));
            locations.Add(new Tuple<DataType, DataRowView>(DataType.Fund, (DataRowView)dataNavigator[(int)DataType.Fund]?.Current));
            locations.Add(new Tuple<DataType, DataRowView>(DataType.Terms, (DataRowView)dataNavigator[(int)DataType.Terms]?.Current));

            //does commit special tables first
            dataNavigator[(int)DataType.Terms]?.EndEdit(); 
            dataNavigator[(int)DataType.Fund]?.EndEdit();
            dataNavigator[(int)DataType.TermDefinition]?.EndEdit();

            //does the rest of commit
            dataNavigator[(int)DataType.Budget]?.EndEdit();
            dataNavigator[(int)DataType.Student]?.EndEdit();
            dataNavigator[(int)DataType.Demographic]?.EndEdit();

            Data.EnforceConstraints = true;

            // SetCurrentItem ignores a null saved row, so a source that had nothing current is
            // left where EndEdit put it.
            foreach (var tuple in locations)
            {
                SetCurrentItem(tuple.Item1, tuple.Item2);
            }

        }

        /// <summary>
        /// Moves the table's source onto the given row, first by reference through IndexOf and then
        /// by comparing column values. Returns false when current is null or no row matches. The
        /// table's navigator must exist whenever current is not null.
        /// </summary>
        public bool SetCurrentItem(DataType table, DataRowView current)
        {
            bool retVal = false;

            if (current != null)
            {
                int position = dataNavigator[(int)table].IndexOf(current);
                if (position > -1)
                {
                    dataNavigator[(int)table].Position = position;
                    retVal = true;
                }
                else
                {
                    IEqualityComparer<DataRow> comparer = DataRowComparer.Default;
                    int i = 0;
                    foreach (DataRowView drv in dataNavigator[(int)table].List)
                    {
                        if (comparer.Equals(drv.Row, current.Row))
                        {
                            dataNavigator[(int)table].Position = i;
                            retVal = true;
                            break;
                        }
                        i++;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Null when the table has no navigator, when nothing is current, or when Current is not a
        /// DataRowView.
        /// </summary>
        public DataRowView Current(DataType table)
        {
            DataRowView retVal = null;

            if (dataNavigator != null && dataNavigator[(int)table] != null)
            {
                if (dataNavigator[(int)table].Current != null)
                {
                    retVal = dataNavigator[(int)table].Current as DataRowView;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gathers one PkgError for each row-level error message, with empty column and table names
        /// and a null value. It also adds one for each column error, carrying the message, the
        /// column and table names and the row's value. For rows not in the Added state, PriorValue
        /// is set to the Current version; this differs from the value passed in only while the row
        /// is in an edit, when the default version read is Proposed.
        /// </summary>
        public List<PkgError> GetErrors()
        {
            List<PkgError> retVal = new List<PkgError>();

            foreach (DataTable table in Data.Tables)
            {
                if (table.HasErrors)
                {
                    foreach (DataRow row in table.GetErrors())
                    {
                        if (!string.IsNullOrEmpty(row.RowError))
                        {
                            retVal.Add(new PkgError(row.RowError, string.Empty, string.Empty, null));
                        }
                        foreach (DataColumn column in row.GetColumnsInError())
                        {
                            PkgError error = new PkgError(row.GetColumnError(column), column.ColumnName, table.TableName, row[column]);
                            if (row.RowState != DataRowState.Added)
                            {
                                error.PriorValue = row[column, DataRowVersion.Current];
                            }
                            retVal.Add(error);
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Removes a table together with every relation and constraint that ties it to other
        /// tables. It refuses Tbl_P_Student (compared case-insensitively) and names not in the set.
        /// The removed table is disposed. InitNavigation chooses slots from the tables present, so
        /// run it again to rebuild the sources without this table.
        /// </summary>
        public bool RemoveTable(string tablename)
        {
            bool retVal = false;

            if (Data.Tables.Contains(tablename) && !string.Equals(tablename, "tbl_p_student", StringComparison.OrdinalIgnoreCase))
            {
                // Counts down because each removal shrinks ChildRelations. For each relation where
                // this table is the parent, the child table's constraint bearing the relation's
                // name is removed along with the relation. A table cannot leave the DataSet while
                // a relation or another table's constraint still refers to it.
                for (int i = Data.Tables[tablename].ChildRelations.Count - 1; i >= 0; i--)
                {
                    Data.Tables[tablename].ChildRelations[i].ChildTable.Constraints.Remove(Data.Tables[tablename].ChildRelations[i].RelationName);
                    Data.Relations.Remove(Data.Tables[tablename].ChildRelations[i].RelationName);
                }
                // Clearing its own constraints drops its primary key and any foreign keys it holds
                // as a child.
                Data.Tables[tablename].Constraints.Clear();
                // Relations where this table is the child are removed last; their constraints went
                // with the Clear above.
                for (int i = Data.Tables[tablename].ParentRelations.Count - 1; i >= 0; i--)
                {
                    Data.Relations.Remove(Data.Tables[tablename].ParentRelations[i].RelationName);
                }

                DataTable table = Data.Tables[tablename];
                Data.Tables.Remove(table);
                table.Dispose();
                retVal = true;
            }

            return retVal;
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Binding sources are disposed before the DataSet they read from. Data then becomes null,
        /// so any later member that touches Data throws NullReferenceException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (BindingSource bs in dataNavigator)
                    {
                        bs?.Dispose();
                    }

                    dataNavigator.Clear();

                    Data.Dispose();
                    Data = null;
                }

                disposedValue = true;
            }
        }

        #endregion

        /// <summary>
        /// The order of tables in the set does not matter to the relations, which are added
        /// afterwards by name. The sort keys are set once all tables exist, because InitSorting
        /// looks them up by name.
        /// </summary>
        private void InitTables()
        {
            Data = new DataSet();

            Data.Tables.Add(CreateDemo());
            Data.Tables.Add(CreateUserDB());
            Data.Tables.Add(CreateStudent());
            Data.Tables.Add(CreateBudget());
            Data.Tables.Add(CreateFunds());
            Data.Tables.Add(CreateTerms());
            Data.Tables.Add(CreateTermDef());
            Data.Tables.Add(CreateFailedFunds());

            InitSorting();
        }

        private void InitSorting()
        {
            // Only the tables' DefaultViews are sorted. OnChangeAYProfile walks
            // tbl_P_StudentTermDef's DefaultView by index, so existing term rows are reused in
            // TERM order.
            Data.Tables["tbl_P_Student"].DefaultView.Sort = "SSNORIG, NAMEID, TRANS";
            Data.Tables["tbl_P_StudentTermDef"].DefaultView.Sort = "TERM";
        }

        /// <summary>
        /// Keyed by SSNORIG alone; the source, FTRANSNO and audit columns are required. Column
        /// defaults are evaluated once, here. Unless a value is set, a new row gets this table's
        /// creation time in ADDDATETIME and UPDDATETIME. ADDID and UPDID get the thread principal's
        /// user id when the principal is a SecurityAccess, and null otherwise, which the non-null
        /// audit columns then refuse.
        /// </summary>
        private DataTable CreateDemo()
        {
            DataTable retVal = new DataTable("Tbl_A_Demographic");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("SSNCURR", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("SSNCHGDATE", typeof(DateTime));
            retVal.Columns.Add("ARN", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("DOB", typeof(DateTime));
            retVal.Columns.Add("DOBCHGDATE", typeof(DateTime));
            retVal.Columns.Add("NAMEF", typeof(string)).MaxLength = 12;
            retVal.Columns.Add("NAMEM", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("NAMEL", typeof(string)).MaxLength = 16;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("CITIZEN", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("LADDRESS", typeof(string)).MaxLength = 35;
            retVal.Columns.Add("LCITY", typeof(string)).MaxLength = 16;
            retVal.Columns.Add("LSTATE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("LZIP", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("LPHONE", typeof(string)).MaxLength = 10;
            retVal.Columns.Add("LADDRCHGDATE", typeof(DateTime));
            retVal.Columns.Add("PADDRESS", typeof(string)).MaxLength = 35;
            retVal.Columns.Add("PCITY", typeof(string)).MaxLength = 16;
            retVal.Columns.Add("PSTATE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("PZIP", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("PPHONE", typeof(string)).MaxLength = 10;
            retVal.Columns.Add("PADDRCHGDATE", typeof(DateTime));
            retVal.Columns.Add("COUNTRYCODE", typeof(string)).MaxLength = 3;
            retVal.Columns.Add("EMAIL", typeof(string)).MaxLength = 50;
            retVal.Columns.Add("EMAIL2", typeof(string)).MaxLength = 50;
            retVal.Columns.Add("ENROLLSTAT", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("LICNUM", typeof(string)).MaxLength = 20;
            retVal.Columns.Add("LICSTATE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("STATELEGAL", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("STATELEGALDATE", typeof(DateTime));
            retVal.Columns.Add("DEPENDENCYSTATUS", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("LETTERCT", typeof(int));
            retVal.Columns.Add("DOCSTAT", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("LASTMAILDATE", typeof(DateTime));
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS_PAID_ON", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("ACTIVETRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("PREVTRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("ACTIVETRANID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("ACTIVETRANDT", typeof(DateTime));
            retVal.Columns.Add("INSTUSE", typeof(string)).MaxLength = 20;
            retVal.Columns.Add("INTERVIEWDATE", typeof(DateTime));
            retVal.Columns.Add("COUNSCOMPDATE", typeof(DateTime));
            retVal.Columns.Add("ISIRDLPLUSMPN", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("ISIRDLGRADMPN", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("PELLSTAT", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("ISIRDLMPN", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("TEACHENTRANCEDATE", typeof(DateTime));
            retVal.Columns.Add("TEACHEXITDATE", typeof(DateTime));
            retVal.Columns.Add("PREVSSN", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("PREVNAMEL", typeof(string)).MaxLength = 16;
            retVal.Columns.Add("PREVDOB", typeof(DateTime));
            retVal.Columns.Add("ATBCODE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("ATBCOMPLETIONDATE", typeof(DateTime));
            retVal.Columns.Add("ATBSTATECODE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("ATBTESTADMINISTRATORCODE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("ATBTESTCODE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("HAS_PACKAGE", typeof(bool));
            retVal.Columns.Add("HAS_NSLDS", typeof(bool));
            retVal.Columns.Add("HAS_LOAN", typeof(bool));
            retVal.Columns.Add("HAS_NOTE", typeof(bool));
            retVal.Columns.Add("HAS_DOCUTRACK", typeof(bool));
            retVal.Columns.Add("HAS_PELL", typeof(bool));
            retVal.Columns.Add("HAS_TEACH", typeof(bool));
            retVal.Columns.Add("HAS_ATB", typeof(bool));
            retVal.Columns.Add("SOURCE", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("FTRANSNO", typeof(string)).MaxLength = 100;
            retVal.Columns.Add("ADDID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("ADDDATETIME", typeof(DateTime));
            retVal.Columns.Add("UPDID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("UPDDATETIME", typeof(DateTime));

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["SOURCE"].AllowDBNull = false;
            retVal.Columns["FTRANSNO"].AllowDBNull = false;
            retVal.Columns["ADDID"].AllowDBNull = false;
            retVal.Columns["ADDDATETIME"].AllowDBNull = false;
            retVal.Columns["UPDID"].AllowDBNull = false;
            retVal.Columns["UPDDATETIME"].AllowDBNull = false;

            retVal.Columns["LETTERCT"].DefaultValue = 0;
            retVal.Columns["HAS_PACKAGE"].DefaultValue = true;
            retVal.Columns["HAS_NSLDS"].DefaultValue = false;
            retVal.Columns["HAS_LOAN"].DefaultValue = false;
            retVal.Columns["HAS_NOTE"].DefaultValue = false;
            retVal.Columns["HAS_DOCUTRACK"].DefaultValue = false;
            retVal.Columns["HAS_PELL"].DefaultValue = false;
            retVal.Columns["HAS_TEACH"].DefaultValue = false;
            retVal.Columns["HAS_ATB"].DefaultValue = false;
            // Column lookup ignores case when only one column matches, so "Trans" resolves to
            // TRANS.
            retVal.Columns["Trans"].DefaultValue = "00";
            retVal.Columns["ADDID"].DefaultValue = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            retVal.Columns["ADDDATETIME"].DefaultValue = DateTime.Now;
            retVal.Columns["UPDID"].DefaultValue = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            retVal.Columns["UPDDATETIME"].DefaultValue = DateTime.Now;
            // FTRANSNO starts as 100 'N' characters, one per position, which Demo_ColumnChanged
            // flips to 'Y' as mapped columns change on stored rows.
            retVal.Columns["FTRANSNO"].DefaultValue = new string('N', retVal.Columns["FTRANSNO"].MaxLength);

            retVal.Columns["ADDDATETIME"].SetInsertUpdateValue(true, true);
            retVal.Columns["UPDDATETIME"].SetInsertUpdateValue(true, true);
            retVal.Columns["UPDID"].SetInsertUpdateValue(false, false, (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId);
            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);

            // Data_ColumnChanging later looks for a DataValidator extended property on each column
            // when it validates a proposed value.
            ApplicationObjects.DataDictionary.SetDataTableValidators(retVal, PackagingModule.Instance.IdentityCode, new string[] { "tbl_a_Demographic" });

            return retVal;
        }

        /// <summary>
        /// Holds one row per SSNORIG. Demo_RowChanged adds that row when a demographic row is
        /// added, which gives student rows with that SSNORIG their UserDBToStudent parent. Its
        /// defaults follow the same evaluated-once rules as the demographic table.
        /// </summary>
        private DataTable CreateUserDB()
        {
            DataTable retVal = new DataTable("Tbl_A_UserDatabase");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("ADDID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("ADDDATETIME", typeof(DateTime));
            retVal.Columns.Add("UPDID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("UPDDATETIME", typeof(DateTime));

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["ADDID"].AllowDBNull = false;
            retVal.Columns["ADDDATETIME"].AllowDBNull = false;
            retVal.Columns["UPDID"].AllowDBNull = false;
            retVal.Columns["UPDDATETIME"].AllowDBNull = false;

            retVal.Columns["ADDID"].DefaultValue = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            retVal.Columns["ADDDATETIME"].DefaultValue = DateTime.Now;
            retVal.Columns["UPDID"].DefaultValue = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            retVal.Columns["UPDDATETIME"].DefaultValue = DateTime.Now;

            retVal.Columns["ADDDATETIME"].SetInsertUpdateValue(true, true);
            retVal.Columns["UPDDATETIME"].SetInsertUpdateValue(true, true);
            retVal.Columns["ADDID"].SetInsertUpdateValue(false, true);
            retVal.Columns["UPDID"].SetInsertUpdateValue(false, false, (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId);
            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);

            return retVal;
        }

        /// <summary>
        /// Keyed by SSNORIG, NAMEID and TRANS. TRANKEY concatenates those three, so a row keyed
        /// 'S', 'N1', '02' shows 'SN102'. IsPackaged is true only when PKGSTAT is P, H or M, so the
        /// default 'N' gives false. Fixed defaults are set first; HOUSEPLAN, PKGRSLT and AYPROFILE
        /// are then overwritten from the school database when it returns values.
        /// </summary>
        private DataTable CreateStudent()
        {
            DataTable retVal = new DataTable("Tbl_P_Student");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANKEY", typeof(string), "SSNORIG + NAMEID + TRANS");
            retVal.Columns.Add("VERTYPE", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("ENDDATE", typeof(DateTime));
            retVal.Columns.Add("READYDATE", typeof(DateTime));
            retVal.Columns.Add("ALRECDATE", typeof(DateTime));
            retVal.Columns.Add("RECDATE", typeof(DateTime));
            retVal.Columns.Add("EFC", typeof(int));
            retVal.Columns.Add("AYPROFILE", typeof(string)).MaxLength = 4;
            retVal.Columns.Add("DEFAULTSTATUS", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("SAP", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("BUDCODE", typeof(string)).MaxLength = 4;
            retVal.Columns.Add("BUDTITLE", typeof(string)).MaxLength = 50;
            retVal.Columns.Add("PELLEFC", typeof(int));
            retVal.Columns.Add("TI", typeof(int));
            retVal.Columns.Add("PC", typeof(int));
            retVal.Columns.Add("BUDGET", typeof(int));
            retVal.Columns.Add("HOUSEPLAN", typeof(int));
            retVal.Columns.Add("ORIGSOURCE", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("UNMETAMOUNT", typeof(int));
            retVal.Columns.Add("INTWORKSTUDY", typeof(bool));
            retVal.Columns.Add("INTLOAN", typeof(bool));
            retVal.Columns.Add("PELLTOTAL", typeof(int));
            retVal.Columns.Add("PKGRSLT", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("METHODCODE", typeof(string)).MaxLength = 4;
            retVal.Columns.Add("PKGSTAT", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("ALMAILDT", typeof(DateTime));
            retVal.Columns.Add("ALCT", typeof(int));
            retVal.Columns.Add("DIRSUB", typeof(bool));
            retVal.Columns.Add("DIRUNS", typeof(bool));
            retVal.Columns.Add("DIRGRADPLUS", typeof(bool));
            retVal.Columns.Add("DIRPLUS", typeof(bool));
            retVal.Columns.Add("EXPEXTERNAL", typeof(bool));
            retVal.Columns.Add("AUTOZERO", typeof(bool));
            retVal.Columns.Add("OVERAWARD", typeof(bool));
            retVal.Columns.Add("PELL_ELIGIBLE", typeof(bool));
            retVal.Columns.Add("EST_PELL", typeof(int));
            retVal.Columns.Add("DEGREE", typeof(bool));
            retVal.Columns.Add("USERFORMULA1", typeof(int));
            retVal.Columns.Add("USERFORMULA2", typeof(int));
            retVal.Columns.Add("USERFORMULA3", typeof(int));
            retVal.Columns.Add("USERFORMULA4", typeof(int));
            retVal.Columns.Add("USERFORMULA5", typeof(int));
            retVal.Columns.Add("USERFORMULA6", typeof(int));
            retVal.Columns.Add("USERFORMULA7", typeof(int));
            retVal.Columns.Add("USERFORMULA8", typeof(int));
            retVal.Columns.Add("USERFORMULA9", typeof(int));
            retVal.Columns.Add("USERFORMULA10", typeof(int));
            retVal.Columns.Add("USERFORMULA11", typeof(int));
            retVal.Columns.Add("USERFORMULA12", typeof(int));
            retVal.Columns.Add("SIMPNEEDS", typeof(bool));
            retVal.Columns.Add("BARRBASED", typeof(bool));
            retVal.Columns.Add("REMAINNEED", typeof(int));
            retVal.Columns.Add("YRCOLL", typeof(int));
            retVal.Columns.Add("AWARDLTR", typeof(bool));
            retVal.Columns.Add("AWARDLTRDATE", typeof(DateTime));
            // Capped at 30 characters, the width of the all-zero string used wherever
            // CHANGEDFIELDS is DBNull.
            retVal.Columns.Add("CHANGEDFIELDS", typeof(string)).MaxLength = 30;
            retVal.Columns.Add("PACKDATE", typeof(DateTime));
            retVal.Columns.Add("NEXTBATCH", typeof(bool));
            retVal.Columns.Add("AGGSUB", typeof(int));
            retVal.Columns.Add("AGGUNSUB", typeof(int));
            retVal.Columns.Add("AGGPERKINS", typeof(int));
            retVal.Columns.Add("PELLCOA", typeof(int));
            retVal.Columns.Add("PARSTLEGAL", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("MALE", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("ADDID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("ADDDATETIME", typeof(DateTime));
            retVal.Columns.Add("UPDID", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("UPDDATETIME", typeof(DateTime));
            retVal.Columns.Add("IsPackaged", typeof(bool), "PKGSTAT is not null AND PKGSTAT in ('P','H','M')");

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"], retVal.Columns["NAMEID"], retVal.Columns["TRANS"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["NAMEID"].AllowDBNull = false;
            retVal.Columns["TRANS"].AllowDBNull = false;

            retVal.Columns["Trans"].DefaultValue = "00";
            retVal.Columns["EFC"].DefaultValue = 0;
            retVal.Columns["PELLEFC"].DefaultValue = 0;
            retVal.Columns["TI"].DefaultValue = 0;
            retVal.Columns["PC"].DefaultValue = 0;
            retVal.Columns["BUDGET"].DefaultValue = 0;
            retVal.Columns["UNMETAMOUNT"].DefaultValue = 0;
            retVal.Columns["INTWORKSTUDY"].DefaultValue = false;
            retVal.Columns["INTLOAN"].DefaultValue = false;
            retVal.Columns["PELLTOTAL"].DefaultValue = 0;
            retVal.Columns["PKGSTAT"].DefaultValue = "N";
            retVal.Columns["DefaultStatus"].DefaultValue = "N";
            retVal.Columns["ALCT"].DefaultValue = 0;
            retVal.Columns["AUTOZERO"].DefaultValue = false;
            retVal.Columns["EST_PELL"].DefaultValue = 0;
            retVal.Columns["EXPEXTERNAL"].DefaultValue = false;
            retVal.Columns["USERFORMULA1"].DefaultValue = 0;
            retVal.Columns["USERFORMULA2"].DefaultValue = 0;
            retVal.Columns["USERFORMULA3"].DefaultValue = 0;
            retVal.Columns["USERFORMULA4"].DefaultValue = 0;
            retVal.Columns["USERFORMULA5"].DefaultValue = 0;
            retVal.Columns["USERFORMULA6"].DefaultValue = 0;
            retVal.Columns["USERFORMULA7"].DefaultValue = 0;
            retVal.Columns["USERFORMULA8"].DefaultValue = 0;
            retVal.Columns["USERFORMULA9"].DefaultValue = 0;
            retVal.Columns["USERFORMULA10"].DefaultValue = 0;
            retVal.Columns["USERFORMULA11"].DefaultValue = 0;
            retVal.Columns["USERFORMULA12"].DefaultValue = 0;
            retVal.Columns["REMAINNEED"].DefaultValue = 0;
            retVal.Columns["AGGSUB"].DefaultValue = 0;
            retVal.Columns["AGGUNSUB"].DefaultValue = 0;
            retVal.Columns["AGGPERKINS"].DefaultValue = 0;
            retVal.Columns["PELLCOA"].DefaultValue = 0;
            retVal.Columns["ADDID"].DefaultValue = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            retVal.Columns["ADDDATETIME"].DefaultValue = DateTime.Now;
            retVal.Columns["UPDID"].DefaultValue = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            retVal.Columns["UPDDATETIME"].DefaultValue = DateTime.Now;
            retVal.Columns["HOUSEPLAN"].DefaultValue = 3;
            retVal.Columns["PKGRSLT"].DefaultValue = "A";
            retVal.Columns["ORIGSOURCE"].DefaultValue = "M";
            retVal.Columns["RECDATE"].DefaultValue = Genlib.Now;
            // A connection is opened on every construction, including the one inside Copy.
            using (IDbConnection idbconn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                idbconn.Open();
                using (IDbCommand cmd = idbconn.CreateCommand())
                {
                    // The first row of Tbl_P_ParmGeneral replaces the HOUSEPLAN and PKGRSLT
                    // defaults; GetInt16 and GetString expect a 16-bit integer and a non-null
                    // string there. With no row, the fixed defaults of 3 and "A" stay.
                    cmd.CommandText = "SELECT HOUSECODE, RESULTSDEFSTATUS From Tbl_P_ParmGeneral";
                    IDataReader idr = cmd.ExecuteReader();
                    if (idr.Read())
                    {
                        retVal.Columns["HOUSEPLAN"].DefaultValue = idr.GetInt16(0);
                        retVal.Columns["PKGRSLT"].DefaultValue = idr.GetString(1);
                    }
                }
                using (IDbCommand cmd = idbconn.CreateCommand())
                {
                    // The code in the first row whose Default flag is true becomes the AYPROFILE
                    // default. With no such row, or a DBNull code, AYPROFILE has no default.
                    cmd.CommandText = "SELECT [CODE] From Tbl_P_Term where [Default] = true;";
                    var temp = cmd.ExecuteScalar();
                    if (temp != null && !DBNull.Value.Equals(temp))
                    {
                        retVal.Columns["AYPROFILE"].DefaultValue = temp;
                    }
                }
            }

            retVal.Columns["TRANKEY"].SetInsertUpdateValue(true, true);
            retVal.Columns["IsPackaged"].SetInsertUpdateValue(true, true);
            retVal.Columns["ADDDATETIME"].SetInsertUpdateValue(true, true);
            retVal.Columns["UPDDATETIME"].SetInsertUpdateValue(true, true);
            retVal.Columns["UPDID"].SetInsertUpdateValue(false, false, (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId);
            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);
            retVal.Columns["NAMEID"].SetInsertUpdateValue(false, true);
            retVal.Columns["TRANS"].SetInsertUpdateValue(false, false);

            // Data_ColumnChanging puts an entry-required error on these columns whenever DBNull is
            // proposed; the DBNull is still stored.
            retVal.Columns["AYPROFILE"].ExtendedProperties.Add("RequiredForEntry", true);
            retVal.Columns["YRCOLL"].ExtendedProperties.Add("RequiredForEntry", true);
            retVal.Columns["RECDATE"].ExtendedProperties.Add("RequiredForEntry", true);
            retVal.Columns["BUDCODE"].ExtendedProperties.Add("RequiredForEntry", true);
            retVal.Columns["PC"].ExtendedProperties.Add("RequiredForEntry", true);
            retVal.Columns["TI"].ExtendedProperties.Add("RequiredForEntry", true);

            ApplicationObjects.DataDictionary.SetDataTableValidators(retVal, PackagingModule.Instance.IdentityCode, new string[] { "Tbl_P_Student" });

            return retVal;
        }

        /// <summary>
        /// Keyed by the student key plus CODE and SEQNUM. OnChangeBudgetCode writes one row per
        /// budget line with SEQNUM counting up from 0, so the lines stay distinct under one CODE.
        /// </summary>
        private DataTable CreateBudget()
        {
            DataTable retVal = new DataTable("Tbl_P_StudentBudget");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("CODE", typeof(string)).MaxLength = 4;
            retVal.Columns.Add("SEQNUM", typeof(int));
            retVal.Columns.Add("DESCRIPTION", typeof(string)).MaxLength = 25;
            retVal.Columns.Add("AMOUNT", typeof(int));
            retVal.Columns.Add("CHANGEDFIELDS", typeof(string)).MaxLength = 4;

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"], retVal.Columns["NAMEID"], retVal.Columns["TRANS"], retVal.Columns["CODE"], retVal.Columns["SEQNUM"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["NAMEID"].AllowDBNull = false;
            retVal.Columns["TRANS"].AllowDBNull = false;
            retVal.Columns["CODE"].AllowDBNull = false;
            retVal.Columns["SEQNUM"].AllowDBNull = false;

            retVal.Columns["SEQNUM"].DefaultValue = 0;
            retVal.Columns["AMOUNT"].DefaultValue = 0;

            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);
            retVal.Columns["NAMEID"].SetInsertUpdateValue(false, true);
            retVal.Columns["TRANS"].SetInsertUpdateValue(false, true);

            ApplicationObjects.DataDictionary.SetDataTableValidators(retVal, PackagingModule.Instance.IdentityCode, new string[] { "Tbl_P_StudentBudget" });

            return retVal;
        }

        /// <summary>
        /// Keyed by the student key plus CODE and SPLIT, with SPLIT defaulting to 1. REV defaults
        /// to 0, and StudentFund_ColumnChanging treats a REV equal to that default as a row not yet
        /// counted in the fund's Students total.
        /// </summary>
        private DataTable CreateFunds()
        {
            DataTable retVal = new DataTable("tbl_P_StudentFund");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("CODE", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("DEC", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("AIDTYPE", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("CALC", typeof(int));
            retVal.Columns.Add("REV", typeof(int));
            retVal.Columns.Add("SPLIT", typeof(int));
            retVal.Columns.Add("CHANGEDFIELDS", typeof(string)).MaxLength = 5;
            retVal.Columns.Add("PREVTOTAL", typeof(int));

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"], retVal.Columns["NAMEID"], retVal.Columns["TRANS"], retVal.Columns["CODE"], retVal.Columns["SPLIT"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["NAMEID"].AllowDBNull = false;
            retVal.Columns["TRANS"].AllowDBNull = false;
            retVal.Columns["CODE"].AllowDBNull = false;
            retVal.Columns["SPLIT"].AllowDBNull = false;

            retVal.Columns["CALC"].DefaultValue = 0;
            retVal.Columns["REV"].DefaultValue = 0;
            retVal.Columns["SPLIT"].DefaultValue = 1;
            retVal.Columns["PREVTOTAL"].DefaultValue = 0;

            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);
            retVal.Columns["NAMEID"].SetInsertUpdateValue(false, true);
            retVal.Columns["TRANS"].SetInsertUpdateValue(false, true);

            ApplicationObjects.DataDictionary.SetDataTableValidators(retVal, PackagingModule.Instance.IdentityCode, new string[] { "tbl_P_StudentFund" });

            return retVal;
        }

        /// <summary>
        /// Gets no validators and no relations, and neither HasChanges nor ChangedFields looks at
        /// it.
        /// </summary>
        private DataTable CreateFailedFunds()
        {
            DataTable retVal = new DataTable("Tbl_P_StudentFailedFunds");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("SEQ", typeof(int));
            retVal.Columns.Add("FUNDCODE", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("REJECTREASON", typeof(string)).MaxLength = 255;
            retVal.Columns.Add("METHODCODE", typeof(string)).MaxLength = 4;

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"], retVal.Columns["NAMEID"], retVal.Columns["TRANS"], retVal.Columns["SEQ"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["NAMEID"].AllowDBNull = false;
            retVal.Columns["TRANS"].AllowDBNull = false;
            retVal.Columns["SEQ"].AllowDBNull = false;
            retVal.Columns["FUNDCODE"].AllowDBNull = false;

            retVal.Columns["SEQ"].DefaultValue = 0;

            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);
            retVal.Columns["NAMEID"].SetInsertUpdateValue(false, true);
            retVal.Columns["TRANS"].SetInsertUpdateValue(false, true);
            retVal.Columns["SEQ"].SetInsertUpdateValue(false, true);

            return retVal;
        }

        /// <summary>
        /// Keyed by the student key plus TERM and SPLIT. CODE is required but outside the key;
        /// FundsToTerms uses it with SPLIT to tie each term row to its fund row.
        /// </summary>
        private DataTable CreateTerms()
        {
            DataTable retVal = new DataTable("tbl_P_StudentAwardTerms");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TERM", typeof(int));
            retVal.Columns.Add("CODE", typeof(string)).MaxLength = 8;
            retVal.Columns.Add("SPLIT", typeof(int));
            retVal.Columns.Add("ENROLLSTAT", typeof(string)).MaxLength = 1;
            retVal.Columns.Add("AMOUNT", typeof(int));
            retVal.Columns.Add("CHANGEDFIELDS", typeof(string)).MaxLength = 2;

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"], retVal.Columns["NAMEID"], retVal.Columns["TRANS"], retVal.Columns["TERM"], retVal.Columns["SPLIT"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["NAMEID"].AllowDBNull = false;
            retVal.Columns["TRANS"].AllowDBNull = false;
            retVal.Columns["CODE"].AllowDBNull = false;
            retVal.Columns["SPLIT"].AllowDBNull = false;

            retVal.Columns["TERM"].DefaultValue = 0;
            retVal.Columns["SPLIT"].DefaultValue = 1;
            retVal.Columns["AMOUNT"].DefaultValue = 0;

            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);
            retVal.Columns["NAMEID"].SetInsertUpdateValue(false, true);
            retVal.Columns["TRANS"].SetInsertUpdateValue(false, true);

            ApplicationObjects.DataDictionary.SetDataTableValidators(retVal, PackagingModule.Instance.IdentityCode, new string[] { "tbl_P_StudentAwardTerms" });

            return retVal;
        }

        /// <summary>
        /// Keyed by the student key plus TERM. ENROLLDESC and TERMDESC are required, and
        /// OnChangeAYProfile fills TERM, ENROLLDESC and TERMDESC from the term template.
        /// </summary>
        private DataTable CreateTermDef()
        {
            DataTable retVal = new DataTable("tbl_P_StudentTermDef");

            retVal.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
            retVal.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
            retVal.Columns.Add("TERM", typeof(int));
            retVal.Columns.Add("ENROLLDESC", typeof(string)).MaxLength = 22;
            // Derived from ENROLLDESC: 'FULL TIME' gives 1, '3/4 Time' 2, '1/2 Time' 3, '< 1/2
            // Time' 4, and any other text 5. OnChangeAYProfile stores 'FULL TIME' in place of the
            // template text ISIR ENROLLMENT STATUS, so such terms get 1.
            retVal.Columns.Add("EnrollStat", typeof(int), "iif([ENROLLDESC] = 'FULL TIME', 1, iif([ENROLLDESC] = '3/4 Time', 2, iif([ENROLLDESC] = '1/2 Time', 3, iif([ENROLLDESC] = '< 1/2 Time', 4, 5))))");
            retVal.Columns.Add("TERMDESC", typeof(string)).MaxLength = 9;

            retVal.PrimaryKey = new DataColumn[] { retVal.Columns["SSNORIG"], retVal.Columns["NAMEID"], retVal.Columns["TRANS"], retVal.Columns["TERM"] };
            retVal.Columns["SSNORIG"].AllowDBNull = false;
            retVal.Columns["NAMEID"].AllowDBNull = false;
            retVal.Columns["TRANS"].AllowDBNull = false;
            retVal.Columns["TERM"].AllowDBNull = false;
            retVal.Columns["ENROLLDESC"].AllowDBNull = false;
            retVal.Columns["TERMDESC"].AllowDBNull = false;

            retVal.Columns["TERM"].DefaultValue = 0;

            retVal.Columns["SSNORIG"].SetInsertUpdateValue(false, true);
            retVal.Columns["NAMEID"].SetInsertUpdateValue(false, true);
            retVal.Columns["TRANS"].SetInsertUpdateValue(false, true);
            // "ENROLLSTAT" resolves case-insensitively to the EnrollStat expression column.
            retVal.Columns["ENROLLSTAT"].SetInsertUpdateValue(true, true);

            ApplicationObjects.DataDictionary.SetDataTableValidators(retVal, PackagingModule.Instance.IdentityCode, new string[] { "tbl_P_StudentTermDef" });

            return retVal;
        }

        /// <summary>
        /// Each relation also adds a unique constraint on its parent columns and a foreign key on
        /// the child. With constraints enforced, a student row therefore needs both a demographic
        /// row and a user-database row with its SSNORIG. Budget, fund and term-definition rows need
        /// their student row, and award-term rows need their fund row.
        /// </summary>
        private void InitRelationships()
        {
            Data.Relations.Add(new DataRelation("DemoToStudent",
                    Data.Tables["Tbl_A_Demographic"].Columns["SSNORIG"], Data.Tables["Tbl_P_Student"].Columns["SSNORIG"]));

            Data.Relations.Add(new DataRelation("UserDBToStudent",
                   Data.Tables["Tbl_A_UserDatabase"].Columns["SSNORIG"], Data.Tables["Tbl_P_Student"].Columns["SSNORIG"]));

            Data.Relations.Add(new DataRelation("StudentToBudget",
                    new DataColumn[] { Data.Tables["Tbl_P_Student"].Columns["SSNORIG"], Data.Tables["Tbl_P_Student"].Columns["NAMEID"], Data.Tables["Tbl_P_Student"].Columns["TRANS"] },
                    new DataColumn[] { Data.Tables["Tbl_P_StudentBudget"].Columns["SSNORIG"], Data.Tables["Tbl_P_StudentBudget"].Columns["NAMEID"], Data.Tables["Tbl_P_StudentBudget"].Columns["TRANS"] }));

            Data.Relations.Add(new DataRelation("StudentToFunds",
                    new DataColumn[] { Data.Tables["Tbl_P_Student"].Columns["SSNORIG"], Data.Tables["Tbl_P_Student"].Columns["NAMEID"], Data.Tables["Tbl_P_Student"].Columns["TRANS"] },
                    new DataColumn[] { Data.Tables["tbl_P_StudentFund"].Columns["SSNORIG"], Data.Tables["tbl_P_StudentFund"].Columns["NAMEID"], Data.Tables["tbl_P_StudentFund"].Columns["TRANS"] }));

            Data.Relations.Add(new DataRelation("FundsToTerms",
                    new DataColumn[] { Data.Tables["tbl_P_StudentFund"].Columns["SSNORIG"], Data.Tables["tbl_P_StudentFund"].Columns["NAMEID"], Data.Tables["tbl_P_StudentFund"].Columns["TRANS"], Data.Tables["tbl_P_StudentFund"].Columns["CODE"], Data.Tables["tbl_P_StudentFund"].Columns["SPLIT"] },
                    new DataColumn[] { Data.Tables["tbl_P_StudentAwardTerms"].Columns["SSNORIG"], Data.Tables["tbl_P_StudentAwardTerms"].Columns["NAMEID"], Data.Tables["tbl_P_StudentAwardTerms"].Columns["TRANS"], Data.Tables["tbl_P_StudentAwardTerms"].Columns["CODE"], Data.Tables["tbl_P_StudentAwardTerms"].Columns["SPLIT"] }));

            Data.Relations.Add(new DataRelation("StudentToTermDef",
                    new DataColumn[] { Data.Tables["Tbl_P_Student"].Columns["SSNORIG"], Data.Tables["Tbl_P_Student"].Columns["NAMEID"], Data.Tables["Tbl_P_Student"].Columns["TRANS"] },
                    new DataColumn[] { Data.Tables["tbl_P_StudentTermDef"].Columns["SSNORIG"], Data.Tables["tbl_P_StudentTermDef"].Columns["NAMEID"], Data.Tables["tbl_P_StudentTermDef"].Columns["TRANS"] }));

            // For term definitions, deleting a student row deletes its term-definition rows, and
            // changing a student key value carries into them. AcceptChanges or RejectChanges on
            // the student row does not spread to them.
            Data.Relations["StudentToTermDef"].ChildKeyConstraint.AcceptRejectRule = AcceptRejectRule.None;
            Data.Relations["StudentToTermDef"].ChildKeyConstraint.DeleteRule = Rule.Cascade;
            Data.Relations["StudentToTermDef"].ChildKeyConstraint.UpdateRule = Rule.Cascade;
        }

        /// <summary>
        /// Handlers for the same event run in the order they are attached, so on every table
        /// Data_ColumnChanging validates a proposal before StudentData_ColumnChanging or
        /// StudentFund_ColumnChanging sees it. The mixed-case table names resolve to the single
        /// table of each name.
        /// </summary>
        private void InitTableEvents()
        {
            foreach (DataTable dt in Data.Tables)
            {
                dt.ColumnChanging += Data_ColumnChanging;
                dt.RowChanged += ValidateStatus_RowChanged;
            }

            Data.Tables["Tbl_P_StudentFund"].ColumnChanged += StudentFund_ColumnChanged;
            Data.Tables["Tbl_P_studentFund"].RowDeleting += StudentFund_RowDeleting;
            Data.Tables["Tbl_P_StudentFund"].ColumnChanging += StudentFund_ColumnChanging;
            Data.Tables["Tbl_P_Student"].ColumnChanging += StudentData_ColumnChanging;
            Data.Tables["Tbl_P_Student"].ColumnChanged += Student_ColumnChanged;
            Data.Tables["tbl_A_Demographic"].ColumnChanged += Demo_ColumnChanged;
            Data.Tables["Tbl_A_Demographic"].RowChanged += Demo_RowChanged;
        }

        /// <summary>
        /// step is a selector, not a distance: only Int32.MinValue, -1, 1 and Int32.MaxValue do
        /// anything, and any other value returns false. Previous and next refuse to move past the
        /// ends and return false at the first or last row, while first and last always report true.
        /// The table's navigator slot must not be null.
        /// </summary>
        private bool MovePosition(DataType table, int step)
        {
            bool retVal = false;

            if (dataNavigator != null)
            {
                switch (step)
                {
                    case Int32.MinValue:
                        dataNavigator[(int)table].MoveFirst();
                        retVal = true;
                        break;
                    case -1:
                        if (dataNavigator[(int)table].Position > 0)
                        {
                            dataNavigator[(int)table].MovePrevious();
                            retVal = true;
                        }
                        break;
                    case 1:
                        if (dataNavigator[(int)table].Position < dataNavigator[(int)table].Count - 1)
                        {
                            dataNavigator[(int)table].MoveNext();
                            retVal = true;
                        }
                        break;
                    case Int32.MaxValue:
                        dataNavigator[(int)table].MoveLast();
                        retVal = true;
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sets the column's flag for a stored row when the column name parses as a ChangeFields
        /// member. The flag is written on the navigator's current row for the given DataType, not
        /// on e.Row. Student_ColumnChanged is detached while CHANGEDFIELDS is written, so that
        /// write starts no student cascades. The write still passes Data_ColumnChanging, but
        /// "Student_CHANGEDFIELDS" parses to nothing, so it does not recurse. Example: a DBNull
        /// CHANGEDFIELDS and an EFC change leave 30 zeros with '1' at index 13.
        /// </summary>
        private void ProcessChangeField(DataType datatype, DataColumnChangeEventArgs e)
        {
            if (!e.Row.RowState.In(DataRowState.Added, DataRowState.Detached))
            {
                ChangeFields cf = ChangeFields.Student_AYPROFILE;
                if (Enum.TryParse<ChangeFields>(string.Format("{0}_{1}", Enum.GetName(typeof(DataType), datatype), e.Column.ColumnName), out cf))
                {
                    Data.Tables["Tbl_P_Student"].ColumnChanged -= Student_ColumnChanged;
                    DataRowView student = dataNavigator[(int)datatype].Current as DataRowView;
                    if (student != null)
                    {
                        char[] status = (DBNull.Value.Equals(student["CHANGEDFIELDS"]) ? new string('0', 30) : (string)student["CHANGEDFIELDS"]).ToCharArray();
                        status[(int)cf] = '1';
                        student["CHANGEDFIELDS"] = new string(status);
                    }
                    Data.Tables["Tbl_P_Student"].ColumnChanged += Student_ColumnChanged;
                }
            }
        }

        /// <summary>
        /// Rebuilds the student's term definitions from the Tbl_P_TermDefinition template rows
        /// whose CODE equals the new AYPROFILE. A student row still Detached is committed through
        /// Commit before term rows keyed to it are written. Constraints are off during the rebuild
        /// and are checked again at the end, which throws ConstraintException on a violation.
        /// Without the template table, the column gets an invalid-value error instead, and the new
        /// value stays.
        /// </summary>
        private void OnChangeAYProfile(DataColumnChangeEventArgs e)
        {
            if (Data.Tables.Contains("Tbl_P_TermDefinition"))
            {
                // std's DefaultView covers the whole table, not only this student's rows, and is
                // sorted by TERM.
                DataTable std = Data.Tables["Tbl_P_StudentTermDef"];
                if (e.Row.RowState == DataRowState.Detached)
                {
                    Commit();
                }

                Data.EnforceConstraints = false;

                // RejectChanges undoes unsaved term-definition edits and drops rows added since
                // the last AcceptChanges, so the reuse below starts from stored rows.
                std.RejectChanges();

                Data.Tables["Tbl_P_TermDefinition"].DefaultView.Sort = "CODE";

                // FindRows relies on the CODE sort set just above. With no matching template,
                // parents is empty and every view row is deleted.
                DataRowView[] parents = Data.Tables["Tbl_P_TermDefinition"].DefaultView.FindRows(e.ProposedValue);
                // Each Delete takes the row out of the view: new rows are dropped, and stored rows
                // become Deleted and leave the default row filter. Count therefore shrinks and the
                // loop ends. Example: four existing rows and two template terms delete the last
                // two and overwrite the first two.
                while (parents.Length < std.DefaultView.Count)
                {
                    std.DefaultView[std.DefaultView.Count - 1].Delete();
                }

                int i = 0;
                foreach (DataRowView row in parents)
                {
                    DataRow stdrow = null;
                    if (i < std.DefaultView.Count)
                    {
                        stdrow = std.DefaultView[i].Row;
                    }
                    else
                    {
                        // A new row gets the changed student's key, and it joins the table only
                        // after its values are filled.
                        stdrow = std.NewRow();
                        stdrow["SSNORIG"] = e.Row["SSNORIG"];
                        stdrow["NAMEID"] = e.Row["NAMEID"];
                        stdrow["TRANS"] = e.Row["TRANS"];
                    }
                    // TERM takes the template's SequentialSeq, and the template enrollment text
                    // ISIR ENROLLMENT STATUS, in any case, is stored as FULL TIME.
                    stdrow["TERM"] = row["SequentialSeq"];
                    stdrow["ENROLLDESC"] = string.Compare((string)row["ENROLLDESC"], "ISIR ENROLLMENT STATUS", true) == 0 ? "FULL TIME" : (string)row["ENROLLDESC"];
                    stdrow["TERMDESC"] = row["TERMDESC"];

                    if (stdrow.RowState == DataRowState.Detached)
                    {
                        std.Rows.Add(stdrow);
                    }
                    i++;
                }
                Data.EnforceConstraints = true;

                AYProfileChanged?.Invoke(this, new EventArgs());

            }
            else
            {
                // This runs inside ColumnChanged, so the error marks a value that is already
                // stored.
                e.Row.SetColumnError(e.Column, ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2"));
            }
        }

        /// <summary>
        /// Rebuilds the student's budget lines from the Tbl_P_Budget row whose CODE equals the new
        /// BUDCODE. It writes six fixed lines with descriptions from data dictionary texts, then
        /// one line for each USERDEFNAMEn (n from 1 to 5) that is neither DBNull nor empty. Budget,
        /// PellCOA and BudTitle are then copied and need is recomputed, with Student_ColumnChanged
        /// detached. An unknown code changes nothing beyond rejecting budget edits; a DBNull code
        /// clears Budget.
        /// </summary>
        private void OnChangeBudgetCode(DataColumnChangeEventArgs e)
        {
            if (Data.Tables.Contains("Tbl_P_Budget"))
            {
                if (e.Row.RowState == DataRowState.Detached)
                {
                    Commit();
                }

                // The budget table's DefaultView has no sort and covers every row in the table, so
                // existing rows are reused in view order whatever student they belong to.
                DataTable budget = Data.Tables["Tbl_P_StudentBudget"];
                budget.RejectChanges();

                Data.Tables["Tbl_P_Budget"].DefaultView.Sort = "CODE";
                int position = Data.Tables["Tbl_P_Budget"].DefaultView.Find(e.ProposedValue);

                DataRowView parent = position > -1 ? Data.Tables["Tbl_P_Budget"].DefaultView[position] : null;

                int i = 0;
                // Each name is both a data dictionary text suffix after "P.F." and a column of the
                // template row whose value becomes that line's amount.
                string[] items = new string[] { "TUITION", "LOANFEE", "ROOM", "BOOKS", "TRANSPORTATION", "MISCELLANEOUS" };

                if (parent != null)
                {
                    foreach (string item in items)
                    {
                        DataRow budgetRow = null;
                        if (i < budget.DefaultView.Count)
                        {
                            budgetRow = budget.DefaultView[i].Row;
                        }
                        else
                        {
                            budgetRow = budget.NewRow();
                            budgetRow["SSNORIG"] = e.Row["SSNORIG"];
                            budgetRow["NAMEID"] = e.Row["NAMEID"];
                            budgetRow["TRANS"] = e.Row["TRANS"];
                        }
                        budgetRow["CODE"] = e.ProposedValue;
                        budgetRow["SEQNUM"] = i;
                        budgetRow["DESCRIPTION"] = ApplicationObjects.DataDictionary.GetText("P.F." + item);
                        budgetRow["Amount"] = parent[item];
                        i++;
                        if (budgetRow.RowState == DataRowState.Detached)
                        {
                            budget.Rows.Add(budgetRow);
                        }
                    }
                    // Example: a template with USERDEFNAME1 set and the other four empty yields
                    // seven lines, SEQNUM 0 to 6. The last line is described by USERDEFNAME1 and
                    // priced from USERDEFINED1.
                    for (int j = 1; j < 6; j++)
                    {
                        if (!DBNull.Value.Equals(parent[string.Format("USERDEFNAME{0}", j)]) && !string.IsNullOrEmpty((string)parent[$"USERDEFNAME{j}"]))
                        {
                            DataRow budgetRow = null;
                            if (i < budget.DefaultView.Count)
                            {
                                budgetRow = budget.DefaultView[i].Row;
                            }
                            else
                            {
                                budgetRow = budget.NewRow();
                                budgetRow["SSNORIG"] = e.Row["SSNORIG"];
                                budgetRow["NAMEID"] = e.Row["NAMEID"];
                                budgetRow["TRANS"] = e.Row["TRANS"];
                            }
                            budgetRow["CODE"] = e.ProposedValue;
                            budgetRow["SEQNUM"] = i;
                            budgetRow["DESCRIPTION"] = parent[$"USERDEFNAME{j}"];
                            budgetRow["Amount"] = parent[$"USERDEFINED{j}"];
                            i++;
                            if (budgetRow.RowState == DataRowState.Detached)
                            {
                                budget.Rows.Add(budgetRow);
                            }
                        }
                    }
                    // Rows beyond the last written SEQNUM are deleted from the end. Each Delete
                    // takes the row out of the view, so the loop ends when i equals the count.
                    while (i < budget.DefaultView.Count)
                    {
                        budget.DefaultView[budget.DefaultView.Count - 1].Delete();
                    }
                    e.Row.Table.ColumnChanged -= Student_ColumnChanged;
                    e.Row["Budget"] = parent["CalcedAmount"];
                    // A DBNull ORIGSOURCE reads as an empty string here, so such rows take the
                    // template's PELLCOA as well; a DBNull PELLCOA is copied as it is.
                    if (e.Row["ORIGSOURCE"] != null && !e.Row["ORIGSOURCE"].ToString().Equals("M"))
                    {
                        if (parent["PELLCOA"] != null)
                        {
                            e.Row["PellCOA"] = parent["PELLCOA"];
                        }
                    }
                    e.Row["BudTitle"] = parent["TITLE"];
                    // RecalcNeed reads the Budget value stored just above.
                    RecalcNeed(e);
                    e.Row.Table.ColumnChanged += Student_ColumnChanged;

                    BudgetChanged?.Invoke(this, new EventArgs());
                }
                else if (DBNull.Value.Equals(e.ProposedValue))
                {
                    e.Row.Table.ColumnChanged -= Student_ColumnChanged;
                    e.Row["Budget"] = DBNull.Value;
                    e.Row.Table.ColumnChanged += Student_ColumnChanged;

                    BudgetChanged?.Invoke(this, new EventArgs());
                }
            }
            else
            {
                e.Row.SetColumnError(e.Column, ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2"));
            }
        }

        /// <summary>
        /// Derives need from the stored Budget and EFC, treating a DBNull EFC as 0, and does
        /// nothing while Budget is DBNull. UNMETAMOUNT is Budget minus EFC. RemainNeed further
        /// subtracts both CalculateFundsAwarded totals, which sum the whole fund table. Overaward
        /// is true when RemainNeed is negative. Example: Budget 20000 and EFC 5000 give UNMETAMOUNT
        /// 15000; funds of 4000 and 12000 then give RemainNeed -1000 and Overaward true.
        /// </summary>
        private void RecalcNeed(DataColumnChangeEventArgs e)
        {
            if (!DBNull.Value.Equals(e.Row["budget"]))
            {
                int unmet = e.Row.Field<int>("budget");
                unmet -= DBNull.Value.Equals(e.Row["EFC"]) ? 0 : e.Row.Field<int>("EFC");
                e.Row["UNMETAMOUNT"] = unmet;
                unmet -= CalculateFundsAwarded(false);
                unmet -= CalculateFundsAwarded(true);
                e.Row["RemainNeed"] = unmet;
                e.Row["Overaward"] = (unmet < 0);
            }
        }

        /// <summary>
        /// Moves the row's REV into PREVTOTAL and zeroes REV; both callers pass a fund row. The REV
        /// write fires StudentFund_ColumnChanging, which returns the old amount to the matching
        /// Tbl_P_Fund totals.
        /// </summary>
        private void RestoreFundAmount(DataRow student)
        {
            student["PREVTOTAL"] = student["REV"];   
            student["REV"] = 0;
        }

        /// <summary>
        /// Pushes a new PKGRSLT down to every fund row of the student as its DEC. changingResult
        /// stays Student for the whole loop, so StudentFund_ColumnChanged does not recompute
        /// PKGRSLT from these writes. A "D" result, in any case, first zeroes each fund's REV
        /// through RestoreFundAmount; a DBNull result changes nothing.
        /// </summary>
        private void OnChangePkgResult(DataColumnChangeEventArgs e)
        {
            changingResult = WhosSettingResult.Student;
            if (!DBNull.Value.Equals(e.ProposedValue))
            {
                if (string.Equals((string)e.ProposedValue, "D", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (DataRow student in e.Row.GetChildRows("StudentToFunds"))
                    {
                        RestoreFundAmount(student);
                        student["DEC"] = e.ProposedValue;
                    }
                }
                else
                {
                    foreach (DataRow student in e.Row.GetChildRows("StudentToFunds"))
                    {
                        student["DEC"] = e.ProposedValue;
                    }
                }
            }
            changingResult = WhosSettingResult.Noone;
        }

        /// <summary>
        /// Returns null for Demographic, so AddNew on the demographic table copies no parent keys.
        /// </summary>
        private DataType? GetParent(DataType child)
        {
            DataType? retVal = null;

            switch (child)
            {
                case DataType.Student:
                    retVal = DataType.Demographic;
                    break;
                case DataType.Budget:
                    retVal = DataType.Student;
                    break;
                case DataType.TermDefinition:
                    retVal = DataType.Student;
                    break;
                case DataType.Fund:
                    retVal = DataType.Student;
                    break;
                case DataType.Terms:
                    retVal = DataType.Fund;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Runs when a change leaves a row Modified. It rejects the change when no column other
        /// than ADDID, ADDDATETIME, UPDID and UPDDATETIME differs from its original value. The row
        /// then returns to Unchanged with all its original values, so an edit that only touched
        /// audit columns, or rewrote equal values, is not reported by HasChanges or ChangedFields.
        /// </summary>
        private void ValidateStatus_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Change && e.Row.RowState == DataRowState.Modified)
            {
                bool valueChanged = false;
                foreach (DataColumn column in e.Row.Table.Columns)
                {
                    if (string.Compare(column.ColumnName, "ADDID", true) != 0
                        && string.Compare(column.ColumnName, "ADDDATETIME", true) != 0
                        && string.Compare(column.ColumnName, "UPDID", true) != 0
                        && string.Compare(column.ColumnName, "UPDDATETIME", true) != 0)
                    {
                        // A column counts as changed when DBNull is on exactly one side, or when a
                        // non-null original does not Equal the current value.
                        if ((DBNull.Value.Equals(e.Row[column, DataRowVersion.Original]) && !DBNull.Value.Equals(e.Row[column, DataRowVersion.Current]))
                        || (!DBNull.Value.Equals(e.Row[column, DataRowVersion.Original]) && DBNull.Value.Equals(e.Row[column, DataRowVersion.Current]))
                        || (!DBNull.Value.Equals(e.Row[column, DataRowVersion.Original]) && !e.Row[column, DataRowVersion.Original].Equals(e.Row[column, DataRowVersion.Current])))
                        {
                            valueChanged = true;
                            break;
                        }
                    }
                }
                if (!valueChanged)
                {
                    e.Row.RejectChanges();
                }
            }
        }

        /// <summary>
        /// For stored demographic rows, a change to any column but FTRANSNO sets one character of
        /// FTRANSNO to 'Y' when IsChangeValue returns true. The module constant maps column names
        /// to character positions; unmapped columns or a missing constant change nothing. Example:
        /// if the map held LCITY at 5, editing LCITY turns FTRANSNO's sixth character to 'Y'.
        /// FTRANSNO itself is excluded, so writing it here does not re-enter this step.
        /// </summary>
        private void Demo_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Row.RowState != DataRowState.Added && e.Row.RowState != DataRowState.Detached)
            {
                if (string.Compare(e.Column.ColumnName, "ftransno", true) != 0
                    && e.Row.IsChangeValue(e.Column.ColumnName, e.ProposedValue))
                {
                    var constant = ApplicationObjects.Constants.GetModuleConstant<Dictionary<string, int>>("B", "FTRANSNO");
                    if (constant != null && constant.ContainsKey(e.Column.ColumnName))
                    {
                        StringBuilder stringbuilder = new StringBuilder((string)e.Row["FTRANSNO"]);
                        stringbuilder[constant[e.Column.ColumnName]] = 'Y';
                        e.Row["FTRANSNO"] = stringbuilder.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// When a demographic row is added and the user-database table has no row with its SSNORIG,
        /// one is created, with defaults for the other columns. Student rows under that SSNORIG
        /// then also satisfy UserDBToStudent.
        /// </summary>
        private void Demo_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add && Data.Tables.Contains("Tbl_A_UserDatabase") && Data.Tables["Tbl_A_UserDatabase"].Rows.Find(e.Row["SSNORIG"]) == null)
            {
                DataRow dr = Data.Tables["Tbl_A_UserDatabase"].NewRow();
                dr["SSNORIG"] = e.Row["SSNORIG"];
                Data.Tables["Tbl_A_UserDatabase"].Rows.Add(dr);
            }

        }

        /// <summary>
        /// Runs after Data_ColumnChanging, so a column that handler has just flagged with an error
        /// gets no entry, and Student_ColumnChanged then skips its cascades. A later change to the
        /// same column overwrites the entry.
        /// </summary>
        private void StudentData_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Row.GetColumnError(e.Column.ColumnName)))
            {
                fieldValueChanged[e.Column.ColumnName] = e.Row.IsChangeValue(e.Column.ColumnName, e.ProposedValue);
            }
        }

        /// <summary>
        /// Acts on a student column change only when the column has no error and
        /// StudentData_ColumnChanging recorded it as changed. It flags the column in CHANGEDFIELDS
        /// for rows not in the Added state, runs at most one cascade chosen by column name, then
        /// sets ExpExternal true for any column but EXPEXTERNAL. That write re-enters this handler
        /// for EXPEXTERNAL, which skips the last step, so it does not loop. The entry is removed
        /// whenever the column has no error.
        /// </summary>
        private void Student_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Row.GetColumnError(e.Column.ColumnName)))
            {
                if (fieldValueChanged.ContainsKey(e.Column.ColumnName) && fieldValueChanged[e.Column.ColumnName])
                {
                    if (e.Row.RowState != DataRowState.Added)
                    {
                        ProcessChangeField(DataType.Student, e);
                    }
                    if (string.Compare(e.Column.ColumnName, "AYProfile", true) == 0)
                    {
                        OnChangeAYProfile(e);
                    }
                    else if (string.Compare(e.Column.ColumnName, "BudCode", true) == 0)
                    {
                        OnChangeBudgetCode(e);
                    }
                    else if (string.Compare(e.Column.ColumnName, "EFC", true) == 0)
                    {
                        RecalcNeed(e);
                    }
                    else if (string.Equals(e.Column.ColumnName, "PKGRSLT", StringComparison.OrdinalIgnoreCase)
                         && changingResult != WhosSettingResult.Fund)
                    {
                        // Skipped while changingResult is Fund, so a PKGRSLT written by
                        // StudentFund_ColumnChanged does not push DEC back down to the funds.
                        OnChangePkgResult(e);
                    }
                    else if (string.Equals(e.Column.ColumnName, "PkgStat", StringComparison.OrdinalIgnoreCase)
                        && string.Equals(e.ProposedValue.ToString(), "R", StringComparison.OrdinalIgnoreCase))
                    {
                        // A PkgStat of R, in any case, stamps ReadyDate with Genlib.Now.
                        e.Row["ReadyDate"] = Genlib.Now;
                    }
                    
                    if (!e.Column.ColumnName.Equals("EXPEXTERNAL", StringComparison.OrdinalIgnoreCase))
                    {
                        if (DBNull.Value.Equals(e.Row["ExpExternal"]) || !(bool)e.Row["ExpExternal"])
                        {
                            e.Row["ExpExternal"] = true;
                        }
                    }
                }
                fieldValueChanged.Remove(e.Column.ColumnName);
            }
        }

        /// <summary>
        /// Runs for every column of every table. It first clears the column's error. It then marks
        /// an invalid value when the column's DataValidator rejects a non-null proposal, and
        /// shortens a string longer than MaxLength; columns without a length report -1 and are
        /// skipped. It also marks DBNull proposed for a RequiredForEntry column. None of these
        /// cancel the change. Example: "AB" proposed for NAMEM, whose length is 1, is stored as "A"
        /// with an invalid-value error.
        /// </summary>
        private void Data_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            e.Row.SetColumnError(e.Column, string.Empty);

            bool hasErrorSet = false;
            if (e.ProposedValue != null && !DBNull.Value.Equals(e.ProposedValue) && e.Column.ExtendedProperties.ContainsKey("DataValidator"))
            {
                IDataDictionaryFieldValidator validator = e.Column.ExtendedProperties["DataValidator"] as IDataDictionaryFieldValidator;
                if (validator != null && !validator.ValidateObject(e.ProposedValue))
                {
                    e.Row.SetColumnError(e.Column, ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2"));
                    hasErrorSet = true;
                }
            }
            if (e.Column.MaxLength > -1 && e.ProposedValue.ToString().Length > e.Column.MaxLength)
            {
                e.Row.SetColumnError(e.Column.ColumnName, ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2"));
                // Later ColumnChanging handlers and the stored value see the shortened text.
                e.ProposedValue = e.ProposedValue.ToString().Substring(0, e.Column.MaxLength);
                hasErrorSet = true;
            }
            if (e.Column.ExtendedProperties.Contains("RequiredForEntry") && DBNull.Value.Equals(e.ProposedValue))
            {
                e.Row.SetColumnError(e.Column.ColumnName, ApplicationObjects.DataDictionary.GetText("*.M.ENTRY_REQUIRED"));
                hasErrorSet = true;
            }

            // An error-free column whose value differs from the row's original version, per
            // IsChangeValue, goes to ProcessChangeField with DataType.Student, whatever table it
            // belongs to. A column in another table named like a ChangeFields member, such as
            // TRANS, therefore sets that flag on the current student row.
            if (!hasErrorSet && e.Row.HasVersion(DataRowVersion.Original) && e.Row.IsChangeValue(e.Column.ColumnName, e.ProposedValue, DataRowVersion.Original))
            {
                ProcessChangeField(DataType.Student, e);
            }
        }

        /// <summary>
        /// When a fund's DEC changes other than through OnChangePkgResult, recomputes the student's
        /// PKGRSLT as the highest-ranked DEC among its funds, in the order D, S, O, A. A "D"
        /// decision first zeroes this fund's REV with this handler detached. DEC values outside the
        /// list rank like D, and DBNull values are skipped. Example: funds with A, S and D give
        /// index 3, so PKGRSLT becomes "A". PKGRSLT is written only if it differs, with
        /// changingResult set to Fund.
        /// </summary>
        private void StudentFund_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (string.Equals(e.Column.ColumnName, "DEC", StringComparison.OrdinalIgnoreCase) && changingResult != WhosSettingResult.Student)
            {
                DataRow student = e.Row.GetParentRow("StudentToFunds");
                if (string.Equals(e.ProposedValue as string, "D", StringComparison.OrdinalIgnoreCase))
                {
                    e.Row.Table.ColumnChanged -= this.StudentFund_ColumnChanged;
                    RestoreFundAmount(e.Row);
                    e.Row.Table.ColumnChanged += this.StudentFund_ColumnChanged;
                }


                string[] possible = new string[] { "D", "S", "O", "A" };
                int highest = 0;
                foreach (DataRow award in student.GetChildRows("StudentToFunds"))
                {
                    if (!DBNull.Value.Equals(award["DEC"]))
                    {
                        highest = Math.Max(highest, Array.FindIndex<string>(possible, x => string.Equals(x, (string)award["DEC"], StringComparison.OrdinalIgnoreCase)));
                    }
                }
                int current = Array.FindIndex<string>(possible, x => string.Equals(x, (string)student["PKGRSLT"], StringComparison.OrdinalIgnoreCase));
                if (highest != current)
                {
                    changingResult = WhosSettingResult.Fund;
                    student["PKGRSLT"] = possible[highest];
                    changingResult = WhosSettingResult.Noone;
                }
            }
        }

        /// <summary>
        /// Before a fund row is deleted, returns its REV to the matching Tbl_P_Fund row:
        /// CurrBalance rises by REV, FundAward falls by it, and Students falls by one. Nothing
        /// happens without that table or without a row matching the code.
        /// </summary>
        private void StudentFund_RowDeleting(object sender, DataRowChangeEventArgs e)
        {
            if (Data.Tables.Contains("Tbl_P_Fund"))
            {
                // The code is read from the Current version, and Rows.Find needs Tbl_P_Fund to
                // have a primary key.
                DataRow fund = Data.Tables["Tbl_P_Fund"].Rows.Find(e.Row["Code", DataRowVersion.Current]);
                if (fund != null)
                {
                    fund["CurrBalance"] = fund.Field<int>("CurrBalance") + e.Row.Field<int>("REV");
                    fund["FundAward"] = fund.Field<int>("FundAward") - e.Row.Field<int>("REV");
                    fund["Students"] = fund.Field<int>("Students") - 1;
                }
            }
        }

        /// <summary>
        /// Keeps Tbl_P_Fund totals, and the current student's PellTotal for aid type F, in step
        /// with fund-row edits before they are stored. A REV change backs out the old REV, or adds
        /// one to Students when the old REV is the default 0, then applies the new REV. Example:
        /// REV 0 to 1000 adds 1 to Students, takes 1000 from CurrBalance and adds 1000 to
        /// FundAward; 1000 to 600 then nets CurrBalance +400 and FundAward -400. PellTotal changes
        /// land on the navigator's current student.
        /// </summary>
        private void StudentFund_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Column.ColumnName.Equals("REV", StringComparison.OrdinalIgnoreCase) && !e.Row[e.Column.ColumnName].Equals(e.ProposedValue))
            {
                if (Data.Tables.Contains("Tbl_P_Fund"))
                {
                    DataRow fund = Data.Tables["Tbl_P_Fund"].Rows.Find(e.Row["Code"]);
                    if (fund != null)
                    {
                        DataRowView student = dataNavigator[(int)DataType.Student].Current as DataRowView;
                        if (e.Row["REV"].Equals(e.Row.Table.Columns[e.Column.ColumnName].DefaultValue))
                        {
                            fund["Students"] = fund.Field<int>("Students") + 1;
                        }
                        else
                        {
                            fund["CurrBalance"] = fund.Field<int>("CurrBalance") + e.Row.Field<int>("REV");
                            fund["FundAward"] = fund.Field<int>("FundAward") - e.Row.Field<int>("REV");
                            if (fund.Field<string>("AidType").Equals("F", StringComparison.OrdinalIgnoreCase))
                            {
                                student["PellTotal"] = student.Row.Field<int>("PellTotal") - e.Row.Field<int>("REV");
                            }
                        }
                        fund["CurrBalance"] = fund.Field<int>("CurrBalance") - Convert.ToInt32(e.ProposedValue);
                        fund["FundAward"] = fund.Field<int>("FundAward") + Convert.ToInt32(e.ProposedValue);
                        if (fund.Field<string>("AidType").Equals("F", StringComparison.OrdinalIgnoreCase))
                        {
                            student["PellTotal"] = student.Row.Field<int>("PellTotal") + Convert.ToInt32(e.ProposedValue);
                        }
                    }
                }
            }
            else if (e.Column.ColumnName.Equals("Code", StringComparison.OrdinalIgnoreCase) && !e.Row[e.Column.ColumnName].Equals(e.ProposedValue))
            {
                // A CODE change moves the row between funds. When the old code is set, the old
                // fund gets REV back and loses one student, and the new fund gains a student if
                // REV is not 0. In every case the new fund's CurrBalance falls and its FundAward
                // rises by REV. Example: REV 500 moving from fund X to Y gives X +500 balance,
                // -500 award and -1 student, and Y -500 balance, +500 award and +1 student.
                if (Data.Tables.Contains("Tbl_P_Fund"))
                {
                    DataRow fund = null;
                    // A row whose CODE is still DBNull equals the column's DBNull default, so a
                    // first code assignment only charges the new fund; that fund's Students count
                    // is raised later, when REV leaves 0.
                    if (!e.Row["Code"].Equals(e.Row.Table.Columns["Code"].DefaultValue))
                    {
                        fund = Data.Tables["Tbl_P_Fund"].Rows.Find(e.Row["Code"]);
                        if (fund != null)
                        {
                            fund["CurrBalance"] = fund.Field<int>("CurrBalance") + e.Row.Field<int>("REV");
                            fund["FundAward"] = fund.Field<int>("FundAward") - e.Row.Field<int>("REV");
                            fund["Students"] = fund.Field<int>("Students") - 1;
                        }
                        fund = Data.Tables["Tbl_P_Fund"].Rows.Find(e.ProposedValue);
                        if (fund != null && !e.Row["Rev"].Equals(e.Row.Table.Columns["Rev"].DefaultValue))
                        {
                            fund["Students"] = fund.Field<int>("Students") + 1;
                        }
                    }
                    fund = Data.Tables["Tbl_P_Fund"].Rows.Find(e.ProposedValue);
                    if (fund != null)
                    {
                        fund["CurrBalance"] = fund.Field<int>("CurrBalance") - Convert.ToInt32(e.Row.Field<int>("Rev"));
                        fund["FundAward"] = fund.Field<int>("FundAward") + Convert.ToInt32(e.Row.Field<int>("Rev"));
                    }
                }
            }
        }
    }
}
