/*
 * Plugs the FAFSA screen into the host as an entry component. GetInterface creates the
 * FAFSAEntryUI on first use, and GetMenuBar and GetToolBars create an AppsToolbars on first use
 * and trim it for this screen. The two URLs come from coordination requests and are pushed into
 * both the UI and the toolbars. ActiveStateChanged and SetStudent bring in activation and student
 * changes and keep the UI's SSN, the toolbars' student and the caption in step. While the screen
 * is active, leaving it or changing student first asks the user to confirm, and a No answer makes
 * the call return false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
	public class FAFSAEntryComponent : AppsEntryBase, IEntry, IDisposable
	{
		#region Private Members

		/// <summary>
		/// This is created by the first GetInterface call and then reused. GetMenuBar writes the
		/// URLs into it directly, so GetInterface must have run before GetMenuBar.
		/// </summary>
		private FAFSAEntryUI userInterface;
		private AppsToolbars toolbars;
		/// <summary>
		/// These are filled by InitializeURLs and then copied into the UI and the toolbars.
		/// </summary>
		private string faaMainURL = string.Empty;
		private string faaAccessURL = string.Empty;
		#endregion

		#region IVisualComponent Members

		public string Name
		{
			get { return ApplicationObjects.DataDictionary.GetText("A.L.FAFSA"); }
		}

		#endregion

		#region IEntry Members

		public int PreferredIndex
		{
			get { return 1; }
		}
		public string FAAMainURL
		{
			get { return faaMainURL; }
			set { faaMainURL = value; }
		}
		public string FAAAccessURL
		{
			get { return faaAccessURL; }
			set { faaAccessURL = value; }
		}

		public void DisplayHelp()
		{
		}

		/// <summary>
		/// True while this screen is the active one; it controls the leave confirmations in
		/// ActiveStateChanged and CanChangeStudent and the reload in SetStudent.
		/// </summary>
		bool isActive = false;
		public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
		{
			bool retVal = true;
			// The user is asked only when an active screen is being moved to another state. Yes
			// returns true and clears isActive; No returns false and keeps isActive true, so the
			// next attempt asks again.
			if ((isActive) && (state != VisualComponentEnum.ActivationState.Active))
			{
				retVal = ApplicationObjects.DataDictionary.MessageBox("A.M.LeavingFAAAccess", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes; 
				isActive = !retVal;
			}
			else
			{
				// Every other call records whether the screen is now active and refreshes the
				// caption, SSN and automation dialog, even when it stays inactive.
				isActive = state == VisualComponentEnum.ActivationState.Active;
				if (CurrentStudent != null)
				{
					// The caption has the form "[(ssn) name]", with both parts formatted by
					// Genlib.
					ApplicationProcessingModule.Instance.ParentApplication.SetCaption(String.Format("[({0}) {1}]", Genlib.FormatSSN(CurrentStudent.OriginalSSN), Genlib.FormatName(CurrentStudent.FirstName, CurrentStudent.MiddleName, CurrentStudent.LastName, true)));
					userInterface.OriginalSSN = CurrentStudent.OriginalSSN;
					if (toolbars != null)
						toolbars.CurrentStudent = CurrentStudent;
				}
				else
					userInterface.OriginalSSN = null;
				userInterface.LoadAutomationDialog();
			}
			return retVal;
		}

		public System.Windows.Forms.UserControl GetInterface()
		{
			if (userInterface == null)
			{
				userInterface = new FAFSAEntryUI();
			}
			// The URLs are copied on every call, so the UI receives whatever InitializeURLs
			// fetched last.
			userInterface.FAAAccessURL = FAAAccessURL;
			userInterface.FAAMainURL = FAAMainURL;
			return userInterface;
		}

		/// <summary>
		/// Returns the MenuStrip for this control and/or whether a new menu strip should be created
		/// </summary>
		/// <remarks>The MenuStrip is built in memory if it doesn't exist</remarks>
		/// <returns></returns>
		public System.Windows.Forms.MenuStrip GetMenuBar()
		{
			// InitializeURLs runs on every call, so the URLs are fetched again each time the menu
			// bar is requested.
			if (toolbars == null)
				InitToolbars();
			InitializeURLs();
			toolbars.FAAAccessURL = FAAAccessURL;
			toolbars.FAAMainURL = FAAMainURL;
			userInterface.FAAAccessURL = FAAAccessURL;
			userInterface.FAAMainURL = FAAMainURL;
			return toolbars.StudentMenu;
		}


		public System.Windows.Forms.ToolStrip[] GetToolBars()
		{
			if (toolbars == null)
				InitToolbars();
			// The component's own toolbar comes first, followed by the module's shared
			// open-student toolbar.
			return new[]{toolbars.WebToolbar, ApplicationProcessingModule.Instance.OpenStudentBar.ToolStrip};
		}

		#endregion

		#region IDisposable Members
		#region IDisposable Members

		bool disposedValue = false;
		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
		protected virtual void Dispose(bool disposing)
		{
			// disposedValue makes any repeat call do nothing; the UI and the toolbars are disposed
			// and set to null only on the disposing path.
			if (!disposedValue)
			{
				if (disposing)
				{
					if (userInterface != null)
					{
						userInterface.Dispose();
						userInterface = null;
					}
					if (toolbars != null)
					{
						toolbars.Dispose();
						toolbars = null;
					}
				}
			}
			disposedValue = true;
		}

		#endregion

		#region IWebEntry Members

		public override bool CanChangeStudent()
		{
			bool retVal = true;
			// An inactive screen never blocks a student change; an active one blocks it only when
			// the user answers No.
			if (isActive)
			{
				//Warn the user before leaving the FAFSA screen
				if (ApplicationObjects.DataDictionary.MessageBox("A.M.LeavingFAAAccess", MessageBoxButtons.YesNo, MessageBoxIcon.Warning).Equals(DialogResult.No))
				{
					retVal = false;
				}
			}
			return retVal;
		}

		public override void SetStudent(StudentChangedEventArgs studentinfo)
		{
			CurrentStudent = studentinfo.Student;
			if (toolbars != null)
				toolbars.CurrentStudent = CurrentStudent;
			//The UI is disabled if a student is not selected
			DisplayState = studentinfo.Operation == StudentChangingEnum.StudentChangedAction.StudentChanged ? VisualComponentEnum.ComponentState.Enabled : VisualComponentEnum.ComponentState.Disabled;
			// Only an active screen reloads right away; an inactive one picks up the student in
			// ActiveStateChanged on its next activation. A null student passes a null SSN.
			if (isActive && userInterface != null)
			{
				userInterface.OriginalSSN = CurrentStudent?.OriginalSSN;
				userInterface.LoadAutomationDialog();
			}
		}

		#endregion

		#region IWebEntry Methods
		/// <summary>
		/// Initializes the web toolbar
		/// </summary>
		private void InitToolbars()
		{
			// The new toolbar receives the current student immediately, because SetStudent only
			// updates toolbars that already exist.
			toolbars = new AppsToolbars
			{
				CurrentStudent = CurrentStudent
			};
			// Process is looked up among the top-level items only, while the View items below are
			// searched recursively. Each removal goes through the item's current parent and is
			// skipped when no item with that name is found.
			ToolStripItem[] items = toolbars.StudentMenu.Items.Find("processToolStripMenuItem", false);
			if (items.Length > 0)
				items[0].GetCurrentParent().Items.Remove(items[0]);
			items = toolbars.StudentMenu.Items.FindItems("cODAcceptedStudentIDToolStripMenuItem", true);
			if (items.Length > 0)
				items[0].GetCurrentParent().Items.Remove(items[0]);
			items = toolbars.StudentMenu.Items.FindItems("fAAAccessToCPSOnlineToolStripMenuItem", true);
			if (items.Length > 0)
				items[0].GetCurrentParent().Items.Remove(items[0]);
			items = toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);
			if (items.Length > 0)
				items[0].Enabled = false;
			// Save and print are disabled both in the menu and on the toolbar buttons, so this
			// screen does not raise MenuClicked for them.
			foreach (string item in new[] { "saveToolStripMenuItem", "printToolStripMenuItem" })
			{
				items = toolbars.StudentMenu.Items.FindItems(item, true);
				if (items.Length > 0)
					items[0].Enabled = false;
			}
			foreach (string item in new[] { "saveButton", "printButton" })
			{
				items = toolbars.WebToolbar.Items.Find(item, false);
				if (items.Length > 0)
					items[0].Enabled = false;
			}
			// The list-changes item is hidden by default in AppsToolbars; once shown here, its
			// clicks reach Toolbars_MenuClicked through MenuClicked.
			items = toolbars.StudentMenu.Items.FindItems("ListChangesToolStripMenuItem", true);
			if (items.Length > 0)
				items[0].Visible = true;
			toolbars.MenuClicked += Toolbars_MenuClicked;
			//Is there NSLDS Data for this student?
			CoordinateEventArgs arg = new CoordinateEventArgs();
			arg.DestinationIdentifierCode = "B";
			arg.Hint = "Has_NSLDS";
			ApplicationProcessingModule.Instance.OnRequestCoordination(ref arg);
			// This is the same query the View menu repeats each time it opens; if no handler takes
			// the request, the item keeps its default enabled state.
			if (arg.Handled)
			{
				items = toolbars.StudentMenu.Items.FindItems("nSLDSToolStripMenuItem", true);
				items[0].Enabled = Convert.ToBoolean(arg.Data);
			}
			//Adding the menu to ensure events are setup
			ApplicationProcessingModule.Instance.OpenStudentBar?.AttachMenu(toolbars.StudentMenu);
		}
		/// <summary>
		/// Retrieves the IFAP and FAA Access URLs through a coordination request
		/// </summary>
		private void InitializeURLs()
		{
			// One request object serves both lookups. Hint and destination stay set, and Data is
			// reset before each call because the answer comes back in it.
			CoordinateEventArgs coordinateRequest = new CoordinateEventArgs();
			coordinateRequest.DestinationIdentifierCode = "B";
			coordinateRequest.Hint = "GetFAAURL";
			//Retrieve the IFAP URL
			coordinateRequest.Data = "FAAMAINURL";
			// A failed request or a null answer leaves the earlier value in place, which starts
			// out empty, and an empty URL makes the matching toolbar link do nothing.
			if (ApplicationProcessingModule.Instance.OnRequestCoordination(ref coordinateRequest))
			{
				if (coordinateRequest.Data != null)
					FAAMainURL = coordinateRequest.Data.ToString();
			}
			//Retrieve the FAA Access URL
			coordinateRequest.Data = "FAAURL";
			if (ApplicationProcessingModule.Instance.OnRequestCoordination(ref coordinateRequest))
			{
				if (coordinateRequest.Data != null)
					FAAAccessURL = coordinateRequest.Data.ToString();
			}
		}
		#endregion

	}
}
