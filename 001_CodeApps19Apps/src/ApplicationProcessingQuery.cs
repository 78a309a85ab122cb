using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradaVia.ED.Gov.ApplicationProcessing
{
    /// <summary>
    /// The query of Application Processing: selects the ISIR transactions of the students (tbl_E_ISIR with the
    /// student's tbl_A_Demographic row) by the fields of the ISIR tables. A transaction is known by SSNORIG, NAMEID and TRANS.
    /// </summary>
    public class ApplicationProcessingQuery : QueryBase
    {
        /// <summary>
        /// The order counts: KeyFields[0] must stay SSNORIG for VerifyMergeTable, and Key joins the
        /// values in this order.
        /// </summary>
        private static readonly string[] KeyFields = { "SSNORIG", "NAMEID", "TRANS" };

        /// <summary>
        /// Only these tables are ever joined, and they are matched against TablesInQuery in lower
        /// case.
        /// </summary>
        private static readonly string[] IsirTables = { "tbl_E_Student", "tbl_E_Parent", "tbl_E_Demo_History", "tbl_E_EntryISIR" };

        public ApplicationProcessingQuery()
        {
            this.Module = "A";
        }

        /// <summary>
        /// Runs the loaded query (asking the values of its parameter statements)
        /// </summary>
        /// <param name="typesofrecords">Demographic: one row per student; any other kind: one row per ISIR transaction</param>
        /// <param name="keyonly">True to return the keys only</param>
        /// <param name="throwError">True to pass on a failure instead of returning null</param>
        /// <returns>The records selected, null when the query could not run</returns>
        public override DataTable RunQuery(RecordType typesofrecords, bool keyonly, bool throwError = false)
        {
            DataTable result = null;
            try
            {
                if (!this.IsQueryLoaded)
                {
                    throw new InvalidOperationException("No query is loaded");
                }

                // When this returns false, nothing runs and null is returned without logging.
                if (this.HandleParameterStatements())
                {
                    string criteria = this.BuildCriteria(out List<IDbDataParameter> parameters);
                    // Empty criteria leave out WHERE, so every ISIR transaction that has a
                    // demographic row is selected.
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

                            result = new DataTable("tbl_E_ISIR");
                            result.Load(cmd.ExecuteReader());
                        }
                    }

                    ApplicationObjects.DataDictionary.PrepDataTable(result, this.Module, "tbl_E_ISIR", "tbl_A_Demographic");
                }
            }
            catch (Exception ex)
            {
                // throw; keeps the original stack, and nothing is logged in that case.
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
        /// Keeps the records of a table that match the query results on the key fields both tables hold
        /// </summary>
        /// <param name="queryresults">The records selected, null for every record</param>
        /// <param name="browsedata">The records to filter</param>
        /// <returns>A table like browsedata holding its rows that were selected</returns>
        public override DataTable Merge(DataTable queryresults, DataTable browsedata)
        {
            // With either table null, or no key field common to both, browsedata itself is
            // returned unfiltered.
            string[] keys = queryresults == null || browsedata == null ? new string[0]
                : KeyFields.Where(k => queryresults.Columns.Contains(k) && browsedata.Columns.Contains(k)).ToArray();
            if (keys.Length == 0)
            {
                return browsedata;
            }

            // Deleted rows are skipped on both sides, as their current values cannot be read.
            HashSet<string> selected = new HashSet<string>(queryresults.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => Key(r, keys)));
            DataTable merged = browsedata.Clone();
            foreach (DataRow row in browsedata.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && selected.Contains(Key(r, keys))))
            {
                merged.ImportRow(row);
            }

            merged.DefaultView.Sort = browsedata.DefaultView.Sort;
            return merged;
        }

        /// <summary>
        /// Makes sure selected records can be merged: they need at least the student's SSNORIG
        /// </summary>
        public override bool VerifyMergeTable(DataTable tbl, RecordType typesofrecords)
        {
            return tbl != null && tbl.Columns.Contains(KeyFields[0]);
        }

        /// <summary>
        /// The kinds of records the query returns (data dictionary list A.L.QueryRecordTypes)
        /// </summary>
        public override DataTable GetSupportedRecordTypes()
        {
            return this.LoadRecordTypeFromDataDictionary("QueryRecordTypes");
        }

        /// <summary>
        /// tbl_E_ISIR with the student's demographic row and the ISIR tables the criteria name
        /// </summary>
        protected override string BuildQueryJoin(RecordType typeofrecords)
        {
            List<string> tables = this.TablesInQuery(typeofrecords);
            // The inner join drops ISIR transactions without a demographic row. The LEFT JOINs
            // below keep transactions missing from an ISIR table, each one wrapping the join
            // before it in parentheses.
            string join = "(tbl_E_ISIR INNER JOIN tbl_A_Demographic ON tbl_E_ISIR.SSNORIG = tbl_A_Demographic.SSNORIG)";
            foreach (string table in IsirTables.Where(t => tables.Contains(t.ToLowerInvariant())))
            {
                join = string.Format("({0} LEFT JOIN {1} ON tbl_E_ISIR.SSNORIG = {1}.SSNORIG AND tbl_E_ISIR.NAMEID = {1}.NAMEID AND tbl_E_ISIR.TRANS = {1}.TRANS)", join, table);
            }

            return join;
        }

        /// <summary>
        /// The fields returned: the keys, and the student's name unless only the keys are asked for
        /// </summary>
        protected override string BuildResultFrom(RecordType typeofrecords, bool keyonly)
        {
            // For Demographic only SSNORIG is selected, so DISTINCT gives one row per student. The
            // name fields belong to the student and do not split rows.
            string fields = typeofrecords == RecordType.Demographic ? "tbl_E_ISIR.SSNORIG" : "tbl_E_ISIR.SSNORIG, tbl_E_ISIR.NAMEID, tbl_E_ISIR.TRANS";
            return "SELECT DISTINCT " + fields + (keyonly ? string.Empty : ", tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM");
        }

        private static string Key(DataRow row, string[] keys)
        {
            // Values are compared without dashes, surrounding spaces or case, and DBNull becomes
            // empty. For example, SSNORIG "123-45-6789 ", NAMEID "ab" and TRANS "01" give
            // "123456789|AB|01".
            return string.Join("|", keys.Select(k => Convert.ToString(row[k]).Replace("-", string.Empty).Trim().ToUpperInvariant()));
        }
    }
}
