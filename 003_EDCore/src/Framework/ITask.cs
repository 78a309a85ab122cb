namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A task shown on the desktop.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Identifier of the task
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Module the task belongs to
        /// </summary>
        string Module { get; }

        /// <summary>
        /// Kind of task
        /// </summary>
        TaskEnum.TaskType TypeOfTask { get; }

        /// <summary>
        /// Name shown for the task
        /// </summary>
        string Name { get; set; }
    }
}
