/*
 * Routes requests from the host application to this module and builds the desktop items the module
 * shows. ProcessRequest parses the request hint into a command. It answers requests addressed to
 * this module's identity code directly. For broadcast ("*") requests it either fills desktop data
 * through GetDeskTopData or adds a document-tracking component. GetDeskTopData rebuilds favorites,
 * pending imports and saved queries from the current user's desktop settings, drops entries that
 * no longer match, and attaches one of three static handlers to each item. Those handlers run
 * later, when the user picks an action on an item: print a report, suppress or run an import, or
 * run a query.
 */
using DradaVia.ED.Gov.Packaging.Entry;
using DradaVia.ED.Gov.Packaging.Imports;
using DradaVia.ED.Gov.Packaging.Reports;
using DradaVia.ED.Gov.Packaging.Setups;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// implements EDE Coordinator Contract Pattern
    /// </summary>
    public class Coordinator
    {
        #region TOP COORDINATOR-PROVIDER TO APPLICATION

        /// <summary>
        /// Answers a request by setting e.Handled and, where there is a result, e.Data; the caller
        /// reads both after the call returns.
        /// </summary>
        public void ProcessRequest(CoordinateEventArgs e)
        {
            //check to see if the passed string can be converted to a valid enum that matches
            CoordinateOptions command;
            // The parse is case-sensitive, so "GetName" maps to GetName while "getname" or an
            // empty hint becomes Unknown; a numeric hint such as "1" also parses, here to
            // GetQueryObject.
            if (!Enum.TryParse(e.Hint, out command))
            {
                command = CoordinateOptions.Unknown;
            }

            //code to handle if this is the destination module
            if (e.DestinationIdentifierCode == PackagingModule.Instance.IdentityCode)
            {
                // Reached only when the request names this module's own identity code.
                switch (command)
                {
                    case CoordinateOptions.GetName:
                        //handle this native owner request for module name that we provide
                        e.Handled = true;
                        e.Data = PackagingModule.Instance.Name;
                        break;
                    case CoordinateOptions.GetQueryObject:
                        //handle this native owner request for query object
                        e.Handled = true;
                        e.Data = new PackagingQuery();
                        break;
                    case CoordinateOptions.GetPriorYearSettingsOptions:
                        //handle a request for the local module's prior year settings
                        e.Handled = true;
                        // Each call builds a fresh array of nine prior-year setting importers, so
                        // callers never share instances between requests.
                        e.Data = new IPriorYearSettingImport[]
                        {
                             new PriorYearSettingAwardMethodology()
                            ,new PriorYearSettingAYP()
                            ,new PriorYearSettingBudget()
                            ,new PriorYearSettingFileFormat()
                            ,new PriorYearSettingFundMaint()
                            ,new PriorYearSettingQuery()
                            ,new PriorYearSettingSAP()
                            ,new PriorYearSettingSystem()
                            ,new PriorYearSettingUserDefFormula()
                        };
                        break; 
                    // Unknown and broadcast-only commands sent to this module fall here, leaving
                    // e.Handled false for other modules.
                    default:
                        //pass off as not handled to allow the next module to response
                        e.Handled = false;
                        break;
                }
            }
            else if (e.DestinationIdentifierCode == "*")
            {
                // This switch has no default case, so any other broadcast command leaves e.Handled
                // as the caller set it.
                switch (command)
                {
                    case CoordinateOptions.DesktopNeedData:
                        e.Handled = true;
                        // The cast uses "as", so data of another type arrives as null, and
                        // GetDeskTopData then does nothing.
                        this.GetDeskTopData(e.Data as DesktopDataNeededEventArgs);
                        break;

                    case CoordinateOptions.GetDocumentTracking:
                        // Precondition: e.Data must hold a List<IVisualComponent>, which receives
                        // the tracking component.
                        e.Handled = true;

                        //add tracking visual component only, coordinator for module will refresh after DoDocumentTracking is handled
                        (e.Data as List<IVisualComponent>).Add(new PackagingDocumentTracking());
                        break;
                }
            }
        }

        #endregion TOP COORDINATOR-PROVIDER TO APPLICATION

        /// <summary>
        /// Handler that GetDeskTopData attaches to favorite items; the sender is the clicked item.
        /// Only report-type tasks act: the report is preselected by the item's name and the print
        /// form opens modally. The chosen action in e.Data is not read.
        /// </summary>
        private static void Favorite_PerformAction(object sender, SingleTypeCancelEventArgs<string> e)
        {
            ITask x = sender as ITask;

            if (x.TypeOfTask == TaskEnum.TaskType.Report)
            {
                ReportComponent rpt = new ReportComponent()
                {
                    DefaultReport = x.Name
                };
                using (FrmPrint f = new FrmPrint(PackagingModule.Instance, rpt))
                    f.ShowDialog();
            }
        }

        /// <summary>
        /// Handler attached to each pending import. e.Data carries the label of the chosen action,
        /// compared case-insensitively with the same localized labels GetDeskTopData put in the
        /// item's Actions. Suppress asks for confirmation first; Import, or no label at all, opens
        /// the import dialog; any other label does nothing but the final refresh.
        /// </summary>
        private static void Import_PerformAction(object sender, SingleTypeCancelEventArgs<string> e)
        {
            PendingImport x = sender as PendingImport;
            // The desktop settings come from the current thread principal, which must be a
            // SecurityAccess.
            DesktopData data = (Thread.CurrentPrincipal as SecurityAccess).Preferences.DesktopSettings;

            if (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress"), StringComparison.OrdinalIgnoreCase))
            {
                if (DialogResult.Yes == ApplicationObjects.DataDictionary.MessageBox("*.M.SuppressWarning(2)", new object[] { x.Name }, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    // Suppress is followed by Save so the suppression persists beyond this
                    // session.
                    data.Suppress(x);
                    data.Save();
                }
            }
            else if (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionImport"), StringComparison.OrdinalIgnoreCase) ||
                     string.IsNullOrEmpty(e.Data)) //default action is open
            {
                // The import is preset from the pending item; for the ISIR entry the file name is
                // an empty string.
                using (ImportComponent rpt = new ImportComponent()
                {
                    DefaultImport = x.Name,
                    DefaultImportFile = x.Filename
                })
                {
                    List<IVisualComponent> c = new List<IVisualComponent>();
                    c.Add(rpt);

                    using (Frm3ButtonGeneric g = new Frm3ButtonGeneric(c, "*.L.IMPORT", true))
                    {
                        g.FormBorderStyle = FormBorderStyle.FixedDialog;

                        g.MinimizeBox = false;
                        g.MaximizeBox = false;
                        // The first open form is used as the dialog owner.
                        g.ShowDialog(Application.OpenForms[0]);//open with MDI parent
                    }
                }
            }

            // Runs after every path, including a declined suppress, so the import section is
            // rebuilt to reflect any change.
            data.OnRefreshData(DesktopEnum.Section.ImportDesktopData);
        }

        /// <summary>
        /// Handler attached to saved queries. It loads the query by name, applies stored
        /// parameters, then runs it. With a Browse label or no label, it shows the result in a
        /// browse window. Open loads it into the student bar. Multiple Entry opens the
        /// multiple-entry form filtered to the result.
        /// </summary>
        private static void Query_PerformAction(object sender, SingleTypeCancelEventArgs<string> e)
        {
            //we are not going to save the query in the desktop favorites like we do with the Reporting dropdown
            DesktopQuery x = sender as DesktopQuery;

            //create object
            PackagingQuery data = new PackagingQuery();

            //load desired query
            if (data.LoadQuery(x.QueryName))
            {
                //set parameters
                IEnumerable<KeyValuePair<uint, string>> parameters = x.Parameters;
                // Stored parameters are keyed by a uint index; a query saved without parameters
                // skips this step.
                if (parameters != null)
                    foreach (KeyValuePair<uint, string> y in parameters)
                    {
                        data.SetQueryParameter(y.Key, y.Value);
                    }

                //determine if this is the just to open in students bar or to browse
                bool isBrowse = (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionBrowse"), StringComparison.OrdinalIgnoreCase)
                                          || string.IsNullOrEmpty(e.Data)); //default action is open

                DataTable disp = null;
                try
                {
                    // Only browsing uses the item's saved record type; Open and Multiple Entry
                    // always ask for Baseline fields.
                    QueryBase.RecordType returnFields = (isBrowse) ? x.RecordType : QueryBase.RecordType.Baseline; //make the browse use the init value for return fields
                    disp = data.RunQuery(returnFields);
                }
                catch (Exception ex)
                {
                    // A failure is logged rather than shown; disp becomes null and the user then
                    // sees the invalid-query message.
                    ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.PackageQueryDisplay, ExceptionLoggingEnum.LoggingVerbosity.Select);
                    disp = null;
                }

                if (disp != null)
                {
                    // Counting DefaultView rows means rows hidden by the view's filter do not
                    // count as results.
                    if (disp.DefaultView.Count == 0)
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK);
                        return;
                    }

                    // In both uses the prep prefix is "B" only for a Baseline record type and "P"
                    // otherwise, with the same four table names.
                    if (isBrowse)
                    {
                        //primary is students table, so sort on it
                        ApplicationObjects.DataDictionary.PrepDataTable(disp, ((x.RecordType == QueryBase.RecordType.Baseline) ? "B" : "P"),
                            "Tbl_A_Demographic", "tbl_p_student", "tbl_p_studentfund", "tbl_p_studenttermdef");

                        using (FrmBrowse frm = new FrmBrowse(disp, x.Name))
                        {
                            frm.SetHelp(PackagingModule.Instance.IdentityCode, 5753);
                            frm.ShowDialog();
                        }
                    }
                    else
                    {
                        // Non-browse labels other than Open and Multiple Entry fall through with
                        // no action.
                        if (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionOpen"), StringComparison.OrdinalIgnoreCase))
                        {
                            //load into students bar
                            PackagingModule.Instance.OpenStudentBar.SetCustomStudentList(disp);
                        }
                        else if (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionMultipleEntry"), StringComparison.OrdinalIgnoreCase))
                        {
                            using (FrmMultipleEntry frm = new FrmMultipleEntry(new PackagingMultipleEntry()))
                            {
                                //primary is students table, so sort on it
                                ApplicationObjects.DataDictionary.PrepDataTable(disp, ((x.RecordType == QueryBase.RecordType.Baseline) ? "B" : "P"),
                                    "Tbl_A_Demographic", "tbl_p_student", "tbl_p_studentfund", "tbl_p_studenttermdef");

                                // The filter is assigned after the table is prepped, so the form
                                // receives the prepared table.
                                frm.Filter = disp;
                                frm.ShowDialog();
                            }
                        }
                    }
                }
                else
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);return;
                }
            }
            else
            {
                // LoadQuery returned false, for example when the saved name no longer exists.
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Fills args.Data with items for the requested section. Null args, or a section other than
        /// Favorites, ImportDesktopData or Queries, adds nothing.
        /// </summary>
        private void GetDeskTopData(DesktopDataNeededEventArgs args)
        {
            if (args != null)
            {
                DesktopData settings = (Thread.CurrentPrincipal as SecurityAccess).Preferences.DesktopSettings;
                switch (args.DesktopSection)
                {
                    case DesktopEnum.Section.Favorites:
                        DesktopItem[] favoritesData = settings.GetFavorites(PackagingModule.Instance.IdentityCode);
                        if (favoritesData != null && favoritesData.Length > 0)
                        {
                            using (var rpt = new ReportComponent())
                            {
                                // Materialized once so the report list is not rebuilt for every
                                // favorite in the loop below.
                                var favoriteReports = rpt.GetAvailableReports().ToArray();//convert to array to only execute this block of code once
                                foreach (DesktopItem x in favoritesData)
                                {
                                    // A favorite's ID must equal the full type name of a report
                                    // class; a stored ID naming a renamed or deleted class finds
                                    // no match.
                                    IReportOptions matchingReport = favoriteReports.FirstOrDefault(r => r.GetType().ToString() == x.ID);

                                    //must have matching typed item or there was a problem with it (like it doesn't exist or the type has changed)
                                    if (matchingReport == null)
                                    {
                                        // Unmatched favorites are dropped from the settings and
                                        // not shown.
                                        settings.RemoveFavorite(x);
                                        continue;
                                    }

                                    x.Name = matchingReport.Name;//refresh the menu name in case it has changed

                                    // Removing before adding keeps exactly one subscription when
                                    // the same item object is refreshed more than once, so one
                                    // click opens one dialog.
                                    x.PerformAction -= Favorite_PerformAction;
                                    x.PerformAction += Favorite_PerformAction;
                                    args.Data.Add(x);//add DesktopItem to data which will automatically determine the icon to use
                                }
                            }
                        }
                        break;

                    case DesktopEnum.Section.ImportDesktopData:
                        using (ImportComponent rpt = new ImportComponent())
                        {
                            foreach (IImportOptions x in rpt.GetAvailableImports())
                            {
                                // Sources that do not allow both import and archive are skipped
                                // entirely.
                                if (x.AllowImportFrom && x.AllowArchive) //don't even want to show desktop data for import sources that don't allow archive
                                {
                                    // The directory and file-name parts of DefaultFileName are
                                    // passed separately, and only the top directory is searched.
                                    foreach (string y in Genlib.GetFiles(Path.GetDirectoryName(x.DefaultFileName), Path.GetFileName(x.DefaultFileName), SearchOption.TopDirectoryOnly))
                                    {
                                        //determine if this is an expected file (use full verify file logic)
                                        if (x.VerifyFile(y))
                                        {
                                            // Each verified file becomes its own pending item,
                                            // dated by the file's creation time.
                                            PendingImport p = new PendingImport(y, x.Name, x.Name, PackagingModule.Instance.IdentityCode, null, File.GetCreationTime(y));

                                            // Each action is a (label, description) pair; the
                                            // label is what Import_PerformAction later receives in
                                            // e.Data.
                                            p.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress"),
                                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress(1)"), x.Name)));
                                            p.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionImport"),
                                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionImport(1)"), x.Name, Path.GetFileName(y))));

                                            args.Data.Add(p);
                                            // The item is new on every call, so a plain += cannot
                                            // attach the handler twice.
                                            p.PerformAction += Import_PerformAction;
                                        }
                                    }
                                }
                            }

                            // The ISIR entry is offered only to users with this role.
                            if (Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_ISIR Data"))
                            {
                                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                                {
                                    conn.Open();
                                    using (IDbCommand cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = "SELECT COUNT(*) from tbl_E_ISIR where PACKAGEPULLED = No";
                                        // The cast unboxes, so the provider must return COUNT(*)
                                        // as an Int32; any other numeric type throws
                                        // InvalidCastException here.
                                        if ((int)cmd.ExecuteScalar() > 0)
                                        {
                                            string id = ApplicationObjects.DataDictionary.GetText("P.L.IMPORTPACKAGINGISIRDATA");
                                            // There is no file behind this entry, so the file name
                                            // is empty and the timestamp is the current time.
                                            PendingImport p = new PendingImport(string.Empty, id, id, PackagingModule.Instance.IdentityCode, null, DateTime.Now);

                                            p.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress"),
                                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress(1)"), id)));
                                            p.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionImport"),
                                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionImport(1)"), id, string.Empty)));

                                            args.Data.Add(p);
                                            p.PerformAction += Import_PerformAction;
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case DesktopEnum.Section.Queries:
                        DesktopItem[] queryData = settings.GetQueries(PackagingModule.Instance.IdentityCode);
                        if (queryData != null && queryData.Length > 0)
                        {
                            // Sorting by Title matters: DefaultView.Find searches the sort column,
                            // so the saved QueryName is matched against Title.
                            DataTable existingQueries = new PackagingQuery().ListAvailableQueries(true);
                            existingQueries.DefaultView.Sort = "Title";
                            foreach (DesktopItem x in queryData)
                            {
                                DesktopQuery query = x as DesktopQuery;

                                //must have matching typed item or there was a problem with it (like it doesn't exist or the type has changed)
                                if (query == null)
                                {
                                    settings.RemoveQuery(x);
                                    continue;
                                }

                                // Find returns -1 when no row has that title.
                                int existingIndex = existingQueries.DefaultView.Find(query.QueryName);
                                if (existingIndex == -1)
                                {
                                    settings.RemoveQuery(x); //it doesn't exist anymore, remove it
                                    continue;
                                }

                                // A saved query is kept only if its parameters agree with the
                                // current Parameterized flag. For example, a flagged query saved
                                // with no parameters is removed, and so is an unflagged query
                                // saved with two parameters.
                                if ((existingQueries.DefaultView[existingIndex]["Parameterized"].Equals(true) && (query.Parameters == null || query.Parameters.Count == 0)) ||
                                    (!existingQueries.DefaultView[existingIndex]["Parameterized"].Equals(true) && query.Parameters != null && query.Parameters.Count > 0))
                                {
                                    settings.RemoveQuery(x); //it has changed somw since, remove it
                                    continue;
                                }

                                // Actions are added only while an item has fewer than three. With
                                // all three roles, the first refresh adds three, and later
                                // refreshes of the same item add none.
                                if (x.Actions.Count < 3)
                                {
                                    if (Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Entry"))
                                    {
                                        x.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionOpen"),
                                            string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionOpen(2)"), x.Name)));
                                    }

                                    if (Thread.CurrentPrincipal.IsInRole("Packaging_FILE MENU_Multiple Entry"))
                                    {
                                        x.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionMultipleEntry"),
                                            string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionMultipleEntry(2)"), x.Name)));
                                    }

                                    if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Browse"))
                                    {
                                        x.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionBrowse"),
                                            string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionBrowse(2)"), x.Name)));
                                    }
                                }

                                // Same detach-then-attach pattern as favorites, so repeated
                                // refreshes leave a single handler.
                                x.PerformAction -= Query_PerformAction;
                                x.PerformAction += Query_PerformAction;
                                args.Data.Add(x);//add DesktopItem to data which will automatically determine the icon to use
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Member names must match the hint strings exactly, since ProcessRequest parses them with
        /// Enum.TryParse; Unknown is the fallback when parsing fails.
        /// </summary>
        private enum CoordinateOptions
        {
            GetName
            , GetQueryObject
            , DesktopNeedData
            , GetDocumentTracking
            , GetPriorYearSettingsOptions

            //if we can't determine an option to assign
            , Unknown
        }
    }
}
