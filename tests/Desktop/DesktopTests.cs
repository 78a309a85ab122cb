/*
 * Tests the desktop that hosts the modules. It checks that they load as B, A and P and share one
 * student bar, that a coordination request reaches only the module whose identity code it names,
 * and that a StudentChanging handler can cancel a student change. Handlers added to the shared
 * desktop are removed in finally, so they cannot affect later tests.
 */
using System.Linq;
using DradaVia.ED.Gov.ApplicationProcessing;
using DradaVia.ED.Gov.Global;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Desktop;
using Xunit;

namespace DradaVia.ED.Gov.Tests
{
    /// <summary>
    /// The desktop that hosts the modules.
    /// </summary>
    public class DesktopTests
    {
        [Fact]
        public void ModulesLoadInDependencyOrderAndGetTheStudentBarThroughTheDesktop()
        {
            Assert.NotNull(TestProgram.Desktop);

            // The identity codes are listed in the order the modules loaded.
            Assert.Equal(new[] { "B", "A", "P" }, TestProgram.Startup.Modules.Select(m => m.IdentityCode).ToArray());
            Assert.NotNull(PackagingModule.Instance.OpenStudentBar);
            // All the modules hold the same bar instance, so a student opened in one is open in
            // all.
            Assert.Same(GlobalModule.Instance.OpenStudentBar, PackagingModule.Instance.OpenStudentBar);
            Assert.Same(GlobalModule.Instance.OpenStudentBar, ApplicationProcessingModule.Instance.OpenStudentBar);
        }

        [Fact]
        public void CoordinationReachesTheModuleNamedOnly()
        {
            Assert.NotNull(TestProgram.Desktop);

            // The arguments are passed by ref because the module answering puts its reply, here
            // "Packaging", into Data.
            CoordinateEventArgs toPackaging = new CoordinateEventArgs { DestinationIdentifierCode = "P", Hint = "GetName" };
            CoordinateEventArgs toNobody = new CoordinateEventArgs { DestinationIdentifierCode = "X", Hint = "GetName" };

            Assert.True(GlobalModule.Instance.OnRequestCoordination(ref toPackaging));
            Assert.Equal("Packaging", toPackaging.Data);
            // No module has code X, so the request returns false.
            Assert.False(GlobalModule.Instance.OnRequestCoordination(ref toNobody));
        }

        [Fact]
        public void AModuleKeepingTheStudentStopsTheChange()
        {
            MainForm desktop = TestProgram.Desktop;
            IStudent before = desktop.CurrentStudent;
            var student = new StudentIdentity("900000001", "ANN", string.Empty, "KEEP");
            // The handler cancels every change while it is attached.
            System.EventHandler<StudentChangingEventArgs> keep = (s, e) => e.Cancel = true;

            desktop.StudentChanging += keep;
            try
            {
                // A cancelled change returns false and leaves the current student as it was.
                Assert.False(desktop.SetStudent(student, StudentChangingEnum.StudentChangedAction.StudentChanged));
                Assert.Same(before, desktop.CurrentStudent);
            }
            finally
            {
                desktop.StudentChanging -= keep;
            }

            // With no handler cancelling, the same student is accepted and the display mode
            // switches to the student database.
            Assert.True(desktop.SetStudent(student, StudentChangingEnum.StudentChangedAction.StudentChanged));
            Assert.Same(student, desktop.CurrentStudent);
            Assert.Equal(ApplicationEnum.DisplayMode.StudentDatabase, desktop.GetDisplayMode());
            // Closing passes null and clears the current student.
            Assert.True(desktop.SetStudent(null, StudentChangingEnum.StudentChangedAction.StudentClosed));
            Assert.Null(desktop.CurrentStudent);
        }
    }
}
