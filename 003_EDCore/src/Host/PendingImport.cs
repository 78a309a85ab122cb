using System;
using System.Drawing;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A file waiting on the desktop to be imported.
    /// </summary>
    public class PendingImport : DesktopItem
    {
        /// <summary>
        /// Creates an empty item, filled when read back from the desktop settings
        /// </summary>
        public PendingImport()
        {
        }

        /// <summary>
        /// Creates a pending import
        /// </summary>
        /// <param name="filename">File waiting, empty when the data waits in the database</param>
        /// <param name="id">Identifier of the item</param>
        /// <param name="name">Name of the import</param>
        /// <param name="module">Module importing it</param>
        /// <param name="icon">Icon shown, null for the default</param>
        /// <param name="created">When the file was made</param>
        public PendingImport(string filename, string id, string name, string module, Image icon, DateTime created)
            : base(TaskEnum.TaskType.Import, id, module, name)
        {
            Filename = filename;
            Icon = icon;
            Created = created;
        }

        /// <summary>
        /// File waiting
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// Icon shown
        /// </summary>
        public Image Icon { get; private set; }

        /// <summary>
        /// When the file was made
        /// </summary>
        public DateTime Created { get; private set; }
    }
}
