using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Shows the rows of a table in a grid (with the find, sort, print and export menu of <see cref="GDBGrid"/>)
    /// and lets the user pick one.
    /// </summary>
    public class FrmBrowse : Form
    {
        private GDBGrid grid;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonHelp;
        private string helpModule;
        private int helpId;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmBrowse"/> class.
        /// </summary>
        /// <param name="table">The rows to show.</param>
        /// <param name="title">The caption of the window.</param>
        public FrmBrowse(DataTable table, string title)
        {
            InitializeComponent();
            Text = title;

            // The grid binds at once (its columns can then be set up before the window shows); it needs a window handle for that.
            CreateHandle();
            grid.Data = table;
        }

        /// <summary>
        /// Gets the row the user picked, or null.
        /// </summary>
        public DataRow SelectedRow
        {
            // Null when the grid has no current row, or when the current item is not a row view of
            // a table.
            get { return (grid.CurrentRow?.DataBoundItem as DataRowView)?.Row; }
        }

        /// <summary>
        /// Hides the column of a field.
        /// </summary>
        /// <param name="fieldName">The column name in the table.</param>
        public void HideField(string fieldName)
        {
            grid.HideColumn(fieldName);
        }

        /// <summary>
        /// Sets the header text of the column of a field.
        /// </summary>
        /// <param name="fieldName">The column name in the table.</param>
        /// <param name="header">The header text.</param>
        public void SetFieldHeader(string fieldName, string header)
        {
            grid.SetColLabel(fieldName, header);
        }

        /// <summary>
        /// Sets how the column of a field sizes itself.
        /// </summary>
        /// <param name="fieldName">The column name in the table.</param>
        /// <param name="mode">The size mode.</param>
        public void SetColumnSizeMode(string fieldName, DataGridViewAutoSizeColumnMode mode)
        {
            int index = grid.GetColumnIndex(fieldName);

            // A field the grid has no column for gives -1 and is skipped without error.
            if (index > -1)
            {
                grid.Columns[index].AutoSizeMode = mode;
            }
        }

        /// <summary>
        /// Sets the help topic shown by the Help button and F1.
        /// </summary>
        /// <param name="module">The module of the help file.</param>
        /// <param name="helpid">The help topic.</param>
        public void SetHelp(string module, int helpid)
        {
            helpModule = module;
            helpId = helpid;
            // The Help button stays hidden until a help topic is set.
            buttonHelp.Visible = true;
        }

        private void ShowHelp(object sender, EventArgs e)
        {
            // Without SetHelp, or with a null module, both the Help button and F1 do nothing.
            if (helpModule != null)
            {
                Genlib.ShowHelp(this, helpModule, helpId);
            }
        }

        /// <summary>
        /// Double-clicking a data row accepts like OK, while the header row (row index -1) is
        /// ignored. The buttons flow right to left, so Help ends up rightmost and OK leftmost.
        /// </summary>
        private void InitializeComponent()
        {
            grid = new GDBGrid();
            buttonOK = new Button();
            buttonCancel = new Button();
            buttonHelp = new Button();
            var buttons = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // grid
            // 
            grid.Dock = DockStyle.Fill;
            grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) { DialogResult = DialogResult.OK; } };
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonHelp, buttonCancel, buttonOK });
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.MinimumSize = new Size(100, 28);
            buttonOK.Text = "*.L.OKBUTTON";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.Text = "*.L.CANCELBUTTON";
            buttonHelp.MinimumSize = new Size(100, 28);
            buttonHelp.Text = "*.L.HELPBUTTON";
            buttonHelp.Visible = false;
            buttonHelp.Click += ShowHelp;
            // 
            // FrmBrowse
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(640, 420);
            Controls.Add(grid);
            Controls.Add(buttons);
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            HelpRequested += (s, e) => ShowHelp(s, e);
            ResumeLayout(false);
            PerformLayout();
            ApplicationObjects.DataDictionary?.InitAllFields(buttons, false, false);
        }
    }
}
