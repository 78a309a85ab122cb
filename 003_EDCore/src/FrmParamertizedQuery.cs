/*
 * Builds one labelled entry per run-time parameter statement of a loaded query and, on OK, writes
 * each entry's value back into that query by statement ID. SetParameterStatements must run before
 * the dialog shows, because it stores the query and fills the entries that ButtonOK_Click reads.
 * The control type comes from the field's display format first and its primitive type second. OK
 * checks every edit box before it sets any parameter, so a failed check leaves the query
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Asks the values of the statements of a query that are given when the query runs, and puts them into the query.
    /// </summary>
    public class FrmParamertizedQuery : Form
    {
        /// <summary>
        /// Keyed by statement ID, so a repeated ID would make Add throw; the count also gives the
        /// next free layout row.
        /// </summary>
        private readonly Dictionary<uint, Control> entries = new Dictionary<uint, Control>();
        private TableLayoutPanel layout;
        private Button buttonOK;
        private Button buttonCancel;
        private QueryBase query;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmParamertizedQuery"/> class.
        /// </summary>
        public FrmParamertizedQuery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds an entry for each parameter statement of the loaded query: a date, time or month box for date fields,
        /// a number box for numeric fields, a check box for yes/no fields and a text box (with the field mask) otherwise.
        /// </summary>
        /// <param name="queryBase">The query with a loaded criteria.</param>
        public void SetParameterStatements(QueryBase queryBase)
        {
            // Kept for ButtonOK_Click, which writes the entered values into it.
            query = queryBase;
            Text = queryBase.LoadedQueryTitle;

            foreach (QueryStatement statement in queryBase.GetQueryStatement())
            {
                // Statements with a fixed value get no entry and keep their value.
                if (!statement.IsValueParameter)
                {
                    continue;
                }

                DataRowView field = queryBase.LoadFieldDetails(statement.FieldID);
                // With no field details both strings are empty, so the entry becomes a plain text
                // box and the caption falls back to the statement's field name.
                string primitive = field == null ? string.Empty : Convert.ToString(field["PrimitiveType"], CultureInfo.InvariantCulture);
                string format = field == null ? string.Empty : Convert.ToString(field["FinalDisplayFormat"], CultureInfo.InvariantCulture).ToUpperInvariant();
                Control entry;

                if (string.Equals(primitive, "System.Boolean", StringComparison.OrdinalIgnoreCase))
                {
                    // A check box has no empty state, so a yes/no parameter always yields True or
                    // False.
                    entry = new CheckBox { AutoSize = true };
                }
                else
                {
                    // Every entry that is not a check box is a GEditBox; ParameterValue and
                    // ButtonOK_Click depend on that.
                    var box = new GEditBox { Dock = DockStyle.Fill, Required = true };

                    // A date format wins over the primitive type: format "MY" gives a month/year
                    // box, and a DateTime field with no known format gets a full date.
                    if (format == "SD" || format == "MY" || format == "TM" || primitive == "System.DateTime")
                    {
                        box.DateFormat = format == "MY" ? GEditBox.DateFormats.MonthYear : (format == "TM" ? GEditBox.DateFormats.TimeOnly : GEditBox.DateFormats.FullDate);
                        box.DateEdit = true;
                    }
                    else if (primitive == "System.Int16" || primitive == "System.Int32" || primitive == "System.Int64" || primitive == "System.Double" || primitive == "System.Decimal" || primitive == "System.Single")
                    {
                        // Int16, Int32 and Int64 get 0 decimal places; Double, Decimal and Single
                        // get 2.
                        box.DecimalPlaces = primitive.StartsWith("System.Int", StringComparison.Ordinal) ? 0 : 2;
                        box.Numeric = true;
                    }
                    else if (field != null && string.Equals(Convert.ToString(field["DataRestrictionType"], CultureInfo.InvariantCulture), DataDictionaryEnum.EntryRestritionType.Mask.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // The mask applies only when the restriction type equals the Mask name,
                        // compared ignoring case.
                        box.Mask = Convert.ToString(field["DataRestrictionValue"], CultureInfo.InvariantCulture);
                    }

                    entry = box;
                }

                string caption = field == null ? statement.Field : Convert.ToString(field["DisplayCaption"], CultureInfo.CurrentCulture);
                // The label shows the caption followed by the operator, such as "Age >". The entry
                // count before Add is the row index, so the label and its entry share row n.
                layout.Controls.Add(new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = string.Format(CultureInfo.CurrentCulture, "{0} {1}", caption, statement.Operator) }, 0, entries.Count);
                layout.Controls.Add(entry, 1, entries.Count);
                // Added after both controls are placed, so the count used above was the new row's
                // index.
                entries.Add(statement.ID, entry);
            }

            // Only the height changes. For example, 3 entries give 3 × 28 + 60 = 144 pixels.
            ClientSize = new Size(ClientSize.Width, (entries.Count * 28) + 60);
        }

        /// <summary>
        /// Gives the query the value of an entry, as the query compares it: dates as MM/dd/yyyy, times as HH:mm:ss,
        /// yes/no as True/False, nothing entered as null.
        /// </summary>
        /// <param name="entry">The entry control.</param>
        /// <returns>The parameter value.</returns>
        private static string ParameterValue(Control entry)
        {
            if (entry is CheckBox check)
            {
                return check.Checked ? bool.TrueString : bool.FalseString;
            }

            object data = ((GEditBox)entry).Data;

            if (data is DateTime date)
            {
                // Time boxes give hours, minutes and seconds in 24-hour form. Every other date
                // value, month/year boxes included, gives month/day/four-digit year in the
                // invariant culture.
                return ((GEditBox)entry).DateFormat == GEditBox.DateFormats.TimeOnly ? date.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            // An empty entry becomes the literal text "null", not a null reference.
            return data == null || string.IsNullOrEmpty(Convert.ToString(data, CultureInfo.InvariantCulture)) ? "null" : Convert.ToString(data, CultureInfo.InvariantCulture);
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // First pass: it focuses the first edit box that fails its check and returns, leaving
            // the dialog open and no parameter set.
            foreach (KeyValuePair<uint, Control> entry in entries)
            {
                if (entry.Value is GEditBox box && !box.IsDataValid())
                {
                    box.Focus();
                    return;
                }
            }

            foreach (KeyValuePair<uint, Control> entry in entries)
            {
                // Second pass, reached only when every entry is valid.
                query.SetQueryParameter(entry.Key, ParameterValue(entry.Value));
            }

            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            layout = new TableLayoutPanel();
            buttonOK = new Button();
            buttonCancel = new Button();
            var buttons = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // layout
            // 
            layout.Dock = DockStyle.Fill;
            layout.Padding = new Padding(6);
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.AutoScroll = true;
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
            buttonOK.MinimumSize = new Size(100, 28);
            buttonOK.Text = "*.L.OKBUTTON";
            buttonOK.Click += ButtonOK_Click;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.Text = "*.L.CANCELBUTTON";
            // 
            // FrmParamertizedQuery
            // 
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(460, 120);
            Controls.Add(layout);
            Controls.Add(buttons);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            ApplicationObjects.DataDictionary?.InitAllFields(buttons, false, false);
        }
    }
}
