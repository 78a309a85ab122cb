/*
 * Code-behind for the designer-built menu strip and toolbar. Clicks either run a local action
 * (close, exit, help, about, system info) or, for items with no handler here, raise MenuClicked
 * carrying the clicked item's Name so a host can act. Cross-module requests go through
 * PackagingModule.Instance.OnRequestCoordination: a CoordinateEventArgs names the request in Hint,
 * and the receiver writes Handled and Data back into the same object. The static CurrentStudent is
 * shared by every instance and is sent as-is, null included, with the NSLDS request.
 */
using System;
using System.Windows.Forms;
using Diagnostics = System.Diagnostics;

namespace DradaVia.ED.Gov.Packaging
{
    public partial class PackagingToolbars : UserControl
    {
        public static bool HasNSLDS { get; set; }

        public static IStudent CurrentStudent { get; set; }

        public event EventHandler<SingleTypeCancelEventArgs<string>> MenuClicked;

        public MenuStrip StudentMenu
        {
            get
            {
                return EntryMenuStrip;
            }
        }

        public ToolStrip EntryToolbar
        {
            get
            {
                return EntryToolStrip;
            }
        }

        public PackagingToolbars()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the child controls it is given are created
            // by that call.
            ApplicationObjects.DataDictionary.InitAllFields( this, false, false );
        }

        static PackagingToolbars()
        {}

        private void UnhandledMenuItem_Clicked( object sender, EventArgs e )
        {
            var args = new SingleTypeCancelEventArgs<string>();
            // Menu items and toolbar buttons report different names for the same action. For
            // example, Save gives "saveToolStripMenuItem" from the menu but "saveButton" from the
            // toolbar, so a subscriber must accept both.
            args.Data = ((ToolStripItem)sender).Name;
            // With no subscriber, the click does nothing.
            MenuClicked?.Invoke( sender, args );
        }

        private void CloseToolStripMenuItem_Click( object sender, EventArgs e )
        {
            // The home view is shown only when CloseStudent returns true; on false the display
            // stays as it is.
            if ( PackagingModule.Instance.OpenStudentBar.CloseStudent() )
                PackagingModule.Instance.ParentApplication.SetDisplayMode( ApplicationEnum.DisplayMode.Home );
        }

        private void ExitToolStripMenuItem_Click( object sender, EventArgs e )
        {
            Application.Exit();
        }

        private void NSLDSToolStripMenuItem_Click( object sender, EventArgs e )
        {
            var ea = new CoordinateEventArgs();
            ea.DestinationIdentifierCode = "A";
            ea.Data = CurrentStudent;
            ea.Hint = "DisplayNSLDS";
            PackagingModule.Instance.OnRequestCoordination( ref ea );
        }

        private void FAAAccessToCPSOnlineToolStripMenuItem_Click( object sender, EventArgs e )
        {
            var ea = new CoordinateEventArgs();
            ea.Hint = "GetFAAURL";
            ea.Data = (object)"FAAMAINURL";
            PackagingModule.Instance.OnRequestCoordination( ref ea );
            // A URL is opened only when a receiver marked the request handled and left a non-null
            // value in Data, which on input held the key "FAAMAINURL".
            if ( ea.Handled && ea.Data != null )
            {
                try
                {
                    Genlib.OpenInShell( ea.Data.ToString() );
                }
                catch ( System.ComponentModel.Win32Exception ex )
                {
                    // No program on this computer opens the address: tell the user rather than end the program
                    ApplicationObjects.Logger.LogException( ex, true, ExceptionLoggingEnum.ExceptionType.Application );
                }
            }
        }

        private void HelpTopicsToolStripMenuItem_Click( object sender, EventArgs e )
        {
            Genlib.ShowHelpTopic( this, "exp" );
        }

        private void HowDoIToolStripMenuItem_Click( object sender, EventArgs e )
        {
            Genlib.ShowHelp( this, "how" );
        }

        private void CustomerServiceToolStripMenuItem_Click( object sender, EventArgs e )
        {
            Genlib.ShowHelp( this, "exp", 34004 );
        }

        private void AboutToolStripMenuItem_Click( object sender, EventArgs e )
        {
            PackagingModule.Instance.ParentApplication.About();
        }

        private void SystemInformationToolStripMenuItem_Click( object sender, EventArgs e )
        {
            using ( var frmSysInfo = new FrmSystemInfo() )
                frmSysInfo.ShowDialog( this );
        }

        private void ViewToolStripMenuItem_DropDownOpening( object sender, EventArgs e )
        {
            var ea = new CoordinateEventArgs();
            ea.DestinationIdentifierCode = "B";
            ea.Hint = "Has_NSLDS";
            PackagingModule.Instance.OnRequestCoordination( ref ea );
            // If no receiver handles the query, the NSLDS item keeps its current Enabled state.
            // When it is handled, Data must hold a bool for the cast. FindItems searches nested
            // drop-downs, and the designer creates an item with that exact Name.
            if ( ea.Handled )
                StudentMenu.Items.FindItems( "nSLDSToolStripMenuItem" , true)[ 0 ].Enabled = (bool)ea.Data;
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
                components.Dispose();

            base.Dispose( disposing );
        }
    }
}
