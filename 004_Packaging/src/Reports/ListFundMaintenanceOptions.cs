/*
 * Fund maintenance report option with no settings: single, multiple, selection-criteria and SSN
 * modes are all off, no options panel is supplied, validation always passes, and the title comes
 * from the data dictionary. Run builds a ListFundMaintenanceCtrl, sends its ReportError events to
 * the inherited Report_Error handler, and passes the engine to OutputReport only when generation
 * succeeds and a report exists.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Windows.Forms;

    public class ListFundMaintenanceOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Always returns true, even when GenerateReport fails; failures surface through the
        /// ReportError subscription.
        /// </summary>
        public bool Run()
        {
            ListFundMaintenanceCtrl ctrl = new ListFundMaintenanceCtrl();
            ctrl.ReportName = this.Name;
            ctrl.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Report_Error);
            if (ctrl.GenerateReport())
            {
                IReportEngine report = ctrl.Report;
                if (report != null)
                {
                    this.OutputReport(report);
                }
            }
            return true;
        }
        public ListFundMaintenanceOptions()
        {
        }

        public bool AllowMultiple =>
            false;

        public bool AllowSelectionCriteria =>
            false;

        public bool AllowSingle =>
            false;

        public bool AllowSSN =>
            false;

        public string Name
        {
            get => 
                ApplicationObjects.DataDictionary.GetText("P.L.ListFundMaintenance");
            // Assignments are discarded, so the name always follows the data dictionary text.
            set
            {
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions =>
            PrintingEnum.PrinterOutputOptions.All;

        public bool BuildSSNFile() => 
            false;

        public UserControl GetInterface() => 
            null;

        public void OnSingleMultipleChange(bool issingle)
        {
        }

        public void ShowSelectionCriteria()
        {
        }

        public bool ValidateOptions() => 
            true;

        public bool ValidateSSNFile(string filename) => 
            true;
    }
}
