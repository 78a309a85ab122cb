namespace DradaVia.ED.Gov
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The result of validating the text of a date and time entry.
    /// </summary>
    public class DateTimeValidation
    {
        private static readonly string[] Formats = { "MM/dd/yyyy'T'HH:mm:ss", "M/d/yyyy'T'H:mm:ss" };

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeValidation"/> class.
        /// </summary>
        /// <param name="date">The date and time entered, or null when nothing was entered.</param>
        public DateTimeValidation(DateTime? date)
        {
            this.Date = date;
        }

        /// <summary>
        /// Gets the date and time entered, or null when nothing was entered.
        /// </summary>
        public DateTime? Date { get; }

        /// <summary>
        /// Reads a date and time entered as MM/dd/yyyy'T'HH:mm:ss.
        /// </summary>
        /// <param name="text">The text to read; blank or only separators when nothing was entered.</param>
        /// <returns>The validation result.</returns>
        /// <exception cref="FormatException">The text is not a valid date and time.</exception>
        public static DateTimeValidation Parse(string text)
        {
            string value = (text ?? string.Empty).Replace(" ", string.Empty);

            if (value.IndexOfAny("0123456789".ToCharArray()) < 0)
            {
                return new DateTimeValidation(null);
            }

            if (!DateTime.TryParseExact(value, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The provided date and time {0} is not valid.", text));
            }

            return new DateTimeValidation(date);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Date.HasValue ? this.Date.Value.ToString("MM/dd/yyyy'T'HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}
