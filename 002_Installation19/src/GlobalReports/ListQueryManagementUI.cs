/*
 * A user control whose single drop-down list chooses a module; its owner reads the choice through
 * QuerySystem and calls IsValid before using it. The controls are built first, then InitAllFields
 * runs over the finished control tree.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Options of the query list: the module whose saved queries are listed, or all modules.
    /// </summary>
    public class ListQueryManagementUI : UserControl
    {
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private GComboBox gComboBoxQuerySystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListQueryManagementUI"/> class.
        /// </summary>
        public ListQueryManagementUI()
        {
            this.InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, true);
        }

        /// <summary>
        /// Gets the identity code of the module whose queries are listed; empty for all modules.
        /// </summary>
        public string QuerySystem
        {
            // With no selection, SelectedValue is null and the property returns an empty string
            // instead of throwing.
            get { return this.gComboBoxQuerySystem.SelectedValue == null ? string.Empty : this.gComboBoxQuerySystem.SelectedValue.ToString(); }
        }

        /// <summary>
        /// Checks the options: a choice of module (or all) must be made.
        /// </summary>
        /// <returns>True if the options are valid.</returns>
        public bool IsValid()
        {
            // The list is DropDownList style, so nothing can be typed in; an index of -1 is the
            // only "no choice" case.
            if (this.gComboBoxQuerySystem.SelectedIndex < 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                this.gComboBoxQuerySystem.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The label sits in an auto-sized column and the list in a fixed 220-pixel column.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.gComboBoxQuerySystem = new GComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxQuerySystem, 1, 0);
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
            this.label1.Text = "B.L.QuerySystem[:]";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gComboBoxQuerySystem
            // 
            this.gComboBoxQuerySystem.Dock = DockStyle.Fill;
            this.gComboBoxQuerySystem.DrawMode = DrawMode.OwnerDrawFixed;
            this.gComboBoxQuerySystem.DropDownStyle = ComboBoxStyle.DropDownList;
            this.gComboBoxQuerySystem.Name = "gComboBoxQuerySystem";
            this.gComboBoxQuerySystem.TabIndex = 1;
            this.gComboBoxQuerySystem.Tag = "B.L.QuerySystem";
            // 
            // ListQueryManagementUI
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ListQueryManagementUI";
            this.Size = new Size(506, 120);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
