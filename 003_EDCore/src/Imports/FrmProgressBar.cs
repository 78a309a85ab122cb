using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Shows the progress of a long running job, lets the user cancel it, and shows its results at the end.
    /// </summary>
    public class FrmProgressBar : Form
    {
        private Progress<ProgressEventArgs> hookedProgress;
        private bool showCount;
        private bool resultsShown;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelTitle;
        private ProgressBar progressBar1;
        private Label labelCount;
        private TextBox textBoxResults;
        private Button buttonCancel;

        /// <summary>
        /// Creates the form
        /// </summary>
        /// <param name="allowcancel">True to offer the Cancel button</param>
        /// <param name="title">Name of the job</param>
        public FrmProgressBar(bool allowcancel, string title)
        {
            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
            Text = title;
            labelTitle.Text = title;
            buttonCancel.Visible = allowcancel;
        }

        /// <summary>
        /// How the bar moves
        /// </summary>
        public enum AnimationType
        {
            /// <summary>
            /// The bar fills as steps are done
            /// </summary>
            Blocks,

            /// <summary>
            /// The bar scrolls, for a job of unknown length
            /// </summary>
            Marquee
        }

        /// <summary>
        /// Emitted when the user cancels the job
        /// </summary>
        public event EventHandler Cancelled;

        /// <summary>
        /// Steps in all
        /// </summary>
        public int Maximum
        {
            get
            {
                return progressBar1.Maximum;
            }
        }

        /// <summary>
        /// Name of the job, shown in the caption and above the bar
        /// </summary>
        public string Title
        {
            get
            {
                return labelTitle.Text;
            }

            set
            {
                Text = value;
                labelTitle.Text = value;
            }
        }

        /// <summary>
        /// Follows the reports of a progress, or stops following it when it is the one followed
        /// </summary>
        /// <param name="progress">The progress; a Progress&lt;ProgressEventArgs&gt;</param>
        public void HookProgress(IProgress<ProgressEventArgs> progress)
        {
            Progress<ProgressEventArgs> followed = hookedProgress;
            if (followed != null)
            {
                followed.ProgressChanged -= Progress_ProgressChanged;
                hookedProgress = null;
            }

            if (progress is Progress<ProgressEventArgs> reports && reports != followed)
            {
                reports.ProgressChanged += Progress_ProgressChanged;
                hookedProgress = reports;
            }
        }

        /// <summary>
        /// Sets the position and range of the bar
        /// </summary>
        /// <param name="value">Steps done</param>
        /// <param name="maximum">Steps in all</param>
        /// <param name="animation">How the bar moves</param>
        public void SetProgressRange(int value, int maximum, AnimationType animation = AnimationType.Blocks)
        {
            progressBar1.Style = animation == AnimationType.Marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            progressBar1.Maximum = Math.Max(maximum, 0);
            Update(value);
        }

        /// <summary>
        /// Moves the bar
        /// </summary>
        /// <param name="value">Steps done</param>
        public void Update(int value)
        {
            progressBar1.Value = Math.Max(progressBar1.Minimum, Math.Min(value, progressBar1.Maximum));
            labelCount.Text = showCount ? string.Format("{0} / {1}", progressBar1.Value, progressBar1.Maximum) : string.Empty;
        }

        /// <summary>
        /// Shows the results of the job; the Cancel button then closes the form
        /// </summary>
        /// <param name="results">Results to show</param>
        public void DisplayResults(string results)
        {
            resultsShown = true;
            progressBar1.Style = ProgressBarStyle.Continuous;
            Update(progressBar1.Maximum);
            textBoxResults.Text = (results ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            textBoxResults.Visible = true;
            buttonCancel.Text = ApplicationObjects.DataDictionary.GetText("*.L.OKBUTTON");
            buttonCancel.Enabled = true;
            buttonCancel.Visible = true;
            buttonCancel.Focus();
        }

        /// <summary>
        /// Releases the form
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && hookedProgress != null)
            {
                hookedProgress.ProgressChanged -= Progress_ProgressChanged;
                hookedProgress = null;
            }

            base.Dispose(disposing);
        }

        private void Progress_ProgressChanged(object sender, ProgressEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => Progress_ProgressChanged(sender, e)));
            }
            else if (e.IsStep)
            {
                Update(progressBar1.Value + 1);
            }
            else
            {
                showCount = e.ShowCount;
                SetProgressRange(e.Value, e.Maximum);
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            if (resultsShown)
            {
                Close();
            }
            else
            {
                buttonCancel.Enabled = false;
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            labelTitle = new Label();
            progressBar1 = new ProgressBar();
            labelCount = new Label();
            textBoxResults = new TextBox();
            buttonCancel = new Button();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelTitle, 0, 0);
            tableLayoutPanel1.Controls.Add(progressBar1, 0, 1);
            tableLayoutPanel1.Controls.Add(labelCount, 0, 2);
            tableLayoutPanel1.Controls.Add(textBoxResults, 0, 3);
            tableLayoutPanel1.Controls.Add(buttonCancel, 0, 4);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new Padding(8);
            tableLayoutPanel1.RowCount = 5;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelTitle
            // 
            labelTitle.AutoSize = true;
            labelTitle.Dock = DockStyle.Fill;
            labelTitle.Name = "labelTitle";
            labelTitle.TabIndex = 0;
            // 
            // progressBar1
            // 
            progressBar1.Dock = DockStyle.Fill;
            progressBar1.MinimumSize = new Size(0, 23);
            progressBar1.Name = "progressBar1";
            progressBar1.Style = ProgressBarStyle.Continuous;
            progressBar1.TabIndex = 1;
            // 
            // labelCount
            // 
            labelCount.AutoSize = true;
            labelCount.Dock = DockStyle.Fill;
            labelCount.Name = "labelCount";
            labelCount.TabIndex = 2;
            labelCount.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBoxResults
            // 
            textBoxResults.Dock = DockStyle.Fill;
            textBoxResults.Multiline = true;
            textBoxResults.Name = "textBoxResults";
            textBoxResults.ReadOnly = true;
            textBoxResults.ScrollBars = ScrollBars.Vertical;
            textBoxResults.TabIndex = 3;
            textBoxResults.Visible = false;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Right;
            buttonCancel.AutoSize = true;
            buttonCancel.MinimumSize = new Size(100, 28);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "*.L.CANCELBUTTON";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += ButtonCancel_Click;
            // 
            // FrmProgressBar
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(420, 260);
            ControlBox = false;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmProgressBar";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
