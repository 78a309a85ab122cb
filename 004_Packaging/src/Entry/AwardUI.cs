/*
 * Binds the open student's packaging record in the domain to a panel of captioned entries and to
 * four grids (budget items, terms, funds, amounts by term). The constructor builds the controls
 * with AddField, CreateGrid and Column, then ShowStudent reads every value from the domain. An
 * entry the user changes goes through Field_Changed to WriteField and domain.SetField, after which
 * ShowComputedFields refreshes the read-only values. UpdateData(true) commits grid edits and
 * writes all editable entries, and it runs before adding a fund or opening the award letter. The
 * current fund row decides which amounts by term are shown, and editing one of those amounts sums
 * them into the fund's REV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Entry
{
    /// <summary>
    /// The Awards tab of the open student: its packaging record (budget, EFC, need, status), its budget items and terms,
    /// the funds awarded and their amounts by term. Entries are written into the packaging domain, which saves them.
    /// </summary>
    internal class AwardUI : UserControl
    {
        /// <summary>
        /// Shared with the rest of the module; its StudentChildTableUpdate event is subscribed in
        /// the constructor and unsubscribed in Dispose.
        /// </summary>
        private readonly PkgDomain domain;
        private readonly bool isReadOnly;
        /// <summary>
        /// Kept in AddField order, which also sets each entry's place on the panel; searched by
        /// Input in Field_Changed and by table and column in HandleErrors.
        /// </summary>
        private readonly List<FieldEntry> fields = new List<FieldEntry>();
        /// <summary>
        /// True while the tab itself puts values into the controls, so Field_Changed and
        /// GridFunds_CurrentChanged ignore the change events this raises.
        /// </summary>
        private bool showing;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanelStudent;
        private TableLayoutPanel tableLayoutPanelAwards;
        private FlowLayoutPanel flowLayoutPanelFund;
        private DataGridView gridBudget;
        private DataGridView gridTerms;
        private DataGridView gridFunds;
        private DataGridView gridAwardTerms;
        private GComboBox comboAddFund;
        private GEditBox editAddAmount;
        private Button buttonAddFund;
        private Button buttonRemoveFund;
        private Button buttonAwardLetter;

        /// <summary>
        /// Creates the tab
        /// </summary>
        /// <param name="d">The packaging domain of the open student</param>
        /// <param name="readOnly">True if the user may only look</param>
        internal AwardUI(PkgDomain d, bool readOnly)
        {
            domain = d;
            isReadOnly = readOnly;

            InitializeComponent();
            // Must follow InitializeComponent, since the entries it sets up are only created
            // there.
            ApplicationObjects.DataDictionary.InitAllFields(this, true, false);

            domain.StudentChildTableUpdate += Domain_StudentChildTableUpdate;
            ShowStudent();
        }

        /// <summary>
        /// Moves the entries into the domain, or shows the domain's student
        /// </summary>
        /// <param name="saveAndValidate">True to write the entries into the domain (an empty required entry becomes an error of the domain), false to show the student</param>
        public void UpdateData(bool saveAndValidate)
        {
            if (saveAndValidate)
            {
                // Nothing is written when the user may only look or when no student record is
                // loaded.
                if (!isReadOnly && domain.GetTable("Tbl_P_Student") != null)
                {
                    // Ends pending cell edits so typed values reach the data rows before the
                    // entries are written.
                    foreach (DataGridView grid in new[] { gridTerms, gridFunds, gridAwardTerms })
                    {
                        grid.EndEdit();
                        (grid.DataSource as BindingSource)?.EndEdit();
                    }

                    // Computed entries are never written back; checkrequired is true so an empty
                    // required entry is set even when the domain already holds null, letting the
                    // domain record it as an error.
                    foreach (FieldEntry field in fields.Where(f => f.Editable))
                    {
                        WriteField(field, true);
                    }
                }
            }
            else
            {
                ShowStudent();
            }
        }

        /// <summary>
        /// Tells the user the errors that keep the student from being saved, and moves to the first entry in error
        /// </summary>
        public void HandleErrors()
        {
            // A null error list is treated as empty, so the message then holds the heading text
            // alone.
            List<PkgError> errors = domain.GetErrors() ?? new List<PkgError>();
            StringBuilder message = new StringBuilder(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_NOT_SAVED"));
            foreach (PkgError error in errors)
            {
                // The caption is looked up as "table.field"; an error without a field, or whose
                // caption is empty, is shown as its bare text.
                string caption = string.IsNullOrEmpty(error.Field) ? string.Empty : ApplicationObjects.DataDictionary.GetFieldCaption(string.Format("{0}.{1}", error.TableName, error.Field), PackagingModule.Instance.IdentityCode);
                message.AppendLine();
                message.Append(string.IsNullOrEmpty(caption) ? error.Error : string.Format("{0}: {1}", caption, error.Error));
            }

            ApplicationObjects.DataDictionary.MessageBox(message.ToString(), MessageBoxButtons.OK, MessageBoxIcon.None, false);

            // Focus goes to the entry of the first error naming a field, table and column compared
            // case-insensitively; if no entry matches, focus stays where it is.
            PkgError first = errors.FirstOrDefault(e => !string.IsNullOrEmpty(e.Field));
            FieldEntry entry = first == null ? null : fields.FirstOrDefault(f => string.Equals(f.Table, first.TableName, StringComparison.OrdinalIgnoreCase) && string.Equals(f.Column, first.Field, StringComparison.OrdinalIgnoreCase));
            entry?.Input.Focus();
        }

        /// <summary>
        /// Releases the tab
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                domain.StudentChildTableUpdate -= Domain_StudentChildTableUpdate;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the packaging record, its budget and terms, and the funds awarded
        /// </summary>
        private void ShowStudent()
        {
            // Reset in finally so an exception while showing cannot leave change handling switched
            // off.
            showing = true;
            try
            {
                // The add-fund list is refreshed together with the lists of the panel.
                foreach (GComboBox list in fields.Select(f => f.Input).OfType<GComboBox>().Concat(new[] { comboAddFund }))
                {
                    // Codes set up since the tab was opened are offered too
                    list.DataSource = null;
                    ApplicationObjects.DataDictionary.InitField(list, false, false);
                }

                foreach (FieldEntry field in fields)
                {
                    ShowField(field);
                }

                // One filter serves all three grids, so they show only the rows of the open
                // student.
                string filter = StudentFilter();
                BindGrid(gridBudget, "Tbl_P_StudentBudget", filter, "SEQNUM");
                BindGrid(gridTerms, "tbl_P_StudentTermDef", filter, "TERM");
                BindGrid(gridFunds, "tbl_P_StudentFund", filter, "SPLIT");
                ShowAwardTerms();
                // The add-fund inputs are cleared after each refresh, so a fund just added isn't
                // offered again with its amount.
                editAddAmount.Data = null;
                comboAddFund.SelectedIndex = -1;
                EnableEntry();
            }
            finally
            {
                showing = false;
            }
        }

        /// <summary>
        /// Shows the values the domain computes from the entries: budget, need, totals
        /// </summary>
        private void ShowComputedFields()
        {
            showing = true;
            try
            {
                foreach (FieldEntry field in fields.Where(f => !f.Editable))
                {
                    ShowField(field);
                }
            }
            finally
            {
                showing = false;
            }
        }

        /// <summary>
        /// Filter of the rows of the open student's packaging record
        /// </summary>
        private string StudentFilter()
        {
            // Without an SSNORIG the filter "1 = 0" matches no rows and every grid comes up empty.
            // Single quotes are doubled to keep the values RowFilter literals, e.g. A'B becomes
            // 'A''B'.
            string ssn = domain.GetField<string>("Tbl_P_Student", "SSNORIG");
            return ssn == null ? "1 = 0" : string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'", ssn.Replace("'", "''"),
                (domain.GetField<string>("Tbl_P_Student", "NAMEID") ?? string.Empty).Replace("'", "''"), (domain.GetField<string>("Tbl_P_Student", "TRANS") ?? string.Empty).Replace("'", "''"));
        }

        private void BindGrid(DataGridView grid, string table, string filter, string sort)
        {
            // A table the domain lacks leaves the grid unbound.
            DataTable data = domain.GetTable(table);
            DataView view = data == null ? null : new DataView(data);
            grid.DataSource = view == null ? null : new BindingSource { DataSource = view };
            if (view != null)
            {
                // Set once bound: binding a view applies the binding's own (empty) filter to it
                view.RowFilter = filter;
                view.Sort = sort;
            }
        }

        /// <summary>
        /// Shows the amounts by term of the fund selected
        /// </summary>
        private void ShowAwardTerms()
        {
            DataRowView fund = (gridFunds.DataSource as BindingSource)?.Current as DataRowView;
            // Narrows the student filter to the current fund, e.g. CODE X and SPLIT 2 add "AND
            // CODE = 'X' AND SPLIT = 2"; with no current fund no rows show. SPLIT is written with
            // the invariant culture so it reads as a plain number.
            string filter = fund == null ? "1 = 0" : string.Format("{0} AND CODE = '{1}' AND SPLIT = {2}", StudentFilter(), fund["CODE"].ToString().Replace("'", "''"), Convert.ToInt32(fund["SPLIT"], CultureInfo.InvariantCulture));
            BindGrid(gridAwardTerms, "tbl_P_StudentAwardTerms", filter, "TERM");
            // The remove button depends on whether a fund is current.
            EnableEntry();
        }

        private void ShowField(FieldEntry field)
        {
            // When the table is missing the value is null, which empties the entry.
            object value = domain.GetTable(field.Table) == null ? null : domain.GetField<object>(field.Table, field.Column);
            switch (field.Input)
            {
                case GEditBox edit:
                    edit.Data = value;
                    break;
                case GComboBox combo:
                    // Cleared first so a null value leaves nothing selected rather than the
                    // previous choice.
                    combo.SelectedIndex = -1;
                    if (value != null)
                    {
                        combo.SelectedValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }

                    break;
                case CheckBox check:
                    // Only a boolean true checks the box; null or DBNull leaves it unchecked.
                    check.Checked = value is bool flag && flag;
                    break;
            }
        }

        /// <summary>
        /// Writes an entry into the domain when it differs from the domain's value, or when it is a required entry left empty
        /// </summary>
        private void WriteField(FieldEntry field, bool checkrequired)
        {
            // Without the table there is no column type to convert to, so nothing is written.
            DataTable table = domain.GetTable(field.Table);
            if (table == null)
            {
                return;
            }

            object entered;
            bool required = false;
            switch (field.Input)
            {
                case GEditBox edit:
                    entered = edit.Data;
                    required = edit.Required;
                    break;
                case GComboBox combo:
                    // No selection counts as an empty entry.
                    entered = combo.SelectedIndex < 0 ? null : combo.SelectedValue;
                    required = combo.Required;
                    break;
                case CheckBox check:
                    entered = check.Checked;
                    break;
                // Controls of other kinds hold no field value and are skipped.
                default:
                    return;
            }

            // Null or all-blank text becomes null; anything else is converted to the column's type
            // with the invariant culture, e.g. "1500" into an Int32 column gives 1500. A value
            // that doesn't convert throws.
            object value = entered == null || (entered is string text && text.Trim().Length == 0) ? null : Convert.ChangeType(entered, table.Columns[field.Column].DataType, CultureInfo.InvariantCulture);
            object current = domain.GetField<object>(field.Table, field.Column);
            // Equals compares the boxed values, so an unchanged entry isn't written again unless
            // it is a required one left empty during a full save.
            if (!Equals(value, current) || (checkrequired && required && value == null))
            {
                domain.SetField(field.Table, field.Column, value);
            }
        }

        /// <summary>
        /// Enables the entries the user may change
        /// </summary>
        private void EnableEntry()
        {
            bool student = domain.GetTable("Tbl_P_Student") != null;
            foreach (FieldEntry field in fields)
            {
                // An entry is open only if it was added as editable, the tab isn't read-only and a
                // student record is loaded.
                bool enabled = field.Editable && !isReadOnly && student;
                // Text entries are made read-only instead of disabled, so their text stays
                // selectable.
                if (field.Input is TextBoxBase text)
                {
                    text.ReadOnly = !enabled;
                }
                else
                {
                    field.Input.Enabled = enabled;
                }
            }

            gridTerms.ReadOnly = isReadOnly;
            gridFunds.ReadOnly = isReadOnly;
            gridAwardTerms.ReadOnly = isReadOnly;
            foreach (DataGridViewColumn column in gridTerms.Columns.Cast<DataGridViewColumn>().Concat(gridFunds.Columns.Cast<DataGridViewColumn>()).Concat(gridAwardTerms.Columns.Cast<DataGridViewColumn>()))
            {
                // A grid column is editable only when its tag holds true, as set by Column; the
                // budget grid is made read-only once in InitializeComponent and isn't handled
                // here.
                column.ReadOnly = isReadOnly || !(column.Tag is bool editable && editable);
            }

            comboAddFund.Enabled = editAddAmount.Enabled = buttonAddFund.Enabled = !isReadOnly && student;
            // Needs a current fund row to delete.
            buttonRemoveFund.Enabled = !isReadOnly && student && (gridFunds.DataSource as BindingSource)?.Current != null;
            buttonAwardLetter.Enabled = student;
        }

        private void Domain_StudentChildTableUpdate(object sender, SingleTypeCancelEventArgs<string> e)
        {
            // A new budget or profile gives the student new budget items or terms, a new budget and need
            ShowComputedFields();
        }

        /// <summary>
        /// Passes checkrequired false, so a required entry emptied while typing isn't flagged until
        /// the full save.
        /// </summary>
        private void Field_Changed(object sender, EventArgs e)
        {
            if (!showing && !isReadOnly)
            {
                FieldEntry field = fields.FirstOrDefault(f => f.Input == sender);
                if (field != null)
                {
                    WriteField(field, false);
                    ShowComputedFields();
                }
            }
        }

        /// <summary>
        /// CurrentCellChanged also fires while the grid is rebound; ShowStudent shows the amounts
        /// by term itself at that time.
        /// </summary>
        private void GridFunds_CurrentChanged(object sender, EventArgs e)
        {
            if (!showing)
            {
                ShowAwardTerms();
            }
        }

        private void GridAwardTerms_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // The award of a fund is the sum of its amounts by term
            (gridAwardTerms.DataSource as BindingSource)?.EndEdit();
            DataRowView fund = (gridFunds.DataSource as BindingSource)?.Current as DataRowView;
            if (fund != null && gridAwardTerms.Columns[e.ColumnIndex].DataPropertyName == "AMOUNT")
            {
                // Sums the fund's child rows through the FundsToTerms relation, null counting as
                // 0: amounts 500, null and 750 give 1250 for REV.
                int total = fund.Row.GetChildRows("FundsToTerms").Sum(t => t.IsNull("AMOUNT") ? 0 : Convert.ToInt32(t["AMOUNT"], CultureInfo.InvariantCulture));
                // REV is assigned only when it differs from the new total.
                if (!Equals(fund["REV"], total))
                {
                    fund.Row["REV"] = total;
                }

                ShowComputedFields();
            }
        }

        /// <summary>
        /// Shared by the terms, funds and award-terms grids; ThrowException false stops the grid's
        /// own error handling, and errors raised while merely formatting a cell for display are
        /// passed over silently.
        /// </summary>
        private void GridAwardTerms_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
            if ((e.Context & DataGridViewDataErrorContexts.Display) == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Both a fund code and an amount above zero are needed; focus goes to the fund list when
        /// the code is missing, otherwise to the amount.
        /// </summary>
        private void ButtonAddFund_Click(object sender, EventArgs e)
        {
            string code = comboAddFund.SelectedIndex < 0 ? null : comboAddFund.SelectedValue as string;
            int amount = editAddAmount.Data == null ? 0 : Convert.ToInt32(editAddAmount.Data, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(code) || amount <= 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK);
                (string.IsNullOrEmpty(code) ? (Control)comboAddFund : editAddAmount).Focus();
                return;
            }

            // Writes pending entries first so the domain adds the fund to the current record.
            UpdateData(true);
            // A result of 0 is reported to the user with the fund code; the tab is refreshed
            // either way.
            if (domain.AddFund(code, amount) == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("P.M.FundNotAwarded", (object)code, MessageBoxButtons.OK);
            }

            ShowStudent();
        }

        private void ButtonRemoveFund_Click(object sender, EventArgs e)
        {
            // Delete marks a loaded row as deleted and drops a row added since loading, so the
            // filtered view no longer shows it.
            if ((gridFunds.DataSource as BindingSource)?.Current is DataRowView fund)
            {
                // Its amounts by term go with it
                fund.Row.Delete();
                // Rebinds the grids so the amounts by term of the removed fund disappear.
                ShowStudent();
            }
        }

        private void ButtonAwardLetter_Click(object sender, EventArgs e)
        {
            // Writes pending entries first so the letter is built from what is on screen; the tab
            // is refreshed only when the dialog returns OK.
            UpdateData(true);
            using (FrmAwardLetter form = new FrmAwardLetter(domain, isReadOnly))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    ShowStudent();
                }
            }
        }

        /// <summary>
        /// Adds a captioned entry of a field of the domain to the student panel
        /// </summary>
        private void AddField(string table, string column, string item, Control input, bool editable)
        {
            // Three caption and entry pairs share a row: position p goes to row p / 3, caption
            // column (p % 3) * 2, entry in the next column. Position 4 gives row 1, columns 2 and
            // 3.
            int position = fields.Count;
            const int pairs = 3;
            int row = position / pairs;
            // The panel starts with no rows, so a row is added as the first entry of each new row
            // arrives.
            if (row >= tableLayoutPanelStudent.RowCount)
            {
                tableLayoutPanelStudent.RowCount = row + 1;
                tableLayoutPanelStudent.RowStyles.Add(new RowStyle());
            }

            // A check box is captioned by its label alone
            input.Tag = input is CheckBox ? null : item;
            input.Name = "entry" + column;
            input.Dock = DockStyle.Fill;
            input.Margin = new Padding(2);
            tableLayoutPanelStudent.Controls.Add(new Label { Text = item + "[:]", AutoSize = true, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft }, (position % pairs) * 2, row);
            tableLayoutPanelStudent.Controls.Add(input, (position % pairs) * 2 + 1, row);
            fields.Add(new FieldEntry(table, column, input, editable));

            // Lists write on SelectionChangeCommitted, raised only by the user; check boxes on
            // CheckedChanged; other entries on Validated, after the user leaves them.
            if (input is GComboBox combo)
            {
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.SelectionChangeCommitted += Field_Changed;
            }
            else if (input is CheckBox check)
            {
                check.CheckedChanged += Field_Changed;
            }
            else
            {
                input.Validated += Field_Changed;
            }
        }

        /// <summary>
        /// Columns are fixed by the caller, and rows can't be added or deleted in the grid: funds
        /// are added and removed through the buttons.
        /// </summary>
        private static DataGridView CreateGrid(string name, params DataGridViewColumn[] columns)
        {
            DataGridView grid = new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize
            };
            grid.Columns.AddRange(columns);
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            return grid;
        }

        /// <summary>
        /// A grid column of a field; the tag says whether it may be changed
        /// </summary>
        private static DataGridViewColumn Column(string column, string item, bool editable, bool list = false)
        {
            // List columns show no drop-down button; the editable flag in the tag is read by
            // EnableEntry.
            DataGridViewColumn gridcolumn = list
                ? new DataGridViewGComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing }
                : (DataGridViewColumn)new DataGridViewTextBoxColumn();
            gridcolumn.Name = column;
            gridcolumn.DataPropertyName = column;
            gridcolumn.HeaderText = item;
            gridcolumn.Tag = editable;
            return gridcolumn;
        }

        /// <summary>
        /// The fields are added before the award letter button, which is placed in column 5 of the
        /// last row: the 22 fields fill rows 0 to 7, and row 7 holds only position 21 in columns 0
        /// and 1.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanelStudent = new TableLayoutPanel();
            tableLayoutPanelAwards = new TableLayoutPanel();
            flowLayoutPanelFund = new FlowLayoutPanel();
            comboAddFund = new GComboBox();
            editAddAmount = new GEditBox();
            buttonAddFund = new Button();
            buttonRemoveFund = new Button();
            buttonAwardLetter = new Button();
            gridBudget = CreateGrid("gridBudget",
                Column("DESCRIPTION", "P.F.BUDGETDESCRIPTION", false),
                Column("AMOUNT", "P.F.BUDGETAMOUNT", false));
            gridTerms = CreateGrid("gridTerms",
                Column("TERM", "P.F.TERMDEFTERM", false),
                Column("TERMDESC", "P.F.TERMDESC", false),
                Column("ENROLLDESC", "P.F.ENROLLDESC", true, true));
            gridFunds = CreateGrid("gridFunds",
                Column("CODE", "P.F.CODE(1)", false),
                Column("AIDTYPE", "P.F.AIDTYPE", false, true),
                Column("DEC", "P.F.DEC", true, true),
                Column("CALC", "P.F.CALC", false),
                Column("REV", "P.F.REV", false));
            gridAwardTerms = CreateGrid("gridAwardTerms",
                Column("TERM", "P.F.TERM", false),
                Column("ENROLLSTAT", "P.F.AWARDTERMSENROLLSTAT", false, true),
                Column("AMOUNT", "P.F.AWARDEDFUNDSAMOUNT", true));
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanelStudent.SuspendLayout();
            tableLayoutPanelAwards.SuspendLayout();
            flowLayoutPanelFund.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelStudent
            // 
            tableLayoutPanelStudent.AutoSize = true;
            tableLayoutPanelStudent.ColumnCount = 6;
            for (int i = 0; i < 3; i++)
            {
                tableLayoutPanelStudent.ColumnStyles.Add(new ColumnStyle());
                tableLayoutPanelStudent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3F));
            }

            tableLayoutPanelStudent.Dock = DockStyle.Fill;
            tableLayoutPanelStudent.Name = "tableLayoutPanelStudent";
            tableLayoutPanelStudent.RowCount = 0;
            AddField("Tbl_P_Student", "AYPROFILE", "P.F.AYPROFILE", new GComboBox(), true);
            AddField("Tbl_P_Student", "BUDCODE", "P.F.BUDCODE", new GComboBox(), true);
            AddField("Tbl_P_Student", "YRCOLL", "P.F.YRCOLL", new GComboBox(), true);
            AddField("Tbl_P_Student", "HOUSEPLAN", "P.F.HOUSE", new GComboBox(), true);
            AddField("Tbl_P_Student", "RECDATE", "P.F.RECDATE", new GEditBox(), true);
            AddField("Tbl_P_Student", "SAP", "P.F.SAP", new GComboBox(), true);
            AddField("Tbl_P_Student", "EFC", "P.F.EFC", new GEditBox(), true);
            AddField("Tbl_P_Student", "PELLEFC", "P.F.PELLEFC", new GEditBox(), true);
            AddField("Tbl_P_Student", "PELLCOA", "P.F.STUDENTPELLCOA", new GEditBox(), true);
            AddField("Tbl_P_Student", "TI", "P.F.TI", new GEditBox(), true);
            AddField("Tbl_P_Student", "PC", "P.F.PC", new GEditBox(), true);
            AddField("Tbl_P_Student", "DEFAULTSTATUS", "P.F.DEFAULTSTATUS", new GComboBox(), true);
            AddField("Tbl_P_Student", "PKGSTAT", "P.F.PKGSTAT", new GComboBox(), true);
            AddField("Tbl_P_Student", "PKGRSLT", "P.F.PKGRSLT", new GComboBox(), true);
            AddField("Tbl_P_Student", "PELL_ELIGIBLE", "P.F.PELL_ELIGIBLE", new CheckBox(), true);
            AddField("Tbl_P_Student", "BUDGET", "P.F.BUDGET", new GEditBox(), false);
            AddField("Tbl_P_Student", "UNMETAMOUNT", "P.F.UNMET", new GEditBox(), false);
            AddField("Tbl_P_Student", "REMAINNEED", "P.F.REMAINNEED", new GEditBox(), false);
            AddField("Tbl_P_Student", "PELLTOTAL", "P.F.PELLTOTAL", new GEditBox(), false);
            AddField("Tbl_P_Student", "EST_PELL", "P.F.EST_PELL", new GEditBox(), false);
            AddField("Tbl_P_Student", "METHODCODE", "P.F.METHODCODE", new GComboBox(), false);
            AddField("Tbl_P_Student", "PACKDATE", "P.F.PACKDATE", new GEditBox(), false);
            // 
            // buttonAwardLetter
            // 
            buttonAwardLetter.AutoSize = true;
            buttonAwardLetter.MinimumSize = new Size(100, 28);
            buttonAwardLetter.Name = "buttonAwardLetter";
            buttonAwardLetter.Text = "P.L.AwardLetter(1)[...]";
            buttonAwardLetter.UseVisualStyleBackColor = true;
            buttonAwardLetter.Click += ButtonAwardLetter_Click;
            tableLayoutPanelStudent.Controls.Add(buttonAwardLetter, 5, tableLayoutPanelStudent.RowCount - 1);
            // 
            // comboAddFund
            // 
            comboAddFund.DropDownStyle = ComboBoxStyle.DropDownList;
            comboAddFund.Name = "comboAddFund";
            comboAddFund.Size = new Size(200, 21);
            comboAddFund.Tag = "P.F.FUNDCODE";
            // 
            // editAddAmount
            // 
            editAddAmount.Name = "editAddAmount";
            editAddAmount.Size = new Size(80, 20);
            editAddAmount.Tag = "P.F.REV";
            // 
            // buttonAddFund
            // 
            buttonAddFund.AutoSize = true;
            buttonAddFund.MinimumSize = new Size(100, 28);
            buttonAddFund.Name = "buttonAddFund";
            buttonAddFund.Text = "*.L.ADDBUTTON(1)";
            buttonAddFund.UseVisualStyleBackColor = true;
            buttonAddFund.Click += ButtonAddFund_Click;
            // 
            // buttonRemoveFund
            // 
            buttonRemoveFund.AutoSize = true;
            buttonRemoveFund.MinimumSize = new Size(100, 28);
            buttonRemoveFund.Name = "buttonRemoveFund";
            buttonRemoveFund.Text = "*.L.DELETEBUTTON(1)";
            buttonRemoveFund.UseVisualStyleBackColor = true;
            buttonRemoveFund.Click += ButtonRemoveFund_Click;
            // 
            // flowLayoutPanelFund
            // 
            flowLayoutPanelFund.AutoSize = true;
            flowLayoutPanelFund.Controls.Add(comboAddFund);
            flowLayoutPanelFund.Controls.Add(editAddAmount);
            flowLayoutPanelFund.Controls.Add(buttonAddFund);
            flowLayoutPanelFund.Controls.Add(buttonRemoveFund);
            flowLayoutPanelFund.Dock = DockStyle.Fill;
            flowLayoutPanelFund.Name = "flowLayoutPanelFund";
            // 
            // gridFunds, gridAwardTerms
            // 
            gridFunds.CurrentCellChanged += GridFunds_CurrentChanged;
            gridAwardTerms.CellEndEdit += GridAwardTerms_CellEndEdit;
            gridAwardTerms.DataError += GridAwardTerms_DataError;
            gridTerms.DataError += GridAwardTerms_DataError;
            gridFunds.DataError += GridAwardTerms_DataError;
            gridBudget.ReadOnly = true;
            // 
            // tableLayoutPanelAwards
            // 
            tableLayoutPanelAwards.ColumnCount = 2;
            tableLayoutPanelAwards.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            tableLayoutPanelAwards.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            tableLayoutPanelAwards.Controls.Add(gridBudget, 0, 0);
            tableLayoutPanelAwards.Controls.Add(gridFunds, 1, 0);
            tableLayoutPanelAwards.Controls.Add(flowLayoutPanelFund, 1, 1);
            tableLayoutPanelAwards.Controls.Add(gridTerms, 0, 2);
            tableLayoutPanelAwards.Controls.Add(gridAwardTerms, 1, 2);
            tableLayoutPanelAwards.Dock = DockStyle.Fill;
            tableLayoutPanelAwards.Name = "tableLayoutPanelAwards";
            tableLayoutPanelAwards.RowCount = 3;
            tableLayoutPanelAwards.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelAwards.RowStyles.Add(new RowStyle());
            tableLayoutPanelAwards.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelAwards.SetRowSpan(gridBudget, 2);
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanelStudent, 0, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanelAwards, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // AwardUI
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "AwardUI";
            Size = new Size(900, 600);
            flowLayoutPanelFund.ResumeLayout(false);
            flowLayoutPanelFund.PerformLayout();
            tableLayoutPanelAwards.ResumeLayout(false);
            tableLayoutPanelAwards.PerformLayout();
            tableLayoutPanelStudent.ResumeLayout(false);
            tableLayoutPanelStudent.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// An entry of the tab and the field of the domain it shows
        /// </summary>
        private sealed class FieldEntry
        {
            /// <summary>
            /// Holds the table and column of the domain field an entry shows, the entry control,
            /// and whether the user may change it; the values are fixed once created.
            /// </summary>
            public FieldEntry(string table, string column, Control input, bool editable)
            {
                Table = table;
                Column = column;
                Input = input;
                Editable = editable;
            }

            public string Table { get; }

            public string Column { get; }

            public Control Input { get; }

            public bool Editable { get; }
        }
    }
}
