namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations used by the data grids.
    /// </summary>
    public static class GridEnum
    {
        /// <summary>
        /// Standard display formats of a grid column
        /// </summary>
        public enum StandardFormat
        {
            DefaultFormat,
            CurrencyNoPennies,
            CurrencyPennies,
            Decimal,
            ShortDate,
            DateTime,
            Time,
            MonthYear,
            PhoneNumber,
            SSN
        }

        /// <summary>
        /// Visibility of a grid column
        /// </summary>
        public enum VisibilityOptions
        {
            Visible,
            Invisible,
            Exclude
        }
    }
}
