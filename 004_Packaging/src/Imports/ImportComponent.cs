/*
 * Entry point for the packaging import screen. It lists the imports the current user's roles
 * allow, builds one standard import interface from that list on first request, and passes Run on
 * to the interface's current import.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace DradaVia.ED.Gov.Packaging.Imports
{
	public class ImportComponent : IVisualComponent, IDisposable
	{
		public string DefaultImport { get; set; } = string.Empty;
		public string DefaultImportFile { get; set; } = string.Empty;

		private ImportStandardInterface userInterface;
		private bool disposedValue;

		public Image Icon => Properties.Resources.PackagingSetup.ToBitmap();

        public string Name => PackagingModule.Instance.Name;

        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
		{
			return true;
		}

		public void DisplayHelp()
		{
			Genlib.ShowHelp(GetInterface(), "P", 5254);
		}

		/// <summary>
		/// Each import is offered only when Thread.CurrentPrincipal is in its role. The array keeps
		/// this fixed order and is empty when no role matches.
		/// </summary>
		public IImportOptions[] GetAvailableImports()
		{
			List<IImportOptions> availableImports = new List<IImportOptions>();
			if (Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_ISIR Data"))
			{
				availableImports.Add(new ISIRData());
			}
			if (Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_External Add"))
			{
				availableImports.Add(new ExternalAdd());
			}
			if (Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_External Change"))
			{
				availableImports.Add(new ExternalChange());
			}
			if (Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_Add Fund Amounts"))
			{
				availableImports.Add(new AddFundAmounts());
			}
			return availableImports.ToArray();
		}

		/// <summary>
		/// The import list is taken once, when the interface is first built, and later calls reuse
		/// that interface.
		/// </summary>
		public UserControl GetInterface()
		{
			if (userInterface == null)
			{
				userInterface = new ImportStandardInterface(GetAvailableImports(), PackagingModule.Instance.IdentityCode, DefaultImport, DefaultImportFile);
			}
			return userInterface;
		}

		/// <summary>
		/// GetInterface must be called first, because userInterface is null until then; the result
		/// is false on every call.
		/// </summary>
		public bool Run()
		{
			userInterface.RunCurrentImport();
			return false;
		}

		#region IDisposable Support
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					if (userInterface != null)
					{
						userInterface.Dispose();
					}
				}
				disposedValue = true;
			}
		}
		#endregion
	}
}
