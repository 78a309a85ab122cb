/*
 * Copies academic year profiles and their term definitions from a prior-year settings database
 * into the school database. LoadPriorYearRecords fills recordsToCopy with both tables, linked by
 * the ProfileToTerms relation. SelectRecords lets the user tick profiles and narrows the profile
 * table's DefaultView to them; GetCount and PerformImport both read that view, so they only see
 * what was ticked. PerformImport checks each profile against a fresh copy of the school's rows
 * from LoadExistingData and adds only profiles whose code is new. It writes profiles first and
 * term definitions after them. The report and progress passed to PerformImport are kept in fields
 * so the RowUpdated handler can use them while the profiles are saved.
 */
namespace DradaVia.ED.Gov.Packaging.Imports
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Windows.Forms;
    using DradaVia.ED.Gov.ApplicationProcessing.Imports;

    /// <summary>
    /// Class to copy academic year profiles (with their term definitions) from previous year saved settings.
    /// </summary>
    internal class PriorYearSettingAYP : PriorYearSettingBase, IDisposable
    {
        /// <summary>
        /// Prior-year data. It is null until first loaded and replaced on each load. After a
        /// selection, its Tbl_P_Term view holds only the ticked profiles.
        /// </summary>
        private DataSet recordsToCopy = null;

        /// <summary>
        /// Set by PerformImport so SchoolDatabase_RowUpdated can report each profile that was
        /// written.
        /// </summary>
        private IPriorYearSettingsImportReport editReport = null;

        /// <summary>
        /// Also set by PerformImport. The skip path and the RowUpdated handler each advance it once
        /// per profile, so progress moves one step for every profile in the view.
        /// </summary>
        private Progress<ProgressEventArgs> progress = null;

        /// <summary>
        /// Makes Dispose(bool) release recordsToCopy only on the first call.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriorYearSettingAYP"/> class.
        /// </summary>
        public PriorYearSettingAYP()
        {
            this.GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            this.SettingName = ApplicationObjects.DataDictionary.GetText("P.L.ACADEMICYEARPROFILES");
        }

        /// <summary>
        /// Requests the flagged records to copy from the wizard.
        /// </summary>
        /// <param name="db">the database to get records from.</param>
        /// <returns>a <see cref="bool"/>.</returns>
        public override bool SelectRecords(IDatabase db)
        {
            bool returnResult = false;

            // Always reloads, so opening the selection again starts over and drops any earlier
            // filter and Import column.
            this.LoadPriorYearRecords(db);

            // With no prior profiles the user is told so, Import is left as it was, and false is
            // returned.
            if (this.recordsToCopy == null || this.recordsToCopy.Tables["Tbl_P_Term"].DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                ApplicationObjects.DataDictionary.PrepDataTable(this.recordsToCopy.Tables["Tbl_P_Term"], PackagingModule.Instance.IdentityCode, "Tbl_P_Term");
                using (FrmSelectRecords form = new FrmSelectRecords(this.recordsToCopy.Tables["Tbl_P_Term"]))
                {
                    // HideColumn(0), with its default end of -1, hides every data column. Only
                    // Code and Title are then shown again, next to the tick column.
                    form.HideColumn(0);
                    form.Text = string.Format("{0} - {1}", form.Text, this.SettingName);
                    form.ShowColumn("Code");
                    form.ShowColumn("Title");

                    // Cancel turns this setting off and returns false.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        DataTable selected = form.GetSelectedRecords();

                        // OK with nothing ticked also turns the setting off, but the method still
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
                            this.recordsToCopy.Tables["Tbl_P_Term"].Columns.Add(import);

                            import = new DataColumn("Import", typeof(bool));
                            import.DefaultValue = true;
                            // Every ticked row carries true in its Import column.
                            selected.Columns.Add(import);

                            // Merge matches rows on the CODE primary key, which the form's Clone
                            // kept, so only ticked rows get Import overwritten. For example, with
                            // rows A, B and C and only B ticked, A and C stay false and B becomes
                            // true.
                            this.recordsToCopy.Tables["Tbl_P_Term"].Merge(selected);
                            // The filter only hides unticked profiles from DefaultView. The rows
                            // stay in the table, so the relation can still reach their term
                            // definitions.
                            this.recordsToCopy.Tables["Tbl_P_Term"].DefaultView.RowFilter = "Import = true";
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
            // covers every prior profile.
            if (this.recordsToCopy == null)
            {
                this.LoadPriorYearRecords(db);
            }

            return this.recordsToCopy.Tables["Tbl_P_Term"].DefaultView.Count;
        }

        /// <summary>
        /// Copies the profiles that don't exist yet; a copied profile stays the default one only if the school has none.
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
            // Loads on demand if SelectRecords never ran, in which case every prior profile is a
            // candidate.
            if (this.recordsToCopy == null)
            {
                this.LoadPriorYearRecords(db);
            }

            // With nothing to copy, the school database is not touched and true is returned.
            if (this.recordsToCopy.Tables["Tbl_P_Term"].DefaultView.Count > 0)
            {
                using (DataSet localData = this.LoadExistingData())
                {
                    // Starts true if the school already has a default profile. Only then does a
                    // copied profile lose its default flag.
                    bool hasDefault = localData.Tables["Tbl_P_Term"].Select("[DEFAULT] = true").Length > 0;

                    foreach (DataRowView key in this.recordsToCopy.Tables["Tbl_P_Term"].DefaultView)
                    {
                        // Find uses the CODE key set in LoadExistingData. A code that already
                        // exists is reported and skipped, never overwritten.
                        if (localData.Tables["Tbl_P_Term"].Rows.Find(key["CODE"]) != null)
                        {
                            // Progress<T> implements Report explicitly, hence the cast. A skipped
                            // profile still advances progress once, just as a saved one does
                            // through the RowUpdated handler.
                            report.PrintError(this, key["CODE"].ToString(), "*.L.RECORD_EXISTS", true);
                            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                            continue;
                        }

                        DataRow newrow = localData.Tables["Tbl_P_Term"].NewRow();
                        newrow["CODE"] = key["CODE"];
                        newrow["TITLE"] = key["TITLE"];
                        newrow["PELLFORMULA"] = key["PELLFORMULA"];
                        newrow["PELL2PERC"] = key["PELL2PERC"];
                        newrow["EFCLENGTH"] = key["EFCLENGTH"];
                        // Example: the school has no default, and prior profiles A and B are both
                        // default. A becomes the default and sets hasDefault, so B is copied as
                        // not default. If the school already has a default, neither one is.
                        newrow["DEFAULT"] = true.Equals(key["DEFAULT"]) && !hasDefault;
                        newrow["STUDENTS"] = 0;
                        // Left null when the current principal is not a SecurityAccess.
                        newrow["ADDID"] = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                        newrow["UPDID"] = (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                        hasDefault |= true.Equals(newrow["DEFAULT"]);
                        localData.Tables["Tbl_P_Term"].Rows.Add(newrow);

                        // ItemArray copies values by position, so the prior and school term
                        // definition SELECTs must list their columns in the same order.
                        foreach (DataRow term in key.Row.GetChildRows("ProfileToTerms"))
                        {
                            localData.Tables["Tbl_P_TermDefinition"].Rows.Add(term.ItemArray);
                        }
                    }

                    IDbDataAdapter adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                    using (IDbConnection dbConn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        dbConn.Open();
                        localData.Tables["Tbl_P_Term"].InitializeDataAdapter(dbConn, adapter);
                        // Attached only around the profile update, so added-record messages and
                        // progress come from profile rows alone.
                        ApplicationObjects.SchoolDatabase.RowUpdated += this.SchoolDatabase_RowUpdated;

                        try
                        {
                            // Profiles are written before their term definitions, parents before
                            // children.
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["Tbl_P_Term"], false);

                            // Detached before the term definitions are written, so their rows
                            // neither print nor advance progress.
                            ApplicationObjects.SchoolDatabase.RowUpdated -= this.SchoolDatabase_RowUpdated;

                            adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                            localData.Tables["Tbl_P_TermDefinition"].InitializeDataAdapter(dbConn, adapter);
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, localData.Tables["Tbl_P_TermDefinition"], false);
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
                            // removal. Removing a handler that is not attached has no effect.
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

                    cmd.CommandText = "SELECT [CODE], [TITLE], [PELLFORMULA], [PELL2PERC], [EFCLENGTH], [DEFAULT] FROM tbl_P_Term";
                    DataTable selectTable = new DataTable("Tbl_P_Term");
                    selectTable.Load(cmd.ExecuteReader());
                    // The CODE key lets the Merge in SelectRecords match ticked rows to prior
                    // rows.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"] };
                    this.recordsToCopy.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [TERMDESC], [ENROLLDESC], [PELLPERC], [GRANTS], [PERKINS], [FWS], [LOANS], [FSEOG], [OTHERLOAN] FROM tbl_P_TermDefinition";
                    selectTable = new DataTable("Tbl_P_TermDefinition");
                    selectTable.Load(cmd.ExecuteReader());
                    this.recordsToCopy.Tables.Add(selectTable);

                    // createConstraints is false, so term definitions whose code has no profile
                    // load without error and are simply never reached.
                    this.recordsToCopy.Relations.Add(new DataRelation("ProfileToTerms", this.recordsToCopy.Tables["Tbl_P_Term"].Columns["CODE"], this.recordsToCopy.Tables["Tbl_P_TermDefinition"].Columns["CODE"], false));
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
                    cmd.CommandText = "SELECT [CODE], [TITLE], [PELLFORMULA], [PELL2PERC], [EFCLENGTH], [DEFAULT], [STUDENTS], [ADDID], [UPDID] FROM tbl_P_Term";
                    DataTable selectTable = new DataTable("Tbl_P_Term");
                    selectTable.Load(cmd.ExecuteReader());
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"] };
                    returnResult.Tables.Add(selectTable);

                    cmd.CommandText = "SELECT [CODE], [SEQUENCE], [TERMDESC], [ENROLLDESC], [PELLPERC], [GRANTS], [PERKINS], [FWS], [LOANS], [FSEOG], [OTHERLOAN] FROM tbl_P_TermDefinition";
                    selectTable = new DataTable("Tbl_P_TermDefinition");
                    selectTable.Load(cmd.ExecuteReader());
                    // With the key on CODE and SEQUENCE, adding a copied term definition whose
                    // pair already exists throws a constraint exception.
                    selectTable.PrimaryKey = new DataColumn[] { selectTable.Columns["CODE"], selectTable.Columns["SEQUENCE"] };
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
