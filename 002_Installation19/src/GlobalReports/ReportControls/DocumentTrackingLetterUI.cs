/*
 * Provides a WinForms options panel for document tracking letters. The top strip is a split
 * container: Panel1 holds the SSN box for one student and Panel2 holds the sort combo for several
 * students, and ShowPanel collapses one of the two. Below it, a table holds the add date, the
 * address, an e-mail sender combo that starts hidden, and four check boxes. The getters turn
 * control values into strings, flags or a date. IsValid checks whatever is currently visible,
 * including a database lookup of the SSN. Label texts and tags hold data dictionary keys that the
 * constructor passes, with the control, to InitAllFields.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Options of the document tracking letters: the student (one) or the sort order (several), the date the
    /// documents were added, the address, what the letter leaves out, and the sender's address when the letters are e-mailed.
    /// </summary>
    public class DocumentTrackingLetterUI : UserControl
    {
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        /// <summary>
        /// Its button opens a browse list of students who have open tracked documents.
        /// </summary>
        private GEditBoxButton gEditBoxButtonSSN;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label2;
        private GComboBox gComboBoxSort;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label3;
        /// <summary>
        /// An empty value means no date filter (DocumentAddDate returns null).
        /// </summary>
        private GEditBox gEditBoxDocumentAddDate;
        private Label label4;
        private GComboBox gComboBoxAddress;
        /// <summary>
        /// Shown and hidden together with gComboBoxEmail by ShowEmail.
        /// </summary>
        private Label labelEmail;
        private GComboBox gComboBoxEmail;
        private CheckBox checkBoxExcludeHeading;
        private CheckBox checkBoxPrintUDText;
        private CheckBox checkBoxExcludeSignature;
        private CheckBox checkBoxExcludeSSN;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentTrackingLetterUI"/> class.
        /// </summary>
        public DocumentTrackingLetterUI()
        {
            // Controls must exist before InitAllFields, ShowEmail and ShowPanel touch them; the
            // panel starts in single-student mode with no e-mail choice.
            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, true);
            this.ShowEmail(false);
            this.ShowPanel(ShowPanelType.Single);
        }

        /// <summary>
        /// The students the letters are printed for.
        /// </summary>
        public enum ShowPanelType
        {
            /// <summary>
            /// One student, given by SSN
            /// </summary>
            Single,

            /// <summary>
            /// Several students, in a sort order
            /// </summary>
            Multiple
        }

        /// <summary>
        /// Gets or sets the SSN of the student; an SSN set before the options show can't be changed.
        /// </summary>
        public string SSN
        {
            get
            {
                // Null Data reads as an empty string, so callers can test with IsNullOrEmpty.
                return this.gEditBoxButtonSSN.Data == null ? string.Empty : this.gEditBoxButtonSSN.Data.ToString();
            }

            set
            {
                // A non-empty SSN locks the box so the student can't be changed; null or empty
                // enables it again.
                this.gEditBoxButtonSSN.Data = value;
                this.gEditBoxButtonSSN.Enabled = string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Gets the sort order: SSN or LastName.
        /// </summary>
        public string SortOrder
        {
            // Empty when nothing is selected; the same rule holds for Address and Email.
            get { return this.gComboBoxSort.SelectedValue == null ? string.Empty : this.gComboBoxSort.SelectedValue.ToString(); }
        }

        /// <summary>
        /// Gets the address printed: Local or Permanent.
        /// </summary>
        public string Address
        {
            get { return this.gComboBoxAddress.SelectedValue == null ? string.Empty : this.gComboBoxAddress.SelectedValue.ToString(); }
        }

        /// <summary>
        /// Gets the sender's e-mail address chosen for e-mailed letters.
        /// </summary>
        public string Email
        {
            get { return this.gComboBoxEmail.SelectedValue == null ? string.Empty : this.gComboBoxEmail.SelectedValue.ToString(); }
        }

        /// <summary>
        /// Gets a value indicating whether the letters leave out their heading.
        /// </summary>
        public bool ExcludeHeading
        {
            get { return this.checkBoxExcludeHeading.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the letters print the school's own text.
        /// </summary>
        public bool PrintUDText
        {
            get { return this.checkBoxPrintUDText.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the letters leave out the signature.
        /// </summary>
        public bool ExcludeSignature
        {
            get { return this.checkBoxExcludeSignature.Checked; }
        }

        /// <summary>
        /// Gets a value indicating whether the letters leave out the student's SSN.
        /// </summary>
        public bool ExcludeSSN
        {
            get { return this.checkBoxExcludeSSN.Checked; }
        }

        /// <summary>
        /// Gets the date the documents were added, to print only those; null for all.
        /// </summary>
        public object DocumentAddDate
        {
            get
            {
                // Reads the raw box value once, before the null, DBNull and blank tests.
                object date = this.gEditBoxDocumentAddDate.Data;
                // Null, DBNull or blank text gives null (all documents); otherwise the value is
                // converted and its time dropped, so a value with a time of day comes back at
                // midnight of that day.
                return date == null || DBNull.Value.Equals(date) || string.IsNullOrWhiteSpace(date.ToString()) ? null : (object)Convert.ToDateTime(date).Date;
            }
        }

        /// <summary>
        /// Shows or hides the choice of the sender's e-mail address.
        /// </summary>
        /// <param name="show">True when the letters are e-mailed.</param>
        public void ShowEmail(bool show)
        {
            this.labelEmail.Visible = show;
            this.gComboBoxEmail.Visible = show;
        }

        /// <summary>
        /// Shows the options of one student or of several.
        /// </summary>
        /// <param name="panel">Single or multiple.</param>
        public void ShowPanel(ShowPanelType panel)
        {
            // Single shows Panel1 and collapses Panel2; Multiple does the reverse, so exactly one
            // of the two panels is visible.
            bool single = panel == ShowPanelType.Single;
            this.splitContainer1.Panel1Collapsed = !single;
            this.splitContainer1.Panel2Collapsed = single;
        }

        /// <summary>
        /// Checks the options: the SSN of a single student must be on file, and e-mailed letters need a sender.
        /// </summary>
        /// <returns>True if the options are valid.</returns>
        public bool IsValid()
        {
            // A visible Panel1 means single mode; in multiple mode the SSN checks are skipped.
            if (!this.splitContainer1.Panel1Collapsed)
            {
                if (string.IsNullOrEmpty(this.SSN))
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                    this.gEditBoxButtonSSN.Focus();
                    return false;
                }

                // The SSN must exist as SSNORIG in tbl_A_Demographic; ExecuteScalar returns null
                // when no row matches.
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "select [SSNORIG] from tbl_A_Demographic Where [SSNORIG] = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.SSN));
                        object found = cmd.ExecuteScalar();
                        if (found == null || DBNull.Value.Equals(found))
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                            this.gEditBoxButtonSSN.Focus();
                            return false;
                        }
                    }
                }
            }

            // A sender is required only while the e-mail combo is visible, that is, after
            // ShowEmail(true).
            if (this.gComboBoxEmail.Visible && string.IsNullOrEmpty(this.Email))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                this.gComboBoxEmail.Focus();
                return false;
            }

            return true;
        }

        private void GEditBoxButtonSSN_ButtonClicked(object sender, EventArgs e)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "select DISTINCT tbl_A_Demographic.[SSNORIG], [NAMEL], [NAMEF] from tbl_A_Demographic inner join tbl_A_DocTracking on tbl_A_Demographic.SSNORIG = tbl_A_DocTracking.SSNORIG where tbl_A_DocTracking.DOCSTATUS in ('I', 'N')";
                    DataTable dataTable = new DataTable("tbl_A_Demographic");
                    dataTable.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dataTable, "B", new string[] { "tbl_A_Demographic" });

                    dataTable.Columns["SSNORIG"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dataTable.Columns["NAMEL"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dataTable.Columns["NAMEF"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);
                    // ToTable copies the rows in the view's sort order, so the browse form lists
                    // them by SSNORIG.
                    dataTable.DefaultView.Sort = "SSNORIG";

                    using (FrmBrowse frmBrowse = new FrmBrowse(dataTable.DefaultView.ToTable(), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("B.F.SSNORIG"))))
                    {
                        // Cancelling or selecting no row leaves the box unchanged; Data is set
                        // directly, not through SSN, so the box stays enabled.
                        if (frmBrowse.ShowDialog() == DialogResult.OK && frmBrowse.SelectedRow != null)
                        {
                            this.gEditBoxButtonSSN.Data = frmBrowse.SelectedRow["SSNORIG"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// splitContainer1 is added last, so it docks at the top first (34 high), and
        /// tableLayoutPanel3 fills the rest. That table has seven auto-sized rows plus a final 100%
        /// row that absorbs spare height. The check boxes span all three columns, and only
        /// PrintUDText starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.gEditBoxButtonSSN = new GEditBoxButton();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.label2 = new Label();
            this.gComboBoxSort = new GComboBox();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.label3 = new Label();
            this.gEditBoxDocumentAddDate = new GEditBox();
            this.label4 = new Label();
            this.gComboBoxAddress = new GComboBox();
            this.labelEmail = new Label();
            this.gComboBoxEmail = new GComboBox();
            this.checkBoxExcludeHeading = new CheckBox();
            this.checkBoxPrintUDText = new CheckBox();
            this.checkBoxExcludeSignature = new CheckBox();
            this.checkBoxExcludeSSN = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Top;
            this.splitContainer1.Height = 34;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonSSN, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Name = "label1";
            this.label1.Text = "*.L.EnterSSN[: -R]";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gEditBoxButtonSSN
            // 
            this.gEditBoxButtonSSN.Dock = DockStyle.Fill;
            this.gEditBoxButtonSSN.Name = "gEditBoxButtonSSN";
            this.gEditBoxButtonSSN.Required = true;
            this.gEditBoxButtonSSN.TabIndex = 1;
            this.gEditBoxButtonSSN.Tag = "B.F.SSNORIG[:]";
            this.gEditBoxButtonSSN.ButtonClicked += new EventHandler<EventArgs>(this.GEditBoxButtonSSN_ButtonClicked);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.gComboBoxSort, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Name = "label2";
            this.label2.Text = "*.L.Sort_SSN_LastName[:]";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gComboBoxSort
            // 
            this.gComboBoxSort.Dock = DockStyle.Fill;
            this.gComboBoxSort.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxSort.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxSort.Name = "gComboBoxSort";
            this.gComboBoxSort.TabIndex = 1;
            this.gComboBoxSort.Tag = "*.L.Sort_SSN_LastName";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.gEditBoxDocumentAddDate, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.label4, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.gComboBoxAddress, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.labelEmail, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.gComboBoxEmail, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.checkBoxExcludeHeading, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.checkBoxPrintUDText, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.checkBoxExcludeSignature, 0, 5);
            this.tableLayoutPanel3.Controls.Add(this.checkBoxExcludeSSN, 0, 6);
            this.tableLayoutPanel3.SetColumnSpan(this.checkBoxExcludeHeading, 3);
            this.tableLayoutPanel3.SetColumnSpan(this.checkBoxPrintUDText, 3);
            this.tableLayoutPanel3.SetColumnSpan(this.checkBoxExcludeSignature, 3);
            this.tableLayoutPanel3.SetColumnSpan(this.checkBoxExcludeSSN, 3);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 8;
            for (int row = 0; row < 7; row++)
            {
                this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
            }
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = DockStyle.Fill;
            this.label3.Name = "label3";
            this.label3.Text = "*.F.DOCTRACKINGDOCADDDATE[:]";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gEditBoxDocumentAddDate
            // 
            this.gEditBoxDocumentAddDate.Dock = DockStyle.Fill;
            this.gEditBoxDocumentAddDate.Name = "gEditBoxDocumentAddDate";
            this.gEditBoxDocumentAddDate.TabIndex = 0;
            this.gEditBoxDocumentAddDate.Tag = "*.F.DOCTRACKINGDOCADDDATE";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = DockStyle.Fill;
            this.label4.Name = "label4";
            this.label4.Text = "B.L.LetterAddress[:]";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gComboBoxAddress
            // 
            this.gComboBoxAddress.Dock = DockStyle.Fill;
            this.gComboBoxAddress.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxAddress.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxAddress.Name = "gComboBoxAddress";
            this.gComboBoxAddress.TabIndex = 1;
            this.gComboBoxAddress.Tag = "B.L.LetterAddress";
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Dock = DockStyle.Fill;
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Text = "*.L.EmailAddress[:]";
            this.labelEmail.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gComboBoxEmail
            // 
            this.gComboBoxEmail.Dock = DockStyle.Fill;
            this.gComboBoxEmail.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxEmail.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxEmail.Name = "gComboBoxEmail";
            this.gComboBoxEmail.TabIndex = 2;
            this.gComboBoxEmail.Tag = "*.L.EmailAddress";
            // 
            // checkBoxExcludeHeading
            // 
            this.checkBoxExcludeHeading.AutoSize = true;
            this.checkBoxExcludeHeading.Name = "checkBoxExcludeHeading";
            this.checkBoxExcludeHeading.TabIndex = 3;
            this.checkBoxExcludeHeading.Text = "B.L.ExcludeHeading";
            // 
            // checkBoxPrintUDText
            // 
            this.checkBoxPrintUDText.AutoSize = true;
            this.checkBoxPrintUDText.Checked = true;
            this.checkBoxPrintUDText.Name = "checkBoxPrintUDText";
            this.checkBoxPrintUDText.TabIndex = 4;
            this.checkBoxPrintUDText.Text = "B.L.PrintUDText";
            // 
            // checkBoxExcludeSignature
            // 
            this.checkBoxExcludeSignature.AutoSize = true;
            this.checkBoxExcludeSignature.Name = "checkBoxExcludeSignature";
            this.checkBoxExcludeSignature.TabIndex = 5;
            this.checkBoxExcludeSignature.Text = "B.L.ExcludeSignature";
            // 
            // checkBoxExcludeSSN
            // 
            this.checkBoxExcludeSSN.AutoSize = true;
            this.checkBoxExcludeSSN.Name = "checkBoxExcludeSSN";
            this.checkBoxExcludeSSN.TabIndex = 6;
            this.checkBoxExcludeSSN.Text = "B.L.ExcludeSSN";
            // 
            // DocumentTrackingLetterUI
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel3);
            this.Controls.Add(this.splitContainer1);
            this.Name = "DocumentTrackingLetterUI";
            this.Size = new Size(506, 240);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
