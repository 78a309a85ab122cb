/*
 * Tests the prior-year settings import form against a prior-year database made for the test. The
 * first test copies the school database with SQLite's VACUUM INTO and adds two A209 funds to the
 * copy only. It then imports only Fund Maintenance with printer output. Finally it checks that
 * both funds reached the school database and that the newest printed PDF lists them as added. The
 * second test checks that the database already in use is refused with one message and no settings.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using DradaVia.ED.Gov.Stubs;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Apps
{
    public class PriorYearSettingsImportTests
    {
        [Fact]
        public void ChosenSettingsOfThePriorYearDatabaseAreImportedAndPrinted()
        {
            string prior = AppsFiles.ReportFile("PriorYear209.db");
            // VACUUM INTO writes a full copy of the school database to the given path, so the
            // prior database starts with the same tables. The path is put inside a quoted SQL
            // literal, so it must not contain a quote.
            AppsFiles.Execute(ApplicationObjects.SchoolDatabase, "VACUUM INTO '" + prior + "'");
            // These rows exist only in the copy, so any A209 fund found later in the school
            // database came in through the import.
            AppsFiles.Execute(FrmPriorYearSettingsImport.OpenDatabase(prior),
                "INSERT INTO tbl_P_Fund (CODE, TITLE, AIDTYPE) VALUES ('A209GRNT', 'Prior year grant', 'G')",
                "INSERT INTO tbl_P_Fund (CODE, TITLE, AIDTYPE) VALUES ('A209SCHL', 'Prior year scholarship', 'S')");

            using (FrmPriorYearSettingsImport import = new FrmPriorYearSettingsImport())
            {
                Assert.True(import.LoadDatabase(prior));
                // The form must offer Fund Maintenance under Packaging Setup with at least one
                // dependency before the selection is narrowed.
                Assert.Contains(import.Settings, setting => setting.GroupName == "Packaging Setup" && setting.SettingName == "Fund Maintenance" && setting.GetDependecies().Any());
                foreach (IPriorYearSettingImport setting in import.Settings)
                {
                    // Every setting is cleared first so that only the one set back to true below
                    // is imported.
                    setting.Import = false;
                }

                import.Settings.Single(setting => setting.SettingName == "Fund Maintenance").Import = true;
                ((RadioButton)import.Controls.Find("radioButtonPrinter", true)[0]).Checked = true;
                // Only a lower bound is checked: at least the two inserted funds.
                PriorYearSettingsImportReport report = import.ImportSettings();
                Assert.True(report.RecordsAdded >= 2);
            }

            // The count runs after the form is disposed and must be exactly two.
            Assert.Equal(2, AppsFiles.Rows("SELECT CODE FROM tbl_P_Fund WHERE CODE LIKE 'A209%'").Rows.Count);
            // The newest PDF by write time in the printer's folder is taken as the report just
            // printed. The cast holds only while ReportFactory.Printer is a FolderPrinter.
            string printed = new DirectoryInfo(((FolderPrinter)ReportFactory.Printer).Folder).GetFiles("*.pdf").OrderBy(file => file.LastWriteTimeUtc).Last().FullName;
            AppsFiles.Holds(AppsFiles.PdfText(printed), "Prior Year Settings Import", prior, "Packaging Setup - Fund Maintenance", "A209GRNT ADDED", "A209SCHL ADDED");
        }

        [Fact]
        public void TheDatabaseInUseIsNotAPriorYearDatabase()
        {
            Assert.NotNull(TestProgram.Desktop);
            using (FrmPriorYearSettingsImport import = new FrmPriorYearSettingsImport())
            {
                // The message count is taken before the call, so Skip(asked) leaves only the
                // messages LoadDatabase raised.
                int asked = TestProgram.Messages.Count;
                Assert.False(import.LoadDatabase(ApplicationObjects.Overrides.SchoolDatabase));
                Assert.Single(TestProgram.Messages.Skip(asked));
                Assert.Empty(import.Settings);
            }
        }
    }
}
