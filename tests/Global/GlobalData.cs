using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// Records the Global tests make in the school database, the student database page of the desktop and the
    /// text of the reports written. The Global tests use the SSNs 100-xx-xxxx.
    /// </summary>
    internal static class GlobalData
    {
        /// <summary>
        /// Position of the Student Database page in the desktop's function list
        /// </summary>
        public const int StudentDatabasePage = 1;

        /// <summary>
        /// Runs a statement on the school database
        /// </summary>
        public static int Execute(string sql, params object[] values)
        {
            // Reading Startup first makes sure the program, and with it the school database, is
            // started.
            Assert(TestProgram.Startup);
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = ApplicationObjects.SchoolDatabase.CreateCommand(sql, conn))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values fill the ? markers in the order given; a null is sent as DBNull.
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(i.ToString(), values[i] ?? DBNull.Value));
                    }

                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads one value from the school database
        /// </summary>
        public static object Scalar(string sql, params object[] values)
        {
            Assert(TestProgram.Startup);
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = ApplicationObjects.SchoolDatabase.CreateCommand(sql, conn))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(i.ToString(), values[i]));
                    }

                    // ExecuteScalar returns null when the query yields no row.
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Puts a student into the student database afresh: its demographic and empty user data records
        /// </summary>
        public static void Student(string ssn, string last, string first)
        {
            // The student is removed from every table the tests write, so nothing from an earlier
            // run is left.
            foreach (string table in new[] { "tbl_A_Demographic", "tbl_A_UserDatabase", "tbl_A_Notepad", "tbl_A_DocTracking", "tbl_P_Student" })
            {
                Execute("DELETE FROM " + table + " WHERE SSNORIG = ?", ssn);
            }

            // NAMEID is the first two letters of the last name in upper case ("Blair" gives "BL"),
            // so the last name needs at least two letters. FTRANSNO is 100 'N' characters.
            Execute("INSERT INTO tbl_A_Demographic (SSNORIG, SSNCURR, NAMEL, NAMEF, NAMEID, FTRANSNO, ADDID, ADDDATETIME) VALUES (?, ?, ?, ?, ?, ?, 'TEST', Now())",
                ssn, ssn, last, first, last.Substring(0, 2).ToUpperInvariant(), new string('N', 100));
            Execute("INSERT INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME) VALUES (?, 'TEST', Now())", ssn);
        }

        /// <summary>
        /// Shows the Student Database page and opens a student in the student bar
        /// </summary>
        public static void Open(string ssn)
        {
            // The page is switched only from Home; any other page is left as it is.
            if (TestProgram.Desktop.GetDisplayMode() == ApplicationEnum.DisplayMode.Home)
            {
                TestProgram.Desktop.ShowPage(StudentDatabasePage);
            }

            // Find returns false when the SSN is not found.
            Xunit.Assert.True(GlobalModule.Instance.OpenStudentBar.Find(ssn));
        }

        /// <summary>
        /// Activates the entry tab of a kind on the Student Database page, as a click on it does
        /// </summary>
        public static T Tab<T>()
            where T : IVisualComponent
        {
            // The entry tabs exist only while the Student Database page is shown.
            if (!TestProgram.Desktop.Components.OfType<T>().Any())
            {
                TestProgram.Desktop.ShowPage(StudentDatabasePage);
            }

            // Exactly one tab of the kind is expected; Single throws otherwise.
            T tab = TestProgram.Desktop.Components.OfType<T>().Single();
            Xunit.Assert.True(TestProgram.Desktop.Activate(tab));
            return tab;
        }

        /// <summary>
        /// Clicks an item of an entry tab's tool bar or menu
        /// </summary>
        public static void Click(IEntry tab, string item)
        {
            // The tool bars and the menu bar are searched with their nested drop-down items; First
            // throws when no item has the name.
            ToolStripItem found = tab.GetToolBars().Concat(new ToolStrip[] { tab.GetMenuBar() })
                .SelectMany(bar => Items(bar.Items)).First(i => i.Name == item);
            found.PerformClick();
        }

        /// <summary>
        /// Clicks a button of a window that is not shown (PerformClick clicks shown buttons only)
        /// </summary>
        public static void Press(Control root, string button)
        {
            // The search goes through all nested controls; the cast throws if the control found is
            // not a Button.
            Button found = (Button)root.Controls.Find(button, true)[0];
            // OnClick is protected, so reflection raises it without the shown check of
            // PerformClick.
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(found, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Depth first: each item comes before the items of its drop-down.
        /// </summary>
        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                if (item is ToolStripDropDownItem menu)
                {
                    foreach (ToolStripItem inner in Items(menu.DropDownItems))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// The controls of a kind inside a control
        /// </summary>
        public static IEnumerable<T> Find<T>(Control root)
            where T : Control
        {
            // Depth first: each control is yielded before its own children, and the children of a
            // match are searched too.
            foreach (Control child in root.Controls)
            {
                if (child is T found)
                {
                    yield return found;
                }

                foreach (T inner in Find<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// A file of the test run's folder, deleted if it exists
        /// </summary>
        public static string NewFile(string name)
        {
            // An old file is deleted so the asserts read only what this run writes.
            string file = Path.Combine(TestProgram.Folder, name);
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            return file;
        }

        /// <summary>
        /// The text of a PDF file, white space made single blanks
        /// </summary>
        public static string PdfText(string file)
        {
            StringBuilder text = new StringBuilder();
            foreach (PdfPage page in PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly).Pages)
            {
                Collect(ContentReader.ReadContent(page), text);
            }

            // the renderer breaks words after their hyphens into pieces of their own
            return Regex.Replace(text.ToString(), @"[\s\u00a0]+", " ").Replace("- ", "-");
        }

        private static void Collect(CObject item, StringBuilder text)
        {
            if (item is COperator op && (op.Name == "Tj" || op.Name == "TJ"))
            {
                Collect(op.Operands, text);
                text.Append(' ');
            }
            else if (item is CString value)
            {
                text.Append(value.Value);
            }
            else if (item is CSequence sequence)
            {
                foreach (CObject child in sequence)
                {
                    Collect(child, text);
                }
            }
        }

        /// <summary>
        /// Reading Startup makes sure the program is started before the database is used.
        /// </summary>
        private static void Assert(object started)
        {
            Xunit.Assert.NotNull(started);
        }
    }
}
