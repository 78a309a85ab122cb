/*
 * Sends coordination requests into the program's modules as the desktop and other modules do, then
 * checks what the packaging module puts into each request. Ask routes a hint from module A to
 * destination P and returns the filled request. Section asks through module B for the items of one
 * desktop section and keeps only those of module P. The document tracking test sets a current
 * student on the shared desktop and closes it in a finally block. The desktop test adds favorites
 * and a query to the current user's settings and removes the favorite and query it checks in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.Reports;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// What the packaging module answers the other modules and the desktop through the desktop's coordination.
    /// </summary>
    public class CoordinatorTests : IDisposable
    {
        private readonly PackagingData data = new PackagingData();

        public void Dispose()
        {
            this.data.Dispose();
        }

        [Fact]
        public void PackagingNamesItselfAndHandsOutItsQueryAndItsPriorYearSettings()
        {
            // Data carries each answer: the module's name, its query object, and then its
            // prior-year settings in this order.
            Assert.Equal("Packaging", Ask("GetName").Data);
            Assert.IsType<PackagingQuery>(Ask("GetQueryObject").Data);
            Assert.Equal(
                new[] { "Award Methodology", "Academic Year Profiles", "Budgets", "File Formats", "Fund Maintenance", "Packaging Queries", "SAP Values", "System Setup", "User Defined Formulas" },
                ((IEnumerable<IPriorYearSettingImport>)Ask("GetPriorYearSettingsOptions").Data).Select(s => s.SettingName).ToArray());
            // A hint the module does not know leaves Handled false.
            Assert.False(Ask("NoSuchRequest").Handled);
        }

        [Fact]
        public void DocumentTrackingShowsThePackagingStatusAndTheDocumentsRequiredToPackageOfTheOpenStudent()
        {
            Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCVERREQ, DOCPKGREQ) VALUES ('300000003', '3DOC', 'N', No, Yes)",
                "UPDATE tbl_P_Student SET PKGSTAT = 'N' WHERE SSNORIG = '300000003'");
            List<IVisualComponent> components = new List<IVisualComponent>();
            StudentIdentity student = new StudentIdentity(Clark, "Pat", string.Empty, "Clark");
            // Clark is made the current desktop student first, since the view is expected to show
            // the open student's status and documents.
            TestProgram.Desktop.SetStudent(student, StudentChangingEnum.StudentChangedAction.StudentChanged);
            try
            {
                // The request goes through module B with destination *. Data is the list the
                // packaging component is expected to be added to, as the Single below checks.
                CoordinateEventArgs request = new CoordinateEventArgs { DestinationIdentifierCode = "*", SourceIdentifierCode = "B", Hint = "GetDocumentTracking", Data = components };
                TestProgram.Startup.GetModule("B").OnRequestCoordination(ref request);

                using (PackagingDocumentTracking tracking = (PackagingDocumentTracking)components.Single())
                using (UserControl view = tracking.GetInterface())
                {
                    // Reading Handle forces the view's window to be created before its controls
                    // are read.
                    Assert.NotEqual(IntPtr.Zero, view.Handle);
                    Assert.Equal("Packaging Documents", tracking.Name);
                    // Status N and document 3DOC come from the rows inserted at the start.
                    Assert.StartsWith("Packaging Status: N", Dialogs.Find<Label>(view, "labelStatus").Text);
                    Assert.Equal("3DOC", Dialogs.Find<GDBGrid>(view, "gridDocuments").Rows[0].Cells["DOCCODE"].Value);
                }
            }
            finally
            {
                // Closing the student and going back to page 0 runs even after a failed assertion,
                // so later tests do not start with Clark open.
                TestProgram.Desktop.SetStudent(student, StudentChangingEnum.StudentChangedAction.StudentClosed);
                TestProgram.Desktop.ShowPage(0);
            }
        }

        [Fact]
        public void DesktopShowsTheFavoriteReportsTheIsirsToPullAndTheSavedQueriesWithTheirActions()
        {
            DesktopData settings = ((SecurityAccess)Thread.CurrentPrincipal).Preferences.DesktopSettings;
            string report;
            using (ReportComponent reports = new ReportComponent())
            {
                // The type name of the first report the packaging report component offers serves
                // as a favorite that exists.
                report = reports.GetAvailableReports().First().GetType().ToString();
            }

            // The favorite is added as Old name and is expected to be renamed once the desktop
            // asks for favorites. The favorite naming a report type that does not exist is
            // expected to stop being a favorite.
            DesktopItem favorite = new DesktopItem(TaskEnum.TaskType.Report, report, "P", "Old name");
            DesktopItem gone = new DesktopItem(TaskEnum.TaskType.Report, "No.Such.Report", "P", "Gone");
            DesktopQuery query = new DesktopQuery("Q3", "P", "Packaging students", Query, QueryBase.RecordType.Student);
            settings.AddFavorite(favorite);
            settings.AddFavorite(gone);
            settings.AddQuery(query);
            // An ISIR row not yet pulled into packaging should yield one ISIR Data item with
            // Suppress and Import actions.
            Execute("INSERT INTO tbl_E_ISIR (SSNORIG, NAMEID, TRANS, PACKAGEPULLED) VALUES ('300000003', 'CL', '01', No)");
            try
            {
                Assert.Equal(new[] { favorite }, Section(DesktopEnum.Section.Favorites));
                Assert.NotEqual("Old name", favorite.Name);
                Assert.False(settings.IsFavorite(gone));

                DesktopItem pending = Section(DesktopEnum.Section.ImportDesktopData).Single();
                Assert.Equal("ISIR Data", pending.Name);
                Assert.Equal(new[] { "Suppress", "Import" }, pending.Actions.Select(a => a.Item1).ToArray());

                Assert.Equal(new[] { query }, Section(DesktopEnum.Section.Queries));
                Assert.Equal(new[] { "Open", "Multiple Entry", "Browse" }, query.Actions.Select(a => a.Item1).ToArray());
                int rows = 0;
                // The answer is armed before Browse, because the browse window is shown modally
                // and PerformTask returns only after it closes. The answer records the grid's row
                // count and then cancels the window.
                Dialogs.Answer<FrmBrowse>(browse =>
                {
                    rows = Dialogs.First<GDBGrid>(browse).Rows.Count;
                    browse.DialogResult = DialogResult.Cancel;
                });
                query.PerformTask("Browse");
                Assert.Equal(5, rows);
            }
            finally
            {
                // Removing the favorite and the query keeps them out of the user's desktop
                // settings for later tests.
                settings.RemoveFavorite(favorite);
                settings.RemoveQuery(query);
            }
        }

        /// <summary>
        /// The request is sent from module A to destination P and handed back, so callers read Data
        /// and Handled from it.
        /// </summary>
        private static CoordinateEventArgs Ask(string hint)
        {
            CoordinateEventArgs request = new CoordinateEventArgs { DestinationIdentifierCode = "P", SourceIdentifierCode = "A", Hint = hint };
            TestProgram.Startup.GetModule("A").OnRequestCoordination(ref request);
            return request;
        }

        /// <summary>
        /// The section's items arrive in needed.Data; only those of module P are kept, so items
        /// added by other modules do not affect the assertions.
        /// </summary>
        private static DesktopItem[] Section(DesktopEnum.Section section)
        {
            DesktopDataNeededEventArgs needed = new DesktopDataNeededEventArgs(section);
            CoordinateEventArgs request = new CoordinateEventArgs { DestinationIdentifierCode = "*", SourceIdentifierCode = string.Empty, Hint = "DesktopNeedData", Data = needed };
            TestProgram.Startup.GetModule("B").OnRequestCoordination(ref request);
            return needed.Data.Where(i => i.Module == "P").ToArray();
        }
    }
}
