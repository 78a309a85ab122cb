using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// The print screen of a Global entry tab: the global reports of the student open, for that student only.
    /// </summary>
    public class ReportComponentFromEntry : IPrint
    {
        private PrintStandardInterface userInterface;
        private EntryScreenType entryScreen;
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportComponentFromEntry"/> class.
        /// </summary>
        /// <param name="entryscreen">The entry tab printing.</param>
        public ReportComponentFromEntry(EntryScreenType entryscreen)
        {
            this.entryScreen = entryscreen;
        }

        /// <summary>
        /// Emitted when the selection criteria of the current report can or can't be given.
        /// </summary>
        public event EventHandler<SelectionCritieraEnableEventArgs> EnableSelectionCriteria;

        /// <summary>
        /// The entry tabs that print through the component.
        /// </summary>
        public enum EntryScreenType
        {
            /// <summary>
            /// The Notes tab
            /// </summary>
            Notepad,

            /// <summary>
            /// The User Data tab
            /// </summary>
            UserData,

            /// <summary>
            /// The Documents tab: adds the document tracking letter of the student
            /// </summary>
            DocumentTracking
        }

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
        /// Gets or sets the SSN of the student open.
        /// </summary>
        public string SSN { get; set; }

        /// <summary>
        /// Active state changed: the component may always change state.
        /// </summary>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        /// <summary>
        /// Shows the help of the entry tab printing.
        /// </summary>
        public void DisplayHelp()
        {
            switch (this.entryScreen)
            {
                case EntryScreenType.Notepad:
                    Genlib.ShowHelp(this.GetInterface(), GlobalModule.Instance.IdentityCode, 4208);
                    break;
                case EntryScreenType.DocumentTracking:
                    Genlib.ShowHelp(this.GetInterface(), GlobalModule.Instance.IdentityCode, 4290);
                    break;
                default:
                    Genlib.ShowHelp(this.GetInterface(), GlobalModule.Instance.IdentityCode);
                    break;
            }
        }

        /// <summary>
        /// The reports of the student: the document tracking letter from the Documents tab, the student summary and
        /// the user-defined letters of Global behind their roles.
        /// </summary>
        /// <returns>The reports.</returns>
        public List<IReportOptions> GetAvailableReports()
        {
            List<IReportOptions> options = new List<IReportOptions>();

            if (this.entryScreen == EntryScreenType.DocumentTracking)
            {
                options.Add(new DocumentTrackingLetterOptions(this.SSN));
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PRINT_Student Summary"))
            {
                options.Add(new StudentSummaryOptions(GlobalModule.Instance.IdentityCode, new GlobalQuery()) { DefaultSSN = this.SSN });
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PRINT_User-Defined Letters"))
            {
                foreach (DataRowView dr in ReportComponent.GetUserDefinedLetterData(GlobalModule.Instance.IdentityCode).DefaultView)
                {
                    options.Add(new UserDefinedLetterOptions(GlobalModule.Instance.Name, dr["UserDefinedTitle"].ToString(),
                        dr["UserDefinedText"].ToString(), Convert.ToBoolean(dr["Greeting"]), Convert.ToBoolean(dr["NameType"]), new GlobalQuery()) { DefaultSSN = this.SSN });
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
