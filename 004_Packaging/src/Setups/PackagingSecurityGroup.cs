using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Setups
{
    /// <summary>
    /// Security group listed under the packaging module's name, with the same setup icon.
    /// </summary>
    public class PackagingSecurityGroup: SecurityGroupBase
    {
        public PackagingSecurityGroup()
        {
            // Let the name of the tool be the name of the security group
            this.Name = PackagingModule.Instance.Name;
        }

        public override Image Icon
        {
            get { return DradaVia.ED.Gov.Packaging.Properties.Resources.PackagingSetup.ToBitmap(); }
        }
    }
}
