/*
 * Resets packaging data in the school database for one of two menu choices, each built from
 * localized text: clear the student packaging results, or clear the packaging setup. The
 * constructor maps each display string to a mode, Options gives those strings to the caller, and
 * Clear takes one of them back. Clear queues the SQL for that mode and runs it statement by
 * statement on one connection. Setup can only be cleared once no demographic row still has a
 * package, so the student data has to be cleared first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    internal class ClearFiles
    {
        private enum ClearFileTypes
        {
            Student,
            Setup
        }

        /// <summary>
        /// Keys are the translated menu captions that Clear looks up, so any string that is not one
        /// of these keys makes Clear return false without opening a connection.
        /// </summary>
        private Dictionary<string, ClearFileTypes> clearFileOptions = new Dictionary<string, ClearFileTypes>();

        public ClearFiles()
        {
            // Setup the available menu options
            var text = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEPACKAGINGMENU");
            // The same database word ends both captions, so they differ only in the student or
            // setup text in the middle.
            var text3 = ApplicationObjects.DataDictionary.GetText("*.L.DATABASE");
            clearFileOptions.Add($"{text} {ApplicationObjects.DataDictionary.GetText("*.L.STUDENT")} {text3}", ClearFileTypes.Student);
            clearFileOptions.Add($"{text} {ApplicationObjects.DataDictionary.GetText("*.L.SETUP")} {text3}", ClearFileTypes.Setup);
        }

        public String[] Options
        {
            get { return clearFileOptions.Keys.ToArray(); }
        }

        public bool Clear(String option)
        {
            bool success = false;

            var sqlList = new List<string>();

            if (clearFileOptions.ContainsKey(option))
            {
                try
                {
                    using (var connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        connection.Open();

                        using (var cmd = connection.CreateCommand())
                        {

                            var clearMode = clearFileOptions[option];

                            // Queue up the specific queries // Gov-515 Pkg-109
                            switch (clearMode)
                            {
                                case ClearFileTypes.Student:
                                    // Student mode leaves the setup tables in place and only
                                    // undoes per-student results: it turns the package flags off,
                                    // deletes the student rows, and sets the counters and award
                                    // totals on funds, terms, budgets and methodologies back to
                                    // zero.
                                    sqlList.Add($"UPDATE TBL_A_DEMOGRAPHIC set HAS_PACKAGE = No");
                                    sqlList.Add($"UPDATE TBL_E_ISIR set PACKAGEPULLED = No");
                                    sqlList.Add($"DELETE * FROM tbl_P_Student");
                                    sqlList.Add($"UPDATE tbl_P_Fund SET STUDENTS = 0");
                                    sqlList.Add($"UPDATE tbl_P_Fund SET FUNDAWARD = 0");
                                    // With the awards gone, each fund's balance is rebuilt from
                                    // its own columns; for example, a beginning balance of 1000
                                    // with an adjustment of 200 gives 1200.
                                    sqlList.Add($"UPDATE tbl_P_Fund SET CURRBALANCE = BEGINBALANCE + ADJTOBALANCE");
                                    sqlList.Add($"UPDATE tbl_P_Term SET STUDENTS = 0");
                                    sqlList.Add($"UPDATE tbl_P_Budget SET STUDENTS = 0");
                                    sqlList.Add($"UPDATE tbl_P_Methodology SET STUDENTS = 0");
                                    break;
                                case ClearFileTypes.Setup:
                                    // We need to check if there are any students still active before resetting setup
                                    cmd.CommandText = "SELECT FIRST(SSNORIG) FROM TBL_A_DEMOGRAPHIC WHERE HAS_PACKAGE = Yes";
                                    if (!DBNull.Value.Equals(cmd.ExecuteScalar()))
                                    {
                                        object[] args = { ApplicationObjects.DataDictionary.GetText("*.L.BROWSEPACKAGINGMENU") };
                                        ApplicationObjects.DataDictionary.MessageBox("*.M.MustClearStudentDatabases", args, MessageBoxButtons.OK, MessageBoxIcon.None);
                                        // Nothing has been queued at this point, so after the
                                        // break the loop runs no statement and the length check
                                        // below also gives false.
                                        cmd.CommandText = string.Empty;
                                        success = false;
                                        break;
                                    }

                                    // Setup mode puts the general parameters back to fixed
                                    // starting values and then empties the setup tables.
                                    sqlList.Add($"UPDATE tbl_P_ParmGeneral SET NUMAWARD = 2, MAXAWARD = 5, PELLEFCMOD = Yes, AWARDLTRTYPE = 'N', RESULTSDEFSTATUS = 'A', PRIORITY_DATETYPE = 'P', USERDEF_DATENAME = null, HOUSECODE = 3");
                                    sqlList.Add($"DELETE * FROM tbl_P_Budget");
                                    sqlList.Add($"DELETE * FROM tbl_P_Fund");
                                    sqlList.Add($"DELETE * FROM tbl_P_Methodology");
                                    sqlList.Add($"DELETE * FROM tbl_P_Term");
                                    sqlList.Add($"DELETE * FROM tbl_P_SAP");
                                    sqlList.Add($"DELETE * FROM tbl_P_UserFormulas");
                                    // the rows that belong to the funds, methodologies and terms cleared above go with them
                                    sqlList.Add($"DELETE * FROM tbl_P_Fund_RemNeed");
                                    sqlList.Add($"DELETE * FROM tbl_P_MethodologyFunds");
                                    sqlList.Add($"DELETE * FROM tbl_P_Award_RemNeed");
                                    sqlList.Add($"DELETE * FROM tbl_P_TermDefinition");
                                    break;
                                default:
                                    break;
                            }

                            // Once queued up, rip through the queue
                            var sqlArray = sqlList.ToArray();
                            // Statements run in queue order on the one command; an exception from
                            // any of them stops the rest, is logged below and makes Clear return
                            // false.
                            for (int i = 0; i < sqlArray.Length; i++)
                            {
                                cmd.CommandText = sqlArray[i];
                                cmd.ExecuteNonQuery();
                            }

                            // An empty queue, as in the blocked setup case, counts as failure.
                            success = sqlArray.Length > 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationObjects.Logger.LogException(ex);
                    success = false;
                }
            }

            return success;
        }
    }
}
