namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations used by the imports.
    /// </summary>
    public static class ImportEnums
    {
        /// <summary>
        /// Where the import file comes from, and how it is packed
        /// </summary>
        public enum FileType
        {
            NewFile,
            Archive
        }

        /// <summary>
        /// Answer to a duplicate record
        /// </summary>
        public enum PromptForDuplicate
        {
            Undefined,
            Ask,
            Ignore,
            IgnoreAll,
            ContinueAll,
            Skip,
            SkipAll
        }

        /// <summary>
        /// Identifiers of the standard import workers
        /// </summary>
        public enum ProcessWorkers
        {
            /// <summary>
            /// The worker that writes the records into the database; it follows the duplicate check (ID 1)
            /// </summary>
            Import = 10
        }
    }
}
