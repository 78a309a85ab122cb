namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A record navigator and editor over a <see cref="BindingSource"/>: first, previous, next and last record,
    /// and Add, Save, Delete and Retrieve buttons that raise events and, when asked, do the default work on the binding source.
    /// </summary>
    public class GDBControl : UserControl
    {
        private readonly Button buttonFirst = new Button { Name = "buttonFirst", Text = "|<" };
        private readonly Button buttonPrevious = new Button { Name = "buttonPrevious", Text = "<" };
        private readonly Label labelPosition = new Label { TextAlign = ContentAlignment.MiddleCenter, Dock = DockStyle.Fill };
        private readonly Button buttonNext = new Button { Name = "buttonNext", Text = ">" };
        private readonly Button buttonLast = new Button { Name = "buttonLast", Text = ">|" };
        private readonly Button buttonAdd = new Button { Name = "buttonAdd" };
        private readonly Button buttonSave = new Button { Name = "buttonSave" };
        private readonly Button buttonDelete = new Button { Name = "buttonDelete" };
        private readonly Button buttonRetrieve = new Button { Name = "buttonRetrieve" };
        private BindingSource bindingSource;
        private bool addMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="GDBControl"/> class.
        /// </summary>
        public GDBControl()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 2 };
            var navigator = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 5, RowCount = 1, Margin = Padding.Empty };

            for (int i = 0; i < 4; i++)
            {
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            }

            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            navigator.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 32F));
            navigator.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 32F));
            navigator.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            navigator.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 32F));
            navigator.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 32F));
            navigator.Controls.AddRange(new Control[] { this.buttonFirst, this.buttonPrevious, this.labelPosition, this.buttonNext, this.buttonLast });
            layout.Controls.Add(navigator, 0, 0);
            layout.SetColumnSpan(navigator, 4);
            layout.Controls.Add(this.buttonAdd, 0, 1);
            layout.Controls.Add(this.buttonSave, 1, 1);
            layout.Controls.Add(this.buttonDelete, 2, 1);
            layout.Controls.Add(this.buttonRetrieve, 3, 1);

            foreach (Button button in layout.Controls.OfType<Button>().Concat(navigator.Controls.OfType<Button>()))
            {
                button.Dock = DockStyle.Fill;
                button.Margin = new Padding(1);
                button.UseVisualStyleBackColor = true;
            }

            this.buttonFirst.Click += (s, e) => this.MoveTo(0);
            this.buttonPrevious.Click += (s, e) => this.MoveTo(this.CurrentRecord - 1);
            this.buttonNext.Click += (s, e) => this.MoveTo(this.CurrentRecord + 1);
            this.buttonLast.Click += (s, e) => this.MoveTo(this.MaxRecord - 1);
            this.buttonAdd.Click += (s, e) => this.PerformClickAdd();
            this.buttonSave.Click += (s, e) => this.PerformClickSave();
            this.buttonDelete.Click += (s, e) => this.PerformClickDelete();
            this.buttonRetrieve.Click += (s, e) => this.PerformClickRetrieve();
            this.Controls.Add(layout);
            this.ButtonCaptionAdd = "*.L.ADDBUTTON(1)";
            this.ButtonCaptionSave = "*.L.SAVEBUTTON";
            this.ButtonCaptionDelete = "*.L.DELETEBUTTON(1)";
            this.ButtonCaptionRetrieve = "*.L.RETRIEVEBUTTON(1)";
            this.UpdateNavigation();
        }

        /// <summary>
        /// Occurs before a record is added; can be cancelled.
        /// </summary>
        public event EventHandler<CancelEventArgs> Adding;

        /// <summary>
        /// Occurs after a record was added.
        /// </summary>
        public event EventHandler<EventArgs> Added;

        /// <summary>
        /// Occurs before the current record is saved; can be cancelled.
        /// </summary>
        public event EventHandler<CancelEventArgs> Saving;

        /// <summary>
        /// Occurs after the current record was saved into the binding source.
        /// </summary>
        public event EventHandler<EventArgs> Saved;

        /// <summary>
        /// Occurs after the current record was deleted.
        /// </summary>
        public event EventHandler<EventArgs> Deleted;

        /// <summary>
        /// Occurs when Retrieve is clicked; cancelling it skips the default retrieval.
        /// </summary>
        public event EventHandler<CancelEventArgs> Retrieve;

        /// <summary>
        /// Occurs before another record becomes current; can be cancelled.
        /// </summary>
        public event EventHandler<DBCtrlMovingEventArgs> Moving;

        /// <summary>
        /// Occurs after another record became current.
        /// </summary>
        public event EventHandler<EventArgs> Moved;

        /// <summary>
        /// Gets or sets the records navigated and edited.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BindingSource BindingSource
        {
            get
            {
                return this.bindingSource;
            }

            set
            {
                if (this.bindingSource != null)
                {
                    this.bindingSource.PositionChanged -= this.BindingSource_Changed;
                    this.bindingSource.ListChanged -= this.BindingSource_Changed;
                }

                this.bindingSource = value;

                if (this.bindingSource != null)
                {
                    this.bindingSource.PositionChanged += this.BindingSource_Changed;
                    this.bindingSource.ListChanged += this.BindingSource_Changed;
                }

                this.UpdateNavigation();
            }
        }

        /// <summary>
        /// Gets or sets the position of the current record; setting it raises no events.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentRecord
        {
            get { return this.bindingSource?.Position ?? -1; }
            set { if (this.bindingSource != null) { this.bindingSource.Position = value; } }
        }

        /// <summary>
        /// Gets the number of records.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MaxRecord => this.bindingSource?.Count ?? 0;

        /// <summary>
        /// Gets or sets a value indicating whether the current record is a new one not saved yet; navigation is off meanwhile.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AddMode
        {
            get { return this.addMode; }
            set { this.addMode = value; this.UpdateNavigation(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current record has changes not saved yet.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Changed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Add is enabled.
        /// </summary>
        public bool ButtonEnableAdd
        {
            get { return this.buttonAdd.Enabled; }
            set { this.buttonAdd.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Save is enabled.
        /// </summary>
        public bool ButtonEnableSave
        {
            get { return this.buttonSave.Enabled; }
            set { this.buttonSave.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Delete is enabled.
        /// </summary>
        public bool ButtonEnableDelete
        {
            get { return this.buttonDelete.Enabled; }
            set { this.buttonDelete.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Retrieve is enabled.
        /// </summary>
        public bool ButtonEnableRetrieve
        {
            get { return this.buttonRetrieve.Enabled; }
            set { this.buttonRetrieve.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the caption of Add, as a data dictionary item.
        /// </summary>
        public string ButtonCaptionAdd
        {
            get { return this.buttonAdd.Tag as string; }
            set { SetCaption(this.buttonAdd, value); }
        }

        /// <summary>
        /// Gets or sets the caption of Save, as a data dictionary item.
        /// </summary>
        public string ButtonCaptionSave
        {
            get { return this.buttonSave.Tag as string; }
            set { SetCaption(this.buttonSave, value); }
        }

        /// <summary>
        /// Gets or sets the caption of Delete, as a data dictionary item.
        /// </summary>
        public string ButtonCaptionDelete
        {
            get { return this.buttonDelete.Tag as string; }
            set { SetCaption(this.buttonDelete, value); }
        }

        /// <summary>
        /// Gets or sets the caption of Retrieve, as a data dictionary item.
        /// </summary>
        public string ButtonCaptionRetrieve
        {
            get { return this.buttonRetrieve.Tag as string; }
            set { SetCaption(this.buttonRetrieve, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Add adds a new record to the binding source.
        /// </summary>
        [DefaultValue(false)]
        public bool ButtonUseDefaultAdd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Save ends the edit of the current record in the binding source.
        /// </summary>
        [DefaultValue(false)]
        public bool ButtonUseDefaultSave { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Delete removes the current record from the binding source.
        /// </summary>
        [DefaultValue(false)]
        public bool ButtonUseDefaultDelete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Retrieve lets the user pick the record to show from a list.
        /// </summary>
        [DefaultValue(false)]
        public bool ButtonUseDefaultRetrieve { get; set; }

        /// <summary>
        /// Writes the value of the control being edited, when it differs, to the binding source and ends the edit of the current record;
        /// a record being added stays pending until it is saved, so that Saving sees the records saved before it.
        /// </summary>
        public void EndEditing()
        {
            Control container = this.Parent;

            while (container != null && !(container is ContainerControl))
            {
                container = container.Parent;
            }

            Control active = (container as ContainerControl)?.ActiveControl;

            while (active is ContainerControl inner && inner.ActiveControl != null)
            {
                active = inner.ActiveControl;
            }

            if (active != null && active != this && !this.Contains(active))
            {
                foreach (Binding binding in active.DataBindings)
                {
                    object item = binding.BindingManagerBase?.Count > 0 && binding.BindingManagerBase.Position >= 0 ? binding.BindingManagerBase.Current : null;
                    object source = item == null ? null : TypeDescriptor.GetProperties(item).Find(binding.BindingMemberInfo.BindingField, true)?.GetValue(item);
                    object value = TypeDescriptor.GetProperties(active).Find(binding.PropertyName, true)?.GetValue(active);

                    if (item != null && Convert.ToString(source, CultureInfo.CurrentCulture) != Convert.ToString(value, CultureInfo.CurrentCulture))
                    {
                        binding.WriteValue();
                    }
                }
            }

            if (!this.AddMode)
            {
                this.bindingSource?.EndEdit();
            }
        }

        /// <summary>
        /// Adds a record, as if Add were clicked.
        /// </summary>
        public void PerformClickAdd()
        {
            var e = new CancelEventArgs();
            this.Adding?.Invoke(this, e);

            if (e.Cancel)
            {
                return;
            }

            if (this.ButtonUseDefaultAdd && this.bindingSource != null)
            {
                this.bindingSource.Position = this.bindingSource.IndexOf(this.bindingSource.AddNew());
            }

            this.ButtonEnableAdd = false;
            this.ButtonEnableRetrieve = false;
            this.AddMode = true;
            this.Added?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Saves the current record, as if Save were clicked.
        /// </summary>
        public void PerformClickSave()
        {
            this.EndEditing();

            var e = new CancelEventArgs();
            this.Saving?.Invoke(this, e);

            if (e.Cancel)
            {
                return;
            }

            if (this.ButtonUseDefaultSave)
            {
                this.bindingSource?.EndEdit();
            }

            this.ButtonEnableAdd = this.ButtonEnableRetrieve = true;
            this.Saved?.Invoke(this, EventArgs.Empty);
            this.AddMode = false;
        }

        /// <summary>
        /// Deletes the current record, as if Delete were clicked.
        /// </summary>
        private void PerformClickDelete()
        {
            if (this.ButtonUseDefaultDelete && this.bindingSource != null && this.bindingSource.Count > 0)
            {
                this.bindingSource.RemoveCurrent();
            }

            this.ButtonEnableAdd = this.ButtonEnableRetrieve = true;
            this.AddMode = false;
            this.Deleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises <see cref="Retrieve"/> and, when asked, lets the user pick the record to show.
        /// </summary>
        private void PerformClickRetrieve()
        {
            var e = new CancelEventArgs();
            this.Retrieve?.Invoke(this, e);

            if (e.Cancel || !this.ButtonUseDefaultRetrieve || this.bindingSource == null)
            {
                return;
            }

            DataView view = this.bindingSource.List as DataView;

            if (view == null)
            {
                return;
            }

            using (var browse = new FrmBrowse(view.ToTable(), this.buttonRetrieve.Text))
            {
                if (browse.ShowDialog(this) == DialogResult.OK && browse.SelectedRow != null)
                {
                    for (int i = 0; i < view.Count; i++)
                    {
                        if (view[i].Row.ItemArray.SequenceEqual(browse.SelectedRow.ItemArray))
                        {
                            this.MoveTo(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the caption of a data dictionary item on a button.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="item">The data dictionary item.</param>
        private static void SetCaption(Button button, string item)
        {
            button.Tag = item;
            button.Text = ApplicationObjects.DataDictionary?.GetText(item) ?? item;
        }

        /// <summary>
        /// Makes another record current, raising <see cref="Moving"/> and <see cref="Moved"/>.
        /// </summary>
        /// <param name="position">The position of the record.</param>
        private void MoveTo(int position)
        {
            if (this.bindingSource == null || position < 0 || position >= this.MaxRecord || position == this.CurrentRecord)
            {
                return;
            }

            this.EndEditing();

            var e = new DBCtrlMovingEventArgs(position);
            this.Moving?.Invoke(this, e);

            if (!e.Cancel)
            {
                this.bindingSource.Position = position;
                this.Moved?.Invoke(this, EventArgs.Empty);
            }
        }

        private void BindingSource_Changed(object sender, EventArgs e)
        {
            this.UpdateNavigation();
        }

        /// <summary>
        /// Shows the position and enables the navigation buttons that lead somewhere.
        /// </summary>
        private void UpdateNavigation()
        {
            int count = this.MaxRecord;
            int position = this.CurrentRecord;

            this.labelPosition.Text = count == 0 ? "0 / 0" : string.Format(CultureInfo.CurrentCulture, "{0} / {1}", position + 1, count);
            this.buttonFirst.Enabled = this.buttonPrevious.Enabled = !this.addMode && position > 0;
            this.buttonNext.Enabled = this.buttonLast.Enabled = !this.addMode && position < count - 1;
        }
    }
}
