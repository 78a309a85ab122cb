namespace DradaVia.ED.Gov
{
    using System.ComponentModel;

    /// <summary>
    /// Arguments of the <see cref="GDBControl.Moving"/> event: the move to another record can be cancelled.
    /// </summary>
    public class DBCtrlMovingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DBCtrlMovingEventArgs"/> class.
        /// </summary>
        /// <param name="newRecord">The position of the record about to become current.</param>
        public DBCtrlMovingEventArgs(int newRecord)
        {
            this.NewRecord = newRecord;
        }

        /// <summary>
        /// Gets the position of the record about to become current.
        /// </summary>
        public int NewRecord { get; }
    }
}
