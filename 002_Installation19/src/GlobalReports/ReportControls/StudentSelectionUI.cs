/*
 * Shows the report options in one of two panels of a split container: panel 1 holds an SSN box
 * with a browse button for one student, and panel 2 holds a sort-order combo box for several.
 * ShowPanel collapses one panel and shows the other, and the constructor starts on panel 1.
 * IsValid checks only panel 1: the SSN must be given and found in tbl_A_Demographic. Setting a
 * non-empty SSN also locks the box.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Options of a report printed per student: the SSN of one student, or the sort order of several.
    /// </summary>
    public class StudentSelectionUI : UserControl
    {
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private GEditBoxButton gEditBoxButtonSSN;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label2;
        private GComboBox gComboBox1;

        /// <summary>
        /// Initializes a new instance of the <see cref="StudentSelectionUI"/> class.
        /// </summary>
        public StudentSelectionUI()
        {
            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, true);
            // Starts in one-student mode, so panel 1 shows and panel 2 is collapsed.
            this.ShowPanel(1);
        }

        /// <summary>
        /// Gets or sets the SSN of the student; an SSN set before the options show can't be changed.
        /// </summary>
        public string SSN
        {
            get
            {
                // A null Data becomes an empty string, so callers can test with IsNullOrEmpty
                // instead of checking for null.
                return this.gEditBoxButtonSSN.Data == null ? string.Empty : this.gEditBoxButtonSSN.Data.ToString();
            }

            set
            {
                this.gEditBoxButtonSSN.Data = value;
                // A null or empty value re-enables the box so the user can type one; any non-empty
                // value disables it.
                this.gEditBoxButtonSSN.Enabled = string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Gets the sort order: SSN or LastName.
        /// </summary>
        public string SortOrder
        {
            // With nothing selected this returns an empty string, not null.
            get { return this.gComboBox1.SelectedValue == null ? string.Empty : this.gComboBox1.SelectedValue.ToString(); }
        }

        /// <summary>
        /// Shows the options of one student (1) or of several (2).
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void ShowPanel(int panel)
        {
            // Any value other than 1 shows panel 2, so ShowPanel(0) behaves like ShowPanel(2).
            this.splitContainer1.Panel1Collapsed = panel != 1;
            this.splitContainer1.Panel2Collapsed = panel == 1;
        }

        /// <summary>
        /// Checks the options: the SSN of one student must be given and on file.
        /// </summary>
        /// <returns>True if the options are valid.</returns>
        public bool IsValid()
        {
            // A collapsed panel 1 means several students are chosen, and the sort order needs no
            // check.
            if (this.splitContainer1.Panel1Collapsed)
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.SSN))
            {
                // Focus returns to the SSN box so the user can correct it right after the message.
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                this.gEditBoxButtonSSN.Focus();
                return false;
            }

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The SSN goes in as a parameter for the positional placeholder, not as text
                    // joined into the query.
                    cmd.CommandText = "select [SSNORIG] from tbl_A_Demographic Where [SSNORIG] = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.SSN));
                    object found = cmd.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches; DBNull is also treated as not
                    // found.
                    if (found == null || DBNull.Value.Equals(found))
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK, MessageBoxIcon.None);
                        this.gEditBoxButtonSSN.Focus();
                        return false;
                    }
                }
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
                    // The browse list holds every student, sorted by SSN when it is copied into a
                    // table for the browse form.
                    cmd.CommandText = "select [SSNORIG], [NAMEL], [NAMEF] from tbl_A_Demographic";
                    DataTable dataTable = new DataTable("tbl_A_Demographic");
                    dataTable.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dataTable, "B", new string[] { "tbl_A_Demographic" });

                    dataTable.Columns["SSNORIG"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dataTable.Columns["NAMEL"].AutoSizeMode(DataGridViewAutoSizeColumnMode.AllCells);
                    dataTable.Columns["NAMEF"].AutoSizeMode(DataGridViewAutoSizeColumnMode.Fill);
                    dataTable.DefaultView.Sort = "SSNORIG";

                    using (FrmBrowse frmBrowse = new FrmBrowse(dataTable.DefaultView.ToTable(), string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON(1)"), ApplicationObjects.DataDictionary.GetText("B.F.SSNORIG"))))
                    {
                        // Cancelling, or confirming with no row selected, leaves the current SSN
                        // unchanged.
                        if (frmBrowse.ShowDialog() == DialogResult.OK && frmBrowse.SelectedRow != null)
                        {
                            // Writing Data directly leaves Enabled unchanged, unlike the SSN
                            // setter, so the box stays editable.
                            this.gEditBoxButtonSSN.Data = frmBrowse.SelectedRow["SSNORIG"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both panels use the same grid: a label sized to its text, a 130-pixel field, and a last
        /// column that takes the remaining width.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.gEditBoxButtonSSN = new GEditBoxButton();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.label2 = new Label();
            this.gComboBox1 = new GComboBox();
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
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
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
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
            this.tableLayoutPanel2.Controls.Add(this.gComboBox1, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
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
            // gComboBox1
            // 
            this.gComboBox1.Dock = DockStyle.Fill;
            this.gComboBox1.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBox1.Name = "gComboBox1";
            this.gComboBox1.TabIndex = 1;
            this.gComboBox1.Tag = "*.L.Sort_SSN_LastName";
            // 
            // StudentSelectionUI
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "StudentSelectionUI";
            this.Size = new Size(506, 120);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
