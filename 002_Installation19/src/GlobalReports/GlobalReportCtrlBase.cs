using System;
using System.Globalization;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Base class for the global report controllers.
    /// </summary>
    public abstract class GlobalReportCtrlBase : ReportControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalReportCtrlBase" /> class.
        /// </summary>
        protected GlobalReportCtrlBase()
        {
        }

        /// <summary>
        /// The text of a field value for the report: the value as <typeparamref name="T"/> (its default when the field
        /// is empty), written with the format when one is given.
        /// </summary>
        /// <typeparam name="T">The type of the field.</typeparam>
        /// <param name="value">The field value, or DBNull.</param>
        /// <param name="format">The format of the value, like "c"; none when empty.</param>
        /// <returns>The text of the value.</returns>
        protected string GetFieldValue<T>(object value, string format)
        {
            T typed = default(T);
            if (value != null && !DBNull.Value.Equals(value))
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                typed = (T)(value is T ? value : Convert.ChangeType(value, type, CultureInfo.CurrentCulture));
            }

            if (typed is IFormattable formattable && !string.IsNullOrEmpty(format))
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }

            return typed == null ? string.Empty : typed.ToString();
        }
    }
}
