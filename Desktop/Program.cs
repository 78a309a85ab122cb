/*
 * Reads the settings path, starts the desktop from it and exits with 1 if that start gives null.
 * Otherwise it logs UI-thread exceptions, builds the main form over the startup object, runs it
 * only when loading succeeds, and disposes both.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Desktop
{
    /// <summary>
    /// Starts the financial aid desktop.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point: the settings file may be given as the first argument
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Without an argument, Settings.xml next to the executable is used.
            string settings = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml");
            DesktopStartup startup = DesktopStartup.Start(settings);
            if (startup == null)
            {
                return 1;
            }

            Application.ThreadException += (s, e) => ApplicationObjects.Logger.LogException(e.Exception, false, ExceptionLoggingEnum.ExceptionType.Application);
            using (startup)
            using (MainForm form = new MainForm(startup))
            {
                if (startup.Load(form))
                {
                    Application.Run(form);
                }
            }

            // Also 0 when Load refuses the form, so only a failed Start gives a nonzero exit code.
            return 0;
        }
    }
}
