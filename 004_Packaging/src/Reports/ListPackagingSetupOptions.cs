/*
 * Offers a report that needs no user input. Every Allow flag is false, GetInterface returns null
 * and ValidateOptions always passes, so Run is the only member that does any work. Run builds a
 * ListPackagingSetupCtrl and gives it the localized report name and the inherited Report_Error
 * handler. It then hands any generated report to OutputReport.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class ListPackagingSetupOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        #region Exposed Properties

        public bool AllowMultiple
        {
            get
            {
                return false;
            }
        }

        public bool AllowSelectionCriteria
        {
            get
            {
                return false;
            }
        }

        public bool AllowSingle
        {
            get
            {
                return false;
            }
        }

        public bool AllowSSN
        {
            get
            {
                return false;
            }
        }

        public string Name
        {
            get
            {
                // The title is fetched from the data dictionary by key on every read rather than
                // stored in a field.
                return ApplicationObjects.DataDictionary.GetText("P.L.ListPackagingSetup");
            }
            // Assignments are ignored, so callers cannot change the report name.
            set
            {
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get
            {
                return PrintingEnum.PrinterOutputOptions.All;
            }
        }

        #endregion

        #region Public Methods

        public bool BuildSSNFile()
        {
            return false;
        }

        public UserControl GetInterface()
        {
            return null;
        }

        public void OnSingleMultipleChange(bool issingle)
        {
        }

        /// <summary>
        /// Returns true even when generation fails or produces no report; error text raised by the
        /// control goes to the Report_Error subscription.
        /// </summary>
        public bool Run()
        {
            ListPackagingSetupCtrl Report = new ListPackagingSetupCtrl();

            Report.ReportName = Name;
            Report.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(Report_Error);

            // Output happens only when GenerateReport succeeds and a report object exists;
            // otherwise nothing is printed.
            if (Report.GenerateReport() && Report.Report != null)
                OutputReport(Report.Report);

            return true;
        }

        public void ShowSelectionCriteria()
        {
        }

        public bool ValidateOptions()
        {
            return true;
        }

        public bool ValidateSSNFile(string filename)
        {
            return true;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only defers to the base class; this type holds no disposable members of its own.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion
    }
}
