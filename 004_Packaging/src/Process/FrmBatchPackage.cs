/*
 * Collects a batch of packaging students from a priority date range, status checkboxes, an
 * optional selection-criteria filter and sort rows, then exposes them through Students. The
 * constructor fills the sort dropdown, titles the form by mode, and reads the priority date type
 * from tbl_P_ParmGeneral to set up the two date editors. The selection dialog's browse requests
 * are answered by Packaging_BrowseData, and its result is kept in filter. OK_Click validates the
 * dates, queries by status and date, merges with filter, applies the sort and closes the dialog
 * with OK; Students stays null until then.
 */
namespace DradaVia.ED.Gov.Packaging.Process
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// Use this form both for package and unpackage of all students or a selected set of students.
	/// </summary>
	public partial class FrmBatchPackage : Form
	{
		/// <summary>
		/// Set only by SelectionCriteria_Click; null means no filter, and OK_Click then skips the
		/// merge.
		/// </summary>
		private DataTable filter;
		/// <summary>
		/// Decides which Pkgstat codes both the browse query and the OK query accept.
		/// </summary>
		private DisplayMode currentMode;

		/// <summary>
		/// Initializes a new instance of the FrmBatchPackage class.
		/// </summary>
		/// <param name="mode">The packaging mode the form runs in.</param>
		public FrmBatchPackage(DisplayMode mode)
		{
			this.InitializeComponent();
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

			// Each list row gets its caption as both display text and tooltip; AcceptChanges then
			// commits these edits so the table holds no pending changes.
			DataTable tbl = ApplicationObjects.DataDictionary.GetListItems("PkgProcessSort");
			foreach (DataRow row in tbl.Rows)
			{
				row["DisplayValue"] = ApplicationObjects.DataDictionary.GetFieldCaption(row.Field<string>("Value"), "P");
				row["Tooltip"] = row["DisplayValue"];
			}
			tbl.AcceptChanges();

			this.Column1.DataSource = tbl;
			this.Column1.ValueMember = "Value";
			this.Column1.DisplayMember = "DisplayValue";
			this.Column1.ToolTipMember = "Tooltip";

			// Package hides includeManual because its status list never consults that box;
			// Unpackage and Repackage share one status list and differ only in title.
			this.currentMode = mode;
			switch (mode)
			{
			case DisplayMode.Package:
				this.Text = ApplicationObjects.DataDictionary.GetText("P.L.Package(1)");
				this.includeManual.Visible = false;
				break;
			case DisplayMode.Unpackage:
				this.Text = ApplicationObjects.DataDictionary.GetText("P.L.Unpackage(1)");
				break;
			case DisplayMode.Repackage:
				this.Text = ApplicationObjects.DataDictionary.GetText("P.L.Repackage(1)");
				break;
			}

			using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT PRIORITY_DATETYPE, USERDEF_DATENAME From tbl_P_ParmGeneral";
					var reader = cmd.ExecuteReader();
					// Only the first parameter row is used; the type is uppercased, so "a" matches
					// like "A", and an unknown type leaves dateFieldName empty so the editors keep
					// their designer setup.
					if (reader.Read())
					{
						var dateFieldName = string.Empty;
						switch (reader.GetString(0).ToUpper())
						{
						case "A": 
							dateFieldName = "P.F.RECDATE"; break;
						case "R": 
							dateFieldName = "P.F.READYDATE"; break;
						case "P": 
							dateFieldName = "P.F.ENDDATE"; break;
						case "U": 
							dateFieldName = ApplicationObjects.DataDictionary.GetFieldItem(string.Format("tbl_a_userdatabase.{0}", reader.GetString(1)), ""); 
							break;
						}

						if (!string.IsNullOrEmpty(dateFieldName))
						{
							// Both editors get the same field tag so InitField configures them
							// alike; the From/To suffix added to AccessibleName is what tells them
							// apart.
							this.editFrom.Tag = this.editTo.Tag = dateFieldName;
							ApplicationObjects.DataDictionary.InitField(this.editFrom, false, false);
							ApplicationObjects.DataDictionary.InitField(this.editTo, false, false);
							this.editFrom.AccessibleName += string.Format(" {0}", ApplicationObjects.DataDictionary.GetText("*.F.FromDate"));
							this.editTo.AccessibleName += string.Format(" {0}", ApplicationObjects.DataDictionary.GetText("*.F.ToDate"));
						}
					}
				}
			}

			// The column name matches Column1's DataPropertyName, so each row the user fills
			// becomes one sort key.
			var selectionCrit = new DataTable();
			selectionCrit.Columns.Add("SortField", typeof(string));
			this.dataGridView1.DataSource = selectionCrit;
		}
		public DataTable Students
		{
			get;
			private set;
		}
		private void SelectionCriteria_Click(object sender, EventArgs e)
		{
			// A dialog cancelled leaves filter as it was; an OK with no selected records but a
			// query title runs that query, and an OK with neither sets filter to null.
			var qry = new PackagingQuery();
			using (var frm = new FrmSelectionCriteria(qry, QueryBase.RecordType.Student, true))
			{
				frm.BrowseData += this.Packaging_BrowseData;
				if (frm.ShowDialog() == DialogResult.OK)
				{
					this.filter = frm.SelectedRecords;
					if (this.filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
					{
						this.filter = qry.RunQuery(frm.QueryTitle, QueryBase.RecordType.Student, true);
					}
				}
			}
		}

		/// <summary>
		/// Answers the selection dialog's browse request with every student whose Pkgstat fits the
		/// current mode and checkboxes, handing the rows back through e.Data.
		/// </summary>
		private void Packaging_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
		{
			using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					var sql = new List<string>
					{
						"SELECT",
						"tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_P_Student.VERTYPE, ", 
						"tbl_P_Student.ENDDATE, tbl_P_Student.READYDATE, tbl_P_Student.AWARDLTRDATE, ", 
						"tbl_P_Student.RECDATE, tbl_P_Student.EFC, tbl_P_Student.AYPROFILE, tbl_P_Student.DEFAULTSTATUS, ", 
						"tbl_P_Student.SAP, tbl_P_Student.BUDCODE, tbl_P_Student.BUDTITLE, tbl_P_Student.PELLEFC, ", 
						"tbl_P_Student.TI, tbl_P_Student.PC, tbl_P_Student.BUDGET, tbl_P_Student.HOUSEPLAN, ", 
						"tbl_P_Student.ORIGSOURCE, tbl_P_Student.UNMETAMOUNT, tbl_P_Student.INTWORKSTUDY, tbl_P_Student.INTLOAN, ", 
						"tbl_P_Student.PELLTOTAL, tbl_P_Student.PKGRSLT, tbl_P_Student.METHODCODE, tbl_P_Student.PKGSTAT, ", 
						"tbl_P_Student.ALMAILDT, tbl_P_Student.ALCT, tbl_P_Student.DIRSUB, tbl_P_Student.DIRUNS, tbl_P_Student.DIRPLUS, ", 
						"tbl_P_Student.EXPEXTERNAL, tbl_P_Student.AUTOZERO, tbl_P_Student.OVERAWARD, tbl_P_Student.PELL_ELIGIBLE, ", 
						"tbl_P_Student.EST_PELL, tbl_P_Student.DEGREE, tbl_P_Student.USERFORMULA1, tbl_P_Student.USERFORMULA2, ", 
						"tbl_P_Student.USERFORMULA3, tbl_P_Student.USERFORMULA4, tbl_P_Student.USERFORMULA5, tbl_P_Student.USERFORMULA6, ", 
						"tbl_P_Student.USERFORMULA7, tbl_P_Student.USERFORMULA8, tbl_P_Student.USERFORMULA9, tbl_P_Student.USERFORMULA10, ", 
						"tbl_P_Student.USERFORMULA11, tbl_P_Student.USERFORMULA12, tbl_P_Student.SIMPNEEDS, tbl_P_Student.BARRBASED, ", 
						"tbl_P_Student.REMAINNEED, tbl_P_Student.YRCOLL, tbl_P_Student.AWARDLTR, tbl_P_Student.PACKDATE, tbl_P_Student.AGGSUB, ", 
						"tbl_P_Student.AGGUNSUB, tbl_P_Student.AGGPERKINS, tbl_P_Student.NEXTBATCH, tbl_P_Student.ADDID, tbl_P_Student.ADDDATETIME, ", 
						"tbl_P_Student.UPDID, tbl_P_Student.UPDDATETIME, tbl_P_Student.PELLCOA, tbl_P_Student.PARSTLEGAL",
						"From Tbl_P_Student"
					};

					// Package takes R and U (plus H when checked); Unpackage and Repackage take P
					// (plus H and M when checked). OK_Click builds the same list, so the two must
					// change together.
					var statusList = new List<string>();
					switch (this.currentMode)
					{
					case DisplayMode.Package:
						statusList.Add("R");
						statusList.Add("U");
						if (this.includeHand.Checked)
						{
							statusList.Add("H");
						}

						break;
					case DisplayMode.Unpackage:
					case DisplayMode.Repackage:
						statusList.Add("P");
						if (this.includeHand.Checked)
						{
							statusList.Add("H");
						}

						if (this.includeManual.Checked)
						{
							statusList.Add("M");
						}

						break;
					}

					// The codes are joined with "','" inside outer quotes, so ["P","H","M"]
					// becomes WHERE Pkgstat in ('P','H','M').
					sql.Add(string.Format("WHERE Pkgstat in ('{0}')", string.Join("','", statusList.ToArray())));
					cmd.CommandText = string.Join(" ", sql);

					// create a new datatable and load the reader into it
					var students = new DataTable();
					students.Load(cmd.ExecuteReader());
					e.Data = students;
				}
			}
		}

		private void OK_Click(object sender, EventArgs e)
		{
			if (this.ValidateScreen())
			{
				// The join to tbl_A_Demographic supplies NAMEL and NAMEF; the status clause and an
				// optional date clause follow WHERE.
				var sql = new StringBuilder(
					@"SELECT Tbl_P_Student.SSNORIG, Tbl_P_Student.NAMEID, Tbl_P_Student.TRANS, Tbl_P_Student.EFC, Tbl_P_Student.RECDATE, Tbl_P_Student.ENDDATE, Tbl_P_Student.READYDATE, Tbl_A_Demographic.NAMEL, Tbl_A_Demographic.NAMEF FROM TBL_P_STUDENT inner join tbl_A_Demographic on Tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG WHERE ");

				var statusList = new List<string>();
				switch (this.currentMode)
				{
				case DisplayMode.Package:
					statusList.Add("R");
					statusList.Add("U");
					if (this.includeHand.Checked)
					{
						statusList.Add("H");
					}

					break;
				case DisplayMode.Unpackage:
				case DisplayMode.Repackage:
					statusList.Add("P");
					if (this.includeHand.Checked)
					{
						statusList.Add("H");
					}

					if (this.includeManual.Checked)
					{
						statusList.Add("M");
					}

					break;
				}

				sql.Append(string.Format("Pkgstat in ('{0}') ", string.Join("','", statusList.ToArray())));

				// The date clause follows the same parameter row as the constructor; for type U
				// the user-defined column lives in TBL_A_UserDatabase, so its clause is wrapped in
				// a SSNORIG subquery.
				var criteria = string.Empty;
				using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
				{
					conn.Open();
					using (var cmd = conn.CreateCommand())
					{
						cmd.CommandText = "SELECT PRIORITY_DATETYPE, USERDEF_DATENAME From tbl_P_ParmGeneral";
						var rdr = cmd.ExecuteReader();
						if (rdr.Read())
						{
							var dateType = rdr.GetString(0).ToUpper();
							switch (dateType)
							{
							case "A":
								criteria = this.BuildDateCriteria("tbl_P_Student.RECDATE");
								break;
							case "R":
								criteria = this.BuildDateCriteria("tbl_P_Student.READYDATE");
								break;
							case "P":
								criteria = this.BuildDateCriteria("tbl_P_Student.ENDDATE");
								break;
							case "U":
								var userdef = this.BuildDateCriteria(rdr.GetString(1));
								if (!string.IsNullOrEmpty(userdef))
								{
									criteria = string.Format("tbl_P_Student.SSNORIG in (SELECT SSNORIG from TBL_A_UserDatabase Where {0})", userdef);
								}
								break;
							}
						}

						// must close reader before using connection for anything else
						// otherwise will receive one of these errors:
						// "Invalid attempt to call FieldCount" or "Invalid attempt to Read when reader is closed"
						rdr.Close();

						if (!string.IsNullOrEmpty(criteria))
						{
							sql.Append("AND ").Append(criteria);
						}

						// The placeholders are positional "?", so parameters are added From then
						// To, the order they appear in BuildDateCriteria's between clause; with
						// only one date, one parameter meets one placeholder.
						cmd.CommandText = sql.ToString();
						var dtFrom = this.editFrom.Data as DateTime?;
						var dtTo = this.editTo.Data as DateTime?;
						if (dtFrom.HasValue)
						{
							cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", dtFrom.Value, null, -1));
						}

						if (dtTo.HasValue)
						{
							cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", dtTo.Value, null, -1));
						}

						// The query result is replaced by the merge with filter when a selection
						// was made.
						this.Students = new DataTable();
						this.Students.Load(cmd.ExecuteReader());

						if (this.filter != null)
						{
							var qry = new PackagingQuery();
							this.Students = qry.Merge(this.filter, this.Students);
						}

						// Non-empty sort rows are joined in grid order, so rows NAMEL and EFC give
						// "NAMEL, EFC"; no rows give an empty Sort, leaving rows in load order.
						var sortString = new List<string>();
						foreach (DataGridViewRow row in this.dataGridView1.Rows)
						{
							// a sort row left empty holds DBNull (Mono's grid keeps the rows clicked into)
							if (!string.IsNullOrEmpty(row.Cells[0].Value as string))
							{
								sortString.Add((string)row.Cells[0].Value);
							}
						}

						this.Students.DefaultView.Sort = string.Join(", ", sortString.ToArray());
						// Setting DialogResult closes the modal form; when ValidateScreen fails
						// this is never reached and the form stays open.
						this.DialogResult = DialogResult.OK;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when neither date is set, so OK_Click adds no date clause.
		/// </summary>
		private string BuildDateCriteria(string fieldname)
		{
			var result = string.Empty;
			var dtFrom = this.editFrom.Data as DateTime?;
			var dtTo = this.editTo.Data as DateTime?;

			// must use the DateValue function because if the Start and End dates are the same, then they are the same value.  We need timeless dates
			if (dtFrom.HasValue && dtTo.HasValue)
			{
				result = string.Format("DateValue([{0}]) between DateValue(?) and DateValue(?)", fieldname);
			}
			else if (dtFrom.HasValue)
			{
				result = string.Format("DateValue([{0}]) >= DateValue(?)", fieldname);
			}
			else if (dtTo.HasValue)
			{
				result = string.Format("DateValue([{0}]) <= DateValue(?)", fieldname);
			}

			return result;
		}

		/// <summary>
		/// Only a From date later than To is rejected; either date may be left empty.
		/// </summary>
		private bool ValidateScreen()
		{
			var ok = true;

			var dtFrom = this.editFrom.Data as DateTime?;
			var dtTo = this.editTo.Data as DateTime?;
			if (dtFrom.HasValue && dtTo.HasValue && dtFrom.Value > dtTo.Value)
			{
				ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE", MessageBoxButtons.OK, MessageBoxIcon.None);
				this.editTo.Focus();
				ok = false;
			}

			return ok;
		}

		private void HelpButton_Click(object sender, EventArgs e)
		{
			// Raises HelpRequested so the button and F1 reach the same handler,
			// FrmBatchPackage_HelpRequested.
			this.OnHelpRequested(new HelpEventArgs(new Point(this.buttonHelp.Left, this.buttonHelp.Top)));
		}

		private void FrmBatchPackage_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			Genlib.ShowHelp(this, "P", 2014);
		}

		/// <summary>
		/// Picks the form title, whether includeManual shows, and which status codes the queries
		/// accept.
		/// </summary>
		public enum DisplayMode
		{
			Package,
			Unpackage,
			Repackage
		}
	}
}
