/*
 * Shows a module's print component inside a dialog and takes it through activation: it is made
 * active when the dialog shows, asked to become inactive before the dialog closes, and run by
 * Print, which closes the dialog with OK when Run returns true. For an IPrint component, its
 * EnableSelectionCriteria event switches the Selection Criteria button on or off, and the button
 * opens the component's criteria. For any other component the button is hidden. Dispose unhooks
 * the event, empties the panel and disposes the component.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Dialog printing through a module's print component (an <see cref="IPrint"/>, or any visual component that runs):
    /// shows the component's screen with Print, Selection Criteria, Help and Close buttons.
    /// The dialog owns the component and releases it when it is disposed.
    /// </summary>
    public class FrmPrint : Form
    {
        private ModuleBase module;
        private IVisualComponent component;
        private Panel panelComponent;
        private Button buttonPrint;
        private Button buttonSelectionCriteria;
        private Button buttonClose;
        private Button buttonHelp;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmPrint"/> class.
        /// </summary>
        /// <param name="module">The module printing.</param>
        /// <param name="component">The print component whose screen the dialog shows.</param>
        public FrmPrint(ModuleBase module, IVisualComponent component)
        {
            // Both arguments are checked before any control is built, so a null leaves no
            // half-built dialog.
            this.module = module ?? throw new ArgumentNullException(nameof(module));
            this.component = component ?? throw new ArgumentNullException(nameof(component));

            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

            // The caption is the module name, a dash, then the translated print-menu text.
            Text = string.Format("{0} - {1}", module.Name, ApplicationObjects.DataDictionary.GetText("*.L.FILEPRINTMENU"));

            if (component is IPrint print)
            {
                // Paired with the unsubscribe in Dispose. The button starts disabled and stays so
                // until the component raises this event.
                print.EnableSelectionCriteria += Print_EnableSelectionCriteria;
            }
            else
            {
                buttonSelectionCriteria.Visible = false;
            }

            // The view fills the panel; a null view leaves the panel empty.
            UserControl view = component.GetInterface();
            if (view != null)
            {
                view.Dock = DockStyle.Fill;
                panelComponent.Controls.Add(view);
            }
        }

        /// <summary>
        /// Gets the module printing.
        /// </summary>
        public ModuleBase Module
        {
            get { return module; }
        }

        /// <summary>
        /// Makes the component active when the dialog shows.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The return value is ignored; only leaving is refused through ActiveStateChanged.
            component.ActiveStateChanged(VisualComponentEnum.ActivationState.Active);
        }

        /// <summary>
        /// Asks the component whether it may close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises FormClosing first, so the component is asked only when no
            // handler has already cancelled.
            base.OnFormClosing(e);
            if (!e.Cancel)
            {
                // A false answer keeps the dialog open.
                e.Cancel = !component.ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive);
            }
        }

        /// <summary>
        /// Releases the dialog and its component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The component is null after the first release, so a second Dispose skips this block.
            if (disposing && component != null)
            {
                if (component is IPrint print)
                {
                    print.EnableSelectionCriteria -= Print_EnableSelectionCriteria;
                }

                // The view is taken off the panel before the component is disposed.
                panelComponent.Controls.Clear();
                (component as IDisposable)?.Dispose();
                component = null;
            }
            base.Dispose(disposing);
        }

        private void Print_EnableSelectionCriteria(object sender, SelectionCritieraEnableEventArgs e)
        {
            buttonSelectionCriteria.Enabled = e.Enable;
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            // The finally block restores the cursor even when Run throws.
            Cursor = Cursors.WaitCursor;
            try
            {
                // A false result keeps the dialog open for another attempt.
                if (component.Run())
                {
                    DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Only IPrint components show this button; the cast guards the call anyway.
        /// </summary>
        private void ButtonSelectionCriteria_Click(object sender, EventArgs e)
        {
            (component as IPrint)?.ShowSelectionCritiera();
        }

        private void ShowHelp(object sender, EventArgs e)
        {
            // Both the Help button and F1 (HelpRequested) end here.
            component.DisplayHelp();
        }

        private void InitializeComponent()
        {
            panelComponent = new Panel();
            buttonPrint = new Button();
            buttonSelectionCriteria = new Button();
            buttonClose = new Button();
            buttonHelp = new Button();
            var buttons = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // panelComponent
            // 
            panelComponent.AutoScroll = true;
            panelComponent.Dock = DockStyle.Fill;
            panelComponent.Padding = new Padding(4);
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonHelp, buttonClose, buttonSelectionCriteria, buttonPrint });
            buttonPrint.MinimumSize = new Size(100, 28);
            buttonPrint.AutoSize = true;
            buttonPrint.Name = "buttonPrint";
            buttonPrint.Text = "*.L.PRINTBUTTON";
            buttonPrint.Click += ButtonPrint_Click;
            buttonSelectionCriteria.MinimumSize = new Size(100, 28);
            buttonSelectionCriteria.AutoSize = true;
            buttonSelectionCriteria.Enabled = false;
            buttonSelectionCriteria.Name = "buttonSelectionCriteria";
            buttonSelectionCriteria.Text = "*.L.SELECTIONCRITERIABUTTON[...]";
            buttonSelectionCriteria.Click += ButtonSelectionCriteria_Click;
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.MinimumSize = new Size(100, 28);
            buttonClose.AutoSize = true;
            buttonClose.Name = "buttonClose";
            buttonClose.Text = "*.L.CloseButton";
            buttonHelp.MinimumSize = new Size(100, 28);
            buttonHelp.AutoSize = true;
            buttonHelp.Name = "buttonHelp";
            buttonHelp.Text = "*.L.HELPBUTTON";
            buttonHelp.Click += ShowHelp;
            // 
            // FrmPrint
            // 
            AcceptButton = buttonPrint;
            CancelButton = buttonClose;
            ClientSize = new Size(620, 540);
            Controls.Add(panelComponent);
            Controls.Add(buttons);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            HelpRequested += (s, e) => ShowHelp(s, e);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
