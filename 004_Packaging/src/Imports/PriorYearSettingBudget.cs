/*
 * Copies budget records from a prior-year database into the current school database as one
 * selectable setting of a prior-year settings import. LoadPriorYearRecords fills the shared
 * recordsToCopy table from the prior-year database. SelectRecords reloads that table and lets the
 * user narrow it in a selection form; GetCount and PerformImport load it themselves only while it
 * is still null. PerformImport checks each row against the current budgets and the available
 * queries from LoadExistingData, reports rejected rows to the import report, and saves the
 * accepted rows through a data adapter whose RowUpdated events report each added code. Progress
 * advances once for each rejected row and once for each RowUpdated event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    /// <summary>
    /// Keeps recordsToCopy alive across SelectRecords, GetCount and PerformImport, so the same
    /// instance must be used for those calls; Dispose releases the loaded table.
    /// </summary>
    class PriorYearSettingBudget : PriorYearSettingBase, IDisposable
    {
        /// <summary>
        /// Prior-year budget rows keyed by Code. A confirmed selection replaces them with the
        /// chosen rows, a dialog that returns no selection sets the field to null, and Dispose
        /// releases them.
        /// </summary>
        DataTable recordsToCopy;

        /// <summary>
        /// Stored by PerformImport because SchoolDatabase_RowUpdated runs as an event handler and
        /// can reach the report and the progress sink only through these fields.
        /// </summary>
        IPriorYearSettingsImportReport editReport = null;
        Progress<ProgressEventArgs> progress;

        /// <summary>
        /// Guards Dispose so the table is released only once.
        /// </summary>
        bool disposedValue = false;

        /// <summary>
        /// Both names come from data-dictionary text; the group text is a format string that is
        /// filled with the module name.
        /// </summary>
        public PriorYearSettingBudget()
        {
            GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            SettingName = ApplicationObjects.DataDictionary.GetText("P.L.BUDGETS");
        }


        #region IPriorYearSetting

        /// <summary>
        /// Always reloads the prior-year rows, so any earlier selection is discarded. Returns false
        /// when there is nothing to copy or the dialog is cancelled, and cancelling also turns
        /// Import off; a confirmed dialog returns true.
        /// </summary>
        public override bool SelectRecords(IDatabase db)
        {
            bool retVal = false;
            LoadPriorYearRecords(db);
            // A null table and an empty default view both mean there are no prior-year budgets,
            // and the user gets a message instead of an empty form.
            if (recordsToCopy == null || recordsToCopy.DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED");
            }
            else
            {
                ApplicationObjects.DataDictionary.PrepDataTable(recordsToCopy, PackagingModule.Instance.IdentityCode, "Tbl_P_Budget");
                // The form is built on the full loaded table and is disposed once the choice is
                // made.
                using (FrmSelectRecords selectForm = new FrmSelectRecords(recordsToCopy))
                {
                    selectForm.HideColumn(0);

                    selectForm.Text = string.Format("{0} - {1}", selectForm.Text, SettingName);
                    selectForm.ShowColumn("Code");
                    selectForm.ShowColumn("Title");

                    if (selectForm.ShowDialog() == DialogResult.OK)
                    {
                        // The chosen rows replace the loaded table. A null result clears Import,
                        // but the method still returns true because the dialog was confirmed.
                        recordsToCopy = selectForm.GetSelectedRecords();
                        if (recordsToCopy == null)
                        {
                            Import = false;
                        }
                        retVal = true;
                    }
                    else
                    {
                        Import = false;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Loads the full prior-year table only when nothing is loaded yet, then counts its Rows,
        /// so after a selection the result is the number of chosen rows.
        /// </summary>
        public override int GetCount(IDatabase db)
        {
            if (recordsToCopy == null)
            {
                LoadPriorYearRecords(db);
            }
            return recordsToCopy.Rows.Count;
        }

        /// <summary>
        /// Copies each loaded row that passes three checks into the current budget table and saves
        /// all additions in one adapter update. Each rejected row is reported with a message key
        /// and one progress tick; saved rows are reported by SchoolDatabase_RowUpdated. Returns
        /// true when there was nothing to copy or the update succeeded, and false when the update
        /// threw.
        /// </summary>
        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            bool retVal = false;
            editReport = report;
            this.progress = progress;

            // Load RecordsToCopy to DataSets
            if (recordsToCopy == null)
            {
                LoadPriorYearRecords(db);
            }
            if (recordsToCopy.DefaultView.Count > 0)
            {
                // The current budgets and query list exist only for this import and are disposed
                // when it ends.
                using (DataSet updatingSettings = LoadExistingData())
                {
                    // Work the Insert/Updates
                    foreach (DataRow row in recordsToCopy.Rows)
                    {
                        // Looks up the CODE primary key, so a code that already exists in the
                        // current year is never overwritten and is reported as existing.
                        if (updatingSettings.Tables["tbl_P_Budget"].Rows.Find(row["CODE"]) == null)
                        {
                            // A budget with no query is always allowed; otherwise its query must
                            // match the Title key of a query that is available now.
                            if (DBNull.Value.Equals(row["QUERY"]) || updatingSettings.Tables["Query"].Rows.Find(row["Query"]) != null)
                            {
                                // Counts priorities in the current table, including rows added
                                // earlier in this loop, so priorities stay unique. For example, if
                                // prior-year codes A and B both have priority 3 and no current
                                // budget does, A is added and B is reported as a duplicate
                                // priority.
                                if ((int)updatingSettings.Tables["Tbl_P_Budget"].Compute("count(Priority)", string.Format("Priority = {0}", row["Priority"])) == 0)
                                {
                                    DataRow newrow = updatingSettings.Tables["tbl_P_Budget"].NewRow();
                                    newrow["CODE"] = row["CODE"];
                                    newrow["TITLE"] = row["TITLE"];
                                    newrow["QUERY"] = row["QUERY"];
                                    newrow["AMOUNT"] = row["AMOUNT"];
                                    newrow["TUITION"] = row["TUITION"];
                                    newrow["LOANFEE"] = row["LOANFEE"];
                                    newrow["ROOM"] = row["ROOM"];
                                    newrow["BOOKS"] = row["BOOKS"];
                                    newrow["TRANSPORTATION"] = row["TRANSPORTATION"];
                                    newrow["MISCELLANEOUS"] = row["MISCELLANEOUS"];
                                    newrow["USERDEFINED1"] = row["USERDEFINED1"];
                                    newrow["USERDEFINED2"] = row["USERDEFINED2"];
                                    newrow["USERDEFINED3"] = row["USERDEFINED3"];
                                    newrow["USERDEFINED4"] = row["USERDEFINED4"];
                                    newrow["USERDEFINED5"] = row["USERDEFINED5"];
                                    newrow["USERDEFNAME1"] = row["USERDEFNAME1"];
                                    newrow["USERDEFNAME2"] = row["USERDEFNAME2"];
                                    newrow["USERDEFNAME3"] = row["USERDEFNAME3"];
                                    newrow["USERDEFNAME4"] = row["USERDEFNAME4"];
                                    newrow["USERDEFNAME5"] = row["USERDEFNAME5"];
                                    newrow["PRIORITY"] = row["PRIORITY"];
                                    // A null or empty PELLCOA is stored as 0; any other value goes
                                    // through Convert.ToInt32, so "1500" becomes 1500.
                                    newrow["PELLCOA"] = (DBNull.Value.Equals(row["PELLCOA"]) || row["PELLCOA"].Equals(string.Empty)) ? 0 : Convert.ToInt32(row["PELLCOA"]);
                                    // Both audit ids come from the current thread principal; when
                                    // that principal is not a SecurityAccess they are null.
                                    newrow["ADDID"] = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                                    newrow["UPDID"] = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;

                                    updatingSettings.Tables["tbl_P_Budget"].Rows.Add(newrow);
                                }
                                else
                                {
                                    // Rejected rows get their progress tick here, because no
                                    // RowUpdated event is raised for a row that was never added.
                                    report.PrintError(this, row["CODE"].ToString(), "*.M.DUPLCATE_PRIORITY");
                                    ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                                }

                            }
                            else
                            {
                                report.PrintError(this, row["CODE"].ToString(), "*.M.InvalidQuery");
                                ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                            }
                        }
                        else
                        {
                            report.PrintError(this, row["CODE"].ToString(), "*.L.RECORD_EXISTS");
                            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                        }

                    }

                    // Perform the data update
                    IDbDataAdapter adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                    // A fresh connection to the current database is opened for the adapter and is
                    // closed when the update finishes.
                    using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        connection.Open();
                        updatingSettings.Tables["tbl_P_Budget"].InitializeDataAdapter(connection, adapter);
                        // The handler is attached only for this update so that added codes get
                        // reported; the finally block removes it even when the update throws, so
                        // later updates do not call this object.
                        ApplicationObjects.SchoolDatabase.RowUpdated += SchoolDatabase_RowUpdated;
                        try
                        {
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, updatingSettings.Tables["tbl_P_Budget"], false);
                            retVal = true;
                        }
                        catch (Exception ex)
                        {
                            // A failure is reported without a record code, and the method then
                            // returns false.
                            report.PrintError(this, string.Empty, ex.Message, false);
                            retVal = false;
                        }
                        finally
                        {
                            ApplicationObjects.SchoolDatabase.RowUpdated -= SchoolDatabase_RowUpdated;
                        }

                    }
                }
            }
            else
            {
                // With no rows the method succeeds without opening the current database.
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// When the setting whose name matches the module's query group text is turned off, this
        /// setting is turned off as well; the base class then handles the change as usual.
        /// </summary>
        public override void OtherSettingImportChanged(string groupname, string settingname, bool import)
        {
            if ((!import) && settingname.Equals(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name), StringComparison.OrdinalIgnoreCase))
            {
                Import = false;
            }
            base.OtherSettingImportChanged(groupname, settingname, import);
        }

        /// <summary>
        /// Returns one dependency whose two parts are both the module's query group text, the same
        /// text that OtherSettingImportChanged watches for.
        /// </summary>
        public override List<Tuple<string, string>> GetDependecies()
        {
            return new List<Tuple<string, string>>() {
                new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name),
                                          string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name)) };
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Releases the loaded records; calling it again does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Reads every prior-year budget from the given database into a new recordsToCopy,
        /// replacing any earlier table or selection. ADDID and UPDID are not read because
        /// PerformImport sets them from the current user.
        /// </summary>
        private void LoadPriorYearRecords(IDatabase db)
        {
            using (IDbConnection connectionOld = db.CreateConnection())
            {
                connectionOld.Open();
                using (IDbCommand sqlCommand = connectionOld.CreateCommand())
                {
                    sqlCommand.CommandText =
                    "SELECT [CODE], [TITLE], [QUERY], [AMOUNT], [TUITION], [LOANFEE], [ROOM], [BOOKS], [TRANSPORTATION], [MISCELLANEOUS], [USERDEFINED1], [USERDEFINED2], [USERDEFINED3], [USERDEFINED4], [USERDEFINED5], [USERDEFNAME1], [USERDEFNAME2], [USERDEFNAME3], [USERDEFNAME4], [USERDEFNAME5], [PRIORITY], [PELLCOA] "
                    + "FROM tbl_P_Budget";
                    recordsToCopy = new DataTable("tbl_P_Budget");
                    recordsToCopy.Load(sqlCommand.ExecuteReader());
                    // Setting the Code key throws if the prior-year data holds duplicate codes.
                    recordsToCopy.PrimaryKey = new DataColumn[] { recordsToCopy.Columns["Code"] };
                }
            }

        }

        /// <summary>
        /// Builds a DataSet from the current database with the existing budgets keyed by CODE and
        /// the available queries keyed by Title, so PerformImport can check codes and queries by
        /// key lookups. The caller owns the DataSet and disposes it.
        /// </summary>
        private DataSet LoadExistingData()
        {
            DataSet prepdata = new DataSet();
            using (IDbConnection connectionNew = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connectionNew.Open();
                using (IDbCommand sqlCommand = connectionNew.CreateCommand())
                {
                    // get TBL_P_Budget
                    sqlCommand.CommandText = "SELECT [CODE], [TITLE], [QUERY], [AMOUNT], [TUITION], [LOANFEE], [ROOM], [BOOKS], [TRANSPORTATION], [MISCELLANEOUS], [USERDEFINED1], [USERDEFINED2], [USERDEFINED3], [USERDEFINED4], [USERDEFINED5], [USERDEFNAME1], [USERDEFNAME2], [USERDEFNAME3], [USERDEFNAME4], [USERDEFNAME5], [PRIORITY], [PELLCOA], [ADDID], [UPDID] FROM TBL_P_Budget";
                    DataTable selecttbl = new DataTable("TBL_P_Budget");
                    selecttbl.Load(sqlCommand.ExecuteReader());
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["CODE"] };
                    // DataSet lookups by table name ignore case when only one table matches, which
                    // is why PerformImport can use both tbl_P_Budget and Tbl_P_Budget.
                    prepdata.Tables.Add(selecttbl);


                    // get Query Table
                    selecttbl = new PackagingQuery().ListAvailableQueries(true);
                    selecttbl.TableName = "Query";
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["Title"] };
                    prepdata.Tables.Add(selecttbl);
                }
            }

            return prepdata;

        }

        /// <summary>
        /// Only the managed table is released, and disposedValue makes repeated calls harmless.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (recordsToCopy != null)
                    {
                        recordsToCopy.Dispose();
                        recordsToCopy = null;
                    }
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Raised for each row during the budget update. Rows without errors are reported as added
        /// by their code, and every event advances progress once.
        /// </summary>
        private void SchoolDatabase_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            if (e.Errors == null)
                editReport.PrintAdded(this, e.Row["CODE"].ToString());
            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
        }

        #endregion
    }
}
