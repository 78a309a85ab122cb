/*
 * Options control for the external add import; ExternalAdd.Run reads its check box into
 * PrintAdded.
 */
using System.Windows.Forms;

using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public partial class ExternalAddUI : UserControl
    {
        public ExternalAddUI()
        {
            InitializeComponent();
            ApplicationObjects.DataDictionary.InitAllFields(this);
        }
    }
}
