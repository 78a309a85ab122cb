using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Hosts visual components in a dialog with three buttons: one runs the active component, one closes the dialog
    /// and one shows the component's help. Several components are shown on tabs.
    /// </summary>
    public class Frm3ButtonGeneric : Form
    {
        private readonly List<IVisualComponent> components;
        private readonly bool closeOnRun;
        private IVisualComponent activeComponent;
        private TabControl tabs;
        private Button buttonRun;
        private Button buttonClose;
        private Button buttonHelp;

        /// <summary>
        /// Initializes a new instance of the <see cref="Frm3ButtonGeneric"/> class.
        /// </summary>
        /// <param name="components">The components to host; the first one is active when the dialog shows.</param>
        /// <param name="title">Data dictionary identifier of the dialog's caption.</param>
        /// <param name="closeonrun">True to close the dialog once the active component ran successfully (OK),
        /// false to keep it open for more runs (Save).</param>
        public Frm3ButtonGeneric(List<IVisualComponent> components, string title, bool closeonrun)
        {
            // With no components, Run and Help stay disabled.
            this.components = components ?? new List<IVisualComponent>();
            // Set before InitializeComponent, which picks the button captions from it;
            // HostComponents must follow InitializeComponent because it reads buttonRun.
            closeOnRun = closeonrun;
            InitializeComponent();
            Text = ApplicationObjects.DataDictionary?.GetText(title) ?? title;
            HostComponents();
        }

        /// <summary>
        /// Activates the first component when the dialog shows.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (components.Count > 0)
            {
                Activate(components[0]);
            }
        }

        /// <summary>
        /// Lets the active component refuse to be left (pending changes) before the dialog closes.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (activeComponent != null && !activeComponent.ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive))
            {
                e.Cancel = true;
            }
            else
            {
                // Cleared once the component agreed to close, so it isn't asked again.
                activeComponent = null;
            }

            base.OnFormClosing(e);
        }

        private void HostComponents()
        {
            if (components.Count == 1)
            {
                Control view = components[0].GetInterface();
                if (view != null)
                {
                    view.Dock = DockStyle.Fill;
                    // Brought to front so it docks last and fills only the space left above the
                    // bottom button panel.
                    Controls.Add(view);
                    view.BringToFront();
                    // The width never shrinks below the designer's 640; the height adds the button
                    // row (28) and a 12 margin. Example: a 500x300 view gives 640x340.
                    ClientSize = new Size(Math.Max(ClientSize.Width, view.Width), view.Height + buttonRun.MinimumSize.Height + 12);
                }
            }
            else if (components.Count > 1)
            {
                tabs = new TabControl { Dock = DockStyle.Fill };
                foreach (IVisualComponent component in components)
                {
                    TabPage page = new TabPage(component.Name) { Tag = component };
                    Control view = component.GetInterface();
                    if (view != null)
                    {
                        view.Dock = DockStyle.Fill;
                        page.Controls.Add(view);
                    }

                    tabs.TabPages.Add(page);
                }

                // A tab change is cancelled while the active component refuses to be left, so the
                // selected tab always matches activeComponent.
                tabs.Selecting += (s, e) => e.Cancel = e.TabPage != null && !Activate(e.TabPage.Tag as IVisualComponent);
                Controls.Add(tabs);
                tabs.BringToFront();
            }

            buttonRun.Enabled = components.Count > 0;
            buttonHelp.Enabled = components.Count > 0;
        }

        /// <summary>
        /// Makes a component the active one, after the active one agreed to be left.
        /// </summary>
        /// <param name="component">The component to activate.</param>
        /// <returns>False if the active component keeps the focus.</returns>
        private bool Activate(IVisualComponent component)
        {
            // Reactivating the active component sends it no notification.
            if (component == activeComponent)
            {
                return true;
            }

            if (activeComponent != null && !activeComponent.ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive))
            {
                return false;
            }

            // Active is set before the component is told, and its answer to Active is not checked.
            activeComponent = component;
            if (component != null)
            {
                component.ActiveStateChanged(VisualComponentEnum.ActivationState.Active);
            }

            return true;
        }

        private void ButtonRun_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the dialog, which goes through OnFormClosing and lets
            // the component cancel the close.
            if (activeComponent != null && activeComponent.Run() && closeOnRun)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            activeComponent?.DisplayHelp();
        }

        private void InitializeComponent()
        {
            buttonRun = new Button();
            buttonClose = new Button();
            buttonHelp = new Button();
            var buttons = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonHelp, buttonClose, buttonRun });
            buttonRun.MinimumSize = new Size(100, 28);
            buttonRun.Name = "buttonRun";
            buttonRun.Text = closeOnRun ? "*.L.OKBUTTON" : "*.L.SAVEBUTTON";
            buttonRun.Click += ButtonRun_Click;
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.MinimumSize = new Size(100, 28);
            buttonClose.Name = "buttonClose";
            buttonClose.Text = closeOnRun ? "*.L.CANCELBUTTON" : "*.L.CloseButton";
            buttonHelp.MinimumSize = new Size(100, 28);
            buttonHelp.Name = "buttonHelp";
            buttonHelp.Text = "*.L.HELPBUTTON";
            buttonHelp.Click += ButtonHelp_Click;
            // 
            // Frm3ButtonGeneric
            // 
            CancelButton = buttonClose;
            ClientSize = new Size(640, 420);
            Controls.Add(buttons);
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            HelpRequested += (s, e) => ButtonHelp_Click(s, e);
            ResumeLayout(false);
            PerformLayout();
            ApplicationObjects.DataDictionary?.InitAllFields(buttons, false, false);
        }
    }
}
