namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;


    /// <summary>
    /// A custom text box control that increases the data entry capabilities.
    /// </summary>
    public class GEditBox : TypeValidatingMaskedTextBox, INotifyPropertyChanged,IDataGridViewEditingControl, IRequiredChangedControl
    {
        #region Custom element declarations
        /// <summary>
        /// Date entry formats.
        /// </summary>
        public enum DateFormats
        {
            /// <summary>
            /// The entry allows the full date input mm/dd/yyyy.
            /// </summary>
            FullDate,

            /// <summary>
            /// The entry allow month/year input mm/yyyy.
            /// </summary>
            MonthYear,

            /// <summary>
            /// The entry allows time input only hh:mm:ss.
            /// </summary>
            TimeOnly,

            /// <summary>
            /// The entry allows date and time input mm/dd/yyyyThh:mm:ss.
            /// </summary>
            DateTime,

            /// <summary>
            /// The entry is not a date.
            /// </summary>
            None
        }

        /// <summary>
        /// Numeric display formats.
        /// </summary>
        public enum NumberFormats
        {
            /// <summary>
            /// No formatting.
            /// </summary>
            Plain,

            /// <summary>
            /// The number displays with negative values surrounded in parenthesis (-1234.) Displays as (1234.).
            /// </summary>
            NegParan,

            /// <summary>
            /// The number displays with left justified negative values (-1234.) Displays as -1234.
            /// </summary>
            LeftNeg,

            /// <summary>
            /// The number displays with a left justified negative sign and dollar sign (-1234.) Displays as -$1234.
            /// </summary>
            LeftNegDollar,

            /// <summary>
            /// The number displays with negative values surrounded in parenthesis and a dollar sign (-1234.) Displays as ($1234.).
            /// </summary>
            NegParanDollar,

            /// <summary>
            /// The number displays a left justified dollar sign and a negative sign after the dollar sign (-1234.) Displays as $-1234.
            /// </summary>
            LeftDollarNeg,

            /// <summary>
            /// The number displays a left justified dollar sign (1234.) Displays as $1234.
            /// </summary>
            Dollar,

            /// <summary>
            /// The number displays a left justified percent sign (.98) Displays as %.98.
            /// </summary>
            LeftPercent,

            /// <summary>
            /// The number displays a right justified percent sign (.98) Displays as .98%.
            /// </summary>
            RightPercent
        }
        #endregion

        #region Private variable declarations
        private const int WMPaste = 0x0302;
        private bool internalTextChange = false;
        private DradaViaMask maskHandler = null;

        // Numeric flag and assets
        private bool isNumeric = false;

        // Common yellow required color
        private Color requiredColor = Color.FromArgb(255, 255, 128);

        // Common cyan changed color
        private Color changedColor = Color.FromArgb(0, 255, 255);

        // Control visual status
        private bool isRequired = false;
        private bool isChanged = false;

        // Date flag and assets
        private bool isDate = false;
        private DateFormats formatOfDate = DateFormats.FullDate;

        // Numeric flag and assets
        private int decimalPlaces = 0;
        private double? maxNumericValue = null;
        private double? minNumericValue = null;
        private NumberFormats numberFormat = NumberFormats.Plain;
        private bool showCommas = false;

        // Offend numeric colors
        private Color negativeColor = Color.Red;
        private Color positiveColor = SystemColors.WindowText;

        // Dates within a valid range
        private DateTime? startingDate = null;
        private DateTime? endingDate = null;

        // Used to store the unformatted value of the control while in focus
        private string preFocusValue = string.Empty;

        private bool hasTextChanged = false;
        private object originalData = null;

        // Flag for the validation event assignment.
        private int validationEventAssigned = 0;

        // RegEx data validation
        private Regex validationExpression = null;

        // Flag to indicate data validation status
        private bool isDataValid = false;
        #endregion

        #region Public variable declarations
        /// <summary>
        /// Forces character input to be in upper case.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("Forces character input to be in upper case."),
        DefaultValue(true)]
        public bool ForceUpper { get; set; } = true;
        #endregion

        #region Custom event declarations
        /// <summary>
        /// Custom event for this control.
        /// </summary>
        [
         Category("Data"),
         Description("GEditBox Event Property Changing")
        ]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GEditBox"/> class. Sets the mask handler's prompt to the control's prompt character.
        /// </summary>
        public GEditBox()
        {
            this.maskHandler = new DradaViaMask();
            this.maskHandler.SetPrompt(this.PromptChar);
        }
        #endregion

        #region public properties
        #region Numeric properties
        /// <summary>
        /// Gets or sets a value indicating whether or not the edit control allows only numeric entry
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Data"),
        Description("Allows only digits to be entered into the edit control."),
        DefaultValue(false)]
        public bool Numeric
        {
            get
            {
                return this.isNumeric;
            }

            set
            {
                this.isNumeric = value;

                if (this.isNumeric)
                {
                    this.isDate = false;
                }

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Numeric"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the edit control allows only date entry
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Data"),
        Description("Allows only dates to be entered into the edit control."),
        DefaultValue(false)]
        public bool DateEdit
        {
            get
            {
                return this.isDate;
            }

            set
            {
                this.isDate = value;

                if (this.isDate)
                {
                    this.isNumeric = false;
                }

                this.OnDateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DateEdit"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how many decimal places to allow when displaying.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The number of decimal places to allow"),
        DefaultValue(0d)]
        public int DecimalPlaces
        {
            get
            {
                return this.decimalPlaces;
            }

            set
            {
                this.decimalPlaces = value;

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DecimalPlaces"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum numeric value the user may enter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Data"),
        Description("The maximum numeric value the user may enter.")]
        public double? MaximumValue
        {
            get
            {
                return this.maxNumericValue;
            }

            set
            {
                this.maxNumericValue = value;

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("MaximumValue"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the minimum numeric value the user may enter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Data"),
        Description("The minimum numeric value the user may enter.")]
        public double? MinimumValue
        {
            get
            {
                return this.minNumericValue;
            }

            set
            {
                this.minNumericValue = value;

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("MinimumValue"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the format to use to display the
        /// numeric value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The format to use to display numeric values"),
        DefaultValue(NumberFormats.Plain)]
        public NumberFormats NumberFormat
        {
            get
            {
                return this.numberFormat;
            }

            set
            {
                this.numberFormat = value;

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("NumberFormat"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the visual representation
        /// of a negative value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The font color to display when the value is negative")
        ]
        public Color NegativeColor
        {
            get
            {
                return this.negativeColor;
            }

            set
            {
                this.negativeColor = value;

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("NegativeColor"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the visual representation
        /// of a postive value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The font color to display when the value is positive")
       ]
        public Color PositiveColor
        {
            get
            {
                return this.positiveColor;
            }

            set
            {
                this.positiveColor = value;

                this.OnNumericChanged(); 

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PositiveColor"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the value should be displayed with commas.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("Display commas in numeric values"),
        DefaultValue(false)
        ]
        public bool ShowCommas
        {
            get
            {
                return this.showCommas;
            }

            set
            {
                this.showCommas = value;

                this.OnNumericChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ShowCommas"));
                }
            }
        }
        #endregion

        #region Date properties
        /// <summary>
        /// Gets or sets a value indicating the format of the date values to accept.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The format of the dates to be entered"),
        DefaultValue(DateFormats.FullDate)]
        public DateFormats DateFormat
        {
            get
            {
                return this.formatOfDate;
            }

            set
            {
                this.formatOfDate = value;

                this.OnDateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DateFormat"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the earliest allowable date.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Data"),
        Description("The earliest valid date")
        ]
        public DateTime? StartDate
        {
            get
            {
                return this.startingDate;
            }

            set
            {
                this.startingDate = value;

                this.OnDateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("StartDate"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the latest allowable date.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Data"),
        Description("The latest valid date")
        ]
        public DateTime? EndDate
        {
            get
            {
                return this.endingDate;
            }

            set
            {
                this.endingDate = value;

                this.OnDateChanged();

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EndDate"));
            }
        }
        #endregion

        #region IRequiredChangedControl properties
        /// <summary>
        /// Gets or sets a value indicating whether or not the edit control indicates the status of required
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Behavior"),
        Description("The control should be marked as required."),
        DefaultValue(false)]
        public bool Required
        {
            get
            {
                return this.isRequired;
            }

            set
            {
                this.isRequired = value;

                this.OnStateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Required"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the edit control indicates the status of changed
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Behavior"),
        Description("The control should be marked as changed."),
        DefaultValue(false)]
        public bool Changed
        {
            get
            {
                return this.isChanged;
            }

            set
            {
                this.isChanged = value;

                this.OnStateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Changed"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the background color of the edit control when the required flag is set.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The background color for the component when marked as required.")
        ]
        public Color RequiredColor
        {
            get
            {
                return this.requiredColor;
            }

            set
            {
                this.requiredColor = value;

                this.OnStateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("RequiredColor"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the background color of the edit control when the changed flag is set.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Category("Appearance"),
        Description("The background color for the component when marked as changed.")]
        public Color ChangedColor
        {
            get
            {
                return this.changedColor;
            }

            set
            {
                this.changedColor = value;

                this.OnStateChanged();

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ChangedColor"));
                }
            }
        }
        #endregion

        #region Mask properties
        /// <summary>
        /// Gets or sets a value indicating a valid entry mask to use for formatting or validation.
        /// </summary>
        public string Mask
        {
            get
            {
                return this.maskHandler.Mask;
            }

            set
            {
                // Masks are ignored for date and numeric boxes, with no notification. Date masks
                // come from OnDateChanged, and numeric boxes use no mask.
                if (!this.DateEdit && !this.Numeric) // If this is a date or number entry mask, just ignore yes is needs to do with it.
                {
                    // A null value reaches the handler as an empty string but is passed to the
                    // base mask unchanged.
                    this.maskHandler.SetMask(value == null ? string.Empty : value);

                    if (string.IsNullOrEmpty(value))
                    {
                        base.Mask = value;
                    }
                    else
                    {
                        // The leading ">" makes the masked text box upper-case what follows. A
                        // later change to ForceUpper does not rebuild the mask.
                        if (this.ForceUpper)
                        {
                            base.Mask = ">" + this.maskHandler.ConvertToMicrosoft();
                        }
                        else
                        {
                            base.Mask = this.maskHandler.ConvertToMicrosoft();
                        }
                    }

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("Mask"));
                    }
                }
            }
        }
        #endregion

        #region Misc properties
        /// <summary>
        /// Gets or sets the regular expression to evaluate the data value against when queries.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Regex ValidationExpression
        {
            get
            {
                return this.validationExpression;
            }

            set
            {
                // Removing before adding keeps a single subscription. Removing a handler that was
                // never attached has no effect. Assigning null removes expression validation.
                this.Validating -= this.GEditBox_Validating;

                this.validationExpression = value;

                if (this.validationExpression != null)
                {
                    this.Validating += this.GEditBox_Validating;
                }
            }
        }

        /// <summary>
        /// Gets or sets the data value currently held by this control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Data
        {
            get
            {
                // Until the text is edited, Data returns exactly what was last assigned, with its
                // type unchanged. After an edit it is parsed from the current text.
                if (!this.hasTextChanged)
                {
                    return this.originalData;
                }

                object result = null;

                if (this.DateEdit)
                {
                    DateTime? dDate = null;

                    // The validation handler is detached while ValidateText runs, so reading Data
                    // never shows range messages, moves the selection or changes isDataValid.
                    this.SuspendTypeValidation();

                    switch (this.DateFormat)
                    {
                        case DateFormats.TimeOnly:
                            // A failed or incomplete parse yields a result that is not the
                            // expected validation type, and Data is then null. FullDate and
                            // MonthYear both use DateOnlyValidation.
                            if (this.ValidateText() is TimeOnlyValidation validResult)
                            {
                                dDate = validResult.Date;
                            }

                            break;
                        case DateFormats.DateTime:
                            if (this.ValidateText() is DateTimeValidation valResult)
                            {
                                dDate = valResult.Date;
                            }

                            break;
                        default:
                            if (this.ValidateText() is DateOnlyValidation vResult)
                            {
                                dDate = vResult.Date;
                            }

                            break;
                    }

                    // The handler is reattached afterwards even if it was not attached before this
                    // read.
                    this.ResumeTypeValidation();

                    if (dDate.HasValue)
                    {
                        if (dDate.HasValue)
                        {
                            result = dDate.Value;
                        }
                    }
                }
                else if (this.Numeric)
                {
                    this.SuspendTypeValidation();

                    var validResult = this.ValidateText() as NumericValidation;

                    this.ResumeTypeValidation();

                    if (validResult != null)
                    {
                        if (validResult.Value != null)
                        {
                            result = validResult.Value.Value;
                        }
                    }
                }
                else
                {
                    // The mask format is switched temporarily so Text omits prompt and literal
                    // characters. For example, mask "999-99" holding "123-45" reads as "12345".
                    // The guard keeps the switch from being reformatted or reported as a text
                    // change.
                    MaskFormat oMask = this.TextMaskFormat;

                    this.internalTextChange = true;
                    this.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;

                    result = this.Text.Trim();

                    this.TextMaskFormat = oMask;
                    this.internalTextChange = false;
                }

                return result;
            }

            set
            {
                // Assigning Data clears the edited flag. The getter then returns this value until
                // the next keystroke, paste or SetDataModified call.
                this.hasTextChanged = false;

                bool isDate = false;
                // This default is used only when isDate ends up true.
                DateTime date = Genlib.Now;

                if (value != null)
                {
                    // Only an exact DateTime is taken directly. Other values are parsed with the
                    // current culture, and only for date boxes.
                    if (value.GetType() == typeof(DateTime))
                    {
                        date = (DateTime)value;
                        isDate = true;
                    }
                    else if (this.DateEdit)
                    {
                        isDate = DateTime.TryParse(value.ToString(), out date);
                    }
                }

                // For a date box, a null or unparsable value falls to the last branch. It is
                // stored as given and shown with ToString.
                if (this.DateEdit && isDate)
                {
                    this.originalData = date;

                    switch (this.DateFormat)
                    {
                        case DateFormats.FullDate:
                            this.Text = date.ToString("MM/dd/yyyy");
                            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));

                            break;
                        case DateFormats.MonthYear:
                            this.Text = date.ToString("MM/yyyy");
                            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));

                            break;
                        case DateFormats.TimeOnly:
                            this.Text = date.ToString("HH:mm:ss");
                            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));

                            break;
                        case DateFormats.DateTime:
                            // The escaped T is written literally, matching the T in the date/time
                            // mask.
                            this.Text = date.ToString("MM/dd/yyyy\\THH:mm:ss");
                            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));

                            break;
                        // For the None format, originalData changes but Text and listeners are
                        // left untouched.
                        default:
                            break;
                    }
                }
                else if (this.Numeric)
                {
                    if (value == null || System.DBNull.Value.Equals(value) || string.IsNullOrEmpty(value.ToString()))
                    {
                        this.originalData = null;
                    }
                    else
                    {
                        this.originalData = Convert.ToDouble(value);
                    }

                    // DBNull's ToString is empty, so it displays as empty text.
                    this.Text = value == null ? string.Empty : this.FormatForDisplay(value.ToString());

                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));
                }
                else
                {
                    this.originalData = value;
                    this.Text = value == null ? string.Empty : value.ToString();

                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));
                }
            }
        }
        #endregion
        #endregion

        #region IDataGridViewEditingControl Members

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataGridView EditingControlDataGridView { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object EditingControlFormattedValue
        {
            get
            {
                return this.GetFormattedValue();
            }

            set
            {
                // The grid writes values back through Data, so the parsing rules of the setter
                // apply.
                this.Data = value;
            }
        }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int EditingControlRowIndex { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EditingControlValueChanged { get; set; }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Cursor EditingPanelCursor
        {
            get
            {
                return this.Cursor;
            }
        }

        /// <inheritdoc/>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieves the formatted value of this cell.
        /// </summary>
        /// <returns>
        /// Returns a formatted value of this control.
        /// </returns>
        public string GetFormattedValue()
        {
            string output = string.Empty;

            object data = this.Data;

            if (data != null)
            {
                if (this.Numeric)
                {
                    output = this.FormatForDisplay(data.ToString());
                }
                else if (this.DateEdit && data is DateTime)
                {
                    switch (this.DateFormat)
                    {
                        case DateFormats.FullDate:
                            output = (data as DateTime?).Value.ToString("MM/dd/yyyy");

                            break;
                        case DateFormats.MonthYear:
                            output = (data as DateTime?).Value.ToString("MM/yyyy");

                            break;
                        case DateFormats.TimeOnly:
                            output = (data as DateTime?).Value.ToString("HH:mm:ss");

                            break;
                        case DateFormats.DateTime:
                            output = (data as DateTime?).Value.ToString("MM/dd/yyyy\\THH:mm:ss");

                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Date boxes whose Data is not a DateTime fall here and show ToString.
                    output = data.ToString();
                }
            }

            return output;
        }

        /// <summary>
        /// Applies styles to the data grid cell, if needed.
        /// </summary>
        /// <param name="dataGridViewCellStyle">The style to apply.</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The order of these assignments matters. Numeric and DateEdit come before Mask
            // because the Mask setter ignores values for numeric and date boxes. ForceUpper comes
            // before Mask because the upper-case prefix is decided when Mask is assigned. Data
            // comes last so the cell value is parsed and formatted with the final settings. If a
            // cell has both Numeric and DateEdit set, DateEdit wins because its setter clears the
            // numeric flag.
            this.Font = dataGridViewCellStyle.Font;

            DataGridViewGEditBoxCell geditboxCell = null;
            DataGridViewMultiEditCell meeditCell = null;

            geditboxCell = this.EditingControlDataGridView?.CurrentCell as DataGridViewGEditBoxCell;

            if (geditboxCell != null)
            {
                this.Numeric = geditboxCell.Numeric;
                this.DateEdit = geditboxCell.DateEdit;
                this.Required = geditboxCell.Required;
                this.Changed = geditboxCell.Changed;
                this.RequiredColor = geditboxCell.RequiredColor;
                this.ChangedColor = geditboxCell.ChangedColor;
                this.ForceUpper = geditboxCell.ForceUpper;
                this.Mask = geditboxCell.Mask;
                this.DateFormat = geditboxCell.DateFormat;
                this.StartDate = geditboxCell.StartDate;
                this.EndDate = geditboxCell.EndDate;
                this.DecimalPlaces = geditboxCell.DecimalPlaces;
                this.MaximumValue = geditboxCell.MaximumValue;
                this.MinimumValue = geditboxCell.MinimumValue;
                this.NumberFormat = geditboxCell.NumberFormat;
                this.ShowCommas = geditboxCell.ShowCommas;
                this.MaxLength = geditboxCell.MaxInputLength;
                this.AccessibleName = geditboxCell.AccessibilityObject.Name;
                this.AccessibleDescription = geditboxCell.AccessibilityObject.Description;
                this.AccessibleRole = geditboxCell.AccessibilityObject.Role;
                this.ReadOnly = geditboxCell.ReadOnly;
                this.Data = geditboxCell.Value;
            }
            else
            {
                meeditCell = this.EditingControlDataGridView?.CurrentCell as DataGridViewMultiEditCell;

                if (meeditCell != null)
                {
                    this.Numeric = meeditCell.Numeric;
                    this.DateEdit = meeditCell.DateEdit;
                    this.Required = meeditCell.Required;
                    this.Changed = meeditCell.Changed;
                    this.RequiredColor = meeditCell.RequiredColor;
                    this.ChangedColor = meeditCell.ChangedColor;
                    this.ForceUpper = meeditCell.ForceUpper;
                    this.Mask = meeditCell.Mask;
                    this.DateFormat = meeditCell.DateFormat;
                    this.StartDate = meeditCell.StartDate;
                    this.EndDate = meeditCell.EndDate;
                    this.DecimalPlaces = meeditCell.DecimalPlaces;
                    this.MaximumValue = meeditCell.MaximumValue;
                    this.MinimumValue = meeditCell.MinimumValue;
                    this.NumberFormat = meeditCell.NumberFormat;
                    this.ShowCommas = meeditCell.ShowCommas;
                    this.MaxLength = meeditCell.MaxInputLength;
                    this.AccessibleName = meeditCell.AccessibilityObject.Name;
                    this.AccessibleDescription = meeditCell.AccessibilityObject.Description;
                    this.AccessibleRole = meeditCell.AccessibilityObject.Role;
                    this.ReadOnly = meeditCell.ReadOnly;
                    this.Data = meeditCell.Value;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified key is a regular input key or a special key that requires preprocessing.
        /// </summary>
        /// <param name="keyData"><see cref="Keys"/> One of the <see cref="Keys"/> values that represents the key to test.</param>
        /// <param name="dataGridViewWantsInputKey">A value indicating whether the dataGridView wants to process the <see cref="Keys"/> in keyData.</param>
        /// <returns>
        /// Returns true if the specified key is a regular input key that should be handled by the editing control; otherwise false.
        /// </returns>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Let this control handle the keys listed.
            switch (keyData & Keys.KeyCode)
            {
                // Left and Right are kept by the box except at the text ends, where the grid uses
                // them to change cell. Home and End always stay in the box, and every other key is
                // left to the grid.
                case Keys.Right:
                    if (this.SelectionStart == this.TextLength)
                    {
                        return false;
                    }

                    return true;
                case Keys.Left:
                    if (this.SelectionStart == 0)
                    {
                        return false;
                    }

                    return true;
                case Keys.End:
                case Keys.Home:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the formatted value of this control.
        /// </summary>
        /// <param name="context">A <see cref="T:DataGridViewDataErrorContexts"/> value indicating the context for which this cell format is being retrieved</param>
        /// <returns>
        /// An empty string when this control is a DateEdit and does not have a full date; otherwise a string representation of this control.
        /// </returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // A partly filled date mask is handed to the grid as an empty string, so incomplete
            // dates commit as empty.
            if (this.DateEdit && !this.MaskFull)
            {
                return string.Empty;
            }
            else
            {
                return this.EditingControlFormattedValue;
            }
        }

        /// <summary>
        /// Prepares the text in this control for editing.
        /// </summary>
        /// <param name="selectAll">boolean value that determines how to select the contents of this control.</param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                this.SelectAll();

                // The selection is stretched to cover the whole mask when the text is shorter.
                // This has no effect for numeric boxes, whose mask is empty.
                if (this.SelectionLength < base.Mask.Length)
                {
                    // ReadOnly wins over the paste, but the flag still records it.
                    this.SelectionLength = base.Mask.Length;
                }
            }
            else
            {
                this.SelectionStart = 0;
                this.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Informs the hosting datagridview to save this value.
        /// </summary>
        public void SetDataModified()
        {
            // Marking the text edited makes Data read from the text from now on.
            this.hasTextChanged = true;

            this.NotifyGrid();
        }

        /// <summary>
        /// Tells the host datagridview whether the text in this control has changed.
        /// </summary>
        /// <returns>true if the text was changed.</returns>
        public bool IsDataModified()
        {
            return this.hasTextChanged;
        }

        /// <summary>
        /// Checks to see if the data entered into this control is valid.
        /// </summary>
        /// <returns>true if the value is valid.</returns>
        public bool IsDataValid()
        {
            // The flag starts true. If the type-validation handler runs, it overwrites the flag.
            // If no handler is attached, as for plain text boxes, the result stays true.
            this.isDataValid = true;
            this.ValidateText();

            return this.isDataValid;
        }
        #endregion

        /// <summary>
        /// Listens to paste events to see if we need to verify the string.
        /// </summary>
        /// <param name="m">The Window Message event.</param>
        protected override void WndProc(ref Message m)
        {
            // this is a paste message with text in the clip
            if (m.Msg == WMPaste && Clipboard.ContainsText())
            {
                // A paste is replayed one character at a time through the mask handler at the
                // running position. Rejected characters are skipped without advancing. Each
                // accepted character overwrites a one-character selection. Afterwards the pasted
                // span is selected; for example, "12a3" at position 0 with letters rejected leaves
                // "123" selected.
                string sText = Clipboard.GetText();

                // Remember where the curror was before the paste event
                int iClose = this.SelectionStart;
                int iStart = this.SelectionStart;

                // iterate thru the paste text, checking to see if
                // this is a legal entry. If it is, put it in the edit.
                // else just blow it off.
                foreach (char c in sText.ToCharArray())
                {
                    if (this.maskHandler.IsValid(c, iStart))
                    {
                        this.SelectedText = c.ToString();
                        iStart++;
                        this.SelectionStart = iStart;
                        this.SelectionLength = 1;
                    }
                }

                this.SelectionStart = iClose;
                this.SelectionLength = iStart - iClose;

                // A read-only box never sets the edited flag, but a flag already set stays set.
                this.hasTextChanged |= !this.ReadOnly;
                this.NotifyGrid();

                // Do not let the base class handle the paste because it will
                // take what is in the clipboard.
                return;
            }
            else
            {
                // All other messages, and pastes without text, take the normal path.
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// When a character for a delete is used, we ned to test it for validity.
        /// </summary>
        /// <param name="e">The Keyboard event parameters.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Backspace and Delete are checked against the mask at the caret, as characters 8 and
            // 127, only when a mask is set. A rejected key is marked handled and skips
            // base.OnKeyUp and the edited flag.
            if ((e.KeyCode == Keys.Back) || (e.KeyCode == Keys.Delete))
            {
                if (!string.IsNullOrEmpty(this.Mask))
                {
                    char c = e.KeyCode == Keys.Back ? '\b' : '\x7F';

                    if (this.maskHandler.IsValid(c, this.SelectionStart))
                    {
                        base.OnKeyUp(e);
                        // This is plain assignment, unlike the or-assignment used for paste and
                        // key press. A key up in a read-only box clears a flag set earlier.
                        this.hasTextChanged = !this.ReadOnly;
                        this.NotifyGrid();
                    }
                    else
                    {
                        e.Handled = true;
                    }

                    return;
                }
            }

            base.OnKeyUp(e);

            // The Tab that moves focus does not mark the box edited.
            if (e.KeyCode != Keys.Tab)
            {
                this.hasTextChanged = !this.ReadOnly;
                this.NotifyGrid();
            }
        }

        /// <summary>
        /// Evaluates if the key press is going to be on display. The key press must be valid.
        /// </summary>
        /// <param name="e">The Keyboard event parameters.</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // This flag is set when the entry is complete, and it triggers the move to the next
            // cell or control below.
            bool fill = false;

            if (!string.IsNullOrEmpty(this.Mask))
            {
                if (this.maskHandler.IsValid(e.KeyChar, this.SelectionStart))
                {
                    base.OnKeyPress(e);

                    this.hasTextChanged |= !this.ReadOnly;

                    // A masked entry advances once every mask position is filled.
                    if (this.MaskFull)
                    {
                        fill = true;
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
            else if (this.Numeric)
            {
                // A key is first checked for its position, then the text it would produce is
                // parsed and range-checked. For example, with Maximum 100 and text "10", typing
                // '5' at the end gives 105 and is rejected. When the resulting string does not
                // parse, such as a backspace written into it, the key is neither marked handled
                // nor passed to base.OnKeyPress.
                if (this.IsValidNumeric(e.KeyChar, this.SelectionStart))
                {
                    string replacedString = this.GetReplacedString(e.KeyChar);

                    if (double.TryParse(replacedString, out double value))
                    {
                        if ((this.MinimumValue == null || value >= this.MinimumValue) && (this.MaximumValue == null || value <= this.MaximumValue))
                        {
                            if (this.DecimalPlaces == 0)
                            {
                                // With no decimals, the entry counts as complete when one more
                                // digit would exceed the maximum. For example, with Maximum 500,
                                // "45" gives 450 and keeps editing, while "451" gives 4510 and
                                // advances.
                                fill = this.MaximumValue != null && (value * 10) > this.MaximumValue;
                            }
                            else
                            {
                                if (this.Text.IndexOf('.') > -1)
                                {
                                    fill = this.SelectionStart > this.Text.IndexOf('.') && (this.Text.IndexOf('.') - this.Text.Length) > this.DecimalPlaces;
                                }
                            }

                            // If evaluating to fill is TRUE, we want to make sure that is not going to throw us over onto an invalid value.
                            if (fill)
                            {
                                if ((this.MaximumValue != null && value > this.MaximumValue) || (this.MinimumValue != null && value < this.MinimumValue))
                                {
                                    fill = false;
                                }
                            }

                            if (fill)
                            {
                                // On completion, the character is inserted here and the press
                                // marked handled, so it lands before focus moves. KeyPress
                                // listeners do not see it.
                                this.SelectedText = e.KeyChar.ToString();
                                e.Handled = true;
                            }
                            else
                            {
                                base.OnKeyPress(e);
                            }

                            // The or-assignment means a read-only box never sets the flag but
                            // keeps one already set.
                            this.hasTextChanged |= !this.ReadOnly;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
            else
            {
                // A box with neither mask nor numeric entry is marked edited on any key press,
                // read-only or not.
                this.hasTextChanged = true;
                this.NotifyGrid();
            }

            // A completed entry advances input. Inside a grid, the cell is marked dirty first. The
            // next visible cell to the right is chosen, else the first visible cell of the next
            // row, else the edit ends.
            if (fill)
            {
                if (this.EditingControlDataGridView != null)
                {
                    this.NotifyGrid();

                    var currentColumn = this.EditingControlDataGridView.CurrentCell.ColumnIndex;
                    int nextColumn = -1;

                    while (nextColumn == -1 && currentColumn < this.EditingControlDataGridView.Columns.Count - 1)
                    {
                        currentColumn++;

                        if (this.EditingControlDataGridView.Rows[this.EditingControlRowIndex].Cells[currentColumn].Visible)
                        {
                            nextColumn = currentColumn;
                        }
                    }

                    if (nextColumn > -1)
                    {
                        // The move is posted with BeginInvoke so the current key press finishes
                        // before the grid changes cell. An exception from setting CurrentCell is
                        // swallowed, and the cell stays where it was.
                        this.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                this.EditingControlDataGridView.CurrentCell = this.EditingControlDataGridView.Rows[this.EditingControlRowIndex].Cells[nextColumn];
                            }
                            catch (Exception) { }
                        }
                        ));
                    }
                    else
                    {
                        if (this.EditingControlRowIndex < this.EditingControlDataGridView.Rows.Count - 1)
                        {
                            currentColumn = -1;

                            while (nextColumn == -1 && currentColumn < this.EditingControlDataGridView.Columns.Count - 1)
                            {
                                currentColumn++;

                                if (this.EditingControlDataGridView.Rows[this.EditingControlRowIndex].Cells[currentColumn].Visible)
                                {
                                    nextColumn = currentColumn;
                                }
                            }

                            if (nextColumn > -1)
                            {
                                this.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        this.EditingControlDataGridView.CurrentCell = this.EditingControlDataGridView.Rows[this.EditingControlRowIndex + 1].Cells[nextColumn];
                                    }
                                    catch (Exception) { }
                                }
                                ));
                            }
                            else
                            {
                                this.BeginInvoke(new Action(() =>
                                {
                                    this.EditingControlDataGridView.EndEdit();
                                }
                                ));
                            }
                        }
                        else
                        {
                            this.BeginInvoke(new Action(() =>
                            {
                                this.EditingControlDataGridView.EndEdit();
                            }
                            ));
                        }
                    }
                }
                else
                {
                    // Outside a grid, the nearest Form ancestor picks the next tab stop, forward,
                    // tab stops only, nested, wrapping. With no Form ancestor the immediate parent
                    // does.
                    bool foundDialog = false;
                    Control curParent = this.Parent;

                    while (curParent != null && !foundDialog)
                    {
                        if (curParent is Form)
                        {
                            foundDialog = true;
                        }
                        else
                        {
                            curParent = curParent.Parent;
                        }
                    }

                    if (foundDialog)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            curParent.SelectNextControl(this, true, true, true, true);
                        }
                        ));
                    }
                    else
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            this.Parent.SelectNextControl(this, true, true, true, true);
                        }
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// When the text property changes, we want to use the properly formated value.
        /// </summary>
        /// <param name="e">The default event parameters.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Text assigned while the box is unfocused is treated as a new value. Its raw form
            // goes to preFocusValue and the display form is written back. The guard is set first
            // so the nested Text assignment neither recurses nor raises TextChanged. Listeners see
            // one TextChanged per outside assignment. Formatting errors are logged, not thrown.
            if (!this.Focused && !this.internalTextChange)
            {
                if (this.Numeric)
                {
                    this.internalTextChange = true;
                    this.preFocusValue = this.FormatForEntry(this.Text);

                    try
                    {
                        this.Text = this.FormatForDisplay(this.Text);
                    }
                    catch (Exception ex)
                    {
                        ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity.Default);
                    }
                    finally
                    {
                        this.internalTextChange = false;
                    }
                }
            }

            if (!this.internalTextChange)
            {
                base.OnTextChanged(e);
            }
        }

        /// <summary>
        /// Evaluates if the text has changed while in focus, and if it has, notifies the owner that it has been altered.
        /// </summary>
        /// <param name="e">The default event parameters.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            // The raw value must be captured before Text is replaced with the display form. For
            // example, with commas, two decimals and NegParanDollar, "-1234.5" is stored raw and
            // shown as "($1,234.50)".
            if (this.Numeric && !string.IsNullOrEmpty(this.Text))
            {
                this.preFocusValue = this.FormatForEntry(this.Text);
                this.Text = this.FormatForDisplay(this.Text);
            }

            base.OnLostFocus(e);

            // Bindings are told about Data only when focus leaves after an edit, once per focus
            // visit.
            if (this.hasTextChanged)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Data"));
            }
        }

        /// <summary>
        /// When entering an input that is numeric, the formatted version with all the extra characters is then
        /// stored from its original form.
        /// </summary>
        /// <param name="e">The default event parameters.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            // The box shows the raw number while focused, so the user edits digits without
            // currency signs, commas or parentheses.
            if (this.Numeric && !string.IsNullOrEmpty(this.Text))
            {
                this.Text = this.preFocusValue;
            }

            // Focus entry runs with the validation handler detached. It is attached afterwards in
            // every case, including plain text boxes.
            this.SuspendTypeValidation();

            base.OnGotFocus(e);

            this.ResumeTypeValidation();

            if (this.Data == null)
            {
                this.SelectAll();
            }
            else
            {
                this.SelectionStart = 0;
                this.SelectionLength = this.Text.Length;
            }

            // For data-bound boxes the baseline is taken on each focus entry, so the edited flag
            // covers only changes made during this visit.
            if (this.DataBindings.Count > 0)
            {
                this.originalData = this.Data;
                this.hasTextChanged = false;
            }
        }

        /// <summary>
        /// Determines what the contents of a box will be when adding a new character.  This is often used for validation
        /// when using a replace and overstrike method of input.
        /// </summary>
        /// <param name="value">The new value to be put into the box.</param>
        /// <returns>A string value of the new value of the box.</returns>
        private string GetReplacedString(char value)
        {
            // This builds the text the key would produce, in overstrike style. A selection longer
            // than one character is removed first. The key then replaces the character at the
            // caret, or is appended at the end. For example, "12" with the caret at 2 and key '5'
            // gives "125", and "123" with the caret at 1 and key '9' gives "193".
            StringBuilder sb = new StringBuilder();

            if (this.SelectionLength > 1)
            {
                if (this.SelectionStart > 0)
                {
                    sb.Append(this.Text.Substring(0, this.SelectionStart));
                }

                sb.Append(this.Text.Substring(this.SelectionStart + this.SelectionLength));
            }
            else
            {
                sb.Append(this.Text);
            }

            if (this.SelectionStart < sb.Length)
            {
                sb[this.SelectionStart] = value;
            }
            else
            {
                sb.Append(value);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Event handler to set the cursor to the start on GotFocus.
        /// </summary>
        /// <param name="sender">The object that fired the event.</param>
        /// <param name="e">The default event parameters.</param>
        private void GEditBox_GotFocus(object sender, EventArgs e)
        {
            this.SelectionStart = 0;
        }

        /// <summary>
        /// Evaluates the new setings of each props for the mask to see if we
        /// need to change the mask to a default edit or a numeric value.
        /// </summary>
        private void OnNumericChanged()
        {
            // Numeric boxes drop any mask and rely on NumericValidation. When unfocused, the
            // display is rebuilt from the raw value so formatting changes show at once.
            if (this.Numeric)
            {
                base.Mask = string.Empty;

                this.maskHandler.SetMask(string.Empty);

                this.ValidatingType = typeof(NumericValidation);

                // The counter records that the type-validation handler has been attached.
                // ResumeTypeValidation removes before adding, so repeated calls never stack
                // subscriptions. The counter only drives the detach loop when numeric or date
                // entry is switched off.
                if (this.validationEventAssigned == 0)
                {
                    this.ResumeTypeValidation();
                    this.validationEventAssigned++;
                }

                if (!this.ContainsFocus && !string.IsNullOrEmpty(this.Text))
                {
                    this.internalTextChange = true;
                    this.Text = this.FormatForDisplay(this.preFocusValue);
                    this.internalTextChange = false;
                }
            }
            else
            {
                // Validation is reset only if the current type is numeric, so a date validating
                // type set meanwhile is kept.
                if (this.ValidatingType == typeof(NumericValidation))
                {
                    this.ValidatingType = null;

                    // One detach is enough, since removal has no effect once detached. The loop
                    // brings the counter back to zero.
                    while (this.validationEventAssigned > 0)
                    {
                        this.SuspendTypeValidation();
                        this.validationEventAssigned--;
                    }
                }
            }
        }

        /// <summary>
        /// Evaluates the new setings of each props for the mask to see if we
        /// need to change the mask to a default edit or a data type validation.
        /// </summary>
        private void OnDateChanged()
        {
            // Each date format gets its own mask and validation type. The None format gets an
            // empty mask with date-only validation.
            if (this.DateEdit)
            {
                string sMask = string.Empty;
                Type tValidation = typeof(DateOnlyValidation);

                switch (this.DateFormat)
                {
                    case DateFormats.FullDate:
                        sMask = "99/99/9999";

                        break;
                    case DateFormats.MonthYear:
                        sMask = "99/9999";

                        break;
                    case DateFormats.TimeOnly:
                        sMask = "99\\:99\\:99";
                        tValidation = typeof(TimeOnlyValidation);

                        break;
                    case DateFormats.DateTime:
                        sMask = "99/99/9999T99\\:99\\:99";
                        tValidation = typeof(DateTimeValidation);

                        break;
                }

                this.maskHandler.SetMask(sMask);
                base.Mask = this.maskHandler.ConvertToMicrosoft();

                this.ValidatingType = tValidation;

                MaskFormat oMask = this.TextMaskFormat;
                this.TextMaskFormat = MaskFormat.IncludeLiterals;
                this.TextMaskFormat = oMask;

                if (this.validationEventAssigned == 0)
                {
                    this.ResumeTypeValidation();
                    this.validationEventAssigned++;
                }
            }
            else
            {
                // Validation is reset only for date types, so a numeric validating type set
                // meanwhile is kept.
                if (this.ValidatingType == typeof(DateTimeValidation) ||
                    this.ValidatingType == typeof(DateOnlyValidation) ||
                    this.ValidatingType == typeof(TimeOnlyValidation))
                {
                    this.ValidatingType = null;

                    while (this.validationEventAssigned > 0)
                    {
                        this.SuspendTypeValidation();
                        this.validationEventAssigned--;
                    }
                }
            }
        }

        /// <summary>
        /// Determines how to apply the changed and required backgrounds.
        /// </summary>
        private void OnStateChanged()
        {
            // Changed takes precedence over Required. With neither set, the background returns to
            // the system window colour, replacing any BackColor set directly.
            if (this.Changed)
            {
                this.BackColor = this.ChangedColor;
            }
            else if (this.Required)
            {
                this.BackColor = this.RequiredColor;
            }
            else
            {
                this.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Sees if this control will be associated with and edit box to evaluate the validity
        /// of the input data.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The TypeValidation event parameters.</param>
        private void Data_TypeValidationCompleted(object sender, TypeValidationEventArgs e)
        {
            // The handler detaches itself and lowers the counter while it runs. Validation raised
            // while one of its message boxes is open therefore does not re-enter it. It is
            // reattached and the counter restored at the end.
            this.SuspendTypeValidation();

            this.validationEventAssigned--;

            if (this.DateEdit)
            {
                DateTime? dDate = null;
                string sInput = string.Empty;
                string sDateType = "date";

                switch (this.formatOfDate)
                {         
                    case DateFormats.TimeOnly:
                        TimeOnlyValidation tooResult = e.ReturnValue as TimeOnlyValidation;
                        sDateType = "time";

                        if (tooResult != null)
                        {
                            dDate = tooResult.Date;
                            sInput = tooResult.ToString();
                        }

                        break;
                    case DateFormats.DateTime:
                        DateTimeValidation dtResult = e.ReturnValue as DateTimeValidation;
                        sDateType = "date/time";

                        if (dtResult != null)
                        {
                            dDate = dtResult.Date;
                            sInput = dtResult.ToString();
                        }

                        break;
                    default:
                        DateOnlyValidation doResult = e.ReturnValue as DateOnlyValidation;

                        if (doResult != null)
                        {
                            dDate = doResult.Date;
                            sInput = doResult.ToString();
                        }

                        break;
                }

                // StartDate and EndDate are inclusive bounds. Month/year entries are echoed as
                // MM/yyyy, and other formats show the validator's text of the input.
                if (e.IsValidInput)
                {
                    if (dDate.HasValue)
                    {
                        // Both start and end date?
                        if (this.StartDate.HasValue && this.EndDate.HasValue)
                        {
                            if ((dDate.Value.CompareTo(this.StartDate.Value) < 0) || (dDate.Value.CompareTo(this.EndDate.Value) > 0))
                            {
                                // Outside of range
                                this.SelectionStart = 0;
                                this.SelectionLength = this.Text.Length;

                                if (this.DateFormat == DateFormats.MonthYear)
                                {
                                    MessageBox.Show(
                                        string.Format(CultureInfo.CurrentCulture, "The provided {3} {0} is not in the valid range {1} to {2}.", 
                                                      dDate.Value.ToString("MM/yyyy"), 
                                                      this.StartDate.Value.ToString("MM/yyyy"), 
                                                      this.EndDate.Value.ToString("MM/yyyy"), 
                                                      sDateType),
                                        Application.ProductName);
                                }
                                else
                                {
                                    MessageBox.Show(
                                        string.Format(CultureInfo.CurrentCulture, "The provided {3} {0} is not in the valid range {1} to {2}.",
                                                      sInput, 
                                                      this.StartDate.Value.ToString("MM/dd/yyyy"), 
                                                      this.EndDate.Value.ToString("MM/dd/yyyy"), 
                                                      sDateType),
                                        Application.ProductName);
                                }

                                e.Cancel = true;
                            }
                        }
                        else if (this.StartDate.HasValue)
                        {
                            if (dDate.Value.CompareTo(this.StartDate.Value) < 0)
                            {
                                // Less than
                                this.SelectionStart = 0;
                                this.SelectionLength = this.Text.Length;

                                if (this.DateFormat == DateFormats.MonthYear)
                                {
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided date {0} is not in the valid range (after {1}).", dDate.Value.ToString("MM/yyyy"), this.StartDate.Value.ToString("MM/yyyy")), Application.ProductName);
                                }
                                else
                                {
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided date {0} is not in the valid range (after {1}).", sInput, this.StartDate.Value.ToString("MM/dd/yyyy")), Application.ProductName);
                                }

                                e.Cancel = true;
                            }
                        }
                        else if (this.EndDate.HasValue)
                        {
                            if (dDate.Value.CompareTo(this.EndDate.Value) > 0)
                            {
                                // Greater than
                                this.SelectionStart = 0;
                                this.SelectionLength = this.Text.Length;

                                if (this.DateFormat == DateFormats.MonthYear)
                                {
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided date {0} is not in the valid range (before {1}).", dDate.Value.ToString("MM/yyyy"), this.EndDate.Value.ToString("MM/yyyy")), Application.ProductName);
                                }
                                else
                                {
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided date {0} is not in the valid range (before {1}).", sInput, this.EndDate.Value.ToString("MM/dd/yyyy")), Application.ProductName);
                                }

                                e.Cancel = true;
                            }
                        }
                    }
                }
                else
                {
                    // Invalid input shows the message, then cancels. Select-all is posted so it
                    // runs after the message box closes and this event returns.
                    if (!dDate.HasValue)
                    {
                        MessageBox.Show(string.Format("The provided {0} {1} is not valid.", sDateType, this.Text), Application.ProductName);
                    }
                    else
                    {
                        if (this.DateFormat == DateFormats.MonthYear)
                        {
                            MessageBox.Show(string.Format("The provided {0} {1} is not valid.", sDateType, dDate.Value.ToString("MM/yyyy")), Application.ProductName);
                        }
                        else
                        {
                            MessageBox.Show(string.Format("The provided {0} {1} is not valid.", sDateType, sInput), Application.ProductName);
                        }
                    }

                    this.BeginInvoke(new Action(() => this.SelectAll()));
                    e.Cancel = true;
                }
            }

            if (this.Numeric)
            {
                // Minimum and Maximum are inclusive bounds here. An empty numeric value passes the
                // range checks.
                var validResult = e.ReturnValue as NumericValidation;

                if (e.IsValidInput)
                {
                    if (validResult.Value != null)
                    {
                        if (this.MinimumValue != null)
                        {
                            if (this.MaximumValue != null)
                            {
                                // Both limits
                                if (validResult.Value.Value < this.MinimumValue || validResult.Value.Value > this.MaximumValue)
                                {
                                    // outside range
                                    this.SelectionStart = 0;
                                    this.SelectionLength = this.Text.Length;
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided number {0} is not in the valid range {1} to {2}.", this.FormatNumber(validResult.Value.Value), this.FormatNumber(this.MinimumValue), this.FormatNumber(this.MaximumValue)), Application.ProductName);
                                    e.Cancel = true;
                                }
                            }
                            else
                            {
                                // just lower
                                if (validResult.Value.Value < this.MinimumValue)
                                {
                                    // below range
                                    this.SelectionStart = 0;
                                    this.SelectionLength = this.Text.Length;
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided number {0} is not in the valid range (greater than {1}).", this.FormatNumber(validResult.Value.Value), this.FormatNumber(this.MinimumValue)), Application.ProductName);
                                    e.Cancel = true;
                                }
                            }
                        }
                        else
                        {
                            if (this.MaximumValue != null)
                            {
                                // upper only
                                if (validResult.Value.Value > this.MaximumValue)
                                {
                                    // Above range
                                    this.SelectionStart = 0;
                                    this.SelectionLength = this.Text.Length;
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "The provided number {0} is not in the valid range (less than {1}).", this.FormatNumber(validResult.Value.Value), this.FormatNumber(this.MaximumValue)), Application.ProductName);
                                    e.Cancel = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The validator's own message is shown for input that fails to parse.
                    MessageBox.Show(e.Message, Application.ProductName);
                    e.Cancel = true;
                }
            }

            this.ResumeTypeValidation();
            this.validationEventAssigned++;

            // Cancelled range checks and unparsable input both report invalid.
            this.isDataValid = !e.Cancel && e.IsValidInput;
        }

        /// <summary>
        /// Exposes the regualar expression method and resets binding.
        /// </summary>
        /// <param name="sender">the object firing the event.</param>
        /// <param name="e">The default event parameters.</param>
        private void GEditBox_Validating(object sender, CancelEventArgs e)
        {
            // The expression is matched against Data's string form, not the displayed text. For
            // numeric boxes that is the double's current-culture ToString. A null or empty value
            // always passes.
            if (this.Data != null)
            {
                if (!string.IsNullOrEmpty(this.Data.ToString()))
                {
                    if (this.validationExpression != null)
                    {
                        if (!this.validationExpression.IsMatch(this.Data.ToString()))
                        {
                            e.Cancel = true;

                            ApplicationObjects.DataDictionary.MessageBox("*.M.Invalid_Value(2)", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the current values of user defined options and assembles them into a number format.
        /// </summary>
        /// <param name="value">The double value to format.</param>
        /// <returns>A formatted string of the numeric value.</returns>
        private string FormatNumber(double? value)
        {
            // This builds a composite format string from the options. Commas with two decimals
            // give "{0:#,##0.00}", so 1234.5 becomes "1,234.50". Two decimals alone give
            // "{0:.00}", so 0.5 becomes ".50". Neither gives "{0}". The current culture applies,
            // and callers must pass a non-null value.
            StringBuilder sb = new StringBuilder("{0");

            if (this.ShowCommas || this.DecimalPlaces > 0)
            {
                sb.Append(":");

                if (this.ShowCommas)
                {
                    sb.Append("#,##0");
                }

                if (this.DecimalPlaces > 0)
                {
                    sb.Append("." + new string('0', this.DecimalPlaces));
                }
            }

            sb.Append("}");

            return string.Format(sb.ToString(), value.Value);
        }

        /// <summary>
        /// Determines if an input character is valid in the numeric box.
        /// </summary>
        /// <param name="c">the char to test.</param>
        /// <param name="pos">the position at which to test the character.</param>
        /// <returns>true if the numeric entry can hold the character value at this position.</returns>
        private bool IsValidNumeric(char c, int pos)
        {
            bool isValidEntry = false;

            // Backspace (8) and Delete (127) are always allowed.
            if (c == 8 || c == 127)
            {
                isValidEntry = true; // delete or backspace
            }
            else
            {
                if ((c >= '0' && c <= '9') || c == '-' || c == '+' || c == '.')
                {
                    // A plus sign is always accepted. A minus sign is accepted only without a
                    // minimum or with a negative one. The caret moves to the start, and an
                    // existing sign is selected so the new one replaces it.
                    if (c == '+' || (c == '-' && (this.MinimumValue == null || this.MinimumValue < 0.0)))
                    {
                        // entering a sign
                        this.SelectionStart = 0;

                        if (!string.IsNullOrEmpty(this.Text))
                        {
                            if (this.Text[0] == '+' || this.Text[0] == '-')
                            {
                                this.SelectionLength = 1;
                            }
                        }

                        isValidEntry = true;
                    }
                    else if (c == '.')
                    {
                        // A decimal point is allowed only when decimals are enabled, none is
                        // present yet, and at most DecimalPlaces characters follow the caret. For
                        // example, with two places, "12345" and the caret at 3 gives "123.45".
                        if (this.DecimalPlaces > 0 && this.Text.IndexOf('.') == -1 && (this.Text.Length - this.SelectionStart) <= this.DecimalPlaces)
                        {
                            isValidEntry = true;
                        }
                    }
                    else if (c >= '0' && c <= '9')
                    {
                        // A digit typed before an existing sign is moved after it.
                        if (this.SelectionStart == 0 && !string.IsNullOrEmpty(this.Text))
                        {
                            if (this.Text[0] == '+' || this.Text[0] == '-')
                            {
                                this.SelectionStart = 1;
                            }
                        }

                        if (this.DecimalPlaces > 0)
                        {
                            int pDec = this.Text.IndexOf('.');

                            // Digits after the point are limited by their distance from it. With
                            // two places and "12.3", a digit at position 4 is allowed and gives
                            // "12.34", while one at position 5 is refused. Digits before the point
                            // are always allowed.
                            if ((this.SelectionStart - pDec) <= this.DecimalPlaces || pDec == -1)
                            {
                                isValidEntry = true;
                            }
                        }
                        else
                        {
                            isValidEntry = true;
                        }
                    }
                }
            }

            return isValidEntry;
        }

        /// <summary>
        /// Parses out extra characters from a number so the value can be saved.
        /// </summary>
        /// <param name="value">The value from the text of the box.</param>
        /// <returns>A non-ormatted number.</returns>
        private string FormatForEntry(string value)
        {
            // Only digits, the point and the minus sign are kept, and an opening parenthesis
            // becomes a minus. For example, "($1,234.50)" gives "-1234.50". A plus sign is
            // dropped.
            StringBuilder sb = new StringBuilder();

            const string PATTERN = "1234567890.-";
            string data = value;

            for (int i = 0; i < data.Length; i++)
            {
                char c = data[i];

                if (PATTERN.Contains(c))
                {
                    sb.Append(c);
                }
                else if (c == '(')
                {
                    sb.Append('-');
                }
            }

            // reset fore color not negative
            this.ForeColor = SystemColors.WindowText;

            return sb.ToString();
        }

        /// <summary>
        /// Formats a numeric value for display according to formatting flags.
        /// </summary>
        /// <param name="value">The numeric value to format.</param>
        /// <returns>a ready to display numeric value.</returns>
        private string FormatForDisplay(string value)
        {
            // Empty or unparsable input yields an empty string, so assigning the result clears the
            // text. Zero counts as positive for the colour.
            string formattedData = string.Empty;

            if (!string.IsNullOrEmpty(value))
            {
                // We want to keep the main control's value in a strict double form,
                // then format against this value to be pulled off of the Data property. 
                NumericValidation parseData = null;

                try
                {
                    parseData = NumericValidation.Parse(value);
                }
                catch { }

                if (parseData != null)
                {
                    if (parseData.Value != null)
                    {
                        // Changed font color
                        if (parseData.Value < 0)
                        {
                            this.ForeColor = this.negativeColor;
                        }
                        else
                        {
                            this.ForeColor = this.positiveColor;
                        }

                        formattedData = this.FormatNumber(parseData.Value);

                        // Percent formats add the sign without scaling the number; with two
                        // decimals 0.98 shows as ".98%". Plain and LeftNeg leave the number as
                        // formatted.
                        switch (this.NumberFormat)
                        {
                            case NumberFormats.Dollar:
                                formattedData = "$" + formattedData;

                                break;
                            case NumberFormats.LeftDollarNeg:
                                formattedData = "$" + formattedData;

                                break;
                            case NumberFormats.LeftNegDollar:
                                // The dollar sign goes after the minus, so -1234 shows as
                                // "-$1234". LeftDollarNeg instead gives "$-1234".
                                int refIndex = formattedData.IndexOf('-');

                                if (refIndex > -1)
                                {
                                    formattedData = formattedData.Insert(refIndex + 1, "$");
                                }
                                else
                                {
                                    formattedData = "$" + formattedData;
                                }

                                break;
                            case NumberFormats.LeftPercent:
                                formattedData = "%" + formattedData;

                                break;
                            case NumberFormats.NegParan:
                                if (formattedData.IndexOf('-') > -1)
                                {
                                    formattedData = "(" + formattedData.Substring(1) + ")";
                                }

                                break;
                            case NumberFormats.NegParanDollar:
                                if (formattedData.IndexOf('-') > -1)
                                {
                                    formattedData = "($" + formattedData.Substring(1) + ")";
                                }

                                break;
                            case NumberFormats.RightPercent:
                                formattedData += "%";

                                break;
                        }
                    }
                }
            }

            return formattedData;
        }

        /// <summary>
        /// Notifies a grid that the contents of this control have changed.
        /// </summary>
        private void NotifyGrid()
        {
            // The grid cell is dirtied only after a user edit, so values set through Data do not
            // mark it.
            if ((this.EditingControlDataGridView != null) && this.hasTextChanged)
            {
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Disconnects the validation event for type validation.
        /// </summary>
        private void SuspendTypeValidation()
        {
            this.TypeValidationCompleted -= this.Data_TypeValidationCompleted;
        }

        /// <summary>
        /// Connects the validation event for type validation.
        /// </summary>
        private void ResumeTypeValidation()
        {
            // Removing first keeps at most one subscription however often this is called.
            this.TypeValidationCompleted -= this.Data_TypeValidationCompleted;
            this.TypeValidationCompleted += this.Data_TypeValidationCompleted;
        }
    }
}
