/*
 * Offers the Packaging module's user-defined file formats in one list for the record layout
 * report. The constructor binds the list to the rows of tbl_A_UserLayout whose SYSTEM is the
 * module's identity code, showing code and title and keeping the code as the value. FormatCode
 * reads the choice, and IsValid requires one.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    /// <summary>
    /// User interface for the record layout report: the user-defined file format of the Packaging module to describe.
    /// </summary>
    public class RLUserDefinedFormatUI : UserControl
    {
        /// <summary>
        /// Creates the user interface with the module's formats to choose from
        /// </summary>
        public RLUserDefinedFormatUI()
        {
            InitializeComponent();

            // Set before DataSource so the first binding already uses the Display and Value
            // columns.
            gComboBoxFormat.DisplayMember = "Display";
            gComboBoxFormat.ValueMember = "Value";
            gComboBoxFormat.DataSource = LoadFormats();

            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }

        /// <summary>
        /// Code of the format chosen
        /// </summary>
        public string FormatCode
        {
            // Empty when nothing is selected, e.g. when the module has no formats.
            get { return gComboBoxFormat.SelectedValue != null ? gComboBoxFormat.SelectedValue.ToString() : string.Empty; }
        }

        /// <summary>
        /// Returns True when a format is chosen
        /// </summary>
        public bool IsValid()
        {
            // An empty code shows the entry-required message and focuses the list.
            if (string.IsNullOrEmpty(FormatCode))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                gComboBoxFormat.Focus();
                return false;
            }

            return true;
        }

        private static DataTable LoadFormats()
        {
            DataTable formats = new DataTable("tbl_A_UserLayout");
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Display joins code and title, so CODE A1 with TITLE Loans reads A1 - Loans;
                    // rows come in code order.
                    cmd.CommandText = "SELECT [CODE] AS [Value], [CODE] + ' - ' + [TITLE] AS [Display], [TITLE] AS [Tooltip] FROM tbl_A_UserLayout WHERE [SYSTEM] = ? ORDER BY [CODE]";
                    // The single ? is filled with the module's identity code.
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", PackagingModule.Instance.IdentityCode));
                    formats.Load(cmd.ExecuteReader());
                }
            }

            return formats;
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelFormat;
        private GComboBox gComboBoxFormat;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            labelFormat = new Label();
            gComboBoxFormat = new GComboBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelFormat, 0, 0);
            tableLayoutPanel1.Controls.Add(gComboBoxFormat, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(314, 120);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelFormat
            // 
            labelFormat.AutoSize = true;
            labelFormat.Dock = DockStyle.Fill;
            labelFormat.Margin = new Padding(3);
            labelFormat.Name = "labelFormat";
            labelFormat.TabIndex = 0;
            labelFormat.Text = "*.F.FORMAT_CODE[:]";
            labelFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxFormat
            // 
            gComboBoxFormat.Dock = DockStyle.Top;
            gComboBoxFormat.DrawMode = DrawMode.OwnerDrawFixed;
            gComboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            gComboBoxFormat.Name = "gComboBoxFormat";
            gComboBoxFormat.TabIndex = 1;
            gComboBoxFormat.Tag = "*.F.FORMAT_CODE";
            // 
            // RLUserDefinedFormatUI
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "RLUserDefinedFormatUI";
            Size = new System.Drawing.Size(314, 120);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
