/*
 * Collects the outcome of each imported prior year setting record as it is reported, then prints
 * the collected lines as a three-column table grouped by setting. PrintAdded and PrintError append
 * entries under a shared lock, and QueryData, SetupEngine and PrintRecord then read them, with
 * PrintRecord walking the list by RecordsPrinted. Consecutive entries of one group and setting
 * share a heading and get their own subtotals. The last entry also prints the grand totals and
 * writes the table. Output either prints the report or saves it as a temporary PDF and shows a
 * preview.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
	/// <summary>
	/// Collects what the prior year settings add and the errors while they import, then prints them
	/// setting by setting.
	/// </summary>
	public class PriorYearSettingsImportReport : ReportControllerBase, IPriorYearSettingsImportReport
	{
		#region Fields
		private readonly object sync = new object();
		private readonly List<Entry> entries = new List<Entry>();
		/// <summary>
		/// Built by SetupEngine and filled by PrintRecord; rowNumber is the next free row in it.
		/// </summary>
		private IFixedFormatReportTable table;
		private int rowNumber;
		/// <summary>
		/// These count only the setting being printed and are reset at its first entry; the grand
		/// totals come from RecordsAdded and RecordsInError instead.
		/// </summary>
		private int added;
		private int errors;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the prior year's database the settings came from
		/// </summary>
		public string PriorYearDatabase { get; set; }

		/// <summary>
		/// Gets the number of records added
		/// </summary>
		public int RecordsAdded
		{
			get { lock (sync) { return entries.FindAll(x => x.Added).Count; } }
		}

		/// <summary>
		/// Gets the number of errors
		/// </summary>
		public int RecordsInError
		{
			get { lock (sync) { return entries.FindAll(x => !x.Added).Count; } }
		}
		#endregion

		#region IPriorYearSettingsImportReport
		/// <inheritdoc/>
		public void PrintAdded(IPriorYearSettingImport setting, string key)
		{
			lock (sync)
			{
				entries.Add(new Entry(setting, key, true, ApplicationObjects.DataDictionary.GetText("*.L.ADDED")));
			}
		}

		/// <inheritdoc/>
		public void PrintError(IPriorYearSettingImport setting, string key, string message, bool translate = true)
		{
			lock (sync)
			{
				// With translate true the message is used as a data dictionary key and its text is
				// stored; with false the message is stored as given.
				entries.Add(new Entry(setting, key, false, translate ? ApplicationObjects.DataDictionary.GetText(message) : message));
			}
		}
		#endregion

		#region Output
		/// <summary>
		/// Makes the report and sends it where <see cref="ReportControllerBase.OutputTo"/> says: the printer or the screen
		/// </summary>
		/// <returns>True if the report was made</returns>
		public bool Output()
		{
			if (!GenerateReport())
			{
				return false;
			}

			if (OutputTo == PrintingEnum.PrinterOutputOptions.Printer)
			{
				return Report.Print();
			}

			// A GUID name gives each preview its own file in the temp folder, and the file is
			// registered with TempFiles before the preview opens it.
			string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".pdf");
			if (Report.Save(filename, string.Empty))
			{
				ApplicationObjects.TempFiles.AddFile(filename, false);
				ApplicationProcessingModule.Instance.ParentApplication.PrintPreview(filename);
				return true;
			}
			return false;
		}
		#endregion

		#region ReportControllerBase
		protected override int QueryData()
		{
			lock (sync)
			{
				return entries.Count;
			}
		}

		protected override bool SetupEngine()
		{
			IFixedFormatReportEngine report = ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
			report.NewReport(1);
			report.InitStandardHeader(ApplicationProcessingModule.Instance.Name, ReportName, PriorYearDatabase ?? string.Empty, string.Empty, false);
			Report = report;

			table = report.InsertTable(3);
			table.SetColumnStats(0, 34, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
			table.SetColumnStats(1, 20, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);
			table.SetColumnStats(2, 38, PrintingEnum.Justification.Left, 1, PrintingEnum.WrappingMode.WordWrap);

			int curRow = 0;
			table.InsertText(curRow, 0, GetText("A.R.PriorYearSetting", "Setting"));
			table.InsertText(curRow, 1, GetText("A.R.PriorYearKey", "Record"));
			table.InsertText(curRow++, 2, GetText("A.R.PriorYearResult", "Result"));
			table.InsertSeparatorLine(curRow++);
			// The heading row and the separator, rows 0 and 1, are both marked as row headers, so
			// entries start at row 2.
			for (int i = 0; i < curRow; i++)
			{
				table.SetRowHeader(i, true);
			}

			rowNumber = curRow;
			added = 0;
			errors = 0;
			return true;
		}

		protected override bool PrintRecord()
		{
			Entry entry;
			Entry next;
			lock (sync)
			{
				entry = entries[RecordsPrinted];
				next = RecordsPrinted + 1 < entries.Count ? entries[RecordsPrinted + 1] : null;
			}

			// An entry opens a new setting when it is the first entry or when its group or setting
			// differs, ignoring case, from the entry before it. Entries are not sorted, so a
			// setting reported in two separate runs gets two headings.
			bool firstOfSetting = RecordsPrinted == 0 || !SameSetting(entries[RecordsPrinted - 1], entry);
			if (firstOfSetting)
			{
				added = 0;
				errors = 0;
				table.InsertText(rowNumber, 0, string.Format("{0} - {1}", entry.Group, entry.Setting));
			}

			table.InsertText(rowNumber, 1, entry.Key);
			table.InsertText(rowNumber++, 2, entry.Message);
			if (entry.Added)
			{
				added++;
			}
			else
			{
				errors++;
			}

			//totals of the setting after its last record
			if (next == null || !SameSetting(entry, next))
			{
				// For entries A/x added, A/y error and B/z added, the row after A/y reads 1 added
				// and 1 error. The extra row increment then leaves an empty row before B's
				// heading.
				table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Right);
				table.InsertText(rowNumber, 0, GetText("A.R.PriorYearAdded", "Records added:"));
				table.InsertText(rowNumber, 1, added);
				table.InsertText(rowNumber++, 2, string.Format("{0} {1}", GetText("A.R.PriorYearErrors", "Errors:"), errors));
				rowNumber++;
			}

			// Only the last entry reaches this block, so the grand totals and WriteToReport run
			// once, and returning false then ends the printing.
			if (next == null)
			{
				table.InsertSeparatorLine(rowNumber++);
				table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Right);
				table.InsertText(rowNumber, 0, GetText("A.R.PriorYearTotalAdded", "Total records added:"));
				table.InsertText(rowNumber++, 1, RecordsAdded);
				table.SetCellJustification(rowNumber, 0, PrintingEnum.Justification.Right);
				table.InsertText(rowNumber, 0, GetText("A.R.PriorYearTotalErrors", "Total errors:"));
				table.InsertText(rowNumber++, 1, RecordsInError);
				table.WriteToReport();
			}

			return next != null;
		}

		private static bool SameSetting(Entry first, Entry second)
		{
			return string.Equals(first.Group, second.Group, StringComparison.OrdinalIgnoreCase) && string.Equals(first.Setting, second.Setting, StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		/// <summary>
		/// A line of the report
		/// </summary>
		private class Entry
		{
			public Entry(IPriorYearSettingImport setting, string key, bool added, string message)
			{
				// A null setting gives an empty group and setting name, so all such entries
				// compare as one setting.
				Group = setting == null ? string.Empty : setting.GroupName;
				Setting = setting == null ? string.Empty : setting.SettingName;
				Key = key ?? string.Empty;
				Added = added;
				Message = message ?? string.Empty;
			}

			public string Group { get; }

			public string Setting { get; }

			public string Key { get; }

			public bool Added { get; }

			public string Message { get; }
		}
	}
}
