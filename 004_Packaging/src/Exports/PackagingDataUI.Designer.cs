
namespace DradaVia.ED.Gov.Packaging.Exports
{
	partial class PackagingDataUI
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.comboboxExportExternal = new GComboBox();
			this.comboboxSelectDelimiter = new GComboBox();
			this.labelCustomDelimiter = new System.Windows.Forms.Label();
			this.editboxCustomDelimiter = new GEditBox();
			this.editboxFormatCode = new GEditBoxButton();
			this.buttonSelectionCriteria = new System.Windows.Forms.Button();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Dock = System.Windows.Forms.DockStyle.Fill;
			label1.Location = new System.Drawing.Point(2, 0);
			label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(156, 25);
			label1.TabIndex = 0;
			label1.Text = "P.L.EXPEXTERNALExpOpt[:]";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Dock = System.Windows.Forms.DockStyle.Fill;
			label2.Location = new System.Drawing.Point(2, 25);
			label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(156, 25);
			label2.TabIndex = 2;
			label2.Text = "*.L.SELECT_DELIMITER[:]";
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Dock = System.Windows.Forms.DockStyle.Fill;
			label4.Location = new System.Drawing.Point(2, 74);
			label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(156, 34);
			label4.TabIndex = 6;
			label4.Text = "*.F.FORMAT_CODE[: -R]";
			label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.comboboxExportExternal, 1, 0);
			this.tableLayoutPanel1.Controls.Add(label2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.comboboxSelectDelimiter, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelCustomDelimiter, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.editboxCustomDelimiter, 1, 2);
			this.tableLayoutPanel1.Controls.Add(label4, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.editboxFormatCode, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.buttonSelectionCriteria, 2, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(580, 110);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// comboboxExportExternal
			// 
			this.comboboxExportExternal.BackColor = System.Drawing.SystemColors.Window;
			this.comboboxExportExternal.Changed = false;
			this.comboboxExportExternal.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
			this.comboboxExportExternal.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboboxExportExternal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboboxExportExternal.FormattingEnabled = true;
			this.comboboxExportExternal.Increment = 0;
			this.comboboxExportExternal.InitialValue = null;
			this.comboboxExportExternal.IsAllState = false;
			this.comboboxExportExternal.IsDirty = false;
			this.comboboxExportExternal.IsIncremental = false;
			this.comboboxExportExternal.IsState = false;
			this.comboboxExportExternal.IsYesNo = false;
			this.comboboxExportExternal.Location = new System.Drawing.Point(162, 2);
			this.comboboxExportExternal.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.comboboxExportExternal.Max = 0;
			this.comboboxExportExternal.MaxDropDownItems = 5;
			this.comboboxExportExternal.Min = 0;
			this.comboboxExportExternal.Name = "comboboxExportExternal";
			this.comboboxExportExternal.Pad = 0;
			this.comboboxExportExternal.Required = false;
			this.comboboxExportExternal.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
			this.comboboxExportExternal.Size = new System.Drawing.Size(75, 21);
			this.comboboxExportExternal.TabIndex = 1;
			this.comboboxExportExternal.Tag = "P.L.EXPEXTERNALExpOpt";
			this.comboboxExportExternal.ToolTipMember = "";
			this.comboboxExportExternal.Zero = false;
			// 
			// comboboxSelectDelimiter
			// 
			this.comboboxSelectDelimiter.BackColor = System.Drawing.SystemColors.Window;
			this.comboboxSelectDelimiter.Changed = false;
			this.comboboxSelectDelimiter.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
			this.tableLayoutPanel1.SetColumnSpan(this.comboboxSelectDelimiter, 2);
			this.comboboxSelectDelimiter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.comboboxSelectDelimiter.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboboxSelectDelimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboboxSelectDelimiter.FormattingEnabled = true;
			this.comboboxSelectDelimiter.Increment = 0;
			this.comboboxSelectDelimiter.InitialValue = null;
			this.comboboxSelectDelimiter.IsAllState = false;
			this.comboboxSelectDelimiter.IsDirty = false;
			this.comboboxSelectDelimiter.IsIncremental = false;
			this.comboboxSelectDelimiter.IsState = false;
			this.comboboxSelectDelimiter.IsYesNo = false;
			this.comboboxSelectDelimiter.Location = new System.Drawing.Point(162, 27);
			this.comboboxSelectDelimiter.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.comboboxSelectDelimiter.Max = 0;
			this.comboboxSelectDelimiter.MaxDropDownItems = 5;
			this.comboboxSelectDelimiter.Min = 0;
			this.comboboxSelectDelimiter.Name = "comboboxSelectDelimiter";
			this.comboboxSelectDelimiter.Pad = 0;
			this.comboboxSelectDelimiter.Required = false;
			this.comboboxSelectDelimiter.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
			this.comboboxSelectDelimiter.Size = new System.Drawing.Size(416, 21);
			this.comboboxSelectDelimiter.TabIndex = 3;
			this.comboboxSelectDelimiter.Tag = "*.L.SELECT_DELIMITER";
			this.comboboxSelectDelimiter.ToolTipMember = "";
			this.comboboxSelectDelimiter.Zero = false;
			this.comboboxSelectDelimiter.SelectedIndexChanged += new System.EventHandler(this.SelectDelimiter_SelectedIndexChanged);
			// 
			// labelCustomDelimiter
			// 
			this.labelCustomDelimiter.AutoSize = true;
			this.labelCustomDelimiter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelCustomDelimiter.Location = new System.Drawing.Point(2, 50);
			this.labelCustomDelimiter.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelCustomDelimiter.Name = "labelCustomDelimiter";
			this.labelCustomDelimiter.Size = new System.Drawing.Size(156, 24);
			this.labelCustomDelimiter.TabIndex = 4;
			this.labelCustomDelimiter.Text = "*.L.CUSTOM_DELIMITER[: -R]";
			this.labelCustomDelimiter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelCustomDelimiter.Visible = false;
			// 
			// editboxCustomDelimiter
			// 
			this.editboxCustomDelimiter.BackColor = System.Drawing.Color.FromArgb(255, 255, 128);
			this.editboxCustomDelimiter.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
			this.editboxCustomDelimiter.DecimalPlaces = 0;
			this.editboxCustomDelimiter.EndDate = null;
			this.editboxCustomDelimiter.Location = new System.Drawing.Point(162, 52);
			this.editboxCustomDelimiter.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.editboxCustomDelimiter.MaximumValue = null;
			this.editboxCustomDelimiter.MinimumValue = null;
			this.editboxCustomDelimiter.Name = "editboxCustomDelimiter";
			this.editboxCustomDelimiter.NegativeColor = System.Drawing.Color.Red;
			this.editboxCustomDelimiter.PositiveColor = System.Drawing.SystemColors.WindowText;
			this.editboxCustomDelimiter.Required = true;
			this.editboxCustomDelimiter.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
			this.editboxCustomDelimiter.Size = new System.Drawing.Size(75, 20);
			this.editboxCustomDelimiter.StartDate = null;
			this.editboxCustomDelimiter.TabIndex = 5;
			this.editboxCustomDelimiter.Tag = "*.L.CUSTOM_DELIMITER";
			this.editboxCustomDelimiter.Visible = false;
			// 
			// editboxFormatCode
			// 
			this.editboxFormatCode.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
			this.editboxFormatCode.DecimalPlaces = 0;
			this.editboxFormatCode.EndDate = null;
			this.editboxFormatCode.Location = new System.Drawing.Point(163, 77);
			this.editboxFormatCode.Mask = "";
			this.editboxFormatCode.MaximumValue = null;
			this.editboxFormatCode.MinimumValue = null;
			this.editboxFormatCode.Name = "editboxFormatCode";
			this.editboxFormatCode.Required = true;
			this.editboxFormatCode.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
			this.editboxFormatCode.Size = new System.Drawing.Size(74, 20);
			this.editboxFormatCode.StartDate = null;
			this.editboxFormatCode.TabIndex = 7;
			this.editboxFormatCode.Tag = "*.F.FORMAT_CODE";
			this.editboxFormatCode.ButtonClicked += new System.EventHandler<System.EventArgs>(this.FormatCode_ButtonClicked);
			// 
			// buttonSelectionCriteria
			// 
			this.buttonSelectionCriteria.AutoSize = true;
			this.buttonSelectionCriteria.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonSelectionCriteria.Dock = System.Windows.Forms.DockStyle.Right;
			this.buttonSelectionCriteria.Location = new System.Drawing.Point(374, 77);
			this.buttonSelectionCriteria.MinimumSize = new System.Drawing.Size(100, 28);
			this.buttonSelectionCriteria.Name = "buttonSelectionCriteria";
			this.buttonSelectionCriteria.Size = new System.Drawing.Size(203, 28);
			this.buttonSelectionCriteria.TabIndex = 8;
			this.buttonSelectionCriteria.Text = "*.L.SELECTIONCRITERIABUTTON[...]";
			this.buttonSelectionCriteria.UseVisualStyleBackColor = true;
			this.buttonSelectionCriteria.Click += new System.EventHandler(this.SelectionCriteria_Click);
			// 
			// PackagingDataUI
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.MinimumSize = new System.Drawing.Size(382, 110);
			this.Name = "PackagingDataUI";
			this.Size = new System.Drawing.Size(580, 110);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private GComboBox comboboxExportExternal;
		private GComboBox comboboxSelectDelimiter;
		private System.Windows.Forms.Label labelCustomDelimiter;
		private GEditBox editboxCustomDelimiter;
		private GEditBoxButton editboxFormatCode;
		private System.Windows.Forms.Button buttonSelectionCriteria;
	}
}
