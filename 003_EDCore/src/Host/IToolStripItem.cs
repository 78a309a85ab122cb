using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// An item a module adds to the desktop's tool bar.
    /// </summary>
    public interface IToolStripItem
    {
        /// <summary>
        /// The tool strip item to add
        /// </summary>
        ToolStripItem GetItem();
    }
}
