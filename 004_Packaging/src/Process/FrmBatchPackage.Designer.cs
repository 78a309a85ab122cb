namespace DradaVia.ED.Gov.Packaging.Process
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class FrmBatchPackage
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private GroupBox groupBox1;
		private TableLayoutPanel tableLayoutPanel2;
		private Label label1;
		private GEditBoxButton editFrom;
		private Label label2;
		private GEditBoxButton editTo;
		private DataGridView dataGridView1;
		private CheckBox includeHand;
		private CheckBox includeManual;
		private Button selectionCriteria;
		private TableLayoutPanel tableLayoutPanel3;
		private Button buttonOK;
		private Button buttonCancel;
		private Button buttonHelp;
		private DataGridViewGComboBoxColumn Column1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.groupBox1 = new GroupBox();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.label1 = new Label();
			this.editFrom = new GEditBoxButton();
			this.label2 = new Label();
			this.editTo = new GEditBoxButton();
			this.dataGridView1 = new DataGridView();
			this.includeHand = new CheckBox();
			this.includeManual = new CheckBox();
			this.selectionCriteria = new Button();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.buttonHelp = new Button();
			this.Column1 = new DataGridViewGComboBoxColumn();
			this.tableLayoutPanel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.tableLayoutPanel3.SuspendLayout();
			this.SuspendLayout();

			// tableLayoutPanel1
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.dataGridView1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.includeHand, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.includeManual, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.selectionCriteria, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 5);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(443, 377);
			this.tableLayoutPanel1.TabIndex = 0;

			// groupBox1
			this.groupBox1.Controls.Add(this.tableLayoutPanel2);
			this.groupBox1.Dock = DockStyle.Fill;
			this.groupBox1.Location = new Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(437, 52);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Tag = "P.L.PriorityDateRange";
			this.groupBox1.Text = "#Priority Date Range#";

			// tableLayoutPanel2
			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.editFrom, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.label2, 2, 0);
			this.tableLayoutPanel2.Controls.Add(this.editTo, 3, 0);
			this.tableLayoutPanel2.Dock = DockStyle.Fill;
			this.tableLayoutPanel2.Location = new Point(3, 18);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new Size(431, 31);
			this.tableLayoutPanel2.TabIndex = 0;

			// label1
			this.label1.AutoSize = true;
			this.label1.Dock = DockStyle.Fill;
			this.label1.Location = new Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(64, 31);
			this.label1.TabIndex = 0;
			this.label1.Tag = "*.F.FromDate[:]";
			this.label1.Text = "#FROM#";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;

			// editFrom
			this.editFrom.Button = GEditBoxButton.ButtonTypes.Calendar;
			this.editFrom.ChangedColor = Color.FromArgb(0, 255, 255);
			this.editFrom.DecimalPlaces = 0;
			this.editFrom.Dock = DockStyle.Fill;
			this.editFrom.EndDate = null;
			this.editFrom.Location = new Point(74, 4);
			this.editFrom.Margin = new Padding(4);
			this.editFrom.Mask = "99/99/9999";
			this.editFrom.MaximumValue = null;
			this.editFrom.MinimumValue = null;
			this.editFrom.Name = "editFrom";
			this.editFrom.RequiredColor = Color.FromArgb(255, 255, 128);
			this.editFrom.Size = new Size(147, 23);
			this.editFrom.StartDate = null;
			this.editFrom.TabIndex = 1;

			// label2
			this.label2.AutoSize = true;
			this.label2.Dock = DockStyle.Fill;
			this.label2.Location = new Point(228, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(44, 31);
			this.label2.TabIndex = 2;
			this.label2.Tag = "*.F.ToDate[:]";
			this.label2.Text = "#TO#";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;

			// editTo
			this.editTo.Button = GEditBoxButton.ButtonTypes.Calendar;
			this.editTo.ChangedColor = Color.FromArgb(0, 255, 255);
			this.editTo.DecimalPlaces = 0;
			this.editTo.Dock = DockStyle.Fill;
			this.editTo.EndDate = null;
			this.editTo.Location = new Point(279, 4);
			this.editTo.Margin = new Padding(4);
			this.editTo.Mask = "99/99/9999";
			this.editTo.MaximumValue = null;
			this.editTo.MinimumValue = null;
			this.editTo.Name = "editTo";
			this.editTo.RequiredColor = Color.FromArgb(255, 255, 128);
			this.editTo.Size = new Size(148, 23);
			this.editTo.StartDate = null;
			this.editTo.TabIndex = 3;

			// dataGridView1
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.Column1 });
			this.dataGridView1.Dock = DockStyle.Fill;
			this.dataGridView1.Location = new Point(3, 61);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowTemplate.Height = 24;
			this.dataGridView1.Size = new Size(437, 185);
			this.dataGridView1.TabIndex = 1;

			// includeHand
			this.includeHand.AutoSize = true;
			this.includeHand.Location = new Point(3, 252);
			this.includeHand.Name = "includeHand";
			this.includeHand.Size = new Size(253, 21);
			this.includeHand.TabIndex = 2;
			this.includeHand.Tag = "P.L.IncludeHandPackagedStudents";
			this.includeHand.Text = "#Include Hand Packaged Records#";
			this.includeHand.UseVisualStyleBackColor = true;

			// includeManual
			this.includeManual.AutoSize = true;
			this.includeManual.Location = new Point(3, 279);
			this.includeManual.Name = "includeManual";
			this.includeManual.Size = new Size(337, 21);
			this.includeManual.TabIndex = 3;
			this.includeManual.Tag = "P.L.IncludeManualPackagedStudents";
			this.includeManual.Text = "#Include Manually Adjusted Packaging Records#";
			this.includeManual.UseVisualStyleBackColor = true;

			// selectionCriteria
			this.selectionCriteria.AutoSize = true;
			this.selectionCriteria.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.selectionCriteria.Location = new Point(3, 306);
			this.selectionCriteria.MinimumSize = new Size(100, 28);
			this.selectionCriteria.Name = "selectionCriteria";
			this.selectionCriteria.Size = new Size(141, 28);
			this.selectionCriteria.TabIndex = 4;
			this.selectionCriteria.Tag = "*.L.SELECTIONCRITERIABUTTON[...]";
			this.selectionCriteria.Text = "#Selection Criteria#";
			this.selectionCriteria.UseVisualStyleBackColor = true;
			this.selectionCriteria.Click += new System.EventHandler(this.SelectionCriteria_Click);

			// tableLayoutPanel3
			this.tableLayoutPanel3.ColumnCount = 5;
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel3.Controls.Add(this.buttonOK, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.buttonCancel, 2, 0);
			this.tableLayoutPanel3.Controls.Add(this.buttonHelp, 3, 0);
			this.tableLayoutPanel3.Dock = DockStyle.Fill;
			this.tableLayoutPanel3.Location = new Point(3, 340);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel3.Size = new Size(437, 34);
			this.tableLayoutPanel3.TabIndex = 5;

			// buttonOK
			this.buttonOK.AutoSize = true;
			this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.buttonOK.Dock = DockStyle.Fill;
			this.buttonOK.Location = new Point(62, 3);
			this.buttonOK.MinimumSize = new Size(100, 28);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(100, 28);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Tag = "*.L.OKBUTTON";
			this.buttonOK.Text = "#OK#";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.OK_Click);

			// buttonCancel
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Dock = DockStyle.Fill;
			this.buttonCancel.Location = new Point(168, 3);
			this.buttonCancel.MinimumSize = new Size(100, 28);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(100, 28);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Tag = "*.L.CANCELBUTTON";
			this.buttonCancel.Text = "#Cancel#";
			this.buttonCancel.UseVisualStyleBackColor = true;

			// buttonHelp
			this.buttonHelp.AutoSize = true;
			this.buttonHelp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.buttonHelp.Dock = DockStyle.Fill;
			this.buttonHelp.Location = new Point(274, 3);
			this.buttonHelp.MinimumSize = new Size(100, 28);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new Size(100, 28);
			this.buttonHelp.TabIndex = 2;
			this.buttonHelp.Tag = "*.L.HELPBUTTON";
			this.buttonHelp.Text = "#Help#";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.HelpButton_Click);

			// Column1
			this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.Column1.Changed = false;
			this.Column1.ChangedColor = Color.FromArgb(0, 255, 255);
			this.Column1.DataPropertyName = "SortField";
			this.Column1.DataSource = null;
			this.Column1.DisplayMember = null;
			this.Column1.HeaderText = "*.L.SortBy";
			this.Column1.Increment = 0;
			this.Column1.IsIncremental = false;
			this.Column1.IsYesNo = false;
			this.Column1.Max = 0;
			this.Column1.MaxDropDownItems = 8;
			this.Column1.Min = 0;
			this.Column1.Name = "Column1";
			this.Column1.Pad = 0;
			this.Column1.Required = false;
			this.Column1.RequiredColor = Color.FromArgb(255, 255, 128);
			this.Column1.Sorted = false;
			this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.Column1.ToolTipMember = null;
			this.Column1.ValueMember = null;
			this.Column1.Zero = false;

			// FrmBatchPackage
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(443, 377);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmBatchPackage";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "FrmBatchPackage";
			this.HelpRequested += new HelpEventHandler(this.FrmBatchPackage_HelpRequested);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
