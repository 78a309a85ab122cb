using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DradaVia.ED.Gov.Desktop;
using Xunit;

// The tests share the started program, its databases and ApplicationObjects: one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DradaVia.ED.Gov.Tests
{
    /// <summary>
    /// Starts the program once for the tests, as Main does, on databases created in a folder of its own.
    /// Dialogs the program would show are answered from Answers and recorded in Messages.
    /// </summary>
    public static class TestProgram
    {
        /// <summary>
        /// Lazy runs Start only once for the whole test run, even when first used from several
        /// threads.
        /// </summary>
        private static readonly Lazy<DesktopStartup> StartupInstance = new Lazy<DesktopStartup>(Start);
        private static readonly Lazy<MainForm> DesktopInstance = new Lazy<MainForm>(Load);

        /// <summary>
        /// Folder of the settings, databases and output of the test run
        /// </summary>
        public static string Folder { get; } = Path.Combine(Path.GetTempPath(), "FinancialAidTests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The started program
        /// </summary>
        public static DesktopStartup Startup
        {
            get
            {
                DesktopStartup startup = StartupInstance.Value;
                // Thread.CurrentPrincipal belongs to each thread, so it is set again on every
                // access, not just on the thread that ran Start.
                System.Threading.Thread.CurrentPrincipal = startup.User;
                return startup;
            }
        }

        /// <summary>
        /// The main window, loaded with the modules but not shown
        /// </summary>
        public static MainForm Desktop => DesktopInstance.Value;

        /// <summary>
        /// Texts of the messages shown, in order
        /// </summary>
        public static List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Answers given to the next message boxes; OK/Yes when empty
        /// </summary>
        public static Queue<DialogResult> Answers { get; } = new Queue<DialogResult>();

        private static DesktopStartup Start()
        {
            Directory.CreateDirectory(Folder);
            // IOException is ignored because files in Folder may still be in use at exit.
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
            };
            // File.Copy throws when Settings.xml is missing from the test output folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml"), Path.Combine(Folder, "Settings.xml"));
            // The hooks are set after Start returns, so only messages shown later go to Answers
            // and Messages.
            DesktopStartup startup = DesktopStartup.Start(Path.Combine(Folder, "Settings.xml"));
            ((DataDictionaryManager)ApplicationObjects.DataDictionary).ShowMessage = Answer;
            ((ExceptionLogger)ApplicationObjects.Logger).ShowMessage = text => Messages.Add(text);
            return startup;
        }

        private static MainForm Load()
        {
            MainForm form = new MainForm(Startup);
            Startup.Load(form);
            return form;
        }

        private static DialogResult Answer(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Messages.Add(text);
            // Each message takes one queued answer; answers left unused carry over to the next
            // test.
            if (Answers.Count > 0)
            {
                return Answers.Dequeue();
            }

            // A YesNo box with an empty queue gets Yes, and an OK box gets OK.
            return buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
        }
    }
}
