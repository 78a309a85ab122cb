using System;
using System.Collections.Generic;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Asks the modules for the items of a desktop section.
    /// </summary>
    public class DesktopDataNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the request for a section
        /// </summary>
        public DesktopDataNeededEventArgs(DesktopEnum.Section section)
        {
            DesktopSection = section;
        }

        /// <summary>
        /// The section asked for
        /// </summary>
        public DesktopEnum.Section DesktopSection { get; private set; }

        /// <summary>
        /// The items the modules give
        /// </summary>
        public List<DesktopItem> Data { get; } = new List<DesktopItem>();
    }
}
