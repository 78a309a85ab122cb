using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FileHelpers;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Converts a field of an import file by the definition of its data dictionary item: the value is
    /// read as the type of the record field (or of the item), and checked against the item's valid entries
    /// when it has a list. A value that fails is reported as a <see cref="FieldError"/> and read as no value.
    /// </summary>
    public class DataDictionaryImportFieldConverter : ConverterBase
    {
        /// <summary>
        /// Type of the record field, set by FileHelpers on the converters it creates for a record layout
        /// </summary>
        private static readonly FieldInfo DestinationType = typeof(ConverterBase).GetField("mDestinationType", BindingFlags.Instance | BindingFlags.NonPublic);

        [ThreadStatic]
        private static List<FieldError> fieldErrors;

        private readonly string fieldItem;
        private readonly bool required;
        private readonly string format;
        private readonly string defaultValue;
        private readonly bool isWarning;
        private bool itemLoaded;
        private Type itemType;
        private DataTable validEntries;

        /// <summary>
        /// Converts by a data dictionary item; a blank value is allowed
        /// </summary>
        /// <param name="fielditem">The data dictionary item, e.g. B.F.SSNORIG</param>
        public DataDictionaryImportFieldConverter(string fielditem)
            : this(fielditem, false)
        {
        }

        /// <summary>
        /// Converts by a data dictionary item
        /// </summary>
        /// <param name="fielditem">The data dictionary item</param>
        /// <param name="required">True if a blank value is an error</param>
        public DataDictionaryImportFieldConverter(string fielditem, bool required)
            : this(fielditem, required, string.Empty, string.Empty, false)
        {
        }

        /// <summary>
        /// Converts by a data dictionary item
        /// </summary>
        /// <param name="fielditem">The data dictionary item</param>
        /// <param name="required">True if a blank value is an error</param>
        /// <param name="format">Format of a date in the file, e.g. yyyyMMdd; empty for the current culture's</param>
        /// <param name="defaultvalue">Value read in place of a blank one; empty for none</param>
        /// <param name="iswarning">True if a value that fails is a warning: the record is kept, the field left out</param>
        public DataDictionaryImportFieldConverter(string fielditem, bool required, string format, string defaultvalue, bool iswarning)
        {
            this.fieldItem = fielditem;
            this.required = required;
            this.format = format ?? string.Empty;
            this.defaultValue = defaultvalue ?? string.Empty;
            this.isWarning = iswarning;
        }

        /// <summary>
        /// Emitted when a value fails; the handlers take the error
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<FieldError>> ValidationError;

        /// <summary>
        /// Errors found on this thread by converters without a ValidationError handler
        /// (those FileHelpers creates for a record layout); the file readers move them into the record read
        /// </summary>
        public static List<FieldError> FieldErrors
        {
            get
            {
                if (fieldErrors == null)
                {
                    fieldErrors = new List<FieldError>();
                }

                return fieldErrors;
            }
        }

        /// <summary>
        /// Blank values are handled here, so that a required one can be reported
        /// </summary>
        protected override bool CustomNullHandling => true;

        /// <summary>
        /// Converts the text of the field
        /// </summary>
        /// <param name="from">Text read from the file</param>
        /// <returns>The value, or no value (null, or the type's MinValue for a value type that can't be null) if it fails</returns>
        public override object StringToField(string from)
        {
            LoadItem();
            Type destination = DestinationType?.GetValue(this) as Type;
            bool nullable = destination == null || !destination.IsValueType || Nullable.GetUnderlyingType(destination) != null;
            Type target = destination == null ? this.itemType : Nullable.GetUnderlyingType(destination) ?? destination;
            string text = (from ?? string.Empty).Trim();

            if (text.Length == 0)
            {
                text = this.defaultValue;
            }

            if (text.Length == 0)
            {
                if (this.required)
                {
                    OnValidationError(text, "*.M.ENTRY_REQUIRED");
                }

                return NoValue(target, nullable);
            }

            object value = Parse(text, target);
            if (value == null || !IsValidEntry(text, value))
            {
                OnValidationError(text, "*.M.INVALID_VALUE2");
                return NoValue(target, nullable);
            }

            return value;
        }

        private static object NoValue(Type target, bool nullable)
        {
            if (nullable)
            {
                return null;
            }

            if (target == typeof(bool))
            {
                return false;
            }

            FieldInfo minimum = target.GetField("MinValue", BindingFlags.Public | BindingFlags.Static);
            return minimum != null ? minimum.GetValue(null) : Activator.CreateInstance(target);
        }

        private static bool IsIntegral(Type type)
        {
            return type == typeof(int) || type == typeof(short) || type == typeof(long) || type == typeof(byte);
        }

        private object Parse(string text, Type target)
        {
            if (target == typeof(string))
            {
                return text;
            }

            if (target == typeof(bool))
            {
                switch (text.ToUpperInvariant())
                {
                    case "Y":
                    case "YES":
                    case "T":
                    case "TRUE":
                    case "1":
                        return true;
                    case "N":
                    case "NO":
                    case "F":
                    case "FALSE":
                    case "0":
                        return false;
                    default:
                        return null;
                }
            }

            if (target == typeof(DateTime))
            {
                DateTime date;
                bool parsed = this.format.Length > 0
                    ? DateTime.TryParseExact(text, this.format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    : DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
                return parsed ? (object)date : null;
            }

            decimal number;
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                if (IsIntegral(target) && decimal.Truncate(number) != number)
                {
                    return null;
                }

                try
                {
                    return Convert.ChangeType(number, target, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    return null;
                }
            }

            return null;
        }

        private bool IsValidEntry(string text, object value)
        {
            if (this.validEntries == null)
            {
                return true;
            }

            string converted = Convert.ToString(value, CultureInfo.InvariantCulture);
            return this.validEntries.Rows.Cast<DataRow>().Any(row =>
                string.Equals(Convert.ToString(row["Value"], CultureInfo.InvariantCulture).Trim(), text, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Convert.ToString(row["Value"], CultureInfo.InvariantCulture).Trim(), converted, StringComparison.OrdinalIgnoreCase));
        }

        private void LoadItem()
        {
            if (!this.itemLoaded)
            {
                IDataDictionary dictionary = ApplicationObjects.DataDictionary;
                this.itemType = dictionary.GetItemPart(this.fieldItem, DataDictionaryEnum.DataPart.PrimitiveType) as Type ?? typeof(string);
                object restriction = dictionary.GetItemPart(this.fieldItem, DataDictionaryEnum.DataPart.EntryRestritionType);
                if (restriction is DataDictionaryEnum.EntryRestritionType type
                    && (type == DataDictionaryEnum.EntryRestritionType.List || type == DataDictionaryEnum.EntryRestritionType.SQLQuery))
                {
                    this.validEntries = dictionary.GetItemPart(this.fieldItem, DataDictionaryEnum.DataPart.ValidationList) as DataTable;
                }

                this.itemLoaded = true;
            }
        }

        private void OnValidationError(string text, string messageid)
        {
            FieldError error = new FieldError();
            error.Field = ApplicationObjects.DataDictionary.GetText(this.fieldItem);
            error.FieldItem = this.fieldItem;
            error.Value = text;
            error.Message = ApplicationObjects.DataDictionary.GetText(messageid);
            error.IsWarning = this.isWarning;

            EventHandler<SingleTypeCancelEventArgs<FieldError>> handler = ValidationError;
            if (handler != null)
            {
                SingleTypeCancelEventArgs<FieldError> args = new SingleTypeCancelEventArgs<FieldError>();
                args.Data = error;
                handler(this, args);
            }
            else
            {
                FieldErrors.Add(error);
            }
        }
    }
}
