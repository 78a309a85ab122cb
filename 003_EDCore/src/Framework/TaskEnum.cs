namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations of the desktop tasks.
    /// </summary>
    public static class TaskEnum
    {
        /// <summary>
        /// Kind of task
        /// </summary>
        public enum TaskType
        {
            Query,
            Report,
            Import,
            Message
        }
    }
}
