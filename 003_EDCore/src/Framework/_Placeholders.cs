// Temporary declarations so the whole part can be checked; each is replaced by its own file.
using System.ComponentModel;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    public static class PrintingEnum
    {
        public enum Justification { Left, Center, Right }
        public enum WrappingMode { NoWrap, WordWrap, Truncate }
        [System.Flags]
        public enum PrinterOutputOptions { None = 0, Printer = 1, Screen = 2, File = 4, Email = 8 }
        public enum AveryLabelType { Avery5160 }
        public enum BookmarkLevel { Level1 }
    }
}
