/*
 * Runs the batch package action on students picked in a dialog, then reports how many were
 * packaged and offers to print them. The menu click opens the batch dialog and passes a non-empty
 * selection to Package. Package adds a Packaged flag column, loads each visible row into one
 * shared batch-mode domain on a background task and stores the algorithm's result in that row. The
 * calling thread waits up to five seconds and shows a cancellable progress form only if the task
 * is still running. It then filters the table on the flag to count and report the results.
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
    /// Represents the "Package" menu option on the Process RDM menu.
    /// </summary>
    class ProcessPackage : IMenuItem
    {
        public bool IsSeperator
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Two levels: the Process menu text, then this item's label, both read from the data
        /// dictionary each time the property is read.
        /// </summary>
        public string[] MenuPath
        {
            get
            {
                return new string[] { ApplicationObjects.DataDictionary.GetText("*.L.ProcessMENU"), ApplicationObjects.DataDictionary.GetText("P.L.Package[...]") };
            }
        }

        #region Public Methods

        /// <summary>
        /// Hooks the click handler and uses one dictionary text for both the tooltip and the
        /// accessible description.
        /// </summary>
        public void Initialize(ToolStripMenuItem menuitem)
        {
            menuitem.Click += Perform_Package;
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("P.L.Package(2)");
        }

        /// <summary>
        /// Packages the specified students
        /// </summary>
        /// <param name="students"></param>
        public bool Package(DataTable students)
        {
            #region Declarations
            bool isOk = false;
            bool hasErrors = false;
            bool isCancelled = false;
            int recordsProcessed = 0;

            PackageAlgorithm alg = null;
            #endregion

            #region Add Packaged Column
            // Every row starts as false, so rows that fail to load, throw, or are skipped after a
            // cancel count as not packaged. DataColumnCollection.Add throws if a "Packaged" column
            // already exists, so the same table cannot be passed in twice.
            var packagedCol = new DataColumn("Packaged", typeof(bool));
            packagedCol.DefaultValue = false;
            students.Columns.Add(packagedCol);

            #endregion

            #region Package student
            // One domain serves every row; each row is loaded into it in turn before the algorithm
            // runs.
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
                            // Built once, on the first row that loads, around the shared domain,
                            // and then reused for every later row.
                            if (alg == null)
                            {
                                alg = new PackageAlgorithm(domain);
                            }

                            drv["Packaged"] = alg.Package();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing row is logged and marked as an error, and the loop moves on to
                        // the next row; that row's flag stays false.
                        ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.NotRecoverable);
                        hasErrors = true;
                    }

                    // Counts every row attempted, whether or not it loaded; if the progress form
                    // appears, it starts from this value.
                    recordsProcessed++;
                    if (WaitController<FrmProgressBar>.Progress != null)
                        WaitController<FrmProgressBar>.Progress.Report(new ProgressEventArgs());
                }
            });

            // Blocks the calling thread for at most five seconds, so a short batch finishes with
            // no progress form; for example, three rows done in one second never show it.
            task.Wait(5000);

            if (task.Status == TaskStatus.Running)
            {
                using (FrmProgressBar frmProgressBar = new FrmProgressBar(true, ApplicationObjects.DataDictionary.GetText("P.L.Package(1)")))
                {
                    // Cancelling only sets the flag. The task checks it before each row, so the
                    // current row completes and the rows not yet reached keep false.
                    frmProgressBar.Cancelled += (sr, ea) => { isCancelled = true; }; //Listen for cancelled process.

                    frmProgressBar.SetProgressRange(recordsProcessed, students.DefaultView.Count, FrmProgressBar.AnimationType.Marquee);
                    WaitController<FrmProgressBar>.ShowWaitScreen(frmProgressBar);

                    frmProgressBar.HookProgress(WaitController<FrmProgressBar>.Progress);

                    WaitController<FrmProgressBar>.MinimumWait = 1;
                    // Blocks until the task ends, either after the last row or at the first row
                    // check after a cancel.
                    task.Wait();
                    frmProgressBar.HookProgress(WaitController<FrmProgressBar>.Progress);
                    WaitController<FrmProgressBar>.CloseForm();
                }
            }
            #endregion

            #region Print Results
            // If any row failed, only the general error message is shown, with no count and no
            // print offer.
            if (hasErrors)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.GeneralError", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                // Leaves only rows whose algorithm result was true, so the count and the report
                // cover just those. For example, 10 selected, 2 not loaded and 1 returning false
                // gives 7. The filter stays on the table's default view after this method returns.
                students.DefaultView.RowFilter = "Packaged = true";
                ApplicationObjects.DataDictionary.MessageBox("P.M.StudentPackaged(1)", new object[] { students.DefaultView.Count }, MessageBoxButtons.OK, MessageBoxIcon.None);
                var dr = ApplicationObjects.DataDictionary.MessageBox("P.M.PrintPackageProcessedRecords", new object[] { ApplicationObjects.DataDictionary.GetText("P.L.Packaged(1)") }, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    ProcessPackageReport report = new ProcessPackageReport(ApplicationObjects.DataDictionary.GetText("P.L.Packaged(1)"), students);
                    if (report.GenerateReport())
                        report.Report.Print();
                }
            }
            #endregion

            return isOk;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Opens the batch dialog in package mode; nothing happens unless the user confirms with
        /// OK.
        /// </summary>
        private void Perform_Package(object sender, EventArgs e)
        {
            using (FrmBatchPackage frmBatchPackage = new FrmBatchPackage(FrmBatchPackage.DisplayMode.Package))
            {
                if (frmBatchPackage.ShowDialog() == DialogResult.OK)
                {
                    // A null table or an empty view stops here with a "none selected" message, so
                    // this path never hands Package an empty selection.
                    if (frmBatchPackage.Students == null || frmBatchPackage.Students.DefaultView.Count == 0)
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
                        return;
                    }

                    Package(frmBatchPackage.Students);
                }
            }
        }
        #endregion
    }
}
