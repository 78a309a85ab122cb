using System.ComponentModel;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Cancelable event argument carrying a single typed value.
    /// </summary>
    /// <typeparam name="T">Type of the value carried</typeparam>
    public class SingleTypeCancelEventArgs<T> : CancelEventArgs
    {
        /// <summary>
        /// Value carried by the event
        /// </summary>
        public T Data { get; set; }
    }
}
