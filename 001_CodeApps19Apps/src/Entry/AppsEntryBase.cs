using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
	/// <summary>
	/// Base of the Application Processing tabs of the student database: display state, the open student
	/// and the menu items of <see cref="AppsToolbars"/> that the tabs share.
	/// </summary>
	public abstract class AppsEntryBase
	{
		private VisualComponentEnum.ComponentState displayState;

		/// <summary>
		/// State of the tab
		/// </summary>
		public VisualComponentEnum.ComponentState DisplayState
		{
			get { return displayState; }
			protected set
			{
				// The event is raised only on an actual change; setting the same state again
				// raises nothing.
				if (displayState != value)
				{
					displayState = value;
					OnDisplayStateChanged();
				}
			}
		}

		/// <summary>
		/// Icon of the tab
		/// </summary>
		public Image Icon
		{
			get { return null; }
		}

		/// <summary>
		/// A tab has nothing to run
		/// </summary>
		public bool Run()
		{
			return true;
		}

		/// <summary>
		/// Raised when the state of the tab changes
		/// </summary>
		public event EventHandler<EventArgs> DisplayStateChanged;

		protected void OnDisplayStateChanged() => DisplayStateChanged?.Invoke(this, new EventArgs());

		/// <summary>
		/// Tells whether the tab lets the open student change
		/// </summary>
		public abstract bool CanChangeStudent();

		/// <summary>
		/// Tells the tab the open student changed
		/// </summary>
		public abstract void SetStudent(StudentChangedEventArgs studentinfo);

		/// <summary>
		/// The open student
		/// </summary>
		protected IStudent CurrentStudent { get; set; }

		/// <summary>
		/// Handles the menu items the toolbars leave to the tab: List Changes
		/// </summary>
		protected void Toolbars_MenuClicked(object sender, SingleTypeCancelEventArgs<string> e)
		{
			// The item is known by the Name that AppsToolbars passes on, compared ignoring case.
			// With no open student the click is ignored, which ShowListChanges relies on.
			if (string.Equals(e.Data, "ListChangesToolStripMenuItem", StringComparison.OrdinalIgnoreCase) && CurrentStudent != null)
			{
				ShowListChanges();
			}
		}

		/// <summary>
		/// Shows the changes of the active ISIR transaction of the open student
		/// </summary>
		protected void ShowListChanges()
		{
			string nameID = null;
			string activeTransaction = null;
			using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				connection.Open();
				using (IDbCommand command = connection.CreateCommand())
				{
					// The join on ACTIVETRANS returns only the active transaction, and just the
					// first row read is used.
					command.CommandText = "SELECT tbl_E_ISIR.NAMEID, tbl_E_ISIR.TRANS FROM tbl_A_Demographic INNER JOIN tbl_E_ISIR ON (tbl_A_Demographic.SSNORIG = tbl_E_ISIR.SSNORIG AND tbl_A_Demographic.NAMEID = tbl_E_ISIR.NAMEID AND tbl_A_Demographic.ACTIVETRANS = tbl_E_ISIR.TRANS) WHERE tbl_A_Demographic.SSNORIG = ?";
					command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", CurrentStudent.OriginalSSN));
					using (IDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							nameID = reader.GetString(0);
							activeTransaction = reader.GetString(1);
						}
					}
				}
			}

			// This is also reached when the student has no demographic row at all.
			if (activeTransaction == null)
			{
				//no active ISIR transaction: nothing to list
				ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_FOUND", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			using (FrmListChangesView listChanges = new FrmListChangesView())
			{
				listChanges.CurrentStudent = CurrentStudent;
				listChanges.OriginalSSN = CurrentStudent.OriginalSSN;
				listChanges.NameID = nameID;
				listChanges.Active_Transaction = activeTransaction;
				listChanges.ShowDialog();
			}
		}
	}
}
