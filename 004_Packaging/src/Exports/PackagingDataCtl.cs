/*
 * Exports student packaging data to a multi-record file through FileHelpers. QueryData opens the
 * school database connection, loads the SSNORIG/NAMEID/TRANS keys from tbl_P_Student by export
 * flag, optionally narrows them to an external filter table, and adds a WasProcessed column to the
 * sorted view. SetupFileEngine builds one parameterized lookup command per layout section found
 * and hands the generated record types to a MultiRecordEngine. It uses the SchoolData connection
 * that QueryData opens, so QueryData has to run first. ProcessRecord flags rows the base class
 * moved past, and CloseBatch clears ExpExternal for exactly those rows.
 */
using System.Collections;
using System.Data;
using System.Linq;

using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    public class PackagingDataCtl : FileFormatsControllerBase<MultiRecordEngine>
    {
        /// <summary>
        /// Selects which students are exported: "B" takes every row, "Y" takes rows with
        /// ExpExternal true, and any other value takes rows with ExpExternal false; all comparisons
        /// ignore case.
        /// </summary>
        string exportStatus = string.Empty;

        /// <summary>
        /// The filter table f may be null, which means no filtering; when given it needs SSNORIG,
        /// NameID and Trans columns for the join in QueryData.
        /// </summary>
        public PackagingDataCtl(string status, string code, bool fixedlength, string delimiter, DataTable f)
        {
            exportStatus = status;
            FormatCode = code;
            IsFixedLength = fixedlength;
            FieldDelimiter = delimiter;
            Filter = f;
        }

        protected override int QueryData()
        {
            SchoolData = ApplicationObjects.SchoolDatabase.CreateConnection();
            SchoolData.Open();

            DataTable queryResults = null;
            using (IDbCommand rosterCmd = SchoolData.CreateCommand())
            {
                // Any status other than "B" becomes a boolean parameter, so "y" binds true and "N"
                // or an empty status binds false.
                if (string.Compare(exportStatus, "B", true) != 0)
                {
                    rosterCmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS from tbl_P_Student where ExpExternal = ?";
                    rosterCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", (string.Compare(exportStatus, "Y", true) == 0)));
                }
                else
                {
                    rosterCmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS from tbl_P_Student";
                }

                queryResults = new DataTable();
                queryResults.Load(rosterCmd.ExecuteReader());
            }

            // With a filter, only student rows whose three key values all match a filter row
            // survive; a key that occurs twice in the filter yields the student row twice. If
            // nothing matches, MainView is not assigned here.
            if (Filter != null)
            {
                if (queryResults != null && queryResults.Rows.Count > 0)
                {
                    var rows = from row in queryResults.AsEnumerable()
                               join qry in Filter.AsEnumerable()
                               on new { SSNORIG = row.Field<string>("SSNORIG"),
                                        NAMEID = row.Field<string>("NAMEID"),
                                        Trans = row.Field<string>("Trans") } equals
                                  new { SSNORIG = qry.Field<string>("SSNORIG"),
                                        NAMEID = qry.Field<string>("NameID"),
                                        Trans = qry.Field<string>("Trans") }
                               select row;

                    // CopyToDataTable builds a new table, so the WasProcessed column below lands
                    // on the copy rather than on queryResults.
                    if (rows.Count() > 0) MainView = rows.CopyToDataTable().DefaultView;
                }
            }
            else
            {
                MainView = queryResults.DefaultView;
            }

            if (MainView != null)
            {
                DataColumn processFlag = new DataColumn("WasProcessed", typeof(bool));
                // Every row starts unprocessed, and the false default also keeps Field<bool> in
                // CloseBatch from reading a DBNull.
                processFlag.DefaultValue = false;
                MainView.Table.Columns.Add(processFlag);

                // Position indexes this sorted view, so ProcessRecord and CloseBatch see rows in
                // key order rather than in load order.
                MainView.Sort = "SSNORIG, NAMEID, TRANS";
            }

            return MainView != null ? MainView.Count : 0;
        }

        protected override bool SetupFileEngine()
        {
            using (var pks = GetLayoutData(PackagingModule.Instance.IdentityCode))
            {
                // layFlds is keyed by section letter; each entry lists the field names that go
                // into that section's SELECT.
                var layFlds = SeperateRecordLayouts(pks);
                // Sections A and B are looked up by SSNORIG alone, while P and R need SSNORIG,
                // NAMEID and TRANS. The placeholders are positional "?", so the parameters must be
                // added in the same order as they appear in the WHERE clause.
                if (layFlds.ContainsKey("A"))
                {
                    var cmd = SchoolData.CreateCommand();
                    // The layout field names are joined straight into the SQL text, so each one
                    // has to be a valid column of the target table.
                    cmd.CommandText = string.Format("SELECT {0} FROM TBL_A_DEMOGRAPHIC where SSNORIG = ?", string.Join(", ", layFlds["A"].ToArray()));
                    var param = cmd.CreateParameter();
                    param.ParameterName = "SSNORIG";
                    param.DbType = DbType.String;
                    param.Size = 9;
                    cmd.Parameters.Add(param);

                    // Each tuple pairs a lookup command with its generated record type. Checking
                    // A, B, P, then R fixes the order of the types passed to the engine.
                    DataLookup.Add(new System.Tuple<IDbCommand, System.Type>(cmd, BuildLayout(pks, "Tbl_A_Demographic", "A")));
                }
                if (layFlds.ContainsKey("B"))
                {
                    var cmd = SchoolData.CreateCommand();
                    cmd.CommandText = string.Format("SELECT {0} FROM TBL_A_UserDatabase where SSNORIG = ?", string.Join(", ", layFlds["B"].ToArray()));
                    var param = cmd.CreateParameter();
                    param.ParameterName = "SSNORIG";
                    param.DbType = DbType.String;
                    param.Size = 9;
                    cmd.Parameters.Add(param);

                    DataLookup.Add(new System.Tuple<IDbCommand, System.Type>(cmd, BuildLayout(pks, "tbl_A_UserDatabase", "B")));
                }
                if (layFlds.ContainsKey("P"))
                {
                    var cmd = SchoolData.CreateCommand();
                    cmd.CommandText = string.Format("SELECT {0} FROM tbl_P_Student where SSNORIG = ? AND NAMEID = ? and TRANS = ?", string.Join(", ", layFlds["P"].ToArray()));
                    var param = cmd.CreateParameter();
                    param.ParameterName = "SSNORIG";
                    param.DbType = DbType.String;
                    param.Size = 9;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "NAMEID";
                    param.DbType = DbType.String;
                    param.Size = 2;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "TRANS";
                    param.Size = 2;
                    param.DbType = DbType.String;
                    cmd.Parameters.Add(param);

                    DataLookup.Add(new System.Tuple<IDbCommand, System.Type>(cmd, BuildLayout(pks, "Tbl_P_Student", "P")));
                }
                if (layFlds.ContainsKey("R"))
                {
                    var cmd = SchoolData.CreateCommand();
                    // ORDER BY CODE gives a student's fund rows a stable output order.
                    cmd.CommandText = string.Format("SELECT {0} FROM tbl_P_StudentFund where SSNORIG = ? and NAMEID = ? and TRANS = ? ORDER BY CODE", string.Join(", ", layFlds["R"].ToArray()));
                    var param = cmd.CreateParameter();
                    param.ParameterName = "SSNORIG";
                    param.DbType = DbType.String;
                    param.Size = 9;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "NAMEID";
                    param.DbType = DbType.String;
                    param.Size = 2;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "TRANS";
                    param.DbType = DbType.String;
                    param.Size = 2;
                    cmd.Parameters.Add(param);

                    DataLookup.Add(new System.Tuple<IDbCommand, System.Type>(cmd, BuildLayout(pks, "tbl_P_StudentFund", "R")));
                }
            }

            // No engine is built after cancellation, yet the return value below still reports true
            // whenever any layout was found.
            if (DataLookup.Count > 0 && !CancelSource.IsCancellationRequested)
            {
                // A lone layout gets a dummy record type with no command, so the engine always
                // receives at least two record types.
                if (DataLookup.Count  < 2) DataLookup.Add(new System.Tuple<IDbCommand, System.Type>(null, BuildDummyRecord()));
                Engine = new MultiRecordEngine(DataLookup.Select(tp => tp.Item2).ToArray());
            }

            return DataLookup.Count > 0;
        }

        protected override void WriteStream(System.IO.StreamWriter sw, IEnumerable records)
        {
            Engine.WriteStream(sw, records);
        }

        protected override bool ProcessRecord()
        {
            // The base call advances Position when a record is written. For example, if Position
            // is 3 before and 4 after, row 3 is flagged; if it stays at 3, nothing is flagged.
            var currPos = Position;
            bool retRes = base.ProcessRecord();
            
            if (currPos != Position) MainView[currPos]["WasProcessed"] = true;

            return retRes;
        }

        /// <summary>
        /// Resets ExpExternal to false for each flagged row, so a later "Y" export no longer
        /// selects students that were already written.
        /// </summary>
        protected override void CloseBatch()
        {
            if (SchoolData != null)
            {
                using (IDbCommand cmd = SchoolData.CreateCommand())
                {
                    // One command is reused for every row, and only the values of its three
                    // positional parameters change between executions.
                    cmd.CommandText = "UPDATE TBL_P_STUDENT SET EXPEXTERNAL = FALSE WHERE SSNORIG = ? and NAMEID = ? and TRANS = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", null, DbType.String));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NameID", null, DbType.String));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", null, DbType.String));

                    foreach (DataRowView rv in MainView)
                    {
                        // Rows the export never reached or skipped keep their flag and remain
                        // eligible for the next run.
                        if (rv.Row.Field<bool>("WasProcessed"))
                        {
                            ((IDbDataParameter)((IList)cmd.Parameters)[0]).Value = rv.Row.Field<string>("SSNORIG");
                            ((IDbDataParameter)((IList)cmd.Parameters)[1]).Value = rv.Row.Field<string>("NAMEID");
                            ((IDbDataParameter)((IList)cmd.Parameters)[2]).Value = rv.Row.Field<string>("TRANS");
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    }
}
