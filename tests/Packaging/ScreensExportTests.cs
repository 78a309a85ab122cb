/*
 * Checks the packaging export end to end. AddExportedStudent puts one packaged student, flagged as
 * changed, in the database, and AddLayout defines a user file format from ExportFields. The export
 * then runs either through the Exports screen and its options dialog, in Run, or directly through
 * PackagingDataCtl, with a Selection table for the chosen students. The written file, plain or
 * inside a password zip, is compared line by line, one line per record type of the format. The
 * EXPEXTERNAL flag ties the tests together: with records option Y an unflagged student is left
 * out, and an exported student's flag is cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging.Exports;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.Screens;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The Exports page: packaging data written by a user file format to a .DAT file or a password zip archive
    /// </summary>
    public class ScreensExportTests
    {
        /// <summary>
        /// Current SSN and birth date, EFC and budget title, fund code and award amount
        /// </summary>
        private static readonly string[][] ExportFields =
        {
            new[] { "A", "tbl_A_Demographic.SSNCURR", "tbl_A_Demographic.DOB" },
            new[] { "P", "tbl_P_Student.EFC", "tbl_P_Student.BUDTITLE" },
            new[] { "R", "tbl_P_StudentFund.CODE", "tbl_P_StudentFund.REV" }
        };

        [Fact]
        public void ExportWritesTheFormatsRecordsAndClearsTheExportFlag()
        {
            AddExportedStudent("400000201", "4EF1");
            AddLayout("4EXP1", ExportFields);
            string file = Path.Combine(TestProgram.Folder, "4EXP1.DAT");

            using (ExportStandardInterface screen = OpenExports())
            {
                Run(screen, file, string.Empty, "Y", "Fixed Length", "4EXP1", "400000201");
            }

            // Fixed length: the record type and a space, then each field padded; EFC 1234 becomes
            // 001234, the title fills 50 characters, the fund code eight, REV 2500 becomes 002500,
            // and the birth date reads 07041999.
            Assert.Equal(new[] { "A 40000020107041999", "P 001234" + "Budget, resident".PadRight(50), "R 4EF1    002500" }, File.ReadAllLines(file));
            // The Y export clears the student's flag once written.
            Assert.False(Convert.ToBoolean(Rows("SELECT EXPEXTERNAL FROM tbl_P_Student WHERE SSNORIG = '400000201'").Rows[0][0]));
        }

        [Fact]
        public void ExportWithAPasswordWritesAZipThatOpensWithIt()
        {
            AddExportedStudent("400000202", "4EF2");
            AddLayout("4EXP2", ExportFields);
            string file = Path.Combine(TestProgram.Folder, "4EXP2.zip");

            using (ExportStandardInterface screen = OpenExports())
            {
                // With a password the export becomes an archive holding one entry named
                // PKGEXPRT.dat, whatever the outer file is called.
                Run(screen, file, "s3cret", "B", "Comma Delimited", "4EXP2", "400000202");
            }

            using (ZipFile archive = new ZipFile(file))
            {
                ZipEntry entry = archive.Cast<ZipEntry>().Single();
                Assert.Equal("PKGEXPRT.dat", entry.Name);
                // Reading the entry before the password is set must throw.
                Assert.Throws<ZipException>(() => new StreamReader(archive.GetInputStream(entry)).ReadToEnd());
                archive.Password = "s3cret";
                // Split on CR and LF, dropping empties, so the line ending used doesn't matter.
                string[] lines = new StreamReader(archive.GetInputStream(entry)).ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Comma delimited: an empty second field follows the record type, and the title is
                // quoted because it holds a comma.
                Assert.Equal(new[] { "A,,400000202,07041999", "P,,1234,\"Budget, resident\"", "R,,4EF2,2500" }, lines);
            }
        }

        [Fact]
        public void ExportScreenWantsAnExistingFolderAndAVerifiedPassword()
        {
            using (ExportStandardInterface screen = OpenExports())
            using (Show(screen))
            {
                // A file in a folder that does not exist is refused before anything runs.
                Find<TextBox>(screen, "textBoxExportTo").Text = Path.Combine(TestProgram.Folder, "missing", "PKGEXPRT.DAT");
                Assert.False(screen.RunCurrentExport());
                Assert.Equal("Enter the name of the export file, in an existing folder.", TestProgram.Messages.Last());

                Find<TextBox>(screen, "textBoxExportTo").Text = Path.Combine(TestProgram.Folder, "PKGEXPRT.zip");
                // A password and verification that differ refuse the run too.
                Find<TextBox>(screen, "textboxPassword").Text = "one";
                Find<TextBox>(screen, "textBoxVerifyPassword").Text = "two";
                Assert.False(screen.RunCurrentExport());
                Assert.Equal("The password and its verification do not match.", TestProgram.Messages.Last());
            }
        }

        [Fact]
        public void ChangedRecordsAreTheFlaggedStudentsOfTheSelection()
        {
            AddExportedStudent("400000203", "4EF3");
            AddExportedStudent("400000204", "4EF4");
            // Only 400000203 keeps its flag on, so with Y the file holds its three lines alone.
            Sql("UPDATE tbl_P_Student SET EXPEXTERNAL = False WHERE SSNORIG = '400000204'");
            AddLayout("4EXP3", ExportFields);
            string file = Path.Combine(TestProgram.Folder, "4EXP3.DAT");

            // Built directly from records Y, format 4EXP3, a tab delimiter and the two SSNs;
            // ExportStream must be set before RunExport.
            using (PackagingDataCtl controller = new PackagingDataCtl("Y", "4EXP3", false, "\t", Selection("400000203", "400000204")))
            {
                controller.ExportStream = new StreamWriter(file);
                Assert.True(controller.RunExport());
            }

            // Tab delimited, with the same empty second field as the comma export; the comma in
            // the title needs no quotes here.
            Assert.Equal(new[] { "A\t\t400000203\t07041999", "P\t\t1234\tBudget, resident", "R\t\t4EF3\t2500" }, File.ReadAllLines(file));
        }

        [Fact]
        public void ExportWithoutStudentsOrFieldsTellsWhy()
        {
            AddExportedStudent("400000205", "4EF5");
            Sql("INSERT INTO tbl_A_UserLayout ([CODE], TITLE, [SYSTEM]) VALUES ('4EMPTY', 'No fields', 'P')");
            List<string> errors = new List<string>();
            // Two failing runs: a selection naming an SSN never added, and a format with no
            // fields; each message arrives through ExportError, and RunExport returns false.
            foreach (Tuple<string, DataTable> export in new[] { Tuple.Create("4EXP5", Selection("400000299")), Tuple.Create("4EMPTY", Selection("400000205")) })
            {
                using (PackagingDataCtl controller = new PackagingDataCtl("B", export.Item1, true, string.Empty, export.Item2))
                {
                    // A memory stream, since only the errors are checked.
                    controller.ExportStream = new StreamWriter(new MemoryStream());
                    controller.ExportError += (s, e) => errors.Add(e.Data);
                    Assert.False(controller.RunExport());
                }
            }

            Assert.Equal(new[] { "Record not found", "File format 4EMPTY has no fields for this export." }, errors);
        }

        private static ExportStandardInterface OpenExports()
        {
            // The Generation component must be the only one and an ExportComponent; its interface
            // is the screen.
            IVisualComponent component = Loaded.GetVisualComponent(ModuleEnum.VisualComponent.Generation).Single();
            Assert.IsType<ExportComponent>(component);
            return (ExportStandardInterface)component.GetInterface();
        }

        /// <summary>
        /// Runs the export the screen offers as its options dialog would: the file and password of the screen, the options entered, OK
        /// </summary>
        private static void Run(ExportStandardInterface screen, string file, string password, string records, string delimiter, string format, params string[] selection)
        {
            using (Show(screen))
            {
                // The combo's selected item is the export the screen offers; file and password are
                // set on it rather than typed.
                IExportOptions export = (IExportOptions)Find<GComboBox>(screen, "gComboBox1").SelectedItem;
                export.Password = password;
                export.ExportFile = file;
                PackagingDataUI options = (PackagingDataUI)export.GetInterface();
                using (Form dialog = Show(options))
                {
                    Find<GComboBox>(options, "comboboxExportExternal").SelectedValue = records;
                    Find<GComboBox>(options, "comboboxSelectDelimiter").SelectedValue = delimiter;
                    Find<GEditBoxButton>(options, "editboxFormatCode").Data = format;

                    // The students the selection criteria picked
                    typeof(PackagingDataUI).GetProperty("Filter").SetValue(options, Selection(selection));
                    Assert.True(export.Run());

                    // The export leaves a progress form with its results; the last one opened
                    // belongs to this run, and the count of 1 matches the one-SSN selections the
                    // tests pass.
                    FrmProgressBar progress = Application.OpenForms.OfType<FrmProgressBar>().Last();
                    Assert.StartsWith("The export is complete: 1 students", Find<TextBox>(progress, "textBoxResults").Text);
                    // Closing the progress form lets the options dialog finish with OK.
                    Click(progress, "buttonCancel");
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }
            }
        }

        private static DataTable Selection(params string[] ssns)
        {
            // Columns SSNORIG, NameID and Trans; every row gets EX and 00, the NAMEID and TRANS
            // AddExportedStudent writes, so a selected SSN matches its packaging rows.
            DataTable selection = new DataTable();
            selection.Columns.Add("SSNORIG");
            selection.Columns.Add("NameID");
            selection.Columns.Add("Trans");
            foreach (string ssn in ssns)
            {
                selection.Rows.Add(ssn, "EX", "00");
            }

            return selection;
        }

        /// <summary>
        /// A student born on July 4th, 1999, packaged with a fund, changed since the last export
        /// </summary>
        private static void AddExportedStudent(string ssn, string fund)
        {
            AddStudent(ssn, "Exported", "Eve");
            // The birth date is set after AddStudent; the exports print it as 07041999.
            Sql("UPDATE tbl_A_Demographic SET DOB = ? WHERE SSNORIG = ?", new DateTime(1999, 7, 4), ssn);
            // EXPEXTERNAL True marks the student changed since the last export; EFC 1234 and the
            // comma in BUDTITLE feed the expected lines.
            Sql("INSERT INTO tbl_P_Student (SSNORIG, NAMEID, TRANS, EFC, BUDTITLE, PKGSTAT, EXPEXTERNAL) VALUES (?, 'EX', '00', 1234, 'Budget, resident', 'P', True)", ssn);
            Sql("INSERT INTO tbl_P_StudentFund (SSNORIG, NAMEID, TRANS, [CODE], SPLIT, AIDTYPE, DEC, CALC, REV) VALUES (?, 'EX', '00', ?, 1, 'G', 'A', 2500, 2500)", ssn, fund);
        }
    }
}
