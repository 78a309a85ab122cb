/*
 * Collects a new student's social security number, last, first and middle names and name ID, then
 * writes the student to the school database when OK is clicked. ButtonOK_Click calls Save, which
 * checks every box, strips dashes from the number, rejects an invalid number or one already on
 * file, and inserts the tbl_A_Demographic and tbl_A_UserDatabase records in one transaction. Save
 * sets Student only after that commit. Until a key is pressed in the name ID box, typing a last
 * name keeps proposing a name ID; the nameIDEdited flag tracks this.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Asks the identity of a new student (social security number, name, name ID) and adds the student
    /// to the student database: its tbl_A_Demographic record and its empty tbl_A_UserDatabase record.
    /// </summary>
    public class FrmAddStudent : Form
    {
        private GEditBox editSSN;
        private GEditBox editLastName;
        private GEditBox editFirstName;
        private GEditBox editMiddle;
        private GEditBox editNameID;
        private Button buttonOK;
        private Button buttonCancel;
        /// <summary>
        /// Set by the first key press in the name ID box and never reset, so after that the last
        /// name no longer overwrites the user's name ID.
        /// </summary>
        private bool nameIDEdited;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmAddStudent"/> class.
        /// </summary>
        public FrmAddStudent()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The student added, null until the dialog closed with OK
        /// </summary>
        public StudentIdentity Student { get; private set; }

        /// <summary>
        /// Checks the entries and writes the student's records
        /// </summary>
        /// <returns>True if the student was added</returns>
        private bool Save()
        {
            // Boxes are checked in screen order; the first one that fails gets the focus and stops
            // the save, so later boxes are not checked.
            foreach (GEditBox box in new[] { this.editSSN, this.editLastName, this.editFirstName, this.editMiddle, this.editNameID })
            {
                string value = Convert.ToString(box.Data);
                // The required test comes before IsDataValid, so an empty required box shows the
                // field-required message instead of the box's own validation.
                if (box.Required && string.IsNullOrWhiteSpace(value))
                {
                    ApplicationObjects.DataDictionary.MessageBox("B.M.FieldRequired", new object[] { box.AccessibleName }, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    box.Focus();
                    return false;
                }

                if (!box.IsDataValid())
                {
                    box.Focus();
                    return false;
                }
            }

            // With the dashes removed, "123-45-6789" becomes "123456789". That same form is used
            // for the duplicate check, both inserts and Student.
            string ssn = Convert.ToString(this.editSSN.Data).Replace("-", string.Empty);
            if (!Genlib.IsValidSSN(ssn))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.editSSN.Focus();
                return false;
            }

            string last = Convert.ToString(this.editLastName.Data).Trim();
            string first = Convert.ToString(this.editFirstName.Data).Trim();
            string middle = Convert.ToString(this.editMiddle.Data).Trim();
            string nameid = Convert.ToString(this.editNameID.Data).Trim().ToUpperInvariant();
            // Null when the current principal is not a SecurityAccess; that null is passed on as
            // ADDID and UPDID.
            string user = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;

            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // Only SSNORIG is compared, and the check runs before the transaction
                        // starts.
                        cmd.CommandText = "SELECT COUNT(*) FROM tbl_A_Demographic WHERE SSNORIG = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                        if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                        {
                            ApplicationObjects.DataDictionary.MessageBox("B.M.StudentOnFile", new object[] { Genlib.FormatSSN(ssn) }, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            this.editSSN.Focus();
                            return false;
                        }

                        // Both inserts share one transaction, so a failing second insert leaves no
                        // demographic record behind; leaving the using block without Commit
                        // disposes the transaction uncommitted.
                        using (IDbTransaction transaction = conn.BeginTransaction())
                        {
                            // The command was created before the transaction began, so it has to
                            // be enlisted explicitly before it runs inside it.
                            cmd.Transaction = transaction;
                            // The parameters are positional '?' markers, so the count query's
                            // parameter must go and the new ones must be added in column order.
                            cmd.Parameters.Clear();
                            cmd.CommandText = "INSERT INTO tbl_A_Demographic (SSNORIG, SSNCURR, NAMEL, NAMEF, NAMEM, NAMEID, SOURCE, FTRANSNO, HAS_PACKAGE, HAS_NSLDS, HAS_LOAN, HAS_NOTE, HAS_DOCUTRACK, HAS_PELL, HAS_TEACH, HAS_ATB, ADDID, ADDDATETIME, UPDID, UPDDATETIME) "
                                + "VALUES (?, ?, ?, ?, ?, ?, ?, ?, No, No, No, No, No, No, No, No, ?, Now(), ?, Now())";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNCURR", ssn));
                            // Empty names are stored as database nulls, not empty strings; the
                            // name ID is always stored as text, even when empty.
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEL", last.Length == 0 ? (object)DBNull.Value : last));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEF", first.Length == 0 ? (object)DBNull.Value : first));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEM", middle.Length == 0 ? (object)DBNull.Value : middle));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameid));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SOURCE", "M"));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("FTRANSNO", new string('N', 100)));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("ADDID", user));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", user));
                            cmd.ExecuteNonQuery();

                            cmd.Parameters.Clear();
                            cmd.CommandText = "INSERT INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, ?, Now(), ?, Now())";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("ADDID", user));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", user));
                            cmd.ExecuteNonQuery();

                            transaction.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure (connection, duplicate check or either insert) is logged and
                // reported, and the dialog stays open with Student still null.
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            this.Student = new StudentIdentity(ssn, first, middle, last);
            return true;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            if (this.Save())
            {
                // DialogResult is set only after a successful save, so a failed check or write
                // keeps the dialog open.
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Proposes the name ID (the first two letters of the last name) until the user types one
        /// </summary>
        private void EditLastName_TextChanged(object sender, EventArgs e)
        {
            if (!this.nameIDEdited)
            {
                // Only letters are kept, uppercased: "O'Neil" gives "ONEIL", so "ON" is proposed;
                // a one-letter name "X" gives "X".
                string last = new string(this.editLastName.Text.Where(char.IsLetter).ToArray()).ToUpperInvariant();
                this.editNameID.Data = last.Length > 2 ? last.Substring(0, 2) : last;
            }
        }

        /// <summary>
        /// Each box is named from its field key minus the first four characters: "B.F.SSNORIG"
        /// gives "editSSNORIG". The keys stored in Tag and Text are handed to InitAllFields at the
        /// end, after which trailing dots and spaces are trimmed from the title.
        /// </summary>
        private void InitializeComponent()
        {
            this.editSSN = new GEditBox();
            this.editLastName = new GEditBox();
            this.editFirstName = new GEditBox();
            this.editMiddle = new GEditBox();
            this.editNameID = new GEditBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            var layout = new TableLayoutPanel();
            var buttons = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // layout
            // 
            layout.Dock = DockStyle.Fill;
            layout.Padding = new Padding(8);
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            GEditBox[] boxes = { this.editSSN, this.editLastName, this.editFirstName, this.editMiddle, this.editNameID };
            string[] fields = { "B.F.SSNORIG", "B.F.NAMEL", "B.F.NAMEF", "B.F.NAMEM", "B.F.NAMEID" };
            for (int i = 0; i < boxes.Length; i++)
            {
                layout.Controls.Add(new Label { AutoSize = true, Anchor = AnchorStyles.Left, Tag = fields[i] + "[:]" }, 0, i);
                boxes[i].Name = "edit" + fields[i].Substring(4);
                boxes[i].Tag = fields[i];
                boxes[i].Width = 200;
                boxes[i].Anchor = AnchorStyles.Left;
                layout.Controls.Add(boxes[i], 1, i);
            }

            this.editLastName.TextChanged += this.EditLastName_TextChanged;
            this.editNameID.KeyPress += (s, e) => this.nameIDEdited = true;
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { this.buttonCancel, this.buttonOK });
            this.buttonOK.MinimumSize = new Size(100, 28);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Text = "*.L.OKBUTTON";
            this.buttonOK.Click += this.ButtonOK_Click;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.MinimumSize = new Size(100, 28);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "*.L.CANCELBUTTON";
            // 
            // FrmAddStudent
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(380, 230);
            this.Controls.Add(layout);
            this.Controls.Add(buttons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAddStudent";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "B.L.StudentAdd";
            this.ResumeLayout(false);
            this.PerformLayout();
            ApplicationObjects.DataDictionary.InitAllFields(this, true, true);
            this.Text = this.Text.TrimEnd('.', ' ');
        }
    }
}
