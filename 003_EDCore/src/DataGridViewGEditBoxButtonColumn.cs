/*
 * A DataGridView column that keeps its editor settings on its cell template. Each property reads
 * from the template by reflection. Writing a property sets the template's value and then the
 * same-named property on the cell in this column for every row. GetProperty and SetProperty find
 * that property through the caller's member name, so each wrapper here must have the same name as
 * a public property on DataGridViewGEditBoxButtonCell. The constructor installs such a template,
 * the CellTemplate setter refuses other cell types, and Clone gives the copy its own template.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace DradaVia.ED.Gov
{
    public class DataGridViewGEditBoxButtonColumn : DataGridViewColumn
    {
        #region Constructor
        /// <summary>
        /// This template is what GetProperty and SetProperty read and write; with no template,
        /// every property getter throws InvalidOperationException.
        /// </summary>
        public DataGridViewGEditBoxButtonColumn() : base(new DataGridViewGEditBoxButtonCell())
        {

        }
        #endregion

        #region Public Properties
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            // Null passes this check, so a column can lose its template; the property getters then
            // throw until a new template is set.
            set
            {
                // Ensure that the cell used for the template is a DataGridViewGEditBoxButtonCell.
                if (value != null && !(value is DataGridViewGEditBoxButtonCell))
                {
                    throw new InvalidCastException("DataGridView: WrongCellTemplateType, must be DataGridViewMaskedTextCell");
                }
                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the SortMode associated with this column
        /// </summary>
        [DefaultValue(DataGridViewColumnSortMode.Automatic)]
        public new DataGridViewColumnSortMode SortMode
        {
            // Reads and writes the base value unchanged; only the DefaultValue attribute on this
            // member differs from the base property.
            get
            {
                return base.SortMode;
            }

            set
            {
                base.SortMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places allowed.
        /// </summary>
        [Category("Appearance")]
        [Description("The number of decimal places to allow")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
        public int DecimalPlaces
        {
            // The name "DecimalPlaces" reaches GetProperty through CallerMemberName; if this
            // property is renamed and the cell's is not, the reflection lookup finds no property
            // and fails.
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Get or set the maximum value the user may enter into this control
        /// </summary>
        [Category("Data")]
        [Description("The maximum numeric value the user may enter.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double? MaximumValue
        {
            get { return GetProperty<double?>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the minimum value the user may enter into this control
        /// </summary>
        [Category("Data")]
        [Description("The minimum numeric value the user may enter.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public double? MinimumValue
        {
            get { return GetProperty<double?>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets if the control should display commas
        /// </summary>
        [Category("Appearance")]
        [Description("Display commas in numeric values")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool ShowCommas
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the date format used
        /// </summary>
        [Category("Appearance")]
        [Description("The format of the dates to be entered")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(GEditBox.DateFormats.FullDate)]
        public GEditBox.DateFormats DateFormat
        {
            get { return GetProperty<GEditBox.DateFormats>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the start date
        /// </summary>
        [Category("Data")]
        [Description("The earliest valid date")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DateTime? StartDate
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the end date
        /// </summary>
        [Category("Data")]
        [Description("The latest valid date")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DateTime? EndDate
        {
            get { return GetProperty<DateTime?>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets if the control is required
        /// </summary>
        [Category("Behavior")]
        [Description("The control should be marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool Required
        {
            // On each cell the Required setter also sets Style.BackColor, and Required true wins
            // over Changed. For example, Required true with Changed true still paints
            // RequiredColor.
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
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
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// The background color to use when marked as required
        /// </summary>
        [Category("Appearance")]
        [Description("The background color for the component when marked as required.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color RequiredColor
        {
            // The cell uses this color only when its Required setter runs. Set this color before
            // Required, or cells already marked keep the old color; the template default is (255,
            // 255, 128).
            get { return GetProperty<Color>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// The background colro to use when marked as changed
        /// </summary>
        [Category("Appearance")]
        [Description("The background color for the component when marked as changed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ChangedColor
        {
            get { return GetProperty<Color>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the input mask
        /// </summary>
        /// <returns></returns>
        public string Mask
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// The validation expression
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Regex ValidationExpression
        {
            // When a cell's own expression is null, the cell's CellValidating falls back to the
            // template's expression, so setting it here covers rows that lack one.
            get { return GetProperty<Regex>(); }
            set { SetProperty(value); }
        }

        /// <summary>
        /// Specifies the type of button to display
        /// </summary>
        [Category("Appearance")]
        [Description("Button to display")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public GEditBoxButton.ButtonTypes Button
        {
            // The cell's ValueType follows this value: Calculator gives double?, Calendar gives
            // DateTime?, and any other button type gives string.
            get { return GetProperty<GEditBoxButton.ButtonTypes>(); }
            set { SetProperty(value); }
        }

        private DataGridViewGEditBoxButtonCell GEditBoxTextCellTemplate
        {
            // A direct cast of a null template yields null, which GetProperty checks for. The
            // CellTemplate setter ensures that a non-null template never fails this cast.
            get { return (DataGridViewGEditBoxButtonCell)CellTemplate; }
        }
        #endregion

        #region Public Methods
        public override string ToString()
        {
            // Doubled braces print literal braces. For example, a column named Amount at index 2
            // gives "DataGridViewGEditBoxButtonColumn { Name = Amount, Index=2 }".
            return string.Format("DataGridViewGEditBoxButtonColumn {{ Name = {0}, Index={1} }}", Name, Index);
        }

        /// <summary>
        /// Clones the DataGridViewGEditBoxButtonColumn
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var result = (DataGridViewGEditBoxButtonColumn)base.Clone();
            // Gives the copy its own clone of the template, so a later SetProperty on either
            // column writes only to that column's template.
            result.CellTemplate = (DataGridViewGEditBoxButtonCell)CellTemplate.Clone();

            return result;
        }
        #endregion

        #region Private Methods
        private T GetProperty<T>([CallerMemberName] string property = null)
        {
            if (GEditBoxTextCellTemplate == null)
            {
                throw new InvalidOperationException("DataGridViewColumn: CellTemplate required");
            }
            // The property is looked up on the template's runtime type by name, and the boxed
            // result is unboxed to T; T must match the property's declared type.
            return (T)GEditBoxTextCellTemplate.GetType().GetProperty(property).GetValue(GEditBoxTextCellTemplate);
        }

        private void SetProperty<T>(T value, [CallerMemberName] string property = null)
        {
            // The template is written first because the grid builds the cells for new rows by
            // cloning the template, and the cell's Clone copies most of these settings.
            GEditBoxTextCellTemplate.GetType().GetProperty(property).SetValue(GEditBoxTextCellTemplate, value);

            // A column with no grid yet has only its template to update.
            if (DataGridView != null)
            {
                var rows = DataGridView.Rows;
                int rowCount = rows.Count;
                // rows.Count also includes the new-row placeholder when users can add rows, so its
                // cell is updated too.
                for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    // SharedRow gets each row without unsharing it. A cell taken from a shared row
                    // can belong to many rows at once, so one write can reach all of them.
                    var cell = rows.SharedRow(rowIndex).Cells[Index] as DataGridViewGEditBoxButtonCell;
                    // Rows whose cell at this index is of another type are skipped and keep their
                    // own settings.
                    if (cell != null)
                    {
                        cell.GetType().GetProperty(property).SetValue(cell, value);
                    }
                }
            }
        }
        #endregion
    }
}
