using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Tells the modules the open student changed.
    /// </summary>
    public class StudentChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event information
        /// </summary>
        public StudentChangedEventArgs(IStudent student, StudentChangingEnum.StudentChangedAction operation)
        {
            Student = student;
            Operation = operation;
        }

        /// <summary>
        /// The student now open, null when none is
        /// </summary>
        public IStudent Student { get; private set; }

        /// <summary>
        /// What happened
        /// </summary>
        public StudentChangingEnum.StudentChangedAction Operation { get; private set; }
    }
}
