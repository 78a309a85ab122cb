namespace DradaVia.ED.Gov.Global.Reports
{
    partial class ListDocTrackingByStudentUI
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 元件設計工具產生的程式碼

        /// <summary> 
        /// 此為設計工具支援所需的方法 - 請勿使
        /// 用程式碼編輯器修改此方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gEditBoxButtonSSN = new GEditBoxButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.gComboBox1 = new GComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.gComboBoxDocStatus = new GComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "*.L.EnterSSN[: -R]";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(237, 177);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // gEditBoxButtonSSN
            // 
            this.gEditBoxButtonSSN.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gEditBoxButtonSSN.DecimalPlaces = 0;
            this.gEditBoxButtonSSN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gEditBoxButtonSSN.EndDate = null;
            this.gEditBoxButtonSSN.Location = new System.Drawing.Point(102, 3);
            this.gEditBoxButtonSSN.Mask = "";
            this.gEditBoxButtonSSN.MaximumValue = null;
            this.gEditBoxButtonSSN.MinimumValue = null;
            this.gEditBoxButtonSSN.Name = "gEditBoxButtonSSN";
            this.gEditBoxButtonSSN.Required = true;
            this.gEditBoxButtonSSN.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gEditBoxButtonSSN.Size = new System.Drawing.Size(94, 20);
            this.gEditBoxButtonSSN.StartDate = null;
            this.gEditBoxButtonSSN.TabIndex = 1;
            this.gEditBoxButtonSSN.Tag = "B.F.SSNORIG[:]";
            this.gEditBoxButtonSSN.ButtonClicked += new System.EventHandler<System.EventArgs>(this.GEditBoxButtonSSN_ButtonClicked);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.Size = new System.Drawing.Size(506, 177);
            this.splitContainer1.SplitterDistance = 237;
            this.splitContainer1.TabIndex = 4;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.gComboBox1, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.label4, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.gComboBoxDocStatus, 1, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(265, 177);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(133, 27);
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
            this.gComboBox1.Location = new System.Drawing.Point(142, 3);
            this.gComboBox1.Max = 0;
            this.gComboBox1.MaxDropDownItems = 5;
            this.gComboBox1.Min = 0;
            this.gComboBox1.Name = "gComboBox1";
            this.gComboBox1.Pad = 0;
            this.gComboBox1.Required = false;
            this.gComboBox1.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gComboBox1.Size = new System.Drawing.Size(121, 21);
            this.gComboBox1.TabIndex = 1;
            this.gComboBox1.Tag = "*.L.Sort_SSN_LastName";
            this.gComboBox1.ToolTipMember = "";
            this.gComboBox1.Zero = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 27);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(133, 27);
            this.label4.TabIndex = 3;
            this.label4.Tag = "*.F.DOCTRACKINGDOCSTATUS[:]";
            this.label4.Text = "B.F.DocStatus";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gComboBoxDocStatus
            // 
            this.gComboBoxDocStatus.BackColor = System.Drawing.SystemColors.Window;
            this.gComboBoxDocStatus.Changed = false;
            this.gComboBoxDocStatus.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.gComboBoxDocStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gComboBoxDocStatus.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.gComboBoxDocStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gComboBoxDocStatus.FormattingEnabled = true;
            this.gComboBoxDocStatus.Increment = 0;
            this.gComboBoxDocStatus.InitialValue = null;
            this.gComboBoxDocStatus.IsAllState = false;
            this.gComboBoxDocStatus.IsDirty = false;
            this.gComboBoxDocStatus.IsIncremental = false;
            this.gComboBoxDocStatus.IsState = false;
            this.gComboBoxDocStatus.IsYesNo = false;
            this.gComboBoxDocStatus.Location = new System.Drawing.Point(142, 30);
            this.gComboBoxDocStatus.Max = 0;
            this.gComboBoxDocStatus.MaxDropDownItems = 5;
            this.gComboBoxDocStatus.Min = 0;
            this.gComboBoxDocStatus.Name = "gComboBoxDocStatus";
            this.gComboBoxDocStatus.Pad = 0;
            this.gComboBoxDocStatus.Required = false;
            this.gComboBoxDocStatus.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.gComboBoxDocStatus.Size = new System.Drawing.Size(121, 21);
            this.gComboBoxDocStatus.TabIndex = 4;
            this.gComboBoxDocStatus.Tag = "*.F.DOCTRACKINGDOCSTATUS";
            this.gComboBoxDocStatus.ToolTipMember = "";
            this.gComboBoxDocStatus.Zero = false;
            // 
            // ListDocTrackingByStudentUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ListDocTrackingByStudentUI";
            this.Size = new System.Drawing.Size(506, 177);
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

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private GEditBoxButton gEditBoxButtonSSN;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label label2;
        private GComboBox gComboBox1;
        private System.Windows.Forms.Label label4;
        private GComboBox gComboBoxDocStatus;
    }
}
