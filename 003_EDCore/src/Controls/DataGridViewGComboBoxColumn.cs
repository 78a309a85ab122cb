namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// A grid column of <see cref="DataGridViewGComboBoxCell"/> cells.
    /// </summary>
    public class DataGridViewGComboBoxColumn : DataGridViewComboBoxColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewGComboBoxColumn"/> class.
        /// </summary>
        public DataGridViewGComboBoxColumn()
        {
            this.CellTemplate = new DataGridViewGComboBoxCell();
        }

        /// <summary>
        /// Gets or sets the property of the list items shown as their tool tip.
        /// </summary>
        public string ToolTipMember
        {
            get { return this.GetProperty<string>(); }
            set { this.SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cells are marked as required.
        /// </summary>
        public bool Required
        {
            get { return this.GetProperty<bool>(); }
            set { this.SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cells are marked as changed.
        /// </summary>
        public bool Changed
        {
            get { return this.GetProperty<bool>(); }
            set { this.SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the background color of required cells.
        /// </summary>
        public Color RequiredColor
        {
            get { return this.GetProperty<Color>(); }
            set { this.SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets the background color of changed cells.
        /// </summary>
        public Color ChangedColor
        {
            get { return this.GetProperty<Color>(); }
            set { this.SetProperty(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cells without a data source offer Y and N.
        /// </summary>
        [DefaultValue(false)]
        public bool IsYesNo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether cells without a data source offer the numbers from <see cref="Min"/> to <see cref="Max"/>.
        /// </summary>
        [DefaultValue(false)]
        public bool IsIncremental { get; set; }

        /// <summary>
        /// Gets or sets the first number offered.
        /// </summary>
        [DefaultValue(0)]
        public int Min { get; set; }

        /// <summary>
        /// Gets or sets the last number offered.
        /// </summary>
        [DefaultValue(0)]
        public int Max { get; set; }

        /// <summary>
        /// Gets or sets the step between the numbers offered.
        /// </summary>
        [DefaultValue(0)]
        public int Increment { get; set; }

        /// <summary>
        /// Gets or sets the width the numbers are padded to.
        /// </summary>
        [DefaultValue(0)]
        public int Pad { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether numbers are padded with zeros.
        /// </summary>
        [DefaultValue(false)]
        public bool Zero { get; set; }

        /// <summary>
        /// Clones the column with its settings.
        /// </summary>
        /// <returns>The copy.</returns>
        public override object Clone()
        {
            var column = (DataGridViewGComboBoxColumn)base.Clone();
            column.CellTemplate = (DataGridViewCell)this.CellTemplate.Clone();
            column.IsYesNo = this.IsYesNo;
            column.IsIncremental = this.IsIncremental;
            column.Min = this.Min;
            column.Max = this.Max;
            column.Increment = this.Increment;
            column.Pad = this.Pad;
            column.Zero = this.Zero;
            return column;
        }

        /// <summary>
        /// Gives the list options of the column to the combo box editing one of its cells.
        /// </summary>
        /// <param name="combo">The editing combo box.</param>
        internal void ApplyListOptions(GComboBox combo)
        {
            combo.Min = this.Min;
            combo.Max = this.Max;
            combo.Increment = this.Increment;
            combo.Pad = this.Pad;
            combo.Zero = this.Zero;
            combo.IsIncremental = this.IsIncremental;
            combo.IsYesNo = this.IsYesNo;
        }

        private T GetProperty<T>([CallerMemberName] string property = null)
        {
            if (this.CellTemplate == null)
            {
                throw new InvalidOperationException("DataGridViewColumn: CellTemplate required");
            }

            return (T)typeof(DataGridViewGComboBoxCell).GetProperty(property).GetValue(this.CellTemplate);
        }

        private void SetProperty<T>(T value, [CallerMemberName] string property = null)
        {
            var info = typeof(DataGridViewGComboBoxCell).GetProperty(property);
            info.SetValue(this.CellTemplate, value);

            if (this.DataGridView != null)
            {
                for (int i = 0; i < this.DataGridView.Rows.Count; i++)
                {
                    if (this.DataGridView.Rows.SharedRow(i).Cells[this.Index] is DataGridViewGComboBoxCell cell)
                    {
                        info.SetValue(cell, value);
                    }
                }
            }
        }
    }
}
