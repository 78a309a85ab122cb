using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Query engine of the packaging module: runs the saved queries of module P over the students' demographic,
    /// packaging, fund, budget and user-defined records of the school database.
    /// </summary>
    public class PackagingQuery : QueryBase
    {
        /// <summary>
        /// Key columns of a packaging record
        /// </summary>
        private static readonly string[] RecordKeys = { "SSNORIG", "NAMEID", "TRANS" };

        /// <summary>
        /// Key column of a student
        /// </summary>
        private static readonly string[] StudentKeys = { "SSNORIG" };

        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingQuery"/> class.
        /// </summary>
        public PackagingQuery()
        {
            this.Module = "P";
        }

        /// <summary>
        /// Runs the loaded query, asking for the values of its parameters first.
        /// </summary>
        /// <param name="typesofrecords">The kind of records returned</param>
        /// <param name="keyonly">True to return the key columns only</param>
        /// <param name="throwError">True to pass a failure on instead of returning null</param>
        /// <returns>The records found, or null if the query failed or the user cancelled</returns>
        public override DataTable RunQuery(RecordType typesofrecords, bool keyonly, bool throwError = false)
        {
            DataTable results = null;

            try
            {
                // When no query is loaded, the parameter prompt is skipped and the query runs with
                // whatever criteria exist. A false return from HandleParameterStatements leaves
                // results null, so a cancelled prompt looks the same as a failure.
                if (!this.IsQueryLoaded || this.HandleParameterStatements())
                {
                    List<IDbDataParameter> parameters;
                    string criteria = this.BuildCriteria(out parameters);

                    using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        connection.Open();
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            // WHERE is added only for non-blank criteria, so an empty criteria
                            // string returns every row the joins produce.
                            command.CommandText = this.BuildResultFrom(typesofrecords, keyonly) + (string.IsNullOrWhiteSpace(criteria) ? string.Empty : " WHERE " + criteria);
                            foreach (IDbDataParameter parameter in parameters)
                            {
                                // The values come from BuildCriteria as parameters rather than
                                // being written into the SQL text.
                                command.Parameters.Add(parameter);
                            }

                            results = new DataTable("QueryResults");
                            results.Load(command.ExecuteReader());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (throwError)
                {
                    // A bare throw keeps the original stack trace for the caller.
                    throw;
                }

                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.PackageQueryDisplay, ExceptionLoggingEnum.LoggingVerbosity.Select);
                // Null, not an empty table, tells the caller the query failed.
                results = null;
            }

            return results;
        }

        /// <summary>
        /// Loads a saved query and runs it.
        /// </summary>
        /// <param name="title">Title of the saved query</param>
        /// <param name="typesofrecords">The kind of records returned</param>
        /// <param name="keyonly">True to return the key columns only</param>
        /// <returns>The records found, or null if the query doesn't exist or failed</returns>
        public override DataTable RunQuery(string title, RecordType typesofrecords, bool keyonly)
        {
            DataTable results = null;

            if (this.LoadQuery(title))
            {
                results = this.RunQuery(typesofrecords, keyonly);
            }

            return results;
        }

        /// <summary>
        /// Keeps the rows of a table whose student (or packaging record) the query results hold.
        /// The rows are matched on the key columns both tables have.
        /// </summary>
        /// <param name="queryresults">The records a query or a selection returned</param>
        /// <param name="browsedata">The rows to filter</param>
        /// <returns>A table like browsedata with the matching rows</returns>
        public override DataTable Merge(DataTable queryresults, DataTable browsedata)
        {
            // With nothing to filter against, the rows come back unfiltered rather than empty.
            if (queryresults == null || browsedata == null)
            {
                return browsedata;
            }

            // Only the keys both tables hold are compared, in the order SSNORIG, NAMEID, TRANS. If
            // one table has only SSNORIG, the rows are matched by student. If no key is shared,
            // browsedata is returned unfiltered.
            string[] keys = RecordKeys.Where(k => queryresults.Columns.Contains(k) && browsedata.Columns.Contains(k)).ToArray();
            if (keys.Length == 0)
            {
                return browsedata;
            }

            // Deleted rows are skipped because reading their current values throws. Keys are
            // trimmed and compared ignoring case.
            HashSet<string> wanted = new HashSet<string>(
                queryresults.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => KeyOf(r, keys)),
                StringComparer.OrdinalIgnoreCase);

            // Clone copies the schema but no rows, so the result holds only the imported matches.
            DataTable merged = browsedata.Clone();
            foreach (DataRow row in browsedata.Rows)
            {
                if (row.RowState != DataRowState.Deleted && wanted.Contains(KeyOf(row, keys)))
                {
                    merged.ImportRow(row);
                }
            }

            // The new table's view has no sort, so the caller's sort is carried over to keep the
            // display order.
            merged.DefaultView.Sort = browsedata.DefaultView.Sort;
            return merged;
        }

        /// <summary>
        /// Gives a table of students (such as SSNs read from a file) the key columns of the kind of records,
        /// one row per packaging record of each student; students without such a record are left out.
        /// </summary>
        /// <param name="tbl">The table to complete, holding at least SSNORIG</param>
        /// <param name="typesofrecords">The kind of records the table will be merged with</param>
        /// <returns>True if the table holds the key columns of the kind of records</returns>
        public override bool VerifyMergeTable(DataTable tbl, RecordType typesofrecords)
        {
            if (tbl == null || !tbl.Columns.Contains("SSNORIG"))
            {
                return false;
            }

            // A table that already has every key column is returned unchanged without reading the
            // database. At student level only SSNORIG is needed, which was checked above.
            string[] missing = KeysOf(typesofrecords).Where(k => !tbl.Columns.Contains(k)).ToArray();
            if (missing.Length > 0)
            {
                Dictionary<string, List<DataRow>> records = new Dictionary<string, List<DataRow>>(StringComparer.OrdinalIgnoreCase);
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // Every packaging record is read once and grouped by trimmed SSN. This
                        // avoids one query per row.
                        command.CommandText = "SELECT SSNORIG, NAMEID, TRANS FROM tbl_P_Student";
                        DataTable keys = new DataTable();
                        keys.Load(command.ExecuteReader());
                        foreach (DataRow key in keys.Rows)
                        {
                            string ssn = Convert.ToString(key["SSNORIG"]).Trim();
                            if (!records.ContainsKey(ssn))
                            {
                                records[ssn] = new List<DataRow>();
                            }

                            records[ssn].Add(key);
                        }
                    }
                }

                foreach (string column in missing)
                {
                    // The added key columns are text columns, so the copied values are stored as
                    // strings.
                    tbl.Columns.Add(column, typeof(string));
                }

                // ToArray takes a snapshot because rows are removed and added inside the loop. The
                // copies appended below are not visited again.
                foreach (DataRow row in tbl.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray())
                {
                    List<DataRow> found;
                    if (!records.TryGetValue(Convert.ToString(row["SSNORIG"]).Trim(), out found))
                    {
                        // A student with no packaging record is dropped, so the table can end up
                        // empty and the method still returns true.
                        tbl.Rows.Remove(row);
                        continue;
                    }

                    for (int i = 0; i < found.Count; i++)
                    {
                        // The first record fills the existing row, and each further record gets a
                        // copy of it. For example, a student with 3 records ends up as the
                        // original row plus 2 copies. The copy also carries the first record's
                        // keys, which the loop below overwrites.
                        DataRow target = row;
                        if (i > 0)
                        {
                            target = tbl.NewRow();
                            target.ItemArray = row.ItemArray;
                            tbl.Rows.Add(target);
                        }

                        foreach (string column in missing)
                        {
                            target[column] = found[i][column];
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lists the kinds of records a packaging query can return.
        /// </summary>
        /// <returns>The list P.L.QueryRecordTypes with its values as record types</returns>
        public override DataTable GetSupportedRecordTypes()
        {
            return this.LoadRecordTypeFromDataDictionary("P.L.QueryRecordTypes");
        }

        /// <summary>
        /// Builds the FROM part: the student's demographic record joined with the packaging tables the kind of records
        /// and the query's fields need.
        /// </summary>
        /// <param name="typeofrecords">The kind of records returned</param>
        /// <returns>The joined tables</returns>
        protected override string BuildQueryJoin(RecordType typeofrecords)
        {
            List<string> tables = this.TablesInQuery(typeofrecords);
            bool studentLevel = IsStudentLevel(typeofrecords);
            bool award = typeofrecords == RecordType.Award;
            bool fund = award || tables.Contains("tbl_p_studentfund");
            bool budget = tables.Contains("tbl_p_studentbudget");
            string from = "tbl_A_Demographic";

            // tbl_P_Student is joined when records are returned or any packaging table is needed.
            // At student level it is a LEFT join so students without a record stay. Otherwise it
            // is INNER, so only students with a packaging record appear.
            if (!studentLevel || fund || budget || tables.Contains("tbl_p_student"))
            {
                // Each join wraps the previous FROM in parentheses, so later joins nest around it.
                from = string.Format("({0} {1} JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG)", from, studentLevel ? "LEFT" : "INNER");
            }

            if (fund)
            {
                // For awards, INNER keeps only records that have a fund row. Other kinds keep
                // records without one.
                from = string.Format("({0} {1} JOIN tbl_P_StudentFund ON (tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG AND tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID AND tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS))", from, award ? "INNER" : "LEFT");
            }

            if (budget)
            {
                from = string.Format("({0} LEFT JOIN tbl_P_StudentBudget ON (tbl_P_Student.SSNORIG = tbl_P_StudentBudget.SSNORIG AND tbl_P_Student.NAMEID = tbl_P_StudentBudget.NAMEID AND tbl_P_Student.TRANS = tbl_P_StudentBudget.TRANS))", from);
            }

            // The comparison is case-sensitive, so the four packaging tables are excluded only
            // when named in lower case. Any other table is joined to the student by SSNORIG alone.
            foreach (string table in tables.Where(t => !string.IsNullOrEmpty(t) && !new[] { "tbl_a_demographic", "tbl_p_student", "tbl_p_studentfund", "tbl_p_studentbudget" }.Contains(t)))
            {
                from = string.Format("({0} LEFT JOIN {1} ON tbl_A_Demographic.SSNORIG = {1}.SSNORIG)", from, table);
            }

            return from;
        }

        /// <summary>
        /// Builds the SELECT part with the columns of the kind of records.
        /// </summary>
        /// <param name="typeofrecords">The kind of records returned</param>
        /// <param name="keyonly">True to return the key columns only</param>
        /// <returns>SELECT DISTINCT with the columns and the FROM part</returns>
        protected override string BuildResultFrom(RecordType typeofrecords, bool keyonly)
        {
            string columns;

            if (IsStudentLevel(typeofrecords))
            {
                columns = keyonly
                    ? "tbl_A_Demographic.SSNORIG"
                    : "tbl_A_Demographic.SSNORIG, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM";
            }
            else if (keyonly)
            {
                columns = "tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS";
            }
            else if (typeofrecords == RecordType.Award)
            {
                columns = "tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM, "
                    + "tbl_P_StudentFund.CODE, tbl_P_StudentFund.DEC, tbl_P_StudentFund.AIDTYPE, tbl_P_StudentFund.CALC, tbl_P_StudentFund.REV, tbl_P_StudentFund.SPLIT";
            }
            else
            {
                columns = "tbl_P_Student.*, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM";
            }

            // DISTINCT folds the rows repeated by the fund, budget and other joins. For example, a
            // record with 3 fund rows appears once when no fund columns are selected.
            return string.Format("SELECT DISTINCT {0} FROM {1}", columns, this.BuildQueryJoin(typeofrecords));
        }

        /// <summary>
        /// True for the kinds of records that are students rather than packaging records
        /// </summary>
        private static bool IsStudentLevel(RecordType typeofrecords)
        {
            return typeofrecords == RecordType.Demographic || typeofrecords == RecordType.Baseline
                || typeofrecords == RecordType.All || typeofrecords == RecordType.DistinctNonSensitive;
        }

        /// <summary>
        /// Key columns of the kind of records
        /// </summary>
        private static string[] KeysOf(RecordType typeofrecords)
        {
            return IsStudentLevel(typeofrecords) ? StudentKeys : RecordKeys;
        }

        /// <summary>
        /// The values of a row's key columns as one text
        /// </summary>
        private static string KeyOf(DataRow row, string[] keys)
        {
            // The separator keeps split values from colliding. For example, "12"+"3" and "1"+"23"
            // give different texts.
            return string.Join("\u0001", keys.Select(k => Convert.ToString(row[k]).Trim()));
        }
    }
}
