/*
 * Copies the single row of general packaging parameters in tbl_P_ParmGeneral from a prior-year
 * database into the current school database, as one importable setting. PerformImport reads eight
 * columns from the prior database. If a row exists there, it updates the current table when that
 * table already has rows, or inserts a new row otherwise. It then records the outcome in the
 * report and sends exactly one progress report, whichever path was taken.
 */
using System;
using System.Data;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    class PriorYearSettingSystem : PriorYearSettingBase
    {
        public PriorYearSettingSystem() : base()
        {
            GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            SettingName = ApplicationObjects.DataDictionary.GetText("*.L.SYSTEMSETUP");
        }

        /// <summary>
        /// The count is fixed at 1 because PerformImport always sends exactly one progress report.
        /// </summary>
        public override int GetCount(IDatabase db)
        {
            return 1;
        }

        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            var results = false;
            var priorTable = new DataTable();
            var currentTable = new DataTable();
            using (var priorConnection = db.CreateConnection())
            {
                priorConnection.Open();
                using (var priorCommand = priorConnection.CreateCommand())
                {
                    // Only the first row of this result is used later; any further rows are
                    // ignored.
                    priorCommand.CommandText = "SELECT NUMAWARD, MAXAWARD, PELLEFCMOD, AWARDLTRTYPE, RESULTSDEFSTATUS, PRIORITY_DATETYPE, USERDEF_DATENAME, HOUSECODE FROM tbl_P_ParmGeneral;";
                    priorTable.Load(priorCommand.ExecuteReader());
                }
            }
            // An empty prior table counts as success with nothing written or reported.
            if (priorTable.DefaultView.Count > 0)
            {
                using (var currentConnection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    currentConnection.Open();
                    using (var currentCommand = currentConnection.CreateCommand())
                    {
                        currentCommand.CommandText = "SELECT NUMAWARD, MAXAWARD, PELLEFCMOD, AWARDLTRTYPE, RESULTSDEFSTATUS, PRIORITY_DATETYPE, USERDEF_DATENAME, HOUSECODE FROM tbl_P_ParmGeneral;";
                        currentTable.Load(currentCommand.ExecuteReader());
                    }
                    using (var insertCommand = currentConnection.CreateCommand())
                    {
                        if (currentTable.DefaultView.Count > 0)
                        {
                            // This UPDATE has no WHERE clause, so it sets these columns on every
                            // row in the current table to the prior-year values.
                            insertCommand.CommandText = "UPDATE tbl_P_ParmGeneral Set NUMAWARD = ?, MAXAWARD = ?, PELLEFCMOD = ?, AWARDLTRTYPE = ?, RESULTSDEFSTATUS = ?, PRIORITY_DATETYPE = ?, USERDEF_DATENAME = ?, HOUSECODE = ?";
                        }
                        else
                        {
                            insertCommand.CommandText = "Insert Into tbl_P_ParmGeneral (NUMAWARD, MAXAWARD, PELLEFCMOD, AWARDLTRTYPE, RESULTSDEFSTATUS, PRIORITY_DATETYPE, USERDEF_DATENAME, HOUSECODE) values (?, ?, ?, ?, ?, ?, ?, ?)";
                        }
                        // The values bind by position to the ? markers, so the order of these
                        // calls must match the column order in both the UPDATE and the INSERT
                        // text; the names "1" to "8" are only labels.
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", priorTable.DefaultView[0]["NUMAWARD"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", priorTable.DefaultView[0]["MAXAWARD"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("3", priorTable.DefaultView[0]["PELLEFCMOD"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("4", priorTable.DefaultView[0]["AWARDLTRTYPE"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("5", priorTable.DefaultView[0]["RESULTSDEFSTATUS"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("6", priorTable.DefaultView[0]["PRIORITY_DATETYPE"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("7", priorTable.DefaultView[0]["USERDEF_DATENAME"]));
                        insertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("8", priorTable.DefaultView[0]["HOUSECODE"]));
                        try
                        {
                            insertCommand.ExecuteNonQuery();
                            results = true;
                            // Success is reported with an empty key because the setting has only
                            // one record.
                            report.PrintAdded(this, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            report.PrintError(this, string.Empty, ex.Message, false);
                            results = false;
                        }
                    }
                }
            }
            else
            {
                results = true;
                // unable to report because setting doesn't exist
            }
            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
            // The result is false only when the write threw an exception; a missing prior row or a
            // successful write both return true.
            return results;
        }
    }
}
