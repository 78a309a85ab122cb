namespace DradaVia.ED.Gov.Packaging.Reports {
    
    
    public partial class PackagingRecordUI {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.gEditBoxButtonSSN = new DradaVia.ED.Gov.GEditBoxButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.gComboBox1 = new DradaVia.ED.Gov.GComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonSSN, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(314, 260);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(4, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 35);
            this.label1.TabIndex = 0;
            this.label1.Text = "*.L.EnterSSN[: -R]";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gEditBoxButtonSSN
            // 
            this.gEditBoxButtonSSN.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gEditBoxButtonSSN.DecimalPlaces = 0;
            this.gEditBoxButtonSSN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gEditBoxButtonSSN.EndDate = null;
            this.gEditBoxButtonSSN.Location = new System.Drawing.Point(135, 5);
            this.gEditBoxButtonSSN.Margin = new System.Windows.Forms.Padding(5);
            this.gEditBoxButtonSSN.Mask = "";
            this.gEditBoxButtonSSN.MaximumValue = null;
            this.gEditBoxButtonSSN.MinimumValue = null;
            this.gEditBoxButtonSSN.Name = "gEditBoxButtonSSN";
            this.gEditBoxButtonSSN.Required = true;
            this.gEditBoxButtonSSN.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gEditBoxButtonSSN.Size = new System.Drawing.Size(125, 25);
            this.gEditBoxButtonSSN.StartDate = null;
            this.gEditBoxButtonSSN.TabIndex = 1;
            this.gEditBoxButtonSSN.Tag = "B.F.SSNORIG[:]";
            this.gEditBoxButtonSSN.ButtonClicked += new System.EventHandler<System.EventArgs>(this.GEditBoxButtonSSN_ButtonClicked);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.Size = new System.Drawing.Size(671, 260);
            this.splitContainer1.SplitterDistance = 314;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 3;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.gComboBox1, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(352, 260);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(4, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(163, 31);
            this.label2.TabIndex = 0;
            this.label2.Text = "*.L.Sort_SSN_LastName[:]";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBox1
            // 
            this.gComboBox1.BackColor = System.Drawing.SystemColors.Window;
            this.gComboBox1.Changed = false;
            this.gComboBox1.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gComboBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gComboBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.gComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gComboBox1.FormattingEnabled = true;
            this.gComboBox1.Increment = 0;
            this.gComboBox1.InitialValue = null;
            this.gComboBox1.IsAllState = false;
            this.gComboBox1.IsDirty = false;
            this.gComboBox1.IsIncremental = false;
            this.gComboBox1.IsState = false;
            this.gComboBox1.IsYesNo = false;
            this.gComboBox1.Location = new System.Drawing.Point(175, 4);
            this.gComboBox1.Margin = new System.Windows.Forms.Padding(4);
            this.gComboBox1.Max = 0;
            this.gComboBox1.MaxDropDownItems = 5;
            this.gComboBox1.Min = 0;
            this.gComboBox1.Name = "gComboBox1";
            this.gComboBox1.Pad = 0;
            this.gComboBox1.Required = false;
            this.gComboBox1.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gComboBox1.Size = new System.Drawing.Size(160, 23);
            this.gComboBox1.TabIndex = 1;
            this.gComboBox1.Tag = "*.L.Sort_SSN_LastName";
            this.gComboBox1.ToolTipMember = "";
            this.gComboBox1.Zero = false;
            // 
            // PackagingRecordUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "PackagingRecordUI";
            this.Size = new System.Drawing.Size(671, 260);
            this.Load += new System.EventHandler(this.PackagingRecordUI_Load);
            this.Leave += new System.EventHandler(this.PackagingRecordUI_Leave);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private DradaVia.ED.Gov.GEditBoxButton gEditBoxButtonSSN;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label label2;
        private DradaVia.ED.Gov.GComboBox gComboBox1;
    }
}
