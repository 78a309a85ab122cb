/*
 * Asks how to choose the records a run works on and leaves the answer in QueryTitle and
 * SelectedRecords once OK sets DialogResult. The constructor fills the query list from the
 * module's query, and the radio buttons decide which of the combo and the Select button are
 * usable. Select first raises BrowseData so the caller can give records, falls back to running the
 * chosen saved query, then shows a second modal grid where rows are picked; that pick is held in
 * pickedRecords until OK. OK checks the chosen mode before setting both outputs.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Asks which records a report or process works on: all records, the records a saved query selects,
    /// or records the user picks one by one from a list.
    /// </summary>
    public class FrmSelectionCriteria : Form
    {
        /// <summary>
        /// May be null: LoadQueries then binds an empty list, no title can be chosen, and RunQuery
        /// is never reached.
        /// </summary>
        private readonly QueryBase query;
        /// <summary>
        /// Passed to RunQuery when the chosen query's records are fetched for picking.
        /// </summary>
        private readonly QueryBase.RecordType recordType;
        private readonly bool includeParameterQueries;
        private RadioButton radioAll;
        private RadioButton radioQuery;
        private RadioButton radioSelect;
        private ComboBox comboQuery;
        private Button buttonSelect;
        private Label labelSelected;
        private Button buttonOK;
        private Button buttonCancel;
        /// <summary>
        /// Set only by a completed pick and kept when the user switches modes; OK reads it only in
        /// pick mode.
        /// </summary>
        private DataTable pickedRecords;
        /// <summary>
        /// Starts true to match the select controls, which are visible by default.
        /// </summary>
        private bool allowSelectRecords = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSelectionCriteria"/> class.
        /// </summary>
        /// <param name="query">The query of the module whose saved queries are offered.</param>
        /// <param name="recordtype">The kind of records the caller works on.</param>
        /// <param name="includeparameterqueries">True to offer the queries whose values are asked when they run.</param>
        public FrmSelectionCriteria(QueryBase query, QueryBase.RecordType recordtype, bool includeparameterqueries)
        {
            this.query = query;
            recordType = recordtype;
            includeParameterQueries = includeparameterqueries;
            InitializeComponent();
            LoadQueries();
        }

        /// <summary>
        /// Emitted when the user wants to pick records: the handler gives the records to pick from in Data.
        /// Without records given, the records of the chosen query are offered.
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<DataTable>> BrowseData;

        /// <summary>
        /// Gets the title of the chosen query, empty when all records or picked records were chosen.
        /// </summary>
        public string QueryTitle { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the records the user picked, null when all records or a query were chosen.
        /// </summary>
        public DataTable SelectedRecords { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user may pick records one by one.
        /// </summary>
        public bool AllowSelectRecords
        {
            get
            {
                return allowSelectRecords;
            }

            set
            {
                allowSelectRecords = value;
                radioSelect.Visible = value;
                buttonSelect.Visible = value;
                labelSelected.Visible = value;
                // Hiding the pick controls while pick mode is checked would leave no visible
                // checked option, so the choice moves to all records.
                if (!value && radioSelect.Checked)
                {
                    radioAll.Checked = true;
                }
            }
        }

        /// <summary>
        /// A failed listing is logged rather than shown, leaving only all records and picking
        /// available.
        /// </summary>
        private void LoadQueries()
        {
            DataTable queries = null;
            try
            {
                queries = query?.ListAvailableQueries(includeParameterQueries);
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger?.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
            }

            comboQuery.DisplayMember = "Title";
            comboQuery.ValueMember = "Title";
            // An empty view with a Title column, instead of null, keeps DisplayMember and
            // ValueMember valid so SelectedValue can still be read.
            comboQuery.DataSource = queries == null ? new DataView(new DataTable { Columns = { "Title" } }) : queries.DefaultView;
            // No query is preselected by the binding; the user has to choose one.
            comboQuery.SelectedIndex = -1;
            radioQuery.Enabled = comboQuery.Items.Count > 0;
            comboQuery.Enabled = false;
        }

        private void Radio_CheckedChanged(object sender, EventArgs e)
        {
            // The combo is also usable in pick mode, because there the chosen query is the
            // fallback source of records and its title is reported as QueryTitle.
            comboQuery.Enabled = radioQuery.Checked || (radioSelect.Checked && comboQuery.Items.Count > 0);
            buttonSelect.Enabled = radioSelect.Checked;
        }

        /// <summary>
        /// Offers the records to pick from: the caller's records, else the records of the chosen query.
        /// </summary>
        private void ButtonSelect_Click(object sender, EventArgs e)
        {
            SingleTypeCancelEventArgs<DataTable> browse = new SingleTypeCancelEventArgs<DataTable>();
            BrowseData?.Invoke(this, browse);
            // A handler can set Cancel to discard what it put in Data; null Data means no records
            // were given and the chosen query is tried.
            DataTable records = browse.Cancel ? null : browse.Data;

            if (records == null && comboQuery.SelectedValue is string title && !string.IsNullOrEmpty(title))
            {
                // The finally block restores the cursor even when RunQuery throws, and the
                // exception still leaves this handler.
                Cursor = Cursors.WaitCursor;
                try
                {
                    records = query.RunQuery(title, recordType, false);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }

            // Reached when the handler gave nothing and no query is chosen or the query returned
            // null.
            if (records == null)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                return;
            }

            if (records.Rows.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK);
                return;
            }

            DataTable picked = PickRecords(records);
            // Cancelling the picker returns null, which keeps the earlier pick and its count
            // label; a pick of 3 rows shows "3" followed by the records text.
            if (picked != null)
            {
                pickedRecords = picked;
                labelSelected.Text = string.Format("{0} {1}", picked.Rows.Count, ApplicationObjects.DataDictionary.GetText("*.L.DATARECORDS"));
            }
        }

        /// <summary>
        /// Shows the records in a grid where the user selects rows.
        /// </summary>
        /// <param name="records">The records to pick from.</param>
        /// <returns>The picked records, null when the user cancelled.</returns>
        private DataTable PickRecords(DataTable records)
        {
            using (Form form = new Form { Text = ApplicationObjects.DataDictionary.GetText("*.L.SELECTRECORDSBUTTON"), ClientSize = new Size(700, 460), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, ShowIcon = false, ShowInTaskbar = false })
            {
                GDBGrid grid = new GDBGrid { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                Button ok = new Button { Text = "*.L.OKBUTTON", MinimumSize = new Size(100, 28), DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "*.L.CANCELBUTTON", MinimumSize = new Size(100, 28), DialogResult = DialogResult.Cancel };
                Button all = new Button { Text = "*.L.SELECTALLBUTTON", MinimumSize = new Size(100, 28) };
                Button none = new Button { Text = "*.L.DESELECTALLBUTTON", MinimumSize = new Size(100, 28) };
                all.Click += (s, a) => grid.SelectAll();
                none.Click += (s, a) => grid.ClearSelection();
                buttons.Controls.AddRange(new Control[] { cancel, ok, none, all });
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                ApplicationObjects.DataDictionary.InitAllFields(buttons, false, false);

                form.CreateControl();

                // Mono makes no window handles for a form not yet shown; the grid's data binding posts its layout through its handle
                _ = grid.Handle;
                // The selection mode is set after the data is bound, and ClearSelection drops the
                // row the binding selects, so OK straight away gives the none-selected message
                // instead of one record.
                grid.Data = records;
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.MultiSelect = true;
                grid.ClearSelection();

                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }

                // An empty selection is treated like cancelling: null is returned, so the earlier
                // pick stays.
                if (grid.SelectedRows.Count == 0)
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK);
                    return null;
                }

                // Clone copies only the schema; each selected row is then imported, ordered by
                // grid index so the result follows display order and not click order.
                DataTable picked = records.Clone();
                foreach (DataGridViewRow row in grid.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index))
                {
                    // Rows not bound to a DataRowView are skipped.
                    if (row.DataBoundItem is DataRowView view)
                    {
                        picked.ImportRow(view.Row);
                    }
                }

                // The picked table's default view sorts the same way as the source.
                picked.DefaultView.Sort = records.DefaultView.Sort;
                return picked;
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            if (radioQuery.Checked)
            {
                // Query mode needs a non-empty title, else the dialog stays open.
                if (!(comboQuery.SelectedValue is string title) || string.IsNullOrEmpty(title))
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                    return;
                }

                QueryTitle = title;
                // Null records with a title tells the caller to run that query itself.
                SelectedRecords = null;
            }
            else if (radioSelect.Checked)
            {
                if (pickedRecords == null || pickedRecords.Rows.Count == 0)
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK);
                    return;
                }

                // The combo's title, possibly empty, is reported too, because picking may have
                // drawn on that query.
                QueryTitle = comboQuery.SelectedValue as string ?? string.Empty;
                SelectedRecords = pickedRecords;
            }
            else
            {
                QueryTitle = string.Empty;
                SelectedRecords = null;
            }

            // Setting DialogResult closes the modal dialog; the early returns above leave it open.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Radios sit in column 0 and their combo, Select button and count label in column 1;
        /// buttonSelect starts disabled because radioAll starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            radioAll = new RadioButton();
            radioQuery = new RadioButton();
            radioSelect = new RadioButton();
            comboQuery = new ComboBox();
            buttonSelect = new Button();
            labelSelected = new Label();
            buttonOK = new Button();
            buttonCancel = new Button();
            var layout = new TableLayoutPanel();
            var buttons = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // layout
            // 
            layout.Dock = DockStyle.Fill;
            layout.Padding = new Padding(8);
            layout.ColumnCount = 2;
            layout.RowCount = 4;
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.Controls.Add(radioAll, 0, 0);
            layout.Controls.Add(radioQuery, 0, 1);
            layout.Controls.Add(comboQuery, 1, 1);
            layout.Controls.Add(radioSelect, 0, 2);
            layout.Controls.Add(buttonSelect, 1, 2);
            layout.Controls.Add(labelSelected, 1, 3);
            // 
            // radios
            // 
            radioAll.AutoSize = true;
            radioAll.Checked = true;
            radioAll.Name = "radioAll";
            radioAll.Text = "*.L.AllRecords";
            radioAll.CheckedChanged += Radio_CheckedChanged;
            radioQuery.AutoSize = true;
            radioQuery.Name = "radioQuery";
            radioQuery.Text = "*.L.SELECTQUERY";
            radioQuery.CheckedChanged += Radio_CheckedChanged;
            radioSelect.AutoSize = true;
            radioSelect.Name = "radioSelect";
            radioSelect.Text = "*.L.SELECTRECORDSBUTTON";
            radioSelect.CheckedChanged += Radio_CheckedChanged;
            // 
            // comboQuery
            // 
            comboQuery.Dock = DockStyle.Fill;
            comboQuery.DropDownStyle = ComboBoxStyle.DropDownList;
            comboQuery.Name = "comboQuery";
            // 
            // buttonSelect
            // 
            buttonSelect.AutoSize = true;
            buttonSelect.Enabled = false;
            buttonSelect.Name = "buttonSelect";
            buttonSelect.Text = "*.L.SELECTBUTTON";
            buttonSelect.Click += ButtonSelect_Click;
            // 
            // labelSelected
            // 
            labelSelected.AutoSize = true;
            labelSelected.Name = "labelSelected";
            labelSelected.Text = string.Empty;
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            buttonOK.MinimumSize = new Size(100, 28);
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "*.L.OKBUTTON";
            buttonOK.Click += ButtonOK_Click;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "*.L.CANCELBUTTON";
            // 
            // FrmSelectionCriteria
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(480, 200);
            Controls.Add(layout);
            Controls.Add(buttons);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmSelectionCriteria";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "*.L.SELECTIONCRITERIABUTTON";
            ResumeLayout(false);
            PerformLayout();
            ApplicationObjects.DataDictionary?.InitAllFields(this, false, false);
        }
    }
}
