using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A module the desktop hosts.
    /// </summary>
    public abstract class ModuleBase
    {
        /// <summary>
        /// Emitted when the module sends a coordination request to the desktop
        /// </summary>
        public event EventHandler<CoordinateEventArgs> RequestCoordination;

        /// <summary>
        /// True if the desktop can't run without the module
        /// </summary>
        public abstract bool IsRequired { get; }

        /// <summary>
        /// Name of the module
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Identity code of the module (B, A, P ...)
        /// </summary>
        public abstract string IdentityCode { get; }

        /// <summary>
        /// Order of the module among the modules: lower comes first
        /// </summary>
        public abstract int Priority { get; }

        /// <summary>
        /// Version of the module
        /// </summary>
        public abstract int Version { get; }

        /// <summary>
        /// The functions the module offers
        /// </summary>
        public abstract ModuleFunctionality IncludedFunctions { get; }

        /// <summary>
        /// Identity codes of the modules this module needs
        /// </summary>
        public abstract string[] ModuleDependency { get; }

        /// <summary>
        /// The desktop hosting the module
        /// </summary>
        public abstract IApplication ParentApplication { get; set; }

        /// <summary>
        /// The desktop hosting the module
        /// </summary>
        protected IApplication Parent { get; set; }

        /// <summary>
        /// Components handed out by the module, disposed by CleanUp
        /// </summary>
        protected List<IDisposable> ItemsToDispose { get; } = new List<IDisposable>();

        /// <summary>
        /// Items of the desktop's menu bar
        /// </summary>
        public abstract IMenuItem[] GetGlobalMenus();

        /// <summary>
        /// Items of the desktop's tool bar
        /// </summary>
        public abstract IToolStripItem[] GetGlobalToolStripItems();

        /// <summary>
        /// Tool bars of the desktop
        /// </summary>
        public abstract ToolStrip[] GetGlobalToolbars();

        /// <summary>
        /// The visual components of a kind
        /// </summary>
        public abstract IVisualComponent[] GetVisualComponent(ModuleEnum.VisualComponent componenttype);

        /// <summary>
        /// Messages shown on the desktop at start
        /// </summary>
        public abstract StartupMessage[] GetStartupMessages();

        /// <summary>
        /// Files waiting to be imported
        /// </summary>
        public abstract PendingImport[] GetPendingImports();

        /// <summary>
        /// Runs a query and returns the number of records found
        /// </summary>
        public abstract int RunQuery(RunQueryArgument query);

        /// <summary>
        /// Runs a query and returns the records found
        /// </summary>
        public abstract DataTable GetQueryRecords(RunQueryArgument query);

        /// <summary>
        /// Checks and mends the module's data at start
        /// </summary>
        public abstract bool VerifyDatabase();

        /// <summary>
        /// Kinds of records the module can clear
        /// </summary>
        public abstract string[] ClearFileOptions();

        /// <summary>
        /// Clears the records of a kind
        /// </summary>
        public abstract bool ClearFiles(string recordtype);

        /// <summary>
        /// Components deleting the module's records of a student
        /// </summary>
        public abstract IDeleteRecord[] GetDeleteComponent();

        /// <summary>
        /// The security group of the module
        /// </summary>
        public abstract ISecurityRights GetSecurityGroupComponent();

        /// <summary>
        /// Sends a coordination request through the desktop to the module it names
        /// </summary>
        /// <param name="request">The request; the answering module fills Data and Handled</param>
        /// <returns>True if a module handled the request</returns>
        public bool OnRequestCoordination(ref CoordinateEventArgs request)
        {
            if (string.IsNullOrEmpty(request.SourceIdentifierCode))
            {
                request.SourceIdentifierCode = IdentityCode;
            }

            RequestCoordination?.Invoke(this, request);
            return request.Handled;
        }

        /// <summary>
        /// Disposes the components handed out before
        /// </summary>
        protected void CleanUp()
        {
            foreach (IDisposable item in ItemsToDispose)
            {
                item.Dispose();
            }

            ItemsToDispose.Clear();
        }
    }
}
