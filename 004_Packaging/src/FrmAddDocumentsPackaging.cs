using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Adds a tracked document to the document tracking of the selected packaging students, or of every packaging student when none are selected.
    /// </summary>
    public partial class FrmAddDocumentsPackaging : Form
    {
        /// <summary>
        /// The students chosen through the selection criteria, or null for every packaging student
        /// </summary>
        private DataTable filter;

        /// <summary>
        /// The documents that can be tracked
        /// </summary>
        private DataTable documents;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmAddDocumentsPackaging"/> class.
        /// </summary>
        public FrmAddDocumentsPackaging()
        {
            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
            this.Text = ApplicationObjects.DataDictionary.GetText("P.L.PackagingAddDocuments(1)");

            this.documents = LoadDocuments();
            this.comboDocument.DataSource = this.documents;
            this.comboDocument.ValueMember = "CODE";
            this.comboDocument.DisplayMember = "DISPLAY";
            // Binding selects the first row, so this comes after it. No document starts chosen,
            // and OK_Click asks for one.
            this.comboDocument.SelectedIndex = -1;
        }

        /// <summary>
        /// Reads the documents that can be tracked
        /// </summary>
        /// <returns>The code, title and requirements of each document, with a display column of code and title</returns>
        public static DataTable LoadDocuments()
        {
            DataTable table = new DataTable("tbl_A_Document");
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT [CODE], [TITLE], REQPACKAGE, REQVERIFY FROM tbl_A_Document ORDER BY [CODE]";
                    table.Load(cmd.ExecuteReader());
                }
            }

            // ISNULL keeps an untitled document listed. Code A1 with title Tax form shows "A1 -
            // Tax form"; with a null title it shows "A1 - ".
            table.Columns.Add("DISPLAY", typeof(string), "CODE + ' - ' + ISNULL(TITLE, '')");
            return table;
        }

        /// <summary>
        /// Adds a document to the tracking of students that don't track it yet, as not received, required to package
        /// and for verification as the document says; updates their document status, and takes back the ready status
        /// of the students not packaged when the document is required to package.
        /// </summary>
        /// <param name="document">The document row: CODE, REQPACKAGE, REQVERIFY</param>
        /// <param name="students">The students: SSNORIG</param>
        /// <returns>The number of students the document was added to, -1 on an error</returns>
        public static int AddDocument(DataRow document, DataTable students)
        {
            int added = 0;
            string code = document.Field<string>("CODE");
            // A null requirement counts as not required.
            bool reqpackage = !DBNull.Value.Equals(document["REQPACKAGE"]) && Convert.ToBoolean(document["REQPACKAGE"]);
            bool reqverify = !DBNull.Value.Equals(document["REQVERIFY"]) && Convert.ToBoolean(document["REQVERIFY"]);
            // Null when the principal isn't SecurityAccess. It is then stored as DBNull in ADDID
            // and UPDID.
            string userid = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            // A student can have several rows with different NAMEID or TRANS, so each SSNORIG is
            // handled and counted once. Rows without one are skipped.
            HashSet<string> done = new HashSet<string>();

            try
            {
                // The statements share one connection without a transaction. If one fails,
                // students already done keep their rows and status changes, yet -1 is returned.
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        foreach (DataRow student in students.Rows)
                        {
                            string ssn = student["SSNORIG"] as string;
                            if (string.IsNullOrEmpty(ssn) || !done.Add(ssn))
                            {
                                continue;
                            }

                            // The command is reused for every statement. Parameters are cleared
                            // each time because the ? placeholders bind by position.
                            cmd.Parameters.Clear();
                            cmd.CommandText = "SELECT COUNT(*) FROM tbl_A_DocTracking WHERE SSNORIG = ? AND DOCCODE = ?";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", code));
                            // Students already tracking the document are left alone and not
                            // counted, so a second run adds nothing.
                            if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                            {
                                continue;
                            }

                            // One timestamp serves both add and update, and DOCDTADD keeps only
                            // its date.
                            DateTime now = Genlib.Now;
                            cmd.Parameters.Clear();
                            cmd.CommandText = "INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCVERREQ, DOCPKGREQ, DOCDTADD, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", code));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("3", "N"));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("4", reqverify));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("5", reqpackage));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("6", now.Date));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("7", (object)userid ?? DBNull.Value));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("8", now));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("9", (object)userid ?? DBNull.Value));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("10", now));
                            cmd.ExecuteNonQuery();

                            cmd.Parameters.Clear();
                            cmd.CommandText = "UPDATE tbl_A_Demographic SET HAS_DOCUTRACK = True WHERE SSNORIG = ?";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                            cmd.ExecuteNonQuery();

                            // Called after the insert, so the new row already exists when the
                            // status is updated.
                            Genlib.UpdateDocumentStatus(ssn, cmd);

                            if (reqpackage)
                            {
                                cmd.Parameters.Clear();
                                // Statuses P, H, M and N keep their value and READYDATE; any other
                                // status goes back to N. Null needs its own test, since NOT IN
                                // never matches null.
                                cmd.CommandText = "UPDATE tbl_P_Student SET PKGSTAT = 'N', READYDATE = Null WHERE SSNORIG = ? AND (PKGSTAT Is Null OR PKGSTAT Not In ('P', 'H', 'M', 'N'))";
                                cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                                cmd.ExecuteNonQuery();
                            }

                            added++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, false);
                added = -1;
            }

            return added;
        }

        /// <summary>
        /// Reads the students the document goes to: the selected ones that have a packaging record, or every one with a packaging record
        /// </summary>
        /// <returns>The students: SSNORIG, NAMEID, TRANS</returns>
        private DataTable LoadStudents()
        {
            DataTable students = new DataTable("tbl_P_Student");
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Every packaging student is loaded. With a filter, the merge of the filter
                    // with this list is used instead; without one, the document goes to all.
                    cmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS FROM tbl_P_Student";
                    students.Load(cmd.ExecuteReader());
                }
            }

            if (this.filter != null)
            {
                students = new PackagingQuery().Merge(this.filter, students);
            }

            return students;
        }

        /// <summary>
        /// Lets the user choose the students through a query or by browsing
        /// </summary>
        private void SelectionCriteria_Click(object sender, EventArgs e)
        {
            PackagingQuery query = new PackagingQuery();
            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.Student, true))
            {
                frm.BrowseData += this.Students_BrowseData;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Picked records take precedence, and a named query runs only when none were
                    // picked. Cancelling keeps the earlier filter.
                    this.filter = frm.SelectedRecords;
                    if (this.filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
                    {
                        this.filter = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.Student, true);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the selection criteria the packaging students to browse
        /// </summary>
        private void Students_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, tbl_P_Student.PKGSTAT, tbl_P_Student.BUDCODE, tbl_P_Student.AYPROFILE FROM tbl_P_Student INNER JOIN tbl_A_Demographic ON tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG";
                    DataTable students = new DataTable();
                    students.Load(cmd.ExecuteReader());

                    ApplicationObjects.DataDictionary.PrepDataTable(students, "B", new string[] { "tbl_A_Demographic" });
                    ApplicationObjects.DataDictionary.PrepDataTable(students, "P", new string[] { "tbl_P_Student" });
                    students.DefaultView.Sort = "SSNORIG";
                    // The key is SSNORIG, NAMEID and TRANS, so one student may show in several
                    // rows. AddDocument collapses them.
                    students.PrimaryKey = new DataColumn[] { students.Columns["SSNORIG"], students.Columns["NAMEID"], students.Columns["TRANS"] };
                    e.Data = students;
                }
            }
        }

        /// <summary>
        /// Adds the chosen document to the students and reports how many received it
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            DataRowView document = this.comboDocument.SelectedItem as DataRowView;
            if (document == null)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                this.comboDocument.Focus();
                return;
            }

            DataTable students = this.LoadStudents();
            // With no students nothing is written and the form stays open.
            if (students == null || students.Rows.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            Cursor current = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            // AddDocument reports failures of its database work by returning -1 rather than
            // throwing.
            int added = AddDocument(document.Row, students);
            this.Cursor = current;

            if (added < 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.GeneralError", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_SAVED(1)", added);
            // Setting DialogResult closes the modal form.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows the help of the form
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e)
        {
            Genlib.ShowHelp(this, PackagingModule.Instance.IdentityCode);
        }
    }
}
