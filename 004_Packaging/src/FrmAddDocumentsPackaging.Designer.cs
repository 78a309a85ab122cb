namespace DradaVia.ED.Gov.Packaging
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FrmAddDocumentsPackaging
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelDocument;
        private GComboBox comboDocument;
        private Button selectionCriteria;
        private TableLayoutPanel tableLayoutPanel2;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonHelp;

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
            this.labelDocument = new Label();
            this.comboDocument = new GComboBox();
            this.selectionCriteria = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonHelp = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();

            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelDocument, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.comboDocument, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.selectionCriteria, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
            this.tableLayoutPanel1.SetColumnSpan(this.selectionCriteria, 2);
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(443, 130);
            this.tableLayoutPanel1.TabIndex = 0;

            // labelDocument
            this.labelDocument.AutoSize = true;
            this.labelDocument.Dock = DockStyle.Fill;
            this.labelDocument.Location = new Point(3, 0);
            this.labelDocument.Name = "labelDocument";
            this.labelDocument.Size = new Size(110, 30);
            this.labelDocument.TabIndex = 0;
            this.labelDocument.Tag = "*.F.DOCTRACKINGDOCCODE[:]";
            this.labelDocument.Text = "#Document Code#";
            this.labelDocument.TextAlign = ContentAlignment.MiddleLeft;

            // comboDocument
            this.comboDocument.Dock = DockStyle.Fill;
            this.comboDocument.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboDocument.Location = new Point(119, 3);
            this.comboDocument.Name = "comboDocument";
            this.comboDocument.Size = new Size(321, 24);
            this.comboDocument.TabIndex = 1;
            this.comboDocument.ToolTipMember = "TITLE";

            // selectionCriteria
            this.selectionCriteria.AutoSize = true;
            this.selectionCriteria.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.selectionCriteria.Location = new Point(3, 33);
            this.selectionCriteria.MinimumSize = new Size(100, 28);
            this.selectionCriteria.Name = "selectionCriteria";
            this.selectionCriteria.Size = new Size(141, 28);
            this.selectionCriteria.TabIndex = 2;
            this.selectionCriteria.Tag = "*.L.SELECTIONCRITERIABUTTON[...]";
            this.selectionCriteria.Text = "#Selection Criteria#";
            this.selectionCriteria.UseVisualStyleBackColor = true;
            this.selectionCriteria.Click += new System.EventHandler(this.SelectionCriteria_Click);

            // tableLayoutPanel2
            this.tableLayoutPanel2.ColumnCount = 5;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonHelp, 3, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(3, 93);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new Size(437, 34);
            this.tableLayoutPanel2.TabIndex = 3;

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

            // FrmAddDocumentsPackaging
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(443, 130);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAddDocumentsPackaging";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FrmAddDocumentsPackaging";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
