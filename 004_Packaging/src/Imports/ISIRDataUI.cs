/*
 * User control that gathers the ISIR import settings: the AYP code, the add-budget and print-list
 * check boxes, and an optional record selection. The AYP box starts with the Tbl_P_Term code
 * marked as the default, and it can be filled from a browse list of every Tbl_P_Term row. The
 * selection button asks the module for its query object and opens the criteria dialog. That
 * dialog's browse callback supplies ISIR rows not yet pulled, and the chosen rows are kept in
 * QueryData. ValidateAYP reloads the profiles and checks that the entered code exists.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
  /// <summary>
  /// The GUI for ISIR Data
  /// </summary>
  public partial class ISIRDataUI : UserControl
  {
	#region Constructor
	public ISIRDataUI()
	{
	  this.InitializeComponent();
	  // This runs after InitializeComponent, so the controls it is given already exist.
	  ApplicationObjects.DataDictionary.InitAllFields(this);
	  // This stays an empty string when no row is marked as the default or when the query fails.
	  this.gEditBoxButtonAYP.Data = this.GetDefaultAYP();
	} 

	#endregion
	#region Properties
	public DataTable QueryData { get; set; }
	#endregion

	#region Supporting Routines
	internal bool ValidateAYP()
	{
	  var isValid = true;
	  // Null, empty or whitespace input goes to the else branch and shows the same message as an
	  // unknown code.
	  if (this.gEditBoxButtonAYP.Data != null && !string.IsNullOrWhiteSpace(this.gEditBoxButtonAYP.Data.ToString()))
	  {
	    // Find searches the CODE primary key that GetAYProfiles sets, and every call reloads the
	    // table from the database.
	    if (this.GetAYProfiles().Rows.Find(this.gEditBoxButtonAYP.Data.ToString()) == null)
	    {
	      ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
	      this.gEditBoxButtonAYP.Focus();
		  isValid = false;
	    }
	  }
	  else
	  {
	    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
	    this.gEditBoxButtonAYP.Focus();
		isValid = false;
	  }
	  return isValid;
	}
	#endregion

	#region Selection Criteria
	private void ButtonSelectionCriteria_Click(object sender, EventArgs e)
	{
	  var activeQuery = new CoordinateEventArgs
	  {
		DestinationIdentifierCode = "A",
		Hint = "GetQueryObject"
	  };
	  // If coordination is refused, or the data returned is not a QueryBase, the method returns
	  // and QueryData is left as it was.
	  if (!PackagingModule.Instance.OnRequestCoordination(ref activeQuery))
	  {
		return;
	  }

	  var query = activeQuery.Data as QueryBase;
	  if (query == null)
	  {
		return;
	  }

	  using (var frm = new FrmSelectionCriteria(query, QueryBase.RecordType.DistinctNonSensitive, true))
	  {
		frm.BrowseData += this.Frm_BrowseData;
		// Cancelling the dialog leaves the earlier QueryData in place.
		if (frm.ShowDialog() != DialogResult.OK)
		{
		  return;
		}

		// save selected records
		this.QueryData = frm.SelectedRecords;
		// When no rows were picked but a saved query title was chosen, that query is run instead;
		// when neither was given, QueryData ends up null.
		if ((this.QueryData == null) && !string.IsNullOrWhiteSpace(frm.QueryTitle))
		{
		  this.QueryData = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.DistinctNonSensitive, true);
		}
	  }
	}

	/// <summary>
	/// This is a callback for the pre-built select dialog window, essentially it makes sure that the correct sql is ran
	/// for selection critera browsing
	/// </summary>
	private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
	{
		using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
		{
			conn.Open();
			using (var command = conn.CreateCommand())
			{
				// Rows are joined on the active transaction, and only ISIRs with PACKAGEPULLED =
				// No are kept, which is the same filter the controller's import query uses.
				command.CommandText = "SELECT tbl_A_Demographic.SSNORIG, tbl_A_Demographic.NAMEID, tbl_E_Demo_History.TRANS, tbl_E_Demo_History.NAMEL, tbl_E_Demo_History.NAMEF " +
				"FROM(tbl_A_Demographic INNER JOIN tbl_E_Demo_History ON(tbl_A_Demographic.SSNORIG = tbl_E_Demo_History.SSNORIG) AND(tbl_A_Demographic.NAMEID = tbl_E_Demo_History.NAMEID) AND(tbl_A_Demographic.ACTIVETRANS = tbl_E_Demo_History.TRANS)) INNER JOIN tbl_E_ISIR ON (tbl_E_Demo_History.TRANS = tbl_E_ISIR.TRANS) AND(tbl_E_Demo_History.NAMEID = tbl_E_ISIR.NAMEID) AND(tbl_E_Demo_History.SSNORIG = tbl_E_ISIR.SSNORIG) WHERE tbl_E_ISIR.PACKAGEPULLED = No " ;
				var selectionCriteria = new DataTable();
				selectionCriteria.Load(command.ExecuteReader());
				selectionCriteria.DefaultView.Sort = "SSNORIG, NAMEID, TRANS ";

				ApplicationObjects.DataDictionary.PrepDataTable(selectionCriteria, "A", new [] { "tbl_A_Demographic", "tbl_E_Demo_History" });

				// The key spans three columns because one SSNORIG and NAMEID pair can appear with
				// several TRANS values.
				selectionCriteria.PrimaryKey = new DataColumn[] { selectionCriteria.Columns["SSNORIG"],
				  selectionCriteria.Columns["NAMEID"],
				  selectionCriteria.Columns["TRANS"]
				};

				e.Data = selectionCriteria;	
			}
		}
	}

	private void GEditBoxButtonAYP_ButtonClicked(object sender, EventArgs e)
	{
	  using (var frmBrowse = new FrmBrowse(
		this.GetAYProfiles(), ApplicationObjects.DataDictionary.GetText("P.F.AYPCODE")))
	  {
		if (frmBrowse.ShowDialog() == DialogResult.OK && frmBrowse.SelectedRow != null)

		{
		  // DataTable column lookup ignores case when the name is unambiguous, so "code" finds the
		  // CODE column.
		  this.gEditBoxButtonAYP.Data = frmBrowse.SelectedRow["code"].ToString();
		}
	  }
	}

	private DataTable GetAYProfiles()
	{
	  var awardYearProfile = new DataTable("Tbl_P_Term");
	  var sql = @"SELECT [CODE], [TITLE], [PELLFORMULA], [PELL2PERC], [EFCLENGTH], [DEFAULT], [STUDENTS], [ADDID], [AddDateTime], [UPDID], [UpdateDateTime] from Tbl_P_Term";

	  try
	  {
		using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
		{
		  conn.Open();
		  using (var command = ApplicationObjects.SchoolDatabase.CreateCommand(sql, conn))
		  {

			// OverwriteChanges makes the loaded values both the current and the original row
			// versions.
			awardYearProfile.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);

			awardYearProfile.DefaultView.Sort = "CODE";
			awardYearProfile.PrimaryKey = new DataColumn[] { awardYearProfile.Columns["CODE"] };

			ApplicationObjects.DataDictionary.PrepDataTable(awardYearProfile, "P",
																  new[] { "Tbl_P_Term"});
			awardYearProfile.Columns["AddDateTime"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);

			awardYearProfile.Columns["UpdateDateTime"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);

			awardYearProfile.Columns["Title"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
		  }
		}
	  }

	  catch (DbException ex)
	  {
		// After a database error, the table built so far is returned, and it may have no rows or
		// columns.
		ApplicationObjects.Logger?.LogException(ex);
	  }

	  // return to subroutine
	  return awardYearProfile;

	}

	private string GetDefaultAYP()
	{
	  var ayp = string.Empty;
	  var sql = @"SELECT [CODE] from Tbl_P_Term WHERE DEFAULT = Yes ";

	  try
	  {
		using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
		{
		  conn.Open();
		  using (var command = ApplicationObjects.SchoolDatabase.CreateCommand(sql, conn))
		  {
			var results = command.ExecuteScalar();
			// ExecuteScalar returns the first column of the first row; it is null when no row
			// matches and DBNull when CODE is null, and both cases leave ayp empty.
			if ((results != null) && !DBNull.Value.Equals(results))
			{
			  ayp = results.ToString();
			}
		  }
		}
	  }
	  catch (DbException ex)
	  {
		ApplicationObjects.Logger?.LogException(ex);
	  }

	  return ayp;
	}
	#endregion
  }
}
