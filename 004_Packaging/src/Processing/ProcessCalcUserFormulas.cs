/*
 * Saves every student record loaded by a calculation-mode domain, one after another on a
 * background task, and reports how many saves completed. The task walks Tbl_P_Student with
 * MoveNext and checks a cancel flag that the progress form's cancel button sets. The progress form
 * appears only if the work is still running after five seconds. The closing message gives priority
 * to errors, then to an empty run, then to the saved count.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    internal class ProcessCalcUserFormulas : IMenuItem
    {
        #region IMenuItem Implementation
        public bool IsSeperator
        {
            get { return false; }
        }

        public string[] MenuPath
        {
            get
            {
                return new string[] { 
                    ApplicationObjects.DataDictionary.GetText("*.L.ProcessMENU"),
                    ApplicationObjects.DataDictionary.GetText("P.L.CalculateUserFormulaMenu")
                };
            }
        }

        public void Initialize(System.Windows.Forms.ToolStripMenuItem menuitem)
        {
            menuitem.Click += Perform_CalculateUserDefinedFormulas;
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("P.L.CalculateUserFormulaMenu(2)");
        }

        #endregion

        #region Calculate User Defined Formulas

        private void Perform_CalculateUserDefinedFormulas(object sender, EventArgs e)
        {
            PkgDomain doc = new PkgDomain(PkgDomain.Mode.Calc);
            // The return value is the number of loaded students. Zero skips the task and falls
            // through to the none-selected message at the end of the method.
            int recordsLoaded = doc.LoadStudents(string.Empty);
            if (recordsLoaded != 0)
            {
                bool errorOccurred = false;
                bool isCancelled = false;
                int recordsUpdated = 0;

                System.Threading.Tasks.Task currentTask = System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                    {
                        // The do-while saves the current record before the first MoveNext, so the
                        // record current after loading is always processed. Cancellation is
                        // checked only after each save.
                        do
                        {
                            try
                            {
                                doc.Save();
                                // Counts records whose Save did not throw; Save's return value is
                                // not examined.
                                recordsUpdated++;

                                if (WaitController<FrmProgressBar>.Progress != null)
                                {
                                    WaitController<FrmProgressBar>.Progress.Report(new ProgressEventArgs());
                                }
                            }
                            catch (Exception ex)
                            {
                                ApplicationObjects.Logger.LogException(ex, false);
                                // A failure is logged and flagged, but the loop keeps going, so
                                // one bad record does not stop the remaining ones.
                                errorOccurred = true;

                            }
                        } while (doc.MoveNext("Tbl_P_Student") && !isCancelled);
                    }));

                //wait for it to run for 5 seconds before we display the wait screen forms.
                currentTask.Wait(5000);

                //If the processing is still running, setup the progress to be displayed
                if (currentTask.Status == System.Threading.Tasks.TaskStatus.Running)
                {
                    using (FrmProgressBar frm = new FrmProgressBar(true, ApplicationObjects.DataDictionary.GetText("P.L.CalculateUserFormulaMenu(1)")))
                    {
                        //Hook the cancel button.
                        frm.Cancelled += ((sr, ea) =>
                        {
                            isCancelled = true;
                        });

                        //Setup the progress bar
                        frm.SetProgressRange(recordsUpdated, recordsLoaded, FrmProgressBar.AnimationType.Marquee);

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
                
                //Report Errors
                if (errorOccurred)
                {
                    // Any error shows the general error message instead of the count, even when
                    // most records were saved.
                    ApplicationObjects.DataDictionary.MessageBox("*.M.GeneralError", MessageBoxButtons.OK, MessageBoxIcon.None);
                    return;
                }

                if(recordsUpdated == 0)
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
                    return;
                }
                //Report number of records processed
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_SAVED(1)", recordsUpdated);
                return;
            }
            // Reached only when LoadStudents returned 0.
            ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
        }
        #endregion
    }
}
