using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Event information for an item a process worker has finished with.
    /// </summary>
    /// <typeparam name="T">Type of the item processed</typeparam>
    public class ProcessWorkerItemEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The item processed
        /// </summary>
        public T Item { get; set; }

        /// <summary>
        /// True if the worker processed the item successfully
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// ID of the worker the item goes to next, -1 for the next worker in order
        /// </summary>
        public int RouteTo { get; set; } = -1;
    }
}
