using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Texts, captions, messages and field definitions of the application.
    /// Items are named Module.Category.Name, optionally followed by (caption index) and [suffix].
    /// </summary>
    public interface IDataDictionary
    {
        /// <summary>
        /// Returns the text of an item
        /// </summary>
        /// <param name="id">Item identifier</param>
        /// <returns>The text, or the identifier when the item doesn't exist</returns>
        string GetText(string id);

        /// <summary>
        /// Shows the message of an item
        /// </summary>
        DialogResult MessageBox(string id, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, bool translate = true);

        /// <summary>
        /// Shows the message of an item, formatted with the arguments
        /// </summary>
        DialogResult MessageBox(string id, object[] args, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None);

        /// <summary>
        /// Shows the message of an item, formatted with one argument
        /// </summary>
        DialogResult MessageBox(string id, object arg, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None);

        /// <summary>
        /// Returns the table.field of a field item
        /// </summary>
        string GetTableName(string id);

        /// <summary>
        /// Returns a part of an item
        /// </summary>
        object GetItemPart(string id, DataDictionaryEnum.DataPart part);

        /// <summary>
        /// Returns the item identifier of a table.field
        /// </summary>
        string GetFieldItem(string tablefield, string module);

        /// <summary>
        /// Returns the items of a named list (Value, Display, Tooltip)
        /// </summary>
        DataTable GetListItems(string listname);

        /// <summary>
        /// Returns the caption of an element
        /// </summary>
        string GetCaption(string id, DataDictionaryEnum.DDElementType type, string module, bool alternate);

        /// <summary>
        /// Returns the caption of a field given as table.field
        /// </summary>
        string GetFieldCaption(string tablefield, string module);

        /// <summary>
        /// Returns the valid entries of an element (Value, Display, Tooltip)
        /// </summary>
        DataTable GetEntryList(string id, DataDictionaryEnum.DDElementType type, string module);

        /// <summary>
        /// Returns the entry restriction value of an element: a mask, or a min|max range
        /// </summary>
        string GetEntryRestrictionValue(string id, DataDictionaryEnum.DDElementType type, string module);

        /// <summary>
        /// Returns the entry restriction type of an element
        /// </summary>
        DataDictionaryEnum.EntryRestritionType GetEntryRestritionType(string id, DataDictionaryEnum.DDElementType type, string module);

        /// <summary>
        /// Sets captions, lengths and formats of the columns of a table from the fields of the named tables
        /// </summary>
        /// <returns>The table</returns>
        DataTable PrepDataTable(DataTable table, string module, params string[] tables);

        /// <summary>
        /// Sets the validation of the columns of a table from the fields of the named tables
        /// </summary>
        void SetDataTableValidators(DataTable table, string module, string[] tables);

        /// <summary>
        /// Translates the texts of a control and its children, and sets up their fields
        /// </summary>
        void InitAllFields(Control control, bool setrequired = true, bool setdefaults = true);

        /// <summary>
        /// Translates the text of one control, or one grid column, and sets up its field
        /// </summary>
        void InitField(object control, bool setrequired, bool setdefaults = true);
    }
}
