/*
 * Assigns a budget code to selected student records by testing the defined budgets in priority
 * order and saving the first match. The menu click gathers student keys through a selection form,
 * merging in students that have no budget code when a selection exists, and hands the table to
 * AddBudgets. AddBudgets does the per-student work on a background task and waits five seconds.
 * Only if the task is still running does it show or reuse a progress form, whose cancel button
 * sets a flag the task checks before each student. The count of saved records, or -1 after any
 * error, decides the final message.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Threading;
using DradaVia;

namespace DradaVia.ED.Gov.Packaging
{
    internal class ProcessAddBudget : IMenuItem
    {
        #region IMenuItem Members

        public bool IsSeperator
        {
            get { return false; }
        }

        public string[] MenuPath
        {
            get { return new string[] {ApplicationObjects.DataDictionary.GetText("*.L.ProcessMENU"), ApplicationObjects.DataDictionary.GetText("P.L.AddBudgetMenu[...]")}; }
        }

        public void Initialize(System.Windows.Forms.ToolStripMenuItem menuitem)
        {
            // Clicking the menu item starts the whole select-then-assign flow in
            // Perform_AddBudgets.
            menuitem.Click += Perform_AddBudgets;
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("P.L.AddBudgetMenu(2)");
        }

		#endregion
		
		#region Add Budget
        /// <summary>
        /// Returns the number of students whose budget code was saved. It returns 0 when no budgets
        /// exist and -1 once any student throws. Each row must carry string SSNORIG, NAMEID and
        /// Trans columns.
        /// </summary>
        public int AddBudgets(DataTable students)
        {
            int result = 0;
            // These locals are captured by the task lambda, so the task and the UI-thread code
            // after it share them. budgets is filled once and reused for every student;
            // budgetCriteria accumulates query hits keyed by student, each tagged with a Code.
            DataTable budgets = null;
            DataTable budgetCriteria = null;
            int budgetIndex = 0;
            int recordsProcessed = 0;
            PackagingQuery query = new PackagingQuery();
            // Written by the progress form's Cancelled handler on the UI thread and read by the
            // task before each student.
            bool isCancelled = false;

            // A single batch-mode domain is reused for every student; each successful LoadStudent
            // makes that student current before fields are set and saved.
            PkgDomain domain = new PkgDomain(PkgDomain.Mode.Batch);
            //Launch main processing thread
            System.Threading.Tasks.Task currentTask = System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                {
                    // Iterating the default view means any sort or filter already on the incoming
                    // table decides the order and which rows are processed.
                    foreach (DataRowView dr in students.DefaultView)
                    {
                        //Stop processing after a cancellation
                        if (isCancelled)
                        {
                            // Returning ends the whole task, so students after the cancellation
                            // are neither updated nor counted in recordsProcessed.
                            return;
                        }

                        try
                        {
                            bool loadStudent = domain.LoadStudent((String)dr["SSNORIG"], (string)dr["NAMEID"], (string)dr["Trans"], false);
                            // A failed load is retried up to four more times with 500 ms pauses,
                            // which allows at most five attempts and two seconds of waiting. After
                            // that the student is skipped without any error being recorded.
                            for (int i = 0; !loadStudent && i < 4; i++)
                            {
                                Thread.Sleep(500);
                                loadStudent = domain.LoadStudent((String)dr["SSNORIG"], (string)dr["NAMEID"], (string)dr["Trans"], false);
                            }

                            if (loadStudent)
                            {
                                //Reset budget index
                                budgetIndex = 0;
                                //grab budget table
                                if (budgets == null)
                                {
                                    // Copies the first loaded student's budget table once and
                                    // keeps it for the whole run. Sorting the copy's view by
                                    // Priority puts the lowest Priority value at index 0 and
                                    // leaves the domain's own table untouched.
                                    budgets = domain.GetTable("Tbl_P_Budget").Copy();
                                    budgets.DefaultView.Sort = "Priority";
                                    //Return if no budgets are defined
                                    if (budgets.DefaultView.Count == 0)
                                    {
                                        // With no budgets defined, the task ends at the first
                                        // loaded student and AddBudgets returns 0.
                                        return;
                                    }
                                }


                                DataRow foundRow = null;
                                // The search stops at the first match or after every budget has
                                // been tried. A budget with no QUERY matches anyone who reaches
                                // it. A budget with a query adds its hits to budgetCriteria and
                                // advances budgetIndex, and the next pass looks the student up
                                // there first.
                                while (foundRow == null && budgetIndex < budgets.DefaultView.Count)
                                {
                                    if (budgetCriteria != null)
                                    {
                                        // Uses the three-column primary key set on budgetCriteria.
                                        // Both a hit from here and a budget row expose a Code
                                        // column, which is all the update below reads.
                                        foundRow = budgetCriteria.Rows.Find(new object[] { dr["SSNORIG"], dr["NAMEID"], dr["Trans"] });
                                    }

                                    if (foundRow == null)
                                    {
                                        if (DBNull.Value.Equals(budgets.DefaultView[budgetIndex]["QUERY"]))
                                        {
                                            foundRow = budgets.DefaultView[budgetIndex].Row;
                                        }
                                        else
                                        {
                                            //Run the budget query
                                            DataTable results = query.RunQuery((string)budgets.DefaultView[budgetIndex]["QUERY"], QueryBase.RecordType.StudentRecord, true).DefaultView.ToTable(true, new string[] {"SSNORIG", "NAMEID", "TRANS" });
                                            // The query result is already reduced to distinct
                                            // student keys. An added Code column, defaulting to
                                            // this budget's code, tags every hit with the budget
                                            // that produced it.
                                            if (results != null)
                                            {
                                                DataColumn col = new DataColumn("Code", typeof(string));
                                                col.DefaultValue = budgets.DefaultView[budgetIndex]["Code"];
                                                results.Columns.Add(col);
                                                results.PrimaryKey = new DataColumn[] { results.Columns["SSNORIG"], results.Columns["NAMEID"], results.Columns["TRANS"] };
                                                if (budgetCriteria == null)
                                                {
                                                    budgetCriteria = results;
                                                }
                                                else
                                                {
                                                    // Merging the earlier criteria into the new results
                                                    // with preserveChanges false lets rows from budgets
                                                    // with a lower Priority overwrite rows with the same
                                                    // key. A student hit by both the first and the third
                                                    // budget therefore keeps the first budget's code.
                                                    results.Merge(budgetCriteria, false);
                                                    // The old table can be disposed because results now
                                                    // holds all of its rows.
                                                    budgetCriteria.Dispose();
                                                    budgetCriteria = results;
                                                }
                                            }
                                            // Only query budgets advance the index; a budget
                                            // without a query ends the loop through foundRow
                                            // instead.
                                            budgetIndex++;
                                        }
                                    }//end find
                                }//end search

                                if (foundRow != null)
                                {
                                    //if found budget update record and save
                                    domain.SetField("Tbl_P_Student", "BudCode", foundRow["Code"]);
                                    //Set as needs recalc
                                    if (String.Equals(domain.GetField<string>("Tbl_P_Student","PkgStat"),"R",StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The status returns to N only when PkgStat is R and the
                                        // demographic DOCSTAT is P or B, compared
                                        // case-insensitively; every other combination keeps its
                                        // PKGSTAT.
                                        if (String.Equals(domain.GetField<string>("tbl_A_Demographic", "DOCSTAT"), "P", StringComparison.OrdinalIgnoreCase) || String.Equals(domain.GetField<string>("tbl_A_Demographic", "DOCSTAT"), "B", StringComparison.OrdinalIgnoreCase))
                                        {
                                            domain.SetField("Tbl_P_Student", "PKGSTAT", "N");
                                        }
                                    }

                                    // CHANGEDFIELDS is overwritten with thirty '0' characters for
                                    // every student that gets a budget.
                                    domain.SetField("Tbl_P_Student", "CHANGEDFIELDS", new String('0', 30));
                                    // The result >= 0 guard keeps the -1 error marker from being
                                    // counted back upward by later successful saves.
                                    if (domain.Save() && result >= 0)
                                    {
                                        result++;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationObjects.Logger.LogException(ex, false);
                            // The exception is logged without interrupting the run, and the task
                            // moves on to the next student; only the return value records that
                            // something failed.
                            result = -1;
                        }
                        // Counts every visited student, whether loaded, skipped or failed. If the
                        // progress bar appears later, this count becomes its starting position.
                        recordsProcessed++;
                        // Reports are sent only while the wait controller exposes a progress sink;
                        // students handled before that send none.
                        if (WaitController<FrmProgressBar>.Progress != null)
                        {
                            WaitController<FrmProgressBar>.Progress.Report(new ProgressEventArgs());
                        }
                    }//end foreach

                }));

            //wait for it to run for 5 seconds before we display the wait screen forms.
            currentTask.Wait(5000);

            //If the processing is still running, setup the progress to be displayed
            if (currentTask.Status == System.Threading.Tasks.TaskStatus.Running)
            {
                // If a wait screen is already displayed, that form is reused rather than a second
                // one being opened.
                if (!WaitController<FrmProgressBar>.IsDisplayed())
                {
                    //Setup wait screen
                    using (FrmProgressBar frm = new FrmProgressBar(true, ApplicationObjects.DataDictionary.GetText("P.L.AddBudgetMenu(1)")))
                    {
                        //Hook the cancel button.
                        frm.Cancelled += ((sr, ea) =>
                        {
                            isCancelled = true;
                        });

                        //Setup the progress bar
                        frm.SetProgressRange(recordsProcessed, students.DefaultView.Count, FrmProgressBar.AnimationType.Marquee);

                        //start the wait controller.
                        WaitController<FrmProgressBar>.ShowWaitScreen(frm);

                        //hook up the progress for the wait controller
                        frm.HookProgress(WaitController<FrmProgressBar>.Progress);
                        WaitController<FrmProgressBar>.MinimumWait = 1;

                        //Wait for tasks to finish
                        currentTask.Wait();

                        //unhook progress, otherwise closing the wait screen hangs due to outstanding progress messages.
                        frm.HookProgress(WaitController<FrmProgressBar>.Progress);
                        WaitController<FrmProgressBar>.CloseForm();
                    }

                }
                else
                {
                    // Reuses the existing form. Invoke marshals the new title and progress range
                    // onto the thread that owns that form.
                    FrmProgressBar frm = WaitController<FrmProgressBar>.GetForm();
                    frm.Cancelled += ((sr, ea) =>
                    {
                        isCancelled = true;
                    });
                    frm.Invoke((Action)(() =>
                    {
                        frm.Title = ApplicationObjects.DataDictionary.GetText("P.L.AddBudgetMenu(1)");
                        frm.SetProgressRange(recordsProcessed, students.DefaultView.Count, FrmProgressBar.AnimationType.Marquee);
                        Application.DoEvents();
                    }));
                    // In this branch the shared form is left open after the task finishes, for
                    // whoever displayed it.
                    currentTask.Wait();
                }
            }

            // Releases the accumulated query hits once processing has returned.
            if (budgetCriteria != null)
            {
                budgetCriteria.Dispose();
                budgetCriteria = null;
            }
            return result;
        }

        /// <summary>
        /// Builds the student set from the selection form and passes it to AddBudgets. A query
        /// title with no selected rows runs that query. Selected rows are merged with every student
        /// lacking a budget code. With neither, every student in Tbl_P_Student is used.
        /// </summary>
        private void Perform_AddBudgets(object sender, EventArgs e)
        {
            PackagingQuery query = new PackagingQuery();
            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.StudentInformation, true))
            {
                //Browse Data Hook
                frm.BrowseData += Frm_BrowseData;
                
                //get the records to work on...
                if (frm.ShowDialog() == DialogResult.OK)
                {

                    DataTable records = frm.SelectedRecords;
                    // Three cases are possible. With no rows and title "X", query X is run. With
                    // no rows and an empty title, all students are loaded. With ten selected rows,
                    // those ten plus every student with a null BUDCODE are used.
                    if (records == null && !String.IsNullOrEmpty(frm.QueryTitle))
                    {
                        records = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.StudentRecord, true);
                    }
                    else
                    {
                        //merge in all where budcode is null
                        using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                        {
                            conn.Open();

                            using (IDbCommand sqlcmd = conn.CreateCommand())
                            {
                                // The WHERE clause is added only when there is a selection to
                                // merge with, so no selection and no query title processes every
                                // student.
                                sqlcmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS from Tbl_P_Student" + (records == null ? "" : " Where BUDCODE IS NULL");
                                DataTable defaultSet = new DataTable();
                                defaultSet.Load(sqlcmd.ExecuteReader());
                                if (records != null)
                                {
                                    records = query.Merge(records, defaultSet);
                                }
                                else
                                {
                                    records = defaultSet;
                                }
                            }
                        }//end using connection
                    }
                    // An empty set after selection shows the none-selected message and processes
                    // nothing.
                    if (records == null || records.DefaultView.Count == 0)
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED");
                        return;
                    }

                    int recordsEffected = AddBudgets(records);

                    // A result of -1 means at least one student threw, and the general error
                    // message replaces the count.
                    if (recordsEffected >= 0)
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_SAVED(1)", recordsEffected);
                    }
                    else
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.GeneralError");
                    }

                }
            }
        }

        /// <summary>
        /// Fills the selection form's browse grid with every shown student field for records whose
        /// BUDCODE is null. The columns are captioned through the data dictionary and sorted by
        /// SSNORIG.
        /// </summary>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS, VERTYPE, ENDDATE, READYDATE, AWARDLTRDATE, RECDATE, EFC, AYPROFILE, DEFAULTSTATUS, SAP, BUDCODE, BUDTITLE, PELLEFC, TI, PC, BUDGET, HOUSEPLAN, ORIGSOURCE, UNMETAMOUNT, INTWORKSTUDY, INTLOAN, PELLTOTAL, PKGRSLT, METHODCODE, PKGSTAT, ALMAILDT, ALCT, DIRSUB, DIRUNS, DIRPLUS, EXPEXTERNAL, AUTOZERO, OVERAWARD, PELL_ELIGIBLE, EST_PELL, DEGREE, USERFORMULA1, USERFORMULA2, USERFORMULA3, USERFORMULA4, USERFORMULA5, USERFORMULA6, USERFORMULA7, USERFORMULA8, USERFORMULA9, USERFORMULA10, USERFORMULA11, USERFORMULA12, SIMPNEEDS, BARRBASED, REMAINNEED, YRCOLL, AWARDLTR, PACKDATE, AGGSUB, AGGUNSUB, AGGPERKINS, NEXTBATCH, ADDID, ADDDATETIME, UPDID, UPDDATETIME, PELLCOA, PARSTLEGAL FROM Tbl_P_Student WHERE BUDCODE IS NULL";
                    DataTable supressedRecords = new DataTable();
                    supressedRecords.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(supressedRecords, "P", new string[] { "tbl_P_Student"});
                    supressedRecords.Columns["SSNORIG"].Caption = ApplicationObjects.DataDictionary.GetCaption("STUDENTSSNORIG", DataDictionaryEnum.DDElementType.Field, "P", true);
                    supressedRecords.DefaultView.Sort = "SSNORIG";
                    // The key enforces one row per SSNORIG, NAMEID and TRANS combination in the
                    // browse data.
                    supressedRecords.PrimaryKey = new DataColumn[] { supressedRecords.Columns["SSNORIG"], supressedRecords.Columns["NAMEID"], supressedRecords.Columns["TRANS"] };
                    e.Data = supressedRecords;
                }
            }
        }

        #endregion
    }
}
