/*
 * Exercises the packaging algorithm against the packaging database. Each test changes setup rows
 * with Execute, packages one or more of the test students, then reads awards, fund balances and
 * student fields back with SQL. Package, Award, Student, Fund, Read and Scalar come in through the
 * static import of PackagingData. Where a test calls PackageAlgorithm directly, it first loads a
 * PkgDomain for one student and disposes both afterwards. The order of the Execute and Package
 * calls matters, because a setup change applies only to students packaged after it.
 */
using System;
using System.Data;
using System.Linq;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.ProblemDomain;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The rules of the packaging algorithm, run on students loaded in the packaging domain as the package processes do.
    /// The methodology awards the grant (100 to 4000, EFC 0 to 3000) then the work study (500 to 3000) of the need.
    /// </summary>
    public class AlgorithmTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// PackagingData, which Dispose releases when that test ends.
        /// </summary>
        private readonly PackagingData data = new PackagingData();

        public void Dispose()
        {
            this.data.Dispose();
        }

        [Fact]
        public void ANewPackagingRecordTakesTheTermsOfItsProfileAndTheItemsOfItsBudgetAndIsReadyToPackage()
        {
            AddStudent("300000006", "Foster", 4000, "B3", false);

            // Each term row joins TERM, TERMDESC and ENROLLDESC with spaces, and the rows are
            // joined in TERM order, so the two full time terms read as one string.
            Assert.Equal("1 FALL FULL TIME 2 SPRING FULL TIME", string.Join(" ", Read("SELECT TERM, TERMDESC, ENROLLDESC FROM tbl_P_StudentTermDef WHERE SSNORIG = '300000006' ORDER BY TERM").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))));
            Assert.Equal("Tuition and Fees 6000 Loan Fees 0 Room and Board 3000 Books and Supplies 1000 Transportation 0 Miscellaneous 0", string.Join(" ", Read("SELECT DESCRIPTION, AMOUNT FROM tbl_P_StudentBudget WHERE SSNORIG = '300000006' AND CODE = 'B3' ORDER BY SEQNUM").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))));
            // The budget of 10000 is the sum of the six B3 items (6000 + 0 + 3000 + 1000 + 0 + 0).
            // The unmet amount of 6000 is that sum less the 4000 passed to AddStudent. FO is the
            // first two letters of Foster.
            Assert.Equal("10000 6000 Resident R FO 00", string.Join(" ", Read("SELECT BUDGET, UNMETAMOUNT, BUDTITLE, PKGSTAT, NAMEID, TRANS FROM tbl_P_Student WHERE SSNORIG = '300000006'").Rows[0].ItemArray));
        }

        [Fact]
        public void NeedIsTheBudgetLessTheEfcAndEachFundStopsAtItsLimitAndTheMethodologyShare()
        {
            // Clark is packaged before GIFT changes, so only Baker's grant is held to the
            // methodology share.
            Package(Clark);
            Execute("UPDATE tbl_P_Methodology SET GIFT = 30 WHERE CODE = 'M3'");
            Package(Baker);

            // Clark's need of 7500 takes the grant's 4000 limit and the work study's 3000 limit,
            // which leaves 500.
            Assert.Equal(new[] { 4000, 3000, 500 }, new[] { Award(Clark, "GRANT3"), Award(Clark, "WORK3"), Convert.ToInt32(Student(Clark, "REMAINNEED")) });
            // Baker's need is 2700 + 3000 + 3300 = 9000. With GIFT at 30 the grant stops at 30
            // percent of that need, 2700, which is below its 4000 limit, and the work study still
            // takes its full 3000.
            Assert.Equal(new[] { 2700, 3000, 3300 }, new[] { Award(Baker, "GRANT3"), Award(Baker, "WORK3"), Convert.ToInt32(Student(Baker, "REMAINNEED")) });
            Assert.Equal("M3", Student(Baker, "METHODCODE"));
            Assert.False(Convert.ToBoolean(Student(Baker, "OVERAWARD")));
        }

        [Fact]
        public void FundsTheStudentCannotGetAreRecordedWithTheReason()
        {
            Package(Davis);

            // Each rejected fund is kept with its reason and methodology, in SEQ order. Pell
            // carries N/A as its methodology. Davis's EFC falls outside the grant's range, so only
            // the work study pays, 1000.
            Assert.Equal(new[] { "PELL The student is not eligible for Pell N/A", "GRANT3 The EFC is outside the range set for the fund in the award methodology M3" },
                Read("SELECT FUNDCODE, REJECTREASON, METHODCODE FROM tbl_P_StudentFailedFunds WHERE SSNORIG = '300000004' ORDER BY SEQ").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray());
            Assert.Equal(1000, Award(Davis, "WORK3"));
            Assert.Equal(0, Award(Davis, "GRANT3"));
        }

        [Fact]
        public void AMethodologyOrFundWhoseQueryCannotRunIsNotApplied()
        {
            // A fund query that cannot run drops only that fund: Baker, packaged next, still gets
            // the grant but no work study.
            Execute("UPDATE tbl_P_Fund SET QUERY = 'Deleted query' WHERE CODE = 'WORK3'");
            Package(Baker);
            // Changing the methodology after Baker is packaged leaves Baker's awards as they were.
            // Clark then gets no methodology at all, so Clark has no awards and a null METHODCODE.
            Execute("UPDATE tbl_P_Methodology SET QUERY = 'Deleted query' WHERE CODE = 'M3'");
            Package(Clark);

            Assert.Equal(new[] { 4000, 0, 0, 0 }, new[] { Award(Baker, "GRANT3"), Award(Baker, "WORK3"), Award(Clark, "GRANT3"), Award(Clark, "WORK3") });
            Assert.Null(Student(Clark, "METHODCODE") as string);
        }

        [Fact]
        public void AFundAwardsWhatIsLeftOfItsBalanceThenNothing()
        {
            // With 5000 in the grant, the students packaged in turn draw it down: Baker takes the
            // full 4000, Clark the 1000 left, and Evans nothing.
            Execute("UPDATE tbl_P_Fund SET CURRBALANCE = 5000 WHERE CODE = 'GRANT3'");

            Package(Baker, Clark, Evans);

            Assert.Equal(new[] { 4000, 1000, 0 }, new[] { Award(Baker, "GRANT3"), Award(Clark, "GRANT3"), Award(Evans, "GRANT3") });
            Assert.Equal(0, Fund("GRANT3", "CURRBALANCE"));
            Assert.Equal(5000, Fund("GRANT3", "FUNDAWARD"));
            // Evans got nothing, so Evans is not counted among the fund's students, and the zero
            // award is recorded as a failed fund instead.
            Assert.Equal(2, Fund("GRANT3", "STUDENTS"));
            Assert.Equal("No funds were awarded", Scalar("SELECT REJECTREASON FROM tbl_P_StudentFailedFunds WHERE SSNORIG = '300000005' AND FUNDCODE = 'GRANT3'"));
            // The work study still awards its 3000 to Evans after the grant fails.
            Assert.Equal(3000, Award(Evans, "WORK3"));
        }

        [Fact]
        public void PellComesFirstAndEachAwardIsSplitAcrossTheTermsWithTheOddDollarInTheFirst()
        {
            Package(Adams);

            // Pell is awarded first, 6095, and the grant fills the rest of the need with 3905, so
            // the work study gets nothing and no need remains.
            Assert.Equal(6095, Convert.ToInt32(Student(Adams, "PELLTOTAL")));
            // Each award is split over the two terms with the odd dollar in term 1: 6095 gives
            // 3048 and 3047, and 3905 gives 1953 and 1952. The rows are ordered by the fund's
            // SPLIT, so Pell comes first.
            Assert.Equal(new[] { "PELL3 1 3048", "PELL3 2 3047", "GRANT3 1 1953", "GRANT3 2 1952" },
                Read("SELECT t.CODE, t.TERM, t.AMOUNT FROM tbl_P_StudentAwardTerms AS t INNER JOIN tbl_P_StudentFund AS f ON t.SSNORIG = f.SSNORIG AND t.CODE = f.CODE AND t.SPLIT = f.SPLIT WHERE t.SSNORIG = '300000001' ORDER BY f.SPLIT, t.TERM").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray());
            Assert.Equal(0, Award(Adams, "WORK3"));
            Assert.Equal(0, Convert.ToInt32(Student(Adams, "REMAINNEED")));
        }

        [Fact]
        public void APellFundOfTheMethodologyAddsNothingAfterPellSoTheLoanAndRemainingNeedCountOnlyWhatWasAwarded()
        {
            // Raising tuition to 13700 makes the B3 items sum to 17700, equal to PELLCOA. The
            // methodology is rebuilt with only PELL3 followed by a new LOAN3 fund capped at 3500.
            Execute("UPDATE tbl_P_Budget SET TUITION = 13700, PELLCOA = 17700 WHERE CODE = 'B3'", "DELETE FROM tbl_P_MethodologyFunds",
                "INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS, KEEP_FUND, IMPORTEDDATA) VALUES ('LOAN3', 'Subsidized Loan', 'S', 0, 90000, 0, 90000, 0, No, No)",
                "INSERT INTO tbl_P_MethodologyFunds ([CODE], [SEQUENCE], FUNDCODE, FUNDPRIORITY, FUNDAWARDMIN, FUNDAWARDMAX, FUNDEFCMIN, FUNDEFCMAX) VALUES ('M3', 1, 'PELL3', 1, 0, 6195, 0, 99999)",
                "INSERT INTO tbl_P_MethodologyFunds ([CODE], [SEQUENCE], FUNDCODE, FUNDPRIORITY, FUNDAWARDMIN, FUNDAWARDMAX, FUNDEFCMIN, FUNDEFCMAX) VALUES ('M3', 2, 'LOAN3', 2, 0, 3500, 0, 99999)");
            AddStudent("300000006", "Foster", 1500, "B3", true);

            Package("300000006");

            // Pell's 4645 is awarded before the methodology, so the PELL3 entry adds nothing. The
            // loan takes its 3500 cap, and the need left is 17700 - 1500 - 4645 - 3500 = 8055.
            Assert.Equal(new[] { 4645, 3500, 17700 - 1500 - 4645 - 3500 }, new[] { Award("300000006", "PELL3"), Award("300000006", "LOAN3"), Convert.ToInt32(Student("300000006", "REMAINNEED")) });
        }

        [Fact]
        public void UnpackageGivesBackTheBalancesOfTheFundsNotKeptAndRepackageAwardsAgain()
        {
            // A kept fund survives unpackaging, so the work study award stays while the grant is
            // given back.
            Execute("UPDATE tbl_P_Fund SET KEEP_FUND = Yes WHERE CODE = 'WORK3'");
            Package(Baker);
            // The student is loaded anew for each algorithm run so that the domain holds the
            // packaging just written.
            using (PkgDomain domain = Load(Baker))
            using (PackageAlgorithm algorithm = new PackageAlgorithm(domain))
            {
                Assert.True(algorithm.UnPackage());
            }

            Assert.Equal(new[] { 0, 3000 }, new[] { Award(Baker, "GRANT3"), Award(Baker, "WORK3") });
            // The grant's balance returns to 50000 and its award total to 0. The student's failed
            // fund rows are removed as well.
            Assert.Equal(new[] { 50000, 0 }, new[] { Fund("GRANT3", "CURRBALANCE"), Fund("GRANT3", "FUNDAWARD") });
            Assert.Equal("U", Student(Baker, "PKGSTAT"));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_StudentFailedFunds WHERE SSNORIG = '300000002'")));

            // With the work study no longer kept, repackaging awards both funds again.
            Execute("UPDATE tbl_P_Fund SET KEEP_FUND = No WHERE CODE = 'WORK3'");
            using (PkgDomain domain = Load(Baker))
            using (PackageAlgorithm algorithm = new PackageAlgorithm(domain))
            {
                Assert.True(algorithm.RePackage());
                Assert.Equal("The student was repackaged.", algorithm.PackagingResultMessge);
            }

            Assert.Equal(new[] { 4000, 3000 }, new[] { Award(Baker, "GRANT3"), Award(Baker, "WORK3") });
            // The grant's balance of 46000 is 50000 less Baker's 4000.
            Assert.Equal(new[] { 46000, 17000 }, new[] { Fund("GRANT3", "CURRBALANCE"), Fund("WORK3", "CURRBALANCE") });
            Assert.Equal("P", Student(Baker, "PKGSTAT"));
        }

        [Fact]
        public void StudentsHeldBySatisfactoryProgressOrMissingDocumentsAreNotPackaged()
        {
            // Baker is held by a SAP code. Clark is held by a document that is required for
            // packaging and has status N.
            Execute("UPDATE tbl_P_Student SET SAP = '3H' WHERE SSNORIG = '300000002'",
                "INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCVERREQ, DOCPKGREQ) VALUES ('300000003', '3DOC', 'N', No, Yes)");

            foreach (string ssn in new[] { Baker, Clark })
            {
                using (PkgDomain domain = Load(ssn))
                using (PackageAlgorithm algorithm = new PackageAlgorithm(domain))
                {
                    // Package returns false, and its message is the data dictionary text that
                    // matches the hold.
                    Assert.False(algorithm.Package());
                    Assert.Equal(ApplicationObjects.DataDictionary.GetText(ssn == Baker ? "P.M.NoPackagePerSAP(2)" : "P.M.NeedDocumentsToPackage(2)"), algorithm.PackagingResultMessge);
                }
            }

            // No award rows are written for either student, and the grant's balance is untouched.
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_StudentFund")));
            Assert.Equal(50000, Fund("GRANT3", "CURRBALANCE"));
        }
    }
}
