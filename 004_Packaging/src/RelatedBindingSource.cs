using System;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Binding source of the rows related to the current row of a parent binding source through a data relation.
    /// It follows the parent's current row itself, so the rows stay typed and navigable below an empty parent list
    /// (Mono's BindingSource bound to a parent source and a relation name loses the relation there).
    /// </summary>
    internal class RelatedBindingSource : BindingSource
    {
        private readonly BindingSource parent;
        private readonly string relation;
        private DataRowView parentRow;
        private string parentKey;

        /// <summary>
        /// Creates the source of the rows related to the parent's current row
        /// </summary>
        /// <param name="parent">The parent binding source, listing DataRowViews</param>
        /// <param name="relation">Name of the data relation from the parent's table</param>
        public RelatedBindingSource(BindingSource parent, string relation)
        {
            this.parent = parent;
            this.relation = relation;
            // CurrentChanged covers moving to another row. ListChanged covers edits to the key
            // values of the same row.
            this.parent.CurrentChanged += (sender, e) => this.Follow(false);
            this.parent.ListChanged += (sender, e) => this.Follow(false);
            // Forcing the first pass sets a DataSource even when there is no current row and the
            // stored row and key are still null.
            this.Follow(true);
        }

        /// <summary>
        /// Lists the rows related to the parent's current row; none when the parent has no current row.
        /// A child view holds the key values of its parent row when made, so it is made again when they change
        /// (e.g. the transaction number set on a new student)
        /// </summary>
        private void Follow(bool always)
        {
            DataRowView current = this.parent.Current as DataRowView;
            DataRelation related = ((DataView)this.parent.List).Table.ChildRelations[this.relation];
            // The key values are joined by tabs, for example "123" and "4" give "123\t4". This
            // lets key edits be spotted by string comparison. It is null without a current row.
            string key = current != null ? string.Join("\t", Array.ConvertAll(related.ParentColumns, column => Convert.ToString(current[column.ColumnName]))) : null;
            if (always || current != this.parentRow || key != this.parentKey)
            {
                this.parentRow = current;
                this.parentKey = key;
                DataTable child = related.ChildTable;
                // The filter "1 = 0" matches nothing but keeps the child table's columns, so bound
                // controls stay typed.
                this.DataSource = current != null ? current.CreateChildView(this.relation) : new DataView(child, "1 = 0", null, DataViewRowState.CurrentRows);
            }
        }
    }
}
