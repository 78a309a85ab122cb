/*
 * Drives the student bar and the add-student form against the test database and the shared test
 * desktop, then checks what was written and which student the desktop holds. Each test first
 * writes its own students through GlobalData, using SSNs that no other test uses. It then adds,
 * opens, finds or closes them through the form or GlobalModule.Instance.OpenStudentBar. Results
 * are read from TestProgram.Desktop.CurrentStudent, from queries, or from the captured
 * TestProgram.Messages. Every test that opens a student closes it again, so the next test starts
 * with none open.
 */
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;
using DradaVia.ED.Gov.Global.Entry;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// The student bar: finding, adding, opening and closing students, and the entry tabs following the student.
    /// </summary>
    public class StudentBarTests
    {
        [Fact]
        public void AddStudentWritesTheStudentAndTheBarOpensItBySSNAndByName()
        {
            GlobalData.Student("100010001", "Temp", "Temp");
            // The two deletes leave no demographic or user data row for this SSN, so the form can
            // add it as a new student.
            GlobalData.Execute("DELETE FROM tbl_A_Demographic WHERE SSNORIG = '100010001'");
            GlobalData.Execute("DELETE FROM tbl_A_UserDatabase WHERE SSNORIG = '100010001'");

            using (FrmAddStudent form = new FrmAddStudent())
            {
                form.Show();
                // The SSN is typed with dashes; the OriginalSSN assertion below expects them
                // stripped, giving 100010001.
                Fill(form, "editSSNORIG", "100-01-0001");
                Fill(form, "editNAMEL", "Quill");
                Fill(form, "editNAMEF", "Quentin");
                // No Name ID is typed here; the query below still expects QU, the first two
                // letters of Quill in upper case.
                Fill(form, "editNAMEM", "Q");
                form.Controls.Find("buttonOK", true)[0].As<Button>().PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("100010001", form.Student.OriginalSSN);
            }

            Assert.Equal("QU", GlobalData.Scalar("SELECT NAMEID FROM tbl_A_Demographic WHERE SSNORIG = '100010001' AND NAMEL = 'Quill' AND NAMEF = 'Quentin'"));
            // Adding the student also writes exactly one user data row.
            Assert.Equal(1, System.Convert.ToInt32(GlobalData.Scalar("SELECT COUNT(*) FROM tbl_A_UserDatabase WHERE SSNORIG = '100010001'")));

            // Opening accepts the dashed form of the SSN as well as the plain one.
            GlobalData.Open("100-01-0001");
            Assert.Equal("100010001", TestProgram.Desktop.CurrentStudent.OriginalSSN);

            GlobalData.Student("100010002", "Quirke", "Ada");
            // The search text holds lower-case starts of the last and first names, split by a
            // comma, and still finds and opens Quirke, Ada.
            Assert.True(GlobalModule.Instance.OpenStudentBar.Find("quirk, ad"));
            Assert.Equal("100010002", TestProgram.Desktop.CurrentStudent.OriginalSSN);

            // Closing reports success and leaves the desktop with no current student.
            Assert.True(GlobalModule.Instance.OpenStudentBar.CloseStudent());
            Assert.Null(TestProgram.Desktop.CurrentStudent);
        }

        [Fact]
        public void AddStudentNamesTheRequiredFieldLeftEmptyAndAStudentOnFile()
        {
            GlobalData.Student("100010003", "Rook", "Rita");
            using (FrmAddStudent form = new FrmAddStudent())
            {
                form.Show();
                Fill(form, "editSSNORIG", "100-01-0003");
                Fill(form, "editNAMEL", "Rook");
                Fill(form, "editNAMEID", string.Empty);
                // Messages shown by this click start at this index, so the assertion reads this
                // click's first message and not one left by an earlier test.
                int shown = TestProgram.Messages.Count;
                form.Controls.Find("buttonOK", true)[0].As<Button>().PerformClick();

                Assert.Equal("Name ID: an entry is required.", TestProgram.Messages[shown]);
                // A required field left empty keeps the form from closing with OK.
                Assert.NotEqual(DialogResult.OK, form.DialogResult);

                // With the Name ID filled, the existing Rook record with this SSN is what stops
                // the save, and the last message names it in dashed form.
                Fill(form, "editNAMEID", "RO");
                form.Controls.Find("buttonOK", true)[0].As<Button>().PerformClick();

                Assert.Contains("100-01-0003", TestProgram.Messages.Last());
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void FindingNoStudentSaysSoAndKeepsTheOpenStudent()
        {
            GlobalData.Student("100010004", "Sable", "Sam");
            GlobalData.Open("100010004");
            int shown = TestProgram.Messages.Count;

            // Zzyzx matches no student, so Find returns false, shows the not-found text from the
            // data dictionary and keeps the current student open.
            Assert.False(GlobalModule.Instance.OpenStudentBar.Find("Zzyzx"));

            Assert.Equal(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_NOT_FOUND"), TestProgram.Messages[shown]);
            Assert.Equal("100010004", TestProgram.Desktop.CurrentStudent.OriginalSSN);
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }

        [Fact]
        public void EveryTabFollowsTheStudentOpenedAndIsEmptiedWhenItCloses()
        {
            GlobalData.Student("100010005", "Tarn", "Tia");
            GlobalData.Student("100010006", "Umber", "Uri");
            GlobalData.Execute("UPDATE tbl_A_UserDatabase SET MAJOR = 'History' WHERE SSNORIG = '100010005'");
            GlobalData.Execute("UPDATE tbl_A_UserDatabase SET MAJOR = 'Physics' WHERE SSNORIG = '100010006'");
            // Only the second student gets a note, so the grid must show it after the switch and
            // not before.
            GlobalData.Execute("INSERT INTO TBL_A_NOTEPAD (SSNORIG, USERTEXT, UPDID, UPDDATETIME) VALUES ('100010006', 'Called about aid', 'TEST', Now())");

            GlobalData.Open("100010005");
            UserDataEntryComponent userdata = GlobalData.Tab<UserDataEntryComponent>();
            Assert.Equal("History", GlobalData.Find<Control>(userdata.GetInterface()).Single(c => c.Name == "MAJOR").Text);
            NotesEntryComponent notes = GlobalData.Tab<NotesEntryComponent>();
            Assert.DoesNotContain("Called about aid", Notes(notes));

            // The same two component instances are read again after this open, so the assertions
            // show that the tabs reload in place for the new student.
            GlobalData.Open("100010006");
            Assert.Contains("Called about aid", Notes(notes));
            // The user data tab is selected again before its MAJOR field is read.
            GlobalData.Tab<UserDataEntryComponent>();
            Assert.Equal("Physics", GlobalData.Find<Control>(userdata.GetInterface()).Single(c => c.Name == "MAJOR").Text);

            GlobalModule.Instance.OpenStudentBar.CloseStudent();
            // Once the student closes, both tab interfaces are disabled.
            Assert.False(userdata.GetInterface().Enabled);
            Assert.False(notes.GetInterface().Enabled);
        }

        /// <summary>
        /// Returns the first cell of each row of the one grid in the notes tab, as text; Single
        /// throws if the tab holds no grid or more than one.
        /// </summary>
        private static string[] Notes(NotesEntryComponent notes)
        {
            return GlobalData.Find<DataGridView>(notes.GetInterface()).Single().Rows.Cast<DataGridViewRow>()
                .Select(r => System.Convert.ToString(r.Cells[0].Value)).ToArray();
        }

        /// <summary>
        /// Sets Data on the first control with this name anywhere under the form; it throws if
        /// there is none or if it is not a GEditBox.
        /// </summary>
        private static void Fill(Form form, string name, string value)
        {
            form.Controls.Find(name, true)[0].As<GEditBox>().Data = value;
        }
    }

    /// <summary>
    /// Casts in a chain
    /// </summary>
    internal static class ControlCast
    {
        /// <summary>
        /// A plain cast, so a control of another type throws InvalidCastException; it lets
        /// Find(...)[0].As&lt;Button&gt;() read as one chain.
        /// </summary>
        public static T As<T>(this Control control)
            where T : Control
        {
            return (T)control;
        }
    }
}
