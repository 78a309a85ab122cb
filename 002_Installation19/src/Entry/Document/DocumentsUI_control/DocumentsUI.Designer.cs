namespace DradaVia.ED.Gov.Global.Entry
{
    partial class DocumentsUI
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.labelLetterCount = new System.Windows.Forms.Label();
            this.labelEmail2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridViewDocuments = new System.Windows.Forms.DataGridView();
            this.DOCCODE = new DradaVia.ED.Gov.DataGridViewGComboBoxColumn();
            this.RequiredForVerification = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.RequiredToPackage = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DocStatus = new DradaVia.ED.Gov.DataGridViewGComboBoxColumn();
            this.DocReceivedDate = new DradaVia.ED.Gov.DataGridViewGEditBoxColumn();
            this.DocAddDate = new DradaVia.ED.Gov.DataGridViewGEditBoxColumn();
            this.textBoxEmail = new System.Windows.Forms.TextBox();
            this.textBoxEmail2 = new System.Windows.Forms.TextBox();
            this.textBoxLastMailDate = new System.Windows.Forms.TextBox();
            this.textBoxPackagedOrBlank = new System.Windows.Forms.TextBox();
            this.textBoxLetterCount = new System.Windows.Forms.TextBox();
            this.labelEmail = new System.Windows.Forms.Label();
            this.labelLastMailDate = new System.Windows.Forms.Label();
            this.dataGridViewGComboBoxColumn1 = new DradaVia.ED.Gov.DataGridViewGComboBoxColumn();
            this.dataGridViewGEditBoxColumn1 = new DradaVia.ED.Gov.DataGridViewGEditBoxColumn();
            this.dataGridViewGEditBoxColumn2 = new DradaVia.ED.Gov.DataGridViewGEditBoxColumn();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDocuments)).BeginInit();
            this.SuspendLayout();
            // 
            // labelLetterCount
            // 
            this.labelLetterCount.AutoSize = true;
            this.labelLetterCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLetterCount.Location = new System.Drawing.Point(269, 0);
            this.labelLetterCount.Name = "labelLetterCount";
            this.labelLetterCount.Size = new System.Drawing.Size(220, 17);
            this.labelLetterCount.TabIndex = 8;
            this.labelLetterCount.Tag = "B.F.LETTERCT(2)[:]";
            this.labelLetterCount.Text = "#DocTrackingLetterCount-Demo#";
            this.labelLetterCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelEmail2
            // 
            this.labelEmail2.AutoSize = true;
            this.labelEmail2.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelEmail2.Location = new System.Drawing.Point(3, 58);
            this.labelEmail2.Name = "labelEmail2";
            this.labelEmail2.Size = new System.Drawing.Size(90, 17);
            this.labelEmail2.TabIndex = 2;
            this.labelEmail2.Tag = "B.F.EMAIL2[:]";
            this.labelEmail2.Text = "#EmailAddress2#";
            this.labelEmail2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelEmail2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelLetterCount, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.dataGridViewDocuments, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.textBoxEmail, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxEmail2, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.textBoxLastMailDate, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxPackagedOrBlank, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxLetterCount, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelEmail, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelLastMailDate, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(650, 389);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // dataGridViewDocuments
            // 
            this.dataGridViewDocuments.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridViewDocuments.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewDocuments.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DOCCODE,
            this.RequiredForVerification,
            this.RequiredToPackage,
            this.DocStatus,
            this.DocReceivedDate,
            this.DocAddDate});
            this.dataGridViewDocuments.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.tableLayoutPanel1.SetColumnSpan(this.dataGridViewDocuments, 6);
            this.dataGridViewDocuments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewDocuments.Location = new System.Drawing.Point(3, 78);
            this.dataGridViewDocuments.Name = "dataGridViewDocuments";
            this.dataGridViewDocuments.Size = new System.Drawing.Size(644, 308);
            this.dataGridViewDocuments.TabIndex = 5;
            this.dataGridViewDocuments.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridViewDocuments_CellBeginEdit);
            this.dataGridViewDocuments.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewDocuments_CellValueChanged);
            this.dataGridViewDocuments.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.DataGridViewDocuments_DataBindingComplete);
            this.dataGridViewDocuments.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.DataGridViewDocuments_DataError);
            this.dataGridViewDocuments.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridViewDocuments_EditingControlShowing);
            this.dataGridViewDocuments.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.DocumentEntry_RowPostPaint);
            this.dataGridViewDocuments.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridViewDocuments_RowsAdded);
            this.dataGridViewDocuments.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.DataGridViewDocuments_RowsRemoved);
            // 
            // DOCCODE
            // 
            this.DOCCODE.Changed = false;
            this.DOCCODE.ChangedColor = System.Drawing.Color.Cyan;
            this.DOCCODE.DataPropertyName = "DOCCODE";
            this.DOCCODE.DataSource = null;
            this.DOCCODE.DisplayMember = null;
            this.DOCCODE.HeaderText = "B.F.DocumentCode";
            this.DOCCODE.Increment = 0;
            this.DOCCODE.IsIncremental = false;
            this.DOCCODE.IsYesNo = false;
            this.DOCCODE.Max = 0;
            this.DOCCODE.MaxDropDownItems = 8;
            this.DOCCODE.Min = 0;
            this.DOCCODE.Name = "DOCCODE";
            this.DOCCODE.Pad = 0;
            this.DOCCODE.Required = false;
            this.DOCCODE.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.DOCCODE.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.DOCCODE.Sorted = false;
            this.DOCCODE.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DOCCODE.ToolTipMember = null;
            this.DOCCODE.ValueMember = null;
            this.DOCCODE.Width = 106;
            this.DOCCODE.Zero = false;
            // 
            // RequiredForVerification
            // 
            this.RequiredForVerification.DataPropertyName = "DOCVERREQ";
            this.RequiredForVerification.HeaderText = "*.F.DOCTRACKINGDOCREQFORVER";
            this.RequiredForVerification.Name = "RequiredForVerification";
            this.RequiredForVerification.Width = 197;
            // 
            // RequiredToPackage
            // 
            this.RequiredToPackage.DataPropertyName = "DOCPKGREQ";
            this.RequiredToPackage.HeaderText = "*.F.DOCTRACKINGDOCREQTOPACKAGE";
            this.RequiredToPackage.Name = "RequiredToPackage";
            this.RequiredToPackage.Width = 218;
            // 
            // DocStatus
            // 
            this.DocStatus.Changed = false;
            this.DocStatus.ChangedColor = System.Drawing.Color.Cyan;
            this.DocStatus.DataPropertyName = "DOCSTATUS";
            this.DocStatus.DataSource = null;
            this.DocStatus.DisplayMember = null;
            this.DocStatus.HeaderText = "*.F.DOCTRACKINGDOCSTATUS";
            this.DocStatus.Increment = 0;
            this.DocStatus.IsIncremental = false;
            this.DocStatus.IsYesNo = false;
            this.DocStatus.Max = 0;
            this.DocStatus.MaxDropDownItems = 5;
            this.DocStatus.Min = 0;
            this.DocStatus.Name = "DocStatus";
            this.DocStatus.Pad = 0;
            this.DocStatus.Required = false;
            this.DocStatus.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.DocStatus.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.DocStatus.Sorted = false;
            this.DocStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DocStatus.ToolTipMember = null;
            this.DocStatus.ValueMember = null;
            this.DocStatus.Width = 173;
            this.DocStatus.Zero = false;
            // 
            // DocReceivedDate
            // 
            this.DocReceivedDate.ChangedColor = System.Drawing.Color.Cyan;
            this.DocReceivedDate.DataPropertyName = "RECDATE";
            this.DocReceivedDate.EndDate = null;
            this.DocReceivedDate.HeaderText = "*.F.DOCTRACKINGDOCRECEIVEDDATE";
            this.DocReceivedDate.Mask = null;
            this.DocReceivedDate.MaximumValue = null;
            this.DocReceivedDate.MinimumValue = null;
            this.DocReceivedDate.Name = "DocReceivedDate";
            this.DocReceivedDate.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.DocReceivedDate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.DocReceivedDate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DocReceivedDate.StartDate = null;
            this.DocReceivedDate.Width = 213;
            // 
            // DocAddDate
            // 
            this.DocAddDate.ChangedColor = System.Drawing.Color.Cyan;
            this.DocAddDate.DataPropertyName = "DOCDTADD";
            dataGridViewCellStyle1.Format = "d";
            this.DocAddDate.DefaultCellStyle = dataGridViewCellStyle1;
            this.DocAddDate.EndDate = null;
            this.DocAddDate.HeaderText = "*.F.DOCTRACKINGDOCADDDATE";
            this.DocAddDate.Mask = null;
            this.DocAddDate.MaximumValue = null;
            this.DocAddDate.MinimumValue = null;
            this.DocAddDate.Name = "DocAddDate";
            this.DocAddDate.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.DocAddDate.StartDate = null;
            this.DocAddDate.Width = 201;
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxEmail, 4);
            this.textBoxEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxEmail.Location = new System.Drawing.Point(98, 36);
            this.textBoxEmail.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.ReadOnly = true;
            this.textBoxEmail.Size = new System.Drawing.Size(552, 13);
            this.textBoxEmail.TabIndex = 3;
            this.textBoxEmail.Tag = "B.F.EMAIL";
            this.textBoxEmail.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.TextBoxEmail_HelpRequested);
            // 
            // textBoxEmail2
            // 
            this.textBoxEmail2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxEmail2, 4);
            this.textBoxEmail2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxEmail2.Location = new System.Drawing.Point(98, 60);
            this.textBoxEmail2.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxEmail2.Name = "textBoxEmail2";
            this.textBoxEmail2.ReadOnly = true;
            this.textBoxEmail2.Size = new System.Drawing.Size(552, 13);
            this.textBoxEmail2.TabIndex = 4;
            this.textBoxEmail2.Tag = "B.F.EMAIL2";
            this.textBoxEmail2.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.TextBoxEmail2_HelpRequested);
            // 
            // textBoxLastMailDate
            // 
            this.textBoxLastMailDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxLastMailDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxLastMailDate.Location = new System.Drawing.Point(163, 2);
            this.textBoxLastMailDate.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxLastMailDate.Name = "textBoxLastMailDate";
            this.textBoxLastMailDate.ReadOnly = true;
            this.textBoxLastMailDate.Size = new System.Drawing.Size(101, 13);
            this.textBoxLastMailDate.TabIndex = 0;
            this.textBoxLastMailDate.Tag = "B.F.LASTMAILDATE";
            // 
            // textBoxPackagedOrBlank
            // 
            this.textBoxPackagedOrBlank.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxPackagedOrBlank, 2);
            this.textBoxPackagedOrBlank.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxPackagedOrBlank.Location = new System.Drawing.Point(163, 19);
            this.textBoxPackagedOrBlank.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxPackagedOrBlank.Name = "textBoxPackagedOrBlank";
            this.textBoxPackagedOrBlank.ReadOnly = true;
            this.textBoxPackagedOrBlank.Size = new System.Drawing.Size(327, 13);
            this.textBoxPackagedOrBlank.TabIndex = 2;
            this.textBoxPackagedOrBlank.Tag = "*.M.StudentAlreadyPackaged";
            this.textBoxPackagedOrBlank.Text = "#PackagedOrBlank#";
            // 
            // textBoxLetterCount
            // 
            this.textBoxLetterCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxLetterCount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxLetterCount.Location = new System.Drawing.Point(494, 2);
            this.textBoxLetterCount.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxLetterCount.Name = "textBoxLetterCount";
            this.textBoxLetterCount.ReadOnly = true;
            this.textBoxLetterCount.Size = new System.Drawing.Size(156, 13);
            this.textBoxLetterCount.TabIndex = 1;
            this.textBoxLetterCount.Tag = "B.F.LETTERCT";
            // 
            // labelEmail
            // 
            this.labelEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelEmail.Location = new System.Drawing.Point(2, 34);
            this.labelEmail.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(92, 24);
            this.labelEmail.TabIndex = 14;
            this.labelEmail.Tag = "B.F.EMAIL[:]";
            this.labelEmail.Text = "#EmailAddress#";
            // 
            // labelLastMailDate
            // 
            this.labelLastMailDate.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.labelLastMailDate, 2);
            this.labelLastMailDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLastMailDate.Location = new System.Drawing.Point(2, 0);
            this.labelLastMailDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelLastMailDate.Name = "labelLastMailDate";
            this.labelLastMailDate.Size = new System.Drawing.Size(157, 17);
            this.labelLastMailDate.TabIndex = 0;
            this.labelLastMailDate.Tag = "B.F.LASTMAILDATE(2)[:]";
            this.labelLastMailDate.Text = "#DocTrackingLastMailedDate#";
            this.labelLastMailDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataGridViewGComboBoxColumn1
            // 
            this.dataGridViewGComboBoxColumn1.Changed = false;
            this.dataGridViewGComboBoxColumn1.ChangedColor = System.Drawing.Color.Cyan;
            this.dataGridViewGComboBoxColumn1.DataPropertyName = "DOCSTATUS";
            this.dataGridViewGComboBoxColumn1.DataSource = null;
            this.dataGridViewGComboBoxColumn1.DisplayMember = null;
            this.dataGridViewGComboBoxColumn1.HeaderText = "*.F.DOCTRACKINGDOCSTATUS";
            this.dataGridViewGComboBoxColumn1.Increment = 0;
            this.dataGridViewGComboBoxColumn1.IsIncremental = false;
            this.dataGridViewGComboBoxColumn1.IsYesNo = false;
            this.dataGridViewGComboBoxColumn1.Max = 0;
            this.dataGridViewGComboBoxColumn1.MaxDropDownItems = 5;
            this.dataGridViewGComboBoxColumn1.Min = 0;
            this.dataGridViewGComboBoxColumn1.Name = "dataGridViewGComboBoxColumn1";
            this.dataGridViewGComboBoxColumn1.Pad = 0;
            this.dataGridViewGComboBoxColumn1.Required = false;
            this.dataGridViewGComboBoxColumn1.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.dataGridViewGComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewGComboBoxColumn1.Sorted = false;
            this.dataGridViewGComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewGComboBoxColumn1.ToolTipMember = null;
            this.dataGridViewGComboBoxColumn1.ValueMember = null;
            this.dataGridViewGComboBoxColumn1.Width = 220;
            this.dataGridViewGComboBoxColumn1.Zero = false;
            // 
            // dataGridViewGEditBoxColumn1
            // 
            this.dataGridViewGEditBoxColumn1.ChangedColor = System.Drawing.Color.Cyan;
            this.dataGridViewGEditBoxColumn1.DataPropertyName = "RECDATE";
            this.dataGridViewGEditBoxColumn1.EndDate = null;
            this.dataGridViewGEditBoxColumn1.HeaderText = "*.F.DOCTRACKINGDOCRECEIVEDDATE";
            this.dataGridViewGEditBoxColumn1.Mask = null;
            this.dataGridViewGEditBoxColumn1.MaximumValue = null;
            this.dataGridViewGEditBoxColumn1.MinimumValue = null;
            this.dataGridViewGEditBoxColumn1.Name = "dataGridViewGEditBoxColumn1";
            this.dataGridViewGEditBoxColumn1.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.dataGridViewGEditBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewGEditBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewGEditBoxColumn1.StartDate = null;
            this.dataGridViewGEditBoxColumn1.Width = 270;
            // 
            // dataGridViewGEditBoxColumn2
            // 
            this.dataGridViewGEditBoxColumn2.ChangedColor = System.Drawing.Color.Cyan;
            this.dataGridViewGEditBoxColumn2.DataPropertyName = "DOCDTADD";
            this.dataGridViewGEditBoxColumn2.EndDate = null;
            this.dataGridViewGEditBoxColumn2.HeaderText = "*.F.DOCTRACKINGDOCADDDATE";
            this.dataGridViewGEditBoxColumn2.Mask = null;
            this.dataGridViewGEditBoxColumn2.MaximumValue = null;
            this.dataGridViewGEditBoxColumn2.MinimumValue = null;
            this.dataGridViewGEditBoxColumn2.Name = "dataGridViewGEditBoxColumn2";
            this.dataGridViewGEditBoxColumn2.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.dataGridViewGEditBoxColumn2.StartDate = null;
            this.dataGridViewGEditBoxColumn2.Width = 254;
            // 
            // DocumentsUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DocumentsUI";
            this.Size = new System.Drawing.Size(650, 389);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DocumentsUI_HelpRequested);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDocuments)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label labelLetterCount;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelEmail2;
        private System.Windows.Forms.DataGridView dataGridViewDocuments;
        private DataGridViewGComboBoxColumn dataGridViewGComboBoxColumn1;
        private DataGridViewGEditBoxColumn dataGridViewGEditBoxColumn1;
        private DataGridViewGEditBoxColumn dataGridViewGEditBoxColumn2;
        private DataGridViewGComboBoxColumn DOCCODE;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RequiredForVerification;
        private System.Windows.Forms.DataGridViewCheckBoxColumn RequiredToPackage;
        private DataGridViewGComboBoxColumn DocStatus;
        private DataGridViewGEditBoxColumn DocReceivedDate;
        private DataGridViewGEditBoxColumn DocAddDate;
        private System.Windows.Forms.TextBox textBoxEmail;
        private System.Windows.Forms.TextBox textBoxEmail2;
        private System.Windows.Forms.TextBox textBoxLastMailDate;
        private System.Windows.Forms.TextBox textBoxPackagedOrBlank;
        private System.Windows.Forms.TextBox textBoxLetterCount;
        private System.Windows.Forms.Label labelEmail;
        private System.Windows.Forms.Label labelLastMailDate;
    }
}
