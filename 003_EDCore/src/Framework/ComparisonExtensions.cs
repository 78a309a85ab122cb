using System;
using System.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Tests a value against a list of values.
    /// </summary>
    public static class ComparisonExtensions
    {
        /// <summary>
        /// True if the value equals one of the values
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }

        /// <summary>
        /// True if the text equals one of the texts, ignoring case
        /// </summary>
        public static bool InIgnoreCase(this string value, params string[] values)
        {
            return values.Any(v => string.Equals(value, v, StringComparison.OrdinalIgnoreCase));
        }
    }
}
