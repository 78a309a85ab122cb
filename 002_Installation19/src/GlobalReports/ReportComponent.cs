using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// The Reports component of the Global module: the print screen listing the global reports.
    /// </summary>
    public class ReportComponent : IPrint
    {
        private PrintStandardInterface userInterface;
        private bool disposedValue;

        /// <summary>
        /// Emitted when the selection criteria of the current report can or can't be given.
        /// </summary>
        public event EventHandler<SelectionCritieraEnableEventArgs> EnableSelectionCriteria;

        /// <summary>
        /// Gets the icon: the component has none.
        /// </summary>
        public Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the name of the component: the module's name.
        /// </summary>
        public string Name
        {
            get { return GlobalModule.Instance.Name; }
        }

        /// <summary>
        /// Gets or sets the name of the report selected first.
        /// </summary>
        public string DefaultReport { get; set; }

        /// <summary>
        /// Active state changed: the component may always change state.
        /// </summary>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        /// <summary>
        /// Shows the help of the global reports.
        /// </summary>
        public void DisplayHelp()
        {
            Genlib.ShowHelp(this.GetInterface(), GlobalModule.Instance.IdentityCode);
        }

        /// <summary>
        /// The global reports the user may print: document tracking letters, the query list, the list of tracked
        /// documents by student, the student summary and the user-defined letters of Global, the last two behind their roles.
        /// </summary>
        /// <returns>The reports.</returns>
        public List<IReportOptions> GetAvailableReports()
        {
            List<IReportOptions> options = new List<IReportOptions>();

            options.Add(new DocumentTrackingLetterOptions());
            options.Add(new ListDocTrackingByStudentOptions());
            options.Add(new ListQueryManagementOptions());

            if (Thread.CurrentPrincipal.IsInRole("Global_PRINT_Student Summary"))
            {
                options.Add(new StudentSummaryOptions(GlobalModule.Instance.IdentityCode, new GlobalQuery()));
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PRINT_User-Defined Letters"))
            {
                foreach (DataRowView dr in GetUserDefinedLetterData(GlobalModule.Instance.IdentityCode).DefaultView)
                {
                    options.Add(new UserDefinedLetterOptions(GlobalModule.Instance.Name, dr["UserDefinedTitle"].ToString(),
                        dr["UserDefinedText"].ToString(), Convert.ToBoolean(dr["Greeting"]), Convert.ToBoolean(dr["NameType"]), new GlobalQuery()));
                }
            }

            return options;
        }

        /// <summary>
        /// The print screen of the component.
        /// </summary>
        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.userInterface = new PrintStandardInterface(this.GetAvailableReports().ToArray(), GlobalModule.Instance.IdentityCode, this.DefaultReport);
                this.userInterface.EnableSelectionCriteria += this.OnEnableSelectionCriteria;
            }

            return this.userInterface;
        }

        /// <summary>
        /// Runs the report selected.
        /// </summary>
        /// <returns>True if the report ran.</returns>
        public bool Run()
        {
            return ((PrintStandardInterface)this.GetInterface()).RunCurrentReport();
        }

        /// <summary>
        /// Shows the selection criteria of the report selected.
        /// </summary>
        public void ShowSelectionCritiera()
        {
            ((PrintStandardInterface)this.GetInterface()).ShowSelectionCritiera();
        }

        /// <summary>
        /// Releases the print screen.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The user-defined letters of a module: the tbl_A_ReportText rows of TYPE USRDEF of the module or of all
        /// modules, by title.
        /// </summary>
        /// <param name="module">The identity code of the module.</param>
        /// <returns>The letters (SYSTEM, UserDefinedText, UserDefinedTitle, Greeting, NameType).</returns>
        internal static DataTable GetUserDefinedLetterData(string module)
        {
            DataTable workData = new DataTable("tbl_A_ReportText");
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = ApplicationObjects.SchoolDatabase.CreateCommand(
                        "SELECT [SYSTEM], [UserDefinedText], [UserDefinedTitle], [Greeting], [NameType] FROM tbl_A_ReportText WHERE ([SYSTEM] = ? OR [SYSTEM] = '*') and [TYPE] = 'USRDEF'",
                        conn))
                    {
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", module));
                        workData.Load(cmd.ExecuteReader(), LoadOption.OverwriteChanges);
                        workData.DefaultView.Sort = "UserDefinedTitle";
                    }
                }
            }
            catch (DbException ex)
            {
                ApplicationObjects.Logger?.LogException(ex);
            }

            return workData;
        }

        /// <summary>
        /// Releases the print screen.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing && this.userInterface != null)
                {
                    this.userInterface.Dispose();
                }

                this.disposedValue = true;
            }
        }

        private void OnEnableSelectionCriteria(object sender, SelectionCritieraEnableEventArgs e)
        {
            this.EnableSelectionCriteria?.Invoke(this, e);
        }
    }
}
