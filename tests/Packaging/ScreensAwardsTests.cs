/*
 * Drives the Awards tab of the desktop's student database the way a user would, then checks both
 * the tab's controls and the rows the save wrote to tbl_P_Student, tbl_P_StudentFund and
 * tbl_P_Fund. Each test opens a student, fills the tab's boxes and grids, and clicks its menu
 * items or buttons. NewAward is the shared start: it sets up a profile, budget and fund under one
 * code, adds a student, opens the tab through Open and saves a complete award. The static window
 * field holds the form Open shows, so that Close, called by Dispose after each test, can discard
 * it along with unsaved changes. The print and award-letter tests leave the database first and
 * work on the saved record through the report and domain classes, reading the PDF text back
 * through ReadText and Collect.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DradaVia.ED.Gov.Desktop;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.Entry;
using DradaVia.ED.Gov.Packaging.Reports;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.Screens;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The Awards tab of the student database: the open student's award entered, saved, deleted and printed
    /// </summary>
    public class ScreensAwardsTests : IDisposable
    {
        /// <summary>
        /// Open stores the form it shows here, and Close disposes it and sets it back to null; it
        /// is static because the helpers that use it are static.
        /// </summary>
        private static Form window;

        [Fact]
        public void AwardIsSavedWithItsBudgetNeedAndTerms()
        {
            AwardEntryComponent awards = NewAward("400000101", "4A1");
            Control tab = awards.GetInterface();

            // The budget of 12000 less the EFC of 2500 that NewAward enters gives the unmet amount
            // of 9500 checked next.
            Assert.Equal(12000, Convert.ToInt32(Find<GEditBox>(tab, "entryBUDGET").Data));
            Assert.Equal(9500, Convert.ToInt32(Find<GEditBox>(tab, "entryUNMETAMOUNT").Data));
            // Two term rows on the tab, matching the two tbl_P_StudentTermDef rows the save wrote.
            Assert.Equal(2, Find<DataGridView>(tab, "gridTerms").Rows.Count);
            DataRow saved = Rows("SELECT AYPROFILE, BUDCODE, BUDGET, UNMETAMOUNT, EFC, PKGSTAT FROM tbl_P_Student WHERE SSNORIG = '400000101'").Rows[0];
            // The profile and budget codes both equal the code given to NewAward, and PKGSTAT
            // reads R after this first save.
            Assert.Equal("4A1 4A1 12000 9500 2500 R", string.Join(" ", saved.ItemArray));
            Assert.Equal(2, Rows("SELECT * FROM tbl_P_StudentTermDef WHERE SSNORIG = '400000101'").Rows.Count);

            // the saved student closes from the tab without a question
            int asked = TestProgram.Messages.Count;
            // A save question would add a message, so an unchanged count shows the save left
            // nothing pending.
            Assert.True(TestProgram.Desktop.SetStudent(null, StudentChangingEnum.StudentChangedAction.StudentClosed));
            Assert.Equal(asked, TestProgram.Messages.Count);
        }

        [Fact]
        public void FundAwardedByHandIsSavedWithItsAmountsByTerm()
        {
            AwardEntryComponent awards = NewAward("400000102", "4A2");
            Control tab = awards.GetInterface();
            // The fund code is the setup code, so the fund set up for this test is the one
            // awarded.
            Find<GComboBox>(tab, "comboAddFund").SelectedValue = "4A2";
            Find<GEditBox>(tab, "editAddAmount").Data = 4000;
            Click(tab, "buttonAddFund");
            DataGridView terms = Find<DataGridView>(tab, "gridAwardTerms");
            // The 4000 is spread evenly over the student's two terms, 2000 each.
            Assert.Equal(new[] { "2000", "2000" }, terms.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["AMOUNT"].FormattedValue.ToString()));

            // Raising the first term to 3000 makes the revised amount 3000 + 2000 = 5000, while
            // CALC keeps the 4000 first calculated.
            Enter(terms, 0, "AMOUNT", "3000");
            Assert.Equal(5000, Convert.ToInt32(Find<DataGridView>(tab, "gridFunds").Rows[0].Cells["REV"].Value));
            MenuItem(awards, "saveToolStripMenuItem").PerformClick();

            Assert.Equal("4000 5000", string.Join(" ", Rows("SELECT CALC, REV FROM tbl_P_StudentFund WHERE SSNORIG = '400000102'").Rows[0].ItemArray));
            Assert.Equal("3000 2000", string.Join(" ", Rows("SELECT AMOUNT FROM tbl_P_StudentAwardTerms WHERE SSNORIG = '400000102' ORDER BY TERM").Rows.Cast<DataRow>().Select(r => r[0])));
            // The fund's balance falls by the revised amount: the 20000 passed to AddSetup, less
            // 5000, leaves 15000.
            Assert.Equal(15000, Convert.ToInt32(Rows("SELECT CURRBALANCE FROM tbl_P_Fund WHERE [CODE] = '4A2'").Rows[0][0]));
        }

        [Fact]
        public void FundIsAwardedByHandOnlyWithAnAmountAndABalance()
        {
            AwardEntryComponent awards = NewAward("400000103", "4A3");
            // A fund with a current balance of zero, inserted after the tab was built; Reopen
            // closes and opens the student again so the tab is built afresh.
            Sql("INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, FUNDAWARD, CURRBALANCE, STUDENTS) VALUES ('4A3SPENT', 'Spent', 'G', 0, 0, 0, 0, 0)");
            Control tab = Reopen(awards, "400000103");

            Find<GComboBox>(tab, "comboAddFund").SelectedValue = "4A3";
            // No amount entered: the add is refused with the required-entry message.
            Click(tab, "buttonAddFund");
            Assert.Equal("An entry is required.", TestProgram.Messages.Last());

            Find<GComboBox>(tab, "comboAddFund").SelectedValue = "4A3SPENT";
            Find<GEditBox>(tab, "editAddAmount").Data = 500;
            // An amount is given but the fund's balance is zero, so the add is refused and
            // gridFunds stays empty.
            Click(tab, "buttonAddFund");
            Assert.StartsWith("Fund 4A3SPENT was not awarded", TestProgram.Messages.Last());
            Assert.Equal(0, Find<DataGridView>(tab, "gridFunds").Rows.Count);
        }

        [Fact]
        public void DeletingTheAwardGivesItsFundsBack()
        {
            AwardEntryComponent awards = NewAward("400000104", "4A4");
            Control tab = awards.GetInterface();
            Find<GComboBox>(tab, "comboAddFund").SelectedValue = "4A4";
            Find<GEditBox>(tab, "editAddAmount").Data = 1000;
            Click(tab, "buttonAddFund");
            MenuItem(awards, "saveToolStripMenuItem").PerformClick();
            // The saved award takes 1000 from the fund: 20000 - 1000 = 19000.
            Assert.Equal(19000, Convert.ToInt32(Rows("SELECT CURRBALANCE FROM tbl_P_Fund WHERE [CODE] = '4A4'").Rows[0][0]));

            // Deleting removes the student's packaging rows and returns the 1000, bringing the
            // balance back to 20000.
            MenuItem(awards, "deleteToolStripMenuItem").PerformClick();

            Assert.Equal(0, Rows("SELECT * FROM tbl_P_Student WHERE SSNORIG = '400000104'").Rows.Count);
            Assert.Equal(0, Rows("SELECT * FROM tbl_P_StudentFund WHERE SSNORIG = '400000104'").Rows.Count);
            Assert.Equal(20000, Convert.ToInt32(Rows("SELECT CURRBALANCE FROM tbl_P_Fund WHERE [CODE] = '4A4'").Rows[0][0]));
        }

        [Fact]
        public void ToolbarOffersWhatThePackagingStatusAllows()
        {
            AwardEntryComponent awards = NewAward("400000105", "4A5");
            // The order is package, unpackage, repackage, delete; with the R status the first save
            // leaves, package and delete are offered.
            Assert.Equal("True False False True", Offered(awards));

            // The status is changed straight in the database, and Reopen loads the student again
            // so the tab reads P.
            Sql("UPDATE tbl_P_Student SET PKGSTAT = 'P' WHERE SSNORIG = '400000105'");
            Reopen(awards, "400000105");

            // The component is taken from the desktop's list again, as Open does.
            Assert.Equal("False True True False", Offered(TestProgram.Desktop.Components.OfType<AwardEntryComponent>().Single()));
        }

        [Fact]
        public void PackagingAnAwardWithoutItsRequiredEntriesShowsTheErrors()
        {
            // The same setup as NewAward uses, but grade level, EFC and income are never entered.
            AddSetup("4A6", 8000, 0, 20000);
            AddStudent("400000106", "Missing", "Entries");
            AwardEntryComponent awards = Open("400000106");
            Control tab = awards.GetInterface();
            Find<GComboBox>(tab, "entryAYPROFILE").SelectedValue = "4A6";
            Find<GComboBox>(tab, "entryBUDCODE").SelectedValue = "4A6";

            ((ToolStripButton)awards.GetToolBars()[0].Items["packageToolStripButton"]).PerformClick();

            // Packaging saves first, and the refusal names each missing entry, Grade Level first.
            Assert.StartsWith("The records were not saved.\nGrade Level: ", TestProgram.Messages.Last());
            // A refused save writes no partial student row.
            Assert.Equal(0, Rows("SELECT * FROM tbl_P_Student WHERE SSNORIG = '400000106'").Rows.Count);
        }

        [Fact]
        public void PrintWritesTheStudentsPackagingRecord()
        {
            NewAward("400000107", "4A7");
            // Close leaves the database, so the report runs on the saved record.
            Close();
            string file = Path.Combine(TestProgram.Folder, "400000107.pdf");
            using (ReportComponentFromEntry print = new ReportComponentFromEntry(false) { SSN = "400000107" })
            {
                IReportOptions record = print.GetAvailableReports().First();
                // Output goes to a file rather than a printer, so the text can be read back.
                record.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                record.ReportFile = file;
                // The options interface is driven inside a shown window, as the tab is.
                using (Show(record.GetInterface()))
                {
                    record.OnSingleMultipleChange(true);
                    Assert.True(record.ValidateOptions());
                    Assert.True(record.Run());
                }
            }

            // ReadText puts a space after every text operator, which can split a word, so spaces
            // are stripped and the checks match labels and values run together, with the SSN
            // printed as 400-00-0107.
            string text = ReadText(PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly)).Replace(" ", string.Empty);
            Assert.Contains("StudentSSN:400-00-0107", text);
            Assert.Contains("Budget:12000", text);
        }

        [Fact]
        public void AwardLetterFormSetsTheLetterReceived()
        {
            NewAward("400000108", "4A8");
            Close();
            using (PkgDomain domain = new PkgDomain(PkgDomain.Mode.Single))
            {
                Assert.True(domain.LoadStudent("400000108", string.Empty, string.Empty, true));
                using (FrmAwardLetter letter = new FrmAwardLetter(domain, false))
                {
                    letter.Show();
                    // Lets the shown form handle its pending messages, its load among them, before
                    // its boxes are clicked.
                    Application.DoEvents();
                    ClickOn(Find<CheckBox>(letter, "checkBoxReceived"));
                    ClickOn(Find<CheckBox>(letter, "checkBoxNextBatch"));
                    Click(letter, "okButton");
                }

                // The form works on the domain it was given; the rows checked below are what the
                // domain's Save wrote.
                Assert.True(domain.Save());
            }

            DataRow saved = Rows("SELECT AWARDLTR, AWARDLTRDATE, NEXTBATCH FROM tbl_P_Student WHERE SSNORIG = '400000108'").Rows[0];
            Assert.True(Convert.ToBoolean(saved[0]));
            // Ticking Received stamps AWARDLTRDATE with today's date.
            Assert.Equal(DateTime.Today, Convert.ToDateTime(saved[1]).Date);
            Assert.True(Convert.ToBoolean(saved[2]));
        }

        [Fact]
        public void NsldsIsOfferedForStudentsWithNsldsData()
        {
            NewAward("400000109", "4A9");
            ToolStripMenuItem view = (ToolStripMenuItem)MenuItem(TestProgram.Desktop.Components.OfType<AwardEntryComponent>().Single(), "viewToolStripMenuItem");
            // Enabled is read while the drop-down is shown, before and after an NSLDS row exists,
            // so it follows the data present when the menu opens.
            view.ShowDropDown();
            Assert.False(view.DropDownItems["nSLDSToolStripMenuItem"].Enabled);
            view.HideDropDown();

            // One tbl_E_NSLDS row for this SSN is enough to enable the item.
            Sql("INSERT INTO tbl_E_NSLDS (SSNORIG, NAMEID, TRANS, RESULTSFLAG) VALUES ('400000109', 'NS', '01', '1')");
            view.ShowDropDown();
            Assert.True(view.DropDownItems["nSLDSToolStripMenuItem"].Enabled);
            view.HideDropDown();
        }

        /// <summary>
        /// Opens the Awards tab of a student as the desktop does: the student opened, the student database shown, the tab activated
        /// </summary>
        private static AwardEntryComponent Open(string ssn)
        {
            MainForm desktop = TestProgram.Desktop;
            // The student is loaded by SSN and made current, and page 1 shows the student
            // database; the tab then comes from the desktop's components, where exactly one
            // AwardEntryComponent must exist.
            Assert.True(desktop.SetStudent(StudentIdentity.Load(ssn), StudentChangingEnum.StudentChangedAction.StudentChanged));
            Assert.True(desktop.ShowPage(1));
            AwardEntryComponent awards = desktop.Components.OfType<AwardEntryComponent>().Single();
            Assert.True(desktop.Activate(awards));

            // The tab in a window of its own, as the desktop would show it
            window = Show(awards.GetInterface());
            return awards;
        }

        private static Control Reopen(AwardEntryComponent awards, string ssn)
        {
            // Close drops any unsaved changes of the open student before the given SSN is opened
            // and its tab interface returned.
            Close();
            return Open(ssn).GetInterface();
        }

        /// <summary>
        /// A student given a profile, a budget, a grade level, EFC and income on the Awards tab, and saved
        /// </summary>
        private static AwardEntryComponent NewAward(string ssn, string code)
        {
            // One code serves as profile, budget and fund code, and each test passes its own code.
            AddSetup(code, 9000, 3000, 20000);
            AddStudent(ssn, "Student" + code, "Test");
            AwardEntryComponent awards = Open(ssn);
            Control tab = awards.GetInterface();
            Find<GComboBox>(tab, "entryAYPROFILE").SelectedValue = code;
            Find<GComboBox>(tab, "entryBUDCODE").SelectedValue = code;
            // Grade level, EFC, income and PC complete the required entries; without them the save
            // is refused, as the Grade Level test shows.
            Find<GComboBox>(tab, "entryYRCOLL").SelectedValue = "2";
            Find<GEditBox>(tab, "entryEFC").Data = 2500;
            Find<GEditBox>(tab, "entryTI").Data = 40000;
            Find<GEditBox>(tab, "entryPC").Data = 0;
            // This save sets PKGSTAT to R, which the toolbar test starts from.
            MenuItem(awards, "saveToolStripMenuItem").PerformClick();
            return awards;
        }

        /// <summary>
        /// Leaves the student database for the home page, dropping changes not saved
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        private static void Close()
        {
            // One No answers a save question if unsaved changes remain; Clear drops it when none
            // was asked, so it cannot answer a later prompt.
            TestProgram.Answers.Enqueue(DialogResult.No);
            Assert.True(TestProgram.Desktop.ShowPage(0));
            TestProgram.Answers.Clear();
            // window is null when the test never called Open, or after an earlier Close.
            window?.Dispose();
            window = null;
        }

        private static ToolStripItem MenuItem(AwardEntryComponent awards, string name)
        {
            // Searches the menu bar including submenus; Single fails the test when the name is
            // missing or appears twice.
            return awards.GetMenuBar().Items.FindItems(name, true).Single();
        }

        /// <summary>
        /// Whether package, unpackage, repackage and delete are offered
        /// </summary>
        private static string Offered(AwardEntryComponent awards)
        {
            // Joins the four Enabled flags as True/False words, for example True False False True
            // for a student with status R.
            ToolStripItemCollection tools = awards.GetToolBars()[0].Items;
            return string.Join(" ", tools["packageToolStripButton"].Enabled, tools["unpackageToolStripButton"].Enabled, tools["repackageToolStripButton"].Enabled,
                MenuItem(awards, "deleteToolStripMenuItem").Enabled);
        }

        private static string ReadText(PdfDocument pdf)
        {
            StringBuilder text = new StringBuilder();
            // Each page's content stream is parsed into PDF operators, and Collect keeps only the
            // text they show.
            foreach (PdfPage page in pdf.Pages)
            {
                Collect(ContentReader.ReadContent(page), text);
            }

            // Runs of whitespace and non-breaking spaces collapse to one space, so layout gaps
            // don't affect matching.
            return Regex.Replace(text.ToString(), @"[\s\u00a0]+", " ");
        }

        private static void Collect(CObject item, StringBuilder text)
        {
            // Tj shows one string and TJ an array of strings and kerning numbers; the numbers are
            // neither CString nor CSequence and fall through.
            if (item is COperator op && (op.Name == "Tj" || op.Name == "TJ"))
            {
                Collect(op.Operands, text);
                // A space after each operator keeps separate text runs apart.
                text.Append(' ');
            }
            else if (item is CString value)
            {
                text.Append(value.Value);
            }
            else if (item is CSequence sequence)
            {
                // Operand lists and TJ arrays are sequences, walked recursively.
                foreach (CObject child in sequence)
                {
                    Collect(child, text);
                }
            }
        }
    }
}
