/*
 * Collects the options for exporting packaging data: the external-export choice, a delimiter or
 * fixed-length layout, a format code, and an optional filter of selected records. ExportStatus,
 * FormatCode, IsFixedLength and GetDelimiter read the current control values on each call.
 * ValidateScreen checks the required entries and looks up the format code in tbl_A_UserLayout for
 * the module's identity code. The selection criteria button opens a dialog whose browse request is
 * answered with student rows chosen by the external-export combo, and the dialog's result is kept
 * in Filter.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Exports
{
	public partial class PackagingDataUI : UserControl
	{
		public PackagingDataUI()
		{
			this.InitializeComponent();

			// Runs after InitializeComponent, since it is given this control and the controls that
			// call creates.
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
		}

		#region Properties

		public string ExportStatus
		{
			// If SelectedValue is null, ToString throws here; the same holds for every
			// SelectedValue read below.
			get { return comboboxExportExternal.SelectedValue.ToString(); }
		}

		public string FormatCode
		{
			get { return (editboxFormatCode.Data).ToString(); }
		}

		/// <summary>
		/// Stays null until the selection criteria dialog returns OK; only SelectionCriteria_Click
		/// sets it.
		/// </summary>
		public DataTable Filter { get; protected set; }

		public bool IsFixedLength
		{
			// Case-sensitive substring test, so any selected value containing "Fixed" counts as
			// fixed length.
			get { return comboboxSelectDelimiter.SelectedValue.ToString().Contains("Fixed"); }
		}

		#endregion

		#region Methods

		public string GetDelimiter()
		{
			string delimiter = string.Empty;

			// Fixed length returns the empty string. Otherwise "Tab" is tested before "Comma", and
			// any other value uses the custom box's text.
			if (!this.IsFixedLength)
			{
				if (comboboxSelectDelimiter.SelectedValue.ToString().Contains("Tab"))
				{
					delimiter = "\t";
				}
				else if (comboboxSelectDelimiter.SelectedValue.ToString().Contains("Comma"))
				{
					delimiter = ",";
				}
				else
				{
					delimiter = editboxCustomDelimiter.Data.ToString();
				}
			}

			return delimiter;
        }

        public bool ValidateScreen()
        {
            bool pass = true;

            // Only checked while the box is visible, which is when "custom delimiter" is selected;
            // it returns at once so only one message is shown.
            if (editboxCustomDelimiter.Visible && (editboxCustomDelimiter.Data == null || string.IsNullOrEmpty(editboxCustomDelimiter.Data.ToString())))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);

                // Focus 
                editboxCustomDelimiter.Focus();

                // Bad value entered
                pass = false;
                return pass;
            }
            
            // The format code is checked even if the delimiter passed, and the database lookup
            // below runs only when it is nonempty.
            if (editboxFormatCode.Data == null || string.IsNullOrEmpty(editboxFormatCode.Data.ToString())) 
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);

                // Focus 
                editboxFormatCode.Focus();

                // Bad value entered
                pass = false;
            }
            else // Make sure the format code exists in the data
            {
                using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand command = conn.CreateCommand())
                    {
                        command.CommandText = "select [CODE] from tbl_A_UserLayout Where [Code] = ? and [System] = ?";
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Code", editboxFormatCode.Data));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("System", PackagingModule.Instance.IdentityCode));
                        object result = command.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches and DBNull when CODE is
                        // null; either one fails validation.
                        if (result == null || DBNull.Value.Equals(result))
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                            editboxFormatCode.Focus();
                            pass = false;
                        }
                    }
                }
            }

            return pass;
        }

		private void SelectDelimiter_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Case-insensitive whole-value compare, so "Custom Delimiter" matches but a value with
			// extra text does not.
			labelCustomDelimiter.Visible = String.Compare(comboboxSelectDelimiter.SelectedValue.ToString(), "custom delimiter", true) == 0;
			editboxCustomDelimiter.Visible = String.Compare(comboboxSelectDelimiter.SelectedValue.ToString(), "custom delimiter", true) == 0;
		}

		private void SelectionCriteria_Click(object sender, EventArgs e)
		{
			PackagingQuery query = new PackagingQuery();
			using (FrmSelectionCriteria frmSelectionCriteria = new FrmSelectionCriteria(query, QueryBase.RecordType.Full, true))
			{
				// The handler is attached before ShowDialog so the dialog can ask for rows while
				// it is open.
				frmSelectionCriteria.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(SelectionCriteria_BrowseData);
				if (frmSelectionCriteria.ShowDialog() == DialogResult.OK)
				{
					Filter = frmSelectionCriteria.SelectedRecords;
					// With no selected records but a query title, the saved query is run again to
					// build the filter; a dialog closed without OK leaves Filter as it was.
					if (Filter == null && !(string.IsNullOrEmpty(frmSelectionCriteria.QueryTitle)))
					{
						Filter = query.RunQuery(frmSelectionCriteria.QueryTitle, QueryBase.RecordType.Full, true);
					}
				}
			}
		}

		private void SelectionCriteria_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
		{
			using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				conn.Open();
				using (IDbCommand command = conn.CreateCommand())
				{
					//For exporting to external state system only		
					if (string.Compare(comboboxExportExternal.SelectedValue.ToString(), "B", true) != 0)
					{
						command.CommandText = "SELECT Tbl_P_Student.SSNORIG, Tbl_P_Student.NAMEID, Tbl_P_Student.TRANS, Tbl_A_Demographic.NAMEL, Tbl_A_Demographic.NAMEF, Tbl_P_Student.PKGSTAT, Tbl_P_Student.EFC from Tbl_P_Student Inner join Tbl_A_Demographic on Tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG WHERE ExpExternal = ?";
						command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", string.Compare(comboboxExportExternal.SelectedValue.ToString(), "Y", true) == 0));
					}
					else
					{
						command.CommandText = "SELECT Tbl_P_Student.SSNORIG, Tbl_P_Student.NAMEID, Tbl_P_Student.TRANS, Tbl_A_Demographic.NAMEL, Tbl_A_Demographic.NAMEF, Tbl_P_Student.PKGSTAT, Tbl_P_Student.EFC from Tbl_P_Student Inner join Tbl_A_Demographic on Tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG";
					}

					// The rows go back to the dialog through e.Data.
					e.Data = new DataTable();
					e.Data.Load(command.ExecuteReader());
					ApplicationObjects.DataDictionary.PrepDataTable(e.Data, string.Empty, new string[] { "Tbl_P_Student", "Tbl_A_Demographic" });
				}
			}
		}

		private void FormatCode_ButtonClicked(object sender, EventArgs e)
		{
			using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				conn.Open();
				using (IDbCommand command = conn.CreateCommand())
				{
					command.CommandText = "select [CODE], [Title] from tbl_A_UserLayout where [System] = ?";
					command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("System", PackagingModule.Instance.IdentityCode));

					DataTable table = new DataTable();
					table.Load(command.ExecuteReader());

					ApplicationObjects.DataDictionary.PrepDataTable(table, "*", new string[] { "tbl_A_UserLayout" });
					table.Columns["Title"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);
					using (var frmBrowse = new FrmBrowse(table, ApplicationObjects.DataDictionary.GetText("*.L.FileFormats(1)")))
					{
						if (frmBrowse.ShowDialog() == DialogResult.OK)
						{
							// ValidateScreen looks this code up again, so a picked code is still
							// checked against the table.
							editboxFormatCode.Data = frmBrowse.SelectedRow["Code"];
						}
					}
				}
			}
		}
        #endregion
    }
}
