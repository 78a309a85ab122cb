namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// A grid cell whose kind of entry is chosen per cell: an edit box (text, mask, number or date),
    /// a combo box over a list, a check box, or none.
    /// </summary>
    public class DataGridViewMultiEditCell : DataGridViewControlTextBoxCell
    {
        private bool isChanged;
        private bool isRequired;

        /// <summary>
        /// The kinds of entry of a cell.
        /// </summary>
        public enum MultiEditType
        {
            /// <summary>
            /// The cell is not edited.
            /// </summary>
            None,

            /// <summary>
            /// The cell is edited with a <see cref="GEditBox"/>.
            /// </summary>
            Editbox,

            /// <summary>
            /// The cell is edited with a <see cref="GComboBox"/> over <see cref="DataSource"/>.
            /// </summary>
            ComboBox,

            /// <summary>
            /// The cell holds a yes/no value edited with a check box.
            /// </summary>
            CheckBox
        }

        /// <summary>
        /// Gets or sets the kind of entry of the cell.
        /// </summary>
        public MultiEditType EditControlType { get; set; } = MultiEditType.Editbox;

        /// <summary>
        /// Gets or sets the list of a combo box cell.
        /// </summary>
        public object DataSource { get; set; }

        /// <summary>
        /// Gets or sets the property of the list items holding the values.
        /// </summary>
        public string ValueMember { get; set; }

        /// <summary>
        /// Gets or sets the property of the list items holding the display texts.
        /// </summary>
        public string DisplayMember { get; set; }

        /// <summary>
        /// Gets or sets the property of the list items shown as their tool tip.
        /// </summary>
        public string ToolTipMember { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether typed letters are upper cased.
        /// </summary>
        [DefaultValue(true)]
        public bool ForceUpper { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the edit box takes numbers only.
        /// </summary>
        public bool Numeric { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the edit box takes dates only.
        /// </summary>
        public bool DateEdit { get; set; }

        /// <summary>
        /// Gets or sets the number of decimal places of a number.
        /// </summary>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the largest number allowed.
        /// </summary>
        public double? MaximumValue { get; set; }

        /// <summary>
        /// Gets or sets the smallest number allowed.
        /// </summary>
        public double? MinimumValue { get; set; }

        /// <summary>
        /// Gets or sets how a number is shown.
        /// </summary>
        public GEditBox.NumberFormats NumberFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a number is shown with group separators.
        /// </summary>
        public bool ShowCommas { get; set; }

        /// <summary>
        /// Gets or sets the format of a date entry.
        /// </summary>
        public GEditBox.DateFormats DateFormat { get; set; }

        /// <summary>
        /// Gets or sets the earliest date allowed.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the latest date allowed.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets the entry mask of a text entry.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Gets or sets the expression a text entry must match.
        /// </summary>
        public Regex ValidationExpression { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is marked as required.
        /// </summary>
        public bool Required
        {
            get { return this.isRequired; }
            set { this.isRequired = value; this.OnStateChanged(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is marked as changed.
        /// </summary>
        public bool Changed
        {
            get { return this.isChanged; }
            set { this.isChanged = value; this.OnStateChanged(); }
        }

        /// <summary>
        /// Gets or sets the background color of a required cell.
        /// </summary>
        public Color RequiredColor { get; set; } = Color.FromArgb(255, 255, 128);

        /// <summary>
        /// Gets or sets the background color of a changed cell.
        /// </summary>
        public Color ChangedColor { get; set; } = Color.FromArgb(0, 255, 255);

        /// <summary>
        /// Gets the type of the editing control for the kind of entry.
        /// </summary>
        public override Type EditType
        {
            get
            {
                switch (this.EditControlType)
                {
                    case MultiEditType.Editbox:
                        return typeof(GEditBox);
                    case MultiEditType.ComboBox:
                        return typeof(GComboBox);
                    case MultiEditType.CheckBox:
                        return typeof(DataGridViewCheckBoxEditingControl);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Gets the type of the value for the kind of entry.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                switch (this.EditControlType)
                {
                    case MultiEditType.CheckBox:
                        return typeof(bool);
                    case MultiEditType.ComboBox:
                        return typeof(object);
                    case MultiEditType.Editbox:
                        return this.Numeric ? typeof(double?) : (this.DateEdit ? typeof(DateTime?) : typeof(string));
                    default:
                        return typeof(string);
                }
            }
        }

        /// <summary>
        /// Clones the cell with all its settings.
        /// </summary>
        /// <returns>The copy.</returns>
        public override object Clone()
        {
            var cell = (DataGridViewMultiEditCell)base.Clone();

            foreach (PropertyInfo property in typeof(DataGridViewMultiEditCell).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(cell, property.GetValue(this));
                }
            }

            return cell;
        }

        /// <summary>
        /// Sets up the combo box or check box editing the cell; the edit box reads its settings from the cell itself.
        /// </summary>
        /// <param name="rowIndex">The row of the cell.</param>
        /// <param name="initialFormattedValue">The formatted value to edit.</param>
        /// <param name="dataGridViewCellStyle">The style of the cell.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            if (this.DataGridView.EditingControl is GComboBox combo)
            {
                combo.BindingContext = new BindingContext();
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.DataSource = null;
                combo.Items.Clear();
                combo.DisplayMember = this.DisplayMember ?? string.Empty;
                combo.ValueMember = this.ValueMember ?? string.Empty;
                combo.DataSource = this.DataSource;
                combo.ToolTipMember = this.ToolTipMember;
                combo.RequiredColor = this.RequiredColor;
                combo.ChangedColor = this.ChangedColor;
                combo.Required = this.Required;
                combo.Changed = this.Changed;
                combo.SelectValue(this.GetValue(rowIndex));
                combo.EditingControlValueChanged = false;
            }
            else if (this.DataGridView.EditingControl is DataGridViewCheckBoxEditingControl checkBox)
            {
                checkBox.Checked = this.GetValue(rowIndex) is bool state && state;
                checkBox.EditingControlValueChanged = false;
            }
        }

        /// <summary>
        /// Turns the edited text back into a value of the kind of entry.
        /// </summary>
        /// <returns>The value; the data source null value when nothing was entered.</returns>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            string text = Convert.ToString(formattedValue, CultureInfo.CurrentCulture);
            DateTime? date;

            switch (this.EditControlType)
            {
                case MultiEditType.CheckBox:
                    return string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase);
                case MultiEditType.ComboBox:
                    return DataGridViewGComboBoxCell.ValueOf(this.DataSource, this.ValueMember, this.DisplayMember, text, cellStyle.DataSourceNullValue);
                case MultiEditType.Editbox when this.Numeric:
                    double? number = NumericValidation.Parse(text).Value;
                    return number.HasValue ? (object)number.Value : cellStyle.DataSourceNullValue;
                case MultiEditType.Editbox when this.DateEdit:
                    switch (this.DateFormat)
                    {
                        case GEditBox.DateFormats.TimeOnly:
                            date = TimeOnlyValidation.Parse(text).Date;
                            break;
                        case GEditBox.DateFormats.DateTime:
                            date = DateTimeValidation.Parse(text).Date;
                            break;
                        default:
                            date = DateOnlyValidation.Parse(text).Date;
                            break;
                    }

                    return date.HasValue ? (object)date.Value : cellStyle.DataSourceNullValue;
                default:
                    return string.IsNullOrEmpty(text) ? cellStyle.DataSourceNullValue : text;
            }
        }

        /// <summary>
        /// Shows the value: the display text of a list value, True or False, or the value in the cell format.
        /// </summary>
        /// <returns>The formatted value.</returns>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (this.EditControlType == MultiEditType.ComboBox)
            {
                return DataGridViewGComboBoxCell.DisplayTextOf(this.DataSource, this.ValueMember, this.DisplayMember, value);
            }

            if (this.EditControlType == MultiEditType.CheckBox)
            {
                return value is bool state && state ? bool.TrueString : bool.FalseString;
            }

            if (value == null || DBNull.Value.Equals(value))
            {
                return string.Empty;
            }

            if (value is IFormattable formattable && !string.IsNullOrEmpty(cellStyle.Format))
            {
                return formattable.ToString(cellStyle.Format, cellStyle.FormatProvider);
            }

            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Paints a check box for a yes/no cell, and the text otherwise.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (this.EditControlType != MultiEditType.CheckBox)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, string.Empty, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);

            if ((paintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground)
            {
                var box = new Rectangle(cellBounds.X + ((cellBounds.Width - 13) / 2), cellBounds.Y + ((cellBounds.Height - 13) / 2), 13, 13);
                ControlPaint.DrawCheckBox(graphics, box, (value is bool state && state ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat | (this.ReadOnly ? ButtonState.Inactive : ButtonState.Normal));
            }
        }

        /// <summary>
        /// Colors the background for the changed and required states.
        /// </summary>
        private void OnStateChanged()
        {
            this.Style.BackColor = this.isChanged ? this.ChangedColor : (this.isRequired ? this.RequiredColor : Color.Empty);
        }
    }
}
