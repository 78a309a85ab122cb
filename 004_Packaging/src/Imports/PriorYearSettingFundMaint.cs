/*
 * Copies fund records, and the remaining-need bands under each fund, from a prior-year database
 * into the current school database. LoadPriorYearRecords fills a DataSet in which the two tables
 * are linked on CODE. SelectRecords lets the user pick funds in a dialog and narrows the fund
 * table's default view to the picked rows; GetCount and PerformImport both work from that view.
 * PerformImport stages new rows in a fresh copy of the current data, then writes the funds and
 * their bands through data adapters. Results and progress are reported through the report and
 * progress objects that PerformImport stores in fields for the RowUpdated handler.
 */
namespace DradaVia.ED.Gov.Packaging.Imports
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;
    using DradaVia.ED.Gov.ApplicationProcessing.Imports;

    /// <summary>
    /// Class to copy fund maintenance records from previous year saved settings.
    /// </summary>
    internal class PriorYearSettingFundMaint : PriorYearSettingBase, IDisposable
    {
        /// <summary>
        /// Prior-year data; null until LoadPriorYearRecords runs. The default view of its fund
        /// table decides which records are counted and imported.
        /// </summary>
        private DataSet recordsToCopy = null;

        /// <summary>
        /// Set by PerformImport so SchoolDatabase_RowUpdated can report added rows; it is null
        /// before the first PerformImport call.
        /// </summary>
        private IPriorYearSettingsImportReport editReport = null;

        /// <summary>
        /// Set by PerformImport and shared with SchoolDatabase_RowUpdated, so each fund gives one
        /// progress tick whether it is added or skipped.
        /// </summary>
        private Progress<ProgressEventArgs> progress = null;

        #region IDisposable Support

        /// <summary>
        /// Guards Dispose so the DataSet is released only once.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriorYearSettingFundMaint"/> class.
        /// </summary>
        public PriorYearSettingFundMaint()
        {
            // The group name is the localized setup-group text with the module name inserted;
            // these names identify this setting to the other settings.
            this.GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            this.SettingName = ApplicationObjects.DataDictionary.GetText("P.L.FUNDMAINTENANCE");
        }

        #endregion IDisposable Support

        /// <summary>
        /// Requests the flagged records to copy from the wizard.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        /// <returns>a <see cref="bool"/>.</returns>
        public override bool SelectRecords(IDatabase db)
        {
            bool returnResult = false;

            // Reloads on every call, so a new DataSet replaces any earlier one along with its
            // selection and filter.
            this.LoadPriorYearRecords(db);

            // With nothing loaded or no prior-year funds, a message is shown and false is returned
            // without changing Import.
            if (this.recordsToCopy == null || this.recordsToCopy.Tables["Tbl_P_Fund"].DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                // The table is passed the module identity code and table name before it is shown
                // in the selection form.
                ApplicationObjects.DataDictionary.PrepDataTable(this.recordsToCopy.Tables["Tbl_P_Fund"], PackagingModule.Instance.IdentityCode, "Tbl_P_Fund");
                using (DradaVia.ED.Gov.Packaging.Imports.FrmSelectRecords form = new DradaVia.ED.Gov.Packaging.Imports.FrmSelectRecords(this.recordsToCopy.Tables["Tbl_P_Fund"]))
                {
                    form.HideColumn(0, -1);        // sequence and select column
                    form.Text = string.Format("{0} - {1}", form.Text, this.SettingName);
                    form.ShowColumn("Code");
                    form.ShowColumn("Title");

                    // Cancel turns Import off and returns false; OK returns true even when no rows
                    // were picked.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        DataTable selected = form.GetSelectedRecords();

                        // With no selection Import is turned off and no filter is applied, so the
                        // view still shows every prior-year fund.
                        if (selected == null)
                        {
                            this.Import = false;
                        }
                        else
                        {
                            // add a flag column for use after we have all the data
                            DataColumn import = new DataColumn("Import", typeof(bool));
                            import.DefaultValue = false;
                            // The flag column must exist, defaulting to false, before the merge.
                            // Merge then matches rows on the CODE primary key and sets the flag
                            // true only on picked rows. Example: funds A, B and C with B picked
                            // end up A=false, B=true, C=false; the filter shows only B, so
                            // GetCount returns 1.
                            this.recordsToCopy.Tables["Tbl_P_Fund"].Columns.Add(import);

                            // set a column flag to say these are to be imported
                            import = new DataColumn("Import", typeof(bool));
                            import.DefaultValue = true;
                            // The picked copy gets its own flag column defaulting to true, which
                            // the merge carries into the matching rows.
                            selected.Columns.Add(import);

                            // merge the data
                            this.recordsToCopy.Tables["Tbl_P_Fund"].Merge(selected);

                            // now filter for only records that are being imported
                            this.recordsToCopy.Tables["Tbl_P_Fund"].DefaultView.RowFilter = "Import = true";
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
            // Loads only when nothing is loaded, so a filter set by SelectRecords is kept; before
            // any selection every prior-year fund is counted.
            if (this.recordsToCopy == null)
            {
                this.LoadPriorYearRecords(db);
            }

            return this.recordsToCopy.Tables["Tbl_P_Fund"].DefaultView.Count;
        }

        /// <summary>
        /// Performs the actual import of the saved setting, or give the value of does nothing for a setting.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        /// <param name="report">the report object to use for errors and information.</param>
        /// <param name="progress">the progress bar for entertainment.</param>
        /// <returns>a <see cref="bool"/>.</returns>
        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            bool returnResult = false;

            // Stored in fields because the RowUpdated handler needs them while the adapter update
            // runs.
            this.editReport = report;
            this.progress = progress;
            if (this.recordsToCopy == null)
            {
                this.LoadPriorYearRecords(db);
            }

            // An empty view writes nothing and still returns true.
            if (this.recordsToCopy.Tables["Tbl_P_Fund"].DefaultView.Count > 0)
            {
                // Fresh copies of the current funds, need bands and available queries; new rows
                // are staged here before any write.
                using (DataSet localData = this.LoadExistingData())
                {
                    IDbDataAdapter adapter;
                    foreach (DataRowView key in this.recordsToCopy.Tables["Tbl_P_Fund"].DefaultView)
                    {
                        // A fund whose CODE already exists in the current data is reported as
                        // existing, skipped, and still counted in progress.
                        if (localData.Tables["tbl_P_Fund"].Rows.Find(key["CODE"]) == null)
                        {
                            // For aid types in this list only one fund per type may exist, so such
                            // a fund is added only when no fund of that type exists yet; other
                            // types are always added. The count includes rows staged earlier in
                            // this loop. Example: if two picked funds both have AidType F and the
                            // current data has none, the first is added and the second is reported
                            // as existing.
                            if (!key["AIDType"].ToString().InIgnoreCase(new[] { "F", "E", "W", "K", "S", "U", "P", "D", "T" }) ||
                                (int)localData.Tables["Tbl_P_Fund"].Compute("Count(CODE)", string.Format("AidType = '{0}'", key["AidType"])) == 0)
                            {
                                DataRow newrow = localData.Tables["tbl_P_Fund"].NewRow();
                                newrow["CODE"] = key["CODE"];
                                newrow["TITLE"] = key["TITLE"];
                                newrow["AIDTYPE"] = key["AIDTYPE"];
                                // Aid types in this list start with a beginning balance of 0; the
                                // others carry over the prior-year beginning balance.
                                newrow["BEGINBALANCE"] = key["AidType"].ToString().InIgnoreCase(new[] { "O", "K", "E", "G", "W", "V", "R", "Y" }) ? 0 : key["BEGINBALANCE"];
                                // The current balance starts equal to the beginning balance.
                                newrow["CURRBALANCE"] = newrow["BEGINBALANCE"];
                                newrow["KEEP_FUND"] = key["KEEP_FUND"];
                                newrow["IMPORTEDDATA"] = true;
                                // A query is copied only when it is not null and a query with that
                                // title exists in the current list (that table is keyed by Title);
                                // otherwise the column is left unset.
                                if (!DBNull.Value.Equals(key["QUERY"]) && localData.Tables["Query"].Rows.Find(key["Query"]) != null)
                                {
                                    newrow["QUERY"] = key["QUERY"];
                                }

                                // The user id comes from the current principal when it is a
                                // SecurityAccess; otherwise null is stored.
                                newrow["ADDID"] = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                                newrow["UpdateID"] = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;

                                localData.Tables["tbl_P_Fund"].Rows.Add(newrow);
                                // The need bands under the fund are found through the FundToNeed
                                // relation and copied with the same CODE. Bands are copied only
                                // for funds that were added.
                                foreach (DataRow remNeed in key.Row.GetChildRows("FundToNeed"))
                                {
                                    newrow = localData.Tables["Tbl_P_Fund_RemNeed"].NewRow();
                                    newrow["CODE"] = remNeed["CODE"];
                                    newrow["SEQUENCE"] = remNeed["SEQUENCE"];
                                    newrow["MIN"] = remNeed["MIN"];
                                    newrow["MAX"] = remNeed["MAX"];
                                    newrow["AWARD"] = remNeed["AWARD"];
                                    localData.Tables["Tbl_P_Fund_RemNeed"].Rows.Add(newrow);
                                }
                            }
                            else
                            {
                                // Same report and progress tick as an existing CODE, but here the
                                // reason is an aid type that already has a fund.
                                report.PrintError(this, key["CODE"].ToString(), "*.L.RECORD_EXISTS", true);
                                ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                            }
                        }
                        else
                        {
                            report.PrintError(this, key["CODE"].ToString(), "*.L.RECORD_EXISTS", true);
                            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                        }
                    }

                    // Writing starts only after every row is staged: funds first, then need bands,
                    // on one connection.
                    adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                    using (IDbConnection dbConn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        dbConn.Open();
                        localData.Tables["tbl_P_Fund"].InitializeDataAdapter(dbConn, adapter);
                        // The handler is attached only for the fund update, so each fund row
                        // written is reported as added. It is removed before the band update so
                        // need rows produce no reports or ticks, and removed again in finally for
                        // the exception path.
                        ApplicationObjects.SchoolDatabase.RowUpdated += this.SchoolDatabase_RowUpdated;

                        try
                        {
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["tbl_P_Fund"], false);

                            ApplicationObjects.SchoolDatabase.RowUpdated -= this.SchoolDatabase_RowUpdated;

                            adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                            localData.Tables["Tbl_P_Fund_RemNeed"].InitializeDataAdapter(dbConn, adapter);
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["Tbl_P_Fund_RemNeed"], false);
                            returnResult = true;
                        }
                        catch (Exception e)
                        {
                            // Any exception from either update is reported once with its message,
                            // and the method returns false.
                            report.PrintError(this, string.Empty, e.Message, false);
                            returnResult = false;
                        }
                        finally
                        {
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
        /// Called when parent setting has had its import status changed.
        /// </summary>
        /// <param name="groupname">the name of the setting group that owns the settings.</param>
        /// <param name="settingname">the name of the setting.</param>
        /// <param name="import">the new import setting.</param>
        public override void OtherSettingImportChanged(string groupname, string settingname, bool import)
        {
            // Turning the award-methodology setting on turns this setting on. Turning the query
            // setting off turns this setting off, since funds can reference queries. The base
            // handler runs in every case.
            if (import)
            {
                if (settingname.Equals(ApplicationObjects.DataDictionary.GetText("P.L.AWARDMETHODOLOGY"), StringComparison.OrdinalIgnoreCase))
                {
                    this.Import = true;
                }
            }
            else
            {
                if (settingname.Equals(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name), StringComparison.OrdinalIgnoreCase))
                {
                    this.Import = false;
                }
            }

            base.OtherSettingImportChanged(groupname, settingname, import);
        }

        /// <summary>
        /// Gets the dependecies for this setting import.
        /// </summary>
        /// <returns>list of tuples, Group/Setting name.</returns>
        public override List<Tuple<string, string>> GetDependecies()
        {
            // The same formatted query-group text serves as both group and setting name, matching
            // the name that OtherSettingImportChanged compares against.
            return new List<Tuple<string, string>>()
            {
                new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name)) // Setting dependent on,
            };
        }

        /// <summary>
        /// Dispose of the data.
        /// </summary>
        public void Dispose()
        {
            // Releases the loaded prior-year DataSet through Dispose(bool).
            this.Dispose(true);
        }

        /// <summary>
        /// Gets the PriorYear saved setting records.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        private void LoadPriorYearRecords(IDatabase db)
        {
            // Reads from the prior-year database passed in, not from the current school database.
            using (IDbConnection dbConn = db.CreateConnection())
            {
                dbConn.Open();
                using (IDbCommand cmd = dbConn.CreateCommand())
                {
                    cmd.CommandText = "SELECT [CODE], [TITLE], [AIDTYPE], [QUERY], [FUNDAWARD], [BEGINBALANCE], [ADJTOBALANCE], [CURRBALANCE], [STUDENTS], [KEEP_FUND], [IMPORTEDDATA] FROM tbl_P_Fund";

                    // A new DataSet replaces any earlier one.
                    this.recordsToCopy = new DataSet();
                    DataTable selectTable = new DataTable("tbl_P_Fund");
                    selectTable.Load(cmd.ExecuteReader());
                    // The CODE key lets SelectRecords merge picked rows onto existing rows.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["Code"] };
                    this.recordsToCopy.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [MIN], [MAX], [AWARD] FROM Tbl_P_Fund_RemNeed";
                    selectTable = new DataTable("Tbl_P_Fund_RemNeed");
                    selectTable.Load(cmd.ExecuteReader());
                    // Need bands are keyed by fund code and sequence.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["Code"], selectTable.Columns["sequence"] };
                    this.recordsToCopy.Tables.Add(selectTable);

                    // The relation lets PerformImport reach each fund's bands. Because the
                    // relation also adds a foreign-key constraint, a band whose CODE matches no
                    // fund makes this call throw.
                    this.recordsToCopy.Relations.Add(new DataRelation("FundToNeed", this.recordsToCopy.Tables["Tbl_P_Fund"].Columns["CODE"], this.recordsToCopy.Tables["Tbl_P_Fund_RemNeed"].Columns["CODE"]));
                }
            }
        }

        /// <summary>
        /// Get this school data to compare to.
        /// </summary>
        /// <returns>a <see cref="DataSet"/> with existing data in it.</returns>
        private DataSet LoadExistingData()
        {
            // The caller owns the returned DataSet and disposes it.
            DataSet returnResult = new DataSet();

            using (IDbConnection dbConn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                dbConn.Open();
                using (IDbCommand cmd = dbConn.CreateCommand())
                {
                    // ADDID and UpdateID are selected so the adapter can write them for new rows.
                    cmd.CommandText = "SELECT [CODE], [TITLE], [AIDTYPE], [QUERY], [BEGINBALANCE], [CURRBALANCE], [KEEP_FUND], [IMPORTEDDATA], [ADDID], [UpdateID] FROM tbl_P_Fund";

                    DataTable selectTable = new DataTable("tbl_P_Fund");
                    selectTable.Load(cmd.ExecuteReader());
                    // The CODE key is what Rows.Find uses to detect existing funds.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"] };
                    returnResult.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [MIN], [MAX], [AWARD] FROM Tbl_P_Fund_RemNeed";
                    selectTable = new DataTable("Tbl_P_Fund_RemNeed");
                    selectTable.Load(cmd.ExecuteReader());
                    // The same composite key as the prior-year band table.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"], selectTable.Columns["Sequence"] };
                    returnResult.Tables.Add(selectTable);

                    var packCmd = new PackagingQuery();
                    selectTable = packCmd.ListAvailableQueries(true);
                    selectTable.TableName = "Query";
                    // Queries are keyed by Title, so a fund's QUERY value is matched against query
                    // titles.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["Title"] };
                    returnResult.Tables.Add(selectTable);
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Dispose of the data.
        /// </summary>
        /// <param name="disposing">indication if it is really time to dispose.</param>
        private void Dispose(bool disposing)
        {
            // Only the first call does any work; later calls return at once.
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

        /// <summary>
        /// Called for each fund row the adapter writes while attached. A row with no errors is
        /// reported as added under its CODE, and progress advances either way.
        /// </summary>
        private void SchoolDatabase_RowUpdated(object sender, RowUpdatedEventArgs e)
        {
            if (e.Errors == null)
            {
                this.editReport.PrintAdded(this, e.Row["CODE"].ToString());
            }

            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
        }
    }
}
