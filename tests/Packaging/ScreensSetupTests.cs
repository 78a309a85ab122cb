/*
 * Exercises the packaging setup screen page by page. OpenSetup takes the interface of the single
 * Setup component, and each test fills grids through Add and Select, or the System boxes, clicks
 * that page's save or delete button, then checks what reached tbl_P_ParmGeneral, tbl_P_Term,
 * tbl_P_Fund, tbl_P_Methodology, tbl_P_Budget and the other setup tables. The passing tests show
 * how entered text is stored: list choices become codes, totals and balances are computed, and
 * child rows are numbered from 1. The failing tests check the setup's own messages and that
 * nothing of the refused page was written. Shared state that a test changes, the general
 * parameters row or the thread's principal, is put back in finally.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.Screens;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The packaging setup screen the Setup page shows: each page of it saved as a user enters it, and its rules
    /// </summary>
    public class ScreensSetupTests
    {
        private static PackagingSetup OpenSetup()
        {
            // There must be exactly one Setup component, and it must be a PackagingSetupComponent.
            IVisualComponent component = Loaded.GetVisualComponent(ModuleEnum.VisualComponent.Setup).Single();
            Assert.IsType<PackagingSetupComponent>(component);
            return (PackagingSetup)component.GetInterface();
        }

        [Fact]
        public void SystemParametersAreSaved()
        {
            // The general parameters live in a shared row, so its values are kept here to be put
            // back in finally.
            DataRow before = Rows("SELECT NUMAWARD, MAXAWARD, AWARDLTRTYPE FROM tbl_P_ParmGeneral").Rows[0];
            try
            {
                using (PackagingSetup setup = OpenSetup())
                using (Show(setup))
                {
                    Find<GEditBox>(setup, "editNumAward").Data = 3;
                    Find<GEditBox>(setup, "editMaxAward").Data = 8;
                    Find<GComboBox>(setup, "comboAwardLetterType").SelectedValue = "O";
                    Click(setup, "buttonSaveSystem");
                }

                DataRow saved = Rows("SELECT NUMAWARD, MAXAWARD, AWARDLTRTYPE FROM tbl_P_ParmGeneral").Rows[0];
                // The saved counts are converted to int so they compare equal to the boxed 3 and
                // 8.
                Assert.Equal(new object[] { 3, 8, "O" }, new[] { Convert.ToInt32(saved[0]), Convert.ToInt32(saved[1]), saved[2] });
            }
            finally
            {
                Sql("UPDATE tbl_P_ParmGeneral SET NUMAWARD = ?, MAXAWARD = ?, AWARDLTRTYPE = ?", before[0], before[1], before[2]);
            }
        }

        [Fact]
        public void ProfileIsSavedWithItsNumberedTerms()
        {
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                // The profile is saved first and then selected, so the term definitions below are
                // added under it.
                Add(setup, "tbl_P_Term", "CODE", "4PR", "TITLE", "Semesters", "PELLFORMULA", "Standard term, 30 weeks or more", "EFCLENGTH", "9");
                Click(setup, "buttonSavetbl_P_Term");
                Select(Find<DataGridView>(setup, "gridtbl_P_Term"), "CODE", "4PR");
                Add(setup, "tbl_P_TermDefinition", "TERMDESC", "Fall", "ENROLLDESC", "Full time", "PELLPERC", "50");
                Add(setup, "tbl_P_TermDefinition", "TERMDESC", "Spring", "ENROLLDESC", "Half time", "PELLPERC", "50");
                Click(setup, "buttonSavetbl_P_Term");
            }

            // The Pell formula chosen by its text is stored as 1.
            Assert.Equal(1, Convert.ToInt32(Rows("SELECT PELLFORMULA FROM tbl_P_Term WHERE [CODE] = '4PR'").Rows[0][0]));
            DataTable terms = Rows("SELECT SEQUENCE, TERMDESC, ENROLLDESC FROM tbl_P_TermDefinition WHERE [CODE] = '4PR' ORDER BY SEQUENCE");
            // Sequences 1 and 2 follow entry order; the enrollment texts are stored as FULL TIME
            // and 1/2 TIME.
            Assert.Equal(new[] { "1 Fall FULL TIME", "2 Spring 1/2 TIME" }, terms.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
        }

        [Fact]
        public void FundsAreSavedWithTheirBalancesAndRemainingNeedRules()
        {
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                // Aid types chosen by text are stored as G, N and O.
                Add(setup, "tbl_P_Fund", "CODE", "4GRANT", "TITLE", "Grant", "AIDTYPE", "Grant", "BEGINBALANCE", "9000", "ADJTOBALANCE", "500");
                Add(setup, "tbl_P_Fund", "CODE", "4NEED", "TITLE", "Non-need", "AIDTYPE", "Non-need Award", "BEGINBALANCE", "4000");
                Add(setup, "tbl_P_Fund", "CODE", "4OUT", "TITLE", "Outside", "AIDTYPE", "Outside Scholarship", "BEGINBALANCE", "1000", "ADJTOBALANCE", "-200");
                Click(setup, "buttonSavetbl_P_Fund");
                Select(Find<DataGridView>(setup, "gridtbl_P_Fund"), "CODE", "4GRANT");
                Add(setup, "tbl_P_Fund_RemNeed", "MIN", "0", "MAX", "5000", "AWARD", "1500");
                Click(setup, "buttonSavetbl_P_Fund");
            }

            DataTable saved = Rows("SELECT [CODE], AIDTYPE, CURRBALANCE FROM tbl_P_Fund WHERE [CODE] IN ('4GRANT', '4NEED', '4OUT') AND TITLE IN ('Grant', 'Non-need', 'Outside') ORDER BY [CODE]");
            // CURRBALANCE is BEGINBALANCE plus ADJTOBALANCE: 9000 + 500 = 9500, 4000 with no
            // adjustment, 1000 - 200 = 800.
            Assert.Equal(new[] { "4GRANT G 9500", "4NEED N 4000", "4OUT O 800" }, saved.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
            // The remaining-need rule added under 4GRANT gets SEQUENCE 1.
            Assert.Equal("1 5000 1500", string.Join(" ", Rows("SELECT SEQUENCE, [MAX], AWARD FROM tbl_P_Fund_RemNeed WHERE [CODE] = '4GRANT'").Rows[0].ItemArray));
        }

        [Fact]
        public void MethodologyIsSavedWithItsFundsAndTheirRules()
        {
            // The fund exists before the screen opens, so it can be chosen by its title.
            Sql("INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, FUNDAWARD, CURRBALANCE, STUDENTS) VALUES ('4MFUND', 'Methodology grant', 'G', 100, 0, 0, 100, 0)");
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Add(setup, "tbl_P_Methodology", "CODE", "4ME", "TITLE", "Grants first", "PRIORITY", "1", "SELF", "50", "GIFT", "50");
                Click(setup, "buttonSavetbl_P_Methodology");
                Select(Find<DataGridView>(setup, "gridtbl_P_Methodology"), "CODE", "4ME");
                // FUNDCODE is chosen by the fund's title and stored as its code, 4MFUND.
                Add(setup, "tbl_P_MethodologyFunds", "FUNDCODE", "Methodology grant", "FUNDPRIORITY", "1", "FUNDAWARDMAX", "3000", "FUNDEFCMAX", "5000");
                Click(setup, "buttonSavetbl_P_Methodology");
                // Added after the methodology funds are saved; the rule is stored against fund row
                // 1 of 4ME.
                Add(setup, "tbl_P_Award_RemNeed", "MIN", "0", "MAX", "2000", "AWARD", "700");
                Click(setup, "buttonSavetbl_P_Methodology");
            }

            Assert.Equal("1 4MFUND 3000", string.Join(" ", Rows("SELECT SEQUENCE, FUNDCODE, FUNDAWARDMAX FROM tbl_P_MethodologyFunds WHERE [CODE] = '4ME'").Rows[0].ItemArray));
            Assert.Equal("1 4MFUND 1 700", string.Join(" ", Rows("SELECT SEQUENCE, FUNDCODE, [ROW], AWARD FROM tbl_P_Award_RemNeed WHERE [CODE] = '4ME'").Rows[0].ItemArray));
        }

        [Fact]
        public void BudgetIsSavedWithItsQueryAndTheSumOfItsItems()
        {
            // A module P query titled 4 Residents, which the budget chooses by that title.
            Sql("INSERT INTO tbl_A_DatabaseQuery ([Module], Title, Criteria, Parameterized) VALUES ('P', '4 Residents', '<Query></Query>', False)");
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Add(setup, "tbl_P_Budget", "CODE", "4BU", "TITLE", "Residents", "PRIORITY", "2", "QUERY", "4 Residents", "TUITION", "7000", "ROOM", "4000", "USERDEFNAME1", "Laptop", "USERDEFINED1", "900");
                Click(setup, "buttonSavetbl_P_Budget");
            }

            // AMOUNT sums the items, tuition 7000 + room 4000 + the user-defined 900 = 11900, and
            // ADDID holds the signed-in user.
            Assert.Equal("4 Residents 11900 Laptop " + TestProgram.Startup.User.UserId, string.Join(" ", Rows("SELECT QUERY, AMOUNT, USERDEFNAME1, ADDID FROM tbl_P_Budget WHERE [CODE] = '4BU'").Rows[0].ItemArray));
        }

        [Fact]
        public void FormulaAndSapValuesAreSaved()
        {
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Add(setup, "tbl_P_UserFormulas", "CODE", "4NEEDLEFT", "TABLE1", "Packaging record", "FIELD1", "BUDGET", "OPERAND", "Subtract", "TABLE2", "Packaging record", "FIELD2", "EFC");
                Click(setup, "buttonSavetbl_P_UserFormulas");
                Add(setup, "tbl_P_SAP", "SAPCODE", "4", "DESCRIPTION", "Probation", "PKGFLAG", "Yes");
                Click(setup, "buttonSavetbl_P_SAP");
            }

            // Packaging record is stored as table Tbl_P_Student and Subtract as a minus sign.
            Assert.Equal("Tbl_P_Student BUDGET - EFC", string.Join(" ", Rows("SELECT TABLE1, FIELD1, OPERAND, FIELD2 FROM tbl_P_UserFormulas WHERE [CODE] = '4NEEDLEFT'").Rows[0].ItemArray));
            // The Yes choice is stored as true.
            Assert.True(Convert.ToBoolean(Rows("SELECT PKGFLAG FROM tbl_P_SAP WHERE SAPCODE = '4'").Rows[0][0]));
        }

        [Fact]
        public void EmptyRequiredEntriesKeepPagesUnsaved()
        {
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                // Emptying a required box blocks the System save, and the message names its label.
                Find<GEditBox>(setup, "editNumAward").Data = null;
                Click(setup, "buttonSaveSystem");
                Assert.Equal("Award Letters per Page: an entry is required.", TestProgram.Messages.Last());

                // A budget row without a title is refused likewise.
                Add(setup, "tbl_P_Budget", "CODE", "4NT", "PRIORITY", "1");
                Click(setup, "buttonSavetbl_P_Budget");
                Assert.Equal("Budget Title: an entry is required.", TestProgram.Messages.Last());
            }

            Assert.Equal(0, Rows("SELECT * FROM tbl_P_Budget WHERE [CODE] = '4NT'").Rows.Count);
            // NUMAWARD keeps its earlier value in the database.
            Assert.False(Rows("SELECT NUMAWARD FROM tbl_P_ParmGeneral").Rows[0].IsNull(0));
        }

        [Fact]
        public void DuplicateFundCodeAndEmptySapRowAreRefusedWithTheSetupsMessages()
        {
            Sql("INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, FUNDAWARD, CURRBALANCE, STUDENTS) VALUES ('4DUP', 'First', 'G', 0, 0, 0, 0, 0)");
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Add(setup, "tbl_P_Fund", "CODE", "4DUP", "TITLE", "Second", "AIDTYPE", "Grant", "BEGINBALANCE", "100");
                Click(setup, "buttonSavetbl_P_Fund");
                // A code already in tbl_P_Fund is refused on save.
                Assert.Equal("The record already exists", TestProgram.Messages.Last());

                Add(setup, "tbl_P_SAP");
                // A second SAP row is added while the first is still empty, and the empty row is
                // refused with its first required entry named.
                Add(setup, "tbl_P_SAP");
                Assert.Equal("SAP Code: an entry is required.", TestProgram.Messages.Last());
            }

            Assert.Equal("First", Rows("SELECT TITLE FROM tbl_P_Fund WHERE [CODE] = '4DUP'").Rows[0][0]);
        }

        [Fact]
        public void OnlyOneFundOfAFederalAidTypeIsSetUp()
        {
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Add(setup, "tbl_P_Fund", "CODE", "4WS1", "TITLE", "Work-study", "AIDTYPE", "Federal Work-Study", "BEGINBALANCE", "100");
                Add(setup, "tbl_P_Fund", "CODE", "4WS2", "TITLE", "Work-study", "AIDTYPE", "Federal Work-Study", "BEGINBALANCE", "100");
                Click(setup, "buttonSavetbl_P_Fund");
                // Federal Work-Study is type W; two such funds refuse the whole save, so neither
                // 4WS row is written.
                Assert.Equal("Only one fund of aid type W can be set up.", TestProgram.Messages.Last());
                Assert.Equal(0, Rows("SELECT * FROM tbl_P_Fund WHERE [CODE] LIKE '4WS%'").Rows.Count);

                // Other aid types take several funds
                DataGridView funds = Find<DataGridView>(setup, "gridtbl_P_Fund");
                // Both rows are switched to Grant; with the duplicate W gone, the save goes
                // through.
                Enter(funds, Select(funds, "CODE", "4WS2").Index, "AIDTYPE", "Grant");
                Enter(funds, Select(funds, "CODE", "4WS1").Index, "AIDTYPE", "Grant");
                Click(setup, "buttonSavetbl_P_Fund");
            }

            Assert.Equal(2, Rows("SELECT * FROM tbl_P_Fund WHERE [CODE] LIKE '4WS%' AND AIDTYPE = 'G'").Rows.Count);
        }

        [Fact]
        public void FormulasTakeWholeNumbersOrFundCodesAndAreTwelveAtMost()
        {
            Sql("INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, FUNDAWARD, CURRBALANCE, STUDENTS) VALUES ('4FF', 'Formula fund', 'G', 0, 0, 0, 0, 0)");
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Add(setup, "tbl_P_UserFormulas", "CODE", "4NAME", "TABLE1", "Demographic record", "FIELD1", "NAMEL", "OPERAND", "Add", "TABLE2", "Fund awarded", "FIELD2", "4FF");
                Click(setup, "buttonSavetbl_P_UserFormulas");
                // NAMEL of the demographic record is not a whole-number field, so the formula is
                // refused.
                Assert.Equal("NAMEL is not a whole-number field (or, for funds, a fund code) of Tbl_A_Demographic.", TestProgram.Messages.Last());

                DataGridView formulas = Find<DataGridView>(setup, "gridtbl_P_UserFormulas");
                int row = Select(formulas, "CODE", "4NAME").Index;
                Enter(formulas, row, "TABLE1", "Packaging record");
                Enter(formulas, row, "FIELD1", "EFC");
                // With table 2 set to funds awarded, FIELD2 must name a fund code, and 4NOFUND is
                // none.
                Enter(formulas, row, "FIELD2", "4NOFUND");
                Click(setup, "buttonSavetbl_P_UserFormulas");
                Assert.Equal("4NOFUND is not a whole-number field (or, for funds, a fund code) of tbl_P_Fund.", TestProgram.Messages.Last());

                Enter(formulas, row, "FIELD2", "4FF");
                // Rows are added until the grid holds 13, one past the limit, each with its own
                // code, 4X followed by the row count.
                while (formulas.Rows.Count <= 12)
                {
                    Add(setup, "tbl_P_UserFormulas", "CODE", "4X" + formulas.Rows.Count, "TABLE1", "Packaging record", "FIELD1", "EFC", "OPERAND", "Add", "TABLE2", "Packaging record", "FIELD2", "TI");
                }

                Click(setup, "buttonSavetbl_P_UserFormulas");
                Assert.Equal("No more than 12 user-defined formulas can be set up.", TestProgram.Messages.Last());
                // The save is refused as a whole, so even 4NAME, now valid, is not written.
                Assert.Equal(0, Rows("SELECT * FROM tbl_P_UserFormulas WHERE [CODE] = '4NAME'").Rows.Count);
            }
        }

        [Fact]
        public void FundOfAMethodologyIsNotDeleted()
        {
            Sql("INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, FUNDAWARD, CURRBALANCE, STUDENTS) VALUES ('4USED', 'Used', 'G', 0, 0, 0, 0, 0)");
            Sql("INSERT INTO tbl_P_Methodology ([CODE], TITLE, PRIORITY, GIFT, SELF, STUDENTS) VALUES ('4MU', 'Uses', 9, 0, 0, 0)");
            // 4USED is listed among the funds of methodology 4MU.
            Sql("INSERT INTO tbl_P_MethodologyFunds ([CODE], SEQUENCE, FUNDCODE, FUNDPRIORITY) VALUES ('4MU', 1, '4USED', 1)");
            using (PackagingSetup setup = OpenSetup())
            using (Show(setup))
            {
                Select(Find<DataGridView>(setup, "gridtbl_P_Fund"), "CODE", "4USED");
                Click(setup, "buttonDeletetbl_P_Fund");
                // The deletion is refused when the page is saved, and the fund row stays.
                Click(setup, "buttonSavetbl_P_Fund");
            }

            Assert.Equal("4USED is in use by students or award methodologies and cannot be deleted.", TestProgram.Messages.Last());
            Assert.Equal(1, Rows("SELECT * FROM tbl_P_Fund WHERE [CODE] = '4USED'").Rows.Count);
        }

        [Fact]
        public void PagesFollowTheUsersRoles()
        {
            SecurityAccess user = TestProgram.Startup.User;
            try
            {
                // A principal with only the Budgets and SAP Values roles; the screen built while
                // it is current shows those two tabs alone.
                Thread.CurrentPrincipal = new SecurityAccess(user.UserId, new[] { "Packaging_TOOLS_Budgets", "Packaging_TOOLS_SAP Values" }, user.Preferences);
                using (PackagingSetup setup = OpenSetup())
                {
                    Assert.Equal(new[] { "tabtbl_P_Budget", "tabtbl_P_SAP" }, Find<TabControl>(setup, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Name));
                }
            }
            finally
            {
                // The startup user is put back, so later tests see every page.
                Thread.CurrentPrincipal = user;
            }
        }
    }
}
