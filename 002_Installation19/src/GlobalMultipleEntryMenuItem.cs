using System;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Entry;

namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// The menu item Process > Multiple Entry > Global: opens the global multiple entry.
    /// </summary>
    public class GlobalMultipleEntryMenuItem : IMenuItem
    {
        #region IMenuItem Members

        /// <summary>
        /// Gets a value indicating whether the item is a separator: it is not.
        /// </summary>
        public bool IsSeperator
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the path of the item: Process, Multiple Entry, Global.
        /// </summary>
        public string[] MenuPath
        {
            get
            {
                // A new array is built on each read from the current texts.
                return new string[]
                        {
                            ApplicationObjects.DataDictionary.GetText("*.L.PROCESSMENU"),
                            ApplicationObjects.DataDictionary.GetText("*.L.MULTIPLEENTRYMENU[...]"),
                            ApplicationObjects.DataDictionary.GetText("*.L.MultipleEntryGLOBALMENU")
                        };
            }
        }

        /// <summary>
        /// Hooks the menu item.
        /// </summary>
        /// <param name="menuitem">The menu item.</param>
        public void Initialize(ToolStripMenuItem menuitem)
        {
            menuitem.Click += this.DisplayMultipleEntry;

            // The tooltip and the accessible description share one text.
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("*.L.MultipleEntryGLOBALMENU(2)");
        }

        private void DisplayMultipleEntry(object sender, EventArgs e)
        {
            // Each opening gets a new GlobalMultipleEntry. The window is disposed when the dialog
            // closes.
            using (FrmMultipleEntry frm = new FrmMultipleEntry(new GlobalMultipleEntry()))
            {
                frm.ShowDialog();
            }
        }

        #endregion
    }
}
