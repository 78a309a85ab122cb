using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// The ISIR import: reads an ISIR file (a query header, then ISIR data records) into the demographic and ISIR tables
    /// and prints the ISIR Data Import Edit Report, with the demographic compare when asked for.
    /// </summary>
    public class ISIRDataImport : AppsImportBase
    {
        private ISIRDataImportUI userInterface;

        /// <summary>
        /// Creates the import
        /// </summary>
        public ISIRDataImport()
        {
            MessageClass = "ISIR";
        }

        /// <summary>
        /// Name of the import
        /// </summary>
        public override string Name => ApplicationObjects.DataDictionary.GetText("A.L.ISIRDATAREPORT");

        /// <summary>
        /// The options of the ISIR import
        /// </summary>
        /// <returns>The options control</returns>
        public override UserControl GetInterface()
        {
            // A disposed control cannot be shown again, so a new one is made, and its check boxes
            // go back to the designer defaults. Otherwise the same instance is returned, which
            // keeps the user's choices.
            if (userInterface == null || userInterface.IsDisposed)
            {
                userInterface = new ISIRDataImportUI();
            }

            return userInterface;
        }

        /// <summary>
        /// Checks that every line of the file is an ISIR record
        /// </summary>
        /// <param name="filename">The file</param>
        /// <returns>True if the file can be imported</returns>
        public override bool VerifyFile(string filename)
        {
            return FitsRecordLayouts(filename, typeof(ISIRQueryHeaderRL), typeof(ISIRDataRL));
        }

        /// <summary>
        /// Creates the ISIR controller with the options chosen
        /// </summary>
        /// <returns>The controller</returns>
        protected override ImportControllerBase CreateController()
        {
            // The options are read from the same cached control the user set, so this cast always
            // holds.
            ISIRDataImportUI options = (ISIRDataImportUI)GetInterface();
            ISIRDataCtl controller = new ISIRDataCtl();
            controller.PromptForDups = options.PromptForDuplicates;
            controller.ImportNSLDSData = options.ImportNSLDSData;
            controller.CompareWithDemo = options.CompareWithDemo;
            controller.UpdateDemo = options.UpdateDemo;
            controller.IdentifyActivatedTransactions = options.IdentifyActivatedTransactions;
            controller.IdentifyISIRsWithExistingPkgDlPellTEACHRecords = options.IdentifyISIRsWithExistingPkgDlPellTEACHRecords;
            return controller;
        }

        /// <summary>
        /// Adds the totals and the demographic compare to the edit report
        /// </summary>
        /// <param name="controller">The controller that ran the import</param>
        /// <returns>The report, or null when none was started</returns>
        protected override IReportEngine FinishReport(ImportControllerBase controller)
        {
            // Only the worker registered for the Staged status prints the edit report. If that
            // worker is missing or is not a PrintRecordWorker, or if no report was started,
            // nothing is added and null is returned.
            PrintRecordWorker worker = controller.GetWorker((int)ImportStatus.Staged) as PrintRecordWorker;
            if (worker?.Report == null)
            {
                return null;
            }

            // The totals go in before the demographic compare.
            worker.PrintSummary(controller);
            worker.PrintDemoCompareActiveTransactions(controller);
            return worker.Report;
        }
    }
}
