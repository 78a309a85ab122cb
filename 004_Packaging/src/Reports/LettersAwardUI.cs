using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    /// <summary>
    /// User interface for the award letter options: the student (one student) or the sort order (several students),
    /// the address and e-mail the letters go to, the acceptance date and what the letters leave out or add.
    /// </summary>
    public class LettersAwardUI : UserControl
    {
        /// <summary>
        /// Never null; used whenever the box is empty.
        /// </summary>
        private string ssn = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="LettersAwardUI" /> class.
        /// </summary>
        public LettersAwardUI()
        {
            // The fields must exist before InitAllFields runs on them. The defaults that follow
            // suit a single-student report without e-mail, and the options class changes them
            // later.
            this.InitializeComponent();

            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            this.AcceptanceDateEnabled = false;
            this.ShowEmail(false);
            this.ShowPanel(1);
        }

        /// <summary>
        /// Gets or sets the SSN of the student whose letter is printed.
        /// </summary>
        public string SSN
        {
            // A non-blank value in the box wins. A blank or whitespace-only box falls back to the
            // stored ssn, such as one preset from a student's tab.
            get
            {
                if (this.gEditBoxButtonSSN.Data != null && !string.IsNullOrWhiteSpace(this.gEditBoxButtonSSN.Data.ToString()))
                {
                    return this.gEditBoxButtonSSN.Data.ToString();
                }

                return this.ssn;
            }

            // Null is stored as empty. A non-empty SSN is shown and the box is disabled so it
            // cannot be changed; an empty one clears the box and enables it again.
            set
            {
                this.ssn = value ?? string.Empty;
                this.gEditBoxButtonSSN.Data = string.IsNullOrEmpty(this.ssn) ? null : this.ssn;
                this.gEditBoxButtonSSN.Enabled = string.IsNullOrEmpty(this.ssn);
            }
        }

        /// <summary>
        /// Gets the address the letters are sent to: Permanent or Local.
        /// </summary>
        public string Address
        {
            get { return this.gComboBoxAddress.SelectedValue != null ? this.gComboBoxAddress.SelectedValue.ToString() : string.Empty; }
        }

        /// <summary>
        /// Gets the e-mail address the letters are sent from.
        /// </summary>
        public string Email
        {
            get { return this.gComboBoxEmail.SelectedValue != null ? this.gComboBoxEmail.SelectedValue.ToString() : string.Empty; }
        }

        /// <summary>
        /// Gets the sort order of the letters: SSN, LastName or ZIP.
        /// </summary>
        public string SortOrder
        {
            get { return this.gComboBoxSortOrder.SelectedValue != null ? this.gComboBoxSortOrder.SelectedValue.ToString() : string.Empty; }
        }

        /// <summary>
        /// Gets the date by which an offer letter must be returned; null when none is entered or offer letters are not used.
        /// </summary>
        public object AcceptanceDate
        {
            // Returns null while the box is disabled, even if it still holds a value.
            get { return this.gEditBoxAcceptanceDate.Enabled ? this.gEditBoxAcceptanceDate.Data : null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an acceptance date can be entered.
        /// </summary>
        public bool AcceptanceDateEnabled
        {
            get
            {
                return this.gEditBoxAcceptanceDate.Enabled;
            }

            set
            {
                this.gEditBoxAcceptanceDate.Enabled = value;
                // The label is greyed out together with the box.
                this.labelAcceptanceDate.Enabled = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the letter heading is left out.
        /// </summary>
        public bool ExcludeHeading
        {
            get { return this.checkBoxExcludeHeading.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether students whose award letter was received are left out.
        /// </summary>
        public bool ExcludeRecords
        {
            get { return this.checkBoxExcludeRecords.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the need analysis (budget, EFC, need) is left out.
        /// </summary>
        public bool ExcludeNeedsAnalysis
        {
            get { return this.checkBoxExcludeNeedsAnalysis.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the page of user-defined text is printed before the letter.
        /// </summary>
        public bool PrintUDText
        {
            get { return this.checkBoxPrintUDText.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the page of missing documents is printed after the letter.
        /// </summary>
        public bool PrintMissingDocuments
        {
            get { return this.checkBoxPrintMissingDocuments.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the closing text and signature line are left out.
        /// </summary>
        public bool ExcludeSignature
        {
            get { return this.checkBoxExcludeSignature.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the SSN is left out of the student ID.
        /// </summary>
        public bool ExcludeSSN
        {
            get { return this.checkBoxExcludeSSN.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the school's name, address and federal school code are printed.
        /// </summary>
        public bool PrintSchoolName
        {
            get { return this.checkBoxPrintSchoolName.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the student's FASS report is attached to the e-mail.
        /// </summary>
        public bool PrintFASS
        {
            get { return this.checkBoxPrintFASS.Checked; }
        }

        /// <summary>
        /// Shows or hides the e-mail address the letters are sent from.
        /// </summary>
        /// <param name="show">True when the letters are e-mailed.</param>
        public void ShowEmail(bool show)
        {
            this.labelEmail.Visible = show;
            this.gComboBoxEmail.Visible = show;
        }

        /// <summary>
        /// Shows the options of one student (1) or of several students (2).
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void ShowPanel(int panel)
        {
            // Any value other than 1 shows the sort order instead of the SSN.
            bool single = panel == 1;
            this.labelSSN.Visible = single;
            this.gEditBoxButtonSSN.Visible = single;
            this.labelSortOrder.Visible = !single;
            this.gComboBoxSortOrder.Visible = !single;
        }

        /// <summary>
        /// Determines whether the options are valid: for one student, a packaged student's SSN.
        /// </summary>
        /// <returns><c>true</c> if the options are valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // Only the single-student case is checked; with the SSN box hidden, any options pass.
            // The SSN must exist in tbl_P_Student with any PKGSTAT, while the picker lists only P,
            // H and M. A typed SSN can therefore pass even though the picker would not offer it.
            if (!this.gEditBoxButtonSSN.Visible)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(this.SSN))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                this.gEditBoxButtonSSN.Focus();
                return false;
            }

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The ? placeholder is filled by position from the one parameter added below.
                    cmd.CommandText = "select [SSNORIG] from tbl_P_Student Where [SSNORIG] = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.SSN));

                    object obj = cmd.ExecuteScalar();
                    // No matching row gives null, and a row with a null SSNORIG gives DBNull; both
                    // count as an unknown student.
                    if (obj == null || DBNull.Value.Equals(obj))
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                        this.gEditBoxButtonSSN.Focus();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lets the user pick a packaged student.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void GEditBoxButtonSSN_ButtonClicked(object sender, EventArgs e)
        {
            // Lists students whose PKGSTAT is P, H or M, sorted by SSN. The pick goes into the
            // box, not the ssn field, and the SSN getter reads the box first. Cancelling leaves
            // the box as it was.
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF FROM tbl_P_Student INNER JOIN tbl_A_Demographic ON tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG WHERE (tbl_P_Student.PKGSTAT='P' OR tbl_P_Student.PKGSTAT='H' OR tbl_P_Student.PKGSTAT='M')";

                    DataTable students = new DataTable("tbl_A_Demographic");
                    students.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(students, "B", new string[] { "tbl_A_Demographic" });
                    students.DefaultView.Sort = "SSNORIG";

                    // ToTable copies the rows in the view's sort order, so the browse list comes
                    // up sorted.
                    using (FrmBrowse frmBrowse = new FrmBrowse(students.DefaultView.ToTable(), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("B.F.SSNORIG"))))
                    {
                        if (frmBrowse.ShowDialog() == DialogResult.OK)
                        {
                            this.gEditBoxButtonSSN.Data = frmBrowse.SelectedRow["SSNORIG"];
                        }
                    }
                }
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelSSN;
        private GEditBoxButton gEditBoxButtonSSN;
        private Label labelSortOrder;
        private GComboBox gComboBoxSortOrder;
        private Label labelAddress;
        private GComboBox gComboBoxAddress;
        private Label labelEmail;
        private GComboBox gComboBoxEmail;
        private Label labelAcceptanceDate;
        private GEditBox gEditBoxAcceptanceDate;
        private CheckBox checkBoxExcludeHeading;
        private CheckBox checkBoxExcludeRecords;
        private CheckBox checkBoxExcludeNeedsAnalysis;
        private CheckBox checkBoxPrintUDText;
        private CheckBox checkBoxPrintMissingDocuments;
        private CheckBox checkBoxExcludeSignature;
        private CheckBox checkBoxExcludeSSN;
        private CheckBox checkBoxPrintSchoolName;
        private CheckBox checkBoxPrintFASS;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows 0 to 4 each hold a label and its field, and rows 5 to 13 one check box each. Row 14
        /// stays empty and takes the leftover height, so the other rows keep their content size.
        /// Tab indexes run 0 to 18 in row order.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelSSN = new Label();
            this.gEditBoxButtonSSN = new GEditBoxButton();
            this.labelSortOrder = new Label();
            this.gComboBoxSortOrder = new GComboBox();
            this.labelAddress = new Label();
            this.gComboBoxAddress = new GComboBox();
            this.labelEmail = new Label();
            this.gComboBoxEmail = new GComboBox();
            this.labelAcceptanceDate = new Label();
            this.gEditBoxAcceptanceDate = new GEditBox();
            this.checkBoxExcludeHeading = new CheckBox();
            this.checkBoxExcludeRecords = new CheckBox();
            this.checkBoxExcludeNeedsAnalysis = new CheckBox();
            this.checkBoxPrintUDText = new CheckBox();
            this.checkBoxPrintMissingDocuments = new CheckBox();
            this.checkBoxExcludeSignature = new CheckBox();
            this.checkBoxExcludeSSN = new CheckBox();
            this.checkBoxPrintSchoolName = new CheckBox();
            this.checkBoxPrintFASS = new CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoScroll = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelSSN, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonSSN, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelSortOrder, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxSortOrder, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelAddress, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxAddress, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelEmail, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxEmail, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelAcceptanceDate, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxAcceptanceDate, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxExcludeHeading, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxExcludeRecords, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxExcludeNeedsAnalysis, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxPrintUDText, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxPrintMissingDocuments, 0, 9);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxExcludeSignature, 0, 10);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxExcludeSSN, 0, 11);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxPrintSchoolName, 0, 12);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxPrintFASS, 0, 13);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 15;
            for (int row = 0; row < 14; row++)
            {
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            }

            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(360, 420);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelSSN
            // 
            this.labelSSN.AutoSize = true;
            this.labelSSN.Dock = DockStyle.Fill;
            this.labelSSN.Name = "labelSSN";
            this.labelSSN.TabIndex = 0;
            this.labelSSN.Text = "*.L.EnterSSN[:]";
            this.labelSSN.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gEditBoxButtonSSN
            // 
            this.gEditBoxButtonSSN.Dock = DockStyle.Top;
            this.gEditBoxButtonSSN.Name = "gEditBoxButtonSSN";
            this.gEditBoxButtonSSN.Size = new System.Drawing.Size(125, 20);
            this.gEditBoxButtonSSN.TabIndex = 1;
            this.gEditBoxButtonSSN.Tag = "B.F.SSNORIG";
            this.gEditBoxButtonSSN.ButtonClicked += new EventHandler<EventArgs>(this.GEditBoxButtonSSN_ButtonClicked);
            // 
            // labelSortOrder
            // 
            this.labelSortOrder.AutoSize = true;
            this.labelSortOrder.Dock = DockStyle.Fill;
            this.labelSortOrder.Name = "labelSortOrder";
            this.labelSortOrder.TabIndex = 2;
            this.labelSortOrder.Text = "P.L.LettersAwardSort[:]";
            this.labelSortOrder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxSortOrder
            // 
            this.gComboBoxSortOrder.Dock = DockStyle.Top;
            this.gComboBoxSortOrder.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxSortOrder.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxSortOrder.Name = "gComboBoxSortOrder";
            this.gComboBoxSortOrder.TabIndex = 3;
            this.gComboBoxSortOrder.Tag = "P.L.LettersAwardSort";
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Dock = DockStyle.Fill;
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.TabIndex = 4;
            this.labelAddress.Text = "P.L.LettersAwardAddress[:]";
            this.labelAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxAddress
            // 
            this.gComboBoxAddress.Dock = DockStyle.Top;
            this.gComboBoxAddress.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxAddress.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxAddress.Name = "gComboBoxAddress";
            this.gComboBoxAddress.TabIndex = 5;
            this.gComboBoxAddress.Tag = "P.L.LettersAwardAddress";
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Dock = DockStyle.Fill;
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.TabIndex = 6;
            this.labelEmail.Text = "*.L.EmailAddress[:]";
            this.labelEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxEmail
            // 
            this.gComboBoxEmail.Dock = DockStyle.Top;
            this.gComboBoxEmail.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxEmail.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxEmail.Name = "gComboBoxEmail";
            this.gComboBoxEmail.TabIndex = 7;
            this.gComboBoxEmail.Tag = "*.L.EmailAddress";
            // 
            // labelAcceptanceDate
            // 
            this.labelAcceptanceDate.AutoSize = true;
            this.labelAcceptanceDate.Dock = DockStyle.Fill;
            this.labelAcceptanceDate.Name = "labelAcceptanceDate";
            this.labelAcceptanceDate.TabIndex = 8;
            this.labelAcceptanceDate.Text = "P.F.ACCEPTANCEDATE[:]";
            this.labelAcceptanceDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gEditBoxAcceptanceDate
            // 
            this.gEditBoxAcceptanceDate.Dock = DockStyle.Top;
            this.gEditBoxAcceptanceDate.Name = "gEditBoxAcceptanceDate";
            this.gEditBoxAcceptanceDate.TabIndex = 9;
            this.gEditBoxAcceptanceDate.Tag = "P.F.ACCEPTANCEDATE";
            // 
            // checkBoxExcludeHeading
            // 
            this.InitCheckBox(this.checkBoxExcludeHeading, "checkBoxExcludeHeading", "P.L.LettersAwardExcludeHeading", 10);
            this.InitCheckBox(this.checkBoxExcludeRecords, "checkBoxExcludeRecords", "P.L.LettersAwardExcludeRecords", 11);
            this.InitCheckBox(this.checkBoxExcludeNeedsAnalysis, "checkBoxExcludeNeedsAnalysis", "P.L.LettersAwardExcludeNeedsAnalysis", 12);
            this.InitCheckBox(this.checkBoxPrintUDText, "checkBoxPrintUDText", "P.L.LettersAwardPrintUDText", 13);
            this.InitCheckBox(this.checkBoxPrintMissingDocuments, "checkBoxPrintMissingDocuments", "P.L.LettersAwardPrintMissingDocs", 14);
            this.InitCheckBox(this.checkBoxExcludeSignature, "checkBoxExcludeSignature", "P.L.LettersAwardExcludeSignature", 15);
            this.InitCheckBox(this.checkBoxExcludeSSN, "checkBoxExcludeSSN", "P.L.LettersAwardExcludeSSN", 16);
            this.InitCheckBox(this.checkBoxPrintSchoolName, "checkBoxPrintSchoolName", "P.L.LettersAwardPrintSchoolName", 17);
            this.InitCheckBox(this.checkBoxPrintFASS, "checkBoxPrintFASS", "P.L.LettersAwardPrintFASS", 18);
            // 
            // LettersAwardUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "LettersAwardUI";
            this.Size = new System.Drawing.Size(360, 420);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The check box spans both columns, so each check box row carries just one control.
        /// </summary>
        private void InitCheckBox(CheckBox checkBox, string name, string textid, int tabindex)
        {
            checkBox.AutoSize = true;
            checkBox.Name = name;
            checkBox.TabIndex = tabindex;
            checkBox.Text = textid;
            checkBox.UseVisualStyleBackColor = true;
            this.tableLayoutPanel1.SetColumnSpan(checkBox, 2);
        }

        #endregion
    }
}
