using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Import page of Application Processing: the ISIR import and the application errors import.
    /// </summary>
    public class ImportComponent : IVisualComponent, IDisposable
    {
        /// <summary>
        /// Null until the first call to GetInterface creates the page.
        /// </summary>
        private ImportStandardInterface userInterface;
        private bool disposedValue;

        /// <summary>
        /// No picture of its own
        /// </summary>
        public Image Icon => null;

        /// <summary>
        /// Name of the module
        /// </summary>
        public string Name => ApplicationProcessingModule.Instance.Name;

        /// <summary>
        /// Nothing to do when the page is shown or left
        /// </summary>
        /// <param name="state">The new state</param>
        /// <returns>True</returns>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        /// <summary>
        /// Shows the help of Application Processing
        /// </summary>
        public void DisplayHelp()
        {
            Genlib.ShowHelp(GetInterface(), ApplicationProcessingModule.Instance.IdentityCode);
        }

        /// <summary>
        /// The imports of Application Processing
        /// </summary>
        /// <returns>The imports</returns>
        public IImportOptions[] GetAvailableImports()
        {
            // Each call builds new import objects. The page asks only once, so it keeps its own
            // instances.
            return new IImportOptions[] { new ISIRDataImport(), new AppErrorsImport() };
        }

        /// <summary>
        /// The import page
        /// </summary>
        /// <returns>The page</returns>
        public UserControl GetInterface()
        {
            // The page is built once, and later calls return the same control with its current
            // state.
            if (userInterface == null)
            {
                userInterface = new ImportStandardInterface(GetAvailableImports(), ApplicationProcessingModule.Instance.IdentityCode, string.Empty, string.Empty);
            }

            return userInterface;
        }

        /// <summary>
        /// Runs the import chosen on the page
        /// </summary>
        /// <returns>False: the page stays</returns>
        public bool Run()
        {
            // Run can come before the page was ever asked for, so the page is created first.
            GetInterface();
            userInterface.RunCurrentImport();
            return false;
        }

        /// <summary>
        /// Releases the page
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the page
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (!disposedValue)
            {
                // A page that was never created has nothing to release.
                if (disposing && userInterface != null)
                {
                    userInterface.Dispose();
                }

                disposedValue = true;
            }
        }
    }
}
