using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Searches of the items of menus and tool bars.
    /// </summary>
    internal static class ToolStripExtensions
    {
        /// <summary>
        /// Finds the items of a collection and of the drop-downs of its items, at any depth, by name (ignoring case)
        /// </summary>
        /// <param name="items">The items searched</param>
        /// <param name="key">Name of the items</param>
        /// <returns>The items of that name, in menu order</returns>
        public static ToolStripItem[] FindItems(this ToolStripItemCollection items, string key)
        {
            List<ToolStripItem> found = new List<ToolStripItem>();
            foreach (ToolStripItem item in items)
            {
                if (string.Equals(item.Name, key, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(item);
                }

                if (item is ToolStripDropDownItem dropdown)
                {
                    found.AddRange(dropdown.DropDownItems.FindItems(key));
                }
            }

            return found.ToArray();
        }
    }
}
