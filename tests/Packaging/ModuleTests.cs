/*
 * Drives the packaging module's multiple entry, fund reconciliation, browse, clear files and
 * delete jobs, and its database check, against the five students and the setup of PackagingData.
 * Each test gets a new instance and so a fresh PackagingData copy under the program, which Dispose
 * removes, so no test sees another's changes. Tests package the students they need, alter the
 * database where a job should find something, and run the job through its menu item or the module
 * object. They then check the rows and the PDF report. Forms are driven by callbacks handed to
 * Dialogs.Answer before the click that opens them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The packaging module's other jobs: multiple entry, tools, clear files, delete, the database check at start.
    /// </summary>
    public class ModuleTests : IDisposable
    {
        /// <summary>
        /// Its constructor swaps the program's school database for a fresh copy of the test
        /// database.
        /// </summary>
        private readonly PackagingData data = new PackagingData();

        private static ModuleBase Module
        {
            get { return TestProgram.Startup.GetModule("P"); }
        }

        public void Dispose()
        {
            // Puts the program's own school database back and deletes the copy.
            this.data.Dispose();
        }

        [Fact]
        public void MultipleEntryChangesTheFieldOfTheChosenStudentsAndFilesTheEditReport()
        {
            // Only Davis is packaged and the saved query picks only him, so Clark keeping B3 shows
            // the change stays within the query.
            Package(Davis);
            SaveQuery("Davis", Ssn("=", Davis));
            string report = Path.Combine(TestProgram.Folder, "MultipleEntry3.pdf");
            Dialogs.Answer<FrmMultipleEntry>(form =>
            {
                // The BUDCODE row is found by the field name in column 4; column 0 marks it to
                // change and column 2 holds the new value.
                DataGridViewRow budget = Dialogs.Find<DataGridView>(form.Entry, "dataGridView1").Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells[4].Value, "tbl_P_Student.BUDCODE"));
                budget.Cells[0].Value = true;
                budget.Cells[2].Value = "B3X";
                Dialogs.Find<RadioButton>(form, "radioButtonPrintToFile").Checked = true;
                Dialogs.Find<TextBox>(form, "textBoxReportToFile").Text = report;
                // The query chooser is answered before the button that opens it is pressed, and
                // the save dialog before buttonRun.
                Dialogs.Answer(Dialogs.ChooseQuery("Davis"));
                Dialogs.Press(form, "buttonSelectionCriteria");
                Dialogs.Answer<FrmMultipleEntrySave>(save => Dialogs.Press(save, "buttonSave"));
                Dialogs.Press(form, "buttonRun");
                Dialogs.Press(form, "buttonClose");
            });

            Dialogs.Click(new PackagingMultipleEntryMenuItem());

            Assert.Equal("B3X", Student(Davis, "BUDCODE"));
            // The budget follows the new code: B3X is 12000 tuition, 3000 room and 1000 books,
            // 16000 in all.
            Assert.Equal(16000, Convert.ToInt32(Student(Davis, "BUDGET")));
            Assert.Equal("M", Student(Davis, "PKGSTAT"));
            Assert.Equal("B3", Student(Clark, "BUDCODE"));
            Assert.Contains("Total records accepted 1", Dialogs.PdfText(report));
        }

        [Fact]
        public void FundReconciliationReportsTheDifferencesAndCorrectsTheFundBalances()
        {
            Package(Baker);
            // Packaging Baker awards 4000 of GRANT3, leaving 46000. The update makes the fund's
            // award 5000 and its balance 45000, out of step with the student awards.
            Execute("UPDATE tbl_P_Fund SET FUNDAWARD = FUNDAWARD + 1000, CURRBALANCE = CURRBALANCE - 1000 WHERE CODE = 'GRANT3'");
            string report = Path.Combine(TestProgram.Folder, "FundReconciliation3.pdf");
            Dialogs.Answer<FrmFundReconciliation>(form =>
            {
                Dialogs.Find<RadioButton>(form, "radioButtonPrintToFile").Checked = true;
                Dialogs.Find<TextBox>(form, "textBoxReportToFile").Text = report;
                Dialogs.Press(form, "buttonOK");
            });

            Dialogs.Click(new FundReconciliation());

            string text = Dialogs.PdfText(report);
            // The columns are the beginning 50,000, the adjustment 0, the 46,000 balance
            // recomputed from the awards, the recorded 5,000, the awarded 4,000 and their
            // difference of 1,000. WORK3 was left alone and shows no difference.
            Assert.Contains("GRANT3 50,000 0 46,000 5,000 4,000 1,000", text);
            Assert.Contains("WORK3 20,000 0 17,000 3,000 3,000 0", text);
            // The fund record is set back in line with the student awards.
            Assert.Equal(46000, Fund("GRANT3", "CURRBALANCE"));
            Assert.Equal(4000, Fund("GRANT3", "FUNDAWARD"));
            Assert.Equal(17000, Fund("WORK3", "CURRBALANCE"));
        }

        [Fact]
        public void BrowseShowsTheStudentsFundsAwardsAndQueryFieldsAndTheRecordsOfTheStudentChosen()
        {
            Package(Davis);
            List<string> seen = new List<string>();
            Dialogs.Answer<FrmPackagingBrowse>(form =>
            {
                GDBGrid students = Dialogs.Find<GDBGrid>(form, "gdbGridPackagingBrowseStudent");
                seen.Add("students " + students.Rows.Count);
                // Davis is picked so that the records buttons show his terms, funds, budget lines
                // and documents.
                students.CurrentCell = students.Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells["SSNORIG"].Value, Davis)).Cells["SSNORIG"];
                foreach (string button in new[] { "buttonTerm", "buttonFund", "buttonBudget", "buttonDocument" })
                {
                    // Each records form is answered before its button is pressed, and the first
                    // cell of every row is collected under the form title.
                    Dialogs.Answer<FrmPackagingBrowseRecords>(records =>
                    {
                        seen.Add(records.Text + ": " + string.Join(" | ", Dialogs.Find<GDBGrid>(records, "gdbGridRecords").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].FormattedValue)));
                        Dialogs.Press(records, "buttonClose");
                    });
                    Dialogs.Press(form, button);
                }

                TabControl tabs = Dialogs.Find<TabControl>(form, "tabControl1");
                foreach (string grid in new[] { "gdbGridPackagingBrowseFund", "gdbGridPackagingBrowseAwardedFunds", "gdbGridPackagingBrowseQueryFields" })
                {
                    // Each grid is read after moving to the next tab, so the grids must be listed
                    // in tab order.
                    tabs.SelectedIndex++;
                    seen.Add(grid + " " + Dialogs.Find<GDBGrid>(form, grid).Rows.Count);
                }

                Dialogs.Press(form, "buttonClose");
            });

            Dialogs.Click(new PackagingBrowse());

            // All five test students are shown, since the database copy holds no others.
            Assert.Equal("students 5", seen[0]);
            Assert.Equal("Term - 300-00-0004 DA 00: 1 | 2", seen[1]);
            // Davis gets only WORK3: with EFC 9000 he is outside GRANT3's EFC range of 0 to 3000
            // in methodology M3.
            Assert.Equal("Fund - 300-00-0004 DA 00: WORK3", seen[2]);
            Assert.Equal("Budget - 300-00-0004 DA 00: 0 | 1 | 2 | 3 | 4 | 5", seen[3]);
            Assert.Equal("Document - 300-00-0004 DA 00: ", seen[4]);
            Assert.Equal("gdbGridPackagingBrowseFund 3", seen[5]);
            Assert.Equal("gdbGridPackagingBrowseAwardedFunds 2", seen[6]);
            // The query fields grid is checked only for having more than 100 rows.
            Assert.True(int.Parse(seen[7].Split(' ')[1]) > 100);
        }

        [Fact]
        public void ClearFilesEmptiesTheStudentRecordsThenTheSetupWithTheRowsThatBelongToIt()
        {
            Package(Baker);
            // Remaining-need rows belong to the setup, and the general parameters are changed so
            // the effect of clearing the setup can be seen.
            Execute("INSERT INTO tbl_P_Fund_RemNeed ([CODE], [SEQUENCE], [MIN], [MAX], AWARD) VALUES ('GRANT3', 1, 0, 1000, 500)",
                "INSERT INTO tbl_P_Award_RemNeed ([CODE], [SEQUENCE], FUNDCODE, [ROW], [MIN], [MAX], AWARD) VALUES ('M3', 1, 'GRANT3', 1, 0, 2000, 1500)",
                "UPDATE tbl_P_ParmGeneral SET NUMAWARD = 4, HOUSECODE = 1");
            string[] options = Module.ClearFileOptions();
            Assert.Equal(new[] { "Packaging Student Database", "Packaging Setup Database" }, options);

            // The setup can't be cleared while student records remain; the refusal returns false
            // and shows the message.
            Assert.False(Module.ClearFiles(options[1]));
            Assert.Equal("Clear the Packaging student records before clearing the setup.", TestProgram.Messages.Last());
            Assert.True(Module.ClearFiles(options[0]));
            Assert.True(Module.ClearFiles(options[1]));

            foreach (string table in new[] { "tbl_P_Student", "tbl_P_StudentFund", "tbl_P_StudentAwardTerms", "tbl_P_StudentBudget", "tbl_P_StudentTermDef", "tbl_P_StudentFailedFunds",
                "tbl_P_Budget", "tbl_P_Fund", "tbl_P_Fund_RemNeed", "tbl_P_Methodology", "tbl_P_MethodologyFunds", "tbl_P_Award_RemNeed", "tbl_P_Term", "tbl_P_TermDefinition", "tbl_P_SAP", "tbl_P_UserFormulas" })
            {
                Assert.True(Convert.ToInt32(Scalar("SELECT Count(*) FROM " + table)) == 0, table);
            }

            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_A_Demographic WHERE HAS_PACKAGE = Yes")));
            // Clearing the setup sets NUMAWARD and HOUSECODE to 2 and 3, replacing the 4 and 1
            // written above.
            Assert.Equal("2 3", string.Join(" ", Read("SELECT NUMAWARD, HOUSECODE FROM tbl_P_ParmGeneral").Rows[0].ItemArray));
        }

        [Fact]
        public void DeleteRemovesTheRecordOfAStudentNotPackagedOnly()
        {
            Package(Baker);
            // Clark gets a pulled ISIR so the test can see the delete reset PACKAGEPULLED.
            Execute("INSERT INTO tbl_E_ISIR (SSNORIG, NAMEID, TRANS, PACKAGEPULLED) VALUES ('300000003', 'CL', '01', Yes)");
            IDeleteRecord delete = Module.GetDeleteComponent().Single();

            // Baker is packaged and so refused, while Clark has only the record AddStudent gave
            // him.
            Assert.False(delete.Delete(new StudentIdentity(Baker, "Pat", string.Empty, "Baker")));
            Assert.Equal("The student is packaged. Unpackage the student before deleting the packaging record.", TestProgram.Messages.Last());
            Assert.True(delete.Delete(new StudentIdentity(Clark, "Pat", string.Empty, "Clark")));

            Assert.Equal("Packaging records", delete.Name);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_Student WHERE SSNORIG = '300000003'")));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_StudentTermDef WHERE SSNORIG = '300000003'")));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_StudentBudget WHERE SSNORIG = '300000003'")));
            Assert.False(Convert.ToBoolean(Scalar("SELECT HAS_PACKAGE FROM tbl_A_Demographic WHERE SSNORIG = '300000003'")));
            Assert.False(Convert.ToBoolean(Scalar("SELECT PACKAGEPULLED FROM tbl_E_ISIR WHERE SSNORIG = '300000003'")));
            // Baker's record is left in place.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_P_Student WHERE SSNORIG = '300000002'")));
        }

        [Fact]
        public void DatabaseCheckAtStartRecountsTheStudentsOfEachSetupRecord()
        {
            Package(Adams, Baker, Davis);
            // Every setup count is set to 99 and HAS_PACKAGE is cleared for all students, so the
            // check has to recount everything.
            Execute("UPDATE tbl_P_Fund SET STUDENTS = 99", "UPDATE tbl_P_Budget SET STUDENTS = 99", "UPDATE tbl_P_Term SET STUDENTS = 99",
                "UPDATE tbl_P_Methodology SET STUDENTS = 99", "UPDATE tbl_A_Demographic SET HAS_PACKAGE = No");

            Assert.True(Module.VerifyDatabase());

            Assert.Equal(new[] { 1, 2, 2 }, new[] { Fund("PELL3", "STUDENTS"), Fund("GRANT3", "STUDENTS"), Fund("WORK3", "STUDENTS") });
            // Budget counts follow each student's BUDCODE, packaged or not: Adams, Baker, Clark
            // and Davis hold B3, and Evans holds B3X.
            Assert.Equal("B3 4 B3X 1", string.Join(" ", Read("SELECT CODE, STUDENTS FROM tbl_P_Budget ORDER BY CODE").Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1])));
            // All five records use profile AY3, but only the three packaged students count toward
            // methodology M3.
            Assert.Equal(5, Convert.ToInt32(Scalar("SELECT STUDENTS FROM tbl_P_Term WHERE CODE = 'AY3'")));
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT STUDENTS FROM tbl_P_Methodology WHERE CODE = 'M3'")));
            // HAS_PACKAGE is set again for all five students with a packaging record, not only for
            // the three packaged ones.
            Assert.Equal(5, Convert.ToInt32(Scalar("SELECT Count(*) FROM tbl_A_Demographic WHERE HAS_PACKAGE = Yes")));
        }
    }
}
