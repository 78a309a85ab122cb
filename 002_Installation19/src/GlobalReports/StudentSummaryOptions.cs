using System;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Options of the student summary: demographics, ISIR and EFC, packaged funds, Direct Loan, Pell and TEACH
    /// disbursements of each student. Offered by Global and, through coordination, by the other modules.
    /// </summary>
    public class StudentSummaryOptions : StudentReportOptionBase, IReportOptions, IVisualComponent
    {
        /// <summary>
        /// The identity code of the module offering the report.
        /// </summary>
        private string moduleIdentity;

        /// <summary>
        /// Initializes a new instance of the <see cref="StudentSummaryOptions"/> class.
        /// </summary>
        /// <param name="moduleidentity">The identity code of the module offering the report.</param>
        /// <param name="query">The query of that module, used for selection criteria.</param>
        public StudentSummaryOptions(string moduleidentity, QueryBase query)
            : base(query)
        {
            // Passed to the report control as Module, so the report is run on behalf of the module
            // that offered it.
            this.moduleIdentity = moduleidentity;
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("B.L.StudentSummary"); }
        }

        /// <summary>
        /// Runs the report.
        /// </summary>
        /// <returns>True: the report was run.</returns>
        public bool Run()
        {
            StudentSummaryCtrl ctrl = new StudentSummaryCtrl();

            ctrl.ReportName = this.Name;
            ctrl.IsSingle = this.IsSingle;
            ctrl.SSN = this.UserInterface.SSN;
            // A single-student run is selected by SSN alone, so sort order and filter are cleared
            // rather than taken from the options.
            ctrl.SortOrder = this.IsSingle ? string.Empty : this.UserInterface.SortOrder;
            ctrl.Filter = this.IsSingle ? null : this.Filter;
            ctrl.Module = this.moduleIdentity;
            ctrl.Query = this.Query;
            // Errors raised while the report is generated are routed to this options object's
            // Report_Error handler.
            ctrl.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Report_Error);
            ctrl.OutputTo = this.OutputTo;
            ctrl.ReportPassword = this.ReportPassword;

            // The report is output only when generation succeeded and produced a report object;
            // otherwise nothing is shown here.
            if (ctrl.GenerateReport() && ctrl.Report != null)
            {
                this.OutputReport(ctrl.Report);
            }

            return true;
        }
    }
}
