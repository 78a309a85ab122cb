/*
 * Exercises the Global multiple entry. A DataTable of SSNORIG values is set as the entry's Filter,
 * rows of its field grid are ticked and given new values, and Process is run while a background
 * watcher answers the save window. The tests then read the database to see which students changed,
 * and read the edit report PDF for the changes that were refused. SaveWhenShown is what lets
 * Process run unattended: it polls the open forms, calls Save on the listing window through
 * BeginInvoke and closes it with the result.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Entry;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// Process | Multiple Entry | Global: new values for a group of students, saved with an edit report.
    /// </summary>
    public class MultipleEntryTests
    {
        [Fact]
        public void ValuesAreSavedForTheStudentsChosenAndTheEditReportListsTheRefusedDocuments()
        {
            GlobalData.Student("100070001", "Nash", "Nia");
            GlobalData.Student("100070002", "Oakes", "Otto");
            GlobalData.Student("100070003", "Pryor", "Pam");
            // A tbl_P_Student row with PKGSTAT P is given to Otto only; the edit report is
            // expected to refuse his document change with the packaged-student message, while
            // Nia's is saved.
            GlobalData.Execute("INSERT INTO tbl_P_Student (SSNORIG, NAMEID, TRANS, PKGSTAT) VALUES ('100070002', 'OA', '01', 'P')");
            string file = GlobalData.NewFile("multiple-entry.pdf");

            using (GlobalMultipleEntry entry = new GlobalMultipleEntry())
            {
                entry.Filter = Students("100070001", "100070002");
                DataGridView fields = GlobalData.Find<DataGridView>(entry).Single();
                Change(fields, "Institutional Use", "T1");
                Change(fields, "Document Code", "SELSRV");
                fields.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "Document Status").Cells[2].Value = "N";
                entry.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                entry.ReportFile = file;

                Assert.True(SaveWhenShown(entry));
            }

            Assert.Equal("T1", GlobalData.Scalar("SELECT INSTUSE FROM tbl_A_Demographic WHERE SSNORIG = '100070001'"));
            Assert.Equal("T1", GlobalData.Scalar("SELECT INSTUSE FROM tbl_A_Demographic WHERE SSNORIG = '100070002'"));
            // Pam is not in the Filter, so her INSTUSE must stay null while both filtered students
            // get T1.
            Assert.True(Convert.IsDBNull(GlobalData.Scalar("SELECT INSTUSE FROM tbl_A_Demographic WHERE SSNORIG = '100070003'")));
            Assert.Equal("N", GlobalData.Scalar("SELECT DOCSTATUS FROM tbl_A_DocTracking WHERE SSNORIG = '100070001' AND DOCCODE = 'SELSRV'"));
            // No DocTracking row at all is expected for Otto, as his document change was refused.
            Assert.Null(GlobalData.Scalar("SELECT DOCSTATUS FROM tbl_A_DocTracking WHERE SSNORIG = '100070002'"));

            string text = GlobalData.PdfText(file);
            Assert.Contains("Multiple Entry Edit Report", text);
            Assert.Contains("100-07-0002 Otto Oakes Document Code SELSRV Documents cannot be changed for a packaged student.", text);
            Assert.DoesNotContain("Nia Nash", text);
        }

        [Fact]
        public void AbilityToBenefitValuesFlagTheStudentAndTheirTransactionPositions()
        {
            GlobalData.Student("100070004", "Quinn", "Quincy");

            using (GlobalMultipleEntry entry = new GlobalMultipleEntry())
            {
                entry.Filter = Students("100070004");
                DataGridView fields = GlobalData.Find<DataGridView>(entry).Single();
                Change(fields, "Institutional Use", "Q9");
                Change(fields, "Ability to Benefit Code", "06");
                entry.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                entry.ReportFile = GlobalData.NewFile("atb.pdf");

                Assert.True(SaveWhenShown(entry));
            }

            string ftransno = (string)GlobalData.Scalar("SELECT FTRANSNO FROM tbl_A_Demographic WHERE SSNORIG = '100070004'");
            Assert.Equal("06", GlobalData.Scalar("SELECT ATBCODE FROM tbl_A_Demographic WHERE SSNORIG = '100070004'"));
            Assert.True(Convert.ToBoolean(GlobalData.Scalar("SELECT HAS_ATB FROM tbl_A_Demographic WHERE SSNORIG = '100070004'")));
            // Exactly the zero-based positions 40 and 52 of FTRANSNO are expected to hold Y, and
            // no other position.
            Assert.Equal(new[] { 40, 52 }, Enumerable.Range(0, ftransno.Length).Where(i => ftransno[i] == 'Y').ToArray());
        }

        /// <summary>
        /// Runs the multiple entry as its window's Run does (on the started program, which registers the FTRANSNO
        /// positions) and clicks Save in the window listing the students once it shows
        /// </summary>
        private static bool SaveWhenShown(GlobalMultipleEntry entry)
        {
            Assert.NotNull(TestProgram.Desktop);
            using (CancellationTokenSource done = new CancellationTokenSource())
            {
                // Polls every 100 ms on a pool thread until the listing window is created and
                // visible, or until done is cancelled.
                Task watcher = Task.Run(() =>
                {
                    while (!done.IsCancellationRequested)
                    {
                        Thread.Sleep(100);
                        FrmMultipleEntrySave listed = Application.OpenForms.OfType<FrmMultipleEntrySave>().FirstOrDefault();
                        if (listed != null && listed.IsHandleCreated && listed.Visible)
                        {
                            // a refused save would leave the window open: close it so that the test fails instead of waiting
                            listed.BeginInvoke((Action)(() => listed.DialogResult = listed.Save() ? DialogResult.OK : DialogResult.Cancel));
                            // Returning after the first window found means Save is called once.
                            return;
                        }
                    }
                });
                try
                {
                    // Process runs on the test thread while the watcher finds and closes the
                    // window; its result is what the test asserts.
                    return entry.Process();
                }
                finally
                {
                    // Cancelling ends a watcher that never saw the window, and the Wait keeps the
                    // task from outliving the token source disposed right after.
                    done.Cancel();
                    watcher.Wait();
                }
            }
        }

        private static void Change(DataGridView fields, string caption, object value)
        {
            // Rows are matched by the caption in column 1; Single fails if the caption is missing
            // or shown twice.
            DataGridViewRow row = fields.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == caption);
            row.Cells[0].Value = true;
            row.Cells[2].Value = value;
        }

        private static DataTable Students(params string[] ssns)
        {
            // One SSNORIG column with a row per SSN given, in the order given; a call with no SSNs
            // gives an empty table.
            DataTable students = new DataTable();
            students.Columns.Add("SSNORIG", typeof(string));
            foreach (string ssn in ssns)
            {
                students.Rows.Add(ssn);
            }

            return students;
        }
    }
}
