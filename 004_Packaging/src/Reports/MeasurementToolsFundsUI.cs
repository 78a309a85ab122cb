/*
 * Lets the user pick the fund code that limits the measurement-tools funds report. The button
 * opens a browse dialog listing fund codes from tbl_P_Fund, and a confirmed choice is stored in
 * the edit box. FundCode returns that choice as text.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public partial class MeasurementToolsFundsUI : UserControl
    {
        public MeasurementToolsFundsUI()
        {
            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this);
        }

        public string FundCode
        {
            get
            {
                // Returns empty when nothing is chosen, which leaves the report unfiltered.
                return (gEditBoxButtonFundCode.Data != null) ? gEditBoxButtonFundCode.Data.ToString() : string.Empty;
            }
        }

        private void GEditBoxButtonFundCode_ButtonClicked(object sender, EventArgs e)
        {
            using(IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();

                using(IDbCommand cmd = conn.CreateCommand())
                {
                    // Lists each distinct CODE other than 'z'; the rows are sorted by CODE, and
                    // DefaultView.ToTable copies them in that order for the dialog.
                    cmd.CommandText = "SELECT DISTINCT tbl_P_Fund.CODE FROM tbl_P_Fund WHERE tbl_P_Fund.CODE <>'z'";

                    System.Data.DataTable tblPFund = new System.Data.DataTable ("tbl_P_Fund");
                    tblPFund.Load (cmd.ExecuteReader ());

                    ApplicationObjects.DataDictionary.PrepDataTable (tblPFund, "P", "tbl_P_Fund");
                    tblPFund.Columns["CODE"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);
                    tblPFund.DefaultView.Sort = "CODE";

                    // The dialog title fills the select-records text's first placeholder with the
                    // fund-code label. On cancel the edit box keeps its previous value.
                    using(FrmBrowse f = new FrmBrowse(tblPFund.DefaultView.ToTable(), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("P.F.FUNDCODE"))))
                    {
                        if(f.ShowDialog() == DialogResult.OK)
                        {
                            gEditBoxButtonFundCode.Data = f.SelectedRow["CODE"];
                        }
                    }
                }
            }
        }
    }
}
