/*
 * Exposes the measurement-tools funds report to the report options framework as a single-run
 * report with no selection criteria or SSN file. Its option panel is a MeasurementToolsFundsUI
 * created on first request. Run builds a MeasurementToolsFundsCtrl from the panel's fund code,
 * generates it and sends any produced report to output.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class MeasurementToolsFundsOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        #region Private Variables

        private MeasurementToolsFundsUI userInterface;

        #endregion

        #region IReportOptions Members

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
            get { return ApplicationObjects.DataDictionary.GetText("P.L.MeasurementToolsFunds"); }
            set { }
        }

        public void OnSingleMultipleChange(bool issingle)
        { }

        /// <summary>
        /// Creates the panel once and returns the same instance until Dispose releases it.
        /// </summary>
        public System.Windows.Forms.UserControl GetInterface()
        {
            if(userInterface == null)
            {
                userInterface = new MeasurementToolsFundsUI();
            }

            return userInterface;
        }

        public void ShowSelectionCriteria()
        { }

        public bool ValidateOptions()
        {
            return true;
        }

        public bool ValidateSSNFile(string filename)
        {
            return true;
        }

        public bool BuildSSNFile()
        {
            return true;
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            // The combined flags let the report go to printer, file or screen.
            get { return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Screen; }
        }

        /// <summary>
        /// Reads FundCode from the panel, so GetInterface must have been called first. Control
        /// errors are routed to Report_Error. Output happens only when GenerateReport returns true
        /// and a report exists, and the method returns true either way.
        /// </summary>
        public bool Run()
        {
            MeasurementToolsFundsCtrl packagingReport;

            packagingReport = new MeasurementToolsFundsCtrl();
            packagingReport.ReportName = Name;
            packagingReport.FundCode = userInterface.FundCode;
            packagingReport.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(Report_Error);

            if(packagingReport.GenerateReport())
            {
                if(packagingReport.Report != null)
                {
                    OutputReport(packagingReport.Report);
                }
            }

            return true;
        }
        #endregion

        #region IDisposable Implementation
        /// <summary>
        /// Disposes the panel only on an explicit dispose while it is still live, then clears the
        /// reference so a later GetInterface builds a new one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(!DisposedValue
                && disposing
                && userInterface != null
                && !userInterface.IsDisposed)
            {
                userInterface.Dispose();
                userInterface = null;
            }

            base.Dispose(disposing);
        }
        #endregion

    }
}
