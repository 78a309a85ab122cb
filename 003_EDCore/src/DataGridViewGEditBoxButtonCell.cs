using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A datagrid cell that displays a GEditBoxButton
    /// </summary>
    public class DataGridViewGEditBoxButtonCell : DataGridViewControlTextBoxCell
    {
        #region Private Fields
        private bool isChanged;
        private bool isRequired;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets if the cell is required
        /// </summary>
        [Category("Behavior")]
        [Description("The control should be marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Required
        {
            get
            {
                return isRequired;
            }

            set
            {
                isRequired = value;

                // The required color takes precedence over the changed color. Clearing Required
                // falls back to the changed color, or to the window color when the cell is not
                // changed.
                if (value)
                {
                    Style.BackColor = RequiredColor;
                }
                else
                {
                    if (isChanged)
                    {
                        Style.BackColor = ChangedColor;
                    }
                    else
                    {
                        Style.BackColor = SystemColors.Window;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets if the cell is changed
        /// </summary>
        [Category("Behavior")]
        [Description("The control should be marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Changed
        {
            get
            {
                return isChanged;
            }

            set
            {
                isChanged = value;

                // While the cell is required its required color stays, so the change flag is
                // recorded without repainting.
                if (!isRequired)
                {
                    if (value)
                    {
                        Style.BackColor = ChangedColor;
                    }
                    else
                    {
                        Style.BackColor = SystemColors.Window;
                    }
                }
            }
        }

        /// <summary>
        /// The Format for date entry
        /// </summary>
        public GEditBox.DateFormats DateFormat { get; set; }

        /// <summary>
        /// The start date
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The end date
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The decimal places
        /// </summary>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// The maximum value
        /// </summary>
        public double? MaximumValue { get; set; }

        /// <summary>
        /// The minimum value
        /// </summary>
        public double? MinimumValue { get; set; }

        /// <summary>
        /// The number format
        /// </summary>
        public GEditBox.NumberFormats NumberFormat { get; set; }

        /// <summary>
        /// Whether or not the number should show commas
        /// </summary>
        public bool ShowCommas { get; set; }

        /// <summary>
        /// The background color to use when marked required
        /// </summary>
        [Category("Appearance")]
        [Description("The background color for the component when marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color RequiredColor {get; set; } = Color.FromArgb(255, 255, 128);

        /// <summary>
        /// The background color to use when marked changed
        /// </summary>
        [Category("Appearance")]
        [Description("The background color for the component when marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ChangedColor { get; set; } = Color.FromArgb(0, 255, 255);

        /// <summary>
        /// The input mask
        /// </summary>
        public string Mask { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the type of button to display
        /// </summary>
        public GEditBoxButton.ButtonTypes Button { get; set; } = GEditBoxButton.ButtonTypes.Ellipsis;

        /// <summary>
        /// The validation expression
        /// </summary>
        public Regex ValidationExpression { get; set; }

        /// <summary>
        /// Gets the CellType of this cell
        /// </summary>
        public override Type EditType => typeof(GEditBoxButton);

        /// <summary>
        /// Gets the ValueType of this cell
        /// </summary>
        public override Type ValueType
        {
            get
            {
                // The grid parses and formats values with this type: calculator cells hold
                // double?, calendar cells DateTime?, and every other button type a string.
                switch (Button)
                {
                    case GEditBoxButton.ButtonTypes.Calculator:
                        return typeof(double?);
                    case GEditBoxButton.ButtonTypes.Calendar:
                        return typeof(DateTime?);
                    default:
                        return typeof(string);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clones a GridCellGEditBoxButton
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // base.Clone copies only the standard cell state, so each property declared here is
            // copied by hand.
            DataGridViewGEditBoxButtonCell dest = base.Clone() as DataGridViewGEditBoxButtonCell;

            //Copy other properties
            dest.Required = Required;
            dest.Changed = Changed;
            dest.RequiredColor = RequiredColor;
            dest.ChangedColor = ChangedColor;
            dest.Mask = Mask;
            dest.DateFormat = DateFormat;
            dest.StartDate = StartDate;
            dest.EndDate = EndDate;
            dest.DecimalPlaces = DecimalPlaces;
            dest.MaximumValue = MaximumValue;
            dest.MinimumValue = MinimumValue;
            dest.NumberFormat = NumberFormat;
            dest.ShowCommas = ShowCommas;
            dest.Button = Button;

            return dest;
        }

        /// <summary>
        /// Initialies the editing control.  All properties are initialized here.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="initialFormattedValue"></param>
        /// <param name="dataGridViewCellStyle"></param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            GEditBoxButton editBox = DataGridView.EditingControl as GEditBoxButton;

            // The grid reuses one editing control for every cell of this type, so these handlers
            // are removed again in DetachEditingControl. If they stayed attached, they would fire
            // for whichever cell is edited next.
            editBox.Validated += EditValidated;

            editBox.ButtonClicked += Ctrl_ButtonClicked;

            // Removing before adding keeps the grid-level handler attached at most once, even when
            // editing starts on this cell again and again.
            DataGridView.CellValidating -= DataGridView_CellValidating;
            DataGridView.CellValidating += DataGridView_CellValidating;
        }

        /// <summary>
        /// called by the grid to detach the editing control
        /// </summary>
        public override void DetachEditingControl()
        {
            GEditBoxButton editBox = DataGridView.EditingControl as GEditBoxButton;

            editBox.Validated -= EditValidated;

            editBox.ButtonClicked -= Ctrl_ButtonClicked;

            DataGridView.CellValidating -= DataGridView_CellValidating;

            //Copy the binding value back to the cell
            if (editBox.IsDataModified() && editBox.EditingControlDataGridView != null )
            {
                var data = editBox.Data;

                //If the datasource null value is null
                //and the data is null, stop the data NULL
                if ((editBox.Button == GEditBoxButton.ButtonTypes.Calendar && (data == DBNull.Value || !((DateTime?)data).HasValue)) || (editBox.Button == GEditBoxButton.ButtonTypes.Calculator && (data == DBNull.Value || !((double?)data).HasValue)))
                {
                    // Calendar and calculator values that are DBNull or an empty nullable are
                    // stored as the style's DataSourceNullValue, so the bound column gets the null
                    // marker its source expects. The DBNull test must come before each cast,
                    // because unboxing DBNull to a nullable type throws.
                    editBox.EditingControlDataGridView.CurrentCell.Value = Style.DataSourceNullValue;
                }
                else
                {
                    editBox.EditingControlDataGridView.CurrentCell.Value = data;
                }
            }

            base.DetachEditingControl();
        }

        #endregion

        #region Private Methods

        private void EditValidated(object sender, EventArgs e)
        {
            GEditBoxButton editBox = sender as GEditBoxButton;

            if (editBox.EditingControlDataGridView != null)
            {
                var data = editBox.Data;

                // An empty date or number clears the box text and is not written to the cell. Any
                // other value, including DBNull for a calendar, is copied to the current cell at
                // once.
                if ((editBox.Button == GEditBoxButton.ButtonTypes.Calendar && data != DBNull.Value && !((DateTime?)data).HasValue)
                    || (editBox.Button == GEditBoxButton.ButtonTypes.Calculator && !((double?)data).HasValue))
                {
                    editBox.Text = string.Empty;
                }
                else
                {
                    editBox.EditingControlDataGridView.CurrentCell.Value = data;
                }
            }
        }

        private void Ctrl_ButtonClicked(object sender, EventArgs e)
        {
            // The button click is reported as a content click on this cell's column and row, so
            // grid-level CellContentClick handlers can react to it.
            RaiseCellContentClick(new DataGridViewCellEventArgs(ColumnIndex, RowIndex));
        }

        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            //Bail quickly if the editing control is not present
            if (DataGridView.EditingControl == null)
                return;

            //Cast the editing control
            var cond = DataGridView.EditingControl as GEditBoxButton;

            // Empty input skips the expression check; only non-empty text has to match.
            if (cond.Data != null && !string.IsNullOrEmpty(cond.Data.ToString()))
            {
                // Clone does not copy ValidationExpression, so a cell without its own expression
                // uses the one on its column's template cell.
                var expr = ValidationExpression == null ? (OwningColumn.CellTemplate as DataGridViewGEditBoxButtonCell).ValidationExpression : ValidationExpression;

                if (expr != null)
                {
                    if (!expr.IsMatch(cond.Data.ToString()))
                    {
                        // Cancelling keeps the user in the cell until the value matches.
                        e.Cancel = true;
                        ApplicationObjects.DataDictionary.MessageBox("*.M.Invalid_Value(2)", MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                }
            }
        }

        #endregion
    }
}
