using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations used by the reports.
    /// </summary>
    public static class PrintingEnum
    {
        /// <summary>
        /// Alignment of text in a report column or cell
        /// </summary>
        public enum Justification
        {
            Left,
            Center,
            Right
        }

        /// <summary>
        /// What a report column does with text longer than the column
        /// </summary>
        public enum WrappingMode
        {
            /// <summary>
            /// The text is cut at the column width
            /// </summary>
            Truncate,

            /// <summary>
            /// The text continues on the next line of the cell
            /// </summary>
            WordWrap
        }

        /// <summary>
        /// Destinations of a report: the set a report allows, or the one chosen
        /// </summary>
        [Flags]
        public enum PrinterOutputOptions
        {
            None = 0,
            Printer = 1,
            Screen = 2,
            File = 4,
            Email = 8,

            /// <summary>
            /// Every standard destination: printer, screen and file
            /// </summary>
            All = Printer | Screen | File
        }

        /// <summary>
        /// Avery label sheets the report engine lays out
        /// </summary>
        public enum AveryLabelType
        {
            Avery2160,
            Avery5260,
            Avery5261,
            Avery5266
        }

        /// <summary>
        /// Outline level of a report bookmark
        /// </summary>
        public enum BookmarkLevel
        {
            Level1,
            Level2,
            Level3
        }
    }
}
