using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// The application errors import: prints the Application Errors Edit Report from an application errors file.
    /// </summary>
    public class AppErrorsImport : AppsImportBase
    {
        /// <summary>
        /// Creates the import
        /// </summary>
        public AppErrorsImport()
        {
            // MessageClass selects the default file row in tbl_A_Filenames and the class the file
            // is archived under.
            MessageClass = "APPERRORS";
        }

        /// <summary>
        /// Name of the import
        /// </summary>
        public override string Name => ApplicationObjects.DataDictionary.GetText("A.L.APPERRORSIMPORT");

        /// <summary>
        /// The import has no options of its own
        /// </summary>
        /// <returns>null</returns>
        public override UserControl GetInterface()
        {
            return null;
        }

        /// <summary>
        /// Checks that every line of the file is an application errors record
        /// </summary>
        /// <param name="filename">The file</param>
        /// <returns>True if the file can be imported</returns>
        public override bool VerifyFile(string filename)
        {
            // A file with no records is refused, as is one with a line that fits no layout.
            return FitsRecordLayouts(filename, typeof(AppErrorsImportRL));
        }

        /// <summary>
        /// Creates the controller of the import
        /// </summary>
        /// <returns>The controller</returns>
        protected override ImportControllerBase CreateController()
        {
            return new AppErrorsImportCtl();
        }

        /// <summary>
        /// Adds the total to the edit report
        /// </summary>
        /// <param name="controller">The controller that ran the import</param>
        /// <returns>The report, or null when none was started</returns>
        protected override IReportEngine FinishReport(ImportControllerBase controller)
        {
            PrintAppErrorsImportWorker worker = controller.GetWorker((int)ImportStatus.Staged) as PrintAppErrorsImportWorker;
            // Another worker type, or no report started, means there is nothing to print, preview
            // or save.
            if (worker?.Report == null)
            {
                return null;
            }

            // The summary goes in after the import has ended, so its totals cover every record
            // read.
            worker.PrintSummary(controller);
            return worker.Report;
        }
    }
}
