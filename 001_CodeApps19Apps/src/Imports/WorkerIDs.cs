namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Identifiers of the workers of the Application Processing imports.
    /// </summary>
    public enum WorkerIDs
    {
        /// <summary>
        /// The worker that writes the records into the database
        /// </summary>
        DATA = (int)ImportEnums.ProcessWorkers.Import
    }
}
