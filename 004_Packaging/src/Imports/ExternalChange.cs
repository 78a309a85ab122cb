/*
 * Runs the external change import, which has no options screen. Run creates a fresh
 * ExternalChangeCtl and a progress bar titled with the import's name, then hands over to the base
 * class. VerifyFile accepts a file whose length fits the ExternalChangeRL layout. The edit report
 * comes from the print worker the controller registers under ID 999.
 */
using System.IO;
using WinForms = System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public class ExternalChange : PackagingImportBase<ExternalChangeCtl, WinForms.UserControl>, IImportOptions, IVisualComponent
    {
        #region IImportOptions Members

        public string DefaultFileName
        {
            get
            {
                return GetDefaultImportFile();
            }
        }

        #endregion IImportOptions Members

        #region IVisualComponent Members

        /// <summary>
        /// a friendly name for the import
        /// </summary>
        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("P.L.EXTERNALCHANGE");
            }
            set
            {
                // Ignored
            }
        }

        /// <summary>
        /// This import has no user interface, so no instance is returned.
        /// </summary>
        public WinForms.UserControl GetInterface()
        {
            // With no control returned, there are no options to collect before Run.
            return null;
        }

        #endregion IVisualComponent Members

        public ExternalChange()
        {
            this.MessageClass = "ExternalChange";
        }

        public override bool Run()
        {
            this.ImportController = new ExternalChangeCtl();
            this.ProgressBar = new FrmProgressBar(true, this.Name);
            return base.Run();
        }

        public override bool VerifyFile(string filename)
        {
            int recLen = 0;
            int numRecs = 0;
            // Only the file length is checked; the record length and record count outputs are
            // discarded.
            return Genlib.ValidateToRecordLayout(typeof(ExternalChangeRL), new FileInfo(filename).Length, out recLen, out numRecs);
        }

        protected override IReportEngine GetReportEngine()
        {
            IReportEngine report = null;
            // Null when the controller has no worker 999, for example when StartImport rejected
            // the file and never added the print worker.
            var worker = this.ImportController.GetWorker(999);
            if (worker != null)
                report = (worker as PrintRecordWorker).Report;
            return report;
        }
    }
}
