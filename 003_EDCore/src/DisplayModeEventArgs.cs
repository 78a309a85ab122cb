using System.ComponentModel;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Event arguement with a display mode.
    /// </summary>
    public class DisplayModeEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The mode is fixed at construction, and Cancel starts false as in CancelEventArgs.
        /// </summary>
        public DisplayModeEventArgs(ApplicationEnum.DisplayMode display)
        {
            DisplayMode = display;
        }

        /// <summary>
        /// Display mode for the view screen
        /// </summary>
        public ApplicationEnum.DisplayMode DisplayMode { get; private set; }
    }
}
