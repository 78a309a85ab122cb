namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// A grid column of <see cref="DataGridViewMultiEditCell"/> cells.
    /// </summary>
    public class DataGridViewMultiEditColumn : DataGridViewColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewMultiEditColumn"/> class.
        /// </summary>
        public DataGridViewMultiEditColumn()
            : base(new DataGridViewMultiEditCell())
        {
        }

        /// <summary>
        /// Gets or sets the template of the cells; it must be a <see cref="DataGridViewMultiEditCell"/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }

            set
            {
                if (value != null && !(value is DataGridViewMultiEditCell))
                {
                    throw new InvalidCastException("DataGridView: WrongCellTemplateType, must be DataGridViewMultiEditCell");
                }

                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cells of the column are marked as changed.
        /// </summary>
        [DefaultValue(false)]
        public bool Changed
        {
            get
            {
                return (this.CellTemplate as DataGridViewMultiEditCell)?.Changed ?? false;
            }

            set
            {
                if (this.CellTemplate is DataGridViewMultiEditCell template)
                {
                    template.Changed = value;
                }

                for (int i = 0; this.DataGridView != null && i < this.DataGridView.Rows.Count; i++)
                {
                    if (this.DataGridView.Rows.SharedRow(i).Cells[this.Index] is DataGridViewMultiEditCell cell)
                    {
                        cell.Changed = value;
                    }
                }
            }
        }

        /// <summary>
        /// Clones the column with its cell template.
        /// </summary>
        /// <returns>The copy.</returns>
        public override object Clone()
        {
            var column = (DataGridViewMultiEditColumn)base.Clone();
            column.CellTemplate = (DataGridViewCell)this.CellTemplate?.Clone();
            return column;
        }
    }
}
