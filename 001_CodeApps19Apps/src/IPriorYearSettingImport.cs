using System;
using System.Collections.Generic;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A setting of a module that can be copied from the prior year's school database, as the modules
	/// hand them out for the coordination request GetPriorYearSettingsOptions.
	/// </summary>
	public interface IPriorYearSettingImport
	{
		/// <summary>
		/// Group of the setting, like "Packaging Setup"
		/// </summary>
		string GroupName { get; }

		/// <summary>
		/// Name of the setting
		/// </summary>
		string SettingName { get; }

		/// <summary>
		/// Whether the setting is to be imported
		/// </summary>
		bool Import { get; set; }

		/// <summary>
		/// Number of records of the setting to import from the prior year's database
		/// </summary>
		/// <param name="db">The prior year's school database</param>
		int GetCount(IDatabase db);

		/// <summary>
		/// Copies the setting into the school database, telling the report what was added and what failed
		/// </summary>
		/// <param name="db">The prior year's school database</param>
		/// <param name="report">The report of the import</param>
		/// <param name="progress">Takes a step for each record handled</param>
		/// <returns>True if the import went through</returns>
		bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress);

		/// <summary>
		/// The settings (group, setting) this one needs
		/// </summary>
		List<Tuple<string, string>> GetDependecies();

		/// <summary>
		/// Lets the user choose the records to import
		/// </summary>
		/// <param name="db">The prior year's school database</param>
		/// <returns>True if records were chosen</returns>
		bool SelectRecords(IDatabase db);

		/// <summary>
		/// Tells the setting whether another setting is to be imported
		/// </summary>
		void OtherSettingImportChanged(string groupname, string settingname, bool import);
	}
}
