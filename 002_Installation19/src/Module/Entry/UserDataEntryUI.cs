/*
 * Shows and edits one student's row of tbl_A_UserDatabase in a two-column grid of labels and
 * entries, one for each field that the DataDictionary table lists for that table. The constructor
 * builds the entries once; LoadStudent then reads the row into originalValues, and ShowValues
 * copies those values into the entries. ValueOf turns an entry into the typed value its column
 * takes, and HasChanges and OnFieldChanged compare that value with originalValues through
 * Normalize. Save checks the entries, writes an UPDATE or an INSERT depending on whether a row was
 * found, and then makes the saved values the new originals. Nothing can be saved until LoadStudent
 * has set studentSSN.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Entry
{
    /// <summary>
    /// The User Data tab: the school's own fields of the student (tbl_A_UserDatabase), one entry per field
    /// the school defined in its data dictionary.
    /// </summary>
    public class UserDataEntryUI : UserControl
    {
        /// <summary>
        /// Entries in data dictionary ID order; the label and entry rows of the layout follow the
        /// same order.
        /// </summary>
        private readonly List<UserField> fields = new List<UserField>();
        /// <summary>
        /// The student's values by column name, ignoring case: as loaded with DBNull turned into
        /// null, or as last saved; the baseline for every change check.
        /// </summary>
        private readonly Dictionary<string, object> originalValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private TableLayoutPanel layout;
        /// <summary>
        /// Null until LoadStudent runs; while null, Save and CheckForChanges do nothing and the
        /// control stays disabled.
        /// </summary>
        private string studentSSN;
        /// <summary>
        /// Chooses between UPDATE and INSERT in Save; it is set to true after the first successful
        /// save.
        /// </summary>
        private bool recordExists;
        /// <summary>
        /// Set by SetReadOnly and never cleared, so Save and CheckForChanges then do nothing.
        /// </summary>
        private bool readOnly;

        public UserDataEntryUI()
        {
            this.InitializeComponent();
            // BuildFields adds rows to the layout, so it must run after InitializeComponent has
            // created it.
            this.BuildFields();
        }

        /// <summary>
        /// Makes the entries read only
        /// </summary>
        public void SetReadOnly()
        {
            this.readOnly = true;
            foreach (UserField field in this.fields)
            {
                // Text entries stay readable and selectable; any other entry, such as a check box,
                // is disabled instead.
                if (field.Input is TextBoxBase text)
                {
                    text.ReadOnly = true;
                }
                else
                {
                    field.Input.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Asks what to do with changes not saved yet: save them, drop them or stay
        /// </summary>
        /// <returns>True if changes remain (the user stayed or the save failed)</returns>
        public bool CheckForChanges()
        {
            bool keep = false;

            // The question is asked only when a loaded, editable student differs from its
            // originals; otherwise the method returns false and the caller may move on.
            if (!this.readOnly && this.studentSSN != null && this.HasChanges())
            {
                switch (ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        // A failed save keeps the changes, so the caller should not leave.
                        keep = !this.Save();
                        break;

                    case DialogResult.No:
                        // Dropping the changes means showing the loaded values again.
                        this.ShowValues();
                        break;

                    case DialogResult.Cancel:
                        keep = true;
                        break;
                }
            }

            return keep;
        }

        /// <summary>
        /// Checks the entries and writes the student's user data
        /// </summary>
        /// <returns>True if nothing remains to be saved</returns>
        public bool Save()
        {
            if (this.readOnly || this.studentSSN == null)
            {
                return true;
            }

            foreach (UserField field in this.fields)
            {
                GEditBox box = field.Input as GEditBox;
                // Only GEditBox entries are checked; a check box always yields true or false and
                // never counts as empty.
                if (box != null && box.Required && this.ValueOf(field) == null)
                {
                    ApplicationObjects.DataDictionary.MessageBox("B.M.FieldRequired", new object[] { field.Caption }, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    box.Focus();
                    return false;
                }

                if (box != null && !box.IsDataValid())
                {
                    box.Focus();
                    return false;
                }
            }

            // Validation runs first, so an invalid entry blocks the save even when nothing
            // changed.
            if (!this.HasChanges())
            {
                return true;
            }

            bool saved = false;
            // Null when the current principal is not a SecurityAccess.
            string user = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // With columns A and B, the UPDATE reads "SET A = ?, B = ?, UPDID = ?,
                        // UPDDATETIME = Now() WHERE SSNORIG = ?"; with no fields it still sets
                        // UPDID and UPDDATETIME.
                        List<string> columns = this.fields.Select(f => f.Column).ToList();
                        if (this.recordExists)
                        {
                            cmd.CommandText = string.Format("UPDATE tbl_A_UserDatabase SET {0}UPDID = ?, UPDDATETIME = Now() WHERE SSNORIG = ?", string.Concat(columns.Select(c => c + " = ?, ")));
                            // The ? marks are bound by position, so parameters are added in the
                            // same order as the marks: each field, then UPDID, then SSNORIG.
                            foreach (UserField field in this.fields)
                            {
                                cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(field.Column, this.ValueOf(field) ?? DBNull.Value));
                            }

                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", user));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.studentSSN));
                        }
                        else
                        {
                            // With columns A and B, this gives "(SSNORIG, A, B, ADDID,
                            // ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, ?, ?, ?, Now(), ?,
                            // Now())", and the parameters below follow that order.
                            cmd.CommandText = string.Format("INSERT INTO tbl_A_UserDatabase (SSNORIG, {0}ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, {1}?, Now(), ?, Now())",
                                string.Concat(columns.Select(c => c + ", ")), string.Concat(columns.Select(c => "?, ")));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.studentSSN));
                            foreach (UserField field in this.fields)
                            {
                                cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(field.Column, this.ValueOf(field) ?? DBNull.Value));
                            }

                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("ADDID", user));
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("UPDID", user));
                        }

                        // A save counts only when exactly one row was written; an exception leaves
                        // saved false.
                        saved = cmd.ExecuteNonQuery() == 1;
                    }
                }
            }
            catch (Exception e)
            {
                ApplicationObjects.Logger.LogException(e, true, ExceptionLoggingEnum.ExceptionType.Database);
            }

            if (saved)
            {
                // Later saves update the row now written, and refreshing the originals makes
                // HasChanges false.
                this.recordExists = true;
                foreach (UserField field in this.fields)
                {
                    this.originalValues[field.Column] = this.ValueOf(field);
                }

                GlobalModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
            }
            else
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return saved;
        }

        /// <summary>
        /// Shows the user data of a student
        /// </summary>
        /// <param name="student">The student</param>
        public void LoadStudent(IStudent student)
        {
            this.studentSSN = student.OriginalSSN;
            // The previous student's values are dropped first; if the read fails, the entries show
            // empty.
            this.originalValues.Clear();
            this.recordExists = false;

            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM tbl_A_UserDatabase WHERE SSNORIG = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.studentSSN));
                        DataTable data = new DataTable("tbl_A_UserDatabase");
                        data.Load(cmd.ExecuteReader());
                        this.recordExists = data.Rows.Count > 0;
                        foreach (UserField field in this.fields)
                        {
                            // Each field whose column is missing from the row, or that has no row,
                            // starts as null.
                            object value = this.recordExists && data.Columns.Contains(field.Column) ? data.Rows[0][field.Column] : null;
                            // DBNull becomes null so it compares equal to the null that ValueOf
                            // returns for an empty entry.
                            this.originalValues[field.Column] = DBNull.Value.Equals(value) ? null : value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ApplicationObjects.Logger.LogException(e, true, ExceptionLoggingEnum.ExceptionType.Database);
            }

            this.ShowValues();
        }

        /// <summary>
        /// Reads the school's user fields from its data dictionary and lays out an entry for each
        /// </summary>
        private void BuildFields()
        {
            // If the query fails, the table stays empty and only the filler row is added.
            DataTable definitions = new DataTable();
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT [ID], [Module], TableFieldName, Caption, Description, PrimitiveType FROM DataDictionary WHERE Category = 'F' AND TableFieldName LIKE 'tbl_A_UserDatabase.%' ORDER BY [ID]";
                        definitions.Load(cmd.ExecuteReader());
                    }
                }
            }
            catch (Exception e)
            {
                ApplicationObjects.Logger.LogException(e, true, ExceptionLoggingEnum.ExceptionType.Database);
            }

            foreach (DataRow definition in definitions.Rows)
            {
                string tablefield = definition["TableFieldName"].ToString();
                UserField field = new UserField
                {
                    Column = tablefield.Substring(tablefield.IndexOf('.') + 1),
                    Caption = DBNull.Value.Equals(definition["Description"]) || string.IsNullOrWhiteSpace(definition["Description"].ToString()) ? definition["Caption"].ToString() : definition["Description"].ToString(),
                    PrimitiveType = definition["PrimitiveType"].ToString()
                };

                // With Module "B" and ID 12 this gives "B.F.12", kept in the entry's Tag.
                string itemid = string.Format("{0}.F.{1}", definition["Module"], definition["ID"]);
                // Boolean fields get a check box; every other type gets a GEditBox, which ValueOf
                // later converts by PrimitiveType.
                if (field.PrimitiveType == "System.Boolean")
                {
                    field.Input = new CheckBox { AutoSize = true, Name = field.Column, Anchor = AnchorStyles.Left };
                    ((CheckBox)field.Input).CheckedChanged += (s, e) => this.OnFieldChanged();
                }
                else
                {
                    field.Input = new GEditBox { Name = field.Column, Tag = itemid, Width = 300, Anchor = AnchorStyles.Left };
                    field.Input.TextChanged += (s, e) => this.OnFieldChanged();
                }

                // The count before Add is the new row index, so the label (column 0) and the entry
                // (column 1) share a row.
                int row = this.fields.Count;
                this.layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                this.layout.Controls.Add(new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = field.Caption + ":", Name = "label" + field.Column }, 0, row);
                this.layout.Controls.Add(field.Input, 1, row);
                this.fields.Add(field);
            }

            // The last row takes the leftover height, so the auto-sized field rows stay together
            // at the top.
            this.layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.layout.RowCount = this.fields.Count + 1;
            ApplicationObjects.DataDictionary.InitAllFields(this.layout, true, false);
        }

        /// <summary>
        /// Puts the student's values into the entries
        /// </summary>
        private void ShowValues()
        {
            foreach (UserField field in this.fields)
            {
                // A column missing from originalValues gives null.
                this.originalValues.TryGetValue(field.Column, out object value);
                if (field.Input is CheckBox check)
                {
                    // A null value shows as unchecked.
                    check.Checked = value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    ((GEditBox)field.Input).Data = value;
                }
            }

            // Setting the entries fires their change events, and OnFieldChanged then recomputes
            // the Changed marks.
            this.Enabled = this.studentSSN != null;
        }

        /// <summary>
        /// The value of an entry as its column takes it; null for an empty entry
        /// </summary>
        private object ValueOf(UserField field)
        {
            if (field.Input is CheckBox check)
            {
                // Always true or false, never null.
                return check.Checked;
            }

            object data = ((GEditBox)field.Input).Data;
            // A blank text entry counts as empty, which is what the required check in Save relies
            // on.
            if (data == null || (data is string text && string.IsNullOrWhiteSpace(text)))
            {
                return null;
            }

            switch (field.PrimitiveType)
            {
                case "System.Int16":
                    return Convert.ToInt16(data, CultureInfo.InvariantCulture);
                case "System.Int32":
                    return Convert.ToInt32(data, CultureInfo.InvariantCulture);
                case "System.Double":
                    return Convert.ToDouble(data, CultureInfo.InvariantCulture);
                case "System.Decimal":
                    return Convert.ToDecimal(data, CultureInfo.InvariantCulture);
                case "System.DateTime":
                    // Dates typed as text are parsed with the current culture, while numbers use
                    // the invariant culture.
                    return data is DateTime ? data : Convert.ToDateTime(data, CultureInfo.CurrentCulture);
                default:
                    return data.ToString().Trim();
            }
        }

        /// <summary>
        /// Tells whether an entry holds another value than the student's record
        /// </summary>
        private bool HasChanges()
        {
            // Returns at the first field that differs.
            foreach (UserField field in this.fields)
            {
                this.originalValues.TryGetValue(field.Column, out object original);
                object current = this.ValueOf(field);
                if (field.Input is CheckBox)
                {
                    // A missing or null original reads as false, so an unchecked box on a student
                    // without a row is no change.
                    original = original != null && Convert.ToBoolean(original, CultureInfo.InvariantCulture);
                }

                if (!Equals(Normalize(original), Normalize(current)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes values of one field comparable: numbers as double, dates by day and time, texts trimmed
        /// </summary>
        private static object Normalize(object value)
        {
            // Numbers of any type become double, so an Int16 of 7 from an entry and an Int32 of 7
            // from the database both give 7.0 and compare equal.
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    // Blank text becomes null, matching an empty entry.
                    return text.Trim().Length == 0 ? null : text.Trim();
                case DateTime date:
                    return date;
                case bool flag:
                    return flag;
                default:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Sets the Changed mark of each GEditBox whose value differs from its original; check
        /// boxes get no mark, and nothing is marked before a student is loaded, as during
        /// BuildFields.
        /// </summary>
        private void OnFieldChanged()
        {
            if (this.studentSSN != null)
            {
                foreach (UserField field in this.fields.Where(f => f.Input is GEditBox))
                {
                    ((GEditBox)field.Input).Changed = !Equals(Normalize(this.originalValues.TryGetValue(field.Column, out object value) ? value : null), Normalize(this.ValueOf(field)));
                }
            }
        }

        private void UserDataEntryUI_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Opens the help of module "B" when F1 is pressed on this control.
            Genlib.ShowHelp(this, "B");
        }

        /// <summary>
        /// Two columns: the first sizes itself to the labels, and the second takes the rest of the
        /// width.
        /// </summary>
        private void InitializeComponent()
        {
            this.layout = new TableLayoutPanel();
            this.SuspendLayout();
            // 
            // layout
            // 
            this.layout.AutoScroll = true;
            this.layout.ColumnCount = 2;
            this.layout.ColumnStyles.Add(new ColumnStyle());
            this.layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layout.Dock = DockStyle.Fill;
            this.layout.Name = "layout";
            this.layout.Padding = new Padding(8);
            // 
            // UserDataEntryUI
            // 
            this.Controls.Add(this.layout);
            this.Name = "UserDataEntryUI";
            this.Size = new Size(707, 348);
            this.HelpRequested += this.UserDataEntryUI_HelpRequested;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A user field of tbl_A_UserDatabase and its entry
        /// </summary>
        private class UserField
        {
            /// <summary>
            /// The column name without the table prefix; it is also the key into originalValues.
            /// </summary>
            public string Column { get; set; }

            public string Caption { get; set; }

            /// <summary>
            /// The type name from the data dictionary, such as "System.Int32"; it chooses the kind
            /// of entry and the conversion in ValueOf.
            /// </summary>
            public string PrimitiveType { get; set; }

            /// <summary>
            /// A CheckBox for "System.Boolean"; otherwise a GEditBox.
            /// </summary>
            public Control Input { get; set; }
        }
    }
}
