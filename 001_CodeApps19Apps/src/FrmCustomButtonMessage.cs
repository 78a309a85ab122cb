/*
 * Shows a message with one button per option and returns the text of the button pressed as
 * SelectedOption. The constructor makes the buttons in the given order, makes the button matching
 * defaultoption the accept and focused button and the one matching canceloption the cancel button.
 * OnFormClosed supplies cancelOption when no button set an answer, so closing from the title bar
 * still yields one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Message box whose buttons carry the answers given to it (e.g. Skip, Skip All, Discontinue).
    /// </summary>
    public class FrmCustomButtonMessage : Form
    {
        private readonly string cancelOption;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelMessage;
        private FlowLayoutPanel flowLayoutPanelButtons;

        /// <summary>
        /// Creates the message box
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="options">Text of each button, in order</param>
        /// <param name="defaultoption">The button Enter presses</param>
        /// <param name="canceloption">The answer when the box is closed without a button (Escape, close box)</param>
        public FrmCustomButtonMessage(string message, string[] options, string defaultoption, string canceloption)
        {
            this.cancelOption = canceloption;
            InitializeComponent();
            labelMessage.Text = message;

            foreach (string option in options)
            {
                Button button = new Button();
                button.AutoSize = true;
                button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                button.MinimumSize = new Size(80, 25);
                button.Text = option;
                button.Click += Button_Click;
                flowLayoutPanelButtons.Controls.Add(button);

                // This is an exact, case-sensitive match; if two options have the same text, the
                // last one wins, and with no match Enter has no accept button.
                if (option == defaultoption)
                {
                    AcceptButton = button;
                    ActiveControl = button;
                }

                if (option == canceloption)
                {
                    CancelButton = button;
                }
            }
        }

        /// <summary>
        /// Text of the button chosen
        /// </summary>
        public string SelectedOption { get; private set; }

        /// <summary>
        /// The box closed without a button gives the cancel answer
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // An answer from Button_Click is kept; only a close without one gets cancelOption,
            // which may itself be null.
            if (SelectedOption == null)
            {
                SelectedOption = cancelOption;
            }

            base.OnFormClosed(e);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // The button's text is the answer, so buttons with the same text cannot be told apart.
            SelectedOption = ((Button)sender).Text;
            // This is OK for every button, including the cancel one, so callers must read
            // SelectedOption rather than DialogResult.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            labelMessage = new Label();
            flowLayoutPanelButtons = new FlowLayoutPanel();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(labelMessage, 0, 0);
            tableLayoutPanel1.Controls.Add(flowLayoutPanelButtons, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new Padding(8);
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelMessage
            // 
            labelMessage.AutoSize = true;
            labelMessage.Dock = DockStyle.Fill;
            labelMessage.MaximumSize = new Size(400, 0);
            labelMessage.Name = "labelMessage";
            labelMessage.Padding = new Padding(0, 8, 0, 16);
            labelMessage.TabIndex = 0;
            // 
            // flowLayoutPanelButtons
            // 
            flowLayoutPanelButtons.Anchor = AnchorStyles.Right;
            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.TabIndex = 1;
            flowLayoutPanelButtons.WrapContents = false;
            // 
            // FrmCustomButtonMessage
            // 
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(320, 100);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmCustomButtonMessage";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
