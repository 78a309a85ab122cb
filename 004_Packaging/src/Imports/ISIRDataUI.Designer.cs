namespace DradaVia.ED.Gov.Packaging.Imports
{
  partial class ISIRDataUI
  {
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
	  if (disposing && (components != null))
	  {
		components.Dispose();
	  }
	  base.Dispose(disposing);
	}

	#region Component Designer generated code

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
    {
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.checkBoxAddBudget = new System.Windows.Forms.CheckBox();
      this.checkBoxPrintList = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.gEditBoxButtonAYP = new DradaVia.ED.Gov.GEditBoxButton();
      this.buttonSelectionCriteria = new System.Windows.Forms.Button();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 4;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.checkBoxAddBudget, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.checkBoxPrintList, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonAYP, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.buttonSelectionCriteria, 2, 3);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 5;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(388, 137);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // checkBoxAddBudget
      // 
      this.checkBoxAddBudget.AutoSize = true;
      this.checkBoxAddBudget.Checked = true;
      this.checkBoxAddBudget.CheckState = System.Windows.Forms.CheckState.Checked;
      this.tableLayoutPanel1.SetColumnSpan(this.checkBoxAddBudget, 3);
      this.checkBoxAddBudget.Dock = System.Windows.Forms.DockStyle.Fill;
      this.checkBoxAddBudget.Location = new System.Drawing.Point(3, 3);
      this.checkBoxAddBudget.Name = "checkBoxAddBudget";
      this.checkBoxAddBudget.Padding = new System.Windows.Forms.Padding(3);
      this.checkBoxAddBudget.Size = new System.Drawing.Size(299, 23);
      this.checkBoxAddBudget.TabIndex = 0;
      this.checkBoxAddBudget.Text = "P.L.AddBudgets";
      this.checkBoxAddBudget.UseVisualStyleBackColor = true;
      // 
      // checkBoxPrintList
      // 
      this.checkBoxPrintList.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.checkBoxPrintList, 3);
      this.checkBoxPrintList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.checkBoxPrintList.Location = new System.Drawing.Point(3, 32);
      this.checkBoxPrintList.Name = "checkBoxPrintList";
      this.checkBoxPrintList.Padding = new System.Windows.Forms.Padding(3);
      this.checkBoxPrintList.Size = new System.Drawing.Size(299, 23);
      this.checkBoxPrintList.TabIndex = 1;
      this.checkBoxPrintList.Text = "P.L.ImportPrintList";
      this.checkBoxPrintList.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.label1.Location = new System.Drawing.Point(3, 58);
      this.label1.Name = "label1";
      this.label1.Padding = new System.Windows.Forms.Padding(3);
      this.label1.Size = new System.Drawing.Size(92, 35);
      this.label1.TabIndex = 2;
      this.label1.Text = "P.F.AYPCODE[:]";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // gEditBoxButtonAYP
      // 
      this.gEditBoxButtonAYP.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
      this.gEditBoxButtonAYP.DecimalPlaces = 0;
      this.gEditBoxButtonAYP.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gEditBoxButtonAYP.EndDate = new System.Nullable<System.DateTime>();
      this.gEditBoxButtonAYP.Location = new System.Drawing.Point(102, 62);
      this.gEditBoxButtonAYP.Margin = new System.Windows.Forms.Padding(4);
      this.gEditBoxButtonAYP.Mask = "";
      this.gEditBoxButtonAYP.MaximumValue = null;
      this.gEditBoxButtonAYP.MinimumValue = null;
      this.gEditBoxButtonAYP.Name = "gEditBoxButtonAYP";
      this.gEditBoxButtonAYP.Padding = new System.Windows.Forms.Padding(3);
      this.gEditBoxButtonAYP.Required = true;
      this.gEditBoxButtonAYP.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
      this.gEditBoxButtonAYP.Size = new System.Drawing.Size(83, 27);
      this.gEditBoxButtonAYP.StartDate = new System.Nullable<System.DateTime>();
      this.gEditBoxButtonAYP.TabIndex = 3;
      this.gEditBoxButtonAYP.Tag = "P.F.AYPCODE";
      this.gEditBoxButtonAYP.ButtonClicked += new System.EventHandler<System.EventArgs>(this.GEditBoxButtonAYP_ButtonClicked);
      // 
      // buttonSelectionCriteria
      // 
      this.buttonSelectionCriteria.AutoSize = true;
      this.buttonSelectionCriteria.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.buttonSelectionCriteria.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonSelectionCriteria.Location = new System.Drawing.Point(192, 96);
      this.buttonSelectionCriteria.MinimumSize = new System.Drawing.Size(100, 28);
      this.buttonSelectionCriteria.Name = "buttonSelectionCriteria";
      this.buttonSelectionCriteria.Size = new System.Drawing.Size(110, 28);
      this.buttonSelectionCriteria.TabIndex = 4;
      this.buttonSelectionCriteria.Tag = "*.L.SELECTIONCRITERIABUTTON[...]";
      this.buttonSelectionCriteria.Text = "#Selection Criteria#";
      this.buttonSelectionCriteria.UseVisualStyleBackColor = true;
      this.buttonSelectionCriteria.Click += new System.EventHandler(this.ButtonSelectionCriteria_Click);
      // 
      // ISIRDataUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "ISIRDataUI";
      this.Size = new System.Drawing.Size(388, 137);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);

    }

	#endregion

	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	public GEditBoxButton gEditBoxButtonAYP;
	public System.Windows.Forms.CheckBox checkBoxAddBudget;
	public System.Windows.Forms.CheckBox checkBoxPrintList;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Button buttonSelectionCriteria;
  }
}
