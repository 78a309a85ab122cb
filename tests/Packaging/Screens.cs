using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// What the packaging screen tests do as a user would: show a screen in a window, find its controls,
    /// enter grid cells and click; and the rows they start from
    /// </summary>
    internal static class Screens
    {
        /// <summary>
        /// The packaging module, loaded by the started program
        /// </summary>
        public static PackagingModule Loaded
        {
            get
            {
                // The module instance exists only once the program has started its desktop.
                Assert.NotNull(TestProgram.Desktop);
                return PackagingModule.Instance;
            }
        }

        /// <summary>
        /// Shows a screen in a window of its own
        /// </summary>
        public static Form Show(Control screen)
        {
            // A fixed 1200 by 800 window gives a filled screen room to lay out its controls.
            Form form = new Form { Width = 1200, Height = 800 };
            screen.Dock = DockStyle.Fill;
            form.Controls.Add(screen);
            form.Show();
            // Pumping events lets the screen's load and layout finish before the test touches it.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// The control of a name within a screen
        /// </summary>
        public static T Find<T>(Control screen, string name) where T : Control
        {
            // The whole tree is searched, and exactly one control of the type must have the name.
            return screen.Controls.Find(name, true).OfType<T>().Single();
        }

        /// <summary>
        /// Clicks a button of a screen
        /// </summary>
        public static void Click(Control screen, string name)
        {
            Find<Button>(screen, name).PerformClick();
            // Pumping events lets whatever the click starts finish before the test goes on.
            Application.DoEvents();
        }

        /// <summary>
        /// Enters a cell of a grid: text, the displayed entry of a list, or Yes/No of a check box
        /// </summary>
        public static void Enter(DataGridView grid, int row, string column, string text)
        {
            // Controls on a tab page that was never shown may not be created yet, so the page is
            // brought forward first.
            ShowPage(grid);
            grid.CurrentCell = grid.Rows[row].Cells[column];
            // The cell text is selected so that the typed text replaces it.
            grid.BeginEdit(true);
            if (grid.CurrentCell is DataGridViewCheckBoxCell check)
            {
                // Any text other than "Yes" clears the box.
                check.EditingCellFormattedValue = text == "Yes";
            }
            else if (grid.EditingControl is ComboBox list)
            {
                // Text not in the list gives -1 and clears the selection.
                list.SelectedIndex = list.FindStringExact(text);
            }
            else
            {
                grid.EditingControl.Text = text;
            }

            // The cell is marked dirty so that EndEdit commits the value, which a check box cell
            // does not do otherwise.
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            Application.DoEvents();
        }

        /// <summary>
        /// Enters the cells of the row a grid's add button added
        /// </summary>
        public static void Add(Control screen, string table, params string[] columnsandtexts)
        {
            DataGridView grid = Find<DataGridView>(screen, "grid" + table);
            ShowPage(grid);
            Click(screen, "buttonAdd" + table);
            // The add button leaves its new row current.
            int row = grid.CurrentCell.RowIndex;
            // Arguments alternate column and text, so an odd count fails on its last column.
            for (int i = 0; i < columnsandtexts.Length; i += 2)
            {
                Enter(grid, row, columnsandtexts[i], columnsandtexts[i + 1]);
            }
        }

        /// <summary>
        /// Moves a grid to the record whose column holds a value
        /// </summary>
        public static DataGridViewRow Select(DataGridView grid, string column, object value)
        {
            ShowPage(grid);
            // Equals is type-sensitive, so a boxed int never matches a long cell; exactly one row
            // must match.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => Equals(r.Cells[column].Value, value));
            grid.CurrentCell = row.Cells[column];
            Application.DoEvents();
            return row;
        }

        /// <summary>
        /// Brings forward the tab page a control is on
        /// </summary>
        public static void ShowPage(Control control)
        {
            // Every tab page above the control is brought forward, inner first, so nested tabs
            // show too.
            for (Control parent = control; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage page && page.Parent is TabControl tabs && tabs.SelectedTab != page)
                {
                    tabs.SelectedTab = page;
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Clicks a control that has no click of its own to perform, such as a check box
        /// </summary>
        public static void ClickOn(Control control)
        {
            // OnClick is protected; for a check box with AutoCheck it toggles the box and raises
            // Click, as a mouse click does.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// Runs a statement on the school database
        /// </summary>
        public static void Sql(string statement, params object[] values)
        {
            // The school database can be reached only once the module is loaded.
            Assert.NotNull(Loaded);
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = statement;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // The values bind to the ? marks in their order; the names are only their
                        // positions.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter((i + 1).ToString(), values[i]));
                    }

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads rows of the school database
        /// </summary>
        public static DataTable Rows(string query, params object[] values)
        {
            Assert.NotNull(Loaded);
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter((i + 1).ToString(), values[i]));
                    }

                    DataTable table = new DataTable();
                    table.Load(command.ExecuteReader());
                    return table;
                }
            }
        }

        /// <summary>
        /// A student of the student database, as Add Student writes it
        /// </summary>
        public static void AddStudent(string ssn, string last, string first)
        {
            // NAMEID is the first two letters of the last name, upper-cased, so "Missing" gives
            // "MI"; a shorter name throws.
            string user = TestProgram.Startup.User.UserId;
            Sql("INSERT INTO tbl_A_Demographic (SSNORIG, SSNCURR, NAMEL, NAMEF, NAMEID, SOURCE, FTRANSNO, HAS_PACKAGE, HAS_NSLDS, HAS_LOAN, HAS_NOTE, HAS_DOCUTRACK, HAS_PELL, HAS_TEACH, HAS_ATB, ADDID, ADDDATETIME, UPDID, UPDDATETIME) "
                + "VALUES (?, ?, ?, ?, ?, 'M', ?, No, No, No, No, No, No, No, No, ?, Now(), ?, Now())", ssn, ssn, last, first, last.Substring(0, 2).ToUpperInvariant(), new string('N', 100), user, user);
            // Each student also needs a row in the user database.
            Sql("INSERT INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, ?, Now(), ?, Now())", ssn, user, user);
        }

        /// <summary>
        /// A profile of two terms sharing grants and FSEOG equally, a budget of tuition and room, a grant fund
        /// </summary>
        public static void AddSetup(string code, int tuition, int room, int fundbalance)
        {
            Sql("INSERT INTO tbl_P_Term ([CODE], TITLE, PELLFORMULA, PELL2PERC, EFCLENGTH, [DEFAULT], STUDENTS) VALUES (?, 'Two terms', 1, 0, 9, False, 0)", code);
            foreach (int term in new[] { 1, 2 })
            {
                // Both terms take 50 percent of every kind of aid, so an award splits evenly: 4000
                // becomes 2000 and 2000.
                Sql("INSERT INTO tbl_P_TermDefinition ([CODE], SEQUENCE, TERMDESC, ENROLLDESC, PELLPERC, GRANTS, FSEOG, PERKINS, FWS, LOANS, OTHERLOAN) VALUES (?, ?, ?, 'FULL TIME', 50, 50, 50, 50, 50, 50, 50)", code, term, "Term " + term);
            }

            // AMOUNT is the sum of tuition and room; for example, 9000 + 3000 = 12000.
            Sql("INSERT INTO tbl_P_Budget ([CODE], TITLE, PRIORITY, TUITION, LOANFEE, ROOM, BOOKS, TRANSPORTATION, MISCELLANEOUS, AMOUNT, STUDENTS) VALUES (?, 'Budget', 1, ?, 0, ?, 0, 0, 0, ?, 0)", code, tuition, room, tuition + room);
            // Nothing is awarded yet, so the current balance equals the beginning balance.
            Sql("INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, BEGINBALANCE, ADJTOBALANCE, FUNDAWARD, CURRBALANCE, KEEP_FUND, STUDENTS) VALUES (?, 'Grant', 'G', ?, 0, 0, ?, False, 0)", code, fundbalance, fundbalance);
        }

        /// <summary>
        /// A packaging file format: for each record type, its type then its fields (table.column) in their sequence
        /// </summary>
        public static void AddLayout(string code, string[][] fields)
        {
            Sql("INSERT INTO tbl_A_UserLayout ([CODE], TITLE, [SYSTEM]) VALUES (?, 'Test layout', 'P')", code);
            // The ID is read back by code, so a code must be used only once.
            object id = Rows("SELECT [ID] FROM tbl_A_UserLayout WHERE [CODE] = ?", code).Rows[0][0];
            foreach (string[] record in fields)
            {
                // Index 0 is the record type, so the fields start at index 1 and sequences start
                // at 1.
                for (int sequence = 1; sequence < record.Length; sequence++)
                {
                    Sql("INSERT INTO tbl_A_UserLayoutFields ([ID], SEQUENCE, FIELDID, RECORDTYPE) VALUES (?, ?, ?, ?)", id, sequence, QueryField(record[sequence]), record[0]);
                }
            }
        }

        /// <summary>
        /// The query field of a table.column that packaging file formats offer
        /// </summary>
        public static int QueryField(string tablefield)
        {
            using (IDbConnection connection = ApplicationObjects.ApplicationDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT q.QryFieldID FROM Tbl_A_QueryFields q INNER JOIN DataDictionary d ON q.ID = d.ID AND q.ModuleOfField = d.Module WHERE d.Category = 'F' AND q.Module = 'P' AND d.TableFieldName = ?";
                    command.Parameters.Add(ApplicationObjects.ApplicationDatabase.CreateParameter("1", tablefield));
                    // No match returns null, which Convert.ToInt32 turns into 0.
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
        }
    }
}
