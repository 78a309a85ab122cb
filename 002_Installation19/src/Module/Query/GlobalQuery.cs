using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// The query of the Global module: selects students of the student database (tbl_A_Demographic) by their
    /// demographic fields, their user data (tbl_A_UserDatabase) and their tracked documents (tbl_A_DocTracking).
    /// A student is known by the original SSN (SSNORIG).
    /// </summary>
    public class GlobalQuery : QueryBase
    {
        private const string KeyField = "SSNORIG";

        public GlobalQuery()
        {
            this.Module = "B";
        }

        /// <summary>
        /// Runs the loaded query (asking the values of its parameter statements)
        /// </summary>
        /// <param name="typesofrecords">All: the demographic and user data fields; any other kind: the demographic fields</param>
        /// <param name="keyonly">True to return the SSNORIG of the students only</param>
        /// <param name="throwError">True to pass on a failure instead of returning null</param>
        /// <returns>One row per student selected, null when the query could not run</returns>
        public override DataTable RunQuery(RecordType typesofrecords, bool keyonly, bool throwError = false)
        {
            DataTable result = null;
            try
            {
                if (!this.IsQueryLoaded)
                {
                    throw new InvalidOperationException("No query is loaded");
                }

                if (this.HandleParameterStatements())
                {
                    string criteria = this.BuildCriteria(out List<IDbDataParameter> parameters);
                    string sql = this.BuildResultFrom(typesofrecords, keyonly) + " FROM " + this.BuildQueryJoin(typesofrecords)
                        + (string.IsNullOrWhiteSpace(criteria) ? string.Empty : " WHERE " + criteria);

                    using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        using (IDbCommand cmd = ApplicationObjects.SchoolDatabase.CreateCommand(sql, conn))
                        {
                            foreach (IDbDataParameter parameter in parameters)
                            {
                                cmd.Parameters.Add(parameter);
                            }

                            result = new DataTable("tbl_A_Demographic");
                            result.Load(cmd.ExecuteReader());
                        }
                    }

                    ApplicationObjects.DataDictionary.PrepDataTable(result, this.Module, "tbl_A_Demographic", "tbl_A_UserDatabase");
                    result.DefaultView.Sort = KeyField;
                }
            }
            catch (Exception ex)
            {
                if (throwError)
                {
                    throw;
                }

                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Loads a saved query and runs it
        /// </summary>
        public override DataTable RunQuery(string title, RecordType typesofrecords, bool keyonly)
        {
            return this.LoadQuery(title) ? this.RunQuery(typesofrecords, keyonly) : null;
        }

        /// <summary>
        /// Keeps the records of a table that belong to the students of the query results
        /// </summary>
        /// <param name="queryresults">The students selected (SSNORIG), null for every student</param>
        /// <param name="browsedata">The records to filter, with an SSNORIG column</param>
        /// <returns>A table like browsedata holding its rows of the selected students</returns>
        public override DataTable Merge(DataTable queryresults, DataTable browsedata)
        {
            if (queryresults == null || browsedata == null || !browsedata.Columns.Contains(KeyField))
            {
                return browsedata;
            }

            HashSet<string> selected = new HashSet<string>(
                queryresults.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && queryresults.Columns.Contains(KeyField) && !r.IsNull(KeyField)).Select(r => NormalizeSSN(r[KeyField].ToString())));

            DataTable merged = browsedata.Clone();
            foreach (DataRow row in browsedata.Rows)
            {
                if (row.RowState != DataRowState.Deleted && !row.IsNull(KeyField) && selected.Contains(NormalizeSSN(row[KeyField].ToString())))
                {
                    merged.ImportRow(row);
                }
            }

            merged.DefaultView.Sort = browsedata.DefaultView.Sort;
            merged.DefaultView.RowFilter = browsedata.DefaultView.RowFilter;
            return merged;
        }

        /// <summary>
        /// Makes sure selected records can be merged: they need the student's SSNORIG, written without dashes,
        /// the only key of the Global records
        /// </summary>
        /// <returns>False if the table has no SSNORIG column</returns>
        public override bool VerifyMergeTable(DataTable tbl, RecordType typesofrecords)
        {
            if (tbl == null || !tbl.Columns.Contains(KeyField))
            {
                return false;
            }

            bool readOnly = tbl.Columns[KeyField].ReadOnly;
            tbl.Columns[KeyField].ReadOnly = false;
            foreach (DataRow row in tbl.Rows)
            {
                if (row.RowState != DataRowState.Deleted && !row.IsNull(KeyField))
                {
                    string ssn = NormalizeSSN(row[KeyField].ToString());
                    if (ssn != row[KeyField].ToString())
                    {
                        row[KeyField] = ssn;
                    }
                }
            }

            tbl.Columns[KeyField].ReadOnly = readOnly;
            return true;
        }

        /// <summary>
        /// The kinds of records a Global query returns (data dictionary list GlobalQueryRecordTypes)
        /// </summary>
        public override DataTable GetSupportedRecordTypes()
        {
            return this.LoadRecordTypeFromDataDictionary("GlobalQueryRecordTypes");
        }

        /// <summary>
        /// tbl_A_Demographic joined with the user data the result shows and the tables the criteria name
        /// </summary>
        protected override string BuildQueryJoin(RecordType typeofrecords)
        {
            List<string> tables = this.TablesInQuery(typeofrecords);
            string join = "tbl_A_Demographic";
            if (typeofrecords == RecordType.All || tables.Contains("tbl_a_userdatabase"))
            {
                join = "(" + join + " LEFT JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG)";
            }

            if (tables.Contains("tbl_a_doctracking"))
            {
                join = "(" + join + " LEFT JOIN tbl_A_DocTracking ON tbl_A_Demographic.SSNORIG = tbl_A_DocTracking.SSNORIG)";
            }

            return join;
        }

        /// <summary>
        /// The fields returned, one row per student
        /// </summary>
        protected override string BuildResultFrom(RecordType typeofrecords, bool keyonly)
        {
            string fields;
            if (keyonly)
            {
                fields = "tbl_A_Demographic.SSNORIG";
            }
            else if (typeofrecords == RecordType.All)
            {
                fields = "tbl_A_Demographic.*" + string.Concat(this.UserFields().Select(f => ", " + f));
            }
            else
            {
                fields = "tbl_A_Demographic.*";
            }

            return "SELECT DISTINCT " + fields;
        }

        /// <summary>
        /// The user fields the school defined in tbl_A_UserDatabase
        /// </summary>
        private List<string> UserFields()
        {
            List<string> fields = new List<string>();
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT TableFieldName FROM DataDictionary WHERE Category = 'F' AND TableFieldName LIKE 'tbl_A_UserDatabase.%'";
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string field = reader.GetString(0);
                            if (!field.EndsWith("." + KeyField, StringComparison.OrdinalIgnoreCase))
                            {
                                fields.Add(field);
                            }
                        }
                    }
                }
            }

            return fields;
        }

        private static string NormalizeSSN(string ssn)
        {
            return ssn.Replace("-", string.Empty).Trim();
        }
    }
}
