namespace DradaVia.ED.Gov
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Finding the items of menus and tool bars by name.
    /// </summary>
    public static class ToolStripItemCollectionExtensions
    {
        /// <summary>
        /// Returns the items of the given name, and with <paramref name="searchAllChildren"/> those of the drop-downs
        /// below them, as ToolStripItemCollection.Find does on Windows (Mono's Find looks at the first level only).
        /// </summary>
        /// <param name="items">The items of a menu or tool bar.</param>
        /// <param name="key">The name of the items, in any case.</param>
        /// <param name="searchAllChildren">True to look into the drop-downs too.</param>
        /// <returns>The items found, in menu order.</returns>
        public static ToolStripItem[] FindItems(this ToolStripItemCollection items, string key, bool searchAllChildren)
        {
            List<ToolStripItem> found = new List<ToolStripItem>();
            Collect(items, key, searchAllChildren, found);
            return found.ToArray();
        }

        private static void Collect(ToolStripItemCollection items, string key, bool searchAllChildren, List<ToolStripItem> found)
        {
            foreach (ToolStripItem item in items)
            {
                if (string.Equals(item.Name, key, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(item);
                }

                ToolStripDropDownItem dropdown = item as ToolStripDropDownItem;
                if (searchAllChildren && dropdown != null && dropdown.HasDropDownItems)
                {
                    Collect(dropdown.DropDownItems, key, true, found);
                }
            }
        }
    }
}
