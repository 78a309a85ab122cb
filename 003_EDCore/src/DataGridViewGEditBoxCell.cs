using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Data;

namespace DradaVia.ED.Gov
{
    public class DataGridViewGEditBoxCell : DataGridViewControlTextBoxCell
    {
        #region Private Fields
        private bool isChanged;
        private bool isRequired;
        #endregion

        #region Public Properties

        /// <summary>
        /// Confirm uppercase
        /// </summary>
        [Category("Appearance")]
        [Description("Forces character input to be in upper case.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(true)]
        public bool ForceUpper { get; set; } = true;

        /// <summary>
        /// Gets / Sets if the control holds only digits
        /// </summary>
        [Category("Data")]
        [Description("Allows only digits to be entered into the edit control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool Numeric { get; set; }

        /// <summary>
        /// Gets / Sets if the control holds only dates
        /// </summary>
        [Category("Data")]
        [Description("Allows only dates to be entered into the edit control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool DateEdit { get; set; }

        /// <summary>
        /// Gets or sets the number of decimal places allowed.
        /// </summary>
        [Category("Appearance")]
        [Description("The number of decimal places to allow")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Get or set the maximum value the user may enter into this control
        /// </summary>
        [Category("Data")]
        [Description("The maximum numeric value the user may enter.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double? MaximumValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum value the user may enter into this control
        /// </summary>
        [Category("Data")]
        [Description("The minimum numeric value the user may enter.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double? MinimumValue { get; set; }

        /// <summary>
        /// Gets or sets how should numbers be formatted
        /// </summary>
        [Category("Appearance")]
        [Description("The format to use to display numeric values")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(GEditBox.NumberFormats.Plain)]
        public GEditBox.NumberFormats NumberFormat { get; set; }

        /// <summary>
        /// Gets or sets if the control should display commas
        /// </summary>
        [Category("Appearance")]
        [Description("Display commas in numeric values")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool ShowCommas { get; set; }

        /// <summary>
        /// Gets or sets the date format used
        /// </summary>
        [Category("Appearance")]
        [Description("The format of the dates to be entered")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(GEditBox.DateFormats.FullDate)]
        public GEditBox.DateFormats DateFormat { get; set; }

        /// <summary>
        /// Gets or sets the start date
        /// </summary>
        [Category("Data")]
        [Description("The earliest valid date")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end date
        /// </summary>
        [Category("Data")]
        [Description("The latest valid date")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets if the control is required
        /// </summary>
        [Category("Behavior")]
        [Description("The control should be marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool Required
        {
            get
            {
                return isRequired;
            }

            set
            {
                isRequired = value;

                // The required color outranks the changed color. Clearing Required falls back to
                // the changed color, or to the window color when the cell is not changed.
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
        /// Gets or sets if the control is changed
        /// </summary>
        [Category("Behavior")]
        [Description("The control should be marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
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
        /// The background color to use when marked as required
        /// </summary>
        [Category("Appearance")]
        [Description("The background color for the component when marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color RequiredColor { get; set; } = Color.FromArgb(255, 255, 128);

        /// <summary>
        /// The background colro to use when marked as changed
        /// </summary>
        [Category("Appearance")]
        [Description("The background color for the component when marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ChangedColor { get; set; } = Color.FromArgb(0, 255, 255);

        /// <summary>
        /// Gets or sets the input mask
        /// </summary>
        /// <returns></returns>
        public string Mask { get; set; }

        /// <summary>
        /// The validation expression
        /// </summary>
        public Regex ValidationExpression { get; set; }

        /// <summary>
        /// Gets the CellType of this cell
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(GEditBox);
            }
        }

        /// <summary>
        /// Gets the ValueType of this cell
        /// </summary>
        public override Type ValueType
        {
            get
            {
                // Numeric is tested first, so a cell with both Numeric and DateEdit set holds
                // double? values.
                if (Numeric)
                    return typeof(double?);
                if (DateEdit)
                    return typeof(DateTime?);

                return typeof(string);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Clones a GridCellGEditBox
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // base.Clone copies only the standard cell state, so every property declared here is
            // copied by hand. ValidationExpression is not among them, which is why validation
            // falls back to the column template.
            DataGridViewGEditBoxCell dest = base.Clone() as DataGridViewGEditBoxCell;

            //Copy other properties
            dest.Numeric = Numeric;
            dest.DateEdit = DateEdit;
            dest.DecimalPlaces = DecimalPlaces;
            dest.MaximumValue = MaximumValue;
            dest.MinimumValue = MinimumValue;
            dest.ForceUpper = ForceUpper;
            dest.NumberFormat = NumberFormat;
            dest.ShowCommas = ShowCommas;
            dest.DateFormat = DateFormat;
            dest.StartDate = StartDate;
            dest.EndDate = EndDate;
            dest.Required = Required;
            dest.Changed = Changed;
            dest.RequiredColor = RequiredColor;
            dest.ChangedColor = ChangedColor;
            dest.Mask = Mask;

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

            var editBox = DataGridView.EditingControl as GEditBox;

            if (editBox != null)
            {
                // The editing control is reused for other cells, so this handler is removed in
                // DetachEditingControl.
                editBox.Validated += EditValidated;

                //Need to monitor the DataRow containing this cell and check for columnchanging events on the column containing this cell.  For some reason this
                //if not monitored, the control may update the data value to null, but the datasource column itself failes to get updated and the cell defaults to some other value.

                if (dataGridViewCellStyle.IsDataSourceNullValueDefault)
                {
                    var drv = DataGridView.CurrentRow.DataBoundItem as DataRowView;

                    if (drv != null)
                    {
                        // Removing first keeps this cell's handler on the table at most once.
                        drv.Row.Table.ColumnChanging -= Table_ColumnChanging;
                        drv.Row.Table.ColumnChanging += Table_ColumnChanging;
                    }
                }

                // Remove-then-add, so the grid-level handler is never attached twice.
                DataGridView.CellValidating -= DataGridView_CellValidating;
                DataGridView.CellValidating += DataGridView_CellValidating;
            }
        }

        /// <summary>
        /// Replaces a null proposed value with the current cell's DataSourceNullValue before it
        /// reaches the row. The handler sits on the whole table, so while attached it sees changes
        /// to every column of every row, not only this cell's.
        /// </summary>
        private void Table_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (e.ProposedValue == null)
            {
                e.ProposedValue = DataGridView.CurrentCell.Style.DataSourceNullValue;
            }
        }

        /// <summary>
        /// called by the grid to detach the editing control
        /// </summary>
        public override void DetachEditingControl()
        {
            var ec = DataGridView.EditingControl as GEditBox;

            ec.Validated -= EditValidated;
            DataGridView.CellValidating -= DataGridView_CellValidating;

            if (DataGridView.CurrentCell.Style.IsDataSourceNullValueDefault)
            {
                var drv = DataGridView.CurrentRow.DataBoundItem as DataRowView;

                if (drv != null)
                {
                    drv.Row.Table.ColumnChanging -= Table_ColumnChanging;
                }
            }

            base.DetachEditingControl();
        }

        #endregion

        #region Private Methods

        private void EditValidated(object sender, EventArgs e)
        {
            var editBox = sender as GEditBox;

            if (editBox.EditingControlDataGridView != null)
            {
                var data = editBox.Data;

                // DBNull becomes null first so the nullable casts below do not throw.
                if (data == DBNull.Value)
                {
                    data = null;
                }

                // An empty date or number clears the text shown in the box. Nothing is written
                // back to the cell here.
                if ((editBox.DateEdit && !((DateTime?)data).HasValue) || (editBox.Numeric && !((double?)data).HasValue))
                {
                    editBox.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Validates the input of the text box
        /// </summary>
        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            //Bail quickly if the editing control is not present
            if (DataGridView.EditingControl == null)
                return;

            //Cast the editing control
            var cond = DataGridView.EditingControl as GEditBox;

            //If the cell is typed, use the ValidateType method to validate the data
            if (cond != null)
            {
                // A typed control validates itself through IsDataValid. In that case the regular
                // expression is not consulted at all.
                if (cond?.ValidatingType != null)
                {
                    // Cancelling keeps the user in the cell until the control reports valid data.
                    e.Cancel = !cond.IsDataValid();
                    return;
                }
                else if (cond.Data != null && !string.IsNullOrEmpty(cond.Data.ToString()))
                {
                    // Clone does not copy ValidationExpression, so a cell without one falls back
                    // to its column's template cell.
                    var expr = ValidationExpression == null ? (OwningColumn.CellTemplate as DataGridViewGEditBoxCell).ValidationExpression : ValidationExpression;

                    if (expr != null)
                    {
                        if (!expr.IsMatch(cond.Data.ToString()))
                        {
                            e.Cancel = true;
                            ApplicationObjects.DataDictionary.MessageBox("*.M.Invalid_Value(2)", MessageBoxButtons.OK, MessageBoxIcon.None);
                            return;
                        }
                    }
                }
            }
            else
            {
                // The current editing control belongs to another column type, so this cell's
                // handler detaches itself from the grid.
                DataGridView.CellValidating -= DataGridView_CellValidating;
            }
        }
        #endregion
    }
}
