/*
 * Collects the inputs for a document tracking report in a control split into two panels. The left
 * panel takes a student's SSN, either typed or picked from a browse list, and the right panel
 * offers a sort choice and a document status. A caller picks which half is visible with ShowPanel
 * and calls IsValid before running. It then reads the SSN, SortOrder and DocumentStatus properties
 * as plain strings. IsValid checks the SSN only while its panel is showing, and then requires that
 * SSN to exist in tbl_A_Demographic.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    public partial class ListDocTrackingByStudentUI : System.Windows.Forms.UserControl
    {
        public ListDocTrackingByStudentUI()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since it is handed this control after that call has
            // created all the child controls.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }

        /// <summary>
        /// Empty string rather than null when no SSN has been entered or chosen, so callers can
        /// test the result with string.IsNullOrEmpty.
        /// </summary>
        public string SSN
        {
            get
            {
                if (gEditBoxButtonSSN.Data != null)
                    return gEditBoxButtonSSN.Data.ToString();
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the sort combo box's selected value as text, or an empty string when nothing is
        /// selected; DocumentStatus below works the same way.
        /// </summary>
        public string SortOrder
        {
            get
            {
                if (gComboBox1.SelectedValue != null)
                    return gComboBox1.SelectedValue.ToString();
                else
                    return string.Empty;
            }
        }

        public string DocumentStatus
        {
            get
            {
                if (gComboBoxDocStatus.SelectedValue != null)
                    return gComboBoxDocStatus.SelectedValue.ToString();
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Shows one half of the split: 1 shows the SSN panel, 2 shows the sort and status panel,
        /// and any other number leaves both panels as they are. IsValid reads Panel1Collapsed to
        /// decide whether the SSN must be checked, so the collapsed flags set here drive
        /// validation.
        /// </summary>
        public void ShowPanel(int panel)
        {
            if (panel == 1)
            {
                splitContainer1.Panel1Collapsed = false;
                splitContainer1.Panel1.Show();
                splitContainer1.Panel2Collapsed = true;
                splitContainer1.Panel2.Hide();
            }
            else if (panel == 2)
            {
                splitContainer1.Panel1Collapsed = true;
                splitContainer1.Panel1.Hide();
                splitContainer1.Panel2Collapsed = false;
                splitContainer1.Panel2.Show();
            }
        }

        public bool IsValid()
        {
            bool results = false;

            // validate panel1 input
            if (!splitContainer1.Panel1Collapsed)
            {
                // An SSN is required while its panel is shown; null and an empty string both fail,
                // a message is shown and focus returns to the box.
                if (gEditBoxButtonSSN.Data == null || (gEditBoxButtonSSN.Data != null && string.IsNullOrEmpty(gEditBoxButtonSSN.Data.ToString())))
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                    gEditBoxButtonSSN.Focus();
                    results = false;
                    return results;
                }
            }

            // Looks the entered SSN up in tbl_A_Demographic. ExecuteScalar gives null when no row
            // matches, and DBNull is treated the same way, so both cases end with an invalid value
            // message and a false result.
            if (!splitContainer1.Panel1Collapsed)
            {
                results = true;

                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "select [SSNORIG] from tbl_A_Demographic Where [SSNORIG] = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", gEditBoxButtonSSN.Data, null, -1, null));
                        object objResult = cmd.ExecuteScalar();
                        if (objResult == null || (objResult != null && System.DBNull.Value.Equals(objResult)))
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                            gEditBoxButtonSSN.Focus();
                            results = false;
                        }
                    }
                }
            }
            else
            {
                // With the SSN panel collapsed there is nothing to check, so the sort and status
                // choices are accepted as they are.
                results = true;
            }

            return results;
        }

        /// <summary>
        /// Opens a browse list of students whose HAS_DOCUTRACK is -1, sorted by SSNORIG, and copies
        /// the chosen row's SSNORIG into the box when the dialog closes with OK; cancelling leaves
        /// the box unchanged.
        /// </summary>
        private void GEditBoxButtonSSN_ButtonClicked(object sender, EventArgs e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select [SSNORIG], [NAMEL], [NAMEF] from tbl_A_Demographic where HAS_DOCUTRACK = -1";
                    DataTable dataTable = new DataTable("tbl_A_Demographic");
                    dataTable.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dataTable, "B", new string[] { "tbl_A_Demographic" });

                    // SSN and last name columns fit their content, and the first name column takes
                    // the remaining width of the browse grid.
                    dataTable.Columns["SSNORIG"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dataTable.Columns["NAMEL"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dataTable.Columns["NAMEF"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);

                    // ToTable on the sorted view hands FrmBrowse a copy of the rows already in
                    // SSNORIG order.
                    dataTable.DefaultView.Sort = "SSNORIG";
                    using (FrmBrowse frmBrowse = new FrmBrowse(dataTable.DefaultView.ToTable(), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("B.F.SSNORIG"))))
                    {
                        if (frmBrowse.ShowDialog() == DialogResult.OK)
                            gEditBoxButtonSSN.Data = frmBrowse.SelectedRow["SSNORIG"];
                    }
                }
            }
        }
    }
}
