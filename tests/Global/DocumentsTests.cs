/*
 * Tests the Documents tab of the Student Database page through the GlobalData helpers. Adding a
 * VWS document must save it with status N, mark it as required for packaging, and recompute the
 * packaging status from R to N. Editing its status to R must update the same row and move the
 * packaging status to R. The second test checks that a document still saves after a note is saved
 * on the Notes tab.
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
    /// The Documents tab: tracked documents and the packaging status they decide.
    /// </summary>
    public class DocumentsTests
    {
        [Fact]
        public void TrackedDocumentIsSavedAndThePackagingStatusRecomputed()
        {
            // Student first deletes this SSN's rows, so the test can run again on the same
            // database.
            GlobalData.Student("100040001", "Blair", "Bo");
            // The packaging record starts at status R so the recomputed status is visible.
            GlobalData.Execute("INSERT INTO tbl_P_Student (SSNORIG, NAMEID, TRANS, PKGSTAT, YRCOLL, AYPROFILE, BUDCODE) VALUES ('100040001', 'BL', '01', 'R', 1, 'AY1', 'B1')");
            GlobalData.Open("100040001");
            DocumentsEntryComponent documents = GlobalData.Tab<DocumentsEntryComponent>();
            // Single requires exactly one grid on the tab.
            DataGridView grid = GlobalData.Find<DataGridView>(documents.GetInterface()).Single();

            // the document is picked in the empty document the tab offers at its end
            grid.Rows[grid.Rows.Count - 1].Cells[0].Value = "VWS";
            GlobalData.Click(documents, "saveButton");

            Assert.Equal("N", GlobalData.Scalar("SELECT DOCSTATUS FROM tbl_A_DocTracking WHERE SSNORIG = '100040001' AND DOCCODE = 'VWS'"));
            // This reads DOCPKGREQ from any of the student's rows; the count check below shows
            // there is only one.
            Assert.True(Convert.ToBoolean(GlobalData.Scalar("SELECT DOCPKGREQ FROM tbl_A_DocTracking WHERE SSNORIG = '100040001'")));
            // Saving the new document moves the packaging status from R to N.
            Assert.Equal("N", GlobalData.Scalar("SELECT PKGSTAT FROM tbl_P_Student WHERE SSNORIG = '100040001'"));
            // as List Doc Tracking by Student picks its students
            Assert.Equal(1, Convert.ToInt32(GlobalData.Scalar("SELECT COUNT(*) FROM tbl_A_Demographic WHERE SSNORIG = '100040001' AND HAS_DOCUTRACK = -1")));

            // The grid is looked up again after the save instead of reusing the earlier reference.
            grid = GlobalData.Find<DataGridView>(documents.GetInterface()).Single();
            // Row 0 is the document saved above.
            grid.Rows[0].Cells["DOCSTATUS"].Value = "R";
            GlobalData.Click(documents, "saveButton");

            Assert.Equal("R", GlobalData.Scalar("SELECT DOCSTATUS FROM tbl_A_DocTracking WHERE SSNORIG = '100040001' AND DOCCODE = 'VWS'"));
            Assert.Equal("R", GlobalData.Scalar("SELECT PKGSTAT FROM tbl_P_Student WHERE SSNORIG = '100040001'"));
            // Still one row: the edit updated the document instead of adding another.
            Assert.Equal(1, Convert.ToInt32(GlobalData.Scalar("SELECT COUNT(*) FROM tbl_A_DocTracking WHERE SSNORIG = '100040001'")));
            // The student is closed so the next test starts with none open.
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }

        [Fact]
        public void DocumentIsSavedAfterANoteOfTheStudentIsSaved()
        {
            GlobalData.Student("100040002", "Crane", "Cy");
            GlobalData.Open("100040002");
            NotesEntryComponent notes = GlobalData.Tab<NotesEntryComponent>();
            DataGridView grid = GlobalData.Find<DataGridView>(notes.GetInterface()).Single();
            // The note is typed into the empty row at the end of the Notes grid.
            grid.Rows[grid.Rows.Count - 1].Cells[0].Value = "Asked for the worksheet";
            GlobalData.Click(notes, "saveButton");

            DocumentsEntryComponent documents = GlobalData.Tab<DocumentsEntryComponent>();
            grid = GlobalData.Find<DataGridView>(documents.GetInterface()).Single();
            // Here the current cell is moved to the empty row before its value is set.
            grid.CurrentCell = grid.Rows[grid.Rows.Count - 1].Cells[0];
            grid.CurrentCell.Value = "VWS";
            GlobalData.Click(documents, "saveButton");

            Assert.Equal("N", GlobalData.Scalar("SELECT DOCSTATUS FROM tbl_A_DocTracking WHERE SSNORIG = '100040002' AND DOCCODE = 'VWS'"));
            GlobalModule.Instance.OpenStudentBar.CloseStudent();
        }
    }
}
