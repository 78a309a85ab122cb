/*
 * Adds a three-level entry under the processing menu. Each click opens a modal multiple-entry form
 * built around a new PackagingMultipleEntry instance, and the form is disposed as soon as the
 * dialog closes.
 */
using System;

namespace DradaVia.ED.Gov.Packaging
{
    public class PackagingMultipleEntryMenuItem : IMenuItem
    {
        #region IMenuItem Members

        public bool IsSeperator
        {
            get { return false; }
        }

        public string[] MenuPath
        {
            get
            {
                return new string[] 
                        {
                            ApplicationObjects.DataDictionary.GetText("*.L.PROCESSMENU"),
                            ApplicationObjects.DataDictionary.GetText("*.L.MULTIPLEENTRYMENU[...]"),
                            ApplicationObjects.DataDictionary.GetText("*.L.MultipleEntryPACKAGINGMENU")
                        };
            }
        }

        public void Initialize(System.Windows.Forms.ToolStripMenuItem menuitem)
        {
            menuitem.Click += DisplayBrowse;
            
            // One localized text serves as both the tooltip and the accessible description, so the
            // two always match.
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("*.L.MultipleEntryPACKAGINGMENU(2)");
        }

        private void DisplayBrowse(object sender, EventArgs e)
        {
            // A fresh entry object is created on every click, so no entry state carries over from
            // one opening of the form to the next.
            using (FrmMultipleEntry frm = new FrmMultipleEntry(new Entry.PackagingMultipleEntry()))
            {
                frm.ShowDialog();
            }
        }

        #endregion
    }
}
