using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The functions a module offers to the desktop.
    /// </summary>
    public class ModuleFunctionality
    {
        /// <summary>
        /// Functions a module can offer
        /// </summary>
        [Flags]
        public enum ProvidedFunctionality
        {
            None = 0,
            Maintenance = 1,
            DataImport = 2,
            DataExport = 4,
            DataFormats = 8,
            Browse = 16,
            ClearRecords = 32,
            DataDelete = 64,
            Query = 128,
            DataEntry = 256,
            DataReport = 512
        }

        /// <summary>
        /// The functions offered
        /// </summary>
        public ProvidedFunctionality Functions { get; set; }
    }
}
