using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Contains the event information for a coordinate request
    /// </summary>
    public class CoordinateEventArgs : EventArgs
    {
        /// <summary>
        /// The identifier code of the caller
        /// </summary>
        public string SourceIdentifierCode { get; set; }

        /// <summary>
        /// The identifier code of the context
        /// </summary>
        public string DestinationIdentifierCode { get; set; }

        /// <summary>
        /// The message of the caller.
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// A bool if the caller is handled the command
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Object holding a message.
        /// </summary>
        public object Data { get; set; }
    }
}
