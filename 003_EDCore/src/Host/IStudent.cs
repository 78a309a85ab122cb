namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The student open in the desktop.
    /// </summary>
    public interface IStudent
    {
        /// <summary>
        /// The student's original social security number
        /// </summary>
        string OriginalSSN { get; }

        /// <summary>
        /// First name
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// Middle initial
        /// </summary>
        string MiddleName { get; }

        /// <summary>
        /// Last name
        /// </summary>
        string LastName { get; }
    }
}
