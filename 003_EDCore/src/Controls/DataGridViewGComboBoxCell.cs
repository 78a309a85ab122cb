namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A grid combo box cell edited by a <see cref="GComboBox"/>: it shows the display text of its value,
    /// item tool tips while editing, and marks changed and required cells.
    /// </summary>
    public class DataGridViewGComboBoxCell : DataGridViewComboBoxCell
    {
        private bool isChanged;
        private bool isRequired;

        /// <summary>
        /// Gets or sets the property of the list items shown as their tool tip.
        /// </summary>
        public string ToolTipMember { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is marked as required.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool Required
        {
            get { return this.isRequired; }
            set { this.isRequired = value; this.OnStateChanged(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cell is marked as changed.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool Changed
        {
            get { return this.isChanged; }
            set { this.isChanged = value; this.OnStateChanged(); }
        }

        /// <summary>
        /// Gets or sets the background color of a required cell.
        /// </summary>
        [Category("Appearance")]
        public Color RequiredColor { get; set; } = Color.FromArgb(255, 255, 128);

        /// <summary>
        /// Gets or sets the background color of a changed cell.
        /// </summary>
        [Category("Appearance")]
        public Color ChangedColor { get; set; } = Color.FromArgb(0, 255, 255);

        /// <summary>
        /// Gets the type of the editing control.
        /// </summary>
        public override Type EditType => typeof(GComboBox);

        /// <summary>
        /// Returns the display text of a value of a list data source.
        /// </summary>
        /// <param name="dataSource">The list.</param>
        /// <param name="valueMember">The property holding the values.</param>
        /// <param name="displayMember">The property holding the display texts.</param>
        /// <param name="value">The value.</param>
        /// <returns>The display text, or the value as text when the list does not hold it.</returns>
        public static string DisplayTextOf(object dataSource, string valueMember, string displayMember, object value)
        {
            if (value == null || DBNull.Value.Equals(value))
            {
                return string.Empty;
            }

            foreach (object item in GComboBox.GetListItems(dataSource))
            {
                if (string.Equals(Convert.ToString(GComboBox.GetMemberValue(item, valueMember)), value.ToString(), StringComparison.Ordinal))
                {
                    return Convert.ToString(GComboBox.GetMemberValue(item, string.IsNullOrEmpty(displayMember) ? valueMember : displayMember));
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// Returns the value of a display text of a list data source.
        /// </summary>
        /// <param name="dataSource">The list.</param>
        /// <param name="valueMember">The property holding the values.</param>
        /// <param name="displayMember">The property holding the display texts.</param>
        /// <param name="text">The display text.</param>
        /// <param name="nullValue">The value returned for an empty text.</param>
        /// <returns>The value, or the text when the list does not hold it.</returns>
        public static object ValueOf(object dataSource, string valueMember, string displayMember, string text, object nullValue)
        {
            if (string.IsNullOrEmpty(text))
            {
                return nullValue;
            }

            foreach (object item in GComboBox.GetListItems(dataSource))
            {
                if (string.Equals(Convert.ToString(GComboBox.GetMemberValue(item, string.IsNullOrEmpty(displayMember) ? valueMember : displayMember)), text, StringComparison.Ordinal))
                {
                    return GComboBox.GetMemberValue(item, valueMember);
                }
            }

            return text;
        }

        /// <summary>
        /// Clones the cell with its settings.
        /// </summary>
        /// <returns>The copy.</returns>
        public override object Clone()
        {
            var cell = (DataGridViewGComboBoxCell)base.Clone();
            cell.ToolTipMember = this.ToolTipMember;
            cell.RequiredColor = this.RequiredColor;
            cell.ChangedColor = this.ChangedColor;
            cell.Required = this.Required;
            cell.Changed = this.Changed;
            return cell;
        }

        /// <summary>
        /// Sets up the combo box with the list, the tool tips, the state colors and the current value.
        /// </summary>
        /// <param name="rowIndex">The row of the cell.</param>
        /// <param name="initialFormattedValue">The display text of the value.</param>
        /// <param name="dataGridViewCellStyle">The style of the cell.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            if (this.DataGridView.EditingControl is GComboBox editor)
            {
                // The list gets its own binding context: the editor does not move the list's position elsewhere,
                // and the form's binding context is not created (rebinding the grid) in the middle of the edit.
                editor.BindingContext = new BindingContext();
            }

            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            if (this.DataGridView.EditingControl is GComboBox combo)
            {
                combo.ToolTipMember = this.ToolTipMember;
                combo.RequiredColor = this.RequiredColor;
                combo.ChangedColor = this.ChangedColor;
                combo.Required = this.Required;
                combo.Changed = this.Changed;
                combo.MaxDropDownItems = this.MaxDropDownItems;

                if (this.DataSource == null && this.OwningColumn is DataGridViewGComboBoxColumn column)
                {
                    column.ApplyListOptions(combo);
                }

                combo.EditingControlFormattedValue = initialFormattedValue as string;
                combo.EditingControlValueChanged = false;
            }
        }

        /// <summary>
        /// Shows the display text of the value, whether or not the list holds it.
        /// </summary>
        /// <returns>The display text.</returns>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return DisplayTextOf(this.DataSource, this.ValueMember, this.DisplayMember, value);
        }

        /// <summary>
        /// Turns the display text picked in the combo box back into its value.
        /// </summary>
        /// <returns>The value.</returns>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return ValueOf(this.DataSource, this.ValueMember, this.DisplayMember, formattedValue as string, cellStyle.DataSourceNullValue);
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
