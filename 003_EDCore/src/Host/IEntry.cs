using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A student database entry tab.
    /// </summary>
    public interface IEntry : IVisualComponent
    {
        /// <summary>
        /// Position the tab prefers among the tabs
        /// </summary>
        int PreferredIndex { get; }

        /// <summary>
        /// Menu bar shown while the tab is active
        /// </summary>
        MenuStrip GetMenuBar();

        /// <summary>
        /// Tool bars shown while the tab is active
        /// </summary>
        ToolStrip[] GetToolBars();
    }
}
