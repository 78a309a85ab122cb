/*
 * Runs the packaging process menu jobs the way a user does. Each test first prepares rows, then
 * queues answers for the windows a job opens with Dialogs.Answer, and only then clicks the menu
 * item. It then checks student statuses, awards, fund totals, the printed report and the last
 * message. The answers must be queued before Click, because the job opens its windows while Click
 * is running.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.Process;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The packaging module's process menu jobs, run through their menu items and windows as the user does.
    /// </summary>
    public class ProcessTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a fresh PackagingData for each test, and Dispose runs after each one.
        /// </summary>
        private readonly PackagingData data = new PackagingData();

        public void Dispose()
        {
            this.data.Dispose();
        }

        [Fact]
        public void PackageAwardsTheChosenStudentsInTheDateRangeAndPrintsThemByTheSortChosen()
        {
            // Setting this student's ENDDATE in 2019 puts it outside the 2018 date range chosen
            // below. The fourth student by SSN then ends with status R while the other four become
            // P.
            Execute("UPDATE tbl_P_Student SET ENDDATE = #2019-02-01# WHERE SSNORIG = '300000004'");
            // Recording the printed count first lets the test check that exactly one report was
            // printed.
            int printed = Dialogs.PrintedCount();
            Dialogs.Answer<FrmBatchPackage>(form =>
            {
                Dialogs.Find<GEditBoxButton>(form, "editFrom").Data = new DateTime(2018, 1, 1);
                Dialogs.Find<GEditBoxButton>(form, "editTo").Data = new DateTime(2018, 12, 31);
                DataGridView sort = Dialogs.Find<DataGridView>(form, "dataGridView1");
                // A cell has to be current and in edit mode before EditingControl exists, so EFC
                // is chosen in its combo box and the edit is then committed.
                sort.CurrentCell = sort.Rows[0].Cells[0];
                sort.BeginEdit(true);
                ((ComboBox)sort.EditingControl).SelectedValue = "EFC";
                sort.EndEdit();
                // The query choice is queued before selectionCriteria is pressed, because pressing
                // that button opens the chooser that consumes it.
                Dialogs.Answer(Dialogs.ChooseQuery(Query));
                Dialogs.Press(form, "selectionCriteria");
                Dialogs.Press(form, "buttonOK");
            });

            Dialogs.Click(new ProcessPackage());

            Assert.Equal(new object[] { "P", "P", "P", "R", "P" }, Read("SELECT PKGSTAT FROM tbl_P_Student ORDER BY SSNORIG").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            // This student's two awards add up to 6095 + 3905 = 10000.
            Assert.Equal(6095, Award(Adams, "PELL3"));
            Assert.Equal(3905, Award(Adams, "GRANT3"));
            Assert.Equal(4000, Award(Baker, "GRANT3"));
            Assert.Equal(3000, Award(Baker, "WORK3"));
            // The 3905 grant is split over two terms as 1953 + 1952, with the odd dollar going to
            // the first term.
            Assert.Equal(new[] { 1953, 1952 }, Read("SELECT AMOUNT FROM tbl_P_StudentAwardTerms WHERE SSNORIG = '300000001' AND CODE = 'GRANT3' ORDER BY TERM").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray());
            // GRANT3 handed out 15905 across 4 students, and its current balance fell by exactly
            // that amount from 50000.
            Assert.Equal(50000 - 15905, Fund("GRANT3", "CURRBALANCE"));
            Assert.Equal(15905, Fund("GRANT3", "FUNDAWARD"));
            Assert.Equal(4, Fund("GRANT3", "STUDENTS"));
            Assert.Equal(printed + 1, Dialogs.PrintedCount());
            Assert.Contains("Adams Pat 300- 00- 0005 Evans Pat 300- 00- 0002 Baker Pat 300- 00- 0003 Clark Pat Summary: 4", Dialogs.LastPrinted());
        }

        [Fact]
        public void RepackageAwardsAgainAfterTheBudgetChangedAndTheStudentBecameManuallyAdjusted()
        {
            // Davis is packaged first. Changing BUDCODE and saving through PkgDomain then turns
            // the status to M, as the next assertion checks.
            Package(Davis);
            using (PkgDomain domain = new PkgDomain(PkgDomain.Mode.Single))
            {
                domain.LoadStudent(Davis);
                domain.SetField("tbl_P_Student", "BUDCODE", "B3X");
                Assert.True(domain.Save());
            }

            Assert.Equal("M", Student(Davis, "PKGSTAT"));
            Dialogs.Answer<FrmBatchPackage>(form =>
            {
                // Without includeManual, the M student would not be taken up by the repackage.
                Dialogs.Find<CheckBox>(form, "includeManual").Checked = true;
                Dialogs.Press(form, "buttonOK");
            });

            Dialogs.Click(new ProcessRepackage());

            Assert.Equal("P", Student(Davis, "PKGSTAT"));
            Assert.Equal(3000, Award(Davis, "WORK3"));
            // 4000 is the B3X budget of 16000 (also seen in the add-budget test) minus 9000, minus
            // the 3000 work award.
            Assert.Equal(16000 - 9000 - 3000, Convert.ToInt32(Student(Davis, "REMAINNEED")));
            Assert.Equal(20000 - 3000, Fund("WORK3", "CURRBALANCE"));
        }

        [Fact]
        public void UnpackageRemovesTheChosenStudentsAwardsAndGivesTheFundsTheirBalanceBack()
        {
            Package(Baker, Clark);
            // The saved query selects only Clark, so Baker stays packaged while Clark is
            // unpackaged.
            SaveQuery("Clark", Ssn("=", Clark));
            Dialogs.Answer<FrmBatchPackage>(form =>
            {
                Dialogs.Answer(Dialogs.ChooseQuery("Clark"));
                Dialogs.Press(form, "selectionCriteria");
                Dialogs.Press(form, "buttonOK");
            });

            Dialogs.Click(new ProcessUnpackage());

            Assert.Equal("U", Student(Clark, "PKGSTAT"));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_StudentAwardTerms WHERE SSNORIG = '300000003'")));
            // Clark's awards are removed and REMAINNEED goes back up. GRANT3 then holds only
            // Baker's 4000 award and counts one student.
            Assert.Equal(7500, Convert.ToInt32(Student(Clark, "REMAINNEED")));
            Assert.Equal(4000, Award(Baker, "GRANT3"));
            Assert.Equal(50000 - 4000, Fund("GRANT3", "CURRBALANCE"));
            Assert.Equal(1, Fund("GRANT3", "STUDENTS"));
        }

        [Fact]
        public void AddBudgetsGivesTheChosenStudentsTheFirstBudgetByPriorityWhoseQueryTakesThem()
        {
            // Clearing BUDCODE forces the job to pick a budget for this student.
            Execute("UPDATE tbl_P_Student SET BUDCODE = NULL WHERE SSNORIG = '300000004'");
            Dialogs.Answer(Dialogs.ChooseQuery(Query));

            Dialogs.Click(new ProcessAddBudget());

            // The student whose BUDCODE was cleared receives B3X with 16000, while Evans receives
            // B3 with 10000.
            Assert.Equal("B3X", Student(Davis, "BUDCODE"));
            Assert.Equal(16000, Convert.ToInt32(Student(Davis, "BUDGET")));
            Assert.Equal(new object[] { "B3X" }, Read("SELECT DISTINCT CODE FROM tbl_P_StudentBudget WHERE SSNORIG = '300000004'").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            Assert.Equal("B3", Student(Evans, "BUDCODE"));
            Assert.Equal(10000, Convert.ToInt32(Student(Evans, "BUDGET")));
            Assert.Equal("5 records were saved.", TestProgram.Messages.Last());
        }

        [Fact]
        public void AddBudgetsWithAllRecordsGivesEveryStudentTheFirstBudgetWhoseQueryTakesThem()
        {
            Execute("UPDATE tbl_P_Student SET BUDCODE = NULL WHERE SSNORIG = '300000004'");
            // Pressing OK without choosing a query takes all records.
            Dialogs.Answer<FrmSelectionCriteria>(form => Dialogs.Press(form, "buttonOK"));

            Dialogs.Click(new ProcessAddBudget());

            Assert.Equal(new object[] { "B3", "B3", "B3", "B3X", "B3" }, Read("SELECT BUDCODE FROM tbl_P_Student ORDER BY SSNORIG").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
            Assert.Equal("5 records were saved.", TestProgram.Messages.Last());
        }

        [Fact]
        public void CalculateUserFormulasRecomputesTheFormulasOfEveryStudentInIndexOrder()
        {
            Package(Baker);
            // The formulas are inserted with index 2 first, so the checks below show that INDEX,
            // not insert order, sets the order of calculation.
            Execute(
                "INSERT INTO tbl_P_UserFormulas ([INDEX], CODE, TABLE1, FIELD1, OPERAND, TABLE2, FIELD2) VALUES (2, 'AWARDS', 'tbl_P_Fund', 'GRANT3', '+', 'tbl_P_Fund', 'WORK3')",
                "INSERT INTO tbl_P_UserFormulas ([INDEX], CODE, TABLE1, FIELD1, OPERAND, TABLE2, FIELD2) VALUES (1, 'NEED', 'tbl_P_Student', 'BUDGET', '-', 'tbl_P_Student', 'EFC')");

            Dialogs.Click(new ProcessCalcUserFormulas());

            // USERFORMULA1 is BUDGET - EFC, which is 9000 for Baker. USERFORMULA2 adds the GRANT3
            // and WORK3 awards, 4000 + 3000 = 7000 for Baker and 0 for the unpackaged Clark.
            Assert.Equal(9000, Convert.ToInt32(Student(Baker, "USERFORMULA1")));
            Assert.Equal(7000, Convert.ToInt32(Student(Baker, "USERFORMULA2")));
            Assert.Equal(7500, Convert.ToInt32(Student(Clark, "USERFORMULA1")));
            Assert.Equal(0, Convert.ToInt32(Student(Clark, "USERFORMULA2")));
            Assert.Equal("5 records were saved.", TestProgram.Messages.Last());
        }

        [Fact]
        public void AddDocumentsTracksTheDocumentForTheChosenStudentsAndHoldsThoseNotPackaged()
        {
            Package(Baker);
            Dialogs.Answer<FrmAddDocumentsPackaging>(form =>
            {
                Dialogs.Answer(Dialogs.ChooseQuery(Query));
                Dialogs.Press(form, "selectionCriteria");
                Dialogs.Find<ComboBox>(form, "comboDocument").SelectedValue = "3DOC";
                Dialogs.Press(form, "buttonOK");
            });

            Dialogs.Click(new AddDocumentsPackagingMenuItem());

            // A document row with status N that is required for packaging is created for each of
            // the five students in the query. The unpackaged Clark goes to status N, while the
            // packaged Baker stays at P.
            Assert.Equal(5, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_A_DocTracking WHERE DOCCODE = '3DOC' AND DOCSTATUS = 'N' AND DOCPKGREQ = Yes")));
            Assert.Equal("N", Student(Clark, "PKGSTAT"));
            Assert.Equal("P", Student(Baker, "PKGSTAT"));
            Assert.True(Convert.ToBoolean(Scalar("SELECT HAS_DOCUTRACK FROM tbl_A_Demographic WHERE SSNORIG = '300000003'")));
        }
    }
}
