/*
 * Presents the record-layout report as a print option: single run only, with no multiple mode,
 * selection criteria or SSN file. Its settings control is built on first request and supplies the
 * layout code. Run builds an RLUserDefinedFormatCtrl from that code, routes its errors to
 * Report_Error and sends a generated report to output.
 */
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class RLUserDefinedFormatOptions : PackagingReportOptionBase, IReportOptions
    {
        private RLUserDefinedFormatUI userInterface;

        public bool AllowMultiple
        {
            get { return false; }
        }

        public bool AllowSelectionCriteria
        {
            get { return false; }
        }

        public bool AllowSingle
        {
            get { return true; }
        }

        public bool AllowSSN
        {
            get { return false; }
        }

        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("*.L.RLUserFormat"); }
            set { } // no writes needed
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get { return PrintingEnum.PrinterOutputOptions.All; }
        }

        public bool BuildSSNFile()
        {
            return false;
        }

        public UserControl GetInterface()
        {
            // The control is created on first request and reused; Run and ValidateOptions both
            // depend on this instance.
            if (userInterface == null)
            {
                userInterface = new RLUserDefinedFormatUI();
            }
            return userInterface;
        }

        public void OnSingleMultipleChange(bool issingle)
        {
        }

        public bool Run()
        {
            RLUserDefinedFormatCtrl report = new RLUserDefinedFormatCtrl();
            report.ReportName = Name;
            // Reads the chosen layout code from the control, so GetInterface must have been called
            // before Run.
            report.FormatCode = userInterface.FormatCode;
            report.ReportError += Report_Error;

            if (report.GenerateReport())
            {
                IReportEngine engine = report.Report;
                if (engine != null)
                    OutputReport(engine);
            }
            // Returns true whether or not a report was produced; errors are passed to the
            // ReportError handler instead.
            return true;
        }

        public void ShowSelectionCriteria()
        {
        }

        public bool ValidateOptions()
        {
            // Before the control exists there is no layout choice, so the options count as
            // invalid.
            if (userInterface == null)
            {
                return false;
            }

            return userInterface.IsValid();
        }

        public bool ValidateSSNFile(string filename)
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (!DisposedValue)
            {
                // Disposes the control only when called through Dispose and when it is not already
                // disposed, then drops the reference so that GetInterface would build a new one.
                if (disposing && userInterface != null && !userInterface.IsDisposed)
                {
                    userInterface.Dispose();
                    userInterface = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
