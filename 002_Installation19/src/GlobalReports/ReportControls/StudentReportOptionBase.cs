using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Base class of the global reports that other modules also offer (student summary, user-defined letters):
    /// one student by SSN, or several by selection criteria of the asking module's query or by a file of SSNs.
    /// With a <see cref="DefaultSSN"/> (printing from a student's entry screen) only that student is reported.
    /// </summary>
    public abstract class StudentReportOptionBase : GlobalReportOptionBase
    {
        /// <summary>
        /// The report options UI.
        /// </summary>
        private StudentSelectionUI userInterface = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="StudentReportOptionBase"/> class.
        /// </summary>
        /// <param name="query">The query of the module asking for the report, used for selection criteria.</param>
        protected StudentReportOptionBase(QueryBase query)
        {
            this.Query = query ?? new GlobalQuery();
        }

        /// <summary>
        /// Gets a value indicating whether several students can be reported: not from an entry screen.
        /// </summary>
        public bool AllowMultiple
        {
            get { return string.IsNullOrEmpty(this.DefaultSSN); }
        }

        /// <summary>
        /// Gets a value indicating whether the students can be chosen by selection criteria.
        /// </summary>
        public bool AllowSelectionCriteria
        {
            get { return string.IsNullOrEmpty(this.DefaultSSN); }
        }

        /// <summary>
        /// Gets a value indicating whether one student can be reported.
        /// </summary>
        public bool AllowSingle
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the students can be read from a file of SSNs.
        /// </summary>
        public bool AllowSSN
        {
            get { return string.IsNullOrEmpty(this.DefaultSSN); }
        }

        /// <summary>
        /// Gets or sets the SSN of the student whose entry screen prints the report; none from the print screens.
        /// </summary>
        public string DefaultSSN
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the destinations of the report.
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get { return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Screen; }
        }

        /// <summary>
        /// Gets the students chosen by selection criteria or SSN file; all students when null.
        /// </summary>
        public DataTable Filter
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the query of the module asking for the report.
        /// </summary>
        protected QueryBase Query
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether one student is reported.
        /// </summary>
        protected bool IsSingle
        {
            get;
            private set;
        } = true;

        /// <summary>
        /// Gets the options UI.
        /// </summary>
        protected StudentSelectionUI UserInterface
        {
            get { return (StudentSelectionUI)this.GetInterface(); }
        }

        /// <summary>
        /// Lets the user enter the SSNs of the students.
        /// </summary>
        /// <returns><c>true</c> if SSNs were entered; otherwise, <c>false</c>.</returns>
        public bool BuildSSNFile()
        {
            bool retVal = false;

            using (FrmSSNFile frm = new FrmSSNFile("*.F.SSNORIGNOTES", "*.F.SSNORIGNOTES"))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = frm.EnteredValues;
                }
            }

            if (this.Filter != null)
            {
                retVal = this.Filter.Rows.Count > 0;
                this.Query.VerifyMergeTable(this.Filter, QueryBase.RecordType.Demographic);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the options UI: the SSN of a student, or the sort order of several.
        /// </summary>
        /// <returns>The options UI.</returns>
        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.userInterface = new StudentSelectionUI();
                if (!string.IsNullOrEmpty(this.DefaultSSN))
                {
                    this.userInterface.SSN = this.DefaultSSN;
                }
            }

            return this.userInterface;
        }

        /// <summary>
        /// Shows the options of one student or of several.
        /// </summary>
        /// <param name="issingle">True for one student.</param>
        public void OnSingleMultipleChange(bool issingle)
        {
            this.UserInterface.ShowPanel(issingle ? 1 : 2);
            this.IsSingle = issingle;
        }

        /// <summary>
        /// Lets the user choose the students by the selection criteria of the asking module's query.
        /// </summary>
        public void ShowSelectionCriteria()
        {
            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(this.Query, QueryBase.RecordType.Demographic, true))
            {
                frm.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(this.Frm_BrowseData);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = frm.SelectedRecords;

                    if (this.Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
                    {
                        this.Filter = this.Query.RunQuery(frm.QueryTitle, QueryBase.RecordType.Demographic, true);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the options.
        /// </summary>
        /// <returns>True if the options are valid.</returns>
        public bool ValidateOptions()
        {
            return this.userInterface != null && this.userInterface.IsValid();
        }

        /// <summary>
        /// Reads a file of SSNs as the students of the report.
        /// </summary>
        /// <param name="filename">The file, one SSN a line.</param>
        /// <returns><c>true</c> if every line is a valid SSN; otherwise, <c>false</c>.</returns>
        public bool ValidateSSNFile(string filename)
        {
            bool retVal = true;

            string[] ssns = File.ReadAllLines(filename);

            if (this.Filter != null)
            {
                this.Filter.Rows.Clear();
            }
            else
            {
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG", typeof(string)));
            }

            for (int i = 0; i < ssns.Length; i++)
            {
                if (Genlib.IsValidSSN(ssns[i]))
                {
                    DataRow row = this.Filter.NewRow();
                    row["SSNORIG"] = ssns[i].Replace("-", string.Empty);
                    this.Filter.Rows.Add(row);
                }
                else
                {
                    retVal = false;
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_SSN_FILE", MessageBoxButtons.OK, MessageBoxIcon.None);
                    break;
                }
            }

            if (retVal)
            {
                this.Query.VerifyMergeTable(this.Filter, QueryBase.RecordType.Demographic);
                retVal = this.Filter.Rows.Count > 0;
            }

            return retVal;
        }

        /// <summary>
        /// Releases the options UI.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (!this.DisposedValue && disposing)
            {
                if (this.userInterface != null && !this.userInterface.IsDisposed)
                {
                    this.userInterface.Dispose();
                    this.userInterface = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Supplies the students to browse in the selection criteria.
        /// </summary>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SSNORIG, NAMEL, NAMEF, NAMEM FROM tbl_A_Demographic";

                    DataTable dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dt, "B", new string[] { "tbl_A_Demographic" });

                    dt.DefaultView.Sort = "SSNORIG";
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["SSNORIG"] };
                    e.Data = dt.DefaultView.ToTable();
                }
            }
        }
    }
}
