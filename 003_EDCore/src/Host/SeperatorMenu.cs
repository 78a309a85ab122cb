using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A separator in a menu; its path ends with "-".
    /// </summary>
    public class SeperatorMenu : IMenuItem
    {
        /// <summary>
        /// Always a separator
        /// </summary>
        public bool IsSeperator
        {
            get { return true; }
        }

        /// <summary>
        /// Captions of the menus down to the separator
        /// </summary>
        public string[] MenuPath { get; set; }

        /// <summary>
        /// A separator has nothing to set up
        /// </summary>
        public void Initialize(ToolStripMenuItem menuitem)
        {
        }
    }
}
