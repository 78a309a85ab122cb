/*
 * Describes the query list report to the report framework: it runs for a single selection, uses no
 * SSN file or selection criteria, and can print to printer, file or screen. GetInterface creates
 * the options control on first use, and ValidateOptions asks that control to check its input. Run
 * passes the control's QuerySystem choice to a ListQueryManagementCtrl and sends the finished
 * report to output.
 */
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    public class ListQueryManagementOptions : GlobalReportOptionBase, IReportOptions, IVisualComponent
    {
        private ListQueryManagementUI userInterface;

        #region IReportOption Members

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
            get
            {
                return ApplicationObjects.DataDictionary.GetText("*.L.ListQueryManagement");
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get
            {
                return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Screen;
            }
        }

        public bool BuildSSNFile()
        {
            return false;
        }

        /// <summary>
        /// The control is created on the first call and reused afterwards; Run and ValidateOptions
        /// work with this same instance.
        /// </summary>
        public UserControl GetInterface()
        {
            if (userInterface == null)
                userInterface = new ListQueryManagementUI();
            return userInterface;
        }

        public void OnSingleMultipleChange(bool issingle)
        {
        }

        /// <summary>
        /// GetInterface must have run first, because userInterface is read here without a null
        /// check. Returns true whether or not the report was generated; OutputReport is reached
        /// only when GenerateReport succeeds and a report engine exists.
        /// </summary>
        public bool Run()
        {
            ListQueryManagementCtrl controller = new ListQueryManagementCtrl();
            controller.ReportName = this.Name;
            controller.QuerySystem = userInterface.QuerySystem;
            controller.ReportError += Report_Error;
            if (controller.GenerateReport())
            {
                var reportEngine = controller.Report;
                if (reportEngine != null)
                {
                    OutputReport(reportEngine);
                }
            }

            return true;
        }
        public void ShowSelectionCriteria()
        {
        }

        /// <summary>
        /// Returns false until GetInterface has created the control.
        /// </summary>
        public bool ValidateOptions()
        {
            if (userInterface == null)
                return false;
            return userInterface.IsValid();
        }

        public bool ValidateSSNFile(string filename)
        {
            return true;
        }
        #endregion
        #region IDisposable Support

        /// <summary>
        /// The control is disposed only on an explicit Dispose and only while not already disposed,
        /// and the field is cleared so later calls skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!DisposedValue)
            {
                if (disposing)
                {
                    if (userInterface != null && !userInterface.IsDisposed)
                    {
                        userInterface.Dispose();
                        userInterface = null;
                    }
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
