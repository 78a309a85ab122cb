using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A window showing the progress of a long task, with a Cancel button when the task can be cancelled.
    /// </summary>
    public class FrmProgressBar : Form
    {
        private Label labelCount;
        private ProgressBar progressBar;
        private Button buttonCancel;
        private Progress<ProgressEventArgs> hooked;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmProgressBar"/> class.
        /// </summary>
        /// <param name="allowCancel">True to offer a Cancel button.</param>
        /// <param name="title">The caption of the window.</param>
        public FrmProgressBar(bool allowCancel, string title)
        {
            InitializeComponent();
            Text = title;
            buttonCancel.Visible = allowCancel;
        }

        /// <summary>
        /// How the bar moves.
        /// </summary>
        public enum AnimationType
        {
            /// <summary>
            /// The bar fills in blocks as items are done.
            /// </summary>
            Blocks,

            /// <summary>
            /// The bar fills smoothly as items are done.
            /// </summary>
            Continuous,

            /// <summary>
            /// The bar runs without showing how much is done.
            /// </summary>
            Marquee
        }

        /// <summary>
        /// Occurs when the user cancels the task.
        /// </summary>
        public event EventHandler Cancelled;

        /// <summary>
        /// Starts, or stops when it is the progress already followed (or null), following the reports of a progress.
        /// </summary>
        /// <param name="progress">The progress reporting to the thread of this window.</param>
        public void HookProgress(IProgress<ProgressEventArgs> progress)
        {
            if (hooked != null)
            {
                hooked.ProgressChanged -= Progress_ProgressChanged;
            }

            hooked = progress == null || ReferenceEquals(progress, hooked) ? null : progress as Progress<ProgressEventArgs>;

            if (hooked != null)
            {
                hooked.ProgressChanged += Progress_ProgressChanged;
            }
        }

        /// <summary>
        /// Sets the number of items done, the number in all and how the bar moves.
        /// </summary>
        /// <param name="value">The number of items done.</param>
        /// <param name="maximum">The number of items in all.</param>
        /// <param name="animation">How the bar moves.</param>
        public void SetProgressRange(int value, int maximum, AnimationType animation)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetProgressRange(value, maximum, animation)));
                return;
            }

            progressBar.Style = animation == AnimationType.Marquee ? ProgressBarStyle.Marquee : (animation == AnimationType.Blocks ? ProgressBarStyle.Blocks : ProgressBarStyle.Continuous);
            progressBar.Maximum = Math.Max(maximum, 1);
            progressBar.Value = Math.Min(Math.Max(value, 0), progressBar.Maximum);
            ShowCount();
        }

        private void Progress_ProgressChanged(object sender, ProgressEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (e.Value.HasValue)
            {
                SetProgressRange(e.Value.Value, e.Maximum, e.ShowCount || progressBar.Style != ProgressBarStyle.Marquee ? AnimationType.Continuous : AnimationType.Marquee);
            }
            else if (progressBar.Value < progressBar.Maximum)
            {
                progressBar.Value++;
                ShowCount();
            }
        }

        private void ShowCount()
        {
            labelCount.Text = string.Format(CultureInfo.CurrentCulture, "{0:N0} / {1:N0}", progressBar.Value, progressBar.Maximum);
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.Enabled = false;
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            labelCount = new Label();
            progressBar = new ProgressBar();
            buttonCancel = new Button();
            SuspendLayout();
            // 
            // labelCount
            // 
            labelCount.Dock = DockStyle.Top;
            labelCount.Height = 24;
            labelCount.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            progressBar.Dock = DockStyle.Top;
            progressBar.Height = 22;
            progressBar.MarqueeAnimationSpeed = 50;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom;
            buttonCancel.Location = new Point(130, 58);
            buttonCancel.Size = new Size(100, 28);
            buttonCancel.Text = ApplicationObjects.DataDictionary?.GetText("*.L.CANCELBUTTON") ?? "*.L.CANCELBUTTON";
            buttonCancel.Click += ButtonCancel_Click;
            // 
            // FrmProgressBar
            // 
            ClientSize = new Size(360, 94);
            ControlBox = false;
            Controls.Add(buttonCancel);
            Controls.Add(progressBar);
            Controls.Add(labelCount);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Padding = new Padding(8, 4, 8, 4);
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
