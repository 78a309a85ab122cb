/*
 * Exposes the packaging setup screen to the host as a visual component. It supplies an icon, a
 * name taken from the packaging module, and one lazily created PackagingSetup control that is
 * reused until Dispose releases it. Help opens against that control when it exists, and otherwise
 * against the first open form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging.Properties;

namespace DradaVia.ED.Gov.Packaging
{
    public class PackagingSetupComponent : IVisualComponent, IDisposable
    {
        // Variable to determine if Dispose() has been previously called
        private bool disposedValue = false;

        #region IVisualComponent Members

        /// <summary>
        /// Icon.ToBitmap builds a new bitmap on each read of this property.
        /// </summary>
        public Image Icon => Resources.PackagingSetup.ToBitmap();

        private PackagingSetup userInterface;

        public String Name => PackagingModule.Instance.Name;

        public UserControl GetInterface()
        {
            // The control is created on the first request, and the same instance is returned after
            // that.
            if (null == userInterface)
                userInterface = new PackagingSetup();

            return userInterface;
        }

        public void DisplayHelp()
        {
            // Using the free floating user control instance (if it exists), determine the form it should attach to

            Control c;
            if (userInterface == null)
                c = Application.OpenForms[0];
            else
                c = userInterface;
            Genlib.ShowHelp(c, "P", 215);
        }

        public Boolean ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            // Activation changes are always accepted, and Run always reports success.
            return true;
        }

        public Boolean Run()
        {
            return true;
        }

        #endregion IVisualComponent Members

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second call do nothing, so the control is released only once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    userInterface?.Dispose();
                    userInterface = null;
                }


                disposedValue = true;
            }
        }

        #endregion IDisposable Support
    }
}
