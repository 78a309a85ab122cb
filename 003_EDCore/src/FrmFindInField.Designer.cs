namespace DradaVia.ED.Gov
{
    partial class FrmFindInField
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxFindWhat = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonDown = new System.Windows.Forms.RadioButton();
            this.radioButtonUp = new System.Windows.Forms.RadioButton();
            this.buttonFindFirst = new System.Windows.Forms.Button();
            this.buttonFindNext = new System.Windows.Forms.Button();
            this.buttonFilter = new System.Windows.Forms.Button();
            this.buttonAllRecords = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gComboBox1 = new GComboBox();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "*.L.FindWhat[:]";
            // 
            // textBoxFindWhat
            // 
            this.textBoxFindWhat.Location = new System.Drawing.Point(96, 6);
            this.textBoxFindWhat.Name = "textBoxFindWhat";
            this.textBoxFindWhat.Size = new System.Drawing.Size(130, 20);
            this.textBoxFindWhat.TabIndex = 1;
            this.textBoxFindWhat.Tag = "*.L.FindWhat";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "*.L.FindWhere[:]";
            // 
            // groupBox1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox1, 2);
            this.groupBox1.Controls.Add(this.radioButtonDown);
            this.groupBox1.Controls.Add(this.radioButtonUp);
            this.groupBox1.Location = new System.Drawing.Point(6, 74);
            this.groupBox1.Name = "groupBox1";
            this.tableLayoutPanel1.SetRowSpan(this.groupBox1, 4);
            this.groupBox1.Size = new System.Drawing.Size(200, 100);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "*.L.Direction";
            // 
            // radioButtonDown
            // 
            this.radioButtonDown.AutoSize = true;
            this.radioButtonDown.Location = new System.Drawing.Point(54, 61);
            this.radioButtonDown.Name = "radioButtonDown";
            this.radioButtonDown.Size = new System.Drawing.Size(111, 17);
            this.radioButtonDown.TabIndex = 1;
            this.radioButtonDown.TabStop = true;
            this.radioButtonDown.Text = "*.L.DirectionDown";
            this.radioButtonDown.UseVisualStyleBackColor = true;
            // 
            // radioButtonUp
            // 
            this.radioButtonUp.AutoSize = true;
            this.radioButtonUp.Location = new System.Drawing.Point(55, 32);
            this.radioButtonUp.Name = "radioButtonUp";
            this.radioButtonUp.Size = new System.Drawing.Size(97, 17);
            this.radioButtonUp.TabIndex = 0;
            this.radioButtonUp.TabStop = true;
            this.radioButtonUp.Text = "*.L.DirectionUp";
            this.radioButtonUp.UseVisualStyleBackColor = true;
            // 
            // buttonFindFirst
            // 
            this.buttonFindFirst.AutoSize = true;
            this.buttonFindFirst.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFindFirst.Location = new System.Drawing.Point(234, 6);
            this.buttonFindFirst.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonFindFirst.Name = "buttonFindFirst";
            this.buttonFindFirst.Size = new System.Drawing.Size(100, 28);
            this.buttonFindFirst.TabIndex = 5;
            this.buttonFindFirst.Text = "*.L.FindFirst";
            this.buttonFindFirst.UseVisualStyleBackColor = true;
            this.buttonFindFirst.Click += new System.EventHandler(this.ButtonFindFirst_Click);
            // 
            // buttonFindNext
            // 
            this.buttonFindNext.AutoSize = true;
            this.buttonFindNext.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFindNext.Location = new System.Drawing.Point(234, 40);
            this.buttonFindNext.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonFindNext.Name = "buttonFindNext";
            this.buttonFindNext.Size = new System.Drawing.Size(100, 28);
            this.buttonFindNext.TabIndex = 6;
            this.buttonFindNext.Text = "*.L.FindNext";
            this.buttonFindNext.UseVisualStyleBackColor = true;
            this.buttonFindNext.Click += new System.EventHandler(this.ButtonFindNext_Click);
            // 
            // buttonFilter
            // 
            this.buttonFilter.AutoSize = true;
            this.buttonFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFilter.Location = new System.Drawing.Point(234, 74);
            this.buttonFilter.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonFilter.Name = "buttonFilter";
            this.buttonFilter.Size = new System.Drawing.Size(100, 28);
            this.buttonFilter.TabIndex = 7;
            this.buttonFilter.Text = "*.L.Filter";
            this.buttonFilter.UseVisualStyleBackColor = true;
            this.buttonFilter.Click += new System.EventHandler(this.ButtonFilter_Click);
            // 
            // buttonAllRecords
            // 
            this.buttonAllRecords.AutoSize = true;
            this.buttonAllRecords.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAllRecords.Location = new System.Drawing.Point(234, 108);
            this.buttonAllRecords.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonAllRecords.Name = "buttonAllRecords";
            this.buttonAllRecords.Size = new System.Drawing.Size(100, 28);
            this.buttonAllRecords.TabIndex = 8;
            this.buttonAllRecords.Text = "*.L.AllRecords";
            this.buttonAllRecords.UseVisualStyleBackColor = true;
            this.buttonAllRecords.Click += new System.EventHandler(this.ButtonAllRecords_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.AutoSize = true;
            this.buttonClose.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(234, 142);
            this.buttonClose.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 28);
            this.buttonClose.TabIndex = 9;
            this.buttonClose.Text = "*.L.CloseButton";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // buttonHelp
            // 
            this.buttonHelp.AutoSize = true;
            this.buttonHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonHelp.Location = new System.Drawing.Point(234, 176);
            this.buttonHelp.MinimumSize = new System.Drawing.Size(100, 28);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(100, 28);
            this.buttonHelp.TabIndex = 10;
            this.buttonHelp.Text = "*.L.HelpButton";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonHelp, 3, 5);
            this.tableLayoutPanel1.Controls.Add(this.textBoxFindWhat, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonClose, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonAllRecords, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.buttonFilter, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonFindNext, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonFindFirst, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.gComboBox1, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(340, 210);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // gComboBox1
            // 
            this.gComboBox1.BackColor = System.Drawing.SystemColors.Window;
            this.gComboBox1.Changed = false;
            this.gComboBox1.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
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
            this.gComboBox1.Location = new System.Drawing.Point(96, 40);
            this.gComboBox1.Max = 0;
            this.gComboBox1.MaxDropDownItems = 5;
            this.gComboBox1.Min = 0;
            this.gComboBox1.Name = "gComboBox1";
            this.gComboBox1.Pad = 0;
            this.gComboBox1.Required = false;
            this.gComboBox1.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
            this.gComboBox1.Size = new System.Drawing.Size(132, 21);
            this.gComboBox1.TabIndex = 11;
            this.gComboBox1.Tag = "*.L.FindWhere";
            this.gComboBox1.ToolTipMember = "";
            this.gComboBox1.Zero = false;
            // 
            // FrmFindInField
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(340, 210);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmFindInField";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "*.L.FindInField[:]";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FrmFindInField_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxFindWhat;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonDown;
        private System.Windows.Forms.RadioButton radioButtonUp;
        private System.Windows.Forms.Button buttonFindFirst;
        private System.Windows.Forms.Button buttonFindNext;
        private System.Windows.Forms.Button buttonFilter;
        private System.Windows.Forms.Button buttonAllRecords;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private GComboBox gComboBox1;
    }
}
