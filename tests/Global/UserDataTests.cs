/*
 * Checks that the User Data tab writes its edits to tbl_A_UserDatabase for the open student. It
 * also checks that the student summary can be printed to a PDF from both the notepad screen and
 * the user data screen. The save tests open a student, set controls found by name on the tab's
 * interface, and save through a named control with GlobalData.Click. They then read each column
 * back with a query and close the student. The report test opens no student; it passes the SSN to
 * the report component instead.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;
using DradaVia.ED.Gov.Global.Entry;
using DradaVia.ED.Gov.Global.Reports;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// The User Data tab, and the reports the entry tabs print for the open student.
    /// </summary>
    public class UserDataTests
    {
        [Fact]
        public void UserDataIsSavedForTheOpenStudent()
        {
            GlobalData.Student("100030001", "Yale", "Yuri");
            GlobalData.Open("100030001");
            UserDataEntryComponent userdata = GlobalData.Tab<UserDataEntryComponent>();
            // The inputs are gathered once and picked by Name; each field is set as its own type:
            // text, an int, a DateTime and a check box state.
            Control[] inputs = GlobalData.Find<Control>(userdata.GetInterface()).ToArray();

            ((GEditBox)inputs.Single(c => c.Name == "MAJOR")).Data = "Chemistry";
            ((GEditBox)inputs.Single(c => c.Name == "CREDITHOURS")).Data = 12;
            ((GEditBox)inputs.Single(c => c.Name == "ADMITDATE")).Data = new DateTime(2018, 8, 15);
            ((CheckBox)inputs.Single(c => c.Name == "ATHLETE")).Checked = true;
            GlobalData.Click(userdata, "saveButton");

            // Each column is read back and converted to the type that was set, so a value stored
            // in the wrong form fails here.
            Assert.Equal("Chemistry", GlobalData.Scalar("SELECT MAJOR FROM tbl_A_UserDatabase WHERE SSNORIG = '100030001'"));
            Assert.Equal(12, Convert.ToInt32(GlobalData.Scalar("SELECT CREDITHOURS FROM tbl_A_UserDatabase WHERE SSNORIG = '100030001'")));
            Assert.Equal(new DateTime(2018, 8, 15), Convert.ToDateTime(GlobalData.Scalar("SELECT ADMITDATE FROM tbl_A_UserDatabase WHERE SSNORIG = '100030001'")));
            Assert.True(Convert.ToBoolean(GlobalData.Scalar("SELECT ATHLETE FROM tbl_A_UserDatabase WHERE SSNORIG = '100030001'")));
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }

        [Fact]
        public void UserDataOfAStudentWithoutARecordIsAdded()
        {
            GlobalData.Student("100030002", "Zeal", "Zoe");
            // With the user data row removed, the save must insert a row rather than update one.
            GlobalData.Execute("DELETE FROM tbl_A_UserDatabase WHERE SSNORIG = '100030002'");
            GlobalData.Open("100030002");
            UserDataEntryComponent userdata = GlobalData.Tab<UserDataEntryComponent>();

            ((GEditBox)GlobalData.Find<Control>(userdata.GetInterface()).Single(c => c.Name == "ADVISOR")).Data = "Dr Ames";
            // The menu item saves as well, here by adding the missing record.
            GlobalData.Click(userdata, "saveToolStripMenuItem");

            Assert.Equal("Dr Ames", GlobalData.Scalar("SELECT ADVISOR FROM tbl_A_UserDatabase WHERE SSNORIG = '100030002'"));
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }

        [Fact]
        public void NotesAndUserDataTabsPrintTheStudentSummaryOfTheOpenStudent()
        {
            GlobalData.Student("100030003", "Abbot", "Alma");
            foreach (ReportComponentFromEntry.EntryScreenType screen in new[] { ReportComponentFromEntry.EntryScreenType.Notepad, ReportComponentFromEntry.EntryScreenType.UserData })
            {
                // Each screen writes to its own file, named after the screen, so the second run
                // cannot read the first run's PDF.
                string file = GlobalData.NewFile("summary-" + screen + ".pdf");
                using (ReportComponentFromEntry printing = new ReportComponentFromEntry(screen) { SSN = "100030003" })
                {
                    // Each screen is expected to offer exactly one student summary; Single fails
                    // otherwise.
                    StudentSummaryOptions summary = printing.GetAvailableReports().OfType<StudentSummaryOptions>().Single();
                    summary.OnSingleMultipleChange(true);
                    // Sending the output to a file lets the PDF text be read back below.
                    summary.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                    summary.ReportFile = file;

                    Assert.True(summary.Run());
                }

                string text = GlobalData.PdfText(file);
                // The report shows the name as last, first and the SSN in dashed form.
                Assert.Contains("Student Summary", text);
                Assert.Contains("Abbot, Alma", text);
                Assert.Contains("100-03-0003", text);
            }
        }
    }
}
