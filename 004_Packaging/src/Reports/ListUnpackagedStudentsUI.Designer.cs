namespace DradaVia.ED.Gov.Packaging.Reports {
    partial class ListUnpackagedStudentsUI {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelSortOrder = new System.Windows.Forms.Label();
            this.gComboBoxSortOrder = new GComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelSortOrder, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gComboBoxSortOrder, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(274, 180);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelSortOrder
            // 
            this.labelSortOrder.AutoSize = true;
            this.labelSortOrder.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelSortOrder.Location = new System.Drawing.Point(3, 3);
            this.labelSortOrder.Margin = new System.Windows.Forms.Padding(3);
            this.labelSortOrder.Name = "labelSortOrder";
            this.labelSortOrder.Size = new System.Drawing.Size(147, 13);
            this.labelSortOrder.TabIndex = 0;
            this.labelSortOrder.Text = "P.L.SortOrderLPkgStudents[:]";
            this.labelSortOrder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxSortOrder
            // 
            this.gComboBoxSortOrder.BackColor = System.Drawing.SystemColors.Window;
            this.gComboBoxSortOrder.Changed = false;
            this.gComboBoxSortOrder.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
            this.gComboBoxSortOrder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gComboBoxSortOrder.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.gComboBoxSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gComboBoxSortOrder.FormattingEnabled = true;
            this.gComboBoxSortOrder.Increment = 0;
            this.gComboBoxSortOrder.InitialValue = null;
            this.gComboBoxSortOrder.IsAllState = false;
            this.gComboBoxSortOrder.IsDirty = false;
            this.gComboBoxSortOrder.IsIncremental = false;
            this.gComboBoxSortOrder.IsState = false;
            this.gComboBoxSortOrder.IsYesNo = false;
            this.gComboBoxSortOrder.Location = new System.Drawing.Point(156, 3);
            this.gComboBoxSortOrder.Max = 0;
            this.gComboBoxSortOrder.MaxDropDownItems = 5;
            this.gComboBoxSortOrder.Min = 0;
            this.gComboBoxSortOrder.Name = "gComboBoxSortOrder";
            this.gComboBoxSortOrder.Pad = 0;
            this.gComboBoxSortOrder.Required = false;
            this.gComboBoxSortOrder.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
            this.gComboBoxSortOrder.Size = new System.Drawing.Size(121, 21);
            this.gComboBoxSortOrder.TabIndex = 1;
            this.gComboBoxSortOrder.Tag = "P.L.SortOrderLPkgStudents";
            this.gComboBoxSortOrder.ToolTipMember = "";
            this.gComboBoxSortOrder.Zero = false;
            // 
            // ListUnpackagedStudentsUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ListUnpackagedStudentsUI";
            this.Size = new System.Drawing.Size(274, 180);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelSortOrder;
        private GComboBox gComboBoxSortOrder;
    }
}
