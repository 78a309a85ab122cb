namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations of student changes.
    /// </summary>
    public static class StudentChangingEnum
    {
        /// <summary>
        /// What happened to the student
        /// </summary>
        public enum StudentChangedAction
        {
            StudentChanged,
            StudentAdded,
            StudentDataChanged,
            StudentClosed
        }
    }
}
