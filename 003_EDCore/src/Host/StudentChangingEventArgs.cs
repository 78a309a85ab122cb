using System.ComponentModel;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Asks the modules whether the open student may change; a module sets Cancel to keep it.
    /// </summary>
    public class StudentChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The student about to be opened, null when the student is closed
        /// </summary>
        public IStudent Student { get; set; }
    }
}
