using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A window asking the user to wait, counting down the seconds the wait may last at most.
    /// </summary>
    public class FrmWait : Form
    {
        private Label labelRemaining;
        private ProgressBar progressBar;
        private Timer timer;
        private int remaining;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmWait"/> class.
        /// </summary>
        public FrmWait()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the number of seconds the wait may last at most.
        /// </summary>
        public int MaxWait
        {
            get
            {
                return progressBar.Maximum;
            }

            set
            {
                // The bar needs a maximum of at least 1, so 0 or less still gives a valid bar. The
                // countdown keeps the raw value and then shows it without counting.
                progressBar.Maximum = Math.Max(value, 1);
                // Restarts the bar from empty each time the wait is set.
                progressBar.Value = 0;
                remaining = value;
                ShowRemaining();
            }
        }

        /// <summary>
        /// Starts the countdown when the window shows.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Counting starts when the window is shown, not when it is made.
            timer.Start();
        }

        /// <summary>
        /// Stops the countdown when the window closes.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Stop();
            timer.Dispose();
            base.OnFormClosed(e);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stops at 0. The window does not close itself.
            if (remaining > 0)
            {
                remaining--;
                // With MaxWait 10 and 7 seconds left, the bar stands at 3.
                progressBar.Value = Math.Min(progressBar.Maximum, progressBar.Maximum - remaining);
                ShowRemaining();
            }
        }

        private void ShowRemaining()
        {
            labelRemaining.Text = remaining.ToString(CultureInfo.CurrentCulture);
        }

        private void InitializeComponent()
        {
            labelRemaining = new Label();
            progressBar = new ProgressBar();
            timer = new Timer();
            SuspendLayout();
            // 
            // labelRemaining
            // 
            labelRemaining.Dock = DockStyle.Top;
            labelRemaining.Height = 30;
            labelRemaining.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            progressBar.Dock = DockStyle.Top;
            progressBar.Height = 22;
            progressBar.Style = ProgressBarStyle.Continuous;
            // 
            // timer
            // 
            timer.Interval = 1000;
            timer.Tick += Timer_Tick;
            // 
            // FrmWait
            // 
            ClientSize = new Size(320, 64);
            ControlBox = false;
            Controls.Add(progressBar);
            Controls.Add(labelRemaining);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Padding = new Padding(8, 4, 8, 4);
            ShowIcon = false;
            ShowInTaskbar = false;
            TopMost = true;
            UseWaitCursor = true;
            ResumeLayout(false);
        }
    }
}
