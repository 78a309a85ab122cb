/*
 * Imports user-defined formulas from a prior-year tbl_P_UserFormulas into the current database.
 * Prior rows are visited in Index order. Each one is added unless its code already exists, or it
 * names a user-database field or fund code that the current year lacks; every skipped row is
 * reported with a reason. The added rows are then written through a data adapter, and a temporary
 * RowUpdated handler reports each stored code and a progress step. The setting switches itself off
 * when the user-database or fund-maintenance setting it depends on is turned off, and
 * GetDependecies lists those two settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    class PriorYearSettingUserDefFormula : PriorYearSettingBase
    {
        /// <summary>
        /// These two fields are set only for the duration of the adapter update in PerformImport,
        /// so that SchoolDatabase_RowUpdated can reach the report and the progress sink.
        /// </summary>
        private IPriorYearSettingsImportReport editReport;
        private Progress<ProgressEventArgs> progress;

        public PriorYearSettingUserDefFormula() : base()
        {
            GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            SettingName = ApplicationObjects.DataDictionary.GetText("P.L.USERDEFINEDFORMULAS");
        }

        public override int GetCount(IDatabase db)
        {
            var results = 0;
            using (var connection = db.CreateConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM tbl_P_UserFormulas";
                    var result = command.ExecuteScalar();
                    // A null or DBNull scalar gives a count of 0; any other value is unboxed
                    // straight to int.
                    if (result != null && !DBNull.Value.Equals(result))
                    {
                        results = (int)result;
                    }
                }
            }
            return results;
        }

        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            var results = false;
            using (var priorTable = LoadPriorYearData(db))
            using (var currentDataSet = LoadCurrentData())
            {
                // The view is sorted by Index in LoadPriorYearData, so formulas are added in their
                // prior-year order.
                foreach (DataRowView priorRow in priorTable.DefaultView)
                {
                    // Find uses the Code primary key, and rows added earlier in this loop are
                    // found too, so a code repeated in the prior data is added once and then
                    // reported as RECORD_EXISTS.
                    if (currentDataSet.Tables["tbl_P_UserFormulas"].Rows.Find(priorRow["Code"]) == null)
                    {
                        // Four nested checks, all case-insensitive on the table name. A
                        // tbl_A_UserDatabase operand must match a Caption in UserFields, and a
                        // Tbl_P_Fund operand must match an existing fund code. Operands from any
                        // other table pass unchecked. A row that fails any check falls through to
                        // the INVALID_FIELD report below.
                        if (!string.Equals((string)priorRow["Table1"], "tbl_A_UserDatabase", StringComparison.OrdinalIgnoreCase) || currentDataSet.Tables["UserFields"].Rows.Find(priorRow["Field1"]) != null)
                        {
                            if (!string.Equals((string)priorRow["Table2"], "tbl_A_UserDatabase", StringComparison.OrdinalIgnoreCase) || currentDataSet.Tables["UserFields"].Rows.Find(priorRow["Field2"]) != null)
                            {
                                if (!string.Equals((string)priorRow["Table1"], "Tbl_P_Fund", StringComparison.OrdinalIgnoreCase) || currentDataSet.Tables["Tbl_P_Fund"].Rows.Find(priorRow["Field1"]) != null)
                                {
                                    if (!string.Equals((string)priorRow["Table2"], "Tbl_P_Fund", StringComparison.OrdinalIgnoreCase) || currentDataSet.Tables["Tbl_P_Fund"].Rows.Find(priorRow["Field2"]) != null)
                                    {
                                        var newRow = currentDataSet.Tables["tbl_P_UserFormulas"].NewRow();
                                        newRow["Code"] = priorRow["Code"];
                                        newRow["Table1"] = priorRow["Table1"];
                                        // A field named Unmet, in any letter case, is stored as
                                        // UNMETAMOUNT; the checks above still use the original
                                        // name.
                                        newRow["Field1"] = priorRow["Field1"].ToString().Equals("Unmet", StringComparison.OrdinalIgnoreCase) ? "UNMETAMOUNT" : priorRow["Field1"];
                                        newRow["Operand"] = priorRow["Operand"];
                                        newRow["Table2"] = priorRow["Table2"];
                                        newRow["Field2"] = priorRow["Field2"].ToString().Equals("Unmet", StringComparison.OrdinalIgnoreCase) ? "UNMETAMOUNT" : priorRow["Field2"];
                                        currentDataSet.Tables["tbl_P_UserFormulas"].Rows.Add(newRow);                                        
                                        // continue skips the INVALID_FIELD report for a row that
                                        // was accepted.
                                        continue;
                                    }
                                }
                            }
                        }
                        report.PrintError(this, (string)priorRow["Code"], "*.M.INVALID_FIELD", true);
                    }
                    else
                    {
                        report.PrintError(this, (string)priorRow["Code"], "*.L.RECORD_EXISTS", true);
                    }                    
                }
                // commit additions
                using (var connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    // Only the rows added in the loop are pending changes, because rows loaded
                    // through DataTable.Load start out unchanged; so only new formulas are sent.
                    connection.Open();
                    var adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                    currentDataSet.Tables["tbl_P_UserFormulas"].InitializeDataAdapter(connection, adapter);
                    // The handler is attached only around this update and removed in finally, so
                    // other updates through the shared SchoolDatabase do not trigger reports from
                    // this setting.
                    ApplicationObjects.SchoolDatabase.RowUpdated += SchoolDatabase_RowUpdated;
                    try
                    {
                        // The fields must be assigned before DataTableUpdate, because RowUpdated
                        // fires during that call.
                        this.progress = progress;
                        editReport = report;
                        ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, currentDataSet.Tables["tbl_P_UserFormulas"], false);
                        results = true;
                    }
                    catch (Exception ex)
                    {
                        // A failure during the update is reported once with an empty key; rows
                        // stored before the failure have already been reported as added.
                        report.PrintError(this, string.Empty, ex.Message, false);
                        results = false;
                    }
                    finally
                    {
                        ApplicationObjects.SchoolDatabase.RowUpdated -= SchoolDatabase_RowUpdated;
                    }
                }
            }
            return results;
        }

        private DataTable LoadPriorYearData(IDatabase db)
        {
            DataTable priorTable = null;
            using (var connection = db.CreateConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT INDEX, CODE, TABLE1, FIELD1, OPERAND, TABLE2, FIELD2 FROM tbl_P_UserFormulas";
                    priorTable = new DataTable();
                    priorTable.Load(command.ExecuteReader());
                    // Column lookups in a DataTable fall back to a case-insensitive match, so
                    // "Index" and the "Code" and "Table1" lookups in PerformImport find the
                    // uppercase names returned by this query.
                    priorTable.DefaultView.Sort = "Index";
                }
            }
            return priorTable;
        }

        private DataSet LoadCurrentData()
        {
            var results = new DataSet();
            using (var connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Three tables are keyed for Rows.Find: formulas by Code, user fields by
                    // Caption, and funds by Code.
                    command.CommandText = "SELECT [CODE], TABLE1, FIELD1, OPERAND, TABLE2, FIELD2 FROM tbl_P_UserFormulas;"; // not longer using index.
                    DataTable table = new DataTable("tbl_P_UserFormulas");
                    table.Load(command.ExecuteReader());
                    table.PrimaryKey = new DataColumn[] { table.Columns["Code"] };
                    results.Tables.Add(table);
                    // Only user-data entries typed System.Int32 are loaded, so a formula that
                    // names a user field of any other type is rejected as INVALID_FIELD.
                    command.CommandText = "SELECT Caption FROM DataDictionary Where PrimitiveType = 'System.Int32' AND ID like 'UserData%'";
                    table = new DataTable("UserFields");
                    table.Load(command.ExecuteReader());
                    table.PrimaryKey = new DataColumn[] { table.Columns["Caption"] };
                    results.Tables.Add(table);

                    command.CommandText = "SELECT Code FROM Tbl_P_Fund";
                    table = new DataTable("Tbl_P_Fund");
                    table.Load(command.ExecuteReader());
                    table.PrimaryKey = new DataColumn[] { table.Columns["Code"] };
                    results.Tables.Add(table);
                }
            }


            return results;
        }

        public override void OtherSettingImportChanged(string groupname, string settingname, bool import)
        {
            // Turning either dependency off turns this setting off, but turning one back on does
            // not turn this setting on again; the base handler runs in every case.
            if (settingname.Equals(ApplicationObjects.DataDictionary.GetText("*.L.GLOBALSETUPUSERDB"), StringComparison.OrdinalIgnoreCase) || settingname.Equals(ApplicationObjects.DataDictionary.GetText("P.L.FUNDMAINTENANCE"), StringComparison.OrdinalIgnoreCase))
            {
                if (!import)
                {
                    Import = import;
                }
            }
            base.OtherSettingImportChanged(groupname, settingname, import);
        }

        public override List<Tuple<string, string>> GetDependecies()
        {
            var results = new List<Tuple<string, string>>();
            // The fund-maintenance dependency, in this module's own group, is always listed.
            results.Add(new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name), ApplicationObjects.DataDictionary.GetText("P.L.FUNDMAINTENANCE")));
            var eventarguments = new CoordinateEventArgs() { Hint = "GetName", DestinationIdentifierCode = "B" };
            // The user-database dependency is added only when the coordination request for "B"
            // succeeds; its group name is built from the Data that comes back.
            if (PackagingModule.Instance.OnRequestCoordination(ref eventarguments))
            {
                results.Add(new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), eventarguments.Data), ApplicationObjects.DataDictionary.GetText("*.L.GLOBALSETUPUSERDB")));
            }
            return results;
        }

        private void SchoolDatabase_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            // Only rows stored without errors are reported as added, but a progress step is sent
            // for every row, so the number of steps equals the number of rows sent.
            if (e.Errors == null)
            {
                editReport.PrintAdded(this, e.Row["Code"].ToString());
            }
            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
        }
    }
}
