using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Logs the exceptions of the application.
    /// </summary>
    public interface IExceptionLogger
    {
        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="exception">The exception to log</param>
        /// <param name="EventLog">True to write it to the event log as well</param>
        /// <param name="exceptionType">Kind of exception</param>
        /// <param name="verbosity">How much is shown to the user</param>
        /// <returns>True once the exception is logged</returns>
        bool LogException(Exception exception, bool EventLog = false, ExceptionLoggingEnum.ExceptionType exceptionType = ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity verbosity = ExceptionLoggingEnum.LoggingVerbosity.Default);

        /// <summary>
        /// Logs a message as an exception
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="EventLog">True to write it to the event log as well</param>
        /// <param name="exceptionType">Kind of exception</param>
        void LogCustomException(string message, bool EventLog = false, ExceptionLoggingEnum.ExceptionType exceptionType = ExceptionLoggingEnum.ExceptionType.Error);
    }
}
