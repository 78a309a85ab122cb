/*
 * Supplies one menu entry whose three-level path is read from the data dictionary on every get of
 * MenuPath. Initialize wires the click and tooltip onto the menu item the host creates. Each click
 * opens the add-documents form as a modal dialog and disposes it once the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    class AddDocumentsPackagingMenuItem : IMenuItem
    {
        public AddDocumentsPackagingMenuItem()
        { }
        public bool IsSeperator { get { return false; } }
        public string[] MenuPath
        {
            get
            {
                return new string[] {
                    ApplicationObjects.DataDictionary.GetText("*.L.PROCESSMENU"),
                    ApplicationObjects.DataDictionary.GetText("*.L.ADDDOCUMENTS[...]"),
                    ApplicationObjects.DataDictionary.GetText("P.L.PackagingAddDocuments")
                };
            }
        }

        public void Initialize(ToolStripMenuItem menuitem)
        {
            menuitem.Click += AddDocuments;
            // The same localized text serves as both the tooltip and the accessibility
            // description.
            menuitem.ToolTipText = menuitem.AccessibleDescription =
                ApplicationObjects.DataDictionary.GetText("P.L.PackagingAddDocuments(2)");
        }

        private void AddDocuments(object sender, EventArgs e)
        {
            using ( var newform = new FrmAddDocumentsPackaging() )
                ((Form)newform).ShowDialog();
        }
    }
}
