using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
	/// <summary>
	/// This form is used to display packaging menu browse.
	/// </summary>
	public partial class FrmPackagingBrowse : Form
	{
		#region Private Fields

		/// <summary>
		/// These tables stay null until their tab is first loaded. Each one is bound to its grid
		/// and kept for the life of the form.
		/// </summary>
		DataTable dataTableStudent;
		DataTable dataTableFund;
		DataTable dataTableAwardedFunds;
		DataTable dataTableQueryFields;

		#endregion

		/// <summary>
		/// This method is the constructor.
		/// </summary>
		public FrmPackagingBrowse()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		///  This event called when the form loads.
		/// </summary>
		/// <param name="sender">(IGNORED)</param>
		/// <param name="e">(IGNORED)</param>
		void FrmPackagingBrowse_Load(object sender, EventArgs e)
		{
			// Set Text in Form from Data Dictionary
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

			LoadStudent();
		}

		/// <summary>
		/// This method loads the student tab.
		/// </summary>
		private void LoadStudent()
		{
			// Each tab's table is queried at most once per form instance. The null field is the
			// only signal that a load is still needed.
			if (dataTableStudent == null)
			{
				// The loading message stays up until the finally block replaces it with the help
				// hint.
				PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.LoadingStatus[...]"), -1);

				// Only DbException is caught and logged. Other exceptions propagate, and the
				// finally block still restores the status text.
				try
				{
					using (IDbConnection connectionSchool = ApplicationObjects.SchoolDatabase.CreateConnection())
					{
						// Start our connection to the current school
						connectionSchool.Open();

						using (IDbCommand commandSchool = connectionSchool.CreateCommand())
						{
							// The table is created before the query runs, so once a load has been
							// attempted the field is non-null and later calls never query again.
							dataTableStudent = new DataTable();

							#region SQL
							// The implicit join lists only students that also have a
							// tbl_A_Demographic row with the same SSNORIG. Columns present in both
							// tables are prefixed with tbl_P_Student. SSNORIG, NAMEID and TRANS
							// must stay in the result because the Term, Fund, Budget and Document
							// buttons read them from the current row.
							var sql = "SELECT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, VERTYPE, ENDDATE, READYDATE, AWARDLTRDATE, RECDATE, EFC, AYPROFILE, DEFAULTSTATUS, SAP, BUDCODE, BUDTITLE, PELLEFC, TI, PC, BUDGET, HOUSEPLAN, ORIGSOURCE, UNMETAMOUNT, INTWORKSTUDY, INTLOAN, PELLTOTAL, PKGRSLT, METHODCODE, PKGSTAT, ALMAILDT, ALCT, DIRSUB, DIRUNS, DIRPLUS, EXPEXTERNAL, AUTOZERO, OVERAWARD, PELL_ELIGIBLE, EST_PELL, DEGREE, USERFORMULA1, USERFORMULA2, USERFORMULA3, USERFORMULA4, USERFORMULA5, USERFORMULA6, USERFORMULA7, USERFORMULA8, USERFORMULA9, USERFORMULA10, USERFORMULA11, USERFORMULA12, SIMPNEEDS, BARRBASED, REMAINNEED, YRCOLL, AWARDLTR, PACKDATE, AGGSUB, AGGUNSUB, AGGPERKINS, NEXTBATCH, tbl_P_Student.ADDID, tbl_P_Student.ADDDATETIME, tbl_P_Student.UPDID, tbl_P_Student.UPDDATETIME, PELLCOA, PARSTLEGAL, STATELEGAL FROM tbl_P_Student, tbl_A_Demographic WHERE tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG ";
							commandSchool.CommandText = sql;
							#endregion

							commandSchool.Parameters.Clear();

							// Perform query
							dataTableStudent.Load(commandSchool.ExecuteReader());

							// If we have data - Populate Grid
							if (dataTableStudent != null)
							{
								ApplicationObjects.DataDictionary.PrepDataTable(dataTableStudent, "P",
									new string[] { "tbl_P_Student", "tbl_A_Demographic" });

								// transfer dataTable to GridView
								gdbGridPackagingBrowseStudent.Data = dataTableStudent;
								// Sorting looks up the grid column by name, so it must follow the
								// Data assignment and needs an SSNORIG column in the result.
								gdbGridPackagingBrowseStudent.Sort(gdbGridPackagingBrowseStudent.Columns["SSNORIG"], ListSortDirection.Ascending);

								gdbGridPackagingBrowseStudent.AllowUserToResizeColumns = true;
								gdbGridPackagingBrowseStudent.AllowUserToResizeRows = true;

								gdbGridPackagingBrowseStudent.Select();
							}
						}
					}
				}
				catch (DbException exc)
				{
					// Log exception
					ApplicationObjects.Logger?.LogException(exc, false, ExceptionLoggingEnum.ExceptionType.DatabaseException);
				}
				finally
				{
					// Restore Help On Status Bar
					PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.F1ForHelp"), -1);
				}
			}
		}


		/// <summary>
		/// This method loads the fund tab.
		/// </summary>
		private void LoadFund()
		{
			// As with the student tab, the fund table is queried only on the first visit to this
			// tab.
			if (dataTableFund == null)
			{
				PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.LoadingStatus[...]"), -1);

				try
				{
					using (IDbConnection connectionSchool = ApplicationObjects.SchoolDatabase.CreateConnection())
					{
						// Start our connection to the current school
						connectionSchool.Open();

						using (IDbCommand commandSchool = connectionSchool.CreateCommand())
						{
							dataTableFund = new DataTable();

							commandSchool.CommandText = "SELECT * FROM tbl_P_Fund";
							commandSchool.Parameters.Clear();

							// Perform query
							dataTableFund.Load(commandSchool.ExecuteReader());

							// If we have data - Populate Grid
							if (dataTableFund != null)
							{
								ApplicationObjects.DataDictionary.PrepDataTable(dataTableFund, "P", new string[] { "tbl_P_Fund" });

								// transfer dataTable to GridView
								gdbGridPackagingBrowseFund.Data = dataTableFund;
								// The fund grid is ordered by CODE, which requires tbl_P_Fund to
								// return a column with that name.
								gdbGridPackagingBrowseFund.Sort(gdbGridPackagingBrowseFund.Columns["CODE"], ListSortDirection.Ascending);

								gdbGridPackagingBrowseFund.AllowUserToResizeColumns = true;
								gdbGridPackagingBrowseFund.AllowUserToResizeRows = true;

								gdbGridPackagingBrowseFund.Select();
							}
						}
					}
				}
				catch (DbException exc)
				{
					// Log exception
					ApplicationObjects.Logger?.LogException(exc, false, ExceptionLoggingEnum.ExceptionType.DatabaseException);
				}
				finally
				{
					// Restore Help On Status Bar
					PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.F1ForHelp"), -1);
				}
			}
		}

		/// <summary>
		/// This method loads the awarded funds by term tab.
		/// </summary>
		private void LoadAwardedFunds()
		{
			// Queried only on the first visit to the awarded funds tab.
			if (dataTableAwardedFunds == null)
			{
				PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.LoadingStatus[...]"), -1);

				try
				{
					using (IDbConnection connectionSchool = ApplicationObjects.SchoolDatabase.CreateConnection())
					{
						// Start our connection to the current school
						connectionSchool.Open();

						using (IDbCommand commandSchool = connectionSchool.CreateCommand())
						{
							dataTableAwardedFunds = new DataTable();

							#region SQL
							// DISTINCTROW drops duplicate rows from the join. The join matches on
							// TERM, SSNORIG, NAMEID and TRANS together, so a term definition is
							// used only for the same student and transaction. The ORDER BY sets
							// the display order, because this grid is not sorted afterwards.
							var sql = "SELECT DISTINCTROW tbl_P_StudentAwardTerms.SSNORIG, tbl_P_StudentAwardTerms.NAMEID, tbl_P_StudentAwardTerms.TRANS, tbl_P_StudentTermDef.TERMDESC, tbl_P_StudentAwardTerms.ENROLLSTAT, tbl_P_StudentAwardTerms.CODE, tbl_P_StudentAwardTerms.AMOUNT FROM tbl_P_StudentAwardTerms INNER JOIN tbl_P_StudentTermDef ON ((tbl_P_StudentAwardTerms.TERM = tbl_P_StudentTermDef.TERM) AND (tbl_P_StudentAwardTerms.SSNORIG = tbl_P_StudentTermDef.SSNORIG)  AND (tbl_P_StudentAwardTerms.NAMEID = tbl_P_StudentTermDef.NAMEID) AND (tbl_P_StudentAwardTerms.TRANS = tbl_P_StudentTermDef.TRANS)) ORDER BY tbl_P_StudentAwardTerms.SSNORIG,tbl_P_StudentAwardTerms.TERM";
							commandSchool.CommandText = sql;
							#endregion

							commandSchool.Parameters.Clear();

							// Perform query
							dataTableAwardedFunds.Load(commandSchool.ExecuteReader());

							// If we have data - Populate Grid
							if (dataTableAwardedFunds != null)
							{
								ApplicationObjects.DataDictionary.PrepDataTable(dataTableAwardedFunds, "P",
									new string[] { "tbl_P_StudentAwardTerms", "tbl_P_StudentTermDef" });

								// transfer dataTable to GridView
								gdbGridPackagingBrowseAwardedFunds.Data = dataTableAwardedFunds;

								gdbGridPackagingBrowseAwardedFunds.AllowUserToResizeColumns = true;
								gdbGridPackagingBrowseAwardedFunds.AllowUserToResizeRows = true;

								gdbGridPackagingBrowseAwardedFunds.Select();
							}
						}
					}
				}
				catch (DbException exc)
				{
					// Log exception
					ApplicationObjects.Logger?.LogException(exc, false, ExceptionLoggingEnum.ExceptionType.DatabaseException);
				}
				finally
				{
					// Restore Help On Status Bar
					PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.F1ForHelp"), -1);
				}
			}
		}

		/// <summary>
		/// This method loads the query fields tab.
		/// </summary>
		private void LoadQueryTab()
		{
			// The query fields come from PackagingQuery rather than from a database command. A
			// null result leaves the field null, so the next visit to this tab tries again.
			if (dataTableQueryFields == null)
			{
				PackagingQuery packagingQuery = new PackagingQuery();

				PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.LoadingStatus[...]"), -1);

				dataTableQueryFields = packagingQuery.GetQueryFields();

				if (dataTableQueryFields != null)
				{
					// allow the datadictionary to take care of resolving tokens. Supply walls of "prefixes" for tables
					ApplicationObjects.DataDictionary.PrepDataTable(dataTableQueryFields, "*", new string[] { "DataDictionary" });

					dataTableQueryFields.Columns["Caption"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
					dataTableQueryFields.Columns["TableFieldName"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
					dataTableQueryFields.Columns["ValidValues"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);

					// transfer dataTable to GridView
					gdbGridPackagingBrowseQueryFields.Data = dataTableQueryFields;

					//hide columns
					gdbGridPackagingBrowseQueryFields.HideColumn(0, 1);
					gdbGridPackagingBrowseQueryFields.HideColumn(0, 1);
					// These columns stay in the bound table but are not shown.
					gdbGridPackagingBrowseQueryFields.HideColumn("ModuleOfField");
					gdbGridPackagingBrowseQueryFields.HideColumn("PrimitiveType");

					// Caption is sorted after the hidden columns are set, and must still exist in
					// the grid.
					gdbGridPackagingBrowseQueryFields.Sort(gdbGridPackagingBrowseQueryFields.Columns["Caption"], ListSortDirection.Ascending);

					gdbGridPackagingBrowseQueryFields.AllowUserToResizeColumns = true;
					gdbGridPackagingBrowseQueryFields.AllowUserToResizeRows = true;

					gdbGridPackagingBrowseQueryFields.Select();
				}

				PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.L.F1ForHelp"), -1);

			}
		}

		/// <summary>
		/// This method will load the data for selected tab.
		/// </summary>
		/// <param name="sender">TabControl object</param>
		/// <param name="e">(IGNORED)</param>
		void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Each case is keyed by tab position, so the Tabs values must match the order in which
			// the tab pages are added to tabControl1. Reordering or inserting a tab page without
			// updating Tabs sends a tab to the wrong loader.
			switch ((Tabs)tabControl1.SelectedIndex)
			{
				case Tabs.Student:
					// The student tab is loaded in FrmPackagingBrowse_Load, so selecting it only
					// moves focus to the grid.
					gdbGridPackagingBrowseStudent.Select();
					break;

				case Tabs.FundMaintenance:
					LoadFund();
					gdbGridPackagingBrowseFund.Select();
					break;

				case Tabs.AwardedFunds:
					LoadAwardedFunds();
					gdbGridPackagingBrowseAwardedFunds.Select();
					break;

				case Tabs.QueryFields:
					LoadQueryTab();
					gdbGridPackagingBrowseQueryFields.Select();
					break;
			}
		}

		/// <summary>
		/// This method will load the FrmBrowseTerm form (press term button on Student Page).
		/// </summary>
		/// <param name="sender">Button Object</param>
		/// <param name="e">(IGNORED)</param>
		private void ButtonTerm_Click(object sender, EventArgs e)
		{
			// The guard keeps the handler from indexing an empty grid. The selected student is
			// identified by the three values SSNORIG, NAMEID and TRANS together.
			if (gdbGridPackagingBrowseStudent.Rows.Count > 0)
			{
				// The dialog is modal and owned by this form, and disposing it when closed
				// releases it for each click.
				using (FrmPackagingBrowseTerm frmPackagingBrowseTerm = new FrmPackagingBrowseTerm())
				{
					frmPackagingBrowseTerm.SSNOrig = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["SSNORIG"].Value);
					frmPackagingBrowseTerm.NameID = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["NAMEID"].Value);
					frmPackagingBrowseTerm.TransNumber = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["TRANS"].Value);
					frmPackagingBrowseTerm.ShowDialog(this);
				}
			}
		}

		/// <summary>
		/// This method will load the FrmBrowseFund form (press fund button on Student Page).
		/// </summary>
		/// <param name="sender">Button Object</param>
		/// <param name="e">(IGNORED)</param>
		private void ButtonFund_Click(object sender, EventArgs e)
		{
			// Passes the same three-part student key as the Term button.
			if (gdbGridPackagingBrowseStudent.Rows.Count > 0)
			{
				using (FrmPackagingBrowseFund frmPackagingBrowseFund = new FrmPackagingBrowseFund())
				{
					frmPackagingBrowseFund.SSNOrig = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["SSNORIG"].Value);
					frmPackagingBrowseFund.NameID = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["NAMEID"].Value);
					frmPackagingBrowseFund.TransNumber = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["TRANS"].Value);
					frmPackagingBrowseFund.ShowDialog(this);
				}
			}
		}

		/// <summary>
		/// This method will load the FrmBrowseBudget form (press budget button on Student Page).
		/// </summary>
		/// <param name="sender">Button Object</param>
		/// <param name="e">(IGNORED)</param>
		private void ButtonBudget_Click(object sender, EventArgs e)
		{
			// Passes the same three-part student key as the Term button.
			if (gdbGridPackagingBrowseStudent.Rows.Count > 0)
			{
				using (FrmPackagingBrowseBudget frmPackagingBrowseBudget = new FrmPackagingBrowseBudget())
				{
					frmPackagingBrowseBudget.SSNOrig = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["SSNORIG"].Value);
					frmPackagingBrowseBudget.NameID = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["NAMEID"].Value);
					frmPackagingBrowseBudget.TransNumber = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["TRANS"].Value);
					frmPackagingBrowseBudget.ShowDialog(this);
				}
			}
		}


		/// <summary>
		/// This method will load the FrmBrowseDocument form (press document button on Student Page).
		/// </summary>
		/// <param name="sender">Button Object</param>
		/// <param name="e">(IGNORED)</param>
		private void ButtonDocument_Click(object sender, EventArgs e)
		{
			// Passes the same three-part student key as the Term button.
			if (gdbGridPackagingBrowseStudent.Rows.Count > 0)
			{
				using (FrmPackagingBrowseDocument frmPackagingBrowseDocument = new FrmPackagingBrowseDocument())
				{
					frmPackagingBrowseDocument.SSNOrig = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["SSNORIG"].Value);
					frmPackagingBrowseDocument.NameID = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["NAMEID"].Value);
					frmPackagingBrowseDocument.TransNumber = Convert.ToString(gdbGridPackagingBrowseStudent.Rows[gdbGridPackagingBrowseStudent.CurrentCell.RowIndex].Cells["TRANS"].Value);
					frmPackagingBrowseDocument.ShowDialog(this);
				}
			}
		}

		/// <summary>
		/// This method will load help for this form.
		/// </summary>
		/// <param name="sender">Button Object</param>
		/// <param name ="e">(IGNORED)</param>
		private void ButtonHelp_Click(object sender, EventArgs e)
		{
			// Raises HelpRequested at the button's top-left corner for any subscribers, then opens
			// the packaging help topic for this form.
			OnHelpRequested(new HelpEventArgs(new System.Drawing.Point(buttonHelp.Left, buttonHelp.Top)));

			Genlib.ShowHelp(this, "P", 21001);
		}

		/// <summary>
		/// This method closes form.
		/// </summary>
		/// <param name="sender">Button Object</param>
		/// <param name="e">(IGNORED)</param>
		private void ButtonClose_Click(object sender, EventArgs e)
		{
			// This button is both AcceptButton and CancelButton, so Enter and Esc also end here.
			this.Close();
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">whether I am disposing or finalizing</param>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit dispose, not during
			// finalization. The base class is always disposed.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Enums

		/// <summary>
		/// This enumeration is used for the Tabs in the form.
		/// </summary>
		enum Tabs
		{
			/// <summary>
			/// Student
			/// </summary>
			Student = 0,

			/// <summary>
			/// Fund Maintenance
			/// </summary>
			FundMaintenance = 1,

			/// <summary>
			/// Awarded Funds By Term
			/// </summary>
			AwardedFunds = 2,

			/// <summary>
			/// Query Fields
			/// </summary>
			QueryFields = 3,
		}

		#endregion
	}
}
