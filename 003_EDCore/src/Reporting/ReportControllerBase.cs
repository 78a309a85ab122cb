using System;
using System.Collections.Generic;
using System.Data;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Runs a report: queries its data, sets up the engine and prints record after record.
	/// </summary>
	public abstract class ReportControllerBase : IDisposable
	{
		#region Fields
		/// <summary>
		/// Ids match without regard to case, so "P.R.Name" finds "p.r.name".
		/// </summary>
		private readonly Dictionary<string, string> reportText = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		#endregion

		#region Properties
		/// <summary>
		/// Raised with a message when the report can't be made
		/// </summary>
		public event EventHandler<SingleTypeCancelEventArgs<string>> ReportError;

		/// <summary>
		/// Gets or sets the engine holding the report
		/// </summary>
		public IReportEngine Report { get; protected set; }

		/// <summary>
		/// Gets or sets the name of the report
		/// </summary>
		public string ReportName { get; set; }

		/// <summary>
		/// Gets or sets where the report goes
		/// </summary>
		public PrintingEnum.PrinterOutputOptions OutputTo { get; set; }

		/// <summary>
		/// Gets or sets the password of the report file
		/// </summary>
		public string ReportPassword { get; set; }

		/// <summary>
		/// Gets the number of records printed so far: while a record prints, its index
		/// </summary>
		public int RecordsPrinted { get; protected set; }

		/// <summary>
		/// Gets or sets whether the controller has been disposed
		/// </summary>
		protected bool DisposedValue { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Makes the report: <see cref="QueryData"/>, <see cref="SetupEngine"/>, <see cref="PrintingStarting"/>,
		/// then <see cref="PrintRecord"/> until it returns false
		/// </summary>
		/// <returns>True if the report was made</returns>
		public bool GenerateReport()
		{
			bool success = false;
			try
			{
				// The count is reset so each run counts from zero.
				this.RecordsPrinted = 0;
				// With no records the report stops here. The engine is never set up and false is
				// returned.
				if (this.QueryData() == 0)
				{
					this.OnReportError(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_NOT_FOUND"));
				}
				else if (this.SetupEngine() && this.PrintingStarting())
				{
					// This relies on SetupEngine having set Report. PrintingStarting runs only
					// when SetupEngine returned true.
					this.Report.Title = this.ReportName;
					while (this.PrintRecord())
					{
						this.RecordsPrinted++;
					}
					// The last PrintRecord call, the one that returned false, printed a record
					// too. Records that return true, true, then false give 3.
					this.RecordsPrinted++;
					success = true;
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and raised as ReportError, so the caller gets false
				// instead of an exception.
				ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error);
				this.OnReportError(ex.Message);
			}
			return success;
		}

		/// <summary>
		/// Releases the report engine
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Queries the records of the report
		/// </summary>
		/// <returns>The number of records; none stops the report</returns>
		protected abstract int QueryData();

		/// <summary>
		/// Creates the report engine, starts the report and sets <see cref="Report"/>
		/// </summary>
		/// <returns>True if the report can print</returns>
		protected abstract bool SetupEngine();

		/// <summary>
		/// Handles the start of printing
		/// </summary>
		/// <returns>True if the report goes on</returns>
		protected virtual bool PrintingStarting()
		{
			return true;
		}

		/// <summary>
		/// Prints the record at <see cref="RecordsPrinted"/>
		/// </summary>
		/// <returns>True if there are more records to print</returns>
		protected abstract bool PrintRecord();

		/// <summary>
		/// Loads the texts of a report from tbl_A_ReportText: the rows of that TYPE, each the text
		/// (UserDefinedText) of the item SYSTEM.R.UserDefinedTitle
		/// </summary>
		/// <param name="reporttype">The TYPE of the report's texts</param>
		protected void LoadReportText(string reporttype)
		{
			using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				connection.Open();
				using (IDbCommand command = connection.CreateCommand())
				{
					// The "?" placeholder is positional and is bound by the single parameter added
					// below.
					command.CommandText = "SELECT [SYSTEM], [UserDefinedTitle], [UserDefinedText] FROM tbl_A_ReportText WHERE [TYPE] = ?";
					command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", reporttype));
					using (IDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// Keys look like SYSTEM.R.UserDefinedTitle. A repeated key keeps the
							// last row read, and texts loaded by earlier calls are never cleared.
							this.reportText[string.Format("{0}.R.{1}", reader[0], reader[1])] = Convert.ToString(reader[2]);
						}
					}
				}
			}
		}

		/// <summary>
		/// A text of the report: the loaded report text, else the data dictionary's text, else the default;
		/// "\n" in the text starts a new line
		/// </summary>
		/// <param name="id">Id of the text, like P.R.Name</param>
		/// <param name="dflt">Text used when there is none</param>
		protected string GetText(string id, string dflt = "")
		{
			// A stored two-character "\n" becomes a real line break.
			return this.LookUpText(id, dflt).Replace("\\n", "\n");
		}

		/// <summary>
		/// A text of the report used as a single-line value, like a column heading: as <see cref="GetText"/>,
		/// with line breaks made spaces
		/// </summary>
		/// <param name="id">Id of the text, like P.R.Name</param>
		/// <param name="dflt">Text used when there is none</param>
		protected string GetTextParameter(string id, string dflt = "")
		{
			// The order matters. "\r\n" must become one space before lone '\n' is replaced, or a
			// stray '\r' would remain before the space.
			return this.LookUpText(id, dflt).Replace("\\n", " ").Replace("\r\n", " ").Replace('\n', ' ');
		}

		/// <summary>
		/// Raises <see cref="ReportError"/>
		/// </summary>
		/// <param name="message">The message</param>
		protected void OnReportError(string message)
		{
			this.ReportError?.Invoke(this, new SingleTypeCancelEventArgs<string> { Data = message });
		}

		/// <summary>
		/// Releases the report engine
		/// </summary>
		/// <param name="disposing">True when called from <see cref="Dispose()"/></param>
		protected virtual void Dispose(bool disposing)
		{
			// Later calls do nothing, so the engine is disposed at most once.
			if (!this.DisposedValue)
			{
				if (disposing && this.Report != null)
				{
					this.Report.Dispose();
				}
				this.DisposedValue = true;
			}
		}

		private string LookUpText(string id, string dflt)
		{
			string text;
			// A loaded text that is empty falls through to the data dictionary, the same as a
			// missing one.
			if (!this.reportText.TryGetValue(id, out text) || string.IsNullOrEmpty(text))
			{
				text = ApplicationObjects.DataDictionary.GetText(id);
			}
			// This never returns null: a null dflt gives an empty string.
			return string.IsNullOrEmpty(text) ? dflt ?? string.Empty : text;
		}
		#endregion
	}
}
