/*
 * Copies SAP code records from the prior-year database into the current school database.
 * SelectRecords loads the prior-year rows and lets the user narrow them in a selection form, and
 * the result replaces recordsToCopy. PerformImport adds only codes not already present, saves them
 * through a data adapter, and reports each saved row through a RowUpdated handler. editReport and
 * progress are kept in fields because that handler needs them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    internal class PriorYearSettingSAP : PriorYearSettingBase, IDisposable
    {
        /// <summary>
        /// Either every prior-year row or the user's selection. GetCount and PerformImport load it
        /// on demand if SelectRecords was not called.
        /// </summary>
        DataTable recordsToCopy;
        IPriorYearSettingsImportReport editReport;
        Progress<ProgressEventArgs> progress;


        public PriorYearSettingSAP()
            : base()
        {
            GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            SettingName = ApplicationObjects.DataDictionary.GetText("P.L.SAPVALUES");
        }
        #region ISetupSettingImport functions

        public override bool SelectRecords(IDatabase db)
        {
            bool result = false;
            LoadPriorYearRecords(db);

            if (recordsToCopy == null || recordsToCopy.DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                // The table is prepared with the data dictionary before it is shown, so the
                // selection form displays it for the Tbl_P_SAP setting.
                ApplicationObjects.DataDictionary.PrepDataTable(recordsToCopy, PackagingModule.Instance.IdentityCode, new string[1] { "Tbl_P_SAP" });

                using (FrmSelectRecords frm = new FrmSelectRecords(recordsToCopy))
                {
                    frm.Text = string.Format("{0} - {1}", frm.Text, SettingName);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        recordsToCopy = frm.GetSelectedRecords();

                        // A null selection switches this import off, yet the method still returns
                        // true because the dialog was accepted.
                        if (recordsToCopy == null)
                        {
                            Import = false;
                        }
                        result = true;
                    }
                    else
                    {
                        // Cancelling the dialog switches this import off and returns false.
                        Import = false;
                    }
                }
            }
            return result;
        }

        public override int GetCount(IDatabase db)
        {
            if (recordsToCopy == null)
            {
                LoadPriorYearRecords(db);
            }

            return recordsToCopy.Rows.Count;
        }

        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            bool blResult = false;
            editReport = report;
            this.progress = progress;

            if (recordsToCopy == null)
            {
                LoadPriorYearRecords(db);
            }

            if (recordsToCopy.DefaultView.Count > 0)
            {
                using (DataSet ds = LoadExistingData())
                {
                    foreach (DataRow dr in recordsToCopy.Rows)
                    {
                        // Existing codes are reported as errors and counted for progress here. New
                        // rows get their report and progress from SchoolDatabase_RowUpdated during
                        // the save.
                        if (ds.Tables["tbl_P_SAP"].Rows.Find(dr["SAPCODE"]) == null)
                        {
                            DataRow level = ds.Tables["tbl_P_SAP"].NewRow();

                            level["SAPCODE"] = dr["SAPCODE"];
                            level["DESCRIPTION"] = dr["DESCRIPTION"];
                            // The lookup matches the computed boolean PkgFlag column, because
                            // column names are matched without regard to case.
                            level["PKGFLAG"] = dr["PKGFLAG"];
                            ds.Tables["tbl_P_SAP"].Rows.Add(level);
                        }
                        else
                        {
                            report.PrintError(this, dr["SAPCODE"].ToString(), "*.L.RECORD_EXISTS", true);
                            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
                        }
                    }

                    IDbDataAdapter sda = ApplicationObjects.SchoolDatabase.CreateDataAdapter();

                    using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        ds.Tables["tbl_P_SAP"].InitializeDataAdapter(conn, sda);

                        // Attached just before the save and removed in finally, so the handler
                        // only sees rows from this update. Removing a new delegate for the same
                        // method and target detaches the original.
                        ApplicationObjects.SchoolDatabase.RowUpdated += new EventHandler<RowUpdatedEventArgs>(SchoolDatabase_RowUpdated);

                        try
                        {
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(sda, ds.Tables["tbl_P_SAP"], false);
                            blResult = true;
                        }
                        catch (Exception ex)
                        {
                            // A failed save is reported once, without a record name, and the
                            // import returns false.
                            report.PrintError(this, string.Empty, ex.Message, false);
                            blResult = false;
                        }
                        finally
                        {
                            ApplicationObjects.SchoolDatabase.RowUpdated -= new EventHandler<RowUpdatedEventArgs>(SchoolDatabase_RowUpdated);
                        }
                    }
                }
            }
            else
            {
                blResult = true;
            }

            return blResult;

        }

        #endregion

        #region private functions/subs

        private void LoadPriorYearRecords(IDatabase db)
        {
            using (IDbConnection conn = db.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SAPCODE, [DESCRIPTION], PKGFLAG from Tbl_P_SAP";
                    recordsToCopy = new DataTable("Tbl_P_SAP");
                    recordsToCopy.Load(cmd.ExecuteReader());
                    // The prior-year flag is text, so it is renamed and replaced by a computed
                    // boolean column: true only for 'Y', false for any other value.
                    recordsToCopy.Columns["PkgFlag"].ColumnName = "OldPkgFlag";
                    recordsToCopy.Columns.Add(new DataColumn("PkgFlag", typeof(bool), "iif(OldPkgFlag = 'Y', true, false)"));
                    recordsToCopy.PrimaryKey = new DataColumn[] { recordsToCopy.Columns["SAPCODE"] };
                }
            }
        }


        private DataSet LoadExistingData()
        {
            DataSet ds = new DataSet();

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SAPCODE, [DESCRIPTION], PKGFLAG from Tbl_P_SAP";
                    DataTable dt = new DataTable("Tbl_P_SAP");
                    dt.Load(cmd.ExecuteReader());
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["SAPCODE"] };
                    ds.Tables.Add(dt);
                }
            }

            return ds;
        }

        #endregion

        #region IDisposable

        private bool disposedValue = false;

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

        public void Dispose()
        {
            Dispose(true);
        }


        #endregion

        /// <summary>
        /// Each row that is saved without errors is reported as added. Progress is reported for
        /// every updated row.
        /// </summary>
        private void SchoolDatabase_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            if (e.Errors == null)
            {
                editReport.PrintAdded(this, e.Row["SAPCODE"].ToString());
            }
            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
        }
    }
}
