using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Progress of a long task: one more item done, or the position and size of the whole task.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class for one more item done.
        /// </summary>
        public ProgressEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class for the position and size of the task.
        /// </summary>
        /// <param name="value">The number of items done.</param>
        /// <param name="maximum">The number of items in all.</param>
        /// <param name="showCount">True to show the count of items rather than a running animation.</param>
        public ProgressEventArgs(int value, int maximum, bool showCount = false)
        {
            Value = value;
            Maximum = maximum;
            ShowCount = showCount;
        }

        /// <summary>
        /// Gets the number of items done, or null when the report is one more item done.
        /// </summary>
        public int? Value { get; }

        /// <summary>
        /// Gets the number of items in all.
        /// </summary>
        public int Maximum { get; }

        /// <summary>
        /// Gets a value indicating whether the count of items is shown rather than a running animation.
        /// </summary>
        public bool ShowCount { get; }
    }
}
