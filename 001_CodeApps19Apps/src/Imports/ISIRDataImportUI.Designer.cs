namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    partial class ISIRDataImportUI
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.checkBoxPromptForDuplicates = new System.Windows.Forms.CheckBox();
            this.checkBoxImportNSLDSData = new System.Windows.Forms.CheckBox();
            this.checkBoxCompareWithDemo = new System.Windows.Forms.CheckBox();
            this.checkBoxUpdateDemo = new System.Windows.Forms.CheckBox();
            this.checkBoxIdentifyActivatedTransactions = new System.Windows.Forms.CheckBox();
            this.checkBoxIdentifyExistingRecords = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.checkBoxPromptForDuplicates, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxImportNSLDSData, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxCompareWithDemo, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxUpdateDemo, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxIdentifyActivatedTransactions, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxIdentifyExistingRecords, 0, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // checkBoxPromptForDuplicates
            // 
            this.checkBoxPromptForDuplicates.AutoSize = true;
            this.checkBoxPromptForDuplicates.Checked = true;
            this.checkBoxPromptForDuplicates.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPromptForDuplicates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxPromptForDuplicates.Name = "checkBoxPromptForDuplicates";
            this.checkBoxPromptForDuplicates.TabIndex = 0;
            this.checkBoxPromptForDuplicates.Text = "A.L.ISIRPROMPTDUPLICATES";
            this.checkBoxPromptForDuplicates.UseVisualStyleBackColor = true;
            // 
            // checkBoxImportNSLDSData
            // 
            this.checkBoxImportNSLDSData.AutoSize = true;
            this.checkBoxImportNSLDSData.Checked = true;
            this.checkBoxImportNSLDSData.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxImportNSLDSData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxImportNSLDSData.Name = "checkBoxImportNSLDSData";
            this.checkBoxImportNSLDSData.TabIndex = 1;
            this.checkBoxImportNSLDSData.Text = "A.L.ISIRIMPORTNSLDS";
            this.checkBoxImportNSLDSData.UseVisualStyleBackColor = true;
            // 
            // checkBoxCompareWithDemo
            // 
            this.checkBoxCompareWithDemo.AutoSize = true;
            this.checkBoxCompareWithDemo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxCompareWithDemo.Name = "checkBoxCompareWithDemo";
            this.checkBoxCompareWithDemo.TabIndex = 2;
            this.checkBoxCompareWithDemo.Text = "A.L.ISIRCOMPAREDEMO";
            this.checkBoxCompareWithDemo.UseVisualStyleBackColor = true;
            // 
            // checkBoxUpdateDemo
            // 
            this.checkBoxUpdateDemo.AutoSize = true;
            this.checkBoxUpdateDemo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxUpdateDemo.Name = "checkBoxUpdateDemo";
            this.checkBoxUpdateDemo.TabIndex = 3;
            this.checkBoxUpdateDemo.Text = "A.L.ISIRUPDATEDEMO";
            this.checkBoxUpdateDemo.UseVisualStyleBackColor = true;
            // 
            // checkBoxIdentifyActivatedTransactions
            // 
            this.checkBoxIdentifyActivatedTransactions.AutoSize = true;
            this.checkBoxIdentifyActivatedTransactions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxIdentifyActivatedTransactions.Name = "checkBoxIdentifyActivatedTransactions";
            this.checkBoxIdentifyActivatedTransactions.TabIndex = 4;
            this.checkBoxIdentifyActivatedTransactions.Text = "A.L.ISIRACTIVATEDTRANS";
            this.checkBoxIdentifyActivatedTransactions.UseVisualStyleBackColor = true;
            // 
            // checkBoxIdentifyExistingRecords
            // 
            this.checkBoxIdentifyExistingRecords.AutoSize = true;
            this.checkBoxIdentifyExistingRecords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxIdentifyExistingRecords.Name = "checkBoxIdentifyExistingRecords";
            this.checkBoxIdentifyExistingRecords.TabIndex = 5;
            this.checkBoxIdentifyExistingRecords.Text = "A.L.ISIREXISTINGRECORDS";
            this.checkBoxIdentifyExistingRecords.UseVisualStyleBackColor = true;
            // 
            // ISIRDataImportUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ISIRDataImportUI";
            this.Size = new System.Drawing.Size(450, 150);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox checkBoxPromptForDuplicates;
        private System.Windows.Forms.CheckBox checkBoxImportNSLDSData;
        private System.Windows.Forms.CheckBox checkBoxCompareWithDemo;
        private System.Windows.Forms.CheckBox checkBoxUpdateDemo;
        private System.Windows.Forms.CheckBox checkBoxIdentifyActivatedTransactions;
        private System.Windows.Forms.CheckBox checkBoxIdentifyExistingRecords;
    }
}
