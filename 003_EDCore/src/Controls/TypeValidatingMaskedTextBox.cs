namespace DradaVia.ED.Gov
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// A masked text box that validates its text against <see cref="MaskedTextBox.ValidatingType"/> itself,
    /// so that type validation works the same on every runtime (Mono's MaskedTextBox neither implements
    /// ValidateText nor raises TypeValidationCompleted).
    /// </summary>
    public class TypeValidatingMaskedTextBox : MaskedTextBox
    {
        private int maxLength = 32767;

        /// <summary>
        /// Occurs when the text has been parsed by the validating type.
        /// </summary>
        public new event TypeValidationEventHandler TypeValidationCompleted;

        /// <summary>
        /// Parses the text with the validating type and raises <see cref="TypeValidationCompleted"/>.
        /// </summary>
        /// <returns>The parsed value, or null if there is no validating type or the text is not valid.</returns>
        public new object ValidateText()
        {
            return this.PerformTypeValidation(null);
        }

        /// <summary>
        /// Raises the Validating event, then validates the text against the validating type.
        /// </summary>
        /// <param name="e">The event arguments; cancelled when the text is not valid.</param>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);

            if (!e.Cancel)
            {
                this.PerformTypeValidation(e);
            }
        }

        /// <summary>
        /// Gets or sets the most characters typed into a box without a mask (Mono's MaskedTextBox drops the value set).
        /// </summary>
        public override int MaxLength
        {
            get
            {
                return this.maxLength;
            }

            set
            {
                this.maxLength = value;
                base.MaxLength = value;
            }
        }

        /// <summary>
        /// Stops typing at MaxLength in a box without a mask, as the edit control of Windows does (Mono's MaskedTextBox types on).
        /// </summary>
        /// <param name="m">The window message.</param>
        protected override void WndProc(ref Message m)
        {
            const int WM_CHAR = 0x0102;
            if (m.Msg == WM_CHAR && string.IsNullOrEmpty(this.Mask) && !char.IsControl((char)m.WParam.ToInt64()) && this.TextLength - this.SelectionLength >= this.MaxLength)
            {
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Parses the text, without prompts, through the static Parse method of the validating type.
        /// </summary>
        /// <param name="e">The validating event arguments, if any.</param>
        /// <returns>The parsed value or null.</returns>
        private object PerformTypeValidation(CancelEventArgs e)
        {
            if (this.ValidatingType == null)
            {
                return null;
            }

            object result = null;
            string message = null;
            MaskedTextProvider provider = this.MaskedTextProvider;

            if (provider != null && provider.AssignedEditPositionCount > 0 && !provider.MaskCompleted)
            {
                message = string.Format(CultureInfo.CurrentCulture, "The provided value {0} is incomplete.", this.Text);
            }
            else
            {
                string text = provider == null ? this.Text : (provider.AssignedEditPositionCount == 0 ? string.Empty : provider.ToString(false, true));
                MethodInfo parse = this.ValidatingType.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);

                try
                {
                    result = parse == null ? text : parse.Invoke(null, new object[] { text });
                }
                catch (TargetInvocationException ex)
                {
                    message = ex.InnerException?.Message ?? ex.Message;
                }
            }

            var args = new TypeValidationEventArgs(this.ValidatingType, message == null, result, message ?? string.Empty);
            this.TypeValidationCompleted?.Invoke(this, args);

            if (e != null)
            {
                e.Cancel = args.Cancel;
            }

            return result;
        }
    }
}
