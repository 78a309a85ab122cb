/*
 * Collects the funds forecast options in a user control: a fund code box with a browse button and
 * a sort order list. ShowPanel shows the box for one fund or hides it, and a hidden box makes
 * FundCode empty, the value for every fund. IsValid checks only a visible box: it demands a code
 * and looks it up in tbl_P_Fund. The browse button lists every fund's code and title in a
 * FrmBrowse dialog and puts the chosen code into the box.
 */
namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// User interface for the funds forecast options: one fund (single) or every fund (multiple), and the sort order.
    /// </summary>
    public class ListFundsForecastUI : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListFundsForecastUI" /> class.
        /// </summary>
        public ListFundsForecastUI()
        {
            // The controls must exist before InitAllFields runs over them.
            this.InitializeComponent();

            ApplicationObjects.DataDictionary.InitAllFields(this);

            // Starts in single-fund mode with the fund code shown.
            this.ShowPanel(1);
        }

        /// <summary>
        /// Gets the sort order: FundCode, or AidType.
        /// </summary>
        public string SortOrder
        {
            get
            {
                // Empty when nothing is selected.
                return this.gComboBoxSortOrder.SelectedValue != null ? this.gComboBoxSortOrder.SelectedValue.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Gets the fund reported; empty for every fund.
        /// </summary>
        public string FundCode
        {
            get
            {
                // A hidden box gives an empty code even if it still holds data, so switching to
                // every fund needs no clearing.
                return (this.gEditBoxButtonFundCode.Visible && this.gEditBoxButtonFundCode.Data != null) ? this.gEditBoxButtonFundCode.Data.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Shows the fund code of one fund (1), or hides it to report every fund (2).
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void ShowPanel(int panel)
        {
            // Any value but 1 hides both, so ShowPanel(2) and ShowPanel(0) act alike.
            this.labelFundCodes.Visible = panel == 1;
            this.gEditBoxButtonFundCode.Visible = panel == 1;
        }

        /// <summary>
        /// Returns True if all entries are valid: a fund code of tbl_P_Fund when one fund is reported
        /// </summary>
        public bool IsValid()
        {
            bool isValid = true;

            // With the box hidden nothing is checked and the result is true.
            if (this.gEditBoxButtonFundCode.Visible)
            {
                if (string.IsNullOrEmpty(this.FundCode))
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                    this.gEditBoxButtonFundCode.Focus();
                    // Returns before the database lookup, so an empty code shows only the
                    // entry-required message.
                    return false;
                }

                using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    cn.Open();

                    using (var cmd = cn.CreateCommand())
                    {
                        cmd.CommandText = "select [CODE] from tbl_P_Fund Where [CODE] = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", this.FundCode));

                        // ExecuteScalar gives null when no fund has the code, which counts as
                        // invalid along with DBNull.
                        var code = cmd.ExecuteScalar();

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
            using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();

                using (var cmd = cn.CreateCommand())
                {
                    // No filter, so the browse list holds every fund.
                    cmd.CommandText = "select [CODE], [TITLE] from tbl_P_Fund ";

                    var funds = new DataTable();
                    funds.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(funds, "P", new[] { "tbl_P_Fund" });
                    funds.DefaultView.Sort = "CODE";

                    string header = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("P.F.FUNDCODE"));
                    // ToTable copies the view in its sorted order, so the dialog lists funds by
                    // code.
                    using (FrmBrowse frm = new FrmBrowse(funds.DefaultView.ToTable(), header))
                    {
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            // The box changes only when the dialog closes with OK.
                            this.gEditBoxButtonFundCode.Data = frm.SelectedRow["CODE"];
                        }
                    }
                }
            }
        }

        #region Component Designer generated code

        private IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelFundCodes;
        private System.Windows.Forms.Label labelSortOrder;
        private GEditBoxButton gEditBoxButtonFundCode;
        private GComboBox gComboBoxSortOrder;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a three-column, three-row table: fund code in row 0 and sort order in row 1,
        /// with the last row and column stretching to fill the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelFundCodes = new System.Windows.Forms.Label();
            this.labelSortOrder = new System.Windows.Forms.Label();
            this.gEditBoxButtonFundCode = new GEditBoxButton();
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
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonFundCode, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelSortOrder, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxSortOrder, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(314, 198);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelFundCodes
            // 
            this.labelFundCodes.AutoSize = true;
            this.labelFundCodes.Margin = new System.Windows.Forms.Padding(3);
            this.labelFundCodes.Name = "labelFundCodes";
            this.labelFundCodes.TabIndex = 0;
            this.labelFundCodes.Text = "P.F.FUNDCODE[:]";
            this.labelFundCodes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gEditBoxButtonFundCode
            // 
            this.gEditBoxButtonFundCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.gEditBoxButtonFundCode.Name = "gEditBoxButtonFundCode";
            this.gEditBoxButtonFundCode.Size = new System.Drawing.Size(121, 20);
            this.gEditBoxButtonFundCode.TabIndex = 1;
            this.gEditBoxButtonFundCode.Tag = "P.F.FUNDCODE";
            this.gEditBoxButtonFundCode.ButtonClicked += new System.EventHandler<System.EventArgs>(this.GEditBoxButtonFundCode_ButtonClicked);
            // 
            // labelSortOrder
            // 
            this.labelSortOrder.AutoSize = true;
            this.labelSortOrder.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelSortOrder.Margin = new System.Windows.Forms.Padding(3);
            this.labelSortOrder.Name = "labelSortOrder";
            this.labelSortOrder.TabIndex = 2;
            this.labelSortOrder.Text = "P.L.SortFundsForecast[:]";
            this.labelSortOrder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxSortOrder
            // 
            this.gComboBoxSortOrder.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.gComboBoxSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gComboBoxSortOrder.Name = "gComboBoxSortOrder";
            this.gComboBoxSortOrder.Size = new System.Drawing.Size(121, 21);
            this.gComboBoxSortOrder.TabIndex = 3;
            this.gComboBoxSortOrder.Tag = "P.L.SortFundsForecast";
            // 
            // ListFundsForecastUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ListFundsForecastUI";
            this.Size = new System.Drawing.Size(314, 198);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
