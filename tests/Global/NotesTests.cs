/*
 * Checks the Notes tab of an opened student. Notes are typed into the tab's grid, saved or deleted
 * through its buttons and menu items, and read back from TBL_A_NOTEPAD with Texts. HAS_NOTE on the
 * demographic row is expected to follow whether any note exists. Each test closes the student it
 * opened at its end.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;
using DradaVia.ED.Gov.Global.Entry;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// The Notes tab of the student database.
    /// </summary>
    public class NotesTests
    {
        [Fact]
        public void NotesAreAddedEditedAndDeletedAndHasNoteFollowsThem()
        {
            GlobalData.Student("100020001", "Vance", "Vera");
            GlobalData.Open("100020001");
            NotesEntryComponent notes = GlobalData.Tab<NotesEntryComponent>();
            DataGridView grid = GlobalData.Find<DataGridView>(notes.GetInterface()).Single();

            // a note is typed into the empty note the tab offers at its end
            grid.Rows[grid.Rows.Count - 1].Cells[0].Value = "Sent the verification worksheet";
            GlobalData.Click(notes, "saveButton");

            Assert.Equal("Sent the verification worksheet", GlobalData.Scalar("SELECT USERTEXT FROM TBL_A_NOTEPAD WHERE SSNORIG = '100020001'"));
            Assert.True(Convert.ToBoolean(GlobalData.Scalar("SELECT HAS_NOTE FROM tbl_A_Demographic WHERE SSNORIG = '100020001'")));
            // Two rows after the save: the saved note and a new empty one for the next note.
            Assert.Equal(2, grid.Rows.Count);

            grid.Rows[0].Cells[0].Value = "Worksheet received";
            // Row 1 is that new empty row, so this adds a second note while row 0 is edited.
            grid.Rows[1].Cells[0].Value = "Second note";
            GlobalData.Click(notes, "saveToolStripMenuItem");

            // Texts sorts by the text, which puts Second note before Worksheet received.
            Assert.Equal(new[] { "Second note", "Worksheet received" }, Texts("100020001"));

            int shown = TestProgram.Messages.Count;
            // The delete removes every note of the student; the message checked is the first one
            // it shows.
            GlobalData.Click(notes, "deleteToolStripMenuItem");

            Assert.Equal(ApplicationObjects.DataDictionary.GetText("B.M.DeleteAllNotes"), TestProgram.Messages[shown]);
            Assert.Empty(Texts("100020001"));
            Assert.False(Convert.ToBoolean(GlobalData.Scalar("SELECT HAS_NOTE FROM tbl_A_Demographic WHERE SSNORIG = '100020001'")));
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }

        [Fact]
        public void EmptyNotesAreNotSavedAndPendingNotesAreAskedForWhenTheStudentChanges()
        {
            GlobalData.Student("100020002", "Wren", "Will");
            GlobalData.Student("100020003", "Xand", "Xia");
            GlobalData.Open("100020002");
            NotesEntryComponent notes = GlobalData.Tab<NotesEntryComponent>();
            DataGridView grid = GlobalData.Find<DataGridView>(notes.GetInterface()).Single();

            // A note of spaces only is expected to be dropped, leaving no row for the student.
            grid.Rows[grid.Rows.Count - 1].Cells[0].Value = "   ";
            GlobalData.Click(notes, "saveButton");
            Assert.Empty(Texts("100020002"));

            grid.Rows[grid.Rows.Count - 1].Cells[0].Value = "Kept when the student changes";
            int shown = TestProgram.Messages.Count;
            // Opening another student while a note is typed but not saved is expected to show the
            // pending-updates message, save the note and then change the student.
            GlobalData.Open("100020003");

            // Skip keeps only the messages shown since the switch, and Contains allows others
            // among them.
            Assert.Contains(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_UPDATES_PENDING"), TestProgram.Messages.Skip(shown));
            Assert.Equal(new[] { "Kept when the student changes" }, Texts("100020002"));
            Assert.Equal("100020003", TestProgram.Desktop.CurrentStudent.OriginalSSN);
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }

        private static string[] Texts(string ssn)
        {
            using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                // The SSN goes in as a parameter for the ? placeholder; an empty array is returned
                // when the student has no notes.
                var cmd = ApplicationObjects.SchoolDatabase.CreateCommand("SELECT USERTEXT FROM TBL_A_NOTEPAD WHERE SSNORIG = ? ORDER BY USERTEXT", conn);
                cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                var table = new System.Data.DataTable();
                table.Load(cmd.ExecuteReader());
                return table.Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]).ToArray();
            }
        }
    }
}
