using System;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Options of a user-defined letter (a tbl_A_ReportText row of TYPE USRDEF): a letter per student with the
    /// letter's text, opened by a greeting when the letter asks for one. Offered by Global and, through coordination,
    /// by the other modules.
    /// </summary>
    public class UserDefinedLetterOptions : StudentReportOptionBase, IReportOptions, IVisualComponent
    {
        /// <summary>
        /// The name of the module offering the letter.
        /// </summary>
        private string moduleName;

        /// <summary>
        /// The title of the letter.
        /// </summary>
        private string title;

        /// <summary>
        /// The text of the letter.
        /// </summary>
        private string text;

        /// <summary>
        /// Whether the letter opens with a greeting.
        /// </summary>
        private bool greeting;

        /// <summary>
        /// Whether the greeting names the student in full (else by first name).
        /// </summary>
        private bool nameType;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedLetterOptions"/> class.
        /// </summary>
        /// <param name="modulename">The name of the module offering the letter.</param>
        /// <param name="title">The title of the letter.</param>
        /// <param name="text">The text of the letter.</param>
        /// <param name="greeting">True if the letter opens with a greeting.</param>
        /// <param name="nametype">True if the greeting names the student in full, false for the first name.</param>
        /// <param name="query">The query of the module, used for selection criteria.</param>
        public UserDefinedLetterOptions(string modulename, string title, string text, bool greeting, bool nametype, QueryBase query)
            : base(query)
        {
            this.moduleName = modulename;
            this.title = title;
            this.text = text;
            this.greeting = greeting;
            this.nameType = nametype;
        }

        /// <summary>
        /// Gets the name of the report: the title of the letter.
        /// </summary>
        public string Name
        {
            get { return this.title; }
        }

        /// <summary>
        /// Runs the report.
        /// </summary>
        /// <returns>True: the report was run.</returns>
        public bool Run()
        {
            UserDefinedLetterCtrl ctrl = new UserDefinedLetterCtrl();

            ctrl.ReportName = string.IsNullOrEmpty(this.moduleName) ? this.title : string.Format("{0} - {1}", this.moduleName, this.title);
            ctrl.LetterText = this.text;
            ctrl.Greeting = this.greeting;
            ctrl.NameType = this.nameType;
            ctrl.IsSingle = this.IsSingle;
            ctrl.SSN = this.UserInterface.SSN;
            ctrl.SortOrder = this.IsSingle ? string.Empty : this.UserInterface.SortOrder;
            ctrl.Filter = this.IsSingle ? null : this.Filter;
            ctrl.Query = this.Query;
            ctrl.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Report_Error);
            ctrl.OutputTo = this.OutputTo;
            ctrl.ReportPassword = this.ReportPassword;

            if (ctrl.GenerateReport() && ctrl.Report != null)
            {
                this.OutputReport(ctrl.Report);
            }

            return true;
        }
    }
}
