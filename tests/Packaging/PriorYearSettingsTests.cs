/*
 * Turns a copy of the test database into a prior-year database by rebuilding several tables in an
 * older layout and filling them with rows. The test then clears the current packaging setup and
 * runs the prior-year settings import with only the packaging settings selected. Finally it checks
 * the import's counts and how the values came across: SAP flags, fund balances, row counts, layout
 * field ids, and the translation of saved queries into XML criteria.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using DradaVia.ED.Gov.Packaging;
using Mono.Data.Sqlite;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// Tools | Utilities | Import Prior Year Settings with the packaging settings the packaging module hands out.
    /// </summary>
    public class PriorYearSettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own PackagingData and
        /// Dispose runs after it.
        /// </summary>
        private readonly PackagingData data = new PackagingData();

        public void Dispose()
        {
            this.data.Dispose();
            // Clearing the pools drops pooled SQLite connections, so none is left holding the test
            // databases open.
            SqliteConnection.ClearAllPools();
        }

        [Fact]
        public void ThePackagingSetupOfLastYearsDatabaseIsCopiedIntoTheClearedSetup()
        {
            // The copy is reshaped below and then loaded by the import form as last year's
            // database.
            string prior = this.data.CopyTo("Prior3.db");
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + prior + ";Journal Mode=WAL"))
            {
                connection.Open();
                // The rebuilt tables hold SAP flags as 'N'/'Y' text and query conditions as
                // ParseSQL text, with char(9) between field, operator and value and char(10)
                // between lines.
                foreach (string sql in new[]
                {
                    // last year's file formats, queries and SAP values are kept the way the prior release kept them
                    "DROP TABLE tbl_A_UserLayoutFields", "CREATE TABLE Tbl_A_UserLayoutFields (CODE TEXT, SEQUENCE INTEGER, FIELDID TEXT, [TABLE] TEXT, System TEXT)",
                    "DROP TABLE Tbl_A_QueryFields", "CREATE TABLE Tbl_A_QueryFields ([System] TEXT, Fieldname TEXT, [Table] TEXT, Length SMALLINT, DataType TEXT)",
                    "DROP TABLE tbl_A_DatabaseQuery", "CREATE TABLE tbl_A_DatabaseQuery (Title TEXT, ParseSQL TEXT, PredefinedQuery BOOLEAN, SYSTEM TEXT)",
                    "DROP TABLE tbl_P_SAP", "CREATE TABLE tbl_P_SAP (SAPCODE TEXT, DESCRIPTION TEXT, PKGFLAG TEXT)",
                    "INSERT INTO tbl_P_SAP VALUES ('3A', 'Meets progress', 'N')", "INSERT INTO tbl_P_SAP VALUES ('3H', 'Not meeting progress', 'Y')",
                    "INSERT INTO Tbl_A_QueryFields VALUES ('P', 'SSN', 'tbl_A_Demographic.SSNORIG', 9, 'T')",
                    "INSERT INTO Tbl_A_QueryFields VALUES ('P', 'EFC', 'tbl_P_Student.EFC', 6, 'N')",
                    "INSERT INTO Tbl_A_QueryFields VALUES ('P', 'UNMET', 'tbl_P_Student.UNMET', 6, 'N')",
                    "INSERT INTO tbl_A_DatabaseQuery VALUES ('Packaging 3', 'SSN' || char(9) || '>=' || char(9) || '300000000 AND' || char(10) || 'SSN' || char(9) || '<' || char(9) || '400000000', 0, 'P')",
                    "INSERT INTO tbl_A_DatabaseQuery VALUES ('Packaging 3 high EFC', 'EFC' || char(9) || '>=' || char(9) || '5000', 0, 'P')",
                    "INSERT INTO tbl_A_UserLayout (CODE, TITLE, SYSTEM) VALUES ('OLD3', 'Packaging export', 'P')",
                    "INSERT INTO Tbl_A_UserLayoutFields VALUES ('OLD3', 1, 'tbl_A_Demographic.SSNORIG', 'A', 'P')",
                    "INSERT INTO Tbl_A_UserLayoutFields VALUES ('OLD3', 2, 'tbl_P_Student.EFC', 'P', 'P')",
                    "INSERT INTO Tbl_A_UserLayoutFields VALUES ('OLD3', 3, 'tbl_P_Student.UNMET', 'P', 'P')",
                    "INSERT INTO tbl_P_Fund_RemNeed VALUES ('GRANT3', 1, 0, 1000, 500)",
                    "INSERT INTO tbl_P_Award_RemNeed VALUES ('M3', 1, 'GRANT3', 1, 0, 2000, 1500)",
                    "INSERT INTO tbl_P_UserFormulas VALUES (1, 'NEED', 'tbl_P_Student', 'BUDGET', '-', 'tbl_P_Student', 'EFC')",
                    "UPDATE tbl_P_ParmGeneral SET NUMAWARD = 4"
                })
                {
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }

            // Option 0 and option 1 are both cleared. Because && short-circuits, the second clear
            // is skipped if the first one fails.
            ModuleBase packaging = TestProgram.Startup.GetModule("P");
            Assert.True(packaging.ClearFiles(packaging.ClearFileOptions()[0]) && packaging.ClearFiles(packaging.ClearFileOptions()[1]));
            // Saved queries are emptied so that, after the import, the only queries present are
            // the ones it brought in.
            Execute("DELETE FROM tbl_A_DatabaseQuery");

            PriorYearSettingsImportReport report;
            using (FrmPriorYearSettingsImport form = new FrmPriorYearSettingsImport())
            {
                Assert.True(form.LoadDatabase(prior));
                // Every setting whose type lies outside the DradaVia.ED.Gov.Packaging namespace
                // tree is deselected, using an ordinal prefix match.
                foreach (IPriorYearSettingImport setting in form.Settings.Where(s => !s.GetType().Namespace.StartsWith("DradaVia.ED.Gov.Packaging", StringComparison.Ordinal)))
                {
                    setting.Import = false;
                }

                // Choosing the printer option keeps the import report from going to a file.
                Dialogs.Find<RadioButton>(form, "radioButtonPrinter").Checked = true;
                report = form.ImportSettings();
            }

            Assert.Equal(new[] { 14, 0 }, new[] { report.RecordsAdded, report.RecordsInError });
            // The 'N' and 'Y' text flags come back as booleans: 3A is False and 3H is True.
            Assert.Equal("3A False 3H True", string.Join(" ", Read("SELECT SAPCODE, PKGFLAG FROM tbl_P_SAP ORDER BY SAPCODE").Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1])));
            Assert.Equal(new[] { 500000, 0, 0 }, new[] { Fund("PELL3", "CURRBALANCE"), Fund("GRANT3", "CURRBALANCE"), Fund("GRANT3", "FUNDAWARD") });
            // The expected counts pair with the table names in the same order, for example two
            // term definitions and two budgets.
            Assert.Equal(new[] { 1, 2, 1, 2, 2, 1, 1 }, new[] { "tbl_P_Fund_RemNeed", "tbl_P_MethodologyFunds", "tbl_P_Award_RemNeed", "tbl_P_TermDefinition", "tbl_P_Budget", "tbl_P_UserFormulas", "tbl_P_Methodology" }
                .Select(t => Convert.ToInt32(Scalar("SELECT Count(*) FROM " + t))).ToArray());
            Assert.Equal(4, Convert.ToInt32(Scalar("SELECT NUMAWARD FROM tbl_P_ParmGeneral")));
            // Layout fields are now joined to their layout by ID, and FIELDID holds numbers in
            // place of the old table.field names, still in SEQUENCE order.
            Assert.Equal("800 866 1022", string.Join(" ", Read("SELECT f.FIELDID FROM tbl_A_UserLayoutFields AS f INNER JOIN tbl_A_UserLayout AS l ON f.ID = l.ID WHERE l.CODE = 'OLD3' ORDER BY f.SEQUENCE").Rows.Cast<DataRow>().Select(r => r[0])));
            Assert.Equal(5, new PackagingQuery().RunQuery(Query, QueryBase.RecordType.Demographic, true).Rows.Count);
            // The tab-separated ParseSQL becomes XML criteria with >= escaped as &gt;=. The field
            // id 866 is the same number that EFC received in the layout check above.
            Assert.Equal("<Query><Statement><Field ID=\"866\">P.F.EFC</Field><Operator>&gt;=</Operator><Value>5000</Value></Statement></Query>", Scalar("SELECT Criteria FROM tbl_A_DatabaseQuery WHERE Title = 'Packaging 3 high EFC'"));
        }
    }
}
