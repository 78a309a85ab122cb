/*
 * Provides the sort-order picker for the unpackaged students list and adapts its choices to the
 * school's configured priority date type. The constructor fills the fields from the data
 * dictionary, then reads the date type through GetPriorityDateType, which also records the raw
 * code in PriorityDatetype. The fourth sort entry is then either given that date's label as its
 * tooltip or removed. SortOrder hands the selected value to the caller.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;

namespace DradaVia.ED.Gov.Packaging.Reports {
    public partial class ListUnpackagedStudentsUI : UserControl {
        /// <summary>
        /// Holds the raw code A, P or R read by GetPriorityDateType, or empty for any other value;
        /// the constructor sets it.
        /// </summary>
        public string PriorityDatetype { get; set; } = string.Empty;
        public ListUnpackagedStudentsUI() {
            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this);

            var priorityDatetype = GetPriorityDateType();

            // The cast expects the combo box to be bound to a DataTable by this point. Delete
            // marks the row deleted, which hides it from the table's default view that the bound
            // list shows.
            var dt = (DataTable)gComboBoxSortOrder.DataSource;
            if (dt.Rows.Count > 0) {
                if (!string.IsNullOrWhiteSpace(priorityDatetype)) {
                    dt.Rows[3]["Tooltip"] = priorityDatetype;
                } else {
                    dt.Rows[3].Delete();
                }
            }
            gComboBoxSortOrder.SelectedIndex = 0;
        }

        public string SortOrder {
            get {
                // Returns empty when nothing is selected rather than null.
                return gComboBoxSortOrder.SelectedValue != null ? gComboBoxSortOrder.SelectedValue.ToString() : string.Empty;
            }
        }

        public bool IsValid() {
            return true;
        }

        public string GetPriorityDateType() {
            var priorityDatetype = string.Empty;

            using(IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection()) {
                conn.Open();
                using(IDbCommand cmd = conn.CreateCommand()) {
                    cmd.CommandText = "SELECT tbl_P_ParmGeneral.PRIORITY_DATETYPE FROM tbl_P_ParmGeneral";

                    priorityDatetype = cmd.ExecuteScalar().ToString();
                }
            }

            // Each recognised code keeps the raw letter in PriorityDatetype and returns its
            // localized label. For example, "P" leaves PriorityDatetype as "P" and returns the
            // text for P.L.SortLPkgStudentsProcDate.
            if (priorityDatetype.Equals("A")) {
                PriorityDatetype = priorityDatetype;
                priorityDatetype = ApplicationObjects.DataDictionary.GetText("P.L.SortLPkgStudentsRecdDate");
            } else if (priorityDatetype.Equals("P")) {
                PriorityDatetype = priorityDatetype;
                priorityDatetype = ApplicationObjects.DataDictionary.GetText("P.L.SortLPkgStudentsProcDate");
            } else if (priorityDatetype.Equals("R")) {
                PriorityDatetype = priorityDatetype;
                priorityDatetype = priorityDatetype = ApplicationObjects.DataDictionary.GetText("P.L.SortLPkgStudentsReadyDate");
            } else {
                priorityDatetype = string.Empty;
                PriorityDatetype = priorityDatetype;
            }

            return priorityDatetype;
        }
    }
}
