/*
 * Supplies the options for the fund-code student listing. A lazily created
 * ListStudentsByFundCodeUI gathers report type, sort order and fund code, and
 * ShowSelectionCriteria can set a student filter and query title. Run copies these into a
 * ListStudentsByFundCodeCtrl and outputs any report it generates. GetInterface must have created
 * the UI before Run, because Run reads it directly; until then ValidateOptions returns false.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class ListStudentsByFundCodeOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        /// <summary>
        /// Created on the first GetInterface call and released in Dispose.
        /// </summary>
        private ListStudentsByFundCodeUI userInterface;
        /// <summary>
        /// Title of the last confirmed selection query. It stays empty until a selection is
        /// confirmed and is passed to the report header.
        /// </summary>
        private string queryTitle = string.Empty;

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
                // The only Allow flag that is true, covering the student filter chosen in
                // ShowSelectionCriteria.
                return true;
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
                return ApplicationObjects.DataDictionary.GetText("P.L.ListStudentsByFundCode");
            }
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

        /// <summary>
        /// Null until a selection is confirmed; a null filter makes the report skip merging.
        /// </summary>
        public System.Data.DataTable Filter { get; protected set; }

        #endregion

        #region Public Methods

        public bool BuildSSNFile()
        {
            return false;
        }

        public UserControl GetInterface()
        {
            // Later calls return the same instance, so values entered earlier are kept.
            if (userInterface == null)
                userInterface = new ListStudentsByFundCodeUI();

            return userInterface;
        }

        public void OnSingleMultipleChange(bool issingle)
        {
        }

        public bool Run()
        {
            ListStudentsByFundCodeCtrl Report = new ListStudentsByFundCodeCtrl();

            Report.ReportName = Name;
            Report.ReportType = userInterface.ReportType;
            Report.SortOrder = userInterface.SortOrder;
            Report.FundCode = userInterface.FundCode;
            // A null Filter replaces the control's empty default, so QueryData skips the merge.
            Report.Filter = this.Filter;
            Report.QueryTitle = queryTitle;
            Report.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(Report_Error);

            if (Report.GenerateReport() && Report.Report != null)
                OutputReport(Report.Report);

            // Returns true whatever GenerateReport returned.
            return true;
        }

        public void ShowSelectionCriteria()
        {
            PackagingQuery Query = new PackagingQuery();
            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(Query,
                PackagingQuery.RecordType.StudentType, true))
            {
                frm.AllowSelectRecords = false;
                // If the dialog is cancelled, the previous Filter and title stay unchanged.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = frm.SelectedRecords;
                    queryTitle = frm.QueryTitle;
                    // When the form returns no records but names a query, that query is run for
                    // student records to build the filter.
                    if (this.Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
                        this.Filter = Query.RunQuery(frm.QueryTitle, PackagingQuery.RecordType.StudentType, true);
                }
            }

        }

        public bool ValidateOptions()
        {
            if (userInterface == null)
            {
                return false;
            }

            // Once the UI exists, validity is decided by its own check.
            return userInterface.IsValid();
        }

        public bool ValidateSSNFile(string filename)
        {
            // Always false, consistent with AllowSSN and BuildSSNFile returning false.
            return false;
        }

        #endregion

        #region Event Handlers

        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<System.Data.DataTable> e)
        {
        }

        #endregion

        #region Constructors

        protected override void Dispose(bool disposing)
        {
            // DisposedValue stops the UI from being disposed twice; the base call still runs every
            // time.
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
