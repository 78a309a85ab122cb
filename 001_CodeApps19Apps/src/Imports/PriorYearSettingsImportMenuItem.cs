/*
 * Adds a Tools, Utilities menu entry whose click opens the prior-year settings import form as a
 * modal dialog.
 */
using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
	/// <summary>
	/// Tools | Utilities | Import Prior Year Settings: copies the modules' settings from the prior year's school database.
	/// </summary>
	public class PriorYearSettingsImportMenuItem : IMenuItem
	{
		/// <summary>
		/// Always false, so the entry is a clickable item rather than a separator.
		/// </summary>
		public bool IsSeperator
		{
			get { return false; }
		}

		public string[] MenuPath
		{
			get
			{
				// Each read builds one data-dictionary text per menu level, from the top menu
				// down.
				return new string[] {
					ApplicationObjects.DataDictionary.GetText("*.L.TOOLSMENU"),
					ApplicationObjects.DataDictionary.GetText("*.L.TOOLSUTILITIESMENU"),
					ApplicationObjects.DataDictionary.GetText("A.L.PriorYearSettingsImport[...]")
				};
			}
		}

		public void Initialize(ToolStripMenuItem menuitem)
		{
			menuitem.Click += DisplayPriorYearSettingsImport;
			// The tooltip and accessible description share one text.
			menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("A.L.PriorYearSettingsImport(2)");
		}

		private void DisplayPriorYearSettingsImport(object sender, EventArgs e)
		{
			// The using block disposes the form once ShowDialog returns.
			using (FrmPriorYearSettingsImport form = new FrmPriorYearSettingsImport())
			{
				form.ShowDialog();
			}
		}
	}
}
