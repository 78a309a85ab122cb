/*
 * Adds a Tools browse menu entry that opens the packaging browse form as a modal dialog on each
 * click and disposes it when the dialog closes. The entry is never a separator and uses one
 * localized text for both the tooltip and the accessible description.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    internal class PackagingBrowse : IMenuItem
    {
        public bool IsSeperator
        {
            get { return false; }
        }
        
        public string[] MenuPath
        {
            get
            {
                return new string[] { 
                    ApplicationObjects.DataDictionary.GetText("*.L.TOOLSMENU"),
                    ApplicationObjects.DataDictionary.GetText("*.L.TOOLSBROWSEMENU"),
                    ApplicationObjects.DataDictionary.GetText("*.L.BROWSEPACKAGINGMENU")
                };
            }
        }

        public void Initialize(System.Windows.Forms.ToolStripMenuItem menuitem)
        {
            menuitem.Click += DisplayBrowse;
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEPACKAGINGMENU(2)");
        }

        private void DisplayBrowse(object sender, EventArgs e)
        {
            // A new form on each click means no browse state survives between openings.
            using (FrmPackagingBrowse frmBrowse = new FrmPackagingBrowse())
            {
                frmBrowse.ShowDialog();
            }
        }
    }
}
