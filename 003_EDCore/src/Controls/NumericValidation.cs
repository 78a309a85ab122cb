namespace DradaVia.ED.Gov
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The result of validating the text of a numeric entry.
    /// </summary>
    public class NumericValidation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumericValidation"/> class.
        /// </summary>
        /// <param name="value">The number entered, or null when nothing was entered.</param>
        public NumericValidation(double? value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the number entered, or null when nothing was entered.
        /// </summary>
        public double? Value { get; }

        /// <summary>
        /// Reads a number as entered or displayed: dollar and percent signs, group separators and
        /// parentheses for negative values are allowed.
        /// </summary>
        /// <param name="text">The text to read.</param>
        /// <returns>The validation result.</returns>
        /// <exception cref="FormatException">The text is not a number.</exception>
        public static NumericValidation Parse(string text)
        {
            NumberFormatInfo format = NumberFormatInfo.CurrentInfo;
            string value = (text ?? string.Empty).Trim();
            bool negative = value.StartsWith("(") && value.EndsWith(")");

            value = value.Trim('(', ')').Replace(format.CurrencySymbol, string.Empty).Replace("$", string.Empty)
                .Replace("%", string.Empty).Replace(format.NumberGroupSeparator, string.Empty).Replace(" ", string.Empty);

            if (value.Length == 0)
            {
                return new NumericValidation(null);
            }

            if (!double.TryParse(value, NumberStyles.Float, format, out double number))
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "The provided number {0} is not valid.", text));
            }

            return new NumericValidation(negative ? -Math.Abs(number) : number);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Value.HasValue ? this.Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
