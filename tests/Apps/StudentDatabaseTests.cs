/*
 * Tests the student database screens of application processing on ISIR files made and imported
 * through AppsFiles. With a student found in the shared student bar, it checks the FAFSA tab's FAA
 * site addresses, SSN box and NSLDS menu, and the prompt raised on switching students. It also
 * checks the tables of the NSLDS view, the flags shown in the list of changes, and the system
 * information list. The two private helpers show page 1 of the desktop and find the NSLDS menu
 * item of the FAFSA tab.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing;
using DradaVia.ED.Gov.ApplicationProcessing.Entry;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Apps
{
    public class StudentDatabaseTests
    {
        [Fact]
        public void FafsaTabShowsTheFaaSiteForTheOpenStudentAndOffersNsldsWhenTheStudentHasIt()
        {
            // Both records share name ID RI and transaction 01. Only the first carries NSLDS data,
            // so the NSLDS menu is expected enabled for it and disabled for the second.
            AppsFiles.ImportIsirs("ISIR204.DAT",
                AppsFiles.IsirRecord("204000001", "RI", "01", '9', AppsFiles.Nslds),
                AppsFiles.IsirRecord("204000002", "RI", "01", '9'));
            OpenStudentBar students = ApplicationProcessingModule.Instance.OpenStudentBar;
            try
            {
                Assert.True(students.Find("204000001"));
                FAFSAEntryComponent fafsa = ShowFafsaTab();
                FAFSAEntryUI site = (FAFSAEntryUI)fafsa.GetInterface();
                Assert.Equal(ApplicationObjects.Overrides.FAAAccessSite, site.FAAAccessURL);
                Assert.Equal(ApplicationObjects.Overrides.FAAMainSite, site.FAAMainURL);
                // The SSN box shows the nine digits with dashes: 204000001 becomes 204-00-0001.
                Assert.Equal("204-00-0001", site.Controls.Find("textBoxSSN", true)[0].Text);
                Assert.True(NsldsMenu(fafsa).Enabled);

                // Messages grows as the program shows them, so counting first isolates what Find
                // raises on switching students.
                int asked = TestProgram.Messages.Count;
                Assert.True(students.Find("204000002"));
                Assert.Contains("You are leaving FAA Access to CPS Online. Do you want to continue?", TestProgram.Messages.Skip(asked));
                Assert.Equal("204-00-0002", site.Controls.Find("textBoxSSN", true)[0].Text);
                // The tab is looked up again through ShowFafsaTab, which re-shows page 1 and
                // requires exactly one FAFSA component.
                Assert.False(NsldsMenu(ShowFafsaTab()).Enabled);

                asked = TestProgram.Messages.Count;
                // Closing the open student must raise exactly one message.
                Assert.True(students.CloseStudent());
                Assert.Single(TestProgram.Messages.Skip(asked));
            }
            finally
            {
                // This close runs even when an assert above fails, so later tests do not start
                // with a student open.
                students.CloseStudent();
            }
        }

        [Fact]
        public void NsldsViewShowsTheSummaryLoansPellAndTeachGrantsOfTheStudent()
        {
            AppsFiles.ImportIsirs("ISIR205.DAT", AppsFiles.IsirRecord("205000001", "RI", "01", '9', AppsFiles.Nslds));

            using (FrmNSLDSView view = new FrmNSLDSView("205000001"))
            {
                // The one transaction row's DISPLAY joins the name ID and the transaction number,
                // here RI and 01.
                Assert.Equal("RI 01", view.Transactions.Rows.Cast<System.Data.DataRow>().Single()["DISPLAY"]);
                Assert.Equal("003500", view.Summary.Rows[0]["AGGSUBTOT"]);
                // The first loan's sequence and program code are compared as one pair.
                Assert.Equal(new object[] { "01", "D1" }, new[] { view.Loans.Rows[0]["SEQUENCE"], view.Loans.Rows[0]["PROGCODE"] });
                Assert.Equal("00123400", view.Pell.Rows.Cast<System.Data.DataRow>().Single()["PELLSCHOOL"]);
                Assert.Equal("00123400", view.TEACH.Rows.Cast<System.Data.DataRow>().Single()["TEACHSCHOOL"]);
            }
        }

        [Fact]
        public void ListOfChangesShowsEachItemHighlightedCorrectedOrAssumed()
        {
            // Each flag string holds 165 characters after its name. The checks below expect the 1
            // at the first highlight flag to mark Last Name and the 2 at the ninth correction flag
            // to mark Date of Birth. AMARITAL=1 is expected to show as the assumed marital status.
            AppsFiles.ImportIsirs("ISIR206.DAT", AppsFiles.IsirRecord("206000001", "RI", "01", '9',
                "HIGHFLAGS=1" + new string('0', 164), "CORRFLAGS=" + new string('0', 8) + "2" + new string('0', 156), "AMARITAL=1"));

            using (FrmListChangesView changes = new FrmListChangesView { CurrentStudent = StudentIdentity.Load("206000001"), OriginalSSN = "206000001", NameID = "RI", Active_Transaction = "01" })
            {
                changes.Show();
                // Rows whose first cell is null are dropped. Each item's name maps to its
                // remaining cells joined by "|", so "Y||" means only the first of the three
                // columns is set. A repeated item name would make ToDictionary throw.
                Dictionary<string, string> items = ((DataGridView)changes.Controls.Find("dataGridViewListChanges", true)[0]).Rows.Cast<DataGridViewRow>()
                    .Where(row => row.Cells[0].Value != null)
                    .ToDictionary(row => row.Cells[0].Value.ToString(), row => string.Join("|", row.Cells.Cast<DataGridViewCell>().Skip(1).Select(cell => Convert.ToString(cell.Value))));
                // The rows are copied out before Close, so the checks below do not read the grid.
                changes.Close();

                Assert.Contains("(206-00-0001 RI 01) ANA M. RIVERA", changes.Text);
                Assert.Equal("Y||", items["Last Name"]);
                Assert.Equal("|2|", items["Date of Birth"]);
                Assert.Equal("||1", items["Student Marital Status"]);
                // An item with no flags still appears, with all three columns empty.
                Assert.Equal("||", items["First Name"]);
            }
        }

        [Fact]
        public void SystemInformationNamesTheAwardYearAndTheDatabasesInUse()
        {
            using (FrmSystemInfo info = new FrmSystemInfo())
            {
                // The first sub item is the item's own text and becomes the key; the second sub
                // item is the value. A repeated name would throw.
                Dictionary<string, string> items = info.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().ToDictionary(item => item.SubItems[0].Text, item => item.SubItems[1].Text);

                Assert.Equal("2018-2019", items["Award Year"]);
                Assert.Equal("19.0.0.0", items["School Database Version"]);
                Assert.Equal(Path.GetFullPath(ApplicationObjects.Overrides.SchoolDatabase), items["School Database"]);
            }
        }

        /// <summary>
        /// ShowPage(1) must succeed, and the page must hold exactly one FAFSAEntryComponent, or
        /// Single throws.
        /// </summary>
        private static FAFSAEntryComponent ShowFafsaTab()
        {
            Assert.True(TestProgram.Desktop.ShowPage(1));
            return TestProgram.Desktop.Components.OfType<FAFSAEntryComponent>().Single();
        }

        private static ToolStripItem NsldsMenu(FAFSAEntryComponent fafsa)
        {
            // FindItems with true also searches drop-down items. Single fails if the name is
            // missing or repeated.
            return fafsa.GetMenuBar().Items.FindItems("nSLDSToolStripMenuItem", true).Single();
        }
    }
}
