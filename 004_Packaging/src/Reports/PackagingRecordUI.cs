namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// User interface for the packaging record report options.
    /// </summary>
    public partial class PackagingRecordUI : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingRecordUI" /> class.
        /// </summary>
        public PackagingRecordUI()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent so that the designer-created controls already exist
            // when the fields are set up.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // Starts on the SSN panel; IsValid checks the SSN only while panel 1 is not collapsed.
            this.ShowPanel(1);
        }

        /// <summary>
        /// Gets or sets the SSN.
        /// </summary>
        /// <value>
        /// The SSN.
        /// </value>
        public string SSN
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the sort order indicator.
        /// </summary>
        /// <value>
        /// The sort order.
        /// </value>
        public string SortOrder
        {
            get
            {
                if (this.gComboBox1.SelectedValue != null)
                {
                    return this.gComboBox1.SelectedValue.ToString();
                }

                // With no selection, callers get an empty string, never null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Shows the panel.
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void ShowPanel(int panel)
        {
            // Any value other than 1 or 2 leaves both panels as they are.
            if (panel == 1)
            {
                this.splitContainer1.Panel1Collapsed = false;
                this.splitContainer1.Panel1.Show();
                this.splitContainer1.Panel2Collapsed = true;
                this.splitContainer1.Panel2.Hide();
            }
            else if (panel == 2)
            {
                this.splitContainer1.Panel1Collapsed = true;
                this.splitContainer1.Panel1.Hide();
                this.splitContainer1.Panel2Collapsed = false;
                this.splitContainer1.Panel2.Show();
            }
        }

        /// <summary>
        /// Determines whether [is valid].
        /// </summary>
        /// <returns><c>true</c> if [is valid] [the specified SSN]; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            bool retVal = false;

            // An SSN is required only while panel 1 is showing; a null or empty entry fails before
            // any database access.
            if (!this.splitContainer1.Panel1Collapsed)
            {
                if (this.gEditBoxButtonSSN.Data == null
                    || (this.gEditBoxButtonSSN.Data != null
                            && string.IsNullOrEmpty(this.gEditBoxButtonSSN.Data.ToString())))
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                    this.gEditBoxButtonSSN.Focus();
                    retVal = false;
                    return retVal;
                }
            }

            if (!this.splitContainer1.Panel1Collapsed)
            {
                retVal = true;

                // Verify the SSN exists
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // The positional ? placeholder is filled by the single parameter added
                        // below.
                        cmd.CommandText = "select [SSNORIG] from tbl_A_Demographic Where [SSNORIG] = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.gEditBoxButtonSSN.Data));

                        object obj = cmd.ExecuteScalar();
                        // No matching row makes ExecuteScalar return null; the DBNull check also
                        // covers a matched row whose SSNORIG is null.
                        if (obj == null || DBNull.Value.Equals(obj))
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                            this.gEditBoxButtonSSN.Focus();
                            retVal = false;
                        }
                    }
                }
            }
            else
            {
                // With panel 1 collapsed there is no SSN to check, so the options are always
                // valid.
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Handles the ButtonClicked event of the gEditBoxButtonSSN control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void GEditBoxButtonSSN_ButtonClicked(object sender, EventArgs e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The inner join lists only SSNs present in both tbl_A_Demographic and
                    // tbl_P_Student.
                    cmd.CommandText = "select tbl_P_Student.[SSNORIG], tbl_A_Demographic.[NAMEL], tbl_A_Demographic.[NAMEF] from tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG";

                    DataTable dtResults = new DataTable("tbl_A_Demographic");
                    dtResults.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dtResults, "B", new string[] { "tbl_A_Demographic" });

                    dtResults.Columns["SSNORIG"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);

                    dtResults.Columns["SSNORIG"].Caption = ApplicationObjects.DataDictionary.GetCaption("STUDENTSSNORIG", DataDictionaryEnum.DDElementType.Field, "P", true);
                    dtResults.Columns["NAMEL"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dtResults.Columns["NAMEF"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);

                    dtResults.DefaultView.Sort = "SSNORIG";

                    // ToTable copies the view so the browse list keeps the SSNORIG sort set above.
                    using (FrmBrowse frmBrowse = new FrmBrowse(dtResults.DefaultView.ToTable(), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("B.F.SSNORIG"))))
                    {
                        if (frmBrowse.ShowDialog() == DialogResult.OK)
                        {
                            // Only an OK result changes the box; cancelling keeps the previous
                            // entry.
                            this.gEditBoxButtonSSN.Data = frmBrowse.SelectedRow["SSNORIG"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Load event of the PackagingRecordUI control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void PackagingRecordUI_Load(object sender, EventArgs e)
        {
            // An SSN set before Load is shown and locked, so the user cannot pick a different one.
            if (!string.IsNullOrEmpty(this.SSN))
            {
                this.gEditBoxButtonSSN.Data = this.SSN;
                this.gEditBoxButtonSSN.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the Leave event of the PackagingRecordUI control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void PackagingRecordUI_Leave(object sender, EventArgs e)
        {
            // SSN is copied back only when the box has text and data, so clearing the box leaves
            // the last SSN in place.
            if (!string.IsNullOrWhiteSpace(this.gEditBoxButtonSSN.Text)
                && this.gEditBoxButtonSSN.Data != null)
            {
                this.SSN = this.gEditBoxButtonSSN.Data.ToString();
            }
        }
    }
}
