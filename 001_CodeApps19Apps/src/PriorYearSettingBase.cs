/*
 * Base for one prior-year setting that can be chosen for import. Subclasses supply the record
 * count and the import itself, and may override dependencies, record selection and the reaction to
 * other settings changing. GroupName, SettingName and Import raise PropertyChanged only when their
 * value actually changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;

namespace DradaVia.ED.Gov
{
	public abstract class PriorYearSettingBase : IPriorYearSettingImport, INotifyPropertyChanged
	{
		private string groupName = string.Empty;
		public string GroupName
		{
			get { return this.groupName; }
			set
			{
				// The comparison ignores case, so a change in case alone is neither stored nor
				// announced. Assigning null stores it, and the next assignment then throws because
				// Equals is called on the null field.
				if (!this.groupName.Equals(value, StringComparison.OrdinalIgnoreCase))
				{
					this.groupName = value;
					this.NotifyPropertyChanged("GroupName");
				}
			}
		}

		private string settingName = string.Empty;
		public string SettingName
		{
			get { return this.settingName; }
			set
			{
				if (!this.settingName.Equals(value, StringComparison.OrdinalIgnoreCase))
				{
					this.settingName = value;
					this.NotifyPropertyChanged("SettingName");
				}
			}
		}

		private bool import = true;
		public bool Import
		{
			get { return import; }
			set
			{
				if (import != value)
				{
					import = value;
					this.NotifyPropertyChanged("Import");
				}
			}
		}

		public abstract int GetCount(IDatabase db);
		public abstract bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress);

		/// <summary>
		/// Returns null by default, not an empty list.
		/// </summary>
		public virtual List<Tuple<string, string>> GetDependecies()
		{
			return null;
		}

		public virtual bool SelectRecords(IDatabase db)
		{
			return true;
		}

		public virtual void OtherSettingImportChanged(string groupname, string settingname, bool import) { }

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
