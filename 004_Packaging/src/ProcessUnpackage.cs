/*
 * Runs the batch unpackage action on students picked in a dialog and reports how many were
 * unpackaged. The menu click opens the batch dialog in unpackage mode and passes the selection to
 * Unpackage. Unpackage adds an Unpackaged flag column and processes the visible rows on a
 * background task through one shared batch-mode domain. It stores the result of the algorithm's
 * UnPackage in each row. Unlike packaging and repackaging, the summary offers no printed report.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging.Process;
using DradaVia.ED.Gov.Packaging.ProblemDomain;
using DradaVia.ED.Gov.Packaging.Reports;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Represents the "Unpackage" menu option on the Process RDM menu.
    /// </summary>
    class ProcessUnpackage : IMenuItem
    {
        public bool IsSeperator
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Places the item under the Process menu; both labels come from the data dictionary each
        /// time this is read.
        /// </summary>
        public string[] MenuPath
        {
            get
            {
                return new string[] { ApplicationObjects.DataDictionary.GetText("*.L.ProcessMENU"), ApplicationObjects.DataDictionary.GetText("P.L.Unpackage[...]") };
            }
        }

        #region Public Methods
        /// <summary>
        /// Hooks the click handler and gives the accessible description and the tooltip the same
        /// dictionary text.
        /// </summary>
        public void Initialize(ToolStripMenuItem menuitem)
        {
            menuitem.Click += Perform_Unpackage;
            menuitem.AccessibleDescription = menuitem.ToolTipText = ApplicationObjects.DataDictionary.GetText("P.L.Unpackage(2)");
        }

        /// <summary>
        /// Unpackages the specified students
        /// </summary>
        /// <param name="students"></param>
        public bool Unpackage(DataTable students)
        {
            #region Declarations
            bool isOk = false;
            bool hasErrors = false;
            bool isCancelled = false;
            int recordsProcessed = 0;

            PackageAlgorithm alg = null;
            #endregion

            #region Add Unpackaged Column
            // Starts every row at false, so rows that are not loaded, throw, or are skipped after
            // a cancel are not counted as unpackaged. The Add call throws if the table already
            // holds an "Unpackaged" column.
            var unpackagedCol = new DataColumn("Unpackaged", typeof(bool));
            unpackagedCol.DefaultValue = false;
            students.Columns.Add(unpackagedCol);

            #endregion

            #region Unpackage student
            // Shared by all rows; each student is loaded into it before UnPackage runs.
            PkgDomain domain = new PkgDomain(PkgDomain.Mode.Batch);
            Task task = Task.Factory.StartNew(() =>
            {
                foreach (DataRowView drv in students.DefaultView)
                {
                    if (isCancelled)
                    {
                        return;
                    }

                    try
                    {
                        if (domain.LoadStudent((string)drv["SSNORIG"], (string)drv["NAMEID"], (string)drv["Trans"], true))
                        {
                            // The algorithm is built from the shared domain on the first
                            // successful load and is reused for every later row.
                            if (alg == null)
                            {
                                alg = new PackageAlgorithm(domain);
                            }

                            drv["Unpackaged"] = alg.UnPackage();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged, the error flag is set and the loop goes on with
                        // the next row.
                        ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.NotRecoverable);
                        hasErrors = true;
                    }

                    // Counts every attempted row and becomes the progress form's start value if
                    // that form is shown.
                    recordsProcessed++;
                    if (WaitController<FrmProgressBar>.Progress != null)
                        WaitController<FrmProgressBar>.Progress.Report(new ProgressEventArgs());
                }
            });

            // Gives the task up to five seconds; a batch done by then skips the progress form.
            task.Wait(5000);

            if (task.Status == TaskStatus.Running)
            {
                using (FrmProgressBar frmProgressBar = new FrmProgressBar(true, ApplicationObjects.DataDictionary.GetText("P.L.Unpackage(1)")))
                {
                    // A cancel takes effect at the next row check, so the current row completes
                    // and the rest stay false.
                    frmProgressBar.Cancelled += (sr, ea) => { isCancelled = true; }; //Listen for cancelled process.

                    frmProgressBar.SetProgressRange(recordsProcessed, students.DefaultView.Count, FrmProgressBar.AnimationType.Marquee);
                    WaitController<FrmProgressBar>.ShowWaitScreen(frmProgressBar);

                    frmProgressBar.HookProgress(WaitController<FrmProgressBar>.Progress);

                    WaitController<FrmProgressBar>.MinimumWait = 1;
                    // Blocks until the background loop has ended, and only then closes the wait
                    // screen.
                    task.Wait();
                    frmProgressBar.HookProgress(WaitController<FrmProgressBar>.Progress);
                    WaitController<FrmProgressBar>.CloseForm();
                }
            }
            #endregion

            #region Print Results
            // Any failure leads to the general error message only, with no count.
            if (hasErrors)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.GeneralError", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                // Counts only rows where UnPackage returned true; for example, 6 selected with 1
                // failing to load reports 5 if the rest return true. The filter stays on the
                // default view.
                students.DefaultView.RowFilter = "Unpackaged = true";
                ApplicationObjects.DataDictionary.MessageBox("P.M.StudentUnpackaged(1)", new object[] { students.DefaultView.Count }, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            #endregion

            return isOk;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Opens the batch dialog in unpackage mode and proceeds only on OK.
        /// </summary>
        private void Perform_Unpackage(object sender, EventArgs e)
        {
            using (FrmBatchPackage frmBatchPackage = new FrmBatchPackage(FrmBatchPackage.DisplayMode.Unpackage))
            {
                if (frmBatchPackage.ShowDialog() == DialogResult.OK)
                {
                    if (frmBatchPackage.Students == null || frmBatchPackage.Students.DefaultView.Count == 0)
                    {
                        // An empty or missing selection shows the unpackaged-count message with 0
                        // rather than a "none selected" message, and Unpackage is not called.
                        ApplicationObjects.DataDictionary.MessageBox("P.M.StudentUnpackaged(1)", new object[] {0}, MessageBoxButtons.OK, MessageBoxIcon.None);
                        return;
                    }

                    Unpackage(frmBatchPackage.Students);
                }
            }
        }

        #endregion
    }
}
