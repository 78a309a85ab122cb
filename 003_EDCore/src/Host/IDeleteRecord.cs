namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Deletes a module's records of the open student.
    /// </summary>
    public interface IDeleteRecord
    {
        /// <summary>
        /// Name of the records deleted
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Deletes the student's records
        /// </summary>
        /// <returns>True if records were deleted</returns>
        bool Delete(IStudent student);
    }
}
