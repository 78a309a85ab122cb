/*
 * Shows a student's award letter status held in a PkgDomain. The load handler reads the letter
 * count, printed date, received flag and date, and next-batch flag. Only the last three can be
 * edited, and OkButton_Click writes them back. Received_Click keeps the date editor in step with
 * its check box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Entry
{
	public class FrmAwardLetter : Form
	{
		private PkgDomain 		domain;
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private GroupBox			groupBox1;
		private TableLayoutPanel tableLayoutPanel2;
		private Label 				label2;
		private TextBox 			textBoxDatePrinted;
		private CheckBox 			checkBoxReceived;
		private Label				label3;
		private CheckBox 			checkBoxNextBatch;
		private GEditBoxButton 	editBoxButtonDateReceived;
		private TextBox 			textBoxAwardLetterCount;
		private Label 				label1;
		private CheckBox 			checkBoxPrinted;
		private Button 				okButton;
		private Button 				cancelButton;
		private Button				helpButton;

		/// <summary>
		/// isreadonly locks the received and next-batch controls; the printed fields are display
		/// only in every case.
		/// </summary>
		internal FrmAwardLetter(PkgDomain d, bool isreadonly)
		{
			InitializeComponent();
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

			domain = d;

			checkBoxNextBatch.Enabled = !isreadonly;
			editBoxButtonDateReceived.ReadOnly = isreadonly;
			checkBoxReceived.Enabled = !isreadonly;
		}

		private void FrmAwardLetter_Load(object sender, EventArgs e)
		{
			// A missing count shows as "0" rather than being read as an int.
			textBoxAwardLetterCount.Text = domain.GetField<object>("Tbl_P_Student","ALCT") 					== null 
              ? "0" : domain.GetField<int>    ("tbl_P_Student", "ALCT").ToString();
			checkBoxPrinted.Checked      = domain.GetField<object>("Tbl_P_Student","ALMAILDT") 				!= null;
			textBoxDatePrinted.Text      = checkBoxPrinted.Checked 
              ? domain.GetField<DateTime>     ("Tbl_P_Student", "ALMAILDT").ToString("d") 
              : string.Empty;

			checkBoxReceived.Checked     = domain.GetField<bool>("tbl_p_Student","AWARDLTR");
			// Runs before the stored date is assigned: it sets ReadOnly and stamps Genlib.Now,
			// which the next line overwrites. In the opposite order the saved date would be lost.
			Received_Click(null,null);
			editBoxButtonDateReceived.Data = checkBoxReceived.Checked 
              ? (object)domain.GetField<DateTime>("tbl_p_Student","AWARDLTRDATE") 
              : null;
			checkBoxNextBatch.Checked	= domain.GetField<bool>("tbl_p_Student","NextBatch");
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			domain.SetField("tbl_p_Student","AWARDLTR",    	  checkBoxReceived.Checked);
			// Null when Received is unchecked, which clears the stored date.
			domain.SetField("tbl_p_Student","AWARDLTRDATE",	  editBoxButtonDateReceived.Data);
			domain.SetField("tbl_p_Student","NextBatch",   	  checkBoxNextBatch.Checked);
		}

		private void Received_Click(object sender, EventArgs e)
		{
			// Editable only while Received is both checked and enabled. Checking stamps the
			// current time over any earlier date.
			editBoxButtonDateReceived.ReadOnly = 	!checkBoxReceived.Checked || !checkBoxReceived.Enabled;
			editBoxButtonDateReceived.Data     = 	checkBoxReceived.Checked 
              ?	(object)Genlib.Now 
              :	null;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// okButton's DialogResult closes the dialog after OkButton_Click saves; cancelButton
		/// closes it without writing.
		/// </summary>
		private void InitializeComponent()
		{
			tableLayoutPanel1 = new TableLayoutPanel();
			groupBox1 = new GroupBox();
			tableLayoutPanel2 = new TableLayoutPanel();
			label2 = new Label();
			textBoxDatePrinted = new TextBox();
			checkBoxReceived = new CheckBox();
			label3 = new Label();
			checkBoxNextBatch = new CheckBox();
			editBoxButtonDateReceived = new GEditBoxButton();
			textBoxAwardLetterCount = new TextBox();
			label1 = new Label();
			checkBoxPrinted = new CheckBox();
			okButton = new Button();
			cancelButton = new Button();
			helpButton = new Button();
			tableLayoutPanel1.SuspendLayout();
			groupBox1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.ColumnCount = 5;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.Controls.Add(groupBox1, 0, 0);
			tableLayoutPanel1.Controls.Add(okButton, 1, 1);
			tableLayoutPanel1.Controls.Add(cancelButton, 2, 1);
			tableLayoutPanel1.Controls.Add(helpButton, 3, 1);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Margin = new Padding(2, 2, 2, 2);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 2;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new System.Drawing.Size(362, 126);
			tableLayoutPanel1.TabIndex = 0;
			// 
			// groupBox1
			// 
			tableLayoutPanel1.SetColumnSpan(groupBox1, 5);
			groupBox1.Controls.Add(tableLayoutPanel2);
			groupBox1.Dock = DockStyle.Fill;
			groupBox1.Location = new System.Drawing.Point(2, 2);
			groupBox1.Margin = new Padding(2, 2, 2, 2);
			groupBox1.Name = "groupBox1";
			groupBox1.Padding = new Padding(2, 2, 2, 2);
			groupBox1.Size = new System.Drawing.Size(358, 88);
			groupBox1.TabIndex = 0;
			groupBox1.TabStop = false;
			groupBox1.Tag = "P.L.AwardLetter(1)";
			groupBox1.Text = "#Award Letter#";
			// 
			// tableLayoutPanel2
			// 
			tableLayoutPanel2.ColumnCount = 6;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel2.Controls.Add(label2, 3, 0);
			tableLayoutPanel2.Controls.Add(textBoxDatePrinted, 4, 0);
			tableLayoutPanel2.Controls.Add(checkBoxReceived, 0, 1);
			tableLayoutPanel2.Controls.Add(label3, 3, 1);
			tableLayoutPanel2.Controls.Add(checkBoxNextBatch, 0, 2);
			tableLayoutPanel2.Controls.Add(editBoxButtonDateReceived, 4, 1);
			tableLayoutPanel2.Controls.Add(textBoxAwardLetterCount, 1, 0);
			tableLayoutPanel2.Controls.Add(label1, 0, 0);
			tableLayoutPanel2.Controls.Add(checkBoxPrinted, 2, 0);
			tableLayoutPanel2.Dock = DockStyle.Fill;
			tableLayoutPanel2.Location = new System.Drawing.Point(2, 15);
			tableLayoutPanel2.Margin = new Padding(2, 2, 2, 2);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 4;
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel2.Size = new System.Drawing.Size(354, 71);
			tableLayoutPanel2.TabIndex = 0;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Dock = DockStyle.Fill;
			label2.Location = new System.Drawing.Point(170, 0);
			label2.Margin = new Padding(2, 0, 2, 0);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(93, 24);
			label2.TabIndex = 3;
			label2.Tag = "P.F.ALMAILDT(1)[:]";
			label2.Text = "#Date Printed#";
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxDatePrinted
			// 
			textBoxDatePrinted.Dock = DockStyle.Fill;
			textBoxDatePrinted.Location = new System.Drawing.Point(267, 2);
			textBoxDatePrinted.Margin = new Padding(2, 2, 2, 2);
			textBoxDatePrinted.Name = "textBoxDatePrinted";
			textBoxDatePrinted.ReadOnly = true;
			textBoxDatePrinted.Size = new System.Drawing.Size(82, 20);
			textBoxDatePrinted.TabIndex = 4;
			textBoxDatePrinted.Tag = "P.F.ALMAILDT";
			// 
			// checkBoxReceived
			// 
			checkBoxReceived.AutoSize = true;
			checkBoxReceived.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			tableLayoutPanel2.SetColumnSpan(checkBoxReceived, 3);
			checkBoxReceived.Dock = DockStyle.Fill;
			checkBoxReceived.Location = new System.Drawing.Point(2, 26);
			checkBoxReceived.Margin = new Padding(2, 2, 2, 2);
			checkBoxReceived.Name = "checkBoxReceived";
			checkBoxReceived.Size = new System.Drawing.Size(164, 22);
			checkBoxReceived.TabIndex = 5;
			checkBoxReceived.Tag = "P.F.AWARDLTR(1)[?]";
			checkBoxReceived.Text = "#Received?#";
			checkBoxReceived.UseVisualStyleBackColor = true;
			checkBoxReceived.Click += new EventHandler(Received_Click);
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Dock = DockStyle.Fill;
			label3.Location = new System.Drawing.Point(170, 24);
			label3.Margin = new Padding(2, 0, 2, 0);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(93, 26);
			label3.TabIndex = 6;
			label3.Tag = "P.F.AWARDLTRDATE(1)[:]";
			label3.Text = "#Received Date#";
			label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxNextBatch
			// 
			checkBoxNextBatch.AutoSize = true;
			checkBoxNextBatch.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			tableLayoutPanel2.SetColumnSpan(checkBoxNextBatch, 3);
			checkBoxNextBatch.Dock = DockStyle.Fill;
			checkBoxNextBatch.Location = new System.Drawing.Point(2, 52);
			checkBoxNextBatch.Margin = new Padding(2, 2, 2, 2);
			checkBoxNextBatch.Name = "checkBoxNextBatch";
			checkBoxNextBatch.Size = new System.Drawing.Size(164, 17);
			checkBoxNextBatch.TabIndex = 8;
			checkBoxNextBatch.Tag = "P.F.NEXTBATCH";
			checkBoxNextBatch.Text = "#Print Letter in Next Batch?#";
			checkBoxNextBatch.UseVisualStyleBackColor = true;
			// 
			// editBoxButtonDateReceived
			// 
			editBoxButtonDateReceived.ChangedColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(255)), ((System.Byte)(255)));
			editBoxButtonDateReceived.DecimalPlaces = 0;
			editBoxButtonDateReceived.Dock = DockStyle.Fill;
			editBoxButtonDateReceived.EndDate = null;
			editBoxButtonDateReceived.Location = new System.Drawing.Point(268, 27);
			editBoxButtonDateReceived.Mask = "";
			editBoxButtonDateReceived.MaximumValue = null;
			editBoxButtonDateReceived.MinimumValue = null;
			editBoxButtonDateReceived.Name = "editBoxButtonDateReceived";
			editBoxButtonDateReceived.ReadOnly = true;
			editBoxButtonDateReceived.RequiredColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(128)));
			editBoxButtonDateReceived.Size = new System.Drawing.Size(80, 20);
			editBoxButtonDateReceived.StartDate = null;
			editBoxButtonDateReceived.TabIndex = 7;
			editBoxButtonDateReceived.Tag = "P.F.AWARDLTRDATE";
			// 
			// textBoxAwardLetterCount
			// 
			textBoxAwardLetterCount.Dock = DockStyle.Fill;
			textBoxAwardLetterCount.Location = new System.Drawing.Point(23, 2);
			textBoxAwardLetterCount.Margin = new Padding(2, 2, 2, 2);
			textBoxAwardLetterCount.Name = "textBoxAwardLetterCount";
			textBoxAwardLetterCount.ReadOnly = true;
			textBoxAwardLetterCount.Size = new System.Drawing.Size(41, 20);
			textBoxAwardLetterCount.TabIndex = 1;
			textBoxAwardLetterCount.Tag = "P.F.ALCT";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Dock = DockStyle.Fill;
			label1.Location = new System.Drawing.Point(2, 0);
			label1.Margin = new Padding(2, 0, 2, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(17, 24);
			label1.TabIndex = 0;
			label1.Tag = "P.F.ALCT(1)[:]";
			label1.Text = "#:";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxPrinted
			// 
			checkBoxPrinted.AutoSize = true;
			checkBoxPrinted.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			checkBoxPrinted.Dock = DockStyle.Fill;
			checkBoxPrinted.Enabled = false;
			checkBoxPrinted.Location = new System.Drawing.Point(68, 2);
			checkBoxPrinted.Margin = new Padding(2, 2, 2, 2);
			checkBoxPrinted.Name = "checkBoxPrinted";
			checkBoxPrinted.Size = new System.Drawing.Size(98, 20);
			checkBoxPrinted.TabIndex = 2;
			checkBoxPrinted.Tag = "P.L.AwardLetterPrinted(1)[?]";
			checkBoxPrinted.Text = "#Printed?#";
			checkBoxPrinted.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			okButton.AutoSize = true;
			okButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			okButton.BackColor = System.Drawing.SystemColors.Control;
			okButton.DialogResult = DialogResult.OK;
			okButton.Dock = DockStyle.Fill;
			okButton.Location = new System.Drawing.Point(25, 95);
			okButton.MinimumSize = new System.Drawing.Size(100, 28);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(100, 28);
			okButton.TabIndex = 1;
			okButton.Tag = "*.L.OKBUTTON";
			okButton.Text = "#OK#";
			okButton.UseVisualStyleBackColor = false;
			okButton.Click += new EventHandler(OkButton_Click);
			// 
			// cancelButton
			// 
			cancelButton.AutoSize = true;
			cancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			cancelButton.BackColor = System.Drawing.SystemColors.Control;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Dock = DockStyle.Fill;
			cancelButton.Location = new System.Drawing.Point(131, 95);
			cancelButton.MinimumSize = new System.Drawing.Size(100, 28);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new System.Drawing.Size(100, 28);
			cancelButton.TabIndex = 2;
			cancelButton.Tag = "*.L.CancelButton";
			cancelButton.Text = "#Cancel#";
			cancelButton.UseVisualStyleBackColor = false;
			// 
			// helpButton
			// 
			helpButton.AutoSize = true;
			helpButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			helpButton.BackColor = System.Drawing.SystemColors.Control;
			helpButton.Dock = DockStyle.Fill;
			helpButton.Location = new System.Drawing.Point(237, 95);
			helpButton.MinimumSize = new System.Drawing.Size(100, 28);
			helpButton.Name = "helpButton";
			helpButton.Size = new System.Drawing.Size(100, 28);
			helpButton.TabIndex = 3;
			helpButton.Tag = "*.L.HelpButton";
			helpButton.Text = "#Help#";
			helpButton.UseVisualStyleBackColor = false;
			// 
			// FrmAwardLetter
			// 
			AcceptButton = this.okButton;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = this.cancelButton;
			ClientSize = new System.Drawing.Size(362, 126);
			Controls.Add(this.tableLayoutPanel1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Margin = new Padding(2, 2, 2, 2);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FrmAwardLetter";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "P.L.AwardLetter(1)";
			Load += new EventHandler(FrmAwardLetter_Load);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			groupBox1.ResumeLayout(false);
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			ResumeLayout(false);
		}
	}
}
