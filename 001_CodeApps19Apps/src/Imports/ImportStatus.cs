namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// How far a record of an Application Processing import got; the values are those of <see cref="ItemStatus"/>,
    /// so that the import controller counts the records by them.
    /// </summary>
    public enum ImportStatus
    {
        /// <summary>
        /// The record is valid but was not imported: a duplicate, or a record of another award year (skipped)
        /// </summary>
        Valid = ItemStatus.Duplicate,

        /// <summary>
        /// The record was written to the database (accepted)
        /// </summary>
        Imported = ItemStatus.Success,

        /// <summary>
        /// The record could not be written (rejected)
        /// </summary>
        Error = ItemStatus.Error,

        /// <summary>
        /// The record was read and waits to be imported; also the ID of the report worker it goes to next
        /// </summary>
        Staged = ItemStatus.Waiting
    }
}
