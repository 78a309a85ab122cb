namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Values of <see cref="ImportRecordLayoutBase.Status"/> as the database imports name them.
    /// </summary>
    public static class ProcessStatusEnum
    {
        /// <summary>
        /// The record was skipped
        /// </summary>
        public const int Skipped = ItemStatus.Duplicate;

        /// <summary>
        /// The record was added
        /// </summary>
        public const int Added = ItemStatus.Success;
    }
}
