namespace DradaVia.ED.Gov
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// A combo box that marks required and changed entries, shows a tool tip for each item and can fill
    /// itself with yes/no, state or numeric lists; it also serves as the editing control of grid combo cells.
    /// </summary>
    public class GComboBox : ComboBox, IRequiredChangedControl, IDataGridViewEditingControl
    {
        private const string StateCodes = "AL AK AZ AR CA CO CT DE DC FL GA HI ID IL IN IA KS KY LA ME MD MA MI MN MS MO MT NE NV NH NJ NM NY NC ND OH OK OR PA RI SC SD TN TX UT VT VA WA WV WI WY";
        private const string TerritoryCodes = "AS FM GU MH MP PR PW VI AA AE AP";
        private readonly ToolTip toolTip = new ToolTip();
        private bool isRequired;
        private bool isChanged;
        private Color requiredColor = Color.FromArgb(255, 255, 128);
        private Color changedColor = Color.FromArgb(0, 255, 255);
        private Color normalColor = SystemColors.Window;
        private bool isYesNo;
        private bool isState;
        private bool isAllState;
        private bool isIncremental;
        private int min;
        private int max;
        private int increment;
        private int pad;
        private bool zero;
        private object initialValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="GComboBox"/> class, drawing its own items so that they can show tool tips.
        /// </summary>
        public GComboBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        #region IRequiredChangedControl
        /// <inheritdoc/>
        [Category("Behavior"), DefaultValue(false)]
        public bool Required
        {
            get { return this.isRequired; }
            set { this.isRequired = value; this.OnStateChanged(); }
        }

        /// <inheritdoc/>
        [Category("Behavior"), DefaultValue(false)]
        public bool Changed
        {
            get { return this.isChanged; }
            set { this.isChanged = value; this.OnStateChanged(); }
        }

        /// <inheritdoc/>
        [Category("Appearance")]
        public Color RequiredColor
        {
            get { return this.requiredColor; }
            set { this.requiredColor = value; this.OnStateChanged(); }
        }

        /// <inheritdoc/>
        [Category("Appearance")]
        public Color ChangedColor
        {
            get { return this.changedColor; }
            set { this.changedColor = value; this.OnStateChanged(); }
        }
        #endregion

        /// <summary>
        /// Gets or sets the property of the list items shown as their tool tip.
        /// </summary>
        [Category("Data"), DefaultValue("")]
        public string ToolTipMember { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the value the entry started with; setting it selects the value and clears <see cref="IsDirty"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object InitialValue
        {
            get
            {
                return this.initialValue;
            }

            set
            {
                this.initialValue = value;

                if (value != null)
                {
                    this.SelectValue(value);
                }

                this.IsDirty = false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user selected a value other than <see cref="InitialValue"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the list holds Y and N.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool IsYesNo
        {
            get { return this.isYesNo; }
            set { this.isYesNo = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list holds the codes of the states and the District of Columbia.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool IsState
        {
            get { return this.isState; }
            set { this.isState = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list holds the codes of the states, territories and military post offices.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool IsAllState
        {
            get { return this.isAllState; }
            set { this.isAllState = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list holds the numbers from <see cref="Min"/> to <see cref="Max"/>.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool IsIncremental
        {
            get { return this.isIncremental; }
            set { this.isIncremental = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets the first number of an incremental list.
        /// </summary>
        [Category("Data"), DefaultValue(0)]
        public int Min
        {
            get { return this.min; }
            set { this.min = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets the last number of an incremental list.
        /// </summary>
        [Category("Data"), DefaultValue(0)]
        public int Max
        {
            get { return this.max; }
            set { this.max = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets the step of an incremental list (1 when not positive).
        /// </summary>
        [Category("Data"), DefaultValue(0)]
        public int Increment
        {
            get { return this.increment; }
            set { this.increment = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets the width the numbers of an incremental list are padded to.
        /// </summary>
        [Category("Data"), DefaultValue(0)]
        public int Pad
        {
            get { return this.pad; }
            set { this.pad = value; this.FillList(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether numbers are padded with zeros rather than spaces.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool Zero
        {
            get { return this.zero; }
            set { this.zero = value; this.FillList(); }
        }

        #region IDataGridViewEditingControl
        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataGridView EditingControlDataGridView { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditingControlFormattedValue
        {
            get { return this.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            set { this.SelectedIndex = value is string text ? this.FindStringExact(text) : -1; }
        }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int EditingControlRowIndex { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EditingControlValueChanged { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Cursor EditingPanelCursor => Cursors.Default;

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RepositionEditingControlOnValueChange => false;

        /// <inheritdoc/>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.normalColor = dataGridViewCellStyle.BackColor.A < 255 ? Color.FromArgb(255, dataGridViewCellStyle.BackColor) : dataGridViewCellStyle.BackColor;
            this.OnStateChanged();
        }

        /// <inheritdoc/>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Down:
                case Keys.Up:
                case Keys.PageDown:
                case Keys.PageUp:
                case Keys.Home:
                case Keys.End:
                case Keys.F4:
                    return true;
                case Keys.Enter:
                case Keys.Escape:
                    return this.DroppedDown;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        /// <inheritdoc/>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.Text;
        }

        /// <inheritdoc/>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll && this.DropDownStyle != ComboBoxStyle.DropDownList)
            {
                this.SelectAll();
            }
        }
        #endregion

        /// <summary>
        /// Returns the value of a property of a list item (a DataRowView column or an object property).
        /// </summary>
        /// <param name="item">The list item.</param>
        /// <param name="member">The property name; the item itself when empty.</param>
        /// <returns>The value, or null when the item has no such property.</returns>
        internal static object GetMemberValue(object item, string member)
        {
            if (item == null || string.IsNullOrEmpty(member))
            {
                return item;
            }

            return TypeDescriptor.GetProperties(item).Find(member, true)?.GetValue(item);
        }

        /// <summary>
        /// Returns the items of a list data source (a DataTable, DataView or any list).
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <returns>The items of the list.</returns>
        internal static IEnumerable<object> GetListItems(object dataSource)
        {
            IEnumerable list = dataSource is IListSource source ? source.GetList() : dataSource as IEnumerable;

            if (list != null)
            {
                foreach (object item in list)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Selects the item holding a value: its ValueMember value when bound, otherwise the item itself.
        /// </summary>
        /// <param name="value">The value to select.</param>
        internal void SelectValue(object value)
        {
            int index = -1;
            int i = 0;

            foreach (object item in this.Items)
            {
                object itemValue = GetMemberValue(item, this.DataSource == null ? null : this.ValueMember);

                if (itemValue != null && string.Equals(itemValue.ToString(), value?.ToString(), StringComparison.Ordinal))
                {
                    index = i;
                    break;
                }

                i++;
            }

            this.SelectedIndex = index;
        }

        /// <summary>
        /// Draws an item and shows the tool tip of the item under selection while the list is open.
        /// </summary>
        /// <param name="e">The draw event arguments.</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                object item = this.Items[e.Index];
                bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

                TextRenderer.DrawText(e.Graphics, this.GetItemText(item), e.Font ?? this.Font, e.Bounds, selected ? SystemColors.HighlightText : this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);

                if (selected && this.DroppedDown)
                {
                    string tip = Convert.ToString(GetMemberValue(item, this.ToolTipMember), CultureInfo.CurrentCulture);

                    if (!string.IsNullOrEmpty(this.ToolTipMember) && !string.IsNullOrEmpty(tip))
                    {
                        this.toolTip.Show(tip, this, this.Width, this.Height + e.Bounds.Top);
                    }
                }
            }

            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        /// <summary>
        /// Hides the item tool tip when the list closes.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            this.toolTip.Hide(this);
            base.OnDropDownClosed(e);
        }

        /// <summary>
        /// Updates the tool tip of the box and tells a hosting grid that the cell value changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            object item = this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count ? this.Items[this.SelectedIndex] : null;
            this.toolTip.SetToolTip(this, string.IsNullOrEmpty(this.ToolTipMember) ? null : Convert.ToString(GetMemberValue(item, this.ToolTipMember), CultureInfo.CurrentCulture));

            if (this.EditingControlDataGridView != null && this.Focused)
            {
                this.EditingControlValueChanged = true;
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Marks the entry dirty when the user picks a value other than the initial one.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            object current = this.DataSource != null && !string.IsNullOrEmpty(this.ValueMember) ? this.SelectedValue : this.SelectedItem;
            this.IsDirty = !Equals(current?.ToString(), this.initialValue?.ToString());

            if (this.EditingControlDataGridView != null)
            {
                this.EditingControlValueChanged = true;
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }

            base.OnSelectionChangeCommitted(e);
        }

        /// <summary>
        /// Releases the tool tip.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.toolTip.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Fills an unbound list with yes/no, state codes or numbers, whichever is asked for.
        /// </summary>
        private void FillList()
        {
            if (this.DataSource != null || !(this.isYesNo || this.isState || this.isAllState || this.isIncremental))
            {
                return;
            }

            this.BeginUpdate();
            this.Items.Clear();

            if (this.isYesNo)
            {
                this.Items.AddRange(new object[] { "Y", "N" });
            }
            else if (this.isState || this.isAllState)
            {
                this.Items.AddRange((this.isAllState ? StateCodes + " " + TerritoryCodes : StateCodes).Split(' '));
            }
            else
            {
                for (int value = this.min; value <= this.max; value += this.increment > 0 ? this.increment : 1)
                {
                    this.Items.Add(value.ToString(CultureInfo.InvariantCulture).PadLeft(this.pad, this.zero ? '0' : ' '));
                }
            }

            this.EndUpdate();
        }

        /// <summary>
        /// Colors the background for the changed and required states.
        /// </summary>
        private void OnStateChanged()
        {
            this.BackColor = this.isChanged ? this.changedColor : (this.isRequired ? this.requiredColor : this.normalColor);
        }
    }
}
