/*
 * Builds a setup screen with one tab for each setup area the current user's roles allow. The
 * single-row parameter table gets a form page; every other area is a grid page described by
 * TableSpec and ColumnSpec lists. LoadPage reads a grid page's tables into its own DataSet, ties
 * each child table to its parent with a DataRelation, binds each table through a DataView inside a
 * BindingSource, and filters each child grid to its parent's current record. Column-change and
 * list-change handlers derive values and number new records while the user edits. SavePage ends
 * edits, checks required columns and the page's validator, writes each changed table and reloads
 * the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// The packaging setup screen: system parameters, academic year profiles and their terms, funds and their
    /// remaining-need rules, award methodologies and their funds, budgets, user-defined formulas and SAP values.
    /// Each part is a page shown to the users holding its Packaging_TOOLS_ role; each page saves on its own.
    /// </summary>
    public class PackagingSetup : UserControl
    {
        /// <summary>
        /// Aid types of which only one fund may be set up (the federal funds the packaging looks up by type)
        /// </summary>
        private static readonly string[] SingleFundAidTypes = { "F", "E", "W", "K", "S", "U", "P", "D", "T" };

        /// <summary>
        /// Tables a user-defined formula takes its values from
        /// </summary>
        private static readonly string[] FormulaTables = { "Tbl_P_Student", "Tbl_A_Demographic", "Tbl_A_UserDatabase", "tbl_P_Fund" };

        /// <summary>
        /// Most user-defined formulas (USERFORMULA1-12 of the packaging record)
        /// </summary>
        private const int MaximumFormulas = 12;

        /// <summary>
        /// Only the grid pages, in the order AddPage added them; the system page is kept in
        /// separate fields. The constructor loads these pages and Dispose releases their data.
        /// </summary>
        private readonly List<SetupPage> pages = new List<SetupPage>();
        private TabControl tabControl1;
        /// <summary>
        /// Rows read by the last LoadSystemPage call. SaveSystemPage uses its row count to choose
        /// between UPDATE and INSERT, and it is replaced on every load.
        /// </summary>
        private DataTable parmGeneral;
        /// <summary>
        /// Controls of the system page; all of them stay null unless the user holds the System
        /// role. LoadSystemPage tests editNumAward to tell whether the page exists.
        /// </summary>
        private GEditBox editNumAward;
        private GEditBox editMaxAward;
        private CheckBox checkPellEfcMod;
        private GComboBox comboAwardLetterType;
        private GComboBox comboResultsDefStatus;
        private GComboBox comboPriorityDateType;
        private GEditBox editUserDefDateName;
        private GComboBox comboHouseCode;

        /// <summary>
        /// Creates the screen with the pages the user may use
        /// </summary>
        public PackagingSetup()
        {
            // Must run first because it creates tabControl1, which AddSystemPage and AddPage add
            // their tabs to.
            InitializeComponent();

            // Tabs appear in the order of these role checks. A user holding none of the roles gets
            // an empty tab control.
            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_System"))
            {
                AddSystemPage();
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Academic Year Profile"))
            {
                // Profiles and their terms. A term's key is CODE plus SEQUENCE: CODE is copied
                // from the current profile when the term is added, and SEQUENCE is numbered within
                // that profile by Binding_ListChanged.
                AddPage(new SetupPage("P.L.SetupAYP", null,
                    new TableSpec("tbl_P_Term", new[] { "CODE" },
                        Col("CODE", "P.F.AYPCODE(1)", ColumnKind.Key, true),
                        Col("TITLE", "P.F.AYPTITLE", ColumnKind.Text, true),
                        Col("PELLFORMULA", "P.F.PELLFORMULA", ColumnKind.List, true),
                        Col("PELL2PERC", "P.F.PELL2PERC", ColumnKind.Text, false, 0.0),
                        Col("EFCLENGTH", "P.F.EFCLENGTH", ColumnKind.Text, false),
                        Col("DEFAULT", "P.F.DEFAULT", ColumnKind.Check, false, false),
                        Col("STUDENTS", "P.F.TERM_STUDENTS", ColumnKind.ReadOnly, false, 0))
                    {
                        // LoadPage reads Audit by position: added by, added when, updated by,
                        // updated when. The column names differ from table to table, so each spec
                        // lists its own four.
                        Audit = new[] { "ADDID", "ADDDATETIME", "UPDID", "UPDATEDATETIME" }
                    },
                    new TableSpec("tbl_P_TermDefinition", new[] { "CODE", "SEQUENCE" },
                        Col("SEQUENCE", "P.F.TERMDEFSEQUENCE", ColumnKind.Counter, true),
                        Col("TERMDESC", "P.F.TERMDEFTERMDESC", ColumnKind.Text, true),
                        Col("ENROLLDESC", "P.F.TERMDEFENROLLDESC", ColumnKind.List, true),
                        Col("PELLPERC", "P.F.PELLPERC", ColumnKind.Text, false, 0.0),
                        Col("GRANTS", "P.F.GRANTS", ColumnKind.Text, false, 0.0),
                        Col("FSEOG", "P.F.FSEOG", ColumnKind.Text, false, 0.0),
                        Col("PERKINS", "P.F.PERKINS", ColumnKind.Text, false, 0.0),
                        Col("FWS", "P.F.FWS", ColumnKind.Text, false, 0.0),
                        Col("LOANS", "P.F.LOANS", ColumnKind.Text, false, 0.0),
                        Col("OTHERLOAN", "P.F.OTHERLOAN", ColumnKind.Text, false, 0.0))
                    {
                        // The parent must be an earlier spec of the same page, because LoadPage
                        // looks up the parent's table and binding while it builds the child.
                        Parent = "tbl_P_Term",
                        ParentColumns = new[] { "CODE" },
                        ChildColumns = new[] { "CODE" }
                    }));
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Fund Maintenance"))
            {
                // ValidateFunds runs at save time. CURRBALANCE is recomputed by
                // Table_ColumnChanged, and IMPORTEDDATA is Hidden, so it gets a default of false
                // but no grid column.
                AddPage(new SetupPage("P.L.SetupFunds", ValidateFunds,
                    new TableSpec("tbl_P_Fund", new[] { "CODE" },
                        Col("CODE", "P.F.FUNDCODE", ColumnKind.Key, true),
                        Col("TITLE", "P.F.FUNDTITLE", ColumnKind.Text, true),
                        Col("AIDTYPE", "P.F.FUNDAIDTYPE", ColumnKind.List, true),
                        Col("QUERY", "P.F.FUNDQUERY", ColumnKind.Query, false),
                        Col("BEGINBALANCE", "P.F.FUNDBEGINBALANCE", ColumnKind.Text, true, 0),
                        Col("ADJTOBALANCE", "P.F.FUNDADJUSTMENT", ColumnKind.Text, false, 0),
                        Col("FUNDAWARD", "P.F.FUNDAWARDED", ColumnKind.ReadOnly, false, 0),
                        Col("CURRBALANCE", "P.F.FUNDCURRENTBALANCE", ColumnKind.ReadOnly, false, 0),
                        Col("KEEP_FUND", "P.F.KEEP_FUND", ColumnKind.Check, false, false),
                        Col("STUDENTS", "P.F.FUNDSTUDENTS", ColumnKind.ReadOnly, false, 0),
                        Col("IMPORTEDDATA", null, ColumnKind.Hidden, false, false))
                    {
                        // This table records its updater in UPDATEID, not UPDID as the term table
                        // does.
                        Audit = new[] { "ADDID", "ADDDATETIME", "UPDATEID", "UPDATEDATETIME" }
                    },
                    new TableSpec("tbl_P_Fund_RemNeed", new[] { "CODE", "SEQUENCE" },
                        Col("SEQUENCE", "P.F.SEQUENCE", ColumnKind.Counter, true),
                        Col("MIN", "P.F.MIN", ColumnKind.Text, true),
                        Col("MAX", "P.F.MAX", ColumnKind.Text, true),
                        Col("AWARD", "P.F.AWARD", ColumnKind.Text, true))
                    {
                        // Remaining-need rules are keyed by fund CODE plus a SEQUENCE numbered
                        // within each fund.
                        Parent = "tbl_P_Fund",
                        ParentColumns = new[] { "CODE" },
                        ChildColumns = new[] { "CODE" }
                    }));
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Award Methodology"))
            {
                // Three levels: methodology, its funds, and each fund's remaining-need rules. A
                // fund's list entries come from the FUNDCODE column's data dictionary list plus
                // the codes the rows already hold.
                AddPage(new SetupPage("P.L.SetupMethodology", null,
                    new TableSpec("tbl_P_Methodology", new[] { "CODE" },
                        Col("CODE", "P.F.METHODOLOGY_CODE", ColumnKind.Key, true),
                        Col("TITLE", "P.F.TITLE", ColumnKind.Text, true),
                        Col("PRIORITY", "P.F.PRIORITY", ColumnKind.Text, true),
                        Col("QUERY", "P.F.QUERY", ColumnKind.Query, false),
                        Col("USEAMOUNTS", "P.F.USEAMOUNTS", ColumnKind.Check, false, false),
                        Col("SELF", "P.F.SELF", ColumnKind.Text, true),
                        Col("GIFT", "P.F.GIFT", ColumnKind.Text, true),
                        Col("STUDENTS", "P.F.METHODOLOGY_STUDENTS", ColumnKind.ReadOnly, false, 0)),
                    new TableSpec("tbl_P_MethodologyFunds", new[] { "CODE", "SEQUENCE" },
                        Col("SEQUENCE", "P.F.METHODOLOGYFUNDS_SEQUENCE", ColumnKind.Counter, true),
                        Col("FUNDCODE", "P.F.FUNDCODE", ColumnKind.List, true),
                        Col("FUNDPRIORITY", "P.F.FUNDPRIORITY", ColumnKind.Text, true),
                        Col("FUNDAWARDMIN", "P.F.FUNDAWARDMIN", ColumnKind.Text, true, 0),
                        Col("FUNDAWARDMAX", "P.F.FUNDAWARDMAX", ColumnKind.Text, true),
                        Col("FUNDEFCMIN", "P.F.FUNDEFCMIN", ColumnKind.Text, true, 0),
                        Col("FUNDEFCMAX", "P.F.FUNDEFCMAX", ColumnKind.Text, true))
                    {
                        // A methodology fund's SEQUENCE is numbered within its methodology, and
                        // its rules hang off CODE plus SEQUENCE.
                        Parent = "tbl_P_Methodology",
                        ParentColumns = new[] { "CODE" },
                        ChildColumns = new[] { "CODE" }
                    },
                    new TableSpec("tbl_P_Award_RemNeed", new[] { "CODE", "SEQUENCE", "FUNDCODE", "ROW" },
                        Col("ROW", "P.F.ROW", ColumnKind.Counter, true),
                        Col("MIN", "P.F.AWARD_REMNEED_MIN", ColumnKind.Text, true),
                        Col("MAX", "P.F.AWARD_REMNEED_MAX", ColumnKind.Text, true),
                        Col("AWARD", "P.F.AWARD_REMNEED_AWARD", ColumnKind.Text, true))
                    {
                        // The relation ties a rule to its methodology fund by CODE and SEQUENCE
                        // only. FUNDCODE, though part of the key, is copied from the parent when
                        // the rule is added and again whenever the parent's FUNDCODE changes
                        // (Table_ColumnChanged).
                        Parent = "tbl_P_MethodologyFunds",
                        ParentColumns = new[] { "CODE", "SEQUENCE" },
                        ChildColumns = new[] { "CODE", "SEQUENCE" },
                        Inherited = new[] { "FUNDCODE" }
                    }));
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Budgets"))
            {
                // Built as a list because the item columns and the user-defined pairs are
                // generated below.
                List<ColumnSpec> budget = new List<ColumnSpec>
                {
                    Col("CODE", "P.F.BUDGETCODE", ColumnKind.Key, true),
                    Col("TITLE", "P.F.BUDGETTITLE", ColumnKind.Text, true),
                    Col("PRIORITY", "P.F.BUDGETPRIORITY", ColumnKind.Text, true),
                    Col("QUERY", "P.F.BUDGETQUERY", ColumnKind.Query, false)
                };
                // Each cost item defaults to 0 and takes its caption item from its own name, e.g.
                // TUITION uses "P.F.TUITION".
                budget.AddRange(BudgetItems.Select(item => Col(item, "P.F." + item, ColumnKind.Text, false, 0)));
                // i runs from 1 to 5, giving five name/amount pairs USERDEFNAME1..5 and
                // USERDEFINED1..5. Table_ColumnChanged sums the same five amounts with Range(1,
                // 5).
                for (int i = 1; i < 6; i++)
                {
                    budget.Add(Col("USERDEFNAME" + i, "P.F.USERDEFNAME" + i, ColumnKind.Text, false));
                    budget.Add(Col("USERDEFINED" + i, "P.F.USERDEFINED" + i, ColumnKind.Text, false, 0));
                }

                // AMOUNT is read-only in the grid and is recomputed from the items whenever one
                // changes.
                budget.Add(Col("AMOUNT", "P.F.AMOUNT", ColumnKind.ReadOnly, false, 0));
                budget.Add(Col("PELLCOA", "P.F.BUDGETPELLCOA", ColumnKind.Text, false, 0));
                budget.Add(Col("STUDENTS", "P.F.STUDENTS", ColumnKind.ReadOnly, false, 0));
                AddPage(new SetupPage("P.L.SetupBudgets", null,
                    new TableSpec("tbl_P_Budget", new[] { "CODE" }, budget.ToArray())
                    {
                        // The budget table's audit columns hold dates under ADDDATE and UPDDATE.
                        Audit = new[] { "ADDID", "ADDDATE", "UPDID", "UPDDATE" }
                    }));
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_User-Defined Formulas"))
            {
                // The key is CODE; INDEX is a counter numbered over the whole table because the
                // spec has no parent. ValidateFormulas checks the row count and both operands when
                // the page is saved.
                AddPage(new SetupPage("P.L.SetupFormulas", ValidateFormulas,
                    new TableSpec("tbl_P_UserFormulas", new[] { "CODE" },
                        Col("INDEX", "P.F.INDEX", ColumnKind.Counter, true),
                        Col("CODE", "P.F.USERFORMULAS_CODE", ColumnKind.Key, true),
                        Col("TABLE1", "P.F.TABLE1", ColumnKind.List, true),
                        Col("FIELD1", "P.F.FIELD1", ColumnKind.Text, true),
                        Col("OPERAND", "P.F.OPERAND", ColumnKind.List, true),
                        Col("TABLE2", "P.F.TABLE2", ColumnKind.List, true),
                        Col("FIELD2", "P.F.FIELD2", ColumnKind.Text, true))));
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_SAP Values"))
            {
                // A single flat table keyed by SAPCODE, with no validator.
                AddPage(new SetupPage("P.L.SetupSAP", null,
                    new TableSpec("tbl_P_SAP", new[] { "SAPCODE" },
                        Col("SAPCODE", "P.F.SAPCODE", ColumnKind.Key, true),
                        Col("DESCRIPTION", "P.F.SAPDESCRIPTION", ColumnKind.Text, true),
                        Col("PKGFLAG", "P.F.PKGFLAG", ColumnKind.Check, false, false))));
            }

            // Called once every page and control has been created, so it covers all of them, and
            // before any data is loaded.
            ApplicationObjects.DataDictionary.InitAllFields(this, true, false);
            // Returns at once when the system page was not added.
            LoadSystemPage();
            // Reads and binds each grid page from the database.
            pages.ForEach(LoadPage);
        }

        /// <summary>
        /// What a column of a setup grid is
        /// </summary>
        private enum ColumnKind
        {
            /// <summary>Entered text or number</summary>
            Text,

            /// <summary>Yes/No</summary>
            Check,

            /// <summary>A value of the data dictionary item's list</summary>
            List,

            /// <summary>The title of a saved packaging query</summary>
            Query,

            /// <summary>Shown, kept up by the packaging</summary>
            ReadOnly,

            /// <summary>Entered when the record is added, fixed afterwards</summary>
            Key,

            /// <summary>Numbered when the record is added</summary>
            Counter,

            /// <summary>Not shown; keeps its value</summary>
            Hidden
        }

        /// <summary>
        /// Items of a budget that make up its amount
        /// </summary>
        private static IEnumerable<string> BudgetItems
        {
            // Returns a new array on each call. It is used both to build the budget columns and to
            // recompute AMOUNT.
            get { return new[] { "TUITION", "LOANFEE", "ROOM", "BOOKS", "TRANSPORTATION", "MISCELLANEOUS" }; }
        }

        #region System page

        /// <summary>
        /// Adds the page of the system parameters (tbl_P_ParmGeneral)
        /// </summary>
        private void AddSystemPage()
        {
            TabPage tab = new TabPage("P.L.SetupSystem") { Name = "tabSystem" };
            // Two columns: the caption column takes the width of its content, and the input column
            // takes the rest.
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            // Tag holds each control's data dictionary item name.
            editNumAward = new GEditBox { Name = "editNumAward", Tag = "P.F.NUMAWARD", Width = 60 };
            editMaxAward = new GEditBox { Name = "editMaxAward", Tag = "P.F.MAXAWARD", Width = 60 };
            checkPellEfcMod = new CheckBox { Name = "checkPellEfcMod", AutoSize = true };
            comboAwardLetterType = new GComboBox { Name = "comboAwardLetterType", Tag = "P.F.AWARDLTRTYPE", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
            comboResultsDefStatus = new GComboBox { Name = "comboResultsDefStatus", Tag = "P.F.RESULTSDEFSTATUS", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
            comboPriorityDateType = new GComboBox { Name = "comboPriorityDateType", Tag = "P.F.PRIORITY_DATETYPE", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
            editUserDefDateName = new GEditBox { Name = "editUserDefDateName", Tag = "P.F.USERDEF_DATENAME", Width = 250 };
            comboHouseCode = new GComboBox { Name = "comboHouseCode", Tag = "P.F.HOUSE", DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
            // The user-defined date name can be entered only while the priority date type is "U",
            // compared without regard to case.
            comboPriorityDateType.SelectedIndexChanged += (s, e) => editUserDefDateName.Enabled = string.Equals(comboPriorityDateType.SelectedValue as string, "U", StringComparison.OrdinalIgnoreCase);

            AddField(layout, "P.F.NUMAWARD[:]", editNumAward);
            AddField(layout, "P.F.MAXAWARD[:]", editMaxAward);
            AddField(layout, "P.F.AWARDLTRTYPE[:]", comboAwardLetterType);
            AddField(layout, "P.F.PELLEFCMOD[?]", checkPellEfcMod);
            AddField(layout, "P.F.RESULTSDEFSTATUS[:]", comboResultsDefStatus);
            AddField(layout, "P.F.PRIORITY_DATETYPE[:]", comboPriorityDateType);
            AddField(layout, "P.F.USERDEF_DATENAME[:]", editUserDefDateName);
            AddField(layout, "P.F.HOUSECODE[:]", comboHouseCode);
            // A blank label in an extra row that takes all remaining height, keeping the fields
            // packed at the top.
            layout.Controls.Add(new Label(), 0, layout.RowCount);
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layout.RowCount++;

            Button save = new Button { Name = "buttonSaveSystem", Text = "*.L.SAVEBUTTON", AutoSize = true, MinimumSize = new Size(100, 28) };
            // Undo reloads the parameters from the database, dropping whatever was entered.
            Button undo = new Button { Name = "buttonUndoSystem", Text = "P.L.UndoChanges", AutoSize = true, MinimumSize = new Size(100, 28) };
            save.Click += (s, e) => SaveSystemPage();
            undo.Click += (s, e) => LoadSystemPage();
            tab.Controls.Add(layout);
            tab.Controls.Add(ButtonBar(save, undo));
            tabControl1.TabPages.Add(tab);
        }

        /// <summary>
        /// Adds a captioned entry to a form layout
        /// </summary>
        private static void AddField(TableLayoutPanel layout, string caption, Control input)
        {
            // Appends at the current RowCount and then moves RowCount past it. Each call adds
            // exactly one row holding the caption in column 0 and the input in column 1.
            int row = layout.RowCount;
            layout.RowStyles.Add(new RowStyle());
            layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            layout.Controls.Add(input, 1, row);
            layout.RowCount = row + 1;
        }

        /// <summary>
        /// Shows the system parameters
        /// </summary>
        private void LoadSystemPage()
        {
            // With no system page there is nothing to fill, and the controls are null.
            if (editNumAward == null)
            {
                return;
            }

            parmGeneral = new DataTable("tbl_P_ParmGeneral");
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    // Reads every row, but only the first is shown and edited.
                    command.CommandText = "SELECT NUMAWARD, MAXAWARD, PELLEFCMOD, AWARDLTRTYPE, RESULTSDEFSTATUS, PRIORITY_DATETYPE, USERDEF_DATENAME, HOUSECODE FROM tbl_P_ParmGeneral";
                    parmGeneral.Load(command.ExecuteReader());
                }
            }

            // When the table is empty, row is null and every control gets a default: empty edits,
            // an unchecked box, and combo values "N", "A", "P" and "3".
            DataRow row = parmGeneral.Rows.Count > 0 ? parmGeneral.Rows[0] : null;
            // When row is null, row?[...] is null, which is not DBNull, so the edit gets null. A
            // database NULL also becomes null.
            editNumAward.Data = row?["NUMAWARD"] is DBNull ? null : row?["NUMAWARD"];
            editMaxAward.Data = row?["MAXAWARD"] is DBNull ? null : row?["MAXAWARD"];
            // False when there is no row or the column is NULL; otherwise the stored value is
            // converted to bool.
            checkPellEfcMod.Checked = row != null && !row.IsNull("PELLEFCMOD") && Convert.ToBoolean(row["PELLEFCMOD"], CultureInfo.InvariantCulture);
            comboAwardLetterType.SelectedValue = row?["AWARDLTRTYPE"] as string ?? "N";
            comboResultsDefStatus.SelectedValue = row?["RESULTSDEFSTATUS"] as string ?? "A";
            comboPriorityDateType.SelectedValue = row?["PRIORITY_DATETYPE"] as string ?? "P";
            editUserDefDateName.Data = row?["USERDEF_DATENAME"] as string;
            // The combo's values are strings, so a stored HOUSECODE number is turned into text,
            // e.g. 3 becomes "3".
            comboHouseCode.SelectedValue = row == null || row.IsNull("HOUSECODE") ? "3" : Convert.ToString(row["HOUSECODE"], CultureInfo.InvariantCulture);
            // Set explicitly because assigning an unchanged SelectedValue may raise no
            // SelectedIndexChanged, which would leave the edit's enabled state out of date.
            editUserDefDateName.Enabled = string.Equals(comboPriorityDateType.SelectedValue as string, "U", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks and writes the system parameters
        /// </summary>
        /// <returns>True if they were saved</returns>
        private bool SaveSystemPage()
        {
            // A null entry becomes an empty string, and surrounding spaces are removed.
            string userdate = (editUserDefDateName.Data as string ?? string.Empty).Trim();
            string prioritytype = comboPriorityDateType.SelectedValue as string;
            // The checks stop at the first empty entry, which gets the message and the focus. The
            // date name is checked separately below because it is needed only for type "U".
            if (!CheckEntry(editNumAward, "P.F.NUMAWARD") || !CheckEntry(editMaxAward, "P.F.MAXAWARD") || !CheckEntry(comboAwardLetterType, "P.F.AWARDLTRTYPE")
                || !CheckEntry(comboResultsDefStatus, "P.F.RESULTSDEFSTATUS") || !CheckEntry(comboPriorityDateType, "P.F.PRIORITY_DATETYPE") || !CheckEntry(comboHouseCode, "P.F.HOUSECODE"))
            {
                return false;
            }

            if (string.Equals(prioritytype, "U", StringComparison.OrdinalIgnoreCase))
            {
                // For type "U", the name must be a field of tbl_A_UserDatabase whose data
                // dictionary primitive type is DateTime. An empty name, an unknown field, or a
                // field of another type is refused.
                string item = userdate.Length == 0 ? string.Empty : ApplicationObjects.DataDictionary.GetFieldItem(string.Format("tbl_A_UserDatabase.{0}", userdate), string.Empty);
                if (string.IsNullOrEmpty(item) || !Equals(ApplicationObjects.DataDictionary.GetItemPart(item, DataDictionaryEnum.DataPart.PrimitiveType), typeof(DateTime)))
                {
                    ApplicationObjects.DataDictionary.MessageBox("P.M.SetupInvalidUserDate", (object)userdate, MessageBoxButtons.OK);
                    editUserDefDateName.Focus();
                    return false;
                }
            }
            else
            {
                // For any other date type the name is dropped, so NULL is written in its place.
                userdate = string.Empty;
            }

            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // The UPDATE has no WHERE clause, so it sets every row; INSERT is used
                        // only when the load found no row.
                        command.CommandText = parmGeneral.Rows.Count > 0
                            ? "UPDATE tbl_P_ParmGeneral SET NUMAWARD = ?, MAXAWARD = ?, PELLEFCMOD = ?, AWARDLTRTYPE = ?, RESULTSDEFSTATUS = ?, PRIORITY_DATETYPE = ?, USERDEF_DATENAME = ?, HOUSECODE = ?"
                            : "INSERT INTO tbl_P_ParmGeneral (NUMAWARD, MAXAWARD, PELLEFCMOD, AWARDLTRTYPE, RESULTSDEFSTATUS, PRIORITY_DATETYPE, USERDEF_DATENAME, HOUSECODE) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
                        // The placeholders are positional "?", so the parameters must be added in
                        // column-list order. Convert.ToInt16 throws on a non-number or on a value
                        // outside Int16, such as 40000; the catch below logs that and returns
                        // false.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", Convert.ToInt16(editNumAward.Data, CultureInfo.InvariantCulture)));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", Convert.ToInt16(editMaxAward.Data, CultureInfo.InvariantCulture)));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("3", checkPellEfcMod.Checked));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("4", comboAwardLetterType.SelectedValue));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("5", comboResultsDefStatus.SelectedValue));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("6", prioritytype));
                        // An empty name is written as NULL instead of an empty string.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("7", userdate.Length == 0 ? (object)DBNull.Value : userdate));
                        // The combo value is text and is stored as a short, e.g. "3" becomes 3.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("8", Convert.ToInt16(comboHouseCode.SelectedValue, CultureInfo.InvariantCulture)));
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the entries stay on screen as typed, and nothing is reloaded.
                ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Database);
                return false;
            }

            // Reloading after a first INSERT gives parmGeneral a row, so the next save updates it
            // instead of inserting again.
            LoadSystemPage();
            PackagingModule.Instance.ParentApplication?.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
            return true;
        }

        /// <summary>
        /// Checks that a required entry holds a value, telling the user when it doesn't
        /// </summary>
        private static bool CheckEntry(Control input, string item)
        {
            // An edit box supplies Data and a combo its SelectedValue. Any other control yields
            // null and therefore always fails the check.
            object value = input is GEditBox edit ? edit.Data : input is ComboBox combo ? combo.SelectedValue : null;
            // Null, DBNull, an empty string and text made only of spaces all count as missing.
            if (value == null || DBNull.Value.Equals(value) || string.IsNullOrWhiteSpace(value.ToString()))
            {
                ApplicationObjects.DataDictionary.MessageBox("P.M.SetupEntryRequired", (object)ApplicationObjects.DataDictionary.GetText(item), MessageBoxButtons.OK);
                input.Focus();
                return false;
            }

            return true;
        }

        #endregion System page

        #region Grid pages

        /// <summary>
        /// Describes a column of a setup grid
        /// </summary>
        private static ColumnSpec Col(string column, string item, ColumnKind kind, bool required, object defaultvalue = null)
        {
            // A null default means LoadPage sets no DefaultValue on the column.
            return new ColumnSpec { Column = column, Item = item, Kind = kind, Required = required, Default = defaultvalue };
        }

        /// <summary>
        /// Adds a page of grids: one grid for each table, a child table showing the records of its parent's current record
        /// </summary>
        private void AddPage(SetupPage page)
        {
            // The tab, and the page's save and undo buttons, are named after the page's first
            // table.
            page.Tab = new TabPage(page.Title) { Name = "tab" + page.Specs[0].Table };
            // One row per table, each with an equal share of the height, e.g. three tables get
            // 33.3% each.
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = page.Specs.Count };
            foreach (TableSpec spec in page.Specs)
            {
                layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / page.Specs.Count));
                spec.Grid = CreateGrid(page, spec);
                // The add button is kept on the spec because ShowChildren enables it only while
                // the parent has a current record with a key.
                spec.AddButton = new Button { Name = "buttonAdd" + spec.Table, Text = "*.L.ADDBUTTON(1)", AutoSize = true, MinimumSize = new Size(100, 28) };
                Button delete = new Button { Name = "buttonDelete" + spec.Table, Text = "*.L.DELETEBUTTON(1)", AutoSize = true, MinimumSize = new Size(100, 28) };
                spec.AddButton.Click += (s, e) => AddRecord(spec);
                delete.Click += (s, e) => DeleteRecord(spec);
                Panel panel = new Panel { Dock = DockStyle.Fill, Margin = new Padding(0) };
                panel.Controls.Add(spec.Grid);
                // The bar flows right to left, so the first button passed sits at the right:
                // Delete on the right, Add to its left.
                panel.Controls.Add(ButtonBar(delete, spec.AddButton));
                // The row index is the number of panels added so far, which puts the tables in
                // spec order from top to bottom.
                layout.Controls.Add(panel, 0, layout.Controls.Count);
            }

            Button save = new Button { Name = "buttonSave" + page.Specs[0].Table, Text = "*.L.SAVEBUTTON", AutoSize = true, MinimumSize = new Size(100, 28) };
            Button undo = new Button { Name = "buttonUndo" + page.Specs[0].Table, Text = "P.L.UndoChanges", AutoSize = true, MinimumSize = new Size(100, 28) };
            save.Click += (s, e) => SavePage(page);
            undo.Click += (s, e) => LoadPage(page);
            page.Tab.Controls.Add(layout);
            page.Tab.Controls.Add(ButtonBar(save, undo));
            tabControl1.TabPages.Add(page.Tab);
            pages.Add(page);
        }

        /// <summary>
        /// Creates the grid of a table, with its columns captioned by their data dictionary items
        /// </summary>
        private DataGridView CreateGrid(SetupPage page, TableSpec spec)
        {
            // The grid cannot add or delete rows by itself. Records are added only through
            // AddRecord, which numbers them and ties them to their parent, and removed only
            // through DeleteRecord, which checks IsInUse first.
            DataGridView grid = new DataGridView
            {
                Name = "grid" + spec.Table,
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize
            };

            // A Hidden column stays in the DataTable, keeping its value and default, but gets no
            // grid column.
            foreach (ColumnSpec column in spec.Columns.Where(c => c.Kind != ColumnKind.Hidden))
            {
                DataGridViewColumn gridcolumn;
                switch (column.Kind)
                {
                    case ColumnKind.Check:
                        gridcolumn = new DataGridViewCheckBoxColumn();
                        break;
                    case ColumnKind.List:
                    case ColumnKind.Query:
                        // List and Query columns are both combos. Their DataSource is set in
                        // LoadPage to an Entries table with Value and Display columns.
                        gridcolumn = new DataGridViewGComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton, DisplayMember = "Display", ValueMember = "Value" };
                        break;
                    default:
                        gridcolumn = new DataGridViewTextBoxColumn();
                        break;
                }

                gridcolumn.Name = column.Column;
                gridcolumn.DataPropertyName = column.Column;
                // The header holds the item name; the DataError handler below passes this header
                // text as the message argument.
                gridcolumn.HeaderText = column.Item;
                // ReadOnly and Counter columns can never be typed in. Key columns stay editable
                // here, and CellBeginEdit blocks them on existing records.
                gridcolumn.ReadOnly = column.Kind == ColumnKind.ReadOnly || column.Kind == ColumnKind.Counter;
                grid.Columns.Add(gridcolumn);
            }

            grid.CellBeginEdit += (s, e) =>
            {
                // A key is entered on a new record only
                DataRowView record = e.RowIndex < grid.Rows.Count ? grid.Rows[e.RowIndex].DataBoundItem as DataRowView : null;
                // A record added since the last load (Added) or still being entered after AddNew
                // (Detached) may have its key typed in; for an Unchanged or Modified record the
                // edit is cancelled.
                if (spec.Columns.Any(c => c.Kind == ColumnKind.Key && c.Column == grid.Columns[e.ColumnIndex].Name) && record != null
                    && record.Row.RowState != DataRowState.Added && record.Row.RowState != DataRowState.Detached)
                {
                    e.Cancel = true;
                }
            };
            grid.EditingControlShowing += (s, e) =>
            {
                // Mono's grid leaves the width of the editing list to the cell
                if (e.Control is ComboBox list && grid.CurrentCell?.OwningColumn is DataGridViewComboBoxColumn listcolumn)
                {
                    // Copies the width LoadPage computed from the longest entry onto the list
                    // shown while editing.
                    list.DropDownWidth = listcolumn.DropDownWidth;
                }
            };
            grid.DataError += (s, e) =>
            {
                // Errors are always handled here and never thrown out of the grid.
                e.ThrowException = false;
                if (e.Exception is ConstraintException)
                {
                    // Raised when a committed row duplicates another row's primary key, e.g. a
                    // second fund with the same CODE.
                    ApplicationObjects.DataDictionary.MessageBox("*.L.RECORD_EXISTS", MessageBoxButtons.OK);
                }
                else if (e.Exception is NoNullAllowedException)
                {
                    // ColumnIndex can be -1 when the error belongs to the whole row, so column 0's
                    // header is used then.
                    ApplicationObjects.DataDictionary.MessageBox("P.M.SetupEntryRequired", (object)grid.Columns[Math.Max(e.ColumnIndex, 0)].HeaderText, MessageBoxButtons.OK);
                }
                else if ((e.Context & DataGridViewDataErrorContexts.Display) == 0)
                {
                    // Errors met only while painting a cell are ignored; errors from entering or
                    // committing a value are reported.
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE2", MessageBoxButtons.OK);
                }
            };

            return grid;
        }

        /// <summary>
        /// A bar of buttons at the bottom of a page
        /// </summary>
        private static Control ButtonBar(params Button[] buttons)
        {
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            bar.Controls.AddRange(buttons);
            return bar;
        }

        /// <summary>
        /// Reads the tables of a page, dropping its changes, and binds its grids
        /// </summary>
        private void LoadPage(SetupPage page)
        {
            // A new DataSet on every load, so any unsaved changes of the page are discarded.
            DataSet data = new DataSet("PackagingSetup") { Locale = CultureInfo.InvariantCulture };
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                foreach (TableSpec spec in page.Specs)
                {
                    DataTable table = new DataTable(spec.Table);
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // Reads every column of the table, including those the grid does not show,
                        // so they are written back as read.
                        command.CommandText = string.Format("SELECT * FROM [{0}]", spec.Table);
                        table.Load(command.ExecuteReader());
                    }

                    // The primary key makes a duplicate key raise ConstraintException when a row
                    // is committed. This is what EndEdit and the DataError handler report.
                    table.PrimaryKey = spec.Keys.Select(k => table.Columns[k]).ToArray();
                    foreach (ColumnSpec column in spec.Columns.Where(c => c.Default != null))
                    {
                        // A default is converted to the column's own type, e.g. the int 0 of a
                        // budget item becomes whatever numeric type the database column has.
                        table.Columns[column.Column].DefaultValue = Convert.ChangeType(column.Default, table.Columns[column.Column].DataType, CultureInfo.InvariantCulture);
                    }

                    // Counts kept up by the packaging are written with a new record only
                    foreach (string column in new[] { "STUDENTS", "FUNDAWARD" }.Where(c => table.Columns.Contains(c)))
                    {
                        table.Columns[column].SetInsertUpdateValue(false, true);
                    }

                    if (spec.Audit != null)
                    {
                        // Audit is read by position, so each spec's Audit must list exactly four
                        // columns in the documented order. The user id is null when the current
                        // principal is not a SecurityAccess.
                        string user = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                        table.Columns[spec.Audit[0]].SetInsertUpdateValue(false, true, user);
                        table.Columns[spec.Audit[1]].SetInsertUpdateValue(true, true);
                        table.Columns[spec.Audit[2]].SetInsertUpdateValue(false, false, user);
                        table.Columns[spec.Audit[3]].SetInsertUpdateValue(true, false);
                    }

                    // Attached after the rows are loaded, so values read from the database are not
                    // recomputed; only edits and additions trigger derived values.
                    table.ColumnChanged += (s, e) => Table_ColumnChanged(spec, e);
                    data.Tables.Add(table);
                    // The relation's name is Parent + "To" + Table, a rule ShowRecord and
                    // Table_ColumnChanged rebuild, e.g.
                    // "tbl_P_MethodologyFundsTotbl_P_Award_RemNeed". Created with constraints, it
                    // checks the loaded rows and carries a parent's deletion and key changes down
                    // to its children.
                    if (spec.Parent != null)
                    {
                        DataTable parent = data.Tables[spec.Parent];
                        data.Relations.Add(new DataRelation(spec.Parent + "To" + spec.Table, spec.ParentColumns.Select(c => parent.Columns[c]).ToArray(), spec.ChildColumns.Select(c => table.Columns[c]).ToArray(), true));
                    }
                }
            }

            // The old DataSet is released only after the new one has been read fully, so if
            // reading throws, the page keeps its previous data.
            page.Data?.Dispose();
            page.Data = data;
            foreach (TableSpec spec in page.Specs)
            {
                BindingSource binding = new BindingSource();
                DataView view = new DataView(data.Tables[spec.Table]);
                binding.DataSource = view;

                // Set once bound: binding a view applies the binding's own (empty) filter to it
                view.RowFilter = spec.Parent == null ? string.Empty : "1 = 0";
                // The sort uses the counter column when the table has one, otherwise the keys
                // joined, e.g. "CODE" or "CODE, SEQUENCE".
                view.Sort = spec.Columns.FirstOrDefault(c => c.Kind == ColumnKind.Counter)?.Column ?? string.Join(", ", spec.Keys);
                if (spec.Parent != null)
                {
                    // The parent's binding is already set because parents come earlier in Specs
                    // and this loop goes in spec order.
                    BindingSource parent = page.Specs.First(p => p.Table == spec.Parent).Binding;
                    // Both events are needed: ListChanged also covers adding, filtering and key
                    // edits, which can change the parent's current key without a CurrentChanged.
                    parent.CurrentChanged += (s, e) => ShowChildren(spec, parent);
                    parent.ListChanged += (s, e) => ShowChildren(spec, parent);
                }

                binding.ListChanged += (s, e) => Binding_ListChanged(page, spec, (BindingSource)s, e);
                foreach (DataGridViewComboBoxColumn combo in spec.Grid.Columns.OfType<DataGridViewComboBoxColumn>())
                {
                    ColumnSpec column = spec.Columns.First(c => c.Column == combo.Name);
                    // Entries are built from this load's table, so values already held by records
                    // but missing from the list are added and still display.
                    DataTable entries = column.Kind == ColumnKind.Query ? QueryEntries(data.Tables[spec.Table], column.Column) : ListEntries(data.Tables[spec.Table], column);
                    combo.DataSource = entries;

                    // The list is as wide as its longest entry
                    combo.DropDownWidth = Math.Max(combo.Width, entries.Rows.Cast<DataRow>().Select(r => TextRenderer.MeasureText(r["Display"].ToString(), spec.Grid.Font).Width + SystemInformation.VerticalScrollBarWidth + 8).DefaultIfEmpty(0).Max());
                }

                // The previous binding of this table is released when the page is reloaded.
                spec.Binding?.Dispose();
                spec.Binding = binding;
                spec.Grid.DataSource = binding;

                // Sized once, so that cells don't move while they are entered; a list column is as wide as its list
                spec.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
                foreach (DataGridViewComboBoxColumn combo in spec.Grid.Columns.OfType<DataGridViewComboBoxColumn>())
                {
                    // A list column is never narrower than its drop-down list.
                    combo.Width = Math.Max(combo.Width, combo.DropDownWidth);
                }
            }

            // The first filtering of each child is done only after every binding exists, since a
            // child may itself be a parent.
            foreach (TableSpec spec in page.Specs.Where(s => s.Parent != null))
            {
                ShowChildren(spec, page.Specs.First(p => p.Table == spec.Parent).Binding);
            }
        }

        /// <summary>
        /// Shows in a child grid the records of the parent's current record; records are added to it only when there is one
        /// </summary>
        private static void ShowChildren(TableSpec spec, BindingSource parent)
        {
            DataRowView current = parent.Current as DataRowView;
            // No key when there is no current record, when the current record is still being
            // entered after AddNew, or when any parent key column is empty. The child then shows
            // nothing and its Add button is disabled.
            bool haskey = current != null && current.Row.RowState != DataRowState.Detached && spec.ParentColumns.All(c => !DBNull.Value.Equals(current[c]));
            DataView view = (DataView)spec.Binding.DataSource;
            // E.g. a rule's filter for the methodology "M1", sequence 2 is "[CODE] = 'M1' AND
            // [SEQUENCE] = 2".
            string filter = haskey
                ? string.Join(" AND ", spec.ChildColumns.Select((c, i) => string.Format(CultureInfo.InvariantCulture, "[{0}] = {1}", c, FilterValue(current[spec.ParentColumns[i]]))))
                : "1 = 0";
            // Assigning a filter refreshes the view and raises ListChanged, which the grandchild's
            // handlers listen to. An unchanged filter is therefore not assigned again.
            if (view.RowFilter != filter)
            {
                view.RowFilter = filter;
            }

            spec.AddButton.Enabled = haskey;
        }

        /// <summary>
        /// Adds a record to a grid, to be entered there; a child record belongs to its parent's current record
        /// </summary>
        private static void AddRecord(TableSpec spec)
        {
            // A refused pending record is left to be corrected first, and no new record is
            // started.
            if (!EndEdit(spec))
            {
                return;
            }

            // AddNew creates a detached row. Binding_ListChanged fills its parent key, inherited
            // values and counter during this call.
            object record = spec.Binding.AddNew();
            spec.Binding.Position = spec.Binding.IndexOf(record);
            // The first editable column gets the cell. The bounds check covers a grid whose rows
            // do not yet match the binding.
            DataGridViewColumn first = spec.Grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => !c.ReadOnly);
            if (first != null && spec.Binding.Position >= 0 && spec.Binding.Position < spec.Grid.Rows.Count)
            {
                spec.Grid.CurrentCell = spec.Grid.Rows[spec.Binding.Position].Cells[first.Index];
                spec.Grid.Focus();
            }
        }

        /// <summary>
        /// Ends the entry of a grid's current record, telling the user when its table refuses the record
        /// </summary>
        /// <returns>True if the record was taken</returns>
        private static bool EndEdit(TableSpec spec)
        {
            // The grid's EndEdit writes the cell into the row. The binding's EndEdit commits the
            // row into the table, where the key and not-null constraints are checked.
            spec.Grid.EndEdit();
            try
            {
                spec.Binding.EndEdit();
                return true;
            }
            catch (ConstraintException)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.L.RECORD_EXISTS", MessageBoxButtons.OK);
            }
            catch (NoNullAllowedException)
            {
                DataRow row = ((DataRowView)spec.Binding.Current).Row;
                // Names the first required column that the row leaves empty.
                ApplicationObjects.DataDictionary.MessageBox("P.M.SetupEntryRequired", (object)ApplicationObjects.DataDictionary.GetText(spec.Columns.First(c => c.Required && row.IsNull(c.Column)).Item), MessageBoxButtons.OK);
            }

            return false;
        }

        /// <summary>
        /// Deletes the current record of a grid, with its child records, unless it is in use
        /// </summary>
        private static void DeleteRecord(TableSpec spec)
        {
            // Does nothing when the grid has no current record.
            if (spec.Binding.Current is DataRowView record)
            {
                if (IsInUse(spec, record.Row))
                {
                    // The message shows the first key value, e.g. the fund CODE.
                    ApplicationObjects.DataDictionary.MessageBox("P.M.SetupRecordInUse", record.Row[spec.Keys[0]], MessageBoxButtons.OK);
                }
                else
                {
                    // Cancelling first stops an open cell edit from being written into the record
                    // being removed. A record added since the last load disappears; an existing
                    // one is marked Deleted until the page is saved, and its children go with it
                    // through the relation.
                    spec.Grid.CancelEdit();
                    spec.Binding.RemoveCurrent();
                }
            }
        }

        /// <summary>
        /// Keeps up the values that follow others: a fund's current balance, a budget's amount, the one default profile,
        /// the fund of a methodology fund's remaining-need rules
        /// </summary>
        private void Table_ColumnChanged(TableSpec spec, DataColumnChangeEventArgs e)
        {
            // Column names are compared in upper case.
            string column = e.Column.ColumnName.ToUpperInvariant();
            if (spec.Table == "tbl_P_Fund" && (column == "BEGINBALANCE" || column == "ADJTOBALANCE"))
            {
                // E.g. begin balance 1000, adjustment 200 and awarded 450 give a current balance
                // of 750; empty values count as 0. Writing CURRBALANCE raises this handler again
                // but matches no branch.
                e.Row["CURRBALANCE"] = Number(e.Row["BEGINBALANCE"]) + Number(e.Row["ADJTOBALANCE"]) - Number(e.Row["FUNDAWARD"]);
            }
            else if (spec.Table == "tbl_P_Budget" && (BudgetItems.Contains(column) || column.StartsWith("USERDEFINED", StringComparison.Ordinal)))
            {
                // The six cost items plus USERDEFINED1..5, e.g. tuition 3000 and books 500 with
                // everything else empty give 3500.
                e.Row["AMOUNT"] = BudgetItems.Concat(Enumerable.Range(1, 5).Select(i => "USERDEFINED" + i)).Sum(item => Number(e.Row[item]));
            }
            else if (spec.Table == "tbl_P_Term" && column == "DEFAULT" && e.Row["DEFAULT"] is bool isdefault && isdefault)
            {
                // Checking one profile's DEFAULT clears it on every other non-deleted profile.
                // Clearing raises the event with false, which this branch ignores, so it does not
                // recurse.
                foreach (DataRow other in e.Row.Table.Rows.Cast<DataRow>().Where(r => r != e.Row && r.RowState != DataRowState.Deleted && r["DEFAULT"] is bool d && d))
                {
                    other["DEFAULT"] = false;
                }
            }
            else if (spec.Table == "tbl_P_MethodologyFunds" && column == "FUNDCODE" && e.Row.RowState != DataRowState.Detached)
            {
                // A record still being entered has no rules yet, hence the Detached test. Existing
                // rules follow the new fund so their FUNDCODE stays equal to their parent's.
                foreach (DataRow rule in e.Row.GetChildRows("tbl_P_MethodologyFundsTotbl_P_Award_RemNeed"))
                {
                    rule["FUNDCODE"] = e.Row["FUNDCODE"];
                }
            }
        }

        /// <summary>
        /// Numbers a record added to a grid and gives it the values it takes from its parent
        /// </summary>
        private void Binding_ListChanged(SetupPage page, TableSpec spec, BindingSource binding, ListChangedEventArgs e)
        {
            // Only an added item that is present in the list and is a DataRowView is handled.
            if (e.ListChangedType != ListChangedType.ItemAdded || e.NewIndex < 0 || e.NewIndex >= binding.Count || !(binding[e.NewIndex] is DataRowView record))
            {
                return;
            }

            // Only a record just created by AddNew is still detached. An added notice for any
            // other record is not a new entry, so it gets no numbering.
            if (record.Row.RowState != DataRowState.Detached)
            {
                // Mono's DataView tells of an added record again when it is committed, and its grid shows it twice: show the list
                // again once the grid is done with the record
                if (spec.Grid.Rows.Count > binding.Count)
                {
                    // Posted so that the check runs after the grid has finished its own handling
                    // of the notice. The row count is tested again at that time.
                    spec.Grid.BeginInvoke((Action)(() =>
                    {
                        if (spec.Grid.Rows.Count != binding.Count)
                        {
                            object current = binding.Current;
                            // Rebuilds the rows from the list, then returns to the same record, or
                            // to the first one if it is gone.
                            binding.ResetBindings(false);
                            binding.Position = Math.Max(binding.IndexOf(current), 0);
                        }
                    }));
                }

                return;
            }

            // The parent's current record, or null for a top-level table; Add is disabled in a
            // child grid while the parent has no current record.
            DataRowView parent = spec.Parent == null ? null : page.Specs.First(p => p.Table == spec.Parent).Binding.Current as DataRowView;
            for (int i = 0; parent != null && i < spec.ChildColumns.Length; i++)
            {
                // Copies the parent key into the child, e.g. a term gets its profile's CODE.
                record[spec.ChildColumns[i]] = parent[spec.ParentColumns[i]];
            }

            foreach (string column in spec.Inherited ?? new string[0])
            {
                // Inherited values come from the parent, or are left empty when there is none.
                record[column] = parent == null ? DBNull.Value : parent[column];
            }

            ColumnSpec counter = spec.Columns.FirstOrDefault(c => c.Kind == ColumnKind.Counter);
            if (counter != null)
            {
                // The new record is still detached and so is not among Table.Rows. Deleted records
                // are left out, so a deleted record's number can be given out again before saving.
                IEnumerable<DataRow> siblings = record.Row.Table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
                if (parent != null)
                {
                    // With a parent, only records of that parent count, so numbering restarts at 1
                    // for each parent.
                    siblings = siblings.Where(r => spec.ChildColumns.Select((c, i) => Equals(r[c], parent[spec.ParentColumns[i]])).All(same => same));
                }

                // Highest number among the counted records plus one, e.g. 1, 2 and 5 give 6, and
                // none gives 1. The result is converted to the column's type.
                record[counter.Column] = Convert.ChangeType(siblings.Select(r => (int)Number(r[counter.Column])).DefaultIfEmpty(0).Max() + 1, record.Row.Table.Columns[counter.Column].DataType, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// True if a record is used by students (or, for a fund, by an award methodology) and must be kept
        /// </summary>
        private static bool IsInUse(TableSpec spec, DataRow record)
        {
            // A record added since the last load has never been saved, so nothing can use it.
            if (record.RowState == DataRowState.Added || record.RowState == DataRowState.Detached)
            {
                return false;
            }

            // The count as read from the database (Original version) decides; any value above 0
            // keeps the record.
            if (record.Table.Columns.Contains("STUDENTS") && Number(record["STUDENTS", DataRowVersion.Original]) > 0)
            {
                return true;
            }

            // A fund also counts as in use while a saved methodology fund names its code.
            if (spec.Table == "tbl_P_Fund")
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT COUNT(*) FROM tbl_P_MethodologyFunds WHERE FUNDCODE = ?";
                        // The original code is looked up, because an existing record's key cannot
                        // be edited in the grid.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", record["CODE", DataRowVersion.Original]));
                        return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks and writes the tables of a page
        /// </summary>
        /// <returns>True if they were saved</returns>
        private bool SavePage(SetupPage page)
        {
            // Every grid's pending record must commit; the first refusal stops the save.
            foreach (TableSpec spec in page.Specs)
            {
                if (!EndEdit(spec))
                {
                    return false;
                }
            }

            foreach (TableSpec spec in page.Specs)
            {
                // Records entered or changed; those kept as they were read are left as they are
                foreach (DataRow row in page.Data.Tables[spec.Table].Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added || r.RowState == DataRowState.Modified))
                {
                    // Null and text made only of spaces both count as missing, e.g. a TITLE of "
                    // ".
                    ColumnSpec missing = spec.Columns.FirstOrDefault(c => c.Required && (row.IsNull(c.Column) || string.IsNullOrWhiteSpace(row[c.Column].ToString())));
                    if (missing != null)
                    {
                        // Marks the cell so the grid shows the error beside it.
                        row.SetColumnError(missing.Column, ApplicationObjects.DataDictionary.GetText("*.M.ENTRY_REQUIRED"));
                        ShowRecord(page, spec, row, missing.Column);
                        ApplicationObjects.DataDictionary.MessageBox("P.M.SetupEntryRequired", (object)ApplicationObjects.DataDictionary.GetText(missing.Item), MessageBoxButtons.OK);
                        return false;
                    }
                }
            }

            // The page's own rules run only after every required column is present.
            if (page.Validate != null && !page.Validate(page))
            {
                return false;
            }

            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    // Tables are written in spec order, so a parent's new records are written
                    // before its children's.
                    foreach (TableSpec spec in page.Specs)
                    {
                        DataTable table = page.Data.Tables[spec.Table];
                        if (table.HasChanges())
                        {
                            IDbDataAdapter adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                            table.InitializeDataAdapter(connection, adapter);
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, table);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the page keeps its unsaved data, so the user can correct it and save
                // again.
                ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Database);
                return false;
            }

            // Reloading clears the change states and picks up values the database holds.
            LoadPage(page);
            PackagingModule.Instance.ParentApplication?.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
            return true;
        }

        /// <summary>
        /// Shows a record and one of its columns in its grid, moving its parents to it first
        /// </summary>
        private static void ShowRecord(SetupPage page, TableSpec spec, DataRow row, string column)
        {
            // Parents are shown first, from the top down, so that the child's filter contains the
            // record, e.g. a rule moves to its methodology, then to the methodology fund, then to
            // itself.
            if (spec.Parent != null)
            {
                TableSpec parentspec = page.Specs.First(p => p.Table == spec.Parent);
                DataRow parent = row.GetParentRow(spec.Parent + "To" + spec.Table);
                if (parent != null)
                {
                    // The parent is shown at its first key column.
                    ShowRecord(page, parentspec, parent, parentspec.Keys[0]);
                }
            }

            // Searches the binding's filtered view, so a record is found only if the current
            // filter shows it.
            for (int i = 0; i < spec.Binding.Count; i++)
            {
                if (spec.Binding[i] is DataRowView record && record.Row == row)
                {
                    spec.Binding.Position = i;
                    if (spec.Grid.Columns.Contains(column) && i < spec.Grid.Rows.Count)
                    {
                        spec.Grid.CurrentCell = spec.Grid.Rows[i].Cells[column];
                    }

                    break;
                }
            }

            spec.Grid.Focus();
        }

        /// <summary>
        /// Funds: one fund for each federal aid type that the packaging looks up by type
        /// </summary>
        private bool ValidateFunds(SetupPage page)
        {
            DataTable funds = page.Data.Tables["tbl_P_Fund"];
            // Non-deleted funds grouped by upper-cased aid type, so "f" and "F" fall in one group;
            // an empty aid type forms the group "".
            foreach (IGrouping<string, DataRow> type in funds.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).GroupBy(r => r["AIDTYPE"].ToString().ToUpperInvariant()))
            {
                if (SingleFundAidTypes.Contains(type.Key) && type.Count() > 1)
                {
                    // Of the duplicates, the last in table order is shown.
                    ShowRecord(page, page.Specs[0], type.Last(), "AIDTYPE");
                    ApplicationObjects.DataDictionary.MessageBox("P.M.SetupDuplicateAidType", (object)type.Key, MessageBoxButtons.OK);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// User-defined formulas: twelve at most; each value is a numeric field of its table, or the code of a fund
        /// </summary>
        private bool ValidateFormulas(SetupPage page)
        {
            // Deleted records are left out of the count, so 13 remaining formulas fail and 12
            // pass.
            DataRow[] formulas = page.Data.Tables["tbl_P_UserFormulas"].Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray();
            if (formulas.Length > MaximumFormulas)
            {
                ApplicationObjects.DataDictionary.MessageBox("P.M.SetupTooManyFormulas", (object)MaximumFormulas, MessageBoxButtons.OK);
                return false;
            }

            foreach (DataRow formula in formulas)
            {
                // Both operands of each formula are checked; the first bad one is shown and stops
                // the save.
                foreach (int operand in new[] { 1, 2 })
                {
                    string table = formula["TABLE" + operand].ToString();
                    // The field is trimmed and the table is not; the table is compared against
                    // FormulaTables without regard to case.
                    string field = formula["FIELD" + operand].ToString().Trim();
                    if (!IsFormulaValue(table, field))
                    {
                        ShowRecord(page, page.Specs[0], formula, "FIELD" + operand);
                        ApplicationObjects.DataDictionary.MessageBox("P.M.SetupInvalidFormulaField", new object[] { field, table }, MessageBoxButtons.OK);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True if a formula can take its value from a field of a table: a fund code of tbl_P_Fund, or a whole-number field of the other tables
        /// </summary>
        private static bool IsFormulaValue(string table, string field)
        {
            // Refused when the table is not one of the four, or when the field is empty.
            if (!FormulaTables.Contains(table, StringComparer.OrdinalIgnoreCase) || field.Length == 0)
            {
                return false;
            }

            if (string.Equals(table, "tbl_P_Fund", StringComparison.OrdinalIgnoreCase))
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // The code is looked up in the saved fund table, so only funds already in
                        // the database are accepted.
                        command.CommandText = "SELECT COUNT(*) FROM tbl_P_Fund WHERE [CODE] = ?";
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", field));
                        return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                    }
                }
            }

            // For the other tables, the data dictionary item of "table.field" must exist and have
            // int as its primitive type.
            string item = ApplicationObjects.DataDictionary.GetFieldItem(string.Format("{0}.{1}", table, field), PackagingModule.Instance.IdentityCode);
            return !string.IsNullOrEmpty(item) && Equals(ApplicationObjects.DataDictionary.GetItemPart(item, DataDictionaryEnum.DataPart.PrimitiveType), typeof(int));
        }

        /// <summary>
        /// The entries of a list column, typed like the column, with the values the records hold that the list lacks
        /// </summary>
        private static DataTable ListEntries(DataTable table, ColumnSpec column)
        {
            // The column item's validation list; when there is none, the entries start empty.
            DataTable source = ApplicationObjects.DataDictionary.GetItemPart(column.Item, DataDictionaryEnum.DataPart.ValidationList) as DataTable;
            DataTable entries = Entries(table.Columns[column.Column].DataType);
            foreach (DataRow entry in source?.Rows.Cast<DataRow>() ?? Enumerable.Empty<DataRow>())
            {
                // Values are converted to the column's type so that they equal the cell values,
                // e.g. a list value "1" matches a numeric cell holding 1.
                entries.Rows.Add(Convert.ChangeType(entry["Value"], entries.Columns["Value"].DataType, CultureInfo.InvariantCulture), entry["Display"]);
            }

            return AddRecordValues(entries, table, column.Column);
        }

        /// <summary>
        /// The titles of the saved packaging queries (none for no criteria), with the titles the records hold
        /// </summary>
        private static DataTable QueryEntries(DataTable table, string column)
        {
            // The first entry has a NULL value and empty text, so a record without a query shows
            // blank. Each query title is both the value and the text.
            DataTable entries = Entries(typeof(string));
            entries.Rows.Add(DBNull.Value, string.Empty);
            DataTable queries = new PackagingQuery().ListAvailableQueries(false);
            foreach (DataRowView query in queries?.DefaultView.Cast<DataRowView>() ?? Enumerable.Empty<DataRowView>())
            {
                entries.Rows.Add(query["Title"], query["Title"]);
            }

            return AddRecordValues(entries, table, column);
        }

        /// <summary>
        /// The two-column table the combo columns read through their ValueMember ("Value") and
        /// DisplayMember ("Display").
        /// </summary>
        private static DataTable Entries(Type valuetype)
        {
            DataTable entries = new DataTable("Entries") { Locale = CultureInfo.InvariantCulture };
            entries.Columns.Add("Value", valuetype);
            entries.Columns.Add("Display", typeof(string));
            return entries;
        }

        /// <summary>
        /// Each distinct non-null value the records hold that the entries lack is added, showing as
        /// itself. For example, a fund whose AIDTYPE is not in the list still displays its code.
        /// </summary>
        private static DataTable AddRecordValues(DataTable entries, DataTable table, string column)
        {
            foreach (object value in table.Rows.Cast<DataRow>().Select(r => r[column]).Where(v => !DBNull.Value.Equals(v)).Distinct())
            {
                if (!entries.Rows.Cast<DataRow>().Any(r => Equals(r["Value"], value)))
                {
                    entries.Rows.Add(value, value.ToString());
                }
            }

            return entries;
        }

        /// <summary>
        /// A value written in a row filter
        /// </summary>
        private static string FilterValue(object value)
        {
            // Text is quoted with inner quotes doubled, e.g. O'Neil becomes 'O''Neil'; other
            // values are written in invariant form, e.g. 2 becomes 2.
            return value is string text ? string.Format("'{0}'", text.Replace("'", "''")) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static double Number(object value)
        {
            // Null and DBNull count as 0; anything else is converted in invariant culture and
            // throws if it is not a number.
            return value == null || DBNull.Value.Equals(value) ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        #endregion Grid pages

        /// <summary>
        /// Releases the screen and the data of its pages
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each grid page's bindings and DataSet are released; the grids themselves go with
                // the controls through base.Dispose.
                foreach (SetupPage page in pages)
                {
                    page.Specs.ForEach(s => s.Binding?.Dispose());
                    page.Data?.Dispose();
                }

                parmGeneral?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only the docked tab control; the constructor adds every page to it afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl1 = new TabControl();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Name = "tabControl1";
            tabControl1.TabIndex = 0;
            // 
            // PackagingSetup
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl1);
            Name = "PackagingSetup";
            Size = new Size(760, 520);
            ResumeLayout(false);
        }

        /// <summary>
        /// A page of the screen: its tables, their data and the rules checked before saving
        /// </summary>
        private sealed class SetupPage
        {
            /// <summary>
            /// The validator may be null. Specs must list parents before their children, and the
            /// first spec names the tab and its buttons.
            /// </summary>
            public SetupPage(string title, Func<SetupPage, bool> validate, params TableSpec[] specs)
            {
                Title = title;
                Validate = validate;
                Specs = specs.ToList();
            }

            public string Title { get; }

            public Func<SetupPage, bool> Validate { get; }

            public List<TableSpec> Specs { get; }

            public TabPage Tab { get; set; }

            /// <summary>
            /// Replaced by each LoadPage; SavePage and the validators read the current one.
            /// </summary>
            public DataSet Data { get; set; }
        }

        /// <summary>
        /// A table of a page: its key and columns, and for a child table the columns that tie it to its parent
        /// </summary>
        private sealed class TableSpec
        {
            /// <summary>
            /// Keys become the DataTable's primary key. Keys[0] also names a record in the in-use
            /// message and is the column ShowRecord moves to in a parent.
            /// </summary>
            public TableSpec(string table, string[] keys, params ColumnSpec[] columns)
            {
                Table = table;
                Keys = keys;
                Columns = columns;
            }

            public string Table { get; }

            public string[] Keys { get; }

            public ColumnSpec[] Columns { get; }

            /// <summary>
            /// Table name of the parent spec on the same page; null for a top-level table.
            /// </summary>
            public string Parent { get; set; }

            /// <summary>
            /// Paired by index with ChildColumns: the child's column i holds the parent's column i.
            /// </summary>
            public string[] ParentColumns { get; set; }

            public string[] ChildColumns { get; set; }

            /// <summary>
            /// Columns copied from the parent when a record is added that are not part of the
            /// relation.
            /// </summary>
            public string[] Inherited { get; set; }

            /// <summary>
            /// Columns of who added the record and when, who changed it last and when
            /// </summary>
            public string[] Audit { get; set; }

            /// <summary>
            /// Set by AddPage; Binding is replaced by every LoadPage.
            /// </summary>
            public DataGridView Grid { get; set; }

            public Button AddButton { get; set; }

            public BindingSource Binding { get; set; }
        }

        /// <summary>
        /// A column of a table: its data dictionary item, what it is, whether it is required, its value in a new record
        /// </summary>
        private sealed class ColumnSpec
        {
            public string Column { get; set; }

            public string Item { get; set; }

            public ColumnKind Kind { get; set; }

            public bool Required { get; set; }

            /// <summary>
            /// Converted to the column's type when the page loads; null sets no default.
            /// </summary>
            public object Default { get; set; }
        }
    }
}
