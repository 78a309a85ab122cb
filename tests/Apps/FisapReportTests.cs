/*
 * Packages students by importing an ISIR and inserting packaging rows straight into the school
 * database. It then checks the FISAP eligible dependent report, run from its options object, and
 * the independent summary, built by a coordination request to the packaging module.
 */
using System.Data;
using DradaVia.ED.Gov.ApplicationProcessing.Reports;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.Reports;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Apps
{
    public class FisapReportTests
    {
        [Fact]
        public void FisapEligibleDependentsOfPackagingAreListedUnderTheirIncomeCategory()
        {
            // Dependent student with income 25,000 at grade 2 is expected under $24,000 - $29,999;
            // the 1500 on that line comes from the ISIR's default EFC of 001500.
            Package("207000001", "D", 25000, false, 2, "FULL TIME");
            string report = AppsFiles.ReportFile("fisap207.pdf");

            using (FISAPEligibleDependentOptions options = new FISAPEligibleDependentOptions { OutputTo = PrintingEnum.PrinterOutputOptions.File, ReportFile = report, ReportPassword = string.Empty })
            {
                Assert.IsType<FISAPOptionsUI>(options.GetInterface());
                Assert.True(options.Run());
            }

            AppsFiles.Holds(AppsFiles.PdfText(report), "Packaging FISAP Eligible Dependent Students", "$24,000 - $29,999 ", "207-00-0001 RIVERA, ANA M. 2 FULL TIME 25,000 1500");
        }

        [Fact]
        public void FisapSummaryCountsApplicantsAndRecipientsOfEachCategoryWithAutomaticZeroAndGraduatesApart()
        {
            // Three independent students: 10,000 income at grade 3 with E 500 and W 1,000;
            // automatic zero EFC at 3,000 with D 700; 40,000 at grade 6 with W 2,000. The expected
            // rows put the automatic zero student in its own row instead of $0 - $1,999, and the
            // grade 6 student under Graduate/Professional instead of $30,000 and over.
            Package("207000011", "I", 10000, false, 3, "FULL TIME", "'E', 500", "'W', 1000");
            Package("207000012", "I", 3000, true, 1, "HALF TIME", "'D', 700");
            Package("207000013", "I", 40000, false, 6, "FULL TIME", "'W', 2000");
            // Only first-term rows of independent students whose SSN starts with 20700001 are
            // read, so 207000001 from the dependent test is never counted.
            DataTable students = AppsFiles.Rows("SELECT tbl_A_Demographic.SSNORIG, tbl_A_Demographic.NAMEL, tbl_A_Demographic.DEPENDENCYSTATUS, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM, tbl_P_Student.AUTOZERO AS AUTO0EFC, tbl_P_Student.TI AS EFC_FTI, tbl_P_Student.YRCOLL, tbl_P_Student.DEGREE, tbl_P_StudentTermDef.ENROLLDESC AS ENROLLSTAT "
                + "FROM (tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) INNER JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG "
                + "WHERE tbl_P_StudentTermDef.TERM = 1 AND DEPENDENCYSTATUS = 'I' AND tbl_A_Demographic.SSNORIG LIKE '20700001%'");
            CoordinateEventArgs request = new CoordinateEventArgs { DestinationIdentifierCode = "A", Hint = "RunFISAPIndependentSummary", Data = new object[] { students, null, "Packaging" } };

            // The module answers through the request passed by ref: once it returns true,
            // request.Data holds the report engine that is saved below.
            Assert.True(PackagingModule.Instance.OnRequestCoordination(ref request));

            string report = AppsFiles.ReportFile("fisap-summary.pdf");
            Assert.True(((IReportEngine)request.Data).Save(report, string.Empty));
            // The last six numbers of the Total row pair a count with an amount for each aid type:
            // D 1 and 700, E 1 and 500, W 2 and 1,000 + 2,000 = 3,000.
            AppsFiles.Holds(AppsFiles.PdfText(report),
                "FISAP Independent Students Summary",
                "Automatic Zero EFC 0 1 1 1 700 0 0 0 0",
                "$0 - $1,999 0 0 0 0 0 0 0 0 0",
                "$8,000 - $11,999 1 0 1 0 0 1 500 1 1,000",
                "$30,000 and over 0 0 0 0 0 0 0 0 0",
                "Graduate/Professional 1 0 1 0 0 0 0 1 2,000",
                "Total 2 1 3 1 700 1 500 2 3,000");
        }

        /// <summary>
        /// A student with an ISIR, packaged: total income, automatic zero EFC, grade level, enrollment of the first term and the awards accepted (aid type, amount)
        /// </summary>
        private static void Package(string ssn, string dependency, int income, bool autozero, int grade, string enrollment, params string[] awards)
        {
            AppsFiles.ImportIsirs("ISIR" + ssn + ".DAT", AppsFiles.IsirRecord(ssn, "RI", "01", '9', "DEPENDENCYSTATUS=" + dependency));
            // Values are formatted straight into the SQL text, with autozero written as the
            // literal True or False.
            AppsFiles.Execute(ApplicationObjects.SchoolDatabase,
                string.Format("INSERT INTO tbl_P_Student (SSNORIG, NAMEID, TRANS, TI, AUTOZERO, YRCOLL) VALUES ('{0}', 'RI', '01', {1}, {2}, {3})", ssn, income, autozero ? "True" : "False", grade),
                string.Format("INSERT INTO tbl_P_StudentTermDef (SSNORIG, NAMEID, TRANS, TERM, ENROLLDESC) VALUES ('{0}', 'RI', '01', 1, '{1}')", ssn, enrollment));
            for (int i = 0; i < awards.Length; i++)
            {
                // Each award string fills two columns: "'E', 500" gives AIDTYPE 'E' and CALC 500,
                // followed by SPLIT 0. CODE is FUND0, FUND1 and so on, by the award's position.
                AppsFiles.Execute(ApplicationObjects.SchoolDatabase, string.Format("INSERT INTO tbl_P_StudentFund (SSNORIG, NAMEID, TRANS, CODE, [DEC], AIDTYPE, CALC, SPLIT) VALUES ('{0}', 'RI', '01', 'FUND{1}', 'A', {2}, 0)", ssn, i, awards[i]));
            }
        }
    }
}
