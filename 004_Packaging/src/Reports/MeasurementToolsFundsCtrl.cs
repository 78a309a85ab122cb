/*
 * Builds a fixed-format summary of fund awards and student counts per aid type, optionally
 * narrowed to one fund code. QueryData fills reportData with fund rows and distinct
 * student/aid-type pairs, and stores two headcounts in fields. SetupEngine then creates the report
 * engine and a two-column table. PrintRecord writes three blocks of label/value rows into that
 * table, each value computed by the Calc helpers from the cached tables. The helpers index
 * reportData by position, so QueryData must run before PrintRecord and add its tables in the order
 * shown.
 */
using System;
using System.Data;
using DradaVia.ED.Gov.Packaging;

namespace DradaVia.ED.Gov.Packaging.Reports {
    public class MeasurementToolsFundsCtrl : PackagingReportCtrlBase {
        /// <summary>
        /// Table 0 holds the fund rows and table 1 the distinct student and aid-type pairs;
        /// QueryData adds both.
        /// </summary>
        private DataSet reportData = new DataSet();
        private IFixedFormatReportTable table;
        /// <summary>
        /// Headcount of distinct student rows whose package status is P, H or M; it is the
        /// denominator of every percentage.
        /// </summary>
        private int totalNumberStudentsRecvFinAid;
        /// <summary>
        /// Headcount of demographic rows; it is printed as a total but used in no percentage.
        /// </summary>
        private int totalNumberStudentsApplyFinAid;

        /// <summary>
        /// When null or empty no filter is applied; it narrows only the fund query, not the student
        /// counts.
        /// </summary>
        public string FundCode { protected get; set; }

        /// <summary>
        /// Runs four queries over one connection, reusing the command by replacing its text. A
        /// second call on the same instance would add a second table named MainData, which DataSet
        /// rejects; Run in MeasurementToolsFundsOptions creates a new instance each time. Returns 1
        /// once all queries finish, and failures surface as exceptions.
        /// </summary>
        protected override int QueryData() {
            int returnValue = 0;

            using(IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection()) {
                conn.Open();
                using(IDbCommand cmd = conn.CreateCommand()) {
                    PackagingQuery package = new PackagingQuery();
                    string query = @"SELECT Code, Title, AidType, Query, FundAward, BeginBalance, AdjToBalance, currBalance, Students, Keep_Fund, ImportedData, ADDID, ADDDateTime, UPDATEID, UPDATEDATETIME FROM tbl_P_Fund";

                    // The ? is a positional placeholder, so the parameter is added only when the
                    // WHERE clause is appended.
                    if(!string.IsNullOrEmpty(FundCode)) {
                        query += " WHERE Code = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Code", FundCode));
                    }

                    cmd.CommandText = query;

                    DataTable dataTable = new DataTable("MainData");
                    dataTable.Load(cmd.ExecuteReader());
                    reportData.Tables.Add(dataTable);

                    reportData.Tables[0].DefaultView.Sort = "Code";

                    // Joins each student-fund row to its student record on SSNORIG, NAMEID and
                    // TRANS and keeps statuses P, H and M. DISTINCT collapses a student record
                    // with several fund rows into one, so one record with three fund rows counts
                    // once.
                    cmd.CommandText = @"SELECT DISTINCT tbl_P_StudentFund.SSNORIG, tbl_P_StudentFund.NAMEID, tbl_P_StudentFund.TRANS, tbl_P_Student.SSNORIG, tbl_P_Student.PKGSTAT FROM tbl_P_StudentFund INNER JOIN tbl_P_Student ON tbl_P_StudentFund.SSNORIG = tbl_P_Student.SSNORIG AND tbl_P_StudentFund.NAMEID = tbl_P_Student.NAMEID AND tbl_P_StudentFund.TRANS = tbl_P_Student.TRANS WHERE (tbl_P_Student.PKGSTAT = 'P' OR tbl_P_Student.PKGSTAT = 'H' OR tbl_P_Student.PKGSTAT = 'M')";
                    DataTable dataTable1 = new DataTable();
                    dataTable1.Load(cmd.ExecuteReader());

                    totalNumberStudentsRecvFinAid = dataTable1.Rows.Count;

                    // Every demographic row except SSNORIG 'ZZZZZZZZZ' counts as one applicant;
                    // there is no DISTINCT here.
                    cmd.CommandText = @"SELECT tbl_A_Demographic.SSNORIG FROM tbl_A_Demographic WHERE tbl_A_Demographic.SSNORIG <> 'ZZZZZZZZZ'";
                    DataTable dataTable2 = new DataTable();
                    dataTable2.Load(cmd.ExecuteReader());

                    totalNumberStudentsApplyFinAid = dataTable2.Rows.Count;

                    // DISTINCT leaves one row per student per aid type among rows with REV above
                    // zero, so two fund rows of the same aid type count once. This table must be
                    // added second, since the helpers read it as Tables[1].
                    cmd.CommandText = "SELECT DISTINCT tbl_P_StudentFund.SSNORIG, tbl_P_StudentFund.AidType FROM tbl_P_StudentFund WHERE tbl_P_StudentFund.REV > 0";
                    DataTable dataTable3 = new DataTable("tbl_P_StudentFund");
                    dataTable3.Load(cmd.ExecuteReader());
                    reportData.Tables.Add(dataTable3);

                    returnValue = 1;
                }
            }

            return returnValue;
        }

        protected override bool SetupEngine() {
            // Creates a fresh fixed-format engine, starts one report and writes the standard
            // header with the application name and localized title. It then loads the report text
            // set and publishes the engine through Report.
            IFixedFormatReportEngine reportEngine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);

            reportEngine.NewReport(1);

            reportEngine.InitStandardHeader(System.Windows.Forms.Application.ProductName, ApplicationObjects.DataDictionary.GetText("P.L.MeasurementToolsFunds"), string.Empty, string.Empty, true);
            reportEngine.NextLine();

            LoadReportText("PkgMeasurementToolsFunds");
            Report = reportEngine;

            // Column 0 takes the 80-wide left-justified labels and column 1 the 15-wide
            // right-justified figures.
            table = reportEngine.InsertTable(2);
            table.SetColumnStats(0, 80, PrintingEnum.Justification.Left);
            table.SetColumnStats(1, 15, PrintingEnum.Justification.Right);

            return true;
        }

        protected override bool PrintRecord() {
            // Appends after any rows already in the table, or starts at row 0. Each pair writes
            // column 0 and then column 1 at r, and only the second write advances r. Block one
            // sums FundAward per aid type. The sixteen codes appear in the same order in all three
            // blocks, and label keys 01 to 16 must stay paired with them.
            int r = (table == null || table.RowCount < 0) ? 0 : table.RowCount;

            // tbl_P_Fund
            table.InsertText(r, 0, GetText("P.R.TotAwd01", ""));
            table.InsertText(r++, 1, CalcTotalAward("O"));

            table.InsertText(r, 0, GetText("P.R.TotAwd02", ""));
            table.InsertText(r++, 1, CalcTotalAward("G"));

            table.InsertText(r, 0, GetText("P.R.TotAwd03", ""));
            table.InsertText(r++, 1, CalcTotalAward("R"));

            table.InsertText(r, 0, GetText("P.R.TotAwd04", ""));
            table.InsertText(r++, 1, CalcTotalAward("F"));

            table.InsertText(r, 0, GetText("P.R.TotAwd05", ""));
            table.InsertText(r++, 1, CalcTotalAward("E"));

            table.InsertText(r, 0, GetText("P.R.TotAwd06", ""));
            table.InsertText(r++, 1, CalcTotalAward("K"));

            table.InsertText(r, 0, GetText("P.R.TotAwd07", ""));
            table.InsertText(r++, 1, CalcTotalAward("Y"));

            table.InsertText(r, 0, GetText("P.R.TotAwd08", ""));
            table.InsertText(r++, 1, CalcTotalAward("W"));

            table.InsertText(r, 0, GetText("P.R.TotAwd09", ""));
            table.InsertText(r++, 1, CalcTotalAward("L"));

            table.InsertText(r, 0, GetText("P.R.TotAwd10", ""));
            table.InsertText(r++, 1, CalcTotalAward("N"));

            table.InsertText(r, 0, GetText("P.R.TotAwd11", ""));
            table.InsertText(r++, 1, CalcTotalAward("P"));

            table.InsertText(r, 0, GetText("P.R.TotAwd12", ""));
            table.InsertText(r++, 1, CalcTotalAward("S"));

            table.InsertText(r, 0, GetText("P.R.TotAwd13", ""));
            table.InsertText(r++, 1, CalcTotalAward("U"));

            table.InsertText(r, 0, GetText("P.R.TotAwd14", ""));
            table.InsertText(r++, 1, CalcTotalAward("D"));

            table.InsertText(r, 0, GetText("P.R.TotAwd15", ""));
            table.InsertText(r++, 1, CalcTotalAward("T"));

            table.InsertText(r, 0, GetText("P.R.TotAwd16", ""));
            table.InsertText(r++, 1, CalcTotalAward("V"));

            // Writing an empty value cell leaves a blank row between blocks.
            table.InsertText(r++, 1, string.Empty);

            // Block two gives students per aid type, then the applicant and recipient headcounts,
            // formatted N0 with group separators.
            table.InsertText(r, 0, GetText("P.R.TotStuRec01", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("O"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec02", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("G"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec03", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("R"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec04", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("F"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec05", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("E"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec06", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("K"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec07", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("Y"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec08", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("W"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec09", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("L"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec10", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("N"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec11", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("P"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec12", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("S"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec13", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("U"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec14", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("D"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec15", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("T"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec16", ""));
            table.InsertText(r++, 1, CalcTotalStudentsPerAward("V"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec17", ""));
            table.InsertText(r++, 1, totalNumberStudentsApplyFinAid.ToString("N0"));

            table.InsertText(r, 0, GetText("P.R.TotStuRec18", ""));
            table.InsertText(r++, 1, totalNumberStudentsRecvFinAid.ToString("N0"));

            table.InsertText(r++, 1, string.Empty);


            // Block three gives each aid type's student count as a share of the recipient
            // headcount.
            table.InsertText(r, 0, GetText("P.R.PerStuRec01", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("O"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec02", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("G"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec03", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("R"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec04", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("F"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec05", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("E"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec06", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("K"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec07", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("Y"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec08", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("W"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec09", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("L"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec10", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("N"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec11", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("P"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec12", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("S"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec13", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("U"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec14", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("D"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec15", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("T"));

            table.InsertText(r, 0, GetText("P.R.PerStuRec16", ""));
            table.InsertText(r++, 1, CalcPercentOfStudentsPerAward("V"));

            table.WriteToReport();

            return false;
        }

        /// <summary>
        /// Sums FundAward over fund rows whose AidType equals the code. Compute returns DBNull when
        /// no row matches, and that prints as 0. Otherwise Convert.ToInt32 rounds any fraction to
        /// the nearest whole, with halves going to the even neighbour, and sums above
        /// Int32.MaxValue throw. For example, 1234567.5 becomes 1,234,568 where commas separate
        /// groups.
        /// </summary>
        private string CalcTotalAward(string filter) {
            string totalValue = "0";
            object total = reportData.Tables[0].Compute("Sum(FundAward)", string.Format("AidType = '{0}'", filter));

            if(total != DBNull.Value) {
                totalValue = Convert.ToInt32(total).ToString("N0");
            }

            return totalValue;
        }


        /// <summary>
        /// Counts Tables[1] rows for the aid type; since that table holds distinct SSNORIG/AidType
        /// pairs, this is the number of students with that aid type.
        /// </summary>
        private string CalcTotalStudentsPerAward(string filter) {
            string totalValue = "0";
            object total = reportData.Tables[1].Compute("Count(SSNORIG)", string.Format("AidType = '{0}'", filter));

            if(total != DBNull.Value) {
                totalValue = Convert.ToInt32(total).ToString("N0");
            }

            return totalValue;
        }

        /// <summary>
        /// Divides the aid type's student count by the recipient headcount and scales to two
        /// decimals; for example, 25 of 200 gives 0.125 × 100 = 12.50%. When the headcount is 0 the
        /// division is skipped and 0.00 is returned without a percent sign.
        /// </summary>
        private string CalcPercentOfStudentsPerAward(string filter) {
            string total1 = "0.00";
            object total = reportData.Tables[1].Compute("Count(SSNORIG)", string.Format("AidType = '{0}'", filter));

            if(total != DBNull.Value && totalNumberStudentsRecvFinAid > 0) {
                total1 = string.Format("{0}%", ((Convert.ToDouble(total) / Convert.ToDouble(totalNumberStudentsRecvFinAid)) * 100.00).ToString("F2"));
            }

            return total1;
        }
    }
}
