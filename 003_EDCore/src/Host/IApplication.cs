using System;
using System.ComponentModel;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The desktop that hosts the modules.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// Emitted once the modules are loaded, before the desktop shows
        /// </summary>
        event EventHandler<CancelEventArgs> Loading;

        /// <summary>
        /// Emitted for a coordination request a module sends to another
        /// </summary>
        event EventHandler<CoordinateEventArgs> Coordinate;

        /// <summary>
        /// Emitted before the open student changes; a module cancels to keep it
        /// </summary>
        event EventHandler<StudentChangingEventArgs> StudentChanging;

        /// <summary>
        /// Emitted after the open student changed
        /// </summary>
        event EventHandler<StudentChangedEventArgs> StudentChanged;

        /// <summary>
        /// What the desktop shows
        /// </summary>
        ApplicationEnum.DisplayMode GetDisplayMode();

        /// <summary>
        /// Changes what the desktop shows
        /// </summary>
        void SetDisplayMode(ApplicationEnum.DisplayMode mode);

        /// <summary>
        /// Sets the caption of the main window
        /// </summary>
        void SetCaption(string caption);

        /// <summary>
        /// Shows a message in the status bar for some seconds; -1 keeps it
        /// </summary>
        void SetStatusMessage(string message, int seconds);

        /// <summary>
        /// Shows a report written as PDF
        /// </summary>
        void PrintPreview(string pdffile);

        /// <summary>
        /// Opens, adds, refreshes or closes the student: asks the modules through StudentChanging, then tells them through StudentChanged
        /// </summary>
        /// <param name="student">The student, null to close the open one</param>
        /// <param name="operation">What happens to the student</param>
        /// <returns>False if a module kept the open student</returns>
        bool SetStudent(IStudent student, StudentChangingEnum.StudentChangedAction operation);

        /// <summary>
        /// Shows the about box
        /// </summary>
        void About();
    }
}
