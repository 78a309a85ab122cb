namespace DradaVia.ED.Gov
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The result of validating the text of a date entry.
    /// </summary>
    public class DateOnlyValidation
    {
        private static readonly string[] Formats = { "MM/dd/yyyy", "M/d/yyyy", "MM/yyyy", "M/yyyy" };

        /// <summary>
        /// Initializes a new instance of the <see cref="DateOnlyValidation"/> class.
        /// </summary>
        /// <param name="date">The date entered, or null when nothing was entered.</param>
        public DateOnlyValidation(DateTime? date)
        {
            this.Date = date;
        }

        /// <summary>
        /// Gets the date entered, or null when nothing was entered.
        /// </summary>
        public DateTime? Date { get; }

        /// <summary>
        /// Reads a date entered as MM/dd/yyyy.
        /// </summary>
        /// <param name="text">The text to read; blank or only separators when nothing was entered.</param>
        /// <returns>The validation result.</returns>
        /// <exception cref="FormatException">The text is not a valid date.</exception>
        public static DateOnlyValidation Parse(string text)
        {
            string value = (text ?? string.Empty).Replace(" ", string.Empty);

            if (value.IndexOfAny("0123456789".ToCharArray()) < 0)
            {
                return new DateOnlyValidation(null);
            }

            if (!DateTime.TryParseExact(value, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The provided date {0} is not valid.", text));
            }

            return new DateOnlyValidation(date.Date);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Date.HasValue ? this.Date.Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) : string.Empty;
        }
    }
}
