namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Values of <see cref="ImportRecordLayoutBase.Status"/>: how far an import record got.
    /// </summary>
    public static class ItemStatus
    {
        /// <summary>
        /// The record duplicates one on file, or matches none, and was skipped
        /// </summary>
        public const int Duplicate = 0;

        /// <summary>
        /// The record was accepted with a warning
        /// </summary>
        public const int Warning = 1;

        /// <summary>
        /// The record was accepted
        /// </summary>
        public const int Success = 2;

        /// <summary>
        /// The record was rejected
        /// </summary>
        public const int Error = 3;

        /// <summary>
        /// The record was read and waits to be processed
        /// </summary>
        public const int Waiting = 999;
    }
}
