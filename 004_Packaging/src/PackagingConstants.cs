namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Limits and adjustments for packaging, all whole-number ints. Each setter is private and no
    /// member of this class assigns one, so every value stays at its initializer for the life of
    /// the process. The year-banded limits cover only the year spans in their names (first, second,
    /// third to fifth, sixth to seventh). This class holds no value for any year outside those
    /// spans.
    /// </summary>
    static class PackagingConstants
    {
        /// <summary>
        /// Maximum number of funds that can be selected on the Award Year page.
        /// </summary>
        public static int MaximumNumberOfFunds { get; private set; } = 20;
        /// <summary>
        /// Loan Amount maximum for 7 semester parms submission only
        /// </summary>
        public static int LoanAmountMaxFirstYear { get; private set; } = 3500;
        /// <summary>
        /// Loan Amount maximum for 7 semester parms submission only
        /// </summary>
        public static int LoanAmountMaxSecondYear { get; private set; } = 4500;
        /// <summary>
        /// Loan Amount maximum for 7 semester parms submission only
        /// </summary>
        public static int LoanAmountMaxThridToFifthYear { get; private set; } = 5500;
        /// <summary>
        /// Loan Amount maximum for 7 semester parms submission only
        /// </summary>
        public static int LoanAmountMaxSixToSeventhYear { get; private set; } = 8500;
        /// <summary>
        /// ECASLA Value
        /// </summary>
        public static int ECASLAAdjustment { get; private set; } = 2000;
        /// <summary>
        /// ECASLA Value
        /// </summary>
        public static int IndependentLoanAdjFirstToSecondYear { get; private set; } = 4000;
        /// <summary>
        /// ECASLA Value
        /// </summary>
        public static int IndependentLoanAdjThridToSixthYear { get; private set; } = 5000;
        /// <summary>
        /// Perkins Award maximum for submission only
        /// </summary>
        public static int MaxPerkinsAwardFirstToFifthYear { get; private set; } = 4000;
        /// <summary>
        /// Perkins Award maximum for submission only
        /// </summary>
        public static int MaxPerkinsAwardSixthToSeventhYear { get; private set; } = 6000;
        /// <summary>
        /// FSEOG Award maximum for submission only
        /// </summary>
        public static int MaxFSEOGAward { get; private set; } = 4400;
        /// <summary>
        /// Maximum number of UNTILIZED user defined formulas.
        /// </summary>
        public static int MaximumNumberOfUserDefinedFormulas { get; private set; } = 12;
    }
}
