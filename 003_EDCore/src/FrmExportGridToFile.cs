using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Asks how a grid is written to a text file: delimited or fixed width, the delimiter, and whether the
    /// column headers make the first row.
    /// </summary>
    public class FrmExportGridToFile : Form
    {
        private RadioButton radioDelimited;
        private RadioButton radioFixedWidth;
        private Label labelDelimiter;
        private ComboBox comboDelimiter;
        private CheckBox checkFieldNames;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmExportGridToFile"/> class.
        /// </summary>
        public FrmExportGridToFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The layouts of the exported file.
        /// </summary>
        public enum ExportTypeEnum
        {
            /// <summary>
            /// Values are separated by <see cref="Delimiter"/>.
            /// </summary>
            Delimited,

            /// <summary>
            /// Values are padded to the width of their column.
            /// </summary>
            FixedWidth
        }

        /// <summary>
        /// Gets the layout chosen.
        /// </summary>
        public ExportTypeEnum ExportType
        {
            get { return radioFixedWidth.Checked ? ExportTypeEnum.FixedWidth : ExportTypeEnum.Delimited; }
        }

        /// <summary>
        /// Gets the delimiter chosen: a comma, a tab, a semicolon, a vertical bar or any text typed.
        /// </summary>
        public string Delimiter
        {
            get
            {
                // The indices follow the order of the items added in InitializeComponent. Text the
                // user types leaves no item selected (-1) and is returned as typed, even when
                // empty.
                switch (comboDelimiter.SelectedIndex)
                {
                    case 0:
                        return ",";
                    case 1:
                        return "\t";
                    case 2:
                        return ";";
                    case 3:
                        return "|";
                    default:
                        return comboDelimiter.Text;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the column headers are written as the first row.
        /// </summary>
        public bool IncludeFieldNamesAsFirstRow
        {
            get { return checkFieldNames.Checked; }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // An empty delimiter blocks only the delimited layout. Fixed width ignores the
            // delimiter.
            if (ExportType == ExportTypeEnum.Delimited && string.IsNullOrEmpty(Delimiter))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.ENTRY_REQUIRED", MessageBoxButtons.OK, MessageBoxIcon.None);
                comboDelimiter.Focus();
                return;
            }

            // OK has no DialogResult of its own, so the dialog closes only here, after the check.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The delimiter box is enabled only while Delimited is checked. The two radio buttons
        /// share one container, so checking one clears the other.
        /// </summary>
        private void InitializeComponent()
        {
            radioDelimited = new RadioButton();
            radioFixedWidth = new RadioButton();
            labelDelimiter = new Label();
            comboDelimiter = new ComboBox();
            checkFieldNames = new CheckBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            var layout = new TableLayoutPanel();
            SuspendLayout();
            // 
            // layout
            // 
            layout.Dock = DockStyle.Fill;
            layout.Padding = new Padding(6);
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.Controls.Add(radioDelimited, 0, 0);
            layout.Controls.Add(buttonOK, 1, 0);
            layout.Controls.Add(labelDelimiter, 0, 1);
            layout.Controls.Add(buttonCancel, 1, 1);
            layout.Controls.Add(comboDelimiter, 0, 2);
            layout.Controls.Add(radioFixedWidth, 0, 3);
            layout.Controls.Add(checkFieldNames, 0, 4);
            // 
            // radioDelimited
            // 
            radioDelimited.AutoSize = true;
            radioDelimited.Checked = true;
            radioDelimited.Text = "Delimited";
            radioDelimited.CheckedChanged += (s, e) => comboDelimiter.Enabled = radioDelimited.Checked;
            // 
            // labelDelimiter
            // 
            labelDelimiter.AutoSize = true;
            labelDelimiter.Text = "*.L.SELECT_DELIMITER[:]";
            // 
            // comboDelimiter
            // 
            comboDelimiter.Items.AddRange(new object[] { "Comma", "Tab", "Semicolon", "Vertical bar" });
            comboDelimiter.SelectedIndex = 0;
            comboDelimiter.Width = 160;
            // 
            // radioFixedWidth
            // 
            radioFixedWidth.AutoSize = true;
            radioFixedWidth.Text = "Fixed width";
            // 
            // checkFieldNames
            // 
            checkFieldNames.AutoSize = true;
            checkFieldNames.Checked = true;
            checkFieldNames.Text = "Include field names as first row";
            // 
            // buttonOK
            // 
            buttonOK.MinimumSize = new Size(100, 28);
            buttonOK.Text = "*.L.OKBUTTON";
            buttonOK.Click += ButtonOK_Click;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.Text = "*.L.CANCELBUTTON";
            // 
            // FrmExportGridToFile
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(360, 170);
            Controls.Add(layout);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = ApplicationObjects.DataDictionary?.GetText("*.L.ExportGrid") ?? "*.L.ExportGrid";
            ResumeLayout(false);
            ApplicationObjects.DataDictionary?.InitAllFields(this, false, false);
        }
    }
}
