using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Writes the exceptions of the application to a log file and tells the user as the verbosity asks.
    /// </summary>
    public class ExceptionLogger : IExceptionLogger
    {
        /// <summary>
        /// Guards the log file
        /// </summary>
        private readonly object fileLock = new object();

        /// <summary>
        /// Creates a logger writing to the given file
        /// </summary>
        /// <param name="logfile">Path of the log file</param>
        /// <param name="level">Verbosity used when a call asks for the default one</param>
        public ExceptionLogger(string logfile, ExceptionLoggingEnum.LoggingVerbosity level = ExceptionLoggingEnum.LoggingVerbosity.Normal)
        {
            LogFile = logfile;
            Level = level;
        }

        /// <summary>
        /// Path of the log file
        /// </summary>
        public string LogFile { get; private set; }

        /// <summary>
        /// Verbosity used when a call asks for the default one
        /// </summary>
        public ExceptionLoggingEnum.LoggingVerbosity Level { get; private set; }

        /// <summary>
        /// Shows a message to the user; replaced where no one can answer a dialog
        /// </summary>
        public Action<string> ShowMessage { get; set; } = text => MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

        /// <summary>
        /// Logs an exception
        /// </summary>
        public bool LogException(Exception exception, bool EventLog = false, ExceptionLoggingEnum.ExceptionType exceptionType = ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity verbosity = ExceptionLoggingEnum.LoggingVerbosity.Default)
        {
            if (exception == null)
            {
                return false;
            }

            Write(exceptionType, exception.ToString());
            Tell(exception.Message, exceptionType, verbosity);
            return true;
        }

        /// <summary>
        /// Logs a message as an exception
        /// </summary>
        public void LogCustomException(string message, bool EventLog = false, ExceptionLoggingEnum.ExceptionType exceptionType = ExceptionLoggingEnum.ExceptionType.Error)
        {
            Write(exceptionType, message);
            Tell(message, exceptionType, ExceptionLoggingEnum.LoggingVerbosity.Default);
        }

        /// <summary>
        /// Appends an entry to the log file
        /// </summary>
        private void Write(ExceptionLoggingEnum.ExceptionType exceptionType, string text)
        {
            StringBuilder entry = new StringBuilder();
            entry.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, exceptionType, text).AppendLine();

            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LogFile)));
                File.AppendAllText(LogFile, entry.ToString());
            }
        }

        /// <summary>
        /// Shows the message unless the verbosity or the kind of exception keeps it silent
        /// </summary>
        private void Tell(string message, ExceptionLoggingEnum.ExceptionType exceptionType, ExceptionLoggingEnum.LoggingVerbosity verbosity)
        {
            if (verbosity == ExceptionLoggingEnum.LoggingVerbosity.Default)
            {
                verbosity = Level;
            }

            if (exceptionType != ExceptionLoggingEnum.ExceptionType.Silent
                && verbosity != ExceptionLoggingEnum.LoggingVerbosity.Silence
                && verbosity != ExceptionLoggingEnum.LoggingVerbosity.LOW)
            {
                ShowMessage?.Invoke(message);
            }
        }
    }
}
