namespace DradaVia.ED.Gov
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The result of validating the text of a time entry.
    /// </summary>
    public class TimeOnlyValidation
    {
        private static readonly string[] Formats = { "HH:mm:ss", "H:mm:ss", "HH:mm", "H:mm" };

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeOnlyValidation"/> class.
        /// </summary>
        /// <param name="date">The time entered, or null when nothing was entered.</param>
        public TimeOnlyValidation(DateTime? date)
        {
            this.Date = date;
        }

        /// <summary>
        /// Gets the time entered, or null when nothing was entered.
        /// </summary>
        public DateTime? Date { get; }

        /// <summary>
        /// Reads a time entered as HH:mm:ss.
        /// </summary>
        /// <param name="text">The text to read; blank or only separators when nothing was entered.</param>
        /// <returns>The validation result.</returns>
        /// <exception cref="FormatException">The text is not a valid time.</exception>
        public static TimeOnlyValidation Parse(string text)
        {
            string value = (text ?? string.Empty).Replace(" ", string.Empty);

            if (value.IndexOfAny("0123456789".ToCharArray()) < 0)
            {
                return new TimeOnlyValidation(null);
            }

            if (!DateTime.TryParseExact(value, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The provided time {0} is not valid.", text));
            }

            return new TimeOnlyValidation(DateTime.FromOADate(0).Add(date.TimeOfDay));
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Date.HasValue ? this.Date.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}
