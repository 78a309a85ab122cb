namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
    partial class FrmListChangesView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridViewListChanges = new System.Windows.Forms.DataGridView();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Highlighted = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Corrected = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AssumedValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.textBoxCorrected2 = new System.Windows.Forms.TextBox();
            this.textBoxCorrected3 = new System.Windows.Forms.TextBox();
            this.textBoxCorrected1 = new System.Windows.Forms.TextBox();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewListChanges)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewListChanges, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(736, 537);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // dataGridViewListChanges
            // 
            this.dataGridViewListChanges.AllowUserToAddRows = false;
            this.dataGridViewListChanges.AllowUserToDeleteRows = false;
            this.dataGridViewListChanges.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewListChanges.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewListChanges.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Description,
            this.Highlighted,
            this.Corrected,
            this.AssumedValue});
            this.dataGridViewListChanges.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewListChanges.Name = "dataGridViewListChanges";
            this.dataGridViewListChanges.ReadOnly = true;
            this.dataGridViewListChanges.Size = new System.Drawing.Size(730, 434);
            this.dataGridViewListChanges.TabIndex = 0;
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Description.HeaderText = "*.L.Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            this.Description.Width = 101;
            // 
            // Highlighted
            // 
            this.Highlighted.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Highlighted.HeaderText = "A.L.Highlighted";
            this.Highlighted.Name = "Highlighted";
            this.Highlighted.ReadOnly = true;
            this.Highlighted.Width = 104;
            // 
            // Corrected
            // 
            this.Corrected.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Corrected.HeaderText = "A.L.Corrected";
            this.Corrected.Name = "Corrected";
            this.Corrected.ReadOnly = true;
            this.Corrected.Width = 97;
            // 
            // AssumedValue
            // 
            this.AssumedValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.AssumedValue.HeaderText = "A.L.AssumedValue";
            this.AssumedValue.Name = "AssumedValue";
            this.AssumedValue.ReadOnly = true;
            this.AssumedValue.Width = 121;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.buttonClose, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 443);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(730, 91);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonClose.Location = new System.Drawing.Point(315, 60);
            this.buttonClose.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 28);
            this.buttonClose.TabIndex = 6;
            this.buttonClose.Tag = "*.L.CloseButton";
            this.buttonClose.Text = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // textBoxCorrected2
            // 
            this.textBoxCorrected2.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxCorrected2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxCorrected2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCorrected2.Location = new System.Drawing.Point(140, 3);
            this.textBoxCorrected2.Name = "textBoxCorrected2";
            this.textBoxCorrected2.ReadOnly = true;
            this.textBoxCorrected2.Size = new System.Drawing.Size(131, 13);
            this.textBoxCorrected2.TabIndex = 1;
            this.textBoxCorrected2.Text = "A.L.Corrected(1)";
            // 
            // textBoxCorrected3
            // 
            this.textBoxCorrected3.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxCorrected3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxCorrected3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCorrected3.Location = new System.Drawing.Point(140, 28);
            this.textBoxCorrected3.Name = "textBoxCorrected3";
            this.textBoxCorrected3.ReadOnly = true;
            this.textBoxCorrected3.Size = new System.Drawing.Size(131, 13);
            this.textBoxCorrected3.TabIndex = 2;
            this.textBoxCorrected3.Text = "A.L.Corrected(2)";
            // 
            // textBoxCorrected1
            // 
            this.textBoxCorrected1.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxCorrected1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxCorrected1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCorrected1.Location = new System.Drawing.Point(3, 3);
            this.textBoxCorrected1.Name = "textBoxCorrected1";
            this.textBoxCorrected1.ReadOnly = true;
            this.textBoxCorrected1.Size = new System.Drawing.Size(131, 13);
            this.textBoxCorrected1.TabIndex = 0;
            this.textBoxCorrected1.Text = "A.L.Corrected[:]";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn1.HeaderText = "*.L.Description";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn2.HeaderText = "A.L.Highlighted";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn3.HeaderText = "A.L.Corrected";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn4.HeaderText = "A.L.AssumedValue";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel3, 3);
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.textBoxCorrected2, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.textBoxCorrected1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.textBoxCorrected3, 1, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(724, 51);
            this.tableLayoutPanel3.TabIndex = 7;
            // 
            // FrmListChangesView
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(736, 537);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "FrmListChangesView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FrmListChangesView";
            this.Load += new System.EventHandler(this.FrmListChangesView_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FrmListChangesView_HelpRequested);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewListChanges)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.DataGridView dataGridViewListChanges;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.DataGridViewTextBoxColumn Highlighted;
        private System.Windows.Forms.DataGridViewTextBoxColumn Corrected;
        private System.Windows.Forms.DataGridViewTextBoxColumn AssumedValue;
        private System.Windows.Forms.TextBox textBoxCorrected2;
        private System.Windows.Forms.TextBox textBoxCorrected3;
        private System.Windows.Forms.TextBox textBoxCorrected1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    }
}
