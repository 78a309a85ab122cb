using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    /// <summary>
    /// ListUnpackagedStudents Report Options class.
    /// </summary>
    public class ListUnpackagedStudentsOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
	{
		/// <summary>
		/// Created lazily by GetInterface. Run reads SortOrder and PriorityDatetype from it, so
		/// GetInterface must have been called before Run.
		/// </summary>
		private ListUnpackagedStudentsUI userInterface;
        private string queryTitle = string.Empty;

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether [allow multiple].
        /// </summary>
        /// <value><c>true</c> if [allow multiple]; otherwise, <c>false</c>.</value>
        public bool AllowMultiple
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether [allow selection criteria].
		/// </summary>
		/// <value><c>true</c> if [allow selection criteria]; otherwise, <c>false</c>.</value>
		public bool AllowSelectionCriteria
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether [allow single].
		/// </summary>
		/// <value><c>true</c> if [allow single]; otherwise, <c>false</c>.</value>
		public bool AllowSingle
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether [allow SSN].
		/// </summary>
		/// <value><c>true</c> if [allow SSN]; otherwise, <c>false</c>.</value>
		public bool AllowSSN
		{
			get { return false; }
		}        

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
		{
			// The setter discards its value, so this always returns the data-dictionary text.
			get { return ApplicationObjects.DataDictionary.GetText("P.L.ListUnpackagedStudents"); }
			set { }
		}


        /// <summary>
        /// Gets the output options.
        /// </summary>
        /// <value>The output options.</value>
        public PrintingEnum.PrinterOutputOptions OutputOptions
		{
			get { return PrintingEnum.PrinterOutputOptions.Screen | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Printer; }
		}

		#endregion

		#region Public Methods

		public bool BuildSSNFile()
		{
			return false;
		}

        /// <summary>
        /// Null until ShowSelectionCriteria succeeds. Run passes it to the control unchanged, so
        /// when it is null the control skips its merge.
        /// </summary>
        public DataTable Filter { get; protected set; }

        /// <summary>
        /// Gets the interface.
        /// </summary>
        /// <returns>UserControl.</returns>
        public UserControl GetInterface()
		{
			if (userInterface == null)
			{
				userInterface = new ListUnpackagedStudentsUI();
			}

			return userInterface;
		}

		/// <summary>
		/// Called when [single multiple change].
		/// </summary>
		/// <param name="issingle">if set to <c>true</c> [issingle].</param>
		public void OnSingleMultipleChange(bool issingle)
		{
		}

        public bool Run()
        {
            ListUnpackagedStudentsCtrl reportEngine = new ListUnpackagedStudentsCtrl();

            reportEngine.ReportName = Name;
            reportEngine.SortOrder = userInterface.SortOrder;
            reportEngine.PriorityDatetype = userInterface.PriorityDatetype;
            reportEngine.Filter = Filter;
            reportEngine.QueryTitle = queryTitle;

            reportEngine.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Report_Error);

            if (reportEngine.GenerateReport())
            {
                var rpt = reportEngine.Report;

                if (rpt != null)
                {
                    this.OutputReport(rpt);
                }
            }

            // Run returns true even when GenerateReport fails or yields no report. Errors reach
            // the caller only through Report_Error.
            return true;
        }

        public void ShowSelectionCriteria()
        {
            PackagingQuery pd = new PackagingQuery();

            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(pd, QueryBase.RecordType.StudentPackaging, true))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // SelectedRecords takes precedence. If it is null and a query title was given,
                    // the saved query is run by that title to build the filter. The title is kept
                    // either way for the report header.
                    Filter = frm.SelectedRecords;
                    queryTitle = frm.QueryTitle;
                    if (Filter == null)
                    {
                        if (!String.IsNullOrEmpty(frm.QueryTitle))
                        {
                            Filter = pd.RunQuery(frm.QueryTitle, QueryBase.RecordType.StudentPackaging, true);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Validates the options.
        /// </summary>
        /// <returns><c>true</c> if valid, <c>false</c> otherwise.</returns>
        public bool ValidateOptions()
		{
            bool isValid = true;

            return isValid;
		}

		public bool ValidateSSNFile(string filename)
		{
			return false;
		}

		#endregion

		#region IDisposable Support

		protected override void Dispose(bool disposing)
		{
			if (!this.DisposedValue)
			{
				if (disposing)
				{
					if (this.userInterface != null && !this.userInterface.IsDisposed)
					{
						this.userInterface.Dispose();
						// Clearing the field lets GetInterface build a new control if it is asked
						// again.
						this.userInterface = null;
					}
				}
			}

			base.Dispose(disposing);
		}

		#endregion

        /// <summary>
        /// Supplies browse data: packaging rows in status N, R or U, keyed by SSNORIG.
        /// </summary>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            // Get a connection to the database using ApplicationObjects
            using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();

                // Create the Command object
                using (var cmd = cn.CreateCommand())
                {
                    // create the command text to retrieve data
                    cmd.CommandText = "SELECT tbl_P_Packaging.[SSNORIG], tbl_P_Packaging.[PKGSTAT] FROM tbl_P_Packaging WHERE PKGSTAT = 'N' OR PKGSTAT = 'R' OR PKGSTAT = 'U' ";

                    // create a DataTable
                    var dt = new DataTable();

                    // Load data
                    dt.Load(cmd.ExecuteReader());

                    // sort the DataTable
                    dt.DefaultView.Sort = "SSNORIG";

                    // Init column text
                    ApplicationObjects.DataDictionary.PrepDataTable(dt, "P", new[] { "tbl_P_Packaging" });

                    // set Primary Key for table
                    dt.PrimaryKey = new[] { dt.Columns["SSNORIG"] };

                    // pass the DataTable back
                    e.Data = dt;
                }
            }
        }
    }
}
