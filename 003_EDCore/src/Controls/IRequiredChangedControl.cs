namespace DradaVia.ED.Gov
{
    using System.Drawing;

    /// <summary>
    /// An entry control that shows by its background whether its value is required or has been changed.
    /// </summary>
    public interface IRequiredChangedControl
    {
        /// <summary>
        /// Gets or sets a value indicating whether the control is marked as required.
        /// </summary>
        bool Required { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control is marked as changed.
        /// </summary>
        bool Changed { get; set; }

        /// <summary>
        /// Gets or sets the background color of the control when it is marked as required.
        /// </summary>
        Color RequiredColor { get; set; }

        /// <summary>
        /// Gets or sets the background color of the control when it is marked as changed.
        /// </summary>
        Color ChangedColor { get; set; }
    }
}
