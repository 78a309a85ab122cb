/*
 * Option holder for the funds forecast report. It links a lazily created ListFundsForecastUI
 * panel, an optional student selection query and the ListFundsForecastCtrl that builds the report.
 * The panel supplies sort order and fund code, and ShowSelectionCriteria supplies Filter and the
 * query title. Run copies all of these into a new control before generating and outputting the
 * report. Run reads the panel directly, so GetInterface must have created it first.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Windows.Forms;

    public class ListFundsForecastOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        private ListFundsForecastUI userInterface;
        private string queryTitle = string.Empty;
        private bool isSingle = true;

        public bool AllowMultiple =>
            true;

        public bool AllowSelectionCriteria =>
            false;

        public bool AllowSingle =>
            true;

        public bool AllowSSN =>
            false;

        public string Name
        {
            get => 
                ApplicationObjects.DataDictionary.GetText("P.L.ListFundsForecast");
            set
            {
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions =>
            PrintingEnum.PrinterOutputOptions.All;

        public System.Data.DataTable Filter { get; protected set; }

        public bool BuildSSNFile() => 
            false;

        /// <summary>
        /// Creates the panel on the first call and returns the same instance afterwards; Dispose
        /// clears it, so a later call builds a new one.
        /// </summary>
        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.userInterface = new ListFundsForecastUI();
            }
            return this.userInterface;
        }

        /// <summary>
        /// Panel 1 is shown for single mode and panel 2 for multiple, and the mode is kept for
        /// ValidateOptions.
        /// </summary>
        public void OnSingleMultipleChange(bool issingle)
        {
            ((ListFundsForecastUI) this.GetInterface()).ShowPanel(issingle ? 1 : 2);
            this.isSingle = issingle;
        }

        public bool Run()
        {
            ListFundsForecastCtrl ctrl = new ListFundsForecastCtrl {
                ReportName = this.Name,
                SortOrder = this.userInterface.SortOrder,
                FundCode = this.userInterface.FundCode,
                Filter = this.Filter,
                QueryTitle = this.queryTitle
            };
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

        public void ShowSelectionCriteria()
        {
            PackagingQuery query = new PackagingQuery();
            // Selection is restricted to student records, and the dialog is disposed when the
            // block ends.
            using (FrmSelectionCriteria criteria = new FrmSelectionCriteria(query, QueryBase.RecordType.Student, true))
            {
                criteria.AllowSelectRecords = false;
                if (criteria.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = criteria.SelectedRecords;
                    this.queryTitle = criteria.QueryTitle;
                    // When the dialog returns no selected table but names a query, that query is
                    // run to produce the filter rows.
                    if ((this.Filter == null) && !string.IsNullOrEmpty(criteria.QueryTitle))
                    {
                        this.Filter = query.RunQuery(criteria.QueryTitle, QueryBase.RecordType.Student, true);
                    }
                }
            }
        }

        public bool ValidateOptions()
        {
            bool isValid = true;
            // Only single mode checks the panel, and a panel that was never created counts as
            // invalid; multiple mode always passes.
            if (this.isSingle)
            {
                isValid = this.userInterface?.IsValid() ?? false;
            }
            return isValid;
        }

        public bool ValidateSSNFile(string filename) => 
            false;

        protected override void Dispose(bool disposing)
        {
            if (!this.DisposedValue)
            {
                // The panel is disposed only during an explicit dispose, and only when not already
                // disposed.
                if (disposing && ((this.userInterface != null) && !this.userInterface.IsDisposed))
                {
                    this.userInterface.Dispose();
                    this.userInterface = null;
                }
            }
            base.Dispose(disposing);
        }

        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<System.Data.DataTable> e)
        {
        }
    }
}
