using System;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Shows a wait or progress window on a thread of its own, so that it keeps painting and answering while the
    /// calling thread works; progress reports and messages are passed to that thread.
    /// </summary>
    /// <typeparam name="T">The type of the window.</typeparam>
    public static class WaitController<T>
        where T : Form
    {
        /// <summary>
        /// The class is static and generic, so each window type T has its own lock, window and
        /// thread.
        /// </summary>
        private static readonly object Sync = new object();
        private static T form;
        private static Thread thread;
        private static DateTime shownAt;

        /// <summary>
        /// Gets or sets the number of seconds the window stays up at least once shown.
        /// </summary>
        public static int MinimumWait { get; set; }

        /// <summary>
        /// Gets the progress that reports to the window's thread, or null when no window is shown.
        /// </summary>
        public static IProgress<ProgressEventArgs> Progress { get; private set; }

        /// <summary>
        /// Shows a window on its own thread, closing any window shown before.
        /// </summary>
        /// <param name="waitForm">The window; its handle must not have been created yet.</param>
        public static void ShowWaitScreen(T waitForm)
        {
            // Only one window per T is shown. The previous one is closed and its thread ended
            // first.
            CloseForm();

            // The event is set on Shown, or on FormClosed if the window closes without showing, so
            // the wait below always ends.
            var ready = new ManualResetEventSlim();

            lock (Sync)
            {
                form = waitForm;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Shown += (s, e) => ready.Set();
                form.FormClosed += (s, e) => ready.Set();
                thread = new Thread(() =>
                {
                    // The context must be set before Progress is created, because Progress<T>
                    // captures the current context. That is what makes reports run on the window's
                    // thread.
                    SynchronizationContext.SetSynchronizationContext(new FormSynchronizationContext(waitForm));
                    // Progress is assigned before ShowDialog, so it is set by the time Shown
                    // releases the caller.
                    Progress = new Progress<ProgressEventArgs>();
                    // Mono raises Application.ApplicationExit when the message loop of any thread ends (Application.Run);
                    // a modal loop doesn't. The window is disposed once closed, as under Application.Run.
                    waitForm.ShowDialog();
                    waitForm.Dispose();
                });
                // A background thread does not keep the process alive while a window is up.
                thread.IsBackground = true;
                // Windows Forms windows need an STA thread, and the apartment must be set before
                // Start.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

            ready.Wait();
            // The time is taken once the window is up, so MinimumWait counts from when it showed.
            shownAt = DateTime.Now;
        }

        /// <summary>
        /// Closes the window, after <see cref="MinimumWait"/> seconds from showing it, and waits for its thread to end.
        /// </summary>
        public static void CloseForm()
        {
            T closing;
            Thread closingThread;

            lock (Sync)
            {
                // Taking and clearing the fields under the lock means only one caller gets the
                // window to close.
                closing = form;
                closingThread = thread;
                form = null;
                thread = null;
            }

            if (closing == null)
            {
                return;
            }

            // For example, with MinimumWait 3 and the window shown 1 second ago, the caller sleeps
            // 2 seconds. With MinimumWait 0 it doesn't sleep.
            TimeSpan remaining = shownAt.AddSeconds(MinimumWait) - DateTime.Now;

            if (remaining > TimeSpan.Zero)
            {
                Thread.Sleep(remaining);
            }

            try
            {
                if (!closing.IsDisposed && closing.IsHandleCreated)
                {
                    // Close must run on the window's thread. Closing ends ShowDialog, and then the
                    // thread disposes the window and ends.
                    closing.BeginInvoke(new Action(closing.Close));
                }
            }
            catch (ObjectDisposedException)
            {
                // The window closed itself meanwhile.
            }

            // Join returns once the window thread has disposed the window and ended.
            closingThread?.Join();
            Progress = null;
            // MinimumWait is reset so each showing sets its own minimum.
            MinimumWait = 0;
        }

        /// <summary>
        /// Tells whether a window is shown.
        /// </summary>
        /// <returns>True while the window is up.</returns>
        public static bool IsDisplayed()
        {
            // form is read once, because another thread may clear it at any time.
            T current = form;
            return current != null && !current.IsDisposed && thread != null && thread.IsAlive;
        }

        /// <summary>
        /// Returns the window shown, or null.
        /// </summary>
        /// <returns>The window.</returns>
        public static T GetForm()
        {
            return form;
        }

        /// <summary>
        /// Shows a message over the window, on its thread; over no window when none is shown.
        /// </summary>
        /// <param name="message">The text, or the data dictionary item of the message when translated.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="translate">True if the message is a data dictionary item.</param>
        /// <returns>The button the user pressed.</returns>
        public static DialogResult MessageBox(string message, MessageBoxButtons buttons, MessageBoxIcon icon, bool translate)
        {
            T owner = form;
            // A translated message goes through the data dictionary's box, which is given no
            // owner. Otherwise the box is owned by the window, or by none when owner is null.
            Func<DialogResult> show = () => translate && ApplicationObjects.DataDictionary != null
                ? ApplicationObjects.DataDictionary.MessageBox(message, buttons, icon, true)
                : System.Windows.Forms.MessageBox.Show(owner, message, Application.ProductName, buttons, icon);

            if (owner != null && IsDisplayed())
            {
                // Invoke runs the box on the window's thread and blocks the caller until a button
                // is pressed.
                return (DialogResult)owner.Invoke(show);
            }

            return show();
        }

        /// <summary>
        /// Passes work to the thread of the window, through the window itself.
        /// </summary>
        private sealed class FormSynchronizationContext : SynchronizationContext
        {
            private readonly Control control;

            public FormSynchronizationContext(Control control)
            {
                this.control = control;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    // Work posted before the handle exists or after the window is disposed is
                    // dropped.
                    if (!this.control.IsDisposed && this.control.IsHandleCreated)
                    {
                        this.control.BeginInvoke(d, state);
                    }
                }
                catch (InvalidOperationException)
                {
                    // The window is closing: the work is no longer wanted.
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                // Send blocks until the callback has run on the window's thread.
                this.control.Invoke(d, state);
            }

            public override SynchronizationContext CreateCopy()
            {
                return new FormSynchronizationContext(this.control);
            }
        }
    }
}
