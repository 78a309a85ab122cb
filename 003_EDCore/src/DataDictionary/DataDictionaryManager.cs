/*
 * Loads the DataDictionary table of the application database, and of the school database when one
 * is set, on first use into an in-memory index, then answers lookups and sets up controls and
 * DataTables from it. Public methods decode an identifier with ItemDecoder or search by name or
 * table.field, find a row in the index, and read its columns through the tolerant Text, Flag and
 * CaptionOf helpers. InitAllFields and InitField walk controls, menus and grid columns, translate
 * their texts and configure entry controls by reflection in SetupInput. SetDataTableValidators
 * attaches a FieldValidator to each matched column and hooks Table_ColumnChanging once per table,
 * which then marks column errors as values change. The lazy index and the replaceable ShowMessage
 * function are the only state shared between calls.
 */
namespace DradaVia.ED.Gov
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// The data dictionary of the application: texts, captions, messages and field definitions,
    /// read once from the DataDictionary table of the application database (and the school's own
    /// user defined fields from the school database).
    /// </summary>
    public class DataDictionaryManager : IDataDictionary
    {
        #region Private variable declarations
        /// <summary>
        /// Item identifier: Module.Category.Name, optional (caption index), optional [suffix]
        /// </summary>
        private static readonly Regex ItemDecoder = new Regex(@"^(?<Module>[^.\s])\.(?<Category>[A-Za-z]{1,2})\.(?<Name>[^\s].*?)(?:\((?<Index>[0-2AD])\))?(?:\[(?<Suffix>[^\]]*)\])?$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Display format codes as stored in the dictionary
        /// </summary>
        private static readonly Dictionary<string, GridEnum.StandardFormat> FormatCodes = new Dictionary<string, GridEnum.StandardFormat>(StringComparer.OrdinalIgnoreCase)
        {
            { "SD", GridEnum.StandardFormat.ShortDate },
            { "DT", GridEnum.StandardFormat.DateTime },
            { "TM", GridEnum.StandardFormat.Time },
            { "MY", GridEnum.StandardFormat.MonthYear },
            { "CN", GridEnum.StandardFormat.CurrencyNoPennies },
            { "CP", GridEnum.StandardFormat.CurrencyPennies },
            { "DE", GridEnum.StandardFormat.Decimal },
            { "PH", GridEnum.StandardFormat.PhoneNumber },
            { "SS", GridEnum.StandardFormat.SSN }
        };

        /// <summary>
        /// Built once by Load on first access; every lookup goes through items.Value, so the first
        /// caller pays for reading both databases.
        /// </summary>
        private readonly Lazy<Index> items;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DataDictionaryManager"/> class.
        /// The dictionary is read from <see cref="ApplicationObjects.ApplicationDatabase"/> on first use.
        /// </summary>
        public DataDictionaryManager()
        {
            // The second argument makes the Lazy thread-safe, so only one thread runs Load; as
            // with any Lazy built from a factory in that mode, an exception thrown by Load is kept
            // and thrown again on later uses.
            this.items = new Lazy<Index>(Load, true);
            // The default shows a standard message box captioned with Application.ProductName; a
            // caller can replace ShowMessage to capture or answer messages without a window.
            this.ShowMessage = (text, buttons, icon) => System.Windows.Forms.MessageBox.Show(text, Application.ProductName, buttons, icon);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the function that shows a message (text, buttons, icon) and returns the user's answer.
        /// Shows a standard message box unless replaced.
        /// </summary>
        public Func<string, MessageBoxButtons, MessageBoxIcon, DialogResult> ShowMessage { get; set; }
        #endregion

        #region IDataDictionary
        /// <inheritdoc/>
        public string GetText(string id)
        {
            // Identifiers that do not decode or are not in the dictionary come back unchanged, so
            // plain text can be passed through safely; the suffix flags are dropped here.
            return this.Translate(id, out _);
        }

        /// <inheritdoc/>
        public DialogResult MessageBox(string id, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, bool translate = true)
        {
            // With translate false the id itself is shown as the message text, with no lookup at
            // all.
            return this.ShowMessage(translate ? this.MessageText(id) : id, buttons, icon);
        }

        /// <inheritdoc/>
        public DialogResult MessageBox(string id, object[] args, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            string text = this.MessageText(id);
            // Without arguments the text is shown as is, so braces in a message are not read as
            // format items; with arguments, {0}, {1} and so on are filled in the current culture.
            return this.ShowMessage(args == null || args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args), buttons, icon);
        }

        /// <inheritdoc/>
        public DialogResult MessageBox(string id, object arg, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            // A single argument is wrapped in a one-element array, so even a null argument gives
            // Length 1 and the text still goes through string.Format.
            return this.MessageBox(id, new object[] { arg }, buttons, icon);
        }

        /// <inheritdoc/>
        public string GetTableName(string id)
        {
            // FindItem needs a full identifier; an undecodable or unknown id gives a null row,
            // which Text turns into an empty string.
            return Text(this.FindItem(id), "TableFieldName");
        }

        /// <inheritdoc/>
        public object GetItemPart(string id, DataDictionaryEnum.DataPart part)
        {
            // Every branch below reads the same row; when the id is not found the row is null and
            // the helpers return their empty defaults (for example DefaultFormat for
            // DisplayFormat).
            DataRow item = this.FindItem(id);
            switch (part)
            {
                case DataDictionaryEnum.DataPart.Caption:
                    return Text(item, "Caption");
                case DataDictionaryEnum.DataPart.AltCaption:
                    return CaptionOf(item, 1);
                case DataDictionaryEnum.DataPart.Description:
                    return CaptionOf(item, 2);
                case DataDictionaryEnum.DataPart.DataField:
                    return Text(item, "TableFieldName");
                case DataDictionaryEnum.DataPart.PrimitiveType:
                    return PrimitiveTypeOf(item);
                case DataDictionaryEnum.DataPart.DisplayFormat:
                    return FormatOf(item);
                case DataDictionaryEnum.DataPart.DataFormatter:
                    // The restriction value holds a range as "min|max": "1|100" gives the pair
                    // ("1", "100"), while "5" or "1|2|3" gives null.
                    string[] range = Text(item, "DataRestrictionValue").Split('|');
                    return range.Length == 2 ? new Tuple<string, string>(range[0], range[1]) : null;
                case DataDictionaryEnum.DataPart.FieldSize:
                    return FieldSizeOf(item);
                case DataDictionaryEnum.DataPart.ValidationExpression:
                    string expression = Text(item, "ValidationExpression");
                    // A new Regex is built on each call from the stored pattern; an empty pattern
                    // gives null so callers can skip validation.
                    return string.IsNullOrEmpty(expression) ? null : new Regex(expression, RegexOptions.CultureInvariant);
                case DataDictionaryEnum.DataPart.ValidationList:
                    return this.EntriesOf(item);
                case DataDictionaryEnum.DataPart.EntryRestritionType:
                    return RestrictionOf(item);
                default:
                    // Any other part returns the raw restriction value text.
                    return Text(item, "DataRestrictionValue");
            }
        }

        /// <inheritdoc/>
        public string GetFieldItem(string tablefield, string module)
        {
            DataRow item = this.FindField(tablefield, module);
            // The identifier is rebuilt from the row's own columns as Module.Category.ID, so it
            // can be passed back to GetText or GetItemPart.
            return item == null ? string.Empty : string.Format("{0}.{1}.{2}", item["Module"], item["Category"], item["ID"]);
        }

        /// <inheritdoc/>
        public DataTable GetListItems(string listname)
        {
            // With no type and no module, FindNamed accepts every module and ranks label items
            // before field items.
            DataTable entries = this.EntriesOf(this.FindNamed(listname, null, null));
            // Renames the Display column for callers of this method; EntriesOf builds a fresh
            // table each call, so the rename touches no other caller.
            entries.Columns["Display"].ColumnName = "DisplayValue";
            return entries;
        }

        /// <inheritdoc/>
        public string GetCaption(string id, DataDictionaryEnum.DDElementType type, string module, bool alternate)
        {
            DataRow item = this.FindNamed(id, type, module);
            // An unknown name is returned as the caption so something readable still shows.
            return item == null ? id : CaptionOf(item, alternate ? 1 : 0);
        }

        /// <inheritdoc/>
        public string GetFieldCaption(string tablefield, string module)
        {
            DataRow item = this.FindField(tablefield, module);
            // When no field item exists the table part is cut off: "Students.LastName" shows as
            // "LastName", and a name with no dot (LastIndexOf -1, plus 1 gives 0) is returned
            // whole.
            return item == null ? tablefield.Substring(tablefield.LastIndexOf('.') + 1) : CaptionOf(item, 0);
        }

        /// <inheritdoc/>
        public DataTable GetEntryList(string id, DataDictionaryEnum.DDElementType type, string module)
        {
            return this.EntriesOf(this.FindNamed(id, type, module));
        }

        /// <inheritdoc/>
        public string GetEntryRestrictionValue(string id, DataDictionaryEnum.DDElementType type, string module)
        {
            return Text(this.FindNamed(id, type, module), "DataRestrictionValue");
        }

        /// <inheritdoc/>
        public DataDictionaryEnum.EntryRestritionType GetEntryRestritionType(string id, DataDictionaryEnum.DDElementType type, string module)
        {
            return RestrictionOf(this.FindNamed(id, type, module));
        }

        /// <inheritdoc/>
        public DataTable PrepDataTable(DataTable table, string module, params string[] tables)
        {
            // Columns are matched by name against field items of the given tables; columns without
            // an item are left untouched.
            foreach (DataColumn column in table.Columns)
            {
                DataRow item = this.FindColumnField(column.ColumnName, module, tables);
                if (item != null)
                {
                    column.Caption = CaptionOf(item, 0);
                    // The category is written as F because FindColumnField only ever returns field
                    // items, so the stored identifier always decodes back to the same row.
                    column.ExtendedProperties["DictionaryItem"] = string.Format("{0}.F.{1}", item["Module"], item["ID"]);
                    column.ExtendedProperties["DictionaryControlType"] = PrimitiveTypeOf(item) == typeof(bool) ? typeof(DataGridViewCheckBoxColumn) : typeof(DataGridViewTextBoxColumn);
                    // The format is stored only when it is not the default, so a missing
                    // StandardFormatType property means default formatting.
                    if (FormatOf(item) != GridEnum.StandardFormat.DefaultFormat)
                    {
                        column.ExtendedProperties["StandardFormatType"] = FormatOf(item);
                    }

                    // The limit is applied only if every existing value already fits; see
                    // SetMaxLength.
                    SetMaxLength(column, FieldSizeOf(item));
                }
            }

            // The same table instance is returned, changed in place.
            return table;
        }

        /// <inheritdoc/>
        public void SetDataTableValidators(DataTable table, string module, string[] tables)
        {
            foreach (DataColumn column in table.Columns)
            {
                DataRow item = this.FindColumnField(column.ColumnName, module, tables);
                if (item != null)
                {
                    // Each validator keeps its row and this manager, which it needs to load list
                    // entries at validation time.
                    column.ExtendedProperties["DataValidator"] = new FieldValidator(this, item);
                    if (Flag(item, "IsRequired"))
                    {
                        column.ExtendedProperties["RequiredForEntry"] = true;
                    }

                    SetMaxLength(column, FieldSizeOf(item));
                }
            }

            // The marker makes the ColumnChanging handler attach once per table; without it each
            // repeated call would add another handler and every change would be validated several
            // times.
            if (!table.ExtendedProperties.ContainsKey("DataDictionaryValidation"))
            {
                table.ExtendedProperties["DataDictionaryValidation"] = true;
                table.ColumnChanging += this.Table_ColumnChanging;
            }
        }

        /// <inheritdoc/>
        public void InitAllFields(Control control, bool setrequired = true, bool setdefaults = true)
        {
            // The control itself is set up before its children, depth first through the whole
            // control tree.
            this.InitField(control, setrequired, setdefaults);
            foreach (Control child in control.Controls)
            {
                this.InitAllFields(child, setrequired, setdefaults);
            }
        }

        /// <inheritdoc/>
        public void InitField(object control, bool setrequired, bool setdefaults = true)
        {
            // Case order matters: ToolStrip, DataGridView and the entry controls are all Controls,
            // so they must come before the general Control case, which would otherwise catch them
            // and only translate their text.
            switch (control)
            {
                case DataGridViewColumn column:
                    column.ToolTipText = this.GetText(column.ToolTipText);
                    // The header text is used as the field identifier before it is translated
                    // below; swapping these lines would pass the translated caption instead of the
                    // id.
                    this.SetupInput(column, column.HeaderText, setrequired, setdefaults);
                    column.HeaderText = this.GetText(column.HeaderText);
                    break;
                case ToolStripItem toolitem:
                    toolitem.Text = this.GetText(toolitem.Text);
                    toolitem.ToolTipText = this.GetText(toolitem.ToolTipText);
                    // Menu items with drop-downs are handled recursively, so nested submenus at
                    // any depth are translated.
                    if (toolitem is ToolStripDropDownItem dropdown)
                    {
                        foreach (ToolStripItem subitem in dropdown.DropDownItems)
                        {
                            this.InitField(subitem, setrequired, setdefaults);
                        }
                    }

                    break;
                case ToolStrip strip:
                    foreach (ToolStripItem stripitem in strip.Items)
                    {
                        this.InitField(stripitem, setrequired, setdefaults);
                    }

                    break;
                case DataGridView grid:
                    foreach (DataGridViewColumn gridcolumn in grid.Columns)
                    {
                        this.InitField(gridcolumn, setrequired, setdefaults);
                    }

                    break;
                // For entry controls Text is translated only when it is a dictionary identifier,
                // so data already typed in is left alone; the field identifier comes from Tag.
                case TextBoxBase _:
                case ComboBox _:
                case GEditBoxButton _:
                    Control input = (Control)control;
                    string fieldid = input.Tag as string;
                    if (ItemDecoder.IsMatch(input.Text ?? string.Empty))
                    {
                        input.Text = this.GetText(input.Text);
                    }

                    if (ItemDecoder.IsMatch(fieldid ?? string.Empty))
                    {
                        this.SetupInput(input, fieldid, setrequired, setdefaults);
                        // An accessible name set at design time is kept; only an empty one is
                        // filled with the field's caption.
                        if (string.IsNullOrEmpty(input.AccessibleName))
                        {
                            input.AccessibleName = this.GetText(fieldid);
                        }
                    }

                    break;
                case Control labelled:
                    // Text is preferred as the identifier; Tag is used when Text is not one, and a
                    // control matching neither is left as it is.
                    string textid = ItemDecoder.IsMatch(labelled.Text ?? string.Empty) ? labelled.Text : labelled.Tag as string;
                    if (ItemDecoder.IsMatch(textid ?? string.Empty))
                    {
                        labelled.Text = this.Translate(textid, out string flags);
                        // A suffix such as "[ -R]" gives the flags "R", which right-align a
                        // Label's text while keeping its caption without a visible suffix.
                        if (labelled is Label label && flags.IndexOf('R') > -1)
                        {
                            label.TextAlign = RightAligned(label.TextAlign);
                        }
                    }

                    break;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads a column of an item as text
        /// </summary>
        private static string Text(DataRow item, string column)
        {
            // A null row, a missing column or a database null all read as an empty string, so
            // callers never test for them.
            return item == null || !item.Table.Columns.Contains(column) || item.IsNull(column) ? string.Empty : item[column].ToString();
        }

        /// <summary>
        /// Reads a Yes/No column of an item
        /// </summary>
        private static bool Flag(DataRow item, string column)
        {
            // Missing or null values read as false; a present value goes through
            // Convert.ToBoolean.
            return item != null && item.Table.Columns.Contains(column) && !item.IsNull(column) && Convert.ToBoolean(item[column], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the caption (0), alternate caption (1) or description (2) of an item, falling back to the caption
        /// </summary>
        private static string CaptionOf(DataRow item, int index)
        {
            // Index 1 reads AltCaption, 2 reads Description and any other value Caption; an empty
            // result falls back to Caption, so index 2 on an item with no description returns its
            // caption.
            string text = Text(item, index == 1 ? "AltCaption" : index == 2 ? "Description" : "Caption");
            return string.IsNullOrEmpty(text) ? Text(item, "Caption") : text;
        }

        private static Type PrimitiveTypeOf(DataRow item)
        {
            // PrimitiveType holds a type name resolved with Type.GetType, such as "System.Int32";
            // a name that does not resolve is treated as string.
            return Type.GetType(Text(item, "PrimitiveType"), false) ?? typeof(string);
        }

        private static int FieldSizeOf(DataRow item)
        {
            // A missing or non-integer size leaves 0, which every caller treats as no limit.
            int.TryParse(Text(item, "FieldSize"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int size);
            return size;
        }

        private static GridEnum.StandardFormat FormatOf(DataRow item)
        {
            string code = Text(item, "DisplayFormat");
            // Short codes such as "CP" are tried first, then the enum's own names ignoring case;
            // anything else is DefaultFormat.
            if (FormatCodes.TryGetValue(code, out GridEnum.StandardFormat format) || Enum.TryParse(code, true, out format))
            {
                return format;
            }

            return GridEnum.StandardFormat.DefaultFormat;
        }

        private static DataDictionaryEnum.EntryRestritionType RestrictionOf(DataRow item)
        {
            // An empty or unknown restriction type leaves the enum's zero value.
            Enum.TryParse(Text(item, "DataRestrictionType"), true, out DataDictionaryEnum.EntryRestritionType restriction);
            return restriction;
        }

        private static bool IsNumeric(Type type)
        {
            // Only these seven types count as numeric; any other type, unsigned ones included,
            // gets no numeric setup or range check.
            return type == typeof(int) || type == typeof(short) || type == typeof(byte) || type == typeof(long) || type == typeof(decimal) || type == typeof(double) || type == typeof(float);
        }

        /// <summary>
        /// Moves the alignment of a label's text to the right, keeping its vertical alignment
        /// </summary>
        private static System.Drawing.ContentAlignment RightAligned(System.Drawing.ContentAlignment current)
        {
            // Top left and top center move to TopRight, bottom left and bottom center to
            // BottomRight; every other value becomes MiddleRight.
            switch (current)
            {
                case System.Drawing.ContentAlignment.TopLeft:
                case System.Drawing.ContentAlignment.TopCenter:
                    return System.Drawing.ContentAlignment.TopRight;
                case System.Drawing.ContentAlignment.BottomLeft:
                case System.Drawing.ContentAlignment.BottomCenter:
                    return System.Drawing.ContentAlignment.BottomRight;
                default:
                    return System.Drawing.ContentAlignment.MiddleRight;
            }
        }

        /// <summary>
        /// Limits the length of a text column when its data allows it
        /// </summary>
        private static void SetMaxLength(DataColumn column, int size)
        {
            // Applies only to string columns with no limit yet (-1) and no expression; deleted
            // rows are skipped first because their current value cannot be read. With size 10 and
            // a stored value of 12 characters, the limit is not set.
            if (size > 0 && column.DataType == typeof(string) && column.MaxLength < 0 && string.IsNullOrEmpty(column.Expression)
                && column.Table.Rows.Cast<DataRow>().All(r => r.RowState == DataRowState.Deleted || r.IsNull(column) || ((string)r[column]).Length <= size))
            {
                column.MaxLength = size;
            }
        }

        /// <summary>
        /// Sets a property of a control when it has one of that name and type
        /// </summary>
        private static void SetProperty(object target, string name, object value)
        {
            // Properties are found by name, so one routine can configure edit boxes, combo boxes
            // and grid columns of any type that happens to have the property.
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            // A Nullable property is unwrapped, so a double can be written to a double? property.
            Type type = property == null ? null : Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            // Nothing happens when the property is missing, read-only, the value is null or of
            // another type; a boxed double sent to a decimal property is skipped rather than
            // converted.
            if (property != null && property.CanWrite && value != null && type.IsInstanceOfType(value))
            {
                property.SetValue(target, value);
            }
        }

        /// <summary>
        /// Reads the dictionary of the application database, then the school's own items
        /// </summary>
        private static Index Load()
        {
            // Failure to read the application database is not caught and reaches the first caller;
            // only the school database read is guarded.
            DataTable application = Read(ApplicationObjects.ApplicationDatabase);
            DataTable school = null;
            try
            {
                school = ApplicationObjects.SchoolDatabase == null ? null : Read(ApplicationObjects.SchoolDatabase);
            }
            catch (Exception ex)
            {
                // A school database error is logged and the index is built from the application
                // items alone.
                ApplicationObjects.Logger?.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
            }

            // Application rows are indexed first, so a school row with the same Module.Category.ID
            // replaces it in ById, while the name and field indexes keep both.
            return new Index(application, school);
        }

        private static DataTable Read(IDatabase database)
        {
            DataTable table = new DataTable("DataDictionary");
            using (IDbConnection conn = database.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // All columns are read; the Module, Category and ID columns must exist because
                    // Index reads them directly, while the others are read through Text or Flag,
                    // which tolerate missing columns.
                    cmd.CommandText = "SELECT * FROM DataDictionary";
                    table.Load(cmd.ExecuteReader());
                }
            }

            return table;
        }

        /// <summary>
        /// Returns the text of an item, and the flags of its suffix
        /// </summary>
        private string Translate(string id, out string flags)
        {
            // Flags are cleared first so the out value is defined on every early return.
            flags = string.Empty;
            if (string.IsNullOrEmpty(id))
            {
                // Null becomes an empty string and an empty id stays empty.
                return id ?? string.Empty;
            }

            Match match = ItemDecoder.Match(id);
            DataRow item = match.Success ? this.items.Value.Find(match.Groups["Module"].Value, match.Groups["Category"].Value, match.Groups["Name"].Value) : null;
            if (item == null)
            {
                // An id that does not decode or is not in the dictionary is returned unchanged.
                return id;
            }

            string index = match.Groups["Index"].Value;
            string suffix = match.Groups["Suffix"].Value;
            // " -" separates the visible suffix from the flags: for "*.L.NAME(1)[: -R]" the suffix
            // ": -R" splits into ":" and the flags "R".
            int flagstart = suffix.IndexOf(" -", StringComparison.Ordinal);
            if (flagstart > -1)
            {
                flags = suffix.Substring(flagstart + 2);
                suffix = suffix.Substring(0, flagstart);
            }

            // Index "1" or "A" picks the alternate caption, "2" or "D" the description, and "0" or
            // none the caption; the suffix is appended, so the example above gives the alternate
            // caption followed by ":".
            return CaptionOf(item, index == "1" || index == "A" ? 1 : index == "2" || index == "D" ? 2 : 0) + suffix;
        }

        /// <summary>
        /// Returns the text of a message, given by its identifier or by the name of a common message
        /// </summary>
        private string MessageText(string id)
        {
            // A full identifier is used as is; a bare name such as "ENTRY_REQUIRED" is looked up
            // as "*.M.ENTRY_REQUIRED" and, if no such message exists, shown unchanged. A null id
            // gives "*.M.", which does not decode, so the result is an empty string.
            return ItemDecoder.IsMatch(id ?? string.Empty) || this.FindItem("*.M." + id) == null ? this.GetText(id) : this.GetText("*.M." + id);
        }

        /// <summary>
        /// Finds the item of a full identifier
        /// </summary>
        private DataRow FindItem(string id)
        {
            Match match = ItemDecoder.Match(id ?? string.Empty);
            // Only the module, category and name take part in the lookup; caption index and suffix
            // are ignored, so "*.L.X(1)[:]" finds the same row as "*.L.X".
            return match.Success ? this.items.Value.Find(match.Groups["Module"].Value, match.Groups["Category"].Value, match.Groups["Name"].Value) : null;
        }

        /// <summary>
        /// Finds an item by name within a module (then the common module): fields first, then labels, then any other category
        /// </summary>
        private DataRow FindNamed(string name, DataDictionaryEnum.DDElementType? type, string module)
        {
            if (ItemDecoder.IsMatch(name ?? string.Empty))
            {
                // A full identifier bypasses the name search, so type and module are ignored for
                // it.
                return this.FindItem(name);
            }

            if (name == null || !this.items.Value.ByName.TryGetValue(name, out List<DataRow> named))
            {
                return null;
            }

            // Field, PF and System lookups prefer field items over labels; any other type, or
            // none, prefers labels.
            bool field = type == DataDictionaryEnum.DDElementType.Field || type == DataDictionaryEnum.DDElementType.PF || type == DataDictionaryEnum.DDElementType.System;
            string first = field ? "F" : "L", second = field ? "L" : "F";
            // With a module given, only its own items and common (*) items qualify and its own
            // come first, before the category preference; with module "A" and type Field,
            // A.L.GRADE beats *.F.GRADE. OrderBy is stable, so remaining ties go to the row
            // indexed first.
            return named.Where(r => string.IsNullOrEmpty(module) || (string)r["Module"] == "*" || string.Equals((string)r["Module"], module, StringComparison.OrdinalIgnoreCase))
                .OrderBy(r => string.Equals((string)r["Module"], module, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ThenBy(r => string.Equals((string)r["Category"], first, StringComparison.OrdinalIgnoreCase) ? 0 : string.Equals((string)r["Category"], second, StringComparison.OrdinalIgnoreCase) ? 1 : 2)
                .FirstOrDefault();
        }

        /// <summary>
        /// Finds the field item of a table.field (or of a field name alone), preferring the module's own
        /// </summary>
        private DataRow FindField(string tablefield, string module)
        {
            if (string.IsNullOrEmpty(tablefield))
            {
                return null;
            }

            // A dot after the first character means a table.field key; otherwise the bare field
            // name is looked up in ByField.
            Dictionary<string, List<DataRow>> index = tablefield.IndexOf('.') > 0 ? this.items.Value.ByTableField : this.items.Value.ByField;
            return index.TryGetValue(tablefield, out List<DataRow> fields) ? Preferred(fields, module) : null;
        }

        /// <summary>
        /// Finds the field item of a table column within the named tables
        /// </summary>
        private DataRow FindColumnField(string column, string module, string[] tables)
        {
            // The column name must equal the field part of some field item's TableFieldName.
            if (!this.items.Value.ByField.TryGetValue(column, out List<DataRow> fields))
            {
                return null;
            }

            // Tables are tried in the order given and the first table with a matching item wins.
            foreach (string table in tables ?? new string[0])
            {
                DataRow item = Preferred(fields.Where(r => Text(r, "TableFieldName").StartsWith(table + ".", StringComparison.OrdinalIgnoreCase)), module);
                if (item != null)
                {
                    return item;
                }
            }

            // Items from any table are accepted only when no tables were given; with tables given
            // and none matching, the column gets no item.
            return tables == null || tables.Length == 0 ? Preferred(fields, module) : null;
        }

        /// <summary>
        /// Picks among the items of one field: the module's own first, then the common module; an item named after its column first
        /// </summary>
        private static DataRow Preferred(IEnumerable<DataRow> fields, string module)
        {
            // The module's own item ranks first, then a common (*) item, then items of other
            // modules, which are ranked last rather than excluded; among equals an item whose
            // TableFieldName ends in "." plus its ID wins.
            return fields.OrderBy(r => string.Equals((string)r["Module"], module, StringComparison.OrdinalIgnoreCase) ? 0 : (string)r["Module"] == "*" ? 1 : 2)
                .ThenBy(r => Text(r, "TableFieldName").EndsWith("." + r["ID"], StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns the valid entries of an item (Value, Display, Tooltip): from its SQL query, or from its
        /// valid values written value=display[=tooltip]|value=display...
        /// </summary>
        private DataTable EntriesOf(DataRow item)
        {
            // A new table is built on every call, so callers may bind, change or rename it freely.
            DataTable entries = new DataTable("Entries");
            entries.Columns.Add("Value", typeof(string));
            entries.Columns.Add("Display", typeof(string));
            entries.Columns.Add("Tooltip", typeof(string));
            // For SQL restrictions the restriction value is run as a query on the school database:
            // column 0 is the value, column 1 the display (else the value) and column 2 the
            // tooltip (else the display).
            if (RestrictionOf(item) == DataDictionaryEnum.EntryRestritionType.SQLQuery)
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = Text(item, "DataRestrictionValue");
                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string value = reader.IsDBNull(0) ? string.Empty : reader.GetValue(0).ToString();
                                string display = reader.FieldCount > 1 && !reader.IsDBNull(1) ? reader.GetValue(1).ToString() : value;
                                entries.Rows.Add(value, display, reader.FieldCount > 2 && !reader.IsDBNull(2) ? reader.GetValue(2).ToString() : display);
                            }
                        }
                    }
                }
            }
            else
            {
                // Valid values read like "1=One|2=Two=Second choice", giving rows (1, One, One)
                // and (2, Two, Second choice); empty entries between bars are skipped, and display
                // and tooltip go through GetText, so they may be identifiers.
                foreach (string entry in Text(item, "ValidValues").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = entry.Split('=');
                    string display = parts.Length > 1 ? this.GetText(parts[1]) : parts[0];
                    entries.Rows.Add(parts[0], display, parts.Length > 2 ? this.GetText(parts[2]) : display);
                }
            }

            // Accepting changes leaves the rows Unchanged, so a bound control or later GetChanges
            // sees no pending additions.
            entries.AcceptChanges();
            return entries;
        }

        /// <summary>
        /// Sets up an entry control or grid column from its field item: length, date or number entry, range, mask, list and required state
        /// </summary>
        private void SetupInput(object input, string fieldid, bool setrequired, bool setdefaults)
        {
            // The field id must be a full identifier; otherwise the input is left unconfigured.
            DataRow item = this.FindItem(fieldid);
            if (item == null)
            {
                return;
            }

            Type type = PrimitiveTypeOf(item);
            GridEnum.StandardFormat format = FormatOf(item);
            string[] range = Text(item, "DataRestrictionValue").Split('|');
            if (type == typeof(DateTime))
            {
                SetProperty(input, "DateEdit", true);
                // MonthYear, Time and DateTime formats map to the matching edit box date formats;
                // every other format gets FullDate.
                SetProperty(input, "DateFormat", format == GridEnum.StandardFormat.MonthYear ? GEditBox.DateFormats.MonthYear : format == GridEnum.StandardFormat.Time ? GEditBox.DateFormats.TimeOnly
                    : format == GridEnum.StandardFormat.DateTime ? GEditBox.DateFormats.DateTime : GEditBox.DateFormats.FullDate);
                // Both range ends must parse in the invariant culture before either is set, so a
                // half-valid range sets nothing.
                if (range.Length == 2 && DateTime.TryParse(range[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime start) && DateTime.TryParse(range[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end))
                {
                    SetProperty(input, "StartDate", start);
                    SetProperty(input, "EndDate", end);
                }
            }
            else if (IsNumeric(type) && !(input is ComboBox))
            {
                bool money = format == GridEnum.StandardFormat.CurrencyPennies || format == GridEnum.StandardFormat.CurrencyNoPennies;
                SetProperty(input, "Numeric", true);
                // CurrencyPennies and Decimal get 2 decimal places and every other format 0; both
                // currency formats show commas, so CN gives whole numbers with commas.
                SetProperty(input, "DecimalPlaces", format == GridEnum.StandardFormat.CurrencyPennies || format == GridEnum.StandardFormat.Decimal ? 2 : 0);
                SetProperty(input, "ShowCommas", money);
                // NumberStyles.Any allows group separators, so a stored range "0|1,000" sets 0 and
                // 1000.
                if (range.Length == 2 && double.TryParse(range[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double min) && double.TryParse(range[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double max))
                {
                    SetProperty(input, "MinimumValue", min);
                    SetProperty(input, "MaximumValue", max);
                }
            }
            else if (type == typeof(string))
            {
                if (FieldSizeOf(item) > 0)
                {
                    SetProperty(input, "MaxLength", FieldSizeOf(item));
                }

                if (RestrictionOf(item) == DataDictionaryEnum.EntryRestritionType.Mask)
                {
                    SetProperty(input, "Mask", Text(item, "DataRestrictionValue"));
                }

                // The expression comes back as a Regex or null; null leaves the property unchanged
                // because SetProperty skips null values.
                SetProperty(input, "ValidationExpression", this.GetItemPart(fieldid, DataDictionaryEnum.DataPart.ValidationExpression));
            }

            // A combo box is filled only if nothing is bound yet and the item has a query or valid
            // values; the members are set before DataSource so binding uses them at once.
            if (input is ComboBox combo && combo.DataSource == null && (RestrictionOf(item) == DataDictionaryEnum.EntryRestritionType.SQLQuery || !string.IsNullOrEmpty(Text(item, "ValidValues"))))
            {
                combo.DisplayMember = "Display";
                combo.ValueMember = "Value";
                SetProperty(combo, "ToolTipMember", "Tooltip");
                combo.DataSource = this.EntriesOf(item);
            }
            else if (input is DataGridViewComboBoxColumn combocolumn && combocolumn.DataSource == null)
            {
                combocolumn.DisplayMember = "Display";
                combocolumn.ValueMember = "Value";
                combocolumn.DataSource = this.EntriesOf(item);
            }

            if (setrequired)
            {
                // Required is set either way, so a field that is not required also clears a
                // Required set at design time.
                SetProperty(input, "Required", Flag(item, "IsRequired"));
            }

            string defaultvalue = Text(item, "DefaultValue");
            // For bound combo boxes the default is selected by value; other controls get it only
            // while their text is empty, so entered data is never overwritten. Grid columns are
            // not Controls and get no default here.
            if (setdefaults && !string.IsNullOrEmpty(defaultvalue))
            {
                if (input is ComboBox defaultcombo && defaultcombo.DataSource != null)
                {
                    defaultcombo.SelectedValue = defaultvalue;
                }
                else if (input is Control defaultcontrol && string.IsNullOrEmpty(defaultcontrol.Text))
                {
                    defaultcontrol.Text = defaultvalue;
                }
            }
        }

        /// <summary>
        /// Validates a changing value of a column that has a dictionary validator, setting or clearing the column's error
        /// </summary>
        private void Table_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            // Only columns set up by SetDataTableValidators carry a validator; the one handler
            // serves every hooked table.
            if (e.Column.ExtendedProperties["DataValidator"] is IDataDictionaryFieldValidator validator)
            {
                // Null and DBNull both count as empty.
                bool empty = e.ProposedValue == null || DBNull.Value.Equals(e.ProposedValue);
                string error = string.Empty;
                // An empty value is an error only when required; otherwise the error is cleared
                // below.
                if (empty && e.Column.ExtendedProperties.ContainsKey("RequiredForEntry"))
                {
                    error = this.GetText("*.M.ENTRY_REQUIRED");
                }
                else if (!empty && (!validator.ValidateObject(e.ProposedValue) || (e.Column.MaxLength > -1 && e.ProposedValue.ToString().Length > e.Column.MaxLength)))
                {
                    error = this.GetText("*.M.INVALID_VALUE2");
                }

                // An empty error string clears the column error; the change itself is never
                // cancelled, so invalid values are stored and only marked.
                e.Row.SetColumnError(e.Column, error);
            }
        }
        #endregion

        #region Nested types
        /// <summary>
        /// The loaded items, indexed by identifier, by name, by table.field and by field
        /// </summary>
        private sealed class Index
        {
            public Index(params DataTable[] tables)
            {
                // Null tables are skipped, so a missing school dictionary simply adds no rows.
                foreach (DataRow row in tables.Where(t => t != null).SelectMany(t => t.Rows.Cast<DataRow>()))
                {
                    string id = string.Format("{0}.{1}.{2}", row["Module"], row["Category"], row["ID"]);
                    // Keys ignore case; a later row with the same Module.Category.ID overwrites an
                    // earlier one.
                    this.ById[id] = row;
                    // ByName keeps every row of an ID across modules and categories, for FindNamed
                    // to rank.
                    Add(this.ByName, (string)row["ID"], row);
                    string tablefield = Text(row, "TableFieldName");
                    // Only field items with a dot after at least one character are indexed by
                    // field: "Students.LastName" goes under that key and under "LastName", the
                    // part after the last dot.
                    if (string.Equals((string)row["Category"], "F", StringComparison.OrdinalIgnoreCase) && tablefield.IndexOf('.') > 0)
                    {
                        Add(this.ByTableField, tablefield, row);
                        Add(this.ByField, tablefield.Substring(tablefield.LastIndexOf('.') + 1), row);
                    }
                }
            }

            public Dictionary<string, DataRow> ById { get; } = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);

            public Dictionary<string, List<DataRow>> ByName { get; } = new Dictionary<string, List<DataRow>>(StringComparer.OrdinalIgnoreCase);

            public Dictionary<string, List<DataRow>> ByTableField { get; } = new Dictionary<string, List<DataRow>>(StringComparer.OrdinalIgnoreCase);

            public Dictionary<string, List<DataRow>> ByField { get; } = new Dictionary<string, List<DataRow>>(StringComparer.OrdinalIgnoreCase);

            public DataRow Find(string module, string category, string name)
            {
                // Builds the key the same way as the constructor; a missing key leaves row null.
                this.ById.TryGetValue(string.Format("{0}.{1}.{2}", module, category, name), out DataRow row);
                return row;
            }

            private static void Add(Dictionary<string, List<DataRow>> index, string key, DataRow row)
            {
                if (!index.TryGetValue(key, out List<DataRow> rows))
                {
                    // The list is created for the first row of a key and shared by the rows after
                    // it.
                    index[key] = rows = new List<DataRow>();
                }

                rows.Add(row);
            }
        }

        /// <summary>
        /// Checks values against a field item: type, length, range, valid values and validation expression
        /// </summary>
        private sealed class FieldValidator : IDataDictionaryFieldValidator
        {
            private readonly DataDictionaryManager dictionary;
            private readonly DataRow item;

            public FieldValidator(DataDictionaryManager dictionary, DataRow item)
            {
                this.dictionary = dictionary;
                this.item = item;
            }

            public bool ValidateObject(object value)
            {
                // Null and DBNull pass here; whether a value is required is checked by the column
                // handler instead.
                if (value == null || DBNull.Value.Equals(value))
                {
                    return true;
                }

                Type type = PrimitiveTypeOf(this.item);
                // The invariant text is what the length, list and expression checks below compare.
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                string[] range = Text(this.item, "DataRestrictionValue").Split('|');
                try
                {
                    if (type == typeof(DateTime))
                    {
                        // String values are read in the current culture while range ends are read
                        // invariantly; a date outside the inclusive range fails.
                        DateTime date = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
                        if (range.Length == 2 && DateTime.TryParse(range[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime start) && DateTime.TryParse(range[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end)
                            && (date < start || date > end))
                        {
                            return false;
                        }
                    }
                    else if (IsNumeric(type))
                    {
                        // Numbers are compared as decimal: with range "0|100", 150 fails, and
                        // "abc" throws FormatException and so fails.
                        decimal number = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
                        if (range.Length == 2 && decimal.TryParse(range[0], NumberStyles.Any, CultureInfo.InvariantCulture, out decimal min) && decimal.TryParse(range[1], NumberStyles.Any, CultureInfo.InvariantCulture, out decimal max)
                            && (number < min || number > max))
                        {
                            return false;
                        }
                    }
                    else if (type == typeof(bool))
                    {
                        // A boolean is only checked for convertibility; the converted value is
                        // discarded.
                        Convert.ToBoolean(value, CultureInfo.CurrentCulture);
                    }
                    else if (FieldSizeOf(this.item) > 0 && text.Length > FieldSizeOf(this.item))
                    {
                        return false;
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return false;
                }

                // For List restrictions the text must equal an entry value, ignoring case; the
                // entries are loaded on every call, which for SQL lists runs the query each time.
                if (text.Length > 0 && RestrictionOf(this.item) == DataDictionaryEnum.EntryRestritionType.List
                    && !this.dictionary.EntriesOf(this.item).Rows.Cast<DataRow>().Any(r => string.Equals((string)r["Value"], text, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }

                string expression = Text(this.item, "ValidationExpression");
                // Regex.IsMatch succeeds on a match anywhere in the text, so a pattern without
                // anchors only needs to match part of it.
                return text.Length == 0 || string.IsNullOrEmpty(expression) || Regex.IsMatch(text, expression, RegexOptions.CultureInvariant);
            }
        }
        #endregion
    }
}
