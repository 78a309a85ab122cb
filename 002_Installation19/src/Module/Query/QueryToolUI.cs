/*
 * A WinForms query builder: the criteria table, bound to the upper grid, holds one statement per
 * row, and BuildStatements checks those rows and turns them into QueryStatement objects that the
 * selected module's QueryBase saves, loads and runs by title. The fields query, fields,
 * loadedTitle and loadedPredefined describe the source and the saved query shown. The
 * criteriaChanged flag is raised by table events unless loading is set. The constructor's
 * LoadSources selects the first source, and that selection loads its fields, record types, saved
 * queries and an empty query. Every action that would replace the grid's statements asks
 * CheckForChanges first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The query tool: one statement per row (parentheses, field, operator, value and the join to the next
    /// statement), saved as the criteria of tbl_A_DatabaseQuery of the school database through the module's query.
    /// </summary>
    public class QueryToolUI : UserControl
    {
        /// <summary>
        /// These are the only operators BuildStatements accepts, and also the items of the Operator
        /// column; the two that start with IS always get the value NULL.
        /// </summary>
        private static readonly string[] Operators = { "=", "<>", "<", "<=", ">", ">=", "LIKE", "NOT LIKE", "IS", "IS NOT" };

        /// <summary>
        /// The bound data of the criteria grid, with columns set in InitializeComponent; OfferRow
        /// keeps a blank row at its end, and blank rows are skipped when statements are built.
        /// </summary>
        private readonly DataTable criteria = new DataTable("Criteria");
        /// <summary>
        /// Module name and query object, in the order of comboSource's items, so the combo's index
        /// is also the index into this list.
        /// </summary>
        private readonly List<KeyValuePair<string, QueryBase>> sources = new List<KeyValuePair<string, QueryBase>>();
        /// <summary>
        /// The source now selected, null before the first selection; it is compared by reference to
        /// tell a real change of source from a reselection.
        /// </summary>
        private QueryBase query;
        /// <summary>
        /// Query fields of the current source; BuildStatements also reads its ModuleOfField and ID
        /// columns, which only GetQueryFields supplies.
        /// </summary>
        private DataTable fields;
        private DataTable results;
        /// <summary>
        /// Empty while no saved query is open: running and adding to the desktop refuse then, and
        /// Save asks for a title.
        /// </summary>
        private string loadedTitle = string.Empty;
        /// <summary>
        /// A predefined query is never saved over: Save treats it like a new query and asks for a
        /// title.
        /// </summary>
        private bool loadedPredefined;
        private bool criteriaChanged;
        /// <summary>
        /// Set while the code itself changes the grid or the query list, so those changes neither
        /// mark criteria as changed nor reopen a query.
        /// </summary>
        private bool loading;

        private ComboBox comboSource;
        private ComboBox comboQuery;
        private Button buttonNew;
        private Button buttonSave;
        private Button buttonSaveAs;
        private DataGridView gridCriteria;
        private ComboBox comboRecordType;
        private Button buttonRun;
        private Button buttonOpen;
        private Button buttonDesktop;
        private Label labelCount;
        private GDBGrid gridResults;

        public QueryToolUI()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent: selecting the first source raises
            // ComboSource_SelectedIndexChanged, which uses the grid and combos built there.
            this.LoadSources();
        }

        /// <summary>
        /// Asks what to do with criteria not saved: save them, drop them or stay
        /// </summary>
        /// <returns>True if the changes remain (the user stayed or the save failed)</returns>
        public bool CheckForChanges()
        {
            // A cell still being typed into is committed first, so its edit reaches criteria and
            // counts as a change.
            this.EndEdit();
            bool keep = false;
            if (this.criteriaChanged)
            {
                switch (ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        // The query is saved under its own title, or under one that is asked for;
                        // if the save fails or is abandoned, the changes remain and the caller
                        // stays.
                        keep = !this.Save(false);
                        break;

                    case DialogResult.No:
                        // Only the flag is cleared; the statements stay in the grid until the
                        // caller loads others.
                        this.criteriaChanged = false;
                        break;

                    // Cancel, or closing the box, keeps the user on the current criteria.
                    default:
                        keep = true;
                        break;
                }
            }

            return keep;
        }

        /// <summary>
        /// Runs the saved query shown (saving changed criteria first) and lists the records it selects
        /// </summary>
        /// <returns>True if the query ran</returns>
        public bool RunQuery()
        {
            // The run reads the saved criteria, so changes must be saved first; a true result here
            // means the user stayed or the save failed.
            if (this.CheckForChanges() || this.query == null)
            {
                return false;
            }

            // A query that was never saved has no title to run by.
            if (string.IsNullOrEmpty(this.loadedTitle))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                return false;
            }

            QueryBase.RecordType recordtype = this.SelectedRecordType();
            DataTable found = null;
            Cursor = Cursors.WaitCursor;
            try
            {
                // The query runs by its saved title and not from the grid's rows.
                found = this.query.RunQuery(this.loadedTitle, recordtype, false);
            }
            catch (Exception ex)
            {
                // A failure is logged, and with found still null it is reported as an invalid
                // query below.
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            if (found == null)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                return false;
            }

            this.results = found;
            this.ShowResults(found);
            this.labelCount.Text = string.Format(ApplicationObjects.DataDictionary.GetText("B.L.QueryRecordsFound"), found.DefaultView.Count);
            // Opening the students needs an SSNORIG column, at least one row and the file menu
            // entry role.
            this.buttonOpen.Enabled = found.Columns.Contains("SSNORIG") && found.Rows.Count > 0 && Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Entry");
            return true;
        }

        /// <summary>
        /// The kind of records chosen to show (the list may hold the kinds by name or by number)
        /// </summary>
        private QueryBase.RecordType SelectedRecordType()
        {
            object value = this.comboRecordType.SelectedValue;
            // Values can come as the enum itself, as its name (for example "All" parsed by name),
            // or as a number such as 2 converted to the enum; nothing selected gives All.
            if (value is QueryBase.RecordType type)
            {
                return type;
            }

            if (value is string name && Enum.TryParse(name, out QueryBase.RecordType named))
            {
                return named;
            }

            return value == null || value is DBNull ? QueryBase.RecordType.All : (QueryBase.RecordType)Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lists the modules whose query the tool can work on
        /// </summary>
        private void LoadSources()
        {
            // With no global module or no registered queries the loop has nothing to do, and the
            // fallback below applies.
            foreach (KeyValuePair<string, QueryBase> registered in GlobalModule.Instance?.OpenStudentBar.Queries ?? Enumerable.Empty<KeyValuePair<string, QueryBase>>())
            {
                //each module hands out a query object of its own for the tool
                CoordinateEventArgs request = new CoordinateEventArgs { DestinationIdentifierCode = registered.Value.Module, Hint = CoordinateOptions.GetQueryObject.ToString() };
                // When the module answers the request with a QueryBase, that object is used;
                // otherwise the tool uses the one registered on the bar.
                QueryBase own = GlobalModule.Instance.OnRequestCoordination(ref request) ? request.Data as QueryBase : null;
                this.sources.Add(new KeyValuePair<string, QueryBase>(registered.Key, own ?? registered.Value));
            }

            // Ensures at least one source: a GlobalQuery under the global module's name, or
            // "Global".
            if (this.sources.Count == 0)
            {
                this.sources.Add(new KeyValuePair<string, QueryBase>(GlobalModule.Instance?.Name ?? "Global", new GlobalQuery()));
            }

            this.comboSource.Items.AddRange(this.sources.Select(s => (object)s.Key).ToArray());
            // Raises ComboSource_SelectedIndexChanged, which loads this first source.
            this.comboSource.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows the fields, saved queries and kinds of records of the chosen module's query
        /// </summary>
        private void ComboSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A reselection of the current source returns here, and so does the event raised by
            // the revert below.
            if (this.comboSource.SelectedIndex < 0 || this.sources[this.comboSource.SelectedIndex].Value == this.query)
            {
                return;
            }

            if (this.CheckForChanges())
            {
                // The user stayed, so the combo goes back to the current source. On the first load
                // nothing has changed, so this branch is not reached while query is null.
                this.comboSource.SelectedIndex = this.sources.FindIndex(s => s.Value == this.query);
                return;
            }

            this.query = this.sources[this.comboSource.SelectedIndex].Value;
            // Without fields, an empty table gets the three columns the field list column binds
            // to.
            this.fields = this.query.GetQueryFields() ?? new DataTable();
            if (!this.fields.Columns.Contains("QryFieldID"))
            {
                this.fields.Columns.Add("QryFieldID", typeof(int));
                this.fields.Columns.Add("Caption", typeof(string));
                this.fields.Columns.Add("TableFieldName", typeof(string));
            }

            // The field list shows captions sorted alphabetically and stores QryFieldID.
            DataView fieldview = new DataView(this.fields, string.Empty, "Caption", DataViewRowState.CurrentRows);
            DataGridViewComboBoxColumn fieldcolumn = (DataGridViewComboBoxColumn)this.gridCriteria.Columns["FieldID"];
            fieldcolumn.DataSource = fieldview;
            fieldcolumn.ValueMember = "QryFieldID";
            fieldcolumn.DisplayMember = "Caption";

            DataTable recordtypes = null;
            try
            {
                // A failure is logged silently and the list falls back to a single All entry.
                recordtypes = this.query.GetSupportedRecordTypes();
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database, ExceptionLoggingEnum.LoggingVerbosity.Silence);
            }

            if (recordtypes == null || recordtypes.Rows.Count == 0)
            {
                recordtypes = new DataTable();
                recordtypes.Columns.Add("Value", typeof(QueryBase.RecordType));
                recordtypes.Columns.Add("DisplayValue", typeof(string));
                recordtypes.Rows.Add(QueryBase.RecordType.All, ApplicationObjects.DataDictionary.GetText("*.L.AllRecords"));
            }

            // The data source is cleared before the members are set, so binding happens once with
            // the new members and the new table.
            this.comboRecordType.DataSource = null;
            this.comboRecordType.DisplayMember = "DisplayValue";
            this.comboRecordType.ValueMember = "Value";
            this.comboRecordType.DataSource = recordtypes;

            // The saved queries are listed with none selected, then an empty query is started;
            // NewQuery also clears the change flag.
            this.LoadQueryList(string.Empty);
            this.NewQuery();
        }

        /// <summary>
        /// Lists the saved queries of the module, predefined ones marked
        /// </summary>
        private void LoadQueryList(string select)
        {
            DataTable list = this.query.ListAvailableQueries(true) ?? new DataTable();
            // Keeps ComboQuery_SelectedIndexChanged from opening a query while the list is rebound
            // and reselected.
            this.loading = true;
            try
            {
                this.comboQuery.DataSource = null;
                this.comboQuery.DisplayMember = "Title";
                this.comboQuery.ValueMember = "Title";
                this.comboQuery.DataSource = list.DefaultView;
                this.comboQuery.SelectedIndex = -1;
                if (!string.IsNullOrEmpty(select))
                {
                    this.comboQuery.SelectedValue = select;
                }
            }
            finally
            {
                this.loading = false;
            }
        }

        private void ComboQuery_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while rebinding, when no title is selected, or when the title chosen is the
            // one already open.
            if (this.loading || !(this.comboQuery.SelectedValue is string title) || title == this.loadedTitle)
            {
                return;
            }

            if (this.CheckForChanges())
            {
                // The user stayed: the list is rebuilt with the open title selected again, and the
                // loading guard stops it from being reopened.
                this.LoadQueryList(this.loadedTitle);
                return;
            }

            // The list is rebuilt with the chosen title selected before its statements replace the
            // grid.
            this.LoadQueryList(title);
            this.OpenQuery(title);
        }

        /// <summary>
        /// Shows the statements of a saved query
        /// </summary>
        private void OpenQuery(string title)
        {
            // When loading fails, the grid, the title and the change flag are left as they were.
            if (!this.query.LoadQuery(title))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                return;
            }

            DataRowView listed = (this.comboQuery.DataSource as DataView)?.Cast<DataRowView>().FirstOrDefault(r => (string)r["Title"] == title);
            // The flag is false when the title is not listed or the list has no Predefined column.
            this.loadedPredefined = listed != null && listed.Row.Table.Columns.Contains("Predefined") && Convert.ToBoolean(listed["Predefined"]);
            this.loadedTitle = title;

            this.loading = true;
            try
            {
                this.criteria.Rows.Clear();
                foreach (QueryStatement statement in this.query.GetQueryStatement())
                {
                    // Flags are tested in this order, so a statement marked as both parameter and
                    // keyword shows as P.
                    string kind = statement.IsValueParameter ? "P" : statement.IsValueKeyword ? "K" : statement.IsValueField ? "F" : "V";
                    string value = statement.Value;
                    if (kind == "F")
                    {
                        // A field value is stored as a table field name; it is shown by caption,
                        // matched ignoring case, and kept as stored when no field matches.
                        DataRow field = this.fields.Rows.Cast<DataRow>().FirstOrDefault(r => string.Equals(r["TableFieldName"].ToString(), value, StringComparison.OrdinalIgnoreCase));
                        value = field == null ? value : field["Caption"].ToString();
                    }

                    // A field id unknown to the current source is shown blank.
                    this.criteria.Rows.Add(
                        statement.NumberOfBeginParen,
                        this.fields.Select(string.Format(CultureInfo.InvariantCulture, "QryFieldID = {0}", statement.FieldID)).Length > 0 ? (object)statement.FieldID : DBNull.Value,
                        statement.Operator,
                        kind,
                        value,
                        statement.NumberOfEndParen,
                        statement.StatementJoin ?? string.Empty);
                }

                // AcceptChanges and the new blank row run under loading, so opening never marks
                // the criteria as changed.
                this.criteria.AcceptChanges();
                this.OfferRow();
            }
            finally
            {
                this.loading = false;
            }

            this.criteriaChanged = false;
            this.buttonDesktop.Enabled = true;
            // Results from an earlier run no longer match the query shown.
            this.ClearResults();
        }

        /// <summary>
        /// Starts a new query with no statements
        /// </summary>
        private void NewQuery()
        {
            this.loading = true;
            try
            {
                this.criteria.Rows.Clear();
                this.criteria.AcceptChanges();
                this.OfferRow();
                // Under loading, deselecting the saved query does not trigger opening one.
                this.comboQuery.SelectedIndex = -1;
            }
            finally
            {
                this.loading = false;
            }

            this.loadedTitle = string.Empty;
            this.loadedPredefined = false;
            this.criteriaChanged = false;
            // With no title there is nothing saved to put on the desktop.
            this.buttonDesktop.Enabled = false;
            this.ClearResults();
        }

        private void ClearResults()
        {
            this.results = null;
            this.ShowResults(new DataTable());
            this.labelCount.Text = string.Empty;
            // Open stays off until a run succeeds and fills results.
            this.buttonOpen.Enabled = false;
        }

        /// <summary>
        /// Shows records in the results grid, which binds them at once and needs its window for that
        /// </summary>
        private void ShowResults(DataTable records)
        {
            if (!this.gridResults.IsHandleCreated)
            {
                // Reading Handle creates the window. This matters because the constructor reaches
                // this through LoadSources, NewQuery and ClearResults before the control is shown.
                _ = this.gridResults.Handle;
            }

            this.gridResults.Data = records;
        }

        /// <summary>
        /// Turns the rows of the grid into query statements, checking each
        /// </summary>
        /// <returns>The statements, null when one is not complete or the parentheses don't match</returns>
        private QueryStatement[] BuildStatements()
        {
            List<QueryStatement> statements = new List<QueryStatement>();
            // Open parentheses so far. For example, rows "((" then ")" then ")" give 2, 1, 0; a
            // row that closes more than is open makes the depth negative and is rejected.
            int depth = 0;
            // Deleted rows and blank rows, including the row OfferRow keeps at the end, are left
            // out.
            foreach (DataRow row in this.criteria.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && !IsEmptyRow(r)))
            {
                DataRow field = row.IsNull("FieldID") ? null : this.fields.Select(string.Format(CultureInfo.InvariantCulture, "QryFieldID = {0}", row["FieldID"])).FirstOrDefault();
                string op = row["Operator"] as string ?? string.Empty;
                string kind = row["ValueType"] as string ?? "V";
                string value = (row["Value"] as string ?? string.Empty).Trim();
                // A row with a value but no known field, or with an operator not in the list, is
                // shown at its field cell.
                if (field == null || !Operators.Contains(op))
                {
                    this.ShowInvalidRow(row, "FieldID");
                    return null;
                }

                // Covers both IS and IS NOT: the typed value is replaced by NULL as a plain value.
                if (op.StartsWith("IS", StringComparison.OrdinalIgnoreCase))
                {
                    kind = "V";
                    value = "NULL";
                }
                else if (kind == "F")
                {
                    // A field value may be typed as a caption or as a table field name, ignoring
                    // case; it is stored as the table field name.
                    DataRow other = this.fields.Rows.Cast<DataRow>().FirstOrDefault(r => string.Equals(r["Caption"].ToString(), value, StringComparison.OrdinalIgnoreCase) || string.Equals(r["TableFieldName"].ToString(), value, StringComparison.OrdinalIgnoreCase));
                    if (other == null)
                    {
                        this.ShowInvalidRow(row, "Value");
                        return null;
                    }

                    value = other["TableFieldName"].ToString();
                }
                else if (kind == "P")
                {
                    // Parameter statements store no value; the value is asked for when the query
                    // is put on the desktop.
                    value = string.Empty;
                }
                else if (value.Length == 0 || (kind == "K" && !value.TrimStart().StartsWith("@Today", StringComparison.OrdinalIgnoreCase)))
                {
                    this.ShowInvalidRow(row, "Value");
                    return null;
                }

                // Blank parenthesis cells count as 0.
                int begin = row.IsNull("BeginParen") ? 0 : Convert.ToInt32(row["BeginParen"]);
                int end = row.IsNull("EndParen") ? 0 : Convert.ToInt32(row["EndParen"]);
                depth += begin - end;
                if (depth < 0)
                {
                    this.ShowInvalidRow(row, "EndParen");
                    return null;
                }

                // ID is the statement's 0-based position among the rows kept; Field is built from
                // the field's module and id as "module.F.id".
                statements.Add(new QueryStatement
                {
                    ID = (uint)statements.Count,
                    Field = string.Format("{0}.F.{1}", field["ModuleOfField"], field["ID"]),
                    FieldID = Convert.ToInt32(field["QryFieldID"]),
                    Operator = op,
                    Value = value,
                    IsValueField = kind == "F",
                    IsValueParameter = kind == "P",
                    IsValueKeyword = kind == "K",
                    NumberOfBeginParen = begin,
                    NumberOfEndParen = end,
                    StatementJoin = row["Join"] as string ?? string.Empty
                });
            }

            // The query is rejected unless its parentheses balance, it has at least one statement,
            // and every statement but the last has a join.
            if (depth != 0 || statements.Count == 0 || statements.Take(statements.Count - 1).Any(s => string.IsNullOrEmpty(s.StatementJoin)))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                return null;
            }

            // Whatever join the last statement carries is dropped.
            statements[statements.Count - 1].StatementJoin = string.Empty;
            return statements.ToArray();
        }

        private void ShowInvalidRow(DataRow row, string column)
        {
            ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
            int index = this.criteria.Rows.IndexOf(row);
            // The grid row with the same index is made current, so the user lands on the faulty
            // cell; the bounds check guards against rows that are not shown.
            if (index >= 0 && index < this.gridCriteria.Rows.Count)
            {
                this.gridCriteria.CurrentCell = this.gridCriteria.Rows[index].Cells[column];
            }
        }

        /// <summary>
        /// Saves the statements under the query's title, or under a new title
        /// </summary>
        /// <param name="asnew">True to ask a new title</param>
        /// <returns>True if the query was saved</returns>
        private bool Save(bool asnew)
        {
            this.EndEdit();
            QueryStatement[] statements = this.BuildStatements();
            if (statements == null)
            {
                return false;
            }

            // original is empty when saving as new or when a predefined query is open, which
            // forces asking for a title; otherwise the query is saved over its own title.
            string original = asnew || this.loadedPredefined ? string.Empty : this.loadedTitle;
            string title = original;
            if (string.IsNullOrEmpty(title))
            {
                title = this.AskTitle();
                if (string.IsNullOrEmpty(title))
                {
                    return false;
                }

                // A new title that matches a listed one, ignoring case, is refused, so asking for
                // a title never overwrites a saved query.
                if ((this.comboQuery.DataSource as DataView)?.Cast<DataRowView>().Any(r => string.Equals((string)r["Title"], title, StringComparison.OrdinalIgnoreCase)) == true)
                {
                    ApplicationObjects.DataDictionary.MessageBox("B.M.QueryTitleExists", new object[] { title }, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            if (!this.query.SaveQuery(original, title, statements))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The flag is cleared before reopening, so the grid shows the stored form: field
            // values as captions, blank rows gone, and no join on the last statement.
            this.criteriaChanged = false;
            this.LoadQueryList(title);
            this.OpenQuery(title);
            GlobalModule.Instance?.ParentApplication?.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
            return true;
        }

        /// <summary>
        /// Asks the title a query is saved under
        /// </summary>
        private string AskTitle()
        {
            // The dialog starts with the current title and allows at most 100 characters; Cancel
            // or closing gives an empty string, which Save treats as abandoning.
            using (Form form = new Form { Text = ApplicationObjects.DataDictionary.GetText("*.L.SAVEASBUTTON"), ClientSize = new Size(420, 90), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, ShowIcon = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox title = new TextBox { Left = 12, Top = 14, Width = 396, MaxLength = 100, Text = this.loadedTitle };
                Button ok = new Button { Text = ApplicationObjects.DataDictionary.GetText("*.L.OKBUTTON"), Left = 212, Top = 50, Width = 95, DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = ApplicationObjects.DataDictionary.GetText("*.L.CANCELBUTTON"), Left = 313, Top = 50, Width = 95, DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { title, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(this) == DialogResult.OK ? title.Text.Trim() : string.Empty;
            }
        }

        /// <summary>
        /// Puts the saved query on the desktop's Queries, asking the values of its parameter statements
        /// </summary>
        private void AddToDesktop()
        {
            DesktopData settings = (Thread.CurrentPrincipal as SecurityAccess)?.Preferences?.DesktopSettings;
            // Nothing happens without desktop settings, without a saved title, when the user
            // stays, or when the saved query cannot be loaded. Loading after CheckForChanges makes
            // the desktop get the saved version.
            if (settings == null || string.IsNullOrEmpty(this.loadedTitle) || this.CheckForChanges() || !this.query.LoadQuery(this.loadedTitle))
            {
                return;
            }

            Dictionary<uint, string> parameters = null;
            // The IDs of the parameter statements; their values are read back from the query's
            // statements after the dialog closes with OK.
            uint[] asked = this.query.GetQueryStatement().Where(s => s.IsValueParameter).Select(s => s.ID).ToArray();
            if (asked.Length > 0)
            {
                using (FrmParamertizedQuery dialog = new FrmParamertizedQuery())
                {
                    dialog.SetParameterStatements(this.query);
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                }

                // Maps each parameter statement's ID to the value it holds after the dialog.
                parameters = this.query.GetQueryStatement().Where(s => asked.Contains(s.ID)).ToDictionary(s => s.ID, s => s.Value);
            }

            QueryBase.RecordType recordtype = this.SelectedRecordType();
            DesktopQuery item = new DesktopQuery(this.loadedTitle, this.query.Module, this.loadedTitle, this.loadedTitle, recordtype) { Parameters = parameters };
            settings.RemoveQuery(item);
            settings.AddQuery(item);
            // The settings are saved, then the desktop's Queries section is refreshed.
            settings.Save();
            settings.OnRefreshData(DesktopEnum.Section.Queries);
            GlobalModule.Instance?.ParentApplication?.SetStatusMessage(string.Format(ApplicationObjects.DataDictionary.GetText("B.M.QueryOnDesktop"), this.loadedTitle), 5);
        }

        private void EndEdit()
        {
            // Validate commits the focused editor's value, then EndEdit ends the cell edit.
            if (this.gridCriteria.IsCurrentCellInEditMode || this.gridCriteria.IsCurrentRowDirty)
            {
                this.Validate();
                this.gridCriteria.EndEdit();
            }
        }

        /// <summary>
        /// Tells whether a row of the grid holds no statement yet
        /// </summary>
        private static bool IsEmptyRow(DataRow row)
        {
            // A row counts once it has a field or a non-blank value, even if its other cells still
            // hold their defaults.
            return row.IsNull("FieldID") && string.IsNullOrWhiteSpace(row["Value"] as string);
        }

        /// <summary>
        /// Puts an empty statement at the end of the grid to type the next statement into, in place of the grid's
        /// own new row: Mono's grid loses or doubles the rows typed into its new row when it is bound to a table
        /// </summary>
        private void OfferRow()
        {
            // The previous loading value is restored afterwards, so callers already inside a
            // loading block stay in it, and the added row never counts as a change.
            bool wasloading = this.loading;
            this.loading = true;
            try
            {
                this.criteria.Rows.Add(this.criteria.NewRow());
            }
            finally
            {
                this.loading = wasloading;
            }
        }

        /// <summary>
        /// Offers the next empty statement when the user starts on the last one
        /// </summary>
        private void GridCriteria_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Only a blank last row triggers this, so there is always exactly one blank row below
            // the one being typed into.
            DataRowView view = e.RowIndex == this.gridCriteria.Rows.Count - 1 ? this.gridCriteria.Rows[e.RowIndex].DataBoundItem as DataRowView : null;
            if (view != null && IsEmptyRow(view.Row))
            {
                this.OfferRow();
            }
        }

        /// <summary>
        /// A choice in a list of the grid is taken at once, ending the edit
        /// </summary>
        private void GridCriteria_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is ComboBox combo)
            {
                // Removing before adding means the handler is attached only once when the grid
                // reuses its editing control.
                combo.SelectionChangeCommitted -= this.Combo_SelectionChangeCommitted;
                combo.SelectionChangeCommitted += this.Combo_SelectionChangeCommitted;
            }
        }

        /// <summary>
        /// Puts the value of the item chosen into the statement: Mono's list cell would store the item's text
        /// </summary>
        private void Combo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            DataGridViewComboBoxColumn column = this.gridCriteria.CurrentCell?.OwningColumn as DataGridViewComboBoxColumn;
            DataRowView row = this.gridCriteria.CurrentRow?.DataBoundItem as DataRowView;
            // Columns without a ValueMember, such as Join and Operator whose items are plain
            // strings, take the text itself.
            DataRowView item = column == null || string.IsNullOrEmpty(column.ValueMember) ? null : this.FindItem(column.Index, combo.Text, true);
            if (column == null || row == null || (item == null && !string.IsNullOrEmpty(column.ValueMember)))
            {
                return;
            }

            //the item is found by its text: Mono's list may give the item of another position
            object value = item == null ? combo.Text : item[column.ValueMember];
            // The edit is cancelled so the editor's own value is not written. Setting the bound
            // row and ending its edit raises RowChanged, which marks the criteria as changed.
            this.gridCriteria.CancelEdit();
            this.gridCriteria.EndEdit();
            row[column.DataPropertyName] = value;
            row.EndEdit();
            // The row is redrawn so CellFormatting shows the item's text.
            this.gridCriteria.InvalidateRow(this.gridCriteria.CurrentCell.RowIndex);
        }

        /// <summary>
        /// The row of a list column's items that holds a value (or, by display, a text)
        /// </summary>
        private DataRowView FindItem(int columnindex, object value, bool bydisplay)
        {
            DataGridViewComboBoxColumn column = this.gridCriteria.Columns[columnindex] as DataGridViewComboBoxColumn;
            // Columns whose items are plain strings have neither a DataView nor a DataTable, so no
            // item is found for them.
            DataView items = column?.DataSource as DataView ?? (column?.DataSource as DataTable)?.DefaultView;
            if (items == null || value == null || value is DBNull)
            {
                return null;
            }

            string member = bydisplay ? column.DisplayMember : column.ValueMember;
            // Both sides are compared as invariant strings, so a stored int 3 matches an item
            // value "3".
            return items.Cast<DataRowView>().FirstOrDefault(r => string.Equals(Convert.ToString(r[member], CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture), StringComparison.Ordinal));
        }

        /// <summary>
        /// A list column shows the text of its value: Mono's list cell would show the value
        /// </summary>
        private void GridCriteria_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The header row has a negative index and is skipped.
            DataRowView item = e.RowIndex < 0 ? null : this.FindItem(e.ColumnIndex, e.Value, false);
            if (item != null)
            {
                e.Value = item[((DataGridViewComboBoxColumn)this.gridCriteria.Columns[e.ColumnIndex]).DisplayMember];
                e.FormattingApplied = true;
            }
        }

        private void Criteria_Changed(object sender, EventArgs e)
        {
            if (!this.loading)
            {
                this.criteriaChanged = true;
            }
        }

        private void GridCriteria_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Bad cell values do not interrupt the user here; statements are checked when saved,
            // in BuildStatements.
            e.Cancel = true;
        }

        /// <summary>
        /// Builds the criteria columns with defaults, so a new row starts with 0 parentheses,
        /// operator "=", value type V and an empty join; table row changes and deletions feed
        /// Criteria_Changed. The grid binds to criteria with its own new row turned off, because
        /// OfferRow supplies one. Column headers and the value-type list are translated through the
        /// data dictionary, and the two button panels go through InitAllFields.
        /// </summary>
        private void InitializeComponent()
        {
            this.criteria.Columns.Add("BeginParen", typeof(int)).DefaultValue = 0;
            this.criteria.Columns.Add("FieldID", typeof(int));
            this.criteria.Columns.Add("Operator", typeof(string)).DefaultValue = "=";
            this.criteria.Columns.Add("ValueType", typeof(string)).DefaultValue = "V";
            this.criteria.Columns.Add("Value", typeof(string));
            this.criteria.Columns.Add("EndParen", typeof(int)).DefaultValue = 0;
            this.criteria.Columns.Add("Join", typeof(string)).DefaultValue = string.Empty;
            this.criteria.RowChanged += this.Criteria_Changed;
            this.criteria.RowDeleted += this.Criteria_Changed;

            this.comboSource = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, Name = "comboSource" };
            this.comboQuery = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, Name = "comboQuery" };
            this.buttonNew = new Button { AutoSize = true, Name = "buttonNew", Text = "*.L.ADDBUTTON" };
            this.buttonSave = new Button { AutoSize = true, Name = "buttonSave", Text = "*.L.SAVEBUTTON" };
            this.buttonSaveAs = new Button { AutoSize = true, Name = "buttonSaveAs", Text = "*.L.SAVEASBUTTON" };
            this.comboRecordType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220, Name = "comboRecordType" };
            this.buttonRun = new Button { AutoSize = true, Name = "buttonRun", Text = "B.L.QueryRun" };
            this.buttonOpen = new Button { AutoSize = true, Name = "buttonOpen", Text = "B.L.QueryOpenStudents", Enabled = false };
            this.buttonDesktop = new Button { AutoSize = true, Name = "buttonDesktop", Text = "B.L.QueryAddToDesktop", Enabled = false };
            this.labelCount = new Label { AutoSize = true, Anchor = AnchorStyles.Left, Name = "labelCount" };
            this.gridCriteria = new DataGridView { Dock = DockStyle.Fill, Name = "gridCriteria", AutoGenerateColumns = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, AllowUserToAddRows = false };
            this.gridResults = new GDBGrid { Dock = DockStyle.Fill, Name = "gridResults", ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false };

            DataGridViewComboBoxColumn join = new DataGridViewComboBoxColumn { Name = "Join", DataPropertyName = "Join", HeaderText = "B.L.QueryJoin", FillWeight = 40 };
            join.Items.AddRange(string.Empty, "AND", "OR");
            DataGridViewComboBoxColumn op = new DataGridViewComboBoxColumn { Name = "Operator", DataPropertyName = "Operator", HeaderText = "B.L.QueryOperator", FillWeight = 50 };
            op.Items.AddRange(Operators.Cast<object>().ToArray());
            DataTable kinds = new DataTable();
            kinds.Columns.Add("Value", typeof(string));
            kinds.Columns.Add("Display", typeof(string));
            kinds.Rows.Add("V", "B.L.QueryValue");
            kinds.Rows.Add("F", "B.L.QueryValueField");
            kinds.Rows.Add("P", "B.L.QueryValueParameter");
            kinds.Rows.Add("K", "B.L.QueryValueKeyword");
            foreach (DataRow kind in kinds.Rows)
            {
                kind["Display"] = ApplicationObjects.DataDictionary.GetText((string)kind["Display"]);
            }

            this.gridCriteria.Columns.AddRange(new DataGridViewColumn[]
            {
                new DataGridViewTextBoxColumn { Name = "BeginParen", DataPropertyName = "BeginParen", HeaderText = "(", FillWeight = 15 },
                new DataGridViewComboBoxColumn { Name = "FieldID", DataPropertyName = "FieldID", HeaderText = "B.L.QueryField", FillWeight = 150 },
                op,
                new DataGridViewComboBoxColumn { Name = "ValueType", DataPropertyName = "ValueType", HeaderText = "B.L.QueryValueType", FillWeight = 60, DataSource = kinds, ValueMember = "Value", DisplayMember = "Display" },
                new DataGridViewTextBoxColumn { Name = "Value", DataPropertyName = "Value", HeaderText = "B.L.QueryValue", FillWeight = 120 },
                new DataGridViewTextBoxColumn { Name = "EndParen", DataPropertyName = "EndParen", HeaderText = ")", FillWeight = 15 },
                join
            });
            this.gridCriteria.DataSource = this.criteria;
            this.gridCriteria.DataError += this.GridCriteria_DataError;
            this.gridCriteria.CellBeginEdit += this.GridCriteria_CellBeginEdit;
            this.gridCriteria.EditingControlShowing += this.GridCriteria_EditingControlShowing;
            this.gridCriteria.CellFormatting += this.GridCriteria_CellFormatting;

            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = true, Padding = new Padding(4) };
            top.Controls.AddRange(new Control[]
            {
                new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = "B.L.QuerySource", Margin = new Padding(3, 8, 3, 3) }, this.comboSource,
                new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = "*.L.SELECTQUERY", Margin = new Padding(3, 8, 3, 3) }, this.comboQuery,
                this.buttonNew, this.buttonSave, this.buttonSaveAs
            });

            FlowLayoutPanel middle = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, WrapContents = true, Padding = new Padding(4) };
            middle.Controls.AddRange(new Control[]
            {
                new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = "B.L.QueryRecordType", Margin = new Padding(3, 8, 3, 3) }, this.comboRecordType,
                this.buttonRun, this.buttonOpen, this.buttonDesktop, this.labelCount
            });

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, Name = "split" };
            split.Panel1.Controls.Add(this.gridCriteria);
            split.Panel1.Controls.Add(middle);
            split.Panel2.Controls.Add(this.gridResults);

            this.comboSource.SelectedIndexChanged += this.ComboSource_SelectedIndexChanged;
            this.comboQuery.SelectedIndexChanged += this.ComboQuery_SelectedIndexChanged;
            this.buttonNew.Click += (s, e) =>
            {
                if (!this.CheckForChanges())
                {
                    this.NewQuery();
                }
            };
            this.buttonSave.Click += (s, e) => this.Save(false);
            this.buttonSaveAs.Click += (s, e) => this.Save(true);
            this.buttonRun.Click += (s, e) => this.RunQuery();
            this.buttonOpen.Click += (s, e) => GlobalModule.Instance.OpenStudentBar.SetCustomStudentList(this.results);
            this.buttonDesktop.Click += (s, e) => this.AddToDesktop();

            this.Controls.Add(split);
            this.Controls.Add(top);
            this.Name = "QueryToolUI";
            this.Size = new Size(800, 500);
            foreach (DataGridViewColumn column in this.gridCriteria.Columns)
            {
                column.HeaderText = ApplicationObjects.DataDictionary.GetText(column.HeaderText);
            }

            ApplicationObjects.DataDictionary.InitAllFields(top, false, false);
            ApplicationObjects.DataDictionary.InitAllFields(middle, false, false);
        }
    }
}
