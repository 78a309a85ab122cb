/*
 * Adds a File Management item under the Tools menu, whose texts come from the data dictionary;
 * clicking it shows FrmFileManagement as a modal dialog, and when the dialog closes the current
 * user's startup messages are refreshed.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// Tools | File Management: edits the folders of tbl_A_Filenames.
    /// </summary>
    public class FileManagementMenuItem : IMenuItem
    {
        public bool IsSeperator
        {
            get { return false; }
        }

        public string[] MenuPath
        {
            get { return new string[] { ApplicationObjects.DataDictionary.GetText("*.L.TOOLSMENU"), ApplicationObjects.DataDictionary.GetText("B.L.FileManagementMenu[...]") }; }
        }

        public void Initialize(ToolStripMenuItem menuitem)
        {
            // The tooltip and the accessible description share one text.
            menuitem.Click += this.FileManagement_Click;
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("B.L.FileManagementMenu(2)");
        }

        /// <summary>
        /// After the dialog closes, the startup messages section of the desktop is refreshed, if
        /// the principal has desktop settings.
        /// </summary>
        private void FileManagement_Click(object sender, EventArgs e)
        {
            using (FrmFileManagement frm = new FrmFileManagement())
            {
                frm.ShowDialog();
            }

            (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.Preferences?.DesktopSettings?.OnRefreshData(DesktopEnum.Section.StartupMessages);
        }
    }
}
