/*
 * Collects the options for a students-by-fund-code report: an optional fund code, a report type
 * and a sort order, which callers read back as strings through three read-only properties. The
 * fund code can be typed or picked from a browse dialog that lists every code in tbl_P_Fund.
 * IsValid checks a non-empty code against that same table. The two combo boxes are read only
 * through SelectedValue, so an empty string comes back until a value is selected.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class ListStudentsByFundCodeUI : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListStudentsByFundCodeUI" /> class.
        /// </summary>
        public ListStudentsByFundCodeUI()
        {
            // InitializeComponent must run first, because the data-dictionary call below receives
            // this control, and its labels, edit box and combo boxes only exist once they are
            // created here.
            this.InitializeComponent();

            //Init text for all fields
            ApplicationObjects.DataDictionary.InitAllFields(this);
        }

        /// <summary>
        /// Callers never get null from this property: with no selection the result is an empty
        /// string.
        /// </summary>
        public string SortOrder
        {
            get
            {
                return this.gComboBoxSortOrder.SelectedValue != null ? this.gComboBoxSortOrder.SelectedValue.ToString() : string.Empty;
            }
        }

        public string ReportType
        {
            get
            {
                return this.gComboBoxReportType.SelectedValue != null ? this.gComboBoxReportType.SelectedValue.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Data is converted with ToString, and a missing value gives an empty string, the same
        /// case IsValid treats as no fund code.
        /// </summary>
        public string FundCode
        {
            get
            {
                return (this.gEditBoxButtonFundCode.Data != null) ? this.gEditBoxButtonFundCode.Data.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Returns True if all entries are valid
        /// </summary>
        public bool IsValid()
        {
            bool isValid = true;

            // A blank fund code skips the database check and counts as valid, so only a non-empty
            // code can fail.
            if ((this.gEditBoxButtonFundCode.Data != null) && !string.IsNullOrEmpty(this.gEditBoxButtonFundCode.Data.ToString()))
            {
                // Validate fund code
                using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    cn.Open();

                    using (var cmd = cn.CreateCommand())
                    {
                        // create the CommandText from Raw SQL
                        cmd.CommandText = "select [CODE] from tbl_P_Fund Where [CODE] = ?";

                        // create the Parameter
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", this.gEditBoxButtonFundCode.Data));

                        // Execute the Select statement.
                        var code = cmd.ExecuteScalar();

                        // ExecuteScalar gives null when no row matches and DBNull when the first
                        // column is null. Either way the code is not in tbl_P_Fund, so the user
                        // gets a message, focus returns to the field and the result becomes false.
                        if ((code == null) || DBNull.Value.Equals(code))
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                            this.gEditBoxButtonFundCode.Focus();
                            isValid = false;
                        }
                    }
                }
            }

            return isValid;
        }

        private void GEditBoxButtonFundCode_ButtonClicked(object sender, EventArgs e)
        {
            // Loads all fund codes, lets the user pick one and writes its CODE into the edit box;
            // cancelling the dialog leaves the current value unchanged.
            FrmBrowse frm;

            // Get a connection to the database using ApplicationObjects
            using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();

                using (var cmd = cn.CreateCommand())
                {
                    // create the CommandText from Raw SQL
                    cmd.CommandText = "select [CODE] from tbl_P_Fund ";

                    // create the DataTable
                    var sqlDa = new DataTable();

                    // Populate the DataTable by executing the Select statement.
                    sqlDa.Load(cmd.ExecuteReader());

                    // Init column text
                    ApplicationObjects.DataDictionary.PrepDataTable(sqlDa, "P", new[] { "tbl_P_Fund" });

                    // Sort the DataTable
                    sqlDa.DefaultView.Sort = "CODE";

                    // Show the browse form
                    string header = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("P.F.FUNDCODE"));
                    // ToTable copies the rows in the view's sort order, so the browse form
                    // receives the codes already sorted by CODE; the using block disposes the form
                    // once the dialog closes.
                    using (frm = new FrmBrowse(sqlDa.DefaultView.ToTable(), header))
                    {
                        // If a row has been successfully selected
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            // Set the Data Object in the EditBoxButton to the code of the selected row
                            this.gEditBoxButtonFundCode.Data = frm.SelectedRow["CODE"];
                        }
                    }
                }
            }
        }

        #region Component Designer generated code

        private IContainer components = null;
        /// <summary>
        /// Layout grid with three columns, the last taking the remaining width, and four rows, the
        /// last absorbing leftover height; labels sit in column 0 and their inputs in column 1 of
        /// rows 0 to 2.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelFundCodes;
        private System.Windows.Forms.Label labelSortOrder;
        private GEditBoxButton gEditBoxButtonFundCode;
        private System.Windows.Forms.Label labelReportType;
        private GComboBox gComboBoxReportType;
        private GComboBox gComboBoxSortOrder;

        /// <summary>
        /// Disposes the components container only on an explicit dispose and only when it exists,
        /// then lets the base class release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Colour", Justification = "Generated by Visual Designer Tool")]
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelFundCodes = new System.Windows.Forms.Label();
            this.labelSortOrder = new System.Windows.Forms.Label();
            this.gEditBoxButtonFundCode = new GEditBoxButton();
            this.labelReportType = new System.Windows.Forms.Label();
            this.gComboBoxReportType = new GComboBox();
            this.gComboBoxSortOrder = new GComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelFundCodes, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelSortOrder, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonFundCode, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelReportType, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxReportType, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxSortOrder, 1, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(314, 198);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelFundCodes
            // 
            this.labelFundCodes.AutoSize = true;
            this.labelFundCodes.Location = new System.Drawing.Point(3, 3);
            this.labelFundCodes.Margin = new System.Windows.Forms.Padding(3);
            this.labelFundCodes.Name = "labelFundCodes";
            this.labelFundCodes.Size = new System.Drawing.Size(95, 13);
            this.labelFundCodes.TabIndex = 0;
            this.labelFundCodes.Text = "P.F.FUNDCODE[:]";
            this.labelFundCodes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelSortOrder
            // 
            this.labelSortOrder.AutoSize = true;
            this.labelSortOrder.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelSortOrder.Location = new System.Drawing.Point(3, 56);
            this.labelSortOrder.Margin = new System.Windows.Forms.Padding(3);
            this.labelSortOrder.Name = "labelSortOrder";
            this.labelSortOrder.Size = new System.Drawing.Size(133, 13);
            this.labelSortOrder.TabIndex = 2;
            this.labelSortOrder.Text = "*.L.Sort_SSN_LastName[:]";
            this.labelSortOrder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gEditBoxButtonFundCode
            // 
            this.gEditBoxButtonFundCode.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gEditBoxButtonFundCode.DecimalPlaces = 0;
            this.gEditBoxButtonFundCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.gEditBoxButtonFundCode.EndDate = null;

            this.gEditBoxButtonFundCode.Location = new System.Drawing.Point(142, 3);
            this.gEditBoxButtonFundCode.Mask = "";
            this.gEditBoxButtonFundCode.MaximumValue = null;
            this.gEditBoxButtonFundCode.MinimumValue = null;
            this.gEditBoxButtonFundCode.Name = "gEditBoxButtonFundCode";
            this.gEditBoxButtonFundCode.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gEditBoxButtonFundCode.Size = new System.Drawing.Size(121, 20);
            this.gEditBoxButtonFundCode.StartDate = null;
            this.gEditBoxButtonFundCode.TabIndex = 1;
            this.gEditBoxButtonFundCode.Tag = "P.F.FUNDCODE";
            this.gEditBoxButtonFundCode.ButtonClicked += new System.EventHandler<System.EventArgs>(this.GEditBoxButtonFundCode_ButtonClicked);
            // 
            // labelReportType
            // 
            this.labelReportType.AutoSize = true;
            this.labelReportType.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelReportType.Location = new System.Drawing.Point(3, 29);
            this.labelReportType.Margin = new System.Windows.Forms.Padding(3);
            this.labelReportType.Name = "labelReportType";
            this.labelReportType.Size = new System.Drawing.Size(133, 13);
            this.labelReportType.TabIndex = 1;
            this.labelReportType.Text = "P.L.ReportType[:]";
            this.labelReportType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxReportType
            // 
            this.gComboBoxReportType.BackColor = System.Drawing.SystemColors.Window;
            this.gComboBoxReportType.Changed = false;
            this.gComboBoxReportType.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gComboBoxReportType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.gComboBoxReportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gComboBoxReportType.FormattingEnabled = true;
            this.gComboBoxReportType.Increment = 0;
            this.gComboBoxReportType.InitialValue = null;
            this.gComboBoxReportType.IsAllState = false;
            this.gComboBoxReportType.IsDirty = false;
            this.gComboBoxReportType.IsIncremental = false;
            this.gComboBoxReportType.IsState = false;
            this.gComboBoxReportType.IsYesNo = false;
            this.gComboBoxReportType.Location = new System.Drawing.Point(142, 29);
            this.gComboBoxReportType.Max = 0;
            this.gComboBoxReportType.MaxDropDownItems = 5;
            this.gComboBoxReportType.Min = 0;
            this.gComboBoxReportType.Name = "gComboBoxReportType";
            this.gComboBoxReportType.Pad = 0;
            this.gComboBoxReportType.Required = false;
            this.gComboBoxReportType.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gComboBoxReportType.Size = new System.Drawing.Size(121, 21);
            this.gComboBoxReportType.TabIndex = 3;
            this.gComboBoxReportType.Tag = "P.L.ReportType";
            this.gComboBoxReportType.ToolTipMember = "";
            this.gComboBoxReportType.Zero = false;
            // 
            // gComboBoxSortOrder
            // 
            this.gComboBoxSortOrder.BackColor = System.Drawing.SystemColors.Window;
            this.gComboBoxSortOrder.Changed = false;
            this.gComboBoxSortOrder.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gComboBoxSortOrder.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.gComboBoxSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gComboBoxSortOrder.FormattingEnabled = true;
            this.gComboBoxSortOrder.Increment = 0;
            this.gComboBoxSortOrder.InitialValue = null;
            this.gComboBoxSortOrder.IsAllState = false;
            this.gComboBoxSortOrder.IsDirty = false;
            this.gComboBoxSortOrder.IsIncremental = false;
            this.gComboBoxSortOrder.IsState = false;
            this.gComboBoxSortOrder.IsYesNo = false;
            this.gComboBoxSortOrder.Location = new System.Drawing.Point(142, 56);
            this.gComboBoxSortOrder.Max = 0;
            this.gComboBoxSortOrder.MaxDropDownItems = 5;
            this.gComboBoxSortOrder.Min = 0;
            this.gComboBoxSortOrder.Name = "gComboBoxSortOrder";
            this.gComboBoxSortOrder.Pad = 0;
            this.gComboBoxSortOrder.Required = false;
            this.gComboBoxSortOrder.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gComboBoxSortOrder.Size = new System.Drawing.Size(121, 21);
            this.gComboBoxSortOrder.TabIndex = 4;
            this.gComboBoxSortOrder.Tag = "*.L.Sort_SSN_LastName";
            this.gComboBoxSortOrder.ToolTipMember = "";
            this.gComboBoxSortOrder.Zero = false;
            // 
            // ListStudentsByFundCodeUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ListStudentsByFundCodeUI";
            this.Size = new System.Drawing.Size(314, 198);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
