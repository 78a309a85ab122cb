using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The student bar the entry screens of every module show: finds a student of the student database by
    /// social security number or name and opens it, adds a student, walks a list of students that a query
    /// selected, and closes the student. Every change goes through the desktop, so every module's entry
    /// screens follow the open student.
    /// </summary>
    public class OpenStudentBar : IDisposable
    {
        /// <summary>
        /// A social security number, with or without dashes, whole or its first digits
        /// </summary>
        private static readonly Regex SSNText = new Regex(@"^\d{3}-?\d{0,2}-?\d{0,4}$|^\d{1,2}$", RegexOptions.Compiled);

        //private components
        private readonly ToolStrip toolStrip;
        private readonly ToolStripComboBox findBox;
        private readonly ToolStripButton findButton;
        private readonly ToolStripButton previousButton;
        private readonly ToolStripButton nextButton;
        private readonly ToolStripDropDownButton queryButton;
        private readonly ToolStripButton addButton;
        private readonly ToolStripButton closeButton;

        //private fields
        private readonly List<KeyValuePair<string, QueryBase>> queries = new List<KeyValuePair<string, QueryBase>>();
        private readonly List<StudentIdentity> studentList = new List<StudentIdentity>();
        private IStudent currentStudent;
        private bool updating;
        private bool disposedValue;

        /// <summary>
        /// Creates the student bar
        /// </summary>
        public OpenStudentBar()
        {
            this.toolStrip = new ToolStrip { Name = "openStudentBar", GripStyle = ToolStripGripStyle.Visible };
            ToolStripLabel label = new ToolStripLabel { Name = "studentLabel", Text = "*.L.STUDENT" };
            this.findBox = new ToolStripComboBox { Name = "studentFindBox", DropDownStyle = ComboBoxStyle.DropDown, AutoSize = false, Width = 260, MaxDropDownItems = 20, ToolTipText = "B.L.StudentFind(2)" };
            this.findButton = new ToolStripButton { Name = "studentFindButton", Text = "B.L.StudentFind", ToolTipText = "B.L.StudentFind(2)" };
            this.previousButton = new ToolStripButton { Name = "studentPreviousButton", Text = "B.L.StudentPrevious", ToolTipText = "B.L.StudentPrevious(2)", Enabled = false };
            this.nextButton = new ToolStripButton { Name = "studentNextButton", Text = "B.L.StudentNext", ToolTipText = "B.L.StudentNext(2)", Enabled = false };
            this.queryButton = new ToolStripDropDownButton { Name = "studentQueryButton", Text = "B.L.StudentQueries", ToolTipText = "B.L.StudentQueries(2)" };
            this.addButton = new ToolStripButton { Name = "studentAddButton", Text = "B.L.StudentAdd", ToolTipText = "B.L.StudentAdd(2)" };
            this.closeButton = new ToolStripButton { Name = "studentCloseButton", Text = "B.L.StudentClose", ToolTipText = "B.L.StudentClose(2)", Enabled = false };

            this.toolStrip.Items.AddRange(new ToolStripItem[]
            {
                label, this.findBox, this.findButton, new ToolStripSeparator(), this.previousButton, this.nextButton, this.queryButton,
                new ToolStripSeparator(), this.addButton, this.closeButton
            });

            ApplicationObjects.DataDictionary.InitField(this.toolStrip, false, false);
            this.findBox.ToolTipText = ApplicationObjects.DataDictionary.GetText(this.findBox.ToolTipText);

            this.findBox.KeyDown += this.FindBox_KeyDown;
            this.findBox.SelectedIndexChanged += this.FindBox_SelectedIndexChanged;
            this.findButton.Click += (s, e) => this.Find(this.findBox.Text);
            this.previousButton.Click += (s, e) => this.MoveInList(-1);
            this.nextButton.Click += (s, e) => this.MoveInList(1);
            this.queryButton.DropDownOpening += (s, e) => this.FillQueryMenu();
            this.FillQueryMenu();
            this.addButton.Click += (s, e) => this.AddStudent();
            //the bar outlives the entry screens showing it: it goes when the program ends
            Application.ApplicationExit += (s, e) => this.Dispose();
            this.closeButton.Click += (s, e) =>
            {
                if (this.CloseStudent())
                {
                    GlobalModule.Instance.ParentApplication.SetDisplayMode(ApplicationEnum.DisplayMode.StudentSelectedMode);
                }
            };
        }

        /// <summary>
        /// The tool bar of the student bar
        /// </summary>
        public ToolStrip ToolStrip
        {
            get { return this.toolStrip; }
        }

        /// <summary>
        /// The open student, null when none is
        /// </summary>
        public IStudent CurrentStudent
        {
            get { return this.currentStudent; }
        }

        /// <summary>
        /// The queries the modules added, by the name of their module
        /// </summary>
        public IEnumerable<KeyValuePair<string, QueryBase>> Queries
        {
            get { return this.queries; }
        }

        /// <summary>
        /// Adds a module's query: its saved queries can select the list of students the bar walks
        /// </summary>
        /// <param name="name">Name of the module</param>
        /// <param name="query">The module's query</param>
        public void AddQuery(string name, QueryBase query)
        {
            if (query != null)
            {
                this.queries.RemoveAll(q => string.Equals(q.Key, name, StringComparison.OrdinalIgnoreCase));
                this.queries.Add(new KeyValuePair<string, QueryBase>(name, query));
            }
        }

        /// <summary>
        /// Makes the students of a table (its SSNORIG column) the list the bar walks, and opens the first one
        /// </summary>
        /// <param name="list">Records of the students, one or more per student</param>
        public void SetCustomStudentList(DataTable list)
        {
            this.studentList.Clear();
            if (list != null && list.Columns.Contains("SSNORIG"))
            {
                List<string> order = list.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && !r.IsNull("SSNORIG"))
                    .Select(r => r["SSNORIG"].ToString().Replace("-", string.Empty).Trim()).Distinct().ToList();
                Dictionary<string, StudentIdentity> found = this.LoadStudents(string.Empty, new object[0]).ToDictionary(s => s.OriginalSSN);
                this.studentList.AddRange(order.Where(found.ContainsKey).Select(ssn => found[ssn]));
            }

            this.FillList();
            GlobalModule.Instance.ParentApplication?.SetStatusMessage(string.Format(ApplicationObjects.DataDictionary.GetText("B.M.StudentListLoaded"), this.studentList.Count), 10);
            if (this.studentList.Count > 0)
            {
                this.Open(this.studentList[0]);
            }
        }

        /// <summary>
        /// Adds the student items to the File menu of an entry screen's menu bar
        /// </summary>
        /// <param name="menu">The menu bar of the entry screen</param>
        public void AttachMenu(MenuStrip menu)
        {
            ToolStripMenuItem file = menu?.Items.OfType<ToolStripMenuItem>().FirstOrDefault();
            if (file == null || file.DropDownItems.Find("studentFindToolStripMenuItem", false).Length > 0)
            {
                return;
            }

            ToolStripMenuItem find = new ToolStripMenuItem { Name = "studentFindToolStripMenuItem", Text = "B.L.StudentFindMenu", ShortcutKeys = Keys.Control | Keys.O };
            ToolStripMenuItem add = new ToolStripMenuItem { Name = "studentAddToolStripMenuItem", Text = "B.L.StudentAdd", ShortcutKeys = Keys.Control | Keys.N };
            ToolStripMenuItem previous = new ToolStripMenuItem { Name = "studentPreviousToolStripMenuItem", Text = "B.L.StudentPrevious" };
            ToolStripMenuItem next = new ToolStripMenuItem { Name = "studentNextToolStripMenuItem", Text = "B.L.StudentNext" };
            find.Click += (s, e) => this.BrowseStudents();
            add.Click += (s, e) => this.AddStudent();
            previous.Click += (s, e) => this.MoveInList(-1);
            next.Click += (s, e) => this.MoveInList(1);
            file.DropDownOpening += (s, e) =>
            {
                previous.Enabled = this.previousButton.Enabled;
                next.Enabled = this.nextButton.Enabled;
            };

            ToolStripItem[] items = { find, add, previous, next, new ToolStripSeparator() };
            for (int i = 0; i < items.Length; i++)
            {
                ApplicationObjects.DataDictionary.InitField(items[i], false, false);
                file.DropDownItems.Insert(i, items[i]);
            }
        }

        /// <summary>
        /// Closes the open student through the desktop
        /// </summary>
        /// <returns>False if a module keeps the student (its changes are not settled)</returns>
        public bool CloseStudent()
        {
            bool closed = GlobalModule.Instance.ParentApplication.SetStudent(null, StudentChangingEnum.StudentChangedAction.StudentClosed);
            if (closed)
            {
                GlobalModule.Instance.ParentApplication.SetCaption(string.Empty);
            }

            return closed;
        }

        /// <summary>
        /// Opens a student through the desktop
        /// </summary>
        /// <param name="student">The student</param>
        /// <returns>False if a module kept the open student</returns>
        public bool Open(IStudent student)
        {
            StudentChangingEnum.StudentChangedAction action = this.currentStudent != null && this.currentStudent.OriginalSSN == student.OriginalSSN
                ? StudentChangingEnum.StudentChangedAction.StudentDataChanged
                : StudentChangingEnum.StudentChangedAction.StudentChanged;
            return GlobalModule.Instance.ParentApplication.SetStudent(student, action);
        }

        /// <summary>
        /// Finds the students whose social security number or name starts with a text: opens the one found,
        /// lets the user pick among several
        /// </summary>
        /// <param name="text">SSN (all or its first digits) or last name, optionally followed by a comma and the first name</param>
        /// <returns>True if a student was opened</returns>
        public bool Find(string text)
        {
            text = (text ?? string.Empty).Trim();
            StudentIdentity selected = this.studentList.FirstOrDefault(s => s.ToString() == text);
            if (selected == null && this.currentStudent != null
                && new StudentIdentity(this.currentStudent.OriginalSSN, this.currentStudent.FirstName, this.currentStudent.MiddleName, this.currentStudent.LastName).ToString() == text)
            {
                selected = StudentIdentity.Load(this.currentStudent.OriginalSSN);
            }

            if (selected == null && text.Length > 0)
            {
                List<StudentIdentity> found;
                if (SSNText.IsMatch(text))
                {
                    string digits = text.Replace("-", string.Empty);
                    found = digits.Length == 9
                        ? this.LoadStudents("SSNORIG = ? OR SSNCURR = ?", new object[] { digits, digits })
                        : this.LoadStudents("SSNORIG LIKE ?", new object[] { digits + "%" });
                }
                else
                {
                    string[] names = text.Split(new[] { ',' }, 2);
                    found = names.Length > 1 && names[1].Trim().Length > 0
                        ? this.LoadStudents("ucase(NAMEL) LIKE ? AND ucase(NAMEF) LIKE ?", new object[] { names[0].Trim().ToUpperInvariant() + "%", names[1].Trim().ToUpperInvariant() + "%" })
                        : this.LoadStudents("ucase(NAMEL) LIKE ?", new object[] { names[0].Trim().ToUpperInvariant() + "%" });
                }

                if (found.Count == 1)
                {
                    selected = found[0];
                }
                else if (found.Count > 1)
                {
                    selected = this.PickStudent(found);
                }
                else
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_FOUND", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            return selected != null && this.Open(selected);
        }

        /// <summary>
        /// Asks the new student's identity (the dialog writes the student to tbl_A_Demographic and tbl_A_UserDatabase) and opens it
        /// </summary>
        /// <returns>True if the student was added and opened</returns>
        public bool AddStudent()
        {
            bool added = false;
            using (FrmAddStudent form = new FrmAddStudent())
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    StudentIdentity student = form.Student;
                    if (GlobalModule.Instance.ParentApplication.SetStudent(student, StudentChangingEnum.StudentChangedAction.StudentAdded))
                    {
                        if (!this.studentList.Any(s => s.OriginalSSN == student.OriginalSSN))
                        {
                            this.studentList.Add(student);
                            this.FillList();
                        }

                        this.ShowStudent(student);
                        added = true;
                    }
                }
            }

            return added;
        }

        /// <summary>
        /// Follows the student the desktop opened, refreshed or closed
        /// </summary>
        /// <param name="e">What happened to the student</param>
        public void StudentChanged(StudentChangedEventArgs e)
        {
            this.currentStudent = e.Student;
            this.ShowStudent(e.Student);
        }

        /// <summary>
        /// Releases the tool bar
        /// </summary>
        public void Dispose()
        {
            if (!this.disposedValue)
            {
                this.toolStrip.Dispose();
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Reads the students of tbl_A_Demographic that meet a condition, ordered by name
        /// </summary>
        private List<StudentIdentity> LoadStudents(string where, object[] values)
        {
            List<StudentIdentity> students = new List<StudentIdentity>();
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SSNORIG, NAMEF, NAMEM, NAMEL FROM tbl_A_Demographic"
                        + (string.IsNullOrEmpty(where) ? string.Empty : " WHERE " + where)
                        + " ORDER BY NAMEL, NAMEF, SSNORIG";
                    for (int i = 0; i < values.Length; i++)
                    {
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(i.ToString(), values[i]));
                    }

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            students.Add(new StudentIdentity(
                                reader.GetString(0),
                                reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                reader.IsDBNull(3) ? string.Empty : reader.GetString(3)));
                        }
                    }
                }
            }

            return students;
        }

        /// <summary>
        /// Lets the user pick one of several students
        /// </summary>
        private StudentIdentity PickStudent(List<StudentIdentity> students)
        {
            DataTable table = new DataTable("tbl_A_Demographic");
            table.Columns.Add("SSNORIG", typeof(string));
            table.Columns.Add("NAMEL", typeof(string));
            table.Columns.Add("NAMEF", typeof(string));
            table.Columns.Add("NAMEM", typeof(string));
            foreach (StudentIdentity student in students)
            {
                table.Rows.Add(student.OriginalSSN, student.LastName, student.FirstName, student.MiddleName);
            }

            ApplicationObjects.DataDictionary.PrepDataTable(table, GlobalModule.Instance.IdentityCode, "tbl_A_Demographic");
            using (FrmBrowse browse = new FrmBrowse(table, ApplicationObjects.DataDictionary.GetText("B.L.StudentFindMenu")))
            {
                if (browse.ShowDialog() == DialogResult.OK && browse.SelectedRow != null)
                {
                    string ssn = (string)browse.SelectedRow["SSNORIG"];
                    return students.First(s => s.OriginalSSN == ssn);
                }
            }

            return null;
        }

        /// <summary>
        /// Lets the user pick any student of the student database and opens it
        /// </summary>
        private void BrowseStudents()
        {
            List<StudentIdentity> students = this.LoadStudents(string.Empty, new object[0]);
            if (students.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_FOUND", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            StudentIdentity selected = this.PickStudent(students);
            if (selected != null)
            {
                this.Open(selected);
            }
        }

        /// <summary>
        /// Opens the previous (-1) or next (1) student of the list
        /// </summary>
        private void MoveInList(int step)
        {
            int index = this.currentStudent == null ? -1 : this.studentList.FindIndex(s => s.OriginalSSN == this.currentStudent.OriginalSSN);
            int target = index < 0 ? (step > 0 ? 0 : this.studentList.Count - 1) : index + step;
            if (target >= 0 && target < this.studentList.Count)
            {
                this.Open(this.studentList[target]);
            }
        }

        /// <summary>
        /// Lists the students of the list in the find box
        /// </summary>
        private void FillList()
        {
            this.updating = true;
            try
            {
                this.findBox.Items.Clear();
                this.findBox.Items.AddRange(this.studentList.Cast<object>().ToArray());
            }
            finally
            {
                this.updating = false;
            }

            this.ShowStudent(this.currentStudent);
        }

        /// <summary>
        /// Shows the open student in the find box and enables the buttons that apply
        /// </summary>
        private void ShowStudent(IStudent student)
        {
            this.updating = true;
            try
            {
                int index = student == null ? -1 : this.studentList.FindIndex(s => s.OriginalSSN == student.OriginalSSN);
                if (index >= 0)
                {
                    this.findBox.SelectedIndex = index;
                }
                else
                {
                    this.findBox.SelectedIndex = -1;
                    this.findBox.Text = student == null ? string.Empty : new StudentIdentity(student.OriginalSSN, student.FirstName, student.MiddleName, student.LastName).ToString();
                }

                this.closeButton.Enabled = this.currentStudent != null;
                this.previousButton.Enabled = this.studentList.Count > 0 && index != 0;
                this.nextButton.Enabled = this.studentList.Count > 0 && (index < 0 || index < this.studentList.Count - 1);
            }
            finally
            {
                this.updating = false;
            }
        }

        private void FindBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                this.Find(this.findBox.Text);
            }
        }

        private void FindBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.updating && this.findBox.SelectedItem is StudentIdentity student
                && (this.currentStudent == null || this.currentStudent.OriginalSSN != student.OriginalSSN))
            {
                if (!this.Open(student))
                {
                    this.ShowStudent(this.currentStudent);
                }
            }
        }

        /// <summary>
        /// Lists the saved queries of each module's query; picking one makes its students the list
        /// </summary>
        private void FillQueryMenu()
        {
            this.queryButton.DropDownItems.Clear();
            ToolStripMenuItem database = new ToolStripMenuItem(ApplicationObjects.DataDictionary.GetText("*.L.AllRecords"));
            database.Click += (s, a) => this.SetCustomStudentList(this.AllStudents());
            this.queryButton.DropDownItems.Add(database);

            foreach (KeyValuePair<string, QueryBase> module in this.queries)
            {
                ToolStripMenuItem moduleitem = new ToolStripMenuItem(module.Key);
                DataTable titles = null;
                try
                {
                    titles = module.Value.ListAvailableQueries(true);
                }
                catch (Exception ex)
                {
                    ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
                }

                foreach (DataRowView title in titles?.DefaultView.Cast<DataRowView>() ?? Enumerable.Empty<DataRowView>())
                {
                    string querytitle = (string)title["Title"];
                    QueryBase query = module.Value;
                    moduleitem.DropDownItems.Add(querytitle, null, (s, a) => this.RunQuery(query, querytitle));
                }

                moduleitem.Enabled = moduleitem.DropDownItems.Count > 0;
                this.queryButton.DropDownItems.Add(moduleitem);
            }
        }

        /// <summary>
        /// The keys of every student of the student database
        /// </summary>
        private DataTable AllStudents()
        {
            DataTable all = new DataTable();
            all.Columns.Add("SSNORIG", typeof(string));
            foreach (StudentIdentity student in this.LoadStudents(string.Empty, new object[0]))
            {
                all.Rows.Add(student.OriginalSSN);
            }

            return all;
        }

        /// <summary>
        /// Runs a saved query and makes the students it selects the list
        /// </summary>
        private void RunQuery(QueryBase query, string title)
        {
            DataTable found = null;
            try
            {
                found = query.RunQuery(title, QueryBase.RecordType.Baseline, true);
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
            }

            if (found == null)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
            }
            else if (found.Rows.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK);
            }
            else
            {
                this.SetCustomStudentList(found);
            }
        }
    }
}
