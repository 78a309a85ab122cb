using System;
using System.Data;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Encapsulates the DataRow Object
    /// </summary>
    public abstract class EncapsulatingDataRowView : EncapsulatingObject<DataRowView>
    {
        /// <summary>
        /// Retrieves the value in the field specified.
        /// </summary>
        /// <typeparam name="F">The type that the value will be returned as.</typeparam>
        /// <param name="fieldname">The name of the field.</param>
        /// <returns>The value in the field specified or the default value if none is found.</returns>
        public override F GetField<F>(string fieldname)
        {
            // Passes default(F) as the fallback: null for reference types, zero or false for value
            // types.
            return this.GetField<F>(fieldname, default(F));
        }

        /// <summary>
        /// Retrieves the value in the field specified.
        /// </summary>
        /// <typeparam name="F">The type that the value will be returned as.</typeparam>
        /// <param name="fieldname">The name of the field.</param>
        /// <param name="defaultvalue">The default value to return if value if none is found.</param>
        /// <returns>The value in the field specified or the defalut value specified.</returns>
        public override F GetField<F>(string fieldname, F defaultvalue)
        {
            // Without a row, or when the column holds DBNull, the caller's default comes back.
            F retval = defaultvalue;

            if (OwningObject != null && !DBNull.Value.Equals(OwningObject[fieldname]))
            {
                // This is a direct cast, so F must be the stored type exactly. An int column read
                // as long throws InvalidCastException instead of converting.
                retval = (F)OwningObject[fieldname];
            }

            return retval;
        }

        /// <summary>
        /// Gets the state of the object.
        /// </summary>
        /// <returns>The state of the object.</returns>
        public override EncapsulatingObject<DataRowView>.ItemState GetState()
        {
            ItemState retval = ItemState.Unchanged;

            if (OwningObject != null)
            {
                switch (OwningObject.Row.RowState)
                {
                    // A Detached row has not yet been added to a table, so it counts as new.
                    case DataRowState.Added:
                    case DataRowState.Detached:
                        retval = ItemState.Added;
                        break;
                    // Deleted is reported as Modified. Unchanged, any other state, and a missing
                    // row all leave Unchanged.
                    case DataRowState.Deleted:
                    case DataRowState.Modified:
                        retval = ItemState.Modified;
                        break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Sets the value of a field.
        /// </summary>
        /// <param name="fieldname">The field name to modify.</param>
        /// <param name="value">The value that should be put into the field.</param>
        /// <returns>True if the field was modified; false if it was not.</returns>
        public override bool SetField(string fieldname, object value)
        {
            bool retval = false;
            if (OwningObject != null)
            {
                try
                {
                    // Null is stored as DBNull so GetField turns it back into the default value.
                    OwningObject[fieldname] = value == null ? DBNull.Value : value;
                    retval = true;
                }
                catch (DataException ex)
                {
                    // Only DataException is caught and logged; any other exception reaches the
                    // caller.
                    ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity.Default);
                    retval = false;
                }
            }

            return retval;
        }
    }
}
