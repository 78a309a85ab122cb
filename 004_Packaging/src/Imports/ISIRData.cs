/*
 * Runs the packaging ISIR data import with its options screen. AllowImportFrom and AllowArchive
 * are both false, and there is no default file name. Run creates a fresh ISIRDataCTL only when the
 * screen's ValidateAYP check passes. It copies the screen's query data, budget and print-list
 * choices and the trimmed AYP text onto that controller. The report comes from the controller's
 * print worker under ID 999.
 */
using System;
using WinForms = System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public class ISIRData : PackagingImportBase<ISIRDataCTL, ISIRDataUI>, IImportOptions, IVisualComponent
    {
        public override bool AllowImportFrom
        {
            get
            {
                return false;
            }
        }

        public override bool AllowArchive
        {
            get
            {
                return false;
            }
        }

        public string DefaultFileName   
        {
            get
            {
                return string.Empty;
            }
        }

        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("P.L.IMPORTPACKAGINGISIRDATA");
            }
            set
            {
                // Ignored
            }
        }

        public WinForms.UserControl GetInterface()
        {
            // The screen is created once and kept. Run reads UserInterface directly, so
            // GetInterface must have been called before Run.
            if (this.UserInterface == null)
                this.UserInterface = new ISIRDataUI();
            return this.UserInterface;
        }

        public override bool Run()
        {
            // A failed check returns false without creating a controller or a progress bar.
            if (this.UserInterface.ValidateAYP())
            {
                this.ImportController = new ISIRDataCTL();
                this.ImportController.QueryData = this.UserInterface.QueryData;
                this.ImportController.AddBudget = this.UserInterface.checkBoxAddBudget.Checked;
                this.ImportController.PrintList = this.UserInterface.checkBoxPrintList.Checked;
                this.ImportController.AYP = this.UserInterface.gEditBoxButtonAYP.Text.Trim();

                this.ProgressBar = new FrmProgressBar(true, this.Name);
                return base.Run();
            }

            return false;
        }

        protected override IReportEngine GetReportEngine()
        {
            IReportEngine report = null;
            var worker = this.ImportController.GetWorker(999);
            if (worker != null)
                report = (worker as ISIRDataPrintRecordWorker).Report;
            return report;
        }

        /// <summary>
        /// The empty body means the base class's stream setup is not run for this import.
        /// </summary>
        protected override void InitImportStream()
        {
            // Do nothing to keep the user interface hidden
        }
    }
}
