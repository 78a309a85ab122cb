namespace DradaVia.ED.Gov
{
	/// <summary>
	/// The report of an import of prior year settings: what each setting added and the errors.
	/// </summary>
	public interface IPriorYearSettingsImportReport
	{
		/// <summary>
		/// Reports a record added
		/// </summary>
		/// <param name="setting">The setting imported</param>
		/// <param name="key">The key of the record, empty for the setting as a whole</param>
		void PrintAdded(IPriorYearSettingImport setting, string key);

		/// <summary>
		/// Reports a record that could not be added
		/// </summary>
		/// <param name="setting">The setting imported</param>
		/// <param name="key">The key of the record, empty for the setting as a whole</param>
		/// <param name="message">The error: a data dictionary item, or the text itself</param>
		/// <param name="translate">True if the message is a data dictionary item</param>
		void PrintError(IPriorYearSettingImport setting, string key, string message, bool translate = true);
	}
}
