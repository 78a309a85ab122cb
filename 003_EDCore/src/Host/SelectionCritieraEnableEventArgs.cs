using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Tells whether the current report takes selection criteria.
    /// </summary>
    public class SelectionCritieraEnableEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event information
        /// </summary>
        public SelectionCritieraEnableEventArgs(bool enable)
        {
            Enable = enable;
        }

        /// <summary>
        /// True if selection criteria can be given
        /// </summary>
        public bool Enable { get; private set; }
    }
}
