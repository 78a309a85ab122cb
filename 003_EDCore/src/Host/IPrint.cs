using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A visual component that prints reports and may ask for selection criteria.
    /// </summary>
    public interface IPrint : IVisualComponent, IDisposable
    {
        /// <summary>
        /// Emitted when the selection criteria button is enabled or disabled
        /// </summary>
        event EventHandler<SelectionCritieraEnableEventArgs> EnableSelectionCriteria;

        /// <summary>
        /// Shows the selection criteria of the current report
        /// </summary>
        void ShowSelectionCritiera();
    }
}
