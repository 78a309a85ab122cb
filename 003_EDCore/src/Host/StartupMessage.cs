namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A message shown on the desktop at start, with the actions the user can take.
    /// </summary>
    public class StartupMessage : DesktopItem
    {
        /// <summary>
        /// How serious a message is
        /// </summary>
        public enum MessageSeverity
        {
            Information,
            Warning,
            Critical
        }

        /// <summary>
        /// Creates an empty message, filled when read back from the desktop settings
        /// </summary>
        public StartupMessage()
        {
        }

        /// <summary>
        /// Creates a message
        /// </summary>
        /// <param name="severity">How serious it is</param>
        /// <param name="name">Text of the message</param>
        /// <param name="detail">Detail shown beside it</param>
        /// <param name="id">Identifier of the message</param>
        /// <param name="module">Module giving it</param>
        public StartupMessage(MessageSeverity severity, string name, string detail, string id, string module)
            : base(TaskEnum.TaskType.Message, id, module, name)
        {
            Severity = severity;
            Detail = detail;
        }

        /// <summary>
        /// How serious the message is
        /// </summary>
        public MessageSeverity Severity { get; private set; }

        /// <summary>
        /// Detail shown beside the message
        /// </summary>
        public string Detail { get; private set; }
    }
}
