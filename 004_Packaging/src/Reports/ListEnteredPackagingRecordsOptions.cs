/*
 * Serves the options of the entered packaging records list, where only selection criteria choose
 * the records: single, multiple and SSN file modes are off and no options control is given.
 * ShowSelectionCriteria fills Filter and the query title from the criteria dialog. Run then hands
 * both to a new ListEnteredPackagingRecordsCtrl, so criteria must be chosen before Run for the
 * report to be filtered.
 */
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
	/// <summary>
	/// Options of the list of entered packaging records: every packaging record, or those of the selection criteria.
	/// </summary>
	public class ListEnteredPackagingRecordsOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
	{
		/// <summary>
		/// Title of the chosen query; it stays empty until the criteria dialog closes with OK.
		/// </summary>
		string queryTitle = string.Empty;

		public bool AllowMultiple => false;

		public bool AllowSelectionCriteria => true;

		public bool AllowSingle => false;

		public bool AllowSSN => false;

		public string Name
		{
			get => ApplicationObjects.DataDictionary.GetText("P.L.ListEnteredPackagingRecords");
			// Assignments are ignored, so the name always comes from the data dictionary.
			set { }
		}

		public PrintingEnum.PrinterOutputOptions OutputOptions => PrintingEnum.PrinterOutputOptions.All;

		public DataTable Filter { get; protected set; }

		public bool BuildSSNFile() => false;

		public UserControl GetInterface() => null;

		public void OnSingleMultipleChange(bool issingle) { }

		public bool Run()
		{
			ListEnteredPackagingRecordsCtrl report = new ListEnteredPackagingRecordsCtrl();
			report.ReportName = Name;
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

			// Returns true whether or not the report was generated or gave an engine.
			return true;
		}

		/// <summary>
		/// Lets the user choose the students by selection criteria
		/// </summary>
		public void ShowSelectionCriteria()
		{
			PackagingQuery query = new PackagingQuery();

			using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.Student, true))
			{
				if (frm.ShowDialog() == DialogResult.OK)
				{
					Filter = frm.SelectedRecords;
					queryTitle = frm.QueryTitle;

					// When the dialog gives no selected records but names a query, the query is
					// run by its title to build Filter; with neither, Filter stays null.
					if (Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
					{
						Filter = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.Student, true);
					}
				}
			}
		}

		public bool ValidateOptions() => true;

		public bool ValidateSSNFile(string filename) => false;
	}
}
