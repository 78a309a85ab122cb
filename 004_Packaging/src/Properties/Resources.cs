using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DradaVia.ED.Gov.Packaging.Properties
{
    /// <summary>
    /// The packaging module's images and icons, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Gets the resource manager of the module's resources.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DradaVia.ED.Gov.Packaging.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// Gets or sets the culture the resources are read for.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Gets the icon of the packaging module's screens.
        /// </summary>
        internal static Icon PackagingSetup
        {
            get { return (Icon)ResourceManager.GetObject("PackagingSetup", Culture); }
        }
    }
}
