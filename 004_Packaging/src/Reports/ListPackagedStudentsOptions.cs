/*
 * Supplies the options for the packaged-students listing: fixed capability flags, a display name
 * and a lazily created ListPackagedStudentsUI. ShowSelectionCriteria turns the user's criteria
 * into Filter and queryTitle. Run copies the UI choices and that filter into a new
 * ListPackagedStudentsCtrl, generates it and passes its engine to OutputReport. Run reads
 * userInterface, so GetInterface must have been called first.
 */
using System.Data;
using System.Windows.Forms;


namespace DradaVia.ED.Gov.Packaging.Reports
{
	public class ListPackagedStudentsOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
	{
		/// <summary>
		/// Set by ShowSelectionCriteria and passed to the report as QueryTitle for the header.
		/// </summary>
		string queryTitle = string.Empty;
		ListPackagedStudentsUI userInterface;

		public bool AllowMultiple => false;

		public bool AllowSelectionCriteria => true;

		public bool AllowSingle => false;

		public bool AllowSSN => false;

		/// <summary>
		/// The setter ignores its value, so the name always comes from the data dictionary.
		/// </summary>
		public string Name
		{
			get => ApplicationObjects.DataDictionary.GetText("P.L.ListPackagedStudents");
			set { }
		}

		public PrintingEnum.PrinterOutputOptions OutputOptions => PrintingEnum.PrinterOutputOptions.Screen; 

		/// <summary>
		/// Stays null until criteria are chosen; the report merges it only when it is not null.
		/// </summary>
		public DataTable Filter { get; protected set; }

		public bool BuildSSNFile() => false;

		/// <summary>
		/// Creates the control on first call and returns the same instance afterwards until Dispose
		/// clears it.
		/// </summary>
		public UserControl GetInterface()
		{
			if (userInterface == null)
			{
				userInterface = new ListPackagedStudentsUI();
			}
			return userInterface;
		}

		public void OnSingleMultipleChange(bool issingle) { }

		/// <summary>
		/// Returns true whether or not the report was generated; errors are raised through
		/// Report_Error.
		/// </summary>
		public bool Run()
		{
			ListPackagedStudentsCtrl report = new ListPackagedStudentsCtrl();
			report.ReportName = Name;
			report.ExcludeFundData = userInterface.ExcludeFundData;
			report.IdentifyStudentsWOFunds = userInterface.IdentifyStudentsWOFunds;
			report.SortOrder = userInterface.SortOrder;
			report.PriorityDatetype = userInterface.PriorityDatetype;
			report.Filter = Filter;
			report.QueryTitle = queryTitle;
			report.ReportError += Report_Error;

			if (report.GenerateReport())
			{
				IReportEngine engine = report.Report;
				if (engine != null)
				{
					OutputReport(engine);
				}
			}

			return true;
		}

		/// <summary>
		/// Bring up the browse user interface
		/// </summary>
		public void ShowSelectionCriteria()
		{
			PackagingQuery query = new PackagingQuery();

			using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, PackagingQuery.RecordType.Students, true))
			{
				if (frm.ShowDialog() == DialogResult.OK)
				{
					Filter = frm.SelectedRecords;
					queryTitle = frm.QueryTitle;

					// When the dialog returns no selected records but does return a query title,
					// the named query is run to build the filter.
					if (Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
					{
						Filter = query.RunQuery(frm.QueryTitle, PackagingQuery.RecordType.Students, true);
					}
				}
			}
		}

		public bool ValidateOptions() => true;

		public bool ValidateSSNFile(string filename) => false;

		protected override void Dispose(bool disposing)
		{
			if (!DisposedValue)
			{
				// The UI control is disposed only on the managed-dispose path.
				if (disposing && userInterface != null && !userInterface.IsDisposed)
				{
					userInterface.Dispose();
					userInterface = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Loads SSNORIG and PKGSTAT for packaging rows with status P, H or M, prepares the table
		/// through the data dictionary, keys it on SSNORIG and hands it back in e.Data.
		/// </summary>
		void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
		{
			using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				cn.Open();

				using (IDbCommand cmd = cn.CreateCommand())
				{

					cmd.CommandText = "SELECT tbl_P_Packaging.[SSNORIG], tbl_P_Packaging.[PKGSTAT] FROM tbl_P_Packaging WHERE PKGSTAT = 'P' OR PKGSTAT = 'H' OR PKGSTAT = 'M' ";

					DataTable query = new DataTable();
					query.Load(cmd.ExecuteReader());

					query.DefaultView.Sort = "SSNORIG";
					ApplicationObjects.DataDictionary.PrepDataTable(query, "P", new string[1] { "tbl_P_Packaging" });
					// A DataTable primary key requires each SSNORIG value to appear only once in
					// the result.
					query.PrimaryKey = new DataColumn[1] { query.Columns["SSNORIG"] };

					e.Data = query;
				}
			}
		}
	}
}
