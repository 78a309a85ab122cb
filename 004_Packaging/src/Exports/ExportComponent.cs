/*
 * Builds the module's export screen as a visual component. GetInterface creates one
 * ExportStandardInterface on first call and returns that same instance afterwards; it holds only
 * the export options the current user's roles allow. Run hands the work to that interface's
 * current export, and Dispose releases it. GetInterface must run before Run, because Run uses the
 * cached interface without checking it for null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    public class ExportComponent : IVisualComponent, IDisposable
    {
        private ExportStandardInterface userInterface;

        public Image Icon
        {
            get
            {
                return Properties.Resources.PackagingSetup.ToBitmap();
            }
        }

        public string Name
        {
            get { return PackagingModule.Instance.Name; }
        }

        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        public void DisplayHelp()
        {
            Genlib.ShowHelp(GetInterface(), "P", 5259);
        }

        public UserControl GetInterface()
        {
            if (userInterface == null)
            {
                var optionList = new List<IExportOptions>();
                // The packaging data option is added only when the thread's principal holds this
                // role; otherwise the interface is built with an empty option array.
                if (System.Threading.Thread.CurrentPrincipal.IsInRole("Packaging_EXPORT_Packaging Data"))
                {
                    optionList.Add(new PackagingData());
                }
                userInterface = new ExportStandardInterface(optionList.ToArray(), PackagingModule.Instance.IdentityCode);
            }
            return userInterface;
        }

        public bool Run()
        {
            userInterface.RunCurrentExport();
            // Run returns false whatever RunCurrentExport did, because that call's result is not
            // read.
            return false;
        }

        #region IDisposable Support
        private bool disposedValue = false;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// disposedValue makes repeated calls harmless: the interface is disposed at most once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    userInterface?.Dispose();
                }
                disposedValue = true;
            }
        }
        #endregion
    }
}
