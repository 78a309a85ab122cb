namespace DradaVia.ED.Gov.Packaging
{
	partial class FrmPackagingBrowse
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageStudent = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.buttonDocument = new System.Windows.Forms.Button();
			this.buttonBudget = new System.Windows.Forms.Button();
			this.buttonTerm = new System.Windows.Forms.Button();
			this.gdbGridPackagingBrowseStudent = new GDBGrid();
			this.buttonFund = new System.Windows.Forms.Button();
			this.tabPageFundMaintenance = new System.Windows.Forms.TabPage();
			this.gdbGridPackagingBrowseFund = new GDBGrid();
			this.tabPageAwardedFundsByTerm = new System.Windows.Forms.TabPage();
			this.gdbGridPackagingBrowseAwardedFunds = new GDBGrid();
			this.tabPageQueryFields = new System.Windows.Forms.TabPage();
			this.gdbGridPackagingBrowseQueryFields = new GDBGrid();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPageStudent.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseStudent)).BeginInit();
			this.tabPageFundMaintenance.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseFund)).BeginInit();
			this.tabPageAwardedFundsByTerm.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseAwardedFunds)).BeginInit();
			this.tabPageQueryFields.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseQueryFields)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 4;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.buttonClose, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.buttonHelp, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(636, 393);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// buttonClose
			// 
			this.buttonClose.AutoSize = true;
			this.buttonClose.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonClose.Location = new System.Drawing.Point(212, 362);
			this.buttonClose.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(100, 28);
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "*.L.CloseButton";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.AutoSize = true;
			this.buttonHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonHelp.Location = new System.Drawing.Point(318, 362);
			this.buttonHelp.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(106, 28);
			this.buttonHelp.TabIndex = 2;
			this.buttonHelp.Text = "*.L.HELPBUTTON";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 6;
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 4);
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.tabControl1, 0, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(630, 353);
			this.tableLayoutPanel2.TabIndex = 0;
			// 
			// tabControl1
			// 
			this.tableLayoutPanel2.SetColumnSpan(this.tabControl1, 6);
			this.tabControl1.Controls.Add(this.tabPageStudent);
			this.tabControl1.Controls.Add(this.tabPageFundMaintenance);
			this.tabControl1.Controls.Add(this.tabPageAwardedFundsByTerm);
			this.tabControl1.Controls.Add(this.tabPageQueryFields);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(3, 3);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(624, 347);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl1_SelectedIndexChanged);
			// 
			// tabPageStudent
			// 
			this.tabPageStudent.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageStudent.Controls.Add(this.tableLayoutPanel3);
			this.tabPageStudent.Location = new System.Drawing.Point(4, 22);
			this.tabPageStudent.Name = "tabPageStudent";
			this.tabPageStudent.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageStudent.Size = new System.Drawing.Size(616, 321);
			this.tabPageStudent.TabIndex = 0;
			this.tabPageStudent.Text = "*.L.STUDENT";
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.BackColor = System.Drawing.SystemColors.Menu;
			this.tableLayoutPanel3.ColumnCount = 6;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Controls.Add(this.buttonDocument, 4, 1);
			this.tableLayoutPanel3.Controls.Add(this.buttonBudget, 3, 1);
			this.tableLayoutPanel3.Controls.Add(this.buttonTerm, 1, 1);
			this.tableLayoutPanel3.Controls.Add(this.gdbGridPackagingBrowseStudent, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.buttonFund, 2, 1);
			this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 2;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel3.Size = new System.Drawing.Size(610, 315);
			this.tableLayoutPanel3.TabIndex = 0;
			// 
			// buttonDocument
			// 
			this.buttonDocument.AutoSize = true;
			this.buttonDocument.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonDocument.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonDocument.Location = new System.Drawing.Point(442, 284);
			this.buttonDocument.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonDocument.Name = "buttonDocument";
			this.buttonDocument.Size = new System.Drawing.Size(168, 28);
			this.buttonDocument.TabIndex = 4;
			this.buttonDocument.Text = "P.L.PKGBROWSEDOCUMENT";
			this.buttonDocument.UseVisualStyleBackColor = true;
			this.buttonDocument.Click += new System.EventHandler(this.ButtonDocument_Click);
			// 
			// buttonBudget
			// 
			this.buttonBudget.AutoSize = true;
			this.buttonBudget.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonBudget.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonBudget.Location = new System.Drawing.Point(285, 284);
			this.buttonBudget.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonBudget.Name = "buttonBudget";
			this.buttonBudget.Size = new System.Drawing.Size(151, 28);
			this.buttonBudget.TabIndex = 3;
			this.buttonBudget.Text = "P.L.PKGBROWSEBUDGET";
			this.buttonBudget.UseVisualStyleBackColor = true;
			this.buttonBudget.Click += new System.EventHandler(this.ButtonBudget_Click);
			// 
			// buttonTerm
			// 
			this.buttonTerm.AutoSize = true;
			this.buttonTerm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonTerm.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonTerm.Location = new System.Drawing.Point(0, 284);
			this.buttonTerm.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonTerm.Name = "buttonTerm";
			this.buttonTerm.Size = new System.Drawing.Size(137, 28);
			this.buttonTerm.TabIndex = 1;
			this.buttonTerm.Text = "P.L.PKGBROWSETERM";
			this.buttonTerm.UseVisualStyleBackColor = true;
			this.buttonTerm.Click += new System.EventHandler(this.ButtonTerm_Click);
			// 
			// gdbGridPackagingBrowseStudent
			// 
			this.gdbGridPackagingBrowseStudent.AllowUserToAddRows = false;
			this.gdbGridPackagingBrowseStudent.AllowUserToDeleteRows = false;
			this.gdbGridPackagingBrowseStudent.AllowUserToOrderColumns = true;
			this.gdbGridPackagingBrowseStudent.AutoGenerateColumns = false;
			this.gdbGridPackagingBrowseStudent.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.gdbGridPackagingBrowseStudent.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.gdbGridPackagingBrowseStudent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.tableLayoutPanel3.SetColumnSpan(this.gdbGridPackagingBrowseStudent, 6);
			this.gdbGridPackagingBrowseStudent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdbGridPackagingBrowseStudent.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.gdbGridPackagingBrowseStudent.Location = new System.Drawing.Point(3, 3);
			this.gdbGridPackagingBrowseStudent.Name = "gdbGridPackagingBrowseStudent";
			this.gdbGridPackagingBrowseStudent.ReadOnly = true;
			this.gdbGridPackagingBrowseStudent.RowTemplate.Height = 24;
			this.gdbGridPackagingBrowseStudent.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.gdbGridPackagingBrowseStudent.Size = new System.Drawing.Size(604, 275);
			this.gdbGridPackagingBrowseStudent.TabIndex = 0;
			// 
			// buttonFund
			// 
			this.buttonFund.AutoSize = true;
			this.buttonFund.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonFund.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonFund.Location = new System.Drawing.Point(143, 284);
			this.buttonFund.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonFund.Name = "buttonFund";
			this.buttonFund.Size = new System.Drawing.Size(136, 28);
			this.buttonFund.TabIndex = 2;
			this.buttonFund.Text = "P.L.PKGBROWSEFUND";
			this.buttonFund.UseVisualStyleBackColor = true;
			this.buttonFund.Click += new System.EventHandler(this.ButtonFund_Click);
			// 
			// tabPageFundMaintenance
			// 
			this.tabPageFundMaintenance.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageFundMaintenance.Controls.Add(this.gdbGridPackagingBrowseFund);
			this.tabPageFundMaintenance.Location = new System.Drawing.Point(4, 22);
			this.tabPageFundMaintenance.Name = "tabPageFundMaintenance";
			this.tabPageFundMaintenance.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageFundMaintenance.Size = new System.Drawing.Size(616, 321);
			this.tabPageFundMaintenance.TabIndex = 1;
			this.tabPageFundMaintenance.Text = "P.L.FUNDMAINTENANCE";
			// 
			// gdbGridPackagingBrowseFund
			// 
			this.gdbGridPackagingBrowseFund.AllowUserToAddRows = false;
			this.gdbGridPackagingBrowseFund.AllowUserToDeleteRows = false;
			this.gdbGridPackagingBrowseFund.AllowUserToOrderColumns = true;
			this.gdbGridPackagingBrowseFund.AutoGenerateColumns = false;
			this.gdbGridPackagingBrowseFund.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.gdbGridPackagingBrowseFund.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.gdbGridPackagingBrowseFund.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gdbGridPackagingBrowseFund.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdbGridPackagingBrowseFund.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.gdbGridPackagingBrowseFund.Location = new System.Drawing.Point(3, 3);
			this.gdbGridPackagingBrowseFund.Name = "gdbGridPackagingBrowseFund";
			this.gdbGridPackagingBrowseFund.ReadOnly = true;
			this.gdbGridPackagingBrowseFund.RowTemplate.Height = 24;
			this.gdbGridPackagingBrowseFund.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.gdbGridPackagingBrowseFund.Size = new System.Drawing.Size(610, 315);
			this.gdbGridPackagingBrowseFund.TabIndex = 0;
			// 
			// tabPageAwardedFundsByTerm
			// 
			this.tabPageAwardedFundsByTerm.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageAwardedFundsByTerm.Controls.Add(this.gdbGridPackagingBrowseAwardedFunds);
			this.tabPageAwardedFundsByTerm.Location = new System.Drawing.Point(4, 22);
			this.tabPageAwardedFundsByTerm.Name = "tabPageAwardedFundsByTerm";
			this.tabPageAwardedFundsByTerm.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageAwardedFundsByTerm.Size = new System.Drawing.Size(616, 321);
			this.tabPageAwardedFundsByTerm.TabIndex = 2;
			this.tabPageAwardedFundsByTerm.Text = "P.L.AWARDEDFUNDS";
			// 
			// gdbGridPackagingBrowseAwardedFunds
			// 
			this.gdbGridPackagingBrowseAwardedFunds.AllowUserToAddRows = false;
			this.gdbGridPackagingBrowseAwardedFunds.AllowUserToDeleteRows = false;
			this.gdbGridPackagingBrowseAwardedFunds.AllowUserToOrderColumns = true;
			this.gdbGridPackagingBrowseAwardedFunds.AutoGenerateColumns = false;
			this.gdbGridPackagingBrowseAwardedFunds.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.gdbGridPackagingBrowseAwardedFunds.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.gdbGridPackagingBrowseAwardedFunds.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gdbGridPackagingBrowseAwardedFunds.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdbGridPackagingBrowseAwardedFunds.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.gdbGridPackagingBrowseAwardedFunds.Location = new System.Drawing.Point(3, 3);
			this.gdbGridPackagingBrowseAwardedFunds.Name = "gdbGridPackagingBrowseAwardedFunds";
			this.gdbGridPackagingBrowseAwardedFunds.ReadOnly = true;
			this.gdbGridPackagingBrowseAwardedFunds.RowTemplate.Height = 24;
			this.gdbGridPackagingBrowseAwardedFunds.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.gdbGridPackagingBrowseAwardedFunds.Size = new System.Drawing.Size(610, 315);
			this.gdbGridPackagingBrowseAwardedFunds.TabIndex = 0;
			// 
			// tabPageQueryFields
			// 
			this.tabPageQueryFields.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageQueryFields.Controls.Add(this.gdbGridPackagingBrowseQueryFields);
			this.tabPageQueryFields.Location = new System.Drawing.Point(4, 22);
			this.tabPageQueryFields.Name = "tabPageQueryFields";
			this.tabPageQueryFields.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageQueryFields.Size = new System.Drawing.Size(616, 321);
			this.tabPageQueryFields.TabIndex = 3;
			this.tabPageQueryFields.Text = "*.L.QueryFields";
			// 
			// gdbGridPackagingBrowseQueryFields
			// 
			this.gdbGridPackagingBrowseQueryFields.AllowUserToAddRows = false;
			this.gdbGridPackagingBrowseQueryFields.AllowUserToDeleteRows = false;
			this.gdbGridPackagingBrowseQueryFields.AllowUserToOrderColumns = true;
			this.gdbGridPackagingBrowseQueryFields.AutoGenerateColumns = false;
			this.gdbGridPackagingBrowseQueryFields.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.gdbGridPackagingBrowseQueryFields.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.gdbGridPackagingBrowseQueryFields.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gdbGridPackagingBrowseQueryFields.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gdbGridPackagingBrowseQueryFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.gdbGridPackagingBrowseQueryFields.Location = new System.Drawing.Point(3, 3);
			this.gdbGridPackagingBrowseQueryFields.Name = "gdbGridPackagingBrowseQueryFields";
			this.gdbGridPackagingBrowseQueryFields.ReadOnly = true;
			this.gdbGridPackagingBrowseQueryFields.RowTemplate.Height = 24;
			this.gdbGridPackagingBrowseQueryFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.gdbGridPackagingBrowseQueryFields.Size = new System.Drawing.Size(610, 315);
			this.gdbGridPackagingBrowseQueryFields.TabIndex = 0;
			// 
			// FrmPackagingBrowse
			// 
			this.AcceptButton = this.buttonClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(636, 393);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MinimumSize = new System.Drawing.Size(365, 253);
			this.Name = "FrmPackagingBrowse";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "*.L.BROWSEPACKAGINGMENU(1)";
			this.Load += new System.EventHandler(this.FrmPackagingBrowse_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPageStudent.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseStudent)).EndInit();
			this.tabPageFundMaintenance.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseFund)).EndInit();
			this.tabPageAwardedFundsByTerm.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseAwardedFunds)).EndInit();
			this.tabPageQueryFields.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gdbGridPackagingBrowseQueryFields)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button buttonTerm;
		private System.Windows.Forms.Button buttonFund;
		private System.Windows.Forms.Button buttonBudget;
		private System.Windows.Forms.Button buttonDocument;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageStudent;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private GDBGrid gdbGridPackagingBrowseStudent;
		private System.Windows.Forms.TabPage tabPageFundMaintenance;
		private GDBGrid gdbGridPackagingBrowseFund;
		private System.Windows.Forms.TabPage tabPageAwardedFundsByTerm;
		private GDBGrid gdbGridPackagingBrowseAwardedFunds;
		private System.Windows.Forms.TabPage tabPageQueryFields;
		private GDBGrid gdbGridPackagingBrowseQueryFields;
	}
}
