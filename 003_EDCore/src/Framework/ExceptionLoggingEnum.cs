namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations used by the exception logger.
    /// </summary>
    public static class ExceptionLoggingEnum
    {
        /// <summary>
        /// Kind of exception being logged
        /// </summary>
        public enum ExceptionType
        {
            Error,
            Application,
            Database,
            DatabaseException,
            Failure,
            FROMEXTMODULE,
            Memory,
            NotRecoverable,
            PackageQueryDisplay,
            Silent
        }

        /// <summary>
        /// How much of the exception is shown and logged
        /// </summary>
        public enum LoggingVerbosity
        {
            Default,
            Silence,
            LOW,
            Basic,
            Normal,
            Select
        }
    }
}
