namespace DradaVia.ED.Gov.Packaging.Reports
{
    partial class MeasurementToolsFundsUI
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelFundCodes = new System.Windows.Forms.Label();
            this.gEditBoxButtonFundCode = new GEditBoxButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelFundCodes, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gEditBoxButtonFundCode, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(503, 182);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // labelFundCodes
            // 
            this.labelFundCodes.AutoSize = true;
            this.labelFundCodes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFundCodes.Location = new System.Drawing.Point(3, 3);
            this.labelFundCodes.Margin = new System.Windows.Forms.Padding(3);
            this.labelFundCodes.Name = "labelFundCodes";
            this.labelFundCodes.Size = new System.Drawing.Size(100, 20);
            this.labelFundCodes.TabIndex = 1;
            this.labelFundCodes.Text = "P.F.FUNDCODE[s:]";
            this.labelFundCodes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gEditBoxButtonFundCode
            // 
            this.gEditBoxButtonFundCode.ChangedColor = System.Drawing.Color.FromArgb(0, 255, 255);
            this.gEditBoxButtonFundCode.DecimalPlaces = 0;
            this.gEditBoxButtonFundCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gEditBoxButtonFundCode.EndDate = null;
            this.gEditBoxButtonFundCode.Location = new System.Drawing.Point(109, 3);
            this.gEditBoxButtonFundCode.Mask = "";
            this.gEditBoxButtonFundCode.MaximumValue = null;
            this.gEditBoxButtonFundCode.MinimumValue = null;
            this.gEditBoxButtonFundCode.Name = "gEditBoxButtonFundCode";
            this.gEditBoxButtonFundCode.RequiredColor = System.Drawing.Color.FromArgb(255, 255, 128);
            this.gEditBoxButtonFundCode.Size = new System.Drawing.Size(121, 20);
            this.gEditBoxButtonFundCode.StartDate = null;
            this.gEditBoxButtonFundCode.TabIndex = 2;
            this.gEditBoxButtonFundCode.Tag = "P.F.FUNDCODE";
            this.gEditBoxButtonFundCode.ButtonClicked += new System.EventHandler<System.EventArgs>(this.GEditBoxButtonFundCode_ButtonClicked);
            // 
            // MeasurementToolsFundsUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MeasurementToolsFundsUI";
            this.Size = new System.Drawing.Size(503, 182);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelFundCodes;
        private GEditBoxButton gEditBoxButtonFundCode;
    }
}
