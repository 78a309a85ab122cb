/*
 * Copies award methodologies, with their fund rows and remaining need rows, from a prior-year
 * settings database into the school database. LoadPriorYearRecords loads three tables linked by
 * the MethodToFunds and MethodToNeed relations. SelectRecords narrows the methodology view to the
 * rows the user ticked, and GetCount and PerformImport read that view. PerformImport copies a
 * methodology only if its code is new, its query exists, its priority is unused and every fund it
 * names is set up. It then writes methodologies, fund rows and remaining need rows, in that order.
 * The setting depends on fund maintenance and queries: GetDependecies names both, and
 * OtherSettingImportChanged switches this setting off when either is switched off.
 */
namespace DradaVia.ED.Gov.Packaging.Imports
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Windows.Forms;
    using DradaVia.ED.Gov.ApplicationProcessing.Imports;

    /// <summary>
    /// Class to copy award methodology records (with their funds and remaining need rows) from previous year saved settings.
    /// </summary>
    internal class PriorYearSettingAwardMethodology : PriorYearSettingBase, IDisposable
    {
        /// <summary>
        /// Prior-year data. It is null until first loaded and replaced on each load. After a
        /// selection, its methodology view holds only the ticked rows.
        /// </summary>
        private DataSet recordsToCopy = null;

        /// <summary>
        /// Set by PerformImport so SchoolDatabase_RowUpdated can print each written methodology.
        /// </summary>
        private IPriorYearSettingsImportReport editReport = null;

        /// <summary>
        /// Also set by PerformImport. Each methodology advances it once, through either the
        /// rejection path or the RowUpdated handler.
        /// </summary>
        private Progress<ProgressEventArgs> progress = null;

        /// <summary>
        /// Makes Dispose(bool) release recordsToCopy only on the first call.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriorYearSettingAwardMethodology"/> class.
        /// </summary>
        public PriorYearSettingAwardMethodology()
        {
            this.GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            this.SettingName = ApplicationObjects.DataDictionary.GetText("P.L.AWARDMETHODOLOGY");
        }

        /// <summary>
        /// Requests the flagged records to copy from the wizard.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        /// <returns>a <see cref="bool"/>.</returns>
        public override bool SelectRecords(IDatabase db)
        {
            bool returnResult = false;

            // Always reloads, so opening the selection again drops any earlier filter and Import
            // column.
            this.LoadPriorYearRecords(db);

            // With no prior methodologies the user is told so, Import is left as it was, and false
            // is returned.
            if (this.recordsToCopy == null || this.recordsToCopy.Tables["Tbl_P_Methodology"].DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                ApplicationObjects.DataDictionary.PrepDataTable(this.recordsToCopy.Tables["Tbl_P_Methodology"], PackagingModule.Instance.IdentityCode, "Tbl_P_Methodology");
                using (FrmSelectRecords form = new FrmSelectRecords(this.recordsToCopy.Tables["Tbl_P_Methodology"]))
                {
                    // HideColumn(0), with its default end, hides every data column. Code and Title
                    // are then shown again, next to the tick column.
                    form.HideColumn(0);
                    form.Text = string.Format("{0} - {1}", form.Text, this.SettingName);
                    form.ShowColumn("Code");
                    form.ShowColumn("Title");

                    // Cancel turns this setting off and returns false.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        DataTable selected = form.GetSelectedRecords();

                        // OK with nothing ticked turns the setting off, but the method still
                        // returns true.
                        if (selected == null)
                        {
                            this.Import = false;
                        }
                        else
                        {
                            // flag the selected records, then keep only them
                            DataColumn import = new DataColumn("Import", typeof(bool));
                            import.DefaultValue = false;
                            // Adding a column that has a default fills every existing prior row
                            // with false.
                            this.recordsToCopy.Tables["Tbl_P_Methodology"].Columns.Add(import);

                            import = new DataColumn("Import", typeof(bool));
                            import.DefaultValue = true;
                            // Every ticked row carries true in its Import column.
                            selected.Columns.Add(import);

                            // Merge matches on the CODE primary key, so only ticked rows get
                            // Import overwritten to true. For example, with rows M1 and M2 and
                            // only M2 ticked, M1 stays false.
                            this.recordsToCopy.Tables["Tbl_P_Methodology"].Merge(selected);
                            // Unticked rows are only hidden from the view. Their fund and need
                            // rows stay in the data set.
                            this.recordsToCopy.Tables["Tbl_P_Methodology"].DefaultView.RowFilter = "Import = true";
                        }

                        returnResult = true;
                    }
                    else
                    {
                        this.Import = false;
                    }
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Get the record count from previous records.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        /// <returns>number of records.</returns>
        public override int GetCount(IDatabase db)
        {
            // When called before any selection, this loads the data on demand, and the count then
            // covers every prior methodology.
            if (this.recordsToCopy == null)
            {
                this.LoadPriorYearRecords(db);
            }

            return this.recordsToCopy.Tables["Tbl_P_Methodology"].DefaultView.Count;
        }

        /// <summary>
        /// Copies the methodologies that don't exist yet, whose query exists, whose priority is free and whose funds are set up.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        /// <param name="report">the report object to use for errors and information.</param>
        /// <param name="progress">the progress bar.</param>
        /// <returns>a <see cref="bool"/>.</returns>
        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            bool returnResult = false;

            this.editReport = report;
            this.progress = progress;
            // Loads on demand if SelectRecords never ran, so every prior methodology is a
            // candidate.
            if (this.recordsToCopy == null)
            {
                this.LoadPriorYearRecords(db);
            }

            // With nothing to copy, the school database is not touched and true is returned.
            if (this.recordsToCopy.Tables["Tbl_P_Methodology"].DefaultView.Count > 0)
            {
                using (DataSet localData = this.LoadExistingData())
                {
                    foreach (DataRowView key in this.recordsToCopy.Tables["Tbl_P_Methodology"].DefaultView)
                    {
                        // Holds the key of the first check that fails. The checks run in order, so
                        // a methodology with an existing code and also an unknown query reports
                        // only RECORD_EXISTS.
                        string error = null;
                        // Child rows come through the relations built in LoadPriorYearRecords and
                        // are matched by CODE only.
                        DataRow[] funds = key.Row.GetChildRows("MethodToFunds");
                        DataRow[] needs = key.Row.GetChildRows("MethodToNeed");

                        // Find uses the CODE key, so an existing methodology is reported and never
                        // overwritten.
                        if (localData.Tables["Tbl_P_Methodology"].Rows.Find(key["CODE"]) != null)
                        {
                            error = "*.L.RECORD_EXISTS";
                        }
                        else if (!DBNull.Value.Equals(key["QUERY"]) && localData.Tables["Query"].Rows.Find(key["QUERY"]) == null)
                        {
                            // Reached when QUERY is not null and matches no Title in the Query
                            // table. A null QUERY passes this check.
                            error = "*.M.InvalidQuery";
                        }
                        else if (!DBNull.Value.Equals(key["PRIORITY"]) && (int)localData.Tables["Tbl_P_Methodology"].Compute("count(PRIORITY)", string.Format("PRIORITY = {0}", key["PRIORITY"])) > 0)
                        {
                            // Compute also counts methodologies added earlier in this loop. So if
                            // two prior methodologies both have priority 5 and the school has none
                            // at 5, the first is copied and the second is rejected. A null
                            // PRIORITY passes this check.
                            error = "*.M.DUPLCATE_PRIORITY";
                        }
                        else if (funds.Select(f => f["FUNDCODE"]).Concat(needs.Select(n => n["FUNDCODE"])).Any(f => !DBNull.Value.Equals(f) && localData.Tables["Tbl_P_Fund"].Rows.Find(f) == null))
                        {
                            // Reached when any non-null FUNDCODE in the fund rows or the remaining
                            // need rows is missing from Tbl_P_Fund. One missing code rejects the
                            // whole methodology.
                            error = "P.M.MethodologyFundMissing";
                        }

                        if (error != null)
                        {
                            // Progress<T> implements Report explicitly, hence the cast. A rejected
                            // methodology still advances progress once and is skipped with all its
                            // child rows.
                            report.PrintError(this, key["CODE"].ToString(), error, true);
                            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                            continue;
                        }

                        DataRow newrow = localData.Tables["Tbl_P_Methodology"].NewRow();
                        newrow["CODE"] = key["CODE"];
                        newrow["TITLE"] = key["TITLE"];
                        newrow["PRIORITY"] = key["PRIORITY"];
                        newrow["QUERY"] = key["QUERY"];
                        newrow["GIFT"] = key["GIFT"];
                        newrow["SELF"] = key["SELF"];
                        newrow["USEAMOUNTS"] = key["USEAMOUNTS"];
                        // STUDENTS starts at 0 on the copy rather than taking a prior-year value.
                        newrow["STUDENTS"] = 0;
                        localData.Tables["Tbl_P_Methodology"].Rows.Add(newrow);

                        foreach (DataRow fund in funds)
                        {
                            // ItemArray copies values by position, so the prior and school SELECTs
                            // on tbl_P_MethodologyFunds must keep the same column order. A
                            // duplicate CODE and SEQUENCE pair throws a constraint exception.
                            localData.Tables["Tbl_P_MethodologyFunds"].Rows.Add(fund.ItemArray);
                        }

                        foreach (DataRow need in needs)
                        {
                            // Also copied by position. Its key is CODE, SEQUENCE, FUNDCODE and
                            // ROW, so a duplicate of all four throws a constraint exception.
                            localData.Tables["Tbl_P_Award_RemNeed"].Rows.Add(need.ItemArray);
                        }
                    }

                    IDbDataAdapter adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                    using (IDbConnection dbConn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        dbConn.Open();
                        localData.Tables["Tbl_P_Methodology"].InitializeDataAdapter(dbConn, adapter);
                        // Attached only around the methodology update, so added-record messages
                        // and progress come from methodology rows alone.
                        ApplicationObjects.SchoolDatabase.RowUpdated += this.SchoolDatabase_RowUpdated;

                        try
                        {
                            // Methodologies are written first, then their fund rows, then their
                            // remaining need rows.
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["Tbl_P_Methodology"], false);

                            // Detached before the child tables are written, so their rows neither
                            // print nor advance progress.
                            ApplicationObjects.SchoolDatabase.RowUpdated -= this.SchoolDatabase_RowUpdated;

                            // Each table gets a new adapter initialized for that table on the same
                            // open connection.
                            adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                            localData.Tables["Tbl_P_MethodologyFunds"].InitializeDataAdapter(dbConn, adapter);
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["Tbl_P_MethodologyFunds"], false);

                            adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                            localData.Tables["Tbl_P_Award_RemNeed"].InitializeDataAdapter(dbConn, adapter);
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["Tbl_P_Award_RemNeed"], false);
                            returnResult = true;
                        }
                        catch (Exception e)
                        {
                            // Any failure is reported once, with an empty code and the exception
                            // message, and makes the import return false.
                            report.PrintError(this, string.Empty, e.Message, false);
                            returnResult = false;
                        }
                        finally
                        {
                            // Also detaches the handler when an exception skipped the earlier
                            // removal. A second removal has no effect.
                            ApplicationObjects.SchoolDatabase.RowUpdated -= this.SchoolDatabase_RowUpdated;
                        }
                    }
                }
            }
            else
            {
                returnResult = true;
            }

            return returnResult;
        }

        /// <summary>
        /// Called when another setting has had its import status changed: without the funds or the queries the methodologies can't be copied.
        /// </summary>
        /// <param name="groupname">the name of the setting group that owns the settings.</param>
        /// <param name="settingname">the name of the setting.</param>
        /// <param name="import">the new import setting.</param>
        public override void OtherSettingImportChanged(string groupname, string settingname, bool import)
        {
            // Reacts only to a setting being switched off whose name matches, ignoring case,
            // either the fund maintenance setting or the query group name. Switching that setting
            // back on does not turn this one on again.
            if (!import &&
                (settingname.Equals(ApplicationObjects.DataDictionary.GetText("P.L.FUNDMAINTENANCE"), StringComparison.OrdinalIgnoreCase) ||
                 settingname.Equals(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name), StringComparison.OrdinalIgnoreCase)))
            {
                this.Import = false;
            }

            // The base class is called in every case, after any change to Import.
            base.OtherSettingImportChanged(groupname, settingname, import);
        }

        /// <summary>
        /// Gets the dependecies for this setting import: the funds and the queries.
        /// </summary>
        /// <returns>list of tuples, Group/Setting name.</returns>
        public override List<Tuple<string, string>> GetDependecies()
        {
            // The query dependency uses the formatted query group text as both group and setting
            // name. This is the same name that OtherSettingImportChanged compares against.
            return new List<Tuple<string, string>>()
            {
                new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name), ApplicationObjects.DataDictionary.GetText("P.L.FUNDMAINTENANCE")),
                new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name))
            };
        }

        /// <summary>
        /// Dispose of the data.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Gets the PriorYear saved setting records.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        private void LoadPriorYearRecords(IDatabase db)
        {
            // Reads from the database passed in, not from ApplicationObjects.SchoolDatabase.
            using (IDbConnection dbConn = db.CreateConnection())
            {
                dbConn.Open();
                using (IDbCommand cmd = dbConn.CreateCommand())
                {
                    this.recordsToCopy = new DataSet();

                    cmd.CommandText = "SELECT [CODE], [TITLE], [PRIORITY], [QUERY], [GIFT], [SELF], [USEAMOUNTS] FROM tbl_P_Methodology";
                    DataTable selectTable = new DataTable("Tbl_P_Methodology");
                    selectTable.Load(cmd.ExecuteReader());
                    // The CODE key lets the Merge in SelectRecords match ticked rows.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"] };
                    this.recordsToCopy.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [FUNDCODE], [FUNDPRIORITY], [FUNDAWARDMIN], [FUNDAWARDMAX], [FUNDEFCMIN], [FUNDEFCMAX] FROM tbl_P_MethodologyFunds";
                    selectTable = new DataTable("Tbl_P_MethodologyFunds");
                    selectTable.Load(cmd.ExecuteReader());
                    this.recordsToCopy.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [FUNDCODE], [ROW], [MIN], [MAX], [AWARD] FROM tbl_P_Award_RemNeed";
                    selectTable = new DataTable("Tbl_P_Award_RemNeed");
                    selectTable.Load(cmd.ExecuteReader());
                    this.recordsToCopy.Tables.Add(selectTable);

                    // createConstraints is false for both relations, so child rows whose code has
                    // no methodology load without error and are never reached.
                    this.recordsToCopy.Relations.Add(new DataRelation("MethodToFunds", this.recordsToCopy.Tables["Tbl_P_Methodology"].Columns["CODE"], this.recordsToCopy.Tables["Tbl_P_MethodologyFunds"].Columns["CODE"], false));
                    this.recordsToCopy.Relations.Add(new DataRelation("MethodToNeed", this.recordsToCopy.Tables["Tbl_P_Methodology"].Columns["CODE"], this.recordsToCopy.Tables["Tbl_P_Award_RemNeed"].Columns["CODE"], false));
                }
            }
        }

        /// <summary>
        /// Get this school data to compare to.
        /// </summary>
        /// <returns>a <see cref="DataSet"/> with existing data in it.</returns>
        private DataSet LoadExistingData()
        {
            DataSet returnResult = new DataSet();

            using (IDbConnection dbConn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                dbConn.Open();
                using (IDbCommand cmd = dbConn.CreateCommand())
                {
                    // Same columns as the prior-year SELECT, plus STUDENTS, which new rows set to
                    // 0.
                    cmd.CommandText = "SELECT [CODE], [TITLE], [PRIORITY], [QUERY], [GIFT], [SELF], [USEAMOUNTS], [STUDENTS] FROM tbl_P_Methodology";
                    DataTable selectTable = new DataTable("Tbl_P_Methodology");
                    selectTable.Load(cmd.ExecuteReader());
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"] };
                    returnResult.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [FUNDCODE], [FUNDPRIORITY], [FUNDAWARDMIN], [FUNDAWARDMAX], [FUNDEFCMIN], [FUNDEFCMAX] FROM tbl_P_MethodologyFunds";
                    selectTable = new DataTable("Tbl_P_MethodologyFunds");
                    selectTable.Load(cmd.ExecuteReader());
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"], selectTable.Columns["SEQUENCE"] };
                    returnResult.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [FUNDCODE], [ROW], [MIN], [MAX], [AWARD] FROM tbl_P_Award_RemNeed";
                    selectTable = new DataTable("Tbl_P_Award_RemNeed");
                    selectTable.Load(cmd.ExecuteReader());
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"], selectTable.Columns["SEQUENCE"], selectTable.Columns["FUNDCODE"], selectTable.Columns["ROW"] };
                    returnResult.Tables.Add(selectTable);

                    // Only fund codes are loaded, because this table serves only the missing-fund
                    // check.
                    cmd.CommandText = "SELECT [CODE] FROM tbl_P_Fund";
                    selectTable = new DataTable("Tbl_P_Fund");
                    selectTable.Load(cmd.ExecuteReader());
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"] };
                    returnResult.Tables.Add(selectTable);

                    // The available queries are keyed by Title, so the QUERY values of prior
                    // methodologies are looked up as query titles.
                    selectTable = new PackagingQuery().ListAvailableQueries(true);
                    selectTable.TableName = "Query";
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["Title"] };
                    returnResult.Tables.Add(selectTable);
                }
            }

            // The caller owns the data set; PerformImport disposes it with using.
            return returnResult;
        }

        /// <summary>
        /// Dispose of the data.
        /// </summary>
        /// <param name="disposing">indication if it is really time to dispose.</param>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (this.recordsToCopy != null)
                    {
                        this.recordsToCopy.Dispose();
                        this.recordsToCopy = null;
                    }
                }

                this.disposedValue = true;
            }
        }

        private void SchoolDatabase_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            // Errors is null when the row was written, and only then is its code printed as added.
            // Progress advances either way.
            if (e.Errors == null)
            {
                this.editReport.PrintAdded(this, e.Row["CODE"].ToString());
            }

            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
        }
    }
}
