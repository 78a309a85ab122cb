using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// An item a module adds to the desktop's menu bar.
    /// </summary>
    public interface IMenuItem
    {
        /// <summary>
        /// True if the item is a separator
        /// </summary>
        bool IsSeperator { get; }

        /// <summary>
        /// Captions from the top menu down to the item; "-" for a separator
        /// </summary>
        string[] MenuPath { get; }

        /// <summary>
        /// Sets up the menu item the desktop created for this item
        /// </summary>
        void Initialize(ToolStripMenuItem menuitem);
    }
}
