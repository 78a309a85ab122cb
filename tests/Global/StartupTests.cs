/*
 * Tests the start-up checks of GlobalModule: VerifyDatabase, the StartupMessage list with its IDs,
 * details and actions, and the SchoolSetup and file management screens that fix what the messages
 * report. Each test reads the setting it is about to break and changes it with GlobalData.Execute.
 * It puts the saved value back in a finally, so a failing assertion still leaves the row as it
 * was.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// The checks the Global module runs at start, the messages they put on the desktop and the screens their
    /// Update actions open.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void DatabaseOfAnotherReleaseFailsTheCheckThatStopsTheStart()
        {
            Assert.NotNull(TestProgram.Startup);
            // The check must pass before the version row is changed, so the failure below comes
            // from that change alone.
            Assert.True(GlobalModule.Instance.VerifyDatabase());

            // Renames the row recorded for the running release; the finally renames it back
            // through the same value.
            GlobalData.Execute("UPDATE Tbl_A_Version SET [Version] = '18.0.0.0' WHERE [Version] = ?", ApplicationObjects.Constants.SoftwareRelease);
            try
            {
                int shown = TestProgram.Messages.Count;

                Assert.False(GlobalModule.Instance.VerifyDatabase());
                Assert.Equal(ApplicationObjects.DataDictionary.GetText("*.M.SoftwareDBVersionMismatch(2)"), TestProgram.Messages[shown]);
            }
            finally
            {
                GlobalData.Execute("UPDATE Tbl_A_Version SET [Version] = ? WHERE [Version] = '18.0.0.0'", ApplicationObjects.Constants.SoftwareRelease);
            }
        }

        [Fact]
        public void MissingSchoolCodeAndFolderGiveMessagesWithUpdateAndSuppressActions()
        {
            string vendor = (string)GlobalData.Scalar("SELECT ASSUMEDVENDOR FROM tbl_E_ParmGeneral");
            string reports = (string)GlobalData.Scalar("SELECT FILEDIR FROM tbl_A_Filenames WHERE FileTitle = 'DEFAULT' AND FILEGROUP = 'Reports'");
            GlobalData.Execute("UPDATE tbl_E_ParmGeneral SET ASSUMEDVENDOR = NULL");
            // The reports path is pointed at a folder name that is never created, which the check
            // is expected to report with that path as its Detail.
            GlobalData.Execute("UPDATE tbl_A_Filenames SET FILEDIR = ? WHERE FileTitle = 'DEFAULT' AND FILEGROUP = 'Reports'", Path.Combine(TestProgram.Folder, "NoSuchFolder"));
            try
            {
                StartupMessage[] messages = GlobalModule.Instance.GetStartupMessages();

                StartupMessage school = messages.Single(m => m.ID == "MissingVendor");
                // Actions are compared by their first item, the action name: the vendor message
                // offers only Update.
                Assert.Equal(new[] { "Update" }, school.Actions.Select(a => a.Item1).ToArray());
                StartupMessage folder = messages.Single(m => m.ID == "InvalidReportsPath");
                Assert.Equal(Path.Combine(TestProgram.Folder, "NoSuchFolder"), folder.Detail);
                // The folder message offers Suppress before Update, in that order.
                Assert.Equal(new[] { "Suppress", "Update" }, folder.Actions.Select(a => a.Item1).ToArray());

                // Suppress is expected to register the message with the desktop as suppressed.
                folder.PerformTask("Suppress");
                Assert.True(TestProgram.Startup.Desktop.IsSuppressed(folder));
            }
            finally
            {
                GlobalData.Execute("UPDATE tbl_E_ParmGeneral SET ASSUMEDVENDOR = ?", vendor);
                GlobalData.Execute("UPDATE tbl_A_Filenames SET FILEDIR = ? WHERE FileTitle = 'DEFAULT' AND FILEGROUP = 'Reports'", reports);
            }
        }

        [Fact]
        public void FileOlderThanTheVersionRecordedOffersTheSoftwareUpgrade()
        {
            // SoftwareVersion holds ASCII bytes; they are kept as text so that one element can be
            // edited and the column restored exactly.
            string recorded = Encoding.ASCII.GetString((byte[])GlobalData.Scalar("SELECT SoftwareVersion FROM Tbl_A_Version WHERE [Version] = ?", ApplicationObjects.Constants.SoftwareRelease));
            // With the recorded versions untouched, no upgrade message is expected.
            Assert.DoesNotContain(GlobalModule.Instance.GetStartupMessages(), m => m.ID == "SoftwareUpgrade");

            string newer = System.Text.RegularExpressions.Regex.Replace(recorded, "<Global19.dll>[^<]*</Global19.dll>", "<Global19.dll>99.0.0.0</Global19.dll>");
            GlobalData.Execute("UPDATE Tbl_A_Version SET SoftwareVersion = ? WHERE [Version] = ?", Encoding.ASCII.GetBytes(newer), ApplicationObjects.Constants.SoftwareRelease);
            try
            {
                StartupMessage upgrade = GlobalModule.Instance.GetStartupMessages().Single(m => m.ID == "SoftwareUpgrade");
                Assert.Equal(new[] { "Update" }, upgrade.Actions.Select(a => a.Item1).ToArray());
            }
            finally
            {
                GlobalData.Execute("UPDATE Tbl_A_Version SET SoftwareVersion = ? WHERE [Version] = ?", Encoding.ASCII.GetBytes(recorded), ApplicationObjects.Constants.SoftwareRelease);
            }
        }

        [Fact]
        public void SchoolSetupSavesTheAssumedSchoolCode()
        {
            string vendor = (string)GlobalData.Scalar("SELECT ASSUMEDVENDOR FROM tbl_E_ParmGeneral");
            GlobalData.Execute("UPDATE tbl_E_ParmGeneral SET ASSUMEDVENDOR = NULL");
            try
            {
                TestProgram.Desktop.ShowPage(2);
                SchoolSetup setup = TestProgram.Desktop.Components.OfType<SchoolSetup>().Single();
                ComboBox school = (ComboBox)setup.GetInterface().Controls.Find("comboVendor", true)[0];
                // With ASSUMEDVENDOR cleared, the combo box shows no school.
                Assert.Equal(string.Empty, school.Text);

                school.SelectedValue = vendor;
                // Run saves the choice, after which the MissingVendor message is expected to be
                // gone.
                Assert.True(setup.Run());

                Assert.Equal(vendor, GlobalData.Scalar("SELECT ASSUMEDVENDOR FROM tbl_E_ParmGeneral"));
                Assert.DoesNotContain(GlobalModule.Instance.GetStartupMessages(), m => m.ID == "MissingVendor");
            }
            finally
            {
                GlobalData.Execute("UPDATE tbl_E_ParmGeneral SET ASSUMEDVENDOR = ?", vendor);
                TestProgram.Desktop.ShowPage(0);
            }
        }

        [Fact]
        public void FileManagementSavesTheFolderEdited()
        {
            string isir = (string)GlobalData.Scalar("SELECT FILEDIR FROM tbl_A_Filenames WHERE FileTitle = 'ISIR'");
            using (FrmFileManagement form = new FrmFileManagement())
            {
                // Show runs the form without a modal loop, so the test can edit the grid and click
                // OK itself.
                form.Show();
                DataGridView grid = (DataGridView)form.Controls.Find("gridFiles", true)[0];
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["FILETITLE"].Value == "ISIR");
                row.Cells["FILEDIR"].Value = "IsirFiles";
                // Clicking OK is expected to save the grid and set DialogResult to OK.
                form.Controls.Find("buttonOK", true)[0].As<Button>().PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // The check sits in a try so that the ISIR folder is restored even when it fails.
            try
            {
                Assert.Equal("IsirFiles", GlobalData.Scalar("SELECT FILEDIR FROM tbl_A_Filenames WHERE FileTitle = 'ISIR'"));
            }
            finally
            {
                GlobalData.Execute("UPDATE tbl_A_Filenames SET FILEDIR = ? WHERE FileTitle = 'ISIR'", isir);
            }
        }
    }
}
