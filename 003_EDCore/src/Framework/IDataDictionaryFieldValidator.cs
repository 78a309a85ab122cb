namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Validates a value against the definition of a data dictionary field.
    /// Held in the ExtendedProperties["DataValidator"] of a DataColumn.
    /// </summary>
    public interface IDataDictionaryFieldValidator
    {
        /// <summary>
        /// Checks a value against the field's type, length, range and valid values
        /// </summary>
        /// <param name="value">The value to check</param>
        /// <returns>True when the value is valid for the field</returns>
        bool ValidateObject(object value);
    }
}
