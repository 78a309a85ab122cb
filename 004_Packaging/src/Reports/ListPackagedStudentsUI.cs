/*
 * Collects the options for the packaged-students report: a sort order from a combo box and two
 * check boxes. The constructor fills the fields from the data dictionary, then reads the priority
 * date type from the general parameters table to adjust the fourth sort option, and finally
 * selects the first option. Callers read SortOrder, IdentifyStudentsWOFunds and ExcludeFundData
 * afterwards; IsValid accepts every state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.Reports;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public partial class ListPackagedStudentsUI : UserControl
    {
        public string PriorityDatetype { get; set; } = string.Empty;

        public ListPackagedStudentsUI()
        {
            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // The priority date type decides the fourth sort option: with a known code, its
            // Tooltip column gets the localized label; without one, the row is deleted, so the
            // combo offers one fewer choice.
            string prioritydatetype = GetPriorityDateType();
            DataTable dt = (DataTable)gComboBoxSortOrder.DataSource;
            if (dt.Rows.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(prioritydatetype))
                {
                    // Index 3 is the fourth row, so a nonempty table must hold at least four rows
                    // here.
                    dt.Rows[3]["Tooltip"] = prioritydatetype;
                }
                else
                {
                    dt.Rows[3].Delete();
                }
            }
            gComboBoxSortOrder.SelectedIndex = 0;
        }

        public string SortOrder
        {
            get
            {
                // Returns an empty string when nothing is selected, so callers never receive null.
                if (gComboBoxSortOrder.SelectedValue != null)
                {
                    return gComboBoxSortOrder.SelectedValue.ToString();
                }
                else
                    return string.Empty;  
            }
        }

        public bool IdentifyStudentsWOFunds
        {
            get
            {
                return checkBoxIDStudentsWOFunds.Checked;
            }
        }

        public bool ExcludeFundData
        {
            get
            {
                return checkBoxExcludeFundData.Checked;
            }
        }

        public bool IsValid()
        {
            return true;
        }

        public string GetPriorityDateType()
        {
            string priority = string.Empty;
            using (IDbConnection con = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                con.Open();
                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "SELECT tbl_P_ParmGeneral.PRIORITY_DATETYPE FROM tbl_P_ParmGeneral";

                    priority = cmd.ExecuteScalar().ToString();
                }
            }

            // Codes A, P and R each map to a dictionary label and are kept in PriorityDatetype.
            // Any other value clears both; for example, "X" yields empty text.
            if (priority.Equals("A"))
            {
                PriorityDatetype = priority;
                priority = ApplicationObjects.DataDictionary.GetText("P.L.SortLPkgStudentsRecdDate");
            }
            else if (priority.Equals("P"))
            {
                PriorityDatetype = priority;
                priority = ApplicationObjects.DataDictionary.GetText("P.L.SortLPkgStudentsProcDate");
            }
            else if (priority.Equals("R"))
            {
                PriorityDatetype = priority;
                priority = priority = ApplicationObjects.DataDictionary.GetText("P.L.SortLPkgStudentsReadyDate");
            }
            else
            {
                priority = string.Empty;
                PriorityDatetype = priority;
            }
                
            return priority;
        }
    }
}
