namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// An edit box with a button: the button raises <see cref="ButtonClicked"/> (to browse for a value),
    /// drops down a calendar for a date entry or a calculator for a number entry.
    /// </summary>
    public class GEditBoxButton : UserControl, IRequiredChangedControl, IDataGridViewEditingControl
    {
        private readonly GEditBox editBox = new GEditBox();
        private readonly Button button = new Button();
        private ButtonTypes buttonType = ButtonTypes.Ellipsis;

        /// <summary>
        /// Initializes a new instance of the <see cref="GEditBoxButton"/> class.
        /// </summary>
        public GEditBoxButton()
        {
            this.button.Dock = DockStyle.Right;
            this.button.Width = 24;
            this.button.Text = "...";
            this.button.TabStop = false;
            this.button.Click += this.Button_Click;
            this.editBox.Dock = DockStyle.Fill;
            this.editBox.TextChanged += (sender, e) => this.OnTextChanged(e);
            this.editBox.KeyUp += (sender, e) => this.NotifyGrid();
            this.Controls.Add(this.editBox);
            this.Controls.Add(this.button);
            this.Size = new Size(120, 20);
        }

        /// <summary>
        /// The kinds of button.
        /// </summary>
        public enum ButtonTypes
        {
            /// <summary>
            /// The button raises <see cref="ButtonClicked"/>; the box takes text.
            /// </summary>
            Ellipsis,

            /// <summary>
            /// The button drops down a calculator; the box takes a number.
            /// </summary>
            Calculator,

            /// <summary>
            /// The button drops down a calendar; the box takes a date.
            /// </summary>
            Calendar
        }

        /// <summary>
        /// Occurs when the button is clicked.
        /// </summary>
        public event EventHandler<EventArgs> ButtonClicked;

        /// <summary>
        /// Gets or sets the kind of button, which also sets the kind of entry of the box.
        /// </summary>
        [Category("Appearance"), DefaultValue(ButtonTypes.Ellipsis)]
        public ButtonTypes Button
        {
            get
            {
                return this.buttonType;
            }

            set
            {
                this.buttonType = value;
                this.editBox.Numeric = value == ButtonTypes.Calculator;
                this.editBox.DateEdit = value == ButtonTypes.Calendar;
                this.button.Text = value == ButtonTypes.Calendar ? "\u25BC" : (value == ButtonTypes.Calculator ? "=" : "...");
            }
        }

        /// <summary>
        /// Gets or sets the value of the box: a date, a number or text according to <see cref="Button"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Data
        {
            get { return this.editBox.Data; }
            set { this.editBox.Data = value; }
        }

        /// <summary>
        /// Gets or sets the text of the box.
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return this.editBox.Text; }
            set { this.editBox.Text = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value can only be read; the button is then disabled.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return this.editBox.ReadOnly;
            }

            set
            {
                this.editBox.ReadOnly = value;
                this.button.Enabled = !value;
            }
        }

        /// <summary>
        /// Gets or sets the entry mask of a text entry.
        /// </summary>
        public string Mask
        {
            get { return this.editBox.Mask; }
            set { this.editBox.Mask = value; }
        }

        /// <summary>
        /// Gets or sets the format of a date entry.
        /// </summary>
        public GEditBox.DateFormats DateFormat
        {
            get { return this.editBox.DateFormat; }
            set { this.editBox.DateFormat = value; }
        }

        /// <summary>
        /// Gets or sets the earliest date allowed.
        /// </summary>
        public DateTime? StartDate
        {
            get { return this.editBox.StartDate; }
            set { this.editBox.StartDate = value; }
        }

        /// <summary>
        /// Gets or sets the latest date allowed.
        /// </summary>
        public DateTime? EndDate
        {
            get { return this.editBox.EndDate; }
            set { this.editBox.EndDate = value; }
        }

        /// <summary>
        /// Gets or sets the number of decimal places of a number.
        /// </summary>
        public int DecimalPlaces
        {
            get { return this.editBox.DecimalPlaces; }
            set { this.editBox.DecimalPlaces = value; }
        }

        /// <summary>
        /// Gets or sets the largest number allowed.
        /// </summary>
        public double? MaximumValue
        {
            get { return this.editBox.MaximumValue; }
            set { this.editBox.MaximumValue = value; }
        }

        /// <summary>
        /// Gets or sets the smallest number allowed.
        /// </summary>
        public double? MinimumValue
        {
            get { return this.editBox.MinimumValue; }
            set { this.editBox.MinimumValue = value; }
        }

        /// <summary>
        /// Gets or sets how a number is shown.
        /// </summary>
        public GEditBox.NumberFormats NumberFormat
        {
            get { return this.editBox.NumberFormat; }
            set { this.editBox.NumberFormat = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a number is shown with group separators.
        /// </summary>
        public bool ShowCommas
        {
            get { return this.editBox.ShowCommas; }
            set { this.editBox.ShowCommas = value; }
        }

        /// <inheritdoc/>
        public bool Required
        {
            get { return this.editBox.Required; }
            set { this.editBox.Required = value; }
        }

        /// <inheritdoc/>
        public bool Changed
        {
            get { return this.editBox.Changed; }
            set { this.editBox.Changed = value; }
        }

        /// <inheritdoc/>
        public Color RequiredColor
        {
            get { return this.editBox.RequiredColor; }
            set { this.editBox.RequiredColor = value; }
        }

        /// <inheritdoc/>
        public Color ChangedColor
        {
            get { return this.editBox.ChangedColor; }
            set { this.editBox.ChangedColor = value; }
        }

        #region IDataGridViewEditingControl
        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataGridView EditingControlDataGridView { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditingControlFormattedValue
        {
            get { return this.editBox.GetFormattedValue(); }
            set { this.editBox.Data = value; }
        }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int EditingControlRowIndex { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EditingControlValueChanged { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Cursor EditingPanelCursor => Cursors.IBeam;

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RepositionEditingControlOnValueChange => false;

        /// <summary>
        /// Takes the font of the cell and the settings of the grid cell being edited.
        /// </summary>
        /// <param name="dataGridViewCellStyle">The style of the cell.</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;

            if (this.EditingControlDataGridView?.CurrentCell is DataGridViewGEditBoxButtonCell cell)
            {
                this.Button = cell.Button;
                this.DateFormat = cell.DateFormat;
                this.StartDate = cell.StartDate;
                this.EndDate = cell.EndDate;
                this.DecimalPlaces = cell.DecimalPlaces;
                this.MaximumValue = cell.MaximumValue;
                this.MinimumValue = cell.MinimumValue;
                this.NumberFormat = cell.NumberFormat;
                this.ShowCommas = cell.ShowCommas;
                this.Mask = cell.Mask;
                this.RequiredColor = cell.RequiredColor;
                this.ChangedColor = cell.ChangedColor;
                this.Required = cell.Required;
                this.Changed = cell.Changed;
                this.ReadOnly = cell.ReadOnly;
                this.Data = cell.Value;
            }
        }

        /// <inheritdoc/>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            return this.editBox.EditingControlWantsInputKey(keyData, dataGridViewWantsInputKey);
        }

        /// <inheritdoc/>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.editBox.GetEditingControlFormattedValue(context);
        }

        /// <inheritdoc/>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            this.editBox.PrepareEditingControlForEdit(selectAll);
        }
        #endregion

        /// <summary>
        /// Tells whether the user changed the value.
        /// </summary>
        /// <returns>True if the value was changed.</returns>
        public bool IsDataModified()
        {
            return this.editBox.IsDataModified();
        }

        /// <summary>
        /// Moves the focus into the box.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            this.editBox.Focus();
        }

        /// <summary>
        /// Drops down the calendar or calculator, or raises <see cref="ButtonClicked"/>.
        /// </summary>
        /// <param name="sender">The button.</param>
        /// <param name="e">The event arguments.</param>
        private void Button_Click(object sender, EventArgs e)
        {
            if (this.buttonType == ButtonTypes.Calendar)
            {
                var calendar = new MonthCalendar { MaxSelectionCount = 1 };
                calendar.MinDate = this.StartDate ?? calendar.MinDate;
                calendar.MaxDate = this.EndDate ?? calendar.MaxDate;
                DateTime current = this.Data as DateTime? ?? Genlib.Now;
                calendar.SetDate(current < calendar.MinDate ? calendar.MinDate : (current > calendar.MaxDate ? calendar.MaxDate : current));
                this.ShowDropDown(calendar, () => calendar.SelectionStart, c => calendar.DateSelected += (s, a) => c());
            }
            else if (this.buttonType == ButtonTypes.Calculator)
            {
                var expression = new TextBox { Width = Math.Max(this.Width, 120), Text = Convert.ToString(this.Data, CultureInfo.InvariantCulture) };
                this.ShowDropDown(expression, () => Convert.ToDouble(new DataTable().Compute(expression.Text, null), CultureInfo.InvariantCulture), c => expression.KeyDown += (s, a) =>
                {
                    if (a.KeyCode == Keys.Enter)
                    {
                        a.SuppressKeyPress = true;
                        c();
                    }
                });
            }

            this.ButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows a control under the box and takes its value into the box when the user confirms it.
        /// </summary>
        /// <param name="content">The control to show.</param>
        /// <param name="value">Reads the value from the control.</param>
        /// <param name="hookConfirm">Attaches the confirmation of the control to the given action.</param>
        private void ShowDropDown(Control content, Func<object> value, Action<Action> hookConfirm)
        {
            var host = new ToolStripControlHost(content) { AutoSize = false, Size = content.PreferredSize.IsEmpty ? content.Size : content.PreferredSize };
            var dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            dropDown.Items.Add(host);
            dropDown.Closed += (s, a) => dropDown.Dispose();

            hookConfirm(() =>
            {
                try
                {
                    this.Data = value();
                    this.editBox.SetDataModified();
                    this.NotifyGrid();
                }
                catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException || ex is FormatException || ex is InvalidCastException)
                {
                    System.Media.SystemSounds.Beep.Play();
                    return;
                }

                dropDown.Close();
            });

            dropDown.Show(this, new Point(0, this.Height));
            content.Focus();
        }

        /// <summary>
        /// Tells a hosting grid that the value changed.
        /// </summary>
        private void NotifyGrid()
        {
            if (this.EditingControlDataGridView != null && this.editBox.IsDataModified())
            {
                this.EditingControlValueChanged = true;
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }
    }
}
